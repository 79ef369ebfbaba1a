/*
 * Wraps the base column list constructor and exposes a shared marker string.
 */
using System.Web;
using EvdeFen;

using MelmeTro;



namespace Asn1Codec
{
	internal sealed class FormulaColumnSource: execmodel.ColumnList
    {
        /// <summary>
        /// Adds no state of its own; both arguments pass straight to the base.
        /// </summary>
        public FormulaColumnSource(string c, execmodel.IOperator e): base(c, e){}

		public static string FunctionValueMarker = "VALUEOFFUNC";  
    }
}

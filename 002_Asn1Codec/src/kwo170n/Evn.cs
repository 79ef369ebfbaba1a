/*
 * Defines a sealed ColumnList subtype that hands its name and operator to the base class.
 */
namespace kwo170n
{
    sealed class Evn : execmodel.ColumnList
    {
        /// <summary>
        /// Runs once, before Evn is first used, and sets F to a fixed string.
        /// </summary>
        static Evn()
        {
            F = "VALUEOFFUNC";
        }

        public Evn(string name, execmodel.IOperator op)
            : base(name, op)
        { }
        
    }
}

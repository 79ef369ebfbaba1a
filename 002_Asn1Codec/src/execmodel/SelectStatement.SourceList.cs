/*
 * Lists a select statement's source operands together with an external length that reads -1 until
 * SetExternalLength sets it.
 */
using System.Windows.Forms;

namespace execmodel
{
    public partial class SelectStatement : Statement<core.selectStatementStruct>
    {
        public new partial class SourceList : TypedList<IPlugOperand>, ISourceList
        {
            public SourceList()
            {
                this.externalLength = -1;
            }

            public int ExternalLength()
            {
                int retVal = this.externalLength;
                return retVal;

            }

            public void SetExternalLength(int len)
            {
                this.externalLength = len;
            }

            /// <summary>
            /// Returns this list itself rather than a new list, so changes made through the result
            /// change the sources.
            /// </summary>
            public TypedList<IPlugOperand> ActiveSources()
            {
                object tmp523 = this;
                return tmp523 as TypedList<IPlugOperand>;
            }

            public void AddSource(IPlugOperand column)
            {
                Add(column);
            }

            internal sealed class Marker
            {
                internal Marker()
                {
                }
            }
        }
    }
}

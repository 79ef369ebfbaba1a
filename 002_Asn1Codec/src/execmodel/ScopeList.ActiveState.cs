/*
 * Holds the evaluators for one key column with an active flag that is set at construction and can
 * only be cleared here.
 */
namespace execmodel
{
    public partial class ScopeList : TypedList<IOperator>
    {

        public ScopeList(bool activeStatus)
        {
            this.__state = new core.osExprStackStruct();
            this.__state.ac = activeStatus;
        }

        public bool IsActive()
        {
            bool retVal = this.__state.ac;
            return retVal;
        }

        public void SetInactive()
        {
            this.__state.ac = false;
        }
    }
}

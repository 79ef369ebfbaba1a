/*
 * Operator list with an active flag fixed at construction; SetInactive clears it and nothing here
 * sets it again.
 */
using Asn1Codec;

namespace execmodel {
    public class ScopeList : TypedList<IOperator> {
        private bool active;

        public ScopeList(bool activeStatus) {
            active = activeStatus;
        }

        public bool IsActive() {
            bool state = active;
            return state;
        }

        public void SetInactive() {
            active = false;
        }
    }
}

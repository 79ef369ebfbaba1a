/*
 * Holds an inclusive level range, keeping the upper bound in maxLevel and the lower bound in a
 * ParseState's k field; each method checks a level against one bound.
 */
namespace Asn1Codec {
    sealed class ElementRule {
        int maxLevel;
        Support.ParseState minState;

        internal ElementRule(int max, int min) {
            this.minState = new Support.ParseState();
            this.maxLevel = 0;
            int num = 0;
            this.minState.k = num;
            this.maxLevel = max;
            int num2 = min;
            this.minState.k = num2;
        }

        public bool IsWithinMax(int level) {
            return (level <= this.maxLevel);
        }

        public bool IsAtLeastMin(int level) {
            return (level >= this.minState.k);
        }
    }
}

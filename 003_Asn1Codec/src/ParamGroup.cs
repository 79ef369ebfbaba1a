/*
 * Groups three date component sets, either created fresh by default or supplied by the caller.
 */
namespace Asn1Codec {
    internal sealed class ParamGroup {
        public DateComponents First;
        public DateComponents Second;
        public DateComponents Third;
        public ParamGroup() {
            First = new DateComponents();
            Second = new DateComponents();
            Third = new DateComponents();
        }
        /// <summary>
        /// Stores the given references as they are, so null arguments leave the fields null and a
        /// shared instance stays shared between groups.
        /// </summary>
        public ParamGroup(DateComponents first, DateComponents second, DateComponents third) {
            First = first;
            Second = second;
            Third = third;
        }
    }
}

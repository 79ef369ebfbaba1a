/*
 * Stores sixteen unsigned words, zero by default or all set at once, plus a list membership helper
 * and a nested holder for four XML elements.
 */
namespace Asn1Codec {
    using System.Collections;
    using System.Xml;

    internal sealed class RecordSet {
        public uint Word1;
        public uint Word2;
        public uint Word3;
        public uint Word4;
        public uint Word5;
        public uint Word6;
        public uint Word7;
        public uint Word8;
        public uint Word9;
        public uint Word10;
        public uint Word11;
        public uint Word12;
        public uint Word13;
        public uint Word14;
        public uint Word15;
        public uint Word16;

        public RecordSet() {
        }

        /// <summary>
        /// Parameters are assigned positionally to Word1 through Word16 with no validation, so
        /// callers must pass all sixteen in that order.
        /// </summary>
        public RecordSet(uint word1, uint word2, uint word3, uint word4, uint word5, uint word6, uint word7, uint word8, uint word9, uint word10, uint word11, uint word12, uint word13, uint word14, uint word15, uint word16) {
            Word1 = word1;
            Word2 = word2;
            Word3 = word3;
            Word4 = word4;
            Word5 = word5;
            Word6 = word6;
            Word7 = word7;
            Word8 = word8;
            Word9 = word9;
            Word10 = word10;
            Word11 = word11;
            Word12 = word12;
            Word13 = word13;
            Word14 = word14;
            Word15 = word15;
            Word16 = word16;
        }

        /// <summary>
        /// ArrayList.Contains scans the list linearly, comparing with Equals, so the cost grows
        /// with list size; a value-type item is boxed before the comparison, and a null item
        /// matches a null entry.
        /// </summary>
        internal static bool ContainsItem<TList, TItem>(TList list, TItem item, char seed1, char seed2) where TList : ArrayList {
            return list.Contains(item);
        }

        #region Nested Types

        /// <summary>
        /// The slots start null and IsActive starts false until the caller sets them.
        /// </summary>
        internal sealed class Selection {
            internal XmlElement Slot1;
            internal XmlElement Slot2;
            internal XmlElement Slot3;
            internal XmlElement Slot4;
            internal bool IsActive;

            internal Selection() {
            }
        }

        #endregion
    }
}

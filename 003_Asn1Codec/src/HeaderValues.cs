/*
 * Holds a title, a subtitle and four text slots kept in a MemoryBufferStream.TextFields holder.
 * All six are empty after construction or after ResetSlots. The static CopyFrom and ValuesEqual
 * take plain objects: CopyFrom returns null for null and an empty instance for an object of
 * another type. ValuesEqual treats a null side as an all-empty instance, then compares the six
 * strings in order and stops at the first mismatch.
 */
namespace Asn1Codec {
    internal sealed class HeaderValues {
        private string title;
        private string subtitle;
        private MemoryBufferStream.TextFields slots;
        public HeaderValues() {
            slots = new MemoryBufferStream.TextFields();
            title = "";
            subtitle = "";
            slots.FirstText = "";
            slots.SecondText = "";
            slots.ThirdText = "";
            slots.FourthText = "";
            ResetSlots();
        }
        public void ResetSlots() {
            title = "";
            slots.FirstText = "";
            subtitle = "";
            slots.SecondText = "";
            slots.ThirdText = "";
            slots.FourthText = "";
        }
        public void SetTitle(string value) {
            title = value;
        }
        public void SetSubtitle(string value) {
            subtitle = value;
        }
        public void SetSlotOne(string value) {
            slots.FirstText = value;
        }
        public void SetSlotTwo(string value) {
            slots.SecondText = value;
        }
        public void SetSlotThree(string value) {
            slots.ThirdText = value;
        }
        public void SetSlotFour(string value) {
            slots.FourthText = value;
        }
        public string GetTitle() {
            return title;
        }
        public string GetSubtitle() {
            return subtitle;
        }
        public string GetSlotOne() {
            return slots.FirstText;
        }
        public string GetSlotTwo() {
            return slots.SecondText;
        }
        public string GetSlotThree() {
            return slots.ThirdText;
        }
        public string GetSlotFour() {
            return slots.FourthText;
        }
        public object Duplicate() {
            return MemberwiseClone();
        }
        /// <summary>
        /// Builds a new instance and copies each of the six strings into it one by one. A non-null
        /// source of another type leaves the copy empty rather than failing.
        /// </summary>
        public static HeaderValues CopyFrom(object source) {
            if (source == null) {
                return null;
            }
            HeaderValues copy = new HeaderValues();
            HeaderValues other = source as HeaderValues;
            if (other != null) {
                copy.title = other.title;
                copy.subtitle = other.subtitle;
                copy.slots.FirstText = other.slots.FirstText;
                copy.slots.SecondText = other.slots.SecondText;
                copy.slots.ThirdText = other.slots.ThirdText;
                copy.slots.FourthText = other.slots.FourthText;
            }
            return copy;
        }
        /// <summary>
        /// A non-null argument that is not a HeaderValues makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public static bool ValuesEqual(object a, object b) {
            HeaderValues left = a == null ? new HeaderValues() : (HeaderValues)a;
            HeaderValues right = b == null ? new HeaderValues() : (HeaderValues)b;
            return XmlName.AreEqual<string, string>(left.title, right.title, 827, 844) && XmlName.AreEqual<string, string>(left.subtitle, right.subtitle, 646, 753) && XmlName.AreEqual<string, string>(left.slots.FirstText, right.slots.FirstText, 709, 690) && XmlName.AreEqual<string, string>(left.slots.SecondText, right.slots.SecondText, 581, 562) && XmlName.AreEqual<string, string>(left.slots.ThirdText, right.slots.ThirdText, 971, 956) && left.slots.FourthText.Equals(right.slots.FourthText);
        }
    }
}

/*
 * Holds an event's descriptive strings, a type code limited to 0 through 4, and an enabled flag.
 * Three of the strings (stamp, owner data and the SetDataC value) live in a Qjc.ConnectionData
 * holder. ParseHeaders reads comma-separated entries from the SetDataC value and fills the
 * parallel inbound and outbound lists, so index i in both lists belongs to the same entry. Both
 * lists stay null until ParseHeaders runs, and each call replaces them with fresh lists.
 */
namespace Asn1Codec {
    internal sealed class EventDescriptor {
        private string category;
        private string location;
        private string owner;
        private string status;
        private string summary;
        private string uid;
        private int eventType;
        private bool enabled;
        public EntryList inbound;
        public EntryList outbound;
        private Qjc.ConnectionData data;
        public EventDescriptor() {
            data = new Qjc.ConnectionData();
            category = "";
            data.A = "";
            location = "";
            data.B = "";
            owner = "";
            status = "";
            data.k = "";
            summary = "";
            uid = "";
            eventType = 0;
            enabled = true;
            eventType = 0;
            enabled = true;
        }
        public void SetEnabled(bool value) {
            enabled = value;
        }
        public void SetCategory(string value) {
            category = value;
        }
        public void SetStamp(string value) {
            data.A = value;
        }
        public void SetLocation(string value) {
            location = value;
        }
        public void SetOwnerData(string value) {
            data.B = value;
        }
        public void SetOwner(string value) {
            owner = value;
        }
        public void SetStatus(string value) {
            status = value;
        }
        public void SetDataC(string value) {
            data.k = value;
        }
        public void SetSummary(string value) {
            summary = value;
        }
        public void SetUid(string value) {
            uid = value;
        }
        /// <summary>
        /// Only 0 through 4 are accepted. For example, 5 or -1 throws OpmlException with code 222
        /// and leaves the previous type unchanged.
        /// </summary>
        public void SetEventType(int value) {
            if (!(value >= 0 && value < 5)) {
                throw new OpmlException(222, "Invalid EventType enumeration.");
            }
            eventType = value;
        }
        public bool IsEnabled() {
            return enabled;
        }
        public string GetCategory() {
            return category;
        }
        public string GetStamp() {
            return data.A;
        }
        public string GetLocation() {
            return location;
        }
        public string GetOwnerData() {
            return data.B;
        }
        public string GetOwner() {
            return owner;
        }
        public string GetStatus() {
            return status;
        }
        public string GetDataC() {
            return data.k;
        }
        public string GetSummary() {
            return summary;
        }
        public string GetUid() {
            return uid;
        }
        public int GetEventType() {
            return eventType;
        }
        /// <summary>
        /// Rebuilds both lists from the string set through SetDataC, which a LineReader2 reads with
        /// "," as the separator. Each entry adds exactly one item to inbound and one to outbound,
        /// so the two lists always have equal length.
        /// </summary>
        public void ParseHeaders() {
            inbound = new EntryList();
            outbound = new EntryList();
            LineReader2 reader = new LineReader2(data.k, ",", false);
            while (reader.O()) {
                string entry = reader.P();
                int index = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(entry, "=", 158, 'µ');
                // An entry with no '=' adds its trimmed text to inbound and an empty string to
                // outbound. Adding the empty string keeps the two lists aligned by index.
                if (index == -1) {
                    DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(inbound, nsoftware.core.CHTTPContextWrapper.TrimString<string>(entry, 'ȩ', 512), 'ǟ', 463);
                    DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(outbound, "", 'ɯ', 639);
                } else {
                    DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(inbound, nsoftware.core.CHTTPContextWrapper.TrimString<string>(PemEncodingHelper.SubstringRange(entry, 0, index), 'ɽ', 596), 'ʙ', 649);
                    outbound.Add(PemEncodingHelper.SubstringFrom(entry, index + 1).Trim());
                }
            }
        }
        /// <summary>
        /// A shallow copy, so the duplicate and the original share the same inbound and outbound
        /// lists.
        /// </summary>
        public object Duplicate() {
            return MemberwiseClone();
        }
    }
}

/*
 * Holds an entry's name, url, text, author, description, date, category, enabled flag and event
 * type, most of them inside a FeedItemData, while reference and remarks are plain fields.
 * Construction leaves every string empty, the event type at 0 and the entry enabled.
 * ParseDescription turns the description into two parallel lists of parameter names and values;
 * both lists stay null until it runs.
 */
namespace Asn1Codec {
    using System;
    using System.Collections;

    internal sealed class CalendarEvent {
        private const int EventType0 = 0;
        private const int EventType1 = 1;
        private const int EventType2 = 2;
        private const int EventType3 = 3;
        private const int EventType4 = 4;
        private const int EventTypeCount = 5;
        private string reference;
        private string remarks;
        private MelmeTro.MIRORELPanelEventArgs.FeedItemData data = new MelmeTro.MIRORELPanelEventArgs.FeedItemData();
        /// <summary>
        /// Filled only by ParseDescription, which replaces it on every run; entry i pairs with
        /// entry i of ParameterValues.
        /// </summary>
        public EntryList ParameterNames;
        public EntryList ParameterValues;

        public CalendarEvent() {
            this.data.Name = "";
            this.reference = "";
            this.data.Url = "";
            this.data.Text = "";
            this.data.Author = "";
            this.remarks = "";
            this.data.Description = "";
            this.data.Date = "";
            this.data.Category = "";
            this.data.Count = 0;
            this.data.Enabled = true;
            this.data.Count = 0;
            this.data.Enabled = true;
        }

        public void SetEnabled(bool value) {
            this.data.Enabled = value;
        }

        public void SetName(string value) {
            this.data.Name = value;
        }

        public void SetReference(string value) {
            this.reference = value;
        }

        public void SetUrl(string value) {
            this.data.Url = value;
        }

        public void SetText(string value) {
            this.data.Text = value;
        }

        public void SetAuthor(string value) {
            this.data.Author = value;
        }

        public void SetRemarks(string value) {
            this.remarks = value;
        }

        public void SetDescription(string value) {
            this.data.Description = value;
        }

        public void SetDate(string value) {
            this.data.Date = value;
        }

        public void SetCategory(string value) {
            this.data.Category = value;
        }

        /// <summary>
        /// Only 0 through 4 pass, matching EventTypeCount of 5. For example, 4 is stored, while 5
        /// or -1 throws OpmlException before anything changes.
        /// </summary>
        public void SetEventType(int value) {
            if (value < 0 || value >= 5) {
                throw new OpmlException(222, "Invalid EventType enumeration.");
            }

            // The event type is kept in data.Count, which GetEventType reads back.
            this.data.Count = value;
        }

        public bool IsEnabled() {
            return this.data.Enabled;
        }

        public string GetName() {
            return this.data.Name;
        }

        public string GetReference() {
            return this.reference;
        }

        public string GetUrl() {
            return this.data.Url;
        }

        public string GetText() {
            return this.data.Text;
        }

        public string GetAuthor() {
            return this.data.Author;
        }

        public string GetRemarks() {
            return this.remarks;
        }

        public string GetDescription() {
            return this.data.Description;
        }

        public string GetDate() {
            return this.data.Date;
        }

        public string GetCategory() {
            return this.data.Category;
        }

        public int GetEventType() {
            return this.data.Count;
        }

        /// <summary>
        /// Builds new lists from the current description, so it must run again after SetDescription
        /// to pick up the change. Each comma-separated token adds one name and one value, which
        /// keeps the two lists aligned by position.
        /// </summary>
        public void ParseDescription() {
            this.ParameterNames = new EntryList();
            this.ParameterValues = new EntryList();
            StringTokenizer tokenizer = new StringTokenizer(this.data.Description, ",", false);
            while (tokenizer.HasMoreTokens()) {
                string token = tokenizer.NextToken();
                int index = StringIndexer.N(token, "=", 166, 214);
                // With no index found (-1), the whole token goes through NormalizeValue as the
                // name, and an empty string is added as its value so the pair still lines up.
                if (index == -1) {
                    EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.ParameterNames, MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(token, 741, 'ʇ'), 235, 'ý');
                    EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.ParameterValues, "", 994, 'ϴ');
                } else {
                    // The name comes from NormalizeValue over BufferHelper.o(token, 0, index). The
                    // value is Substring2 of the token from index + 1, trimmed, and is added with
                    // plain Add rather than AddToList.
                    EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.ParameterNames, MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(BufferHelper.o(token, 0, index), 228, '\u0086'), 271, 'ę');
                    this.ParameterValues.Add (BufferHelper.Substring2(token, index + 1).Trim());
                }
            }
        }

        public object Clone() {
            return this.MemberwiseClone ();
        }
    }
}

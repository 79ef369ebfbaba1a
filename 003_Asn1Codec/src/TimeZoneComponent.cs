/*
 * Models an iCalendar VTIMEZONE component. Parse fills it from the /VCALENDAR/VTIMEZONE node of a
 * MarkupParser tree, the setters edit it, and Serialize writes it back as property lines through
 * CalendarClient.A into a ByteBuffer2. Many values live in a NumberBlock.MetadataBundle whose
 * member names differ from what they hold. Title holds the version and Subtitle holds
 * LAST-MODIFIED. Author, Publisher, Version and Summary hold the STANDARD RRULE, TZOFFSETFROM,
 * TZOFFSETTO and TZNAME. Comment, Url and Path hold the DAYLIGHT RRULE, TZOFFSETFROM and
 * TZOFFSETTO, and Identifier holds the source text.
 */
namespace Asn1Codec {
    internal sealed class TimeZoneComponent {
        private string tzId;
        private string url;
        private string standardStart;
        private string daylightStart;
        private string daylightName;
        /// <summary>
        /// The bundle is created at its declaration, so it already exists when the constructor's
        /// ResetValues writes into it.
        /// </summary>
        private NumberBlock.MetadataBundle bundle = new NumberBlock.MetadataBundle();
        public TimeZoneComponent() {
            ResetValues();
        }
        /// <summary>
        /// Clears every value to empty except the version, which becomes "2.0". HasData and
        /// Serialize ignore the version, so a freshly reset instance serializes to "".
        /// </summary>
        public void ResetValues() {
            tzId = "";
            bundle.Title = "2.0";
            bundle.Subtitle = "";
            url = "";
            standardStart = "";
            bundle.Author = "";
            bundle.Publisher = "";
            bundle.Version = "";
            bundle.Summary = "";
            daylightStart = "";
            bundle.Comment = "";
            bundle.Url = "";
            bundle.Path = "";
            daylightName = "";
            bundle.Identifier = "";
        }
        /// <summary>
        /// Reports whether any value other than the version has a positive length. This includes
        /// the URL and the source text, which Serialize never writes. So an instance holding only a
        /// URL still passes this check and gets the VTIMEZONE wrapper with TZID and LAST-MODIFIED
        /// passed empty.
        /// </summary>
        internal bool HasData() {
            return StringLengthHelper.LengthOf<string>(tzId, 475, 504) > 0 || StringLengthHelper.LengthOf<string>(bundle.Subtitle, 204, 239) > 0 || StringLengthHelper.LengthOf<string>(url, 146, 177) > 0 || StringLengthHelper.LengthOf<string>(bundle.Identifier, 1014, 981) > 0 || StringLengthHelper.LengthOf<string>(standardStart, 179, 144) > 0 || StringLengthHelper.LengthOf<string>(bundle.Author, 195, 224) > 0 || StringLengthHelper.LengthOf<string>(bundle.Publisher, 769, 802) > 0 || StringLengthHelper.LengthOf<string>(bundle.Version, 231, 196) > 0 || StringLengthHelper.LengthOf<string>(bundle.Summary, 857, 890) > 0 || StringLengthHelper.LengthOf<string>(daylightStart, 587, 616) > 0 || bundle.Comment.Length > 0 || daylightName.Length > 0 || bundle.Path.Length > 0 || bundle.Url.Length > 0;
        }
        /// <summary>
        /// Returns "" when HasData is false. Otherwise it always passes TZID and LAST-MODIFIED to
        /// CalendarClient.A. A STANDARD or DAYLIGHT sub-block is added only when at least one of
        /// its five values is non-empty.
        /// </summary>
        public string Serialize() {
            if (!HasData()) {
                return "";
            }
            ByteBuffer2 buffer = new ByteBuffer2();
            CalendarClient.A(buffer, "BEGIN", "VTIMEZONE");
            CalendarClient.A(buffer, "TZID", tzId);
            CalendarClient.A(buffer, "LAST-MODIFIED", bundle.Subtitle);
            // For example, if only daylight values are set, this test fails and the DAYLIGHT block
            // is the only one between the VTIMEZONE lines.
            if (StringLengthHelper.LengthOf<string>(standardStart, 424, 395) > 0 || StringLengthHelper.LengthOf<string>(bundle.Author, 1005, 974) > 0 || StringLengthHelper.LengthOf<string>(bundle.Publisher, 241, 210) > 0 || StringLengthHelper.LengthOf<string>(bundle.Version, 320, 355) > 0 || StringLengthHelper.LengthOf<string>(bundle.Summary, 377, 346) > 0) {
                CalendarClient.A(buffer, "BEGIN", "STANDARD");
                CalendarClient.A(buffer, "DTSTART", standardStart);
                CalendarClient.A(buffer, "RRULE", bundle.Author);
                CalendarClient.A(buffer, "TZOFFSETFROM", bundle.Publisher);
                CalendarClient.A(buffer, "TZOFFSETTO", bundle.Version);
                CalendarClient.A(buffer, "TZNAME", bundle.Summary);
                CalendarClient.A(buffer, "END", "STANDARD");
            }
            // The same rule as for STANDARD, here using daylightStart, Comment, Url, Path and
            // daylightName.
            if (StringLengthHelper.LengthOf<string>(daylightStart, 889, 858) > 0 || StringLengthHelper.LengthOf<string>(bundle.Comment, 823, 788) > 0 || StringLengthHelper.LengthOf<string>(bundle.Url, 346, 377) > 0 || StringLengthHelper.LengthOf<string>(bundle.Path, 619, 584) > 0 || StringLengthHelper.LengthOf<string>(daylightName, 531, 560) > 0) {
                CalendarClient.A(buffer, "BEGIN", "DAYLIGHT");
                CalendarClient.A(buffer, "DTSTART", daylightStart);
                CalendarClient.A(buffer, "RRULE", bundle.Comment);
                CalendarClient.A(buffer, "TZOFFSETFROM", bundle.Url);
                CalendarClient.A(buffer, "TZOFFSETTO", bundle.Path);
                CalendarClient.A(buffer, "TZNAME", daylightName);
                CalendarClient.A(buffer, "END", "DAYLIGHT");
            }
            CalendarClient.A(buffer, "END", "VTIMEZONE");
            return buffer.Q();
        }
        /// <summary>
        /// If the parser has no /VCALENDAR/VTIMEZONE node, this does nothing and earlier values
        /// stay. Otherwise it overwrites every value except the version with what reader.pR yields
        /// for each path, replacing values set earlier by setters or a previous Parse.
        /// </summary>
        public void Parse(MarkupParser parser) {
            IcalReader reader = new IcalReader();
            if (parser.HasXPathNode("/VCALENDAR/VTIMEZONE")) {
                // ValidateXPath is called on the VTIMEZONE path before GetNodeText, and the result
                // of GetNodeText becomes the source value that GetSource returns.
                parser.ValidateXPath("/VCALENDAR/VTIMEZONE");
                bundle.Identifier = parser.GetNodeText();
                tzId = reader.pR(parser, "/VCALENDAR/VTIMEZONE/TZID");
                bundle.Subtitle = reader.pR(parser, "/VCALENDAR/VTIMEZONE/LAST-MODIFIED");
                url = reader.pR(parser, "/VCALENDAR/VTIMEZONE/URL");
                // Each sub-component is read from its own path, so STANDARD and DAYLIGHT share
                // property names but end up in separate fields.
                standardStart = reader.pR(parser, "/VCALENDAR/VTIMEZONE/STANDARD/DTSTART");
                bundle.Author = reader.pR(parser, "/VCALENDAR/VTIMEZONE/STANDARD/RRULE");
                bundle.Publisher = reader.pR(parser, "/VCALENDAR/VTIMEZONE/STANDARD/TZOFFSETFROM");
                bundle.Version = reader.pR(parser, "/VCALENDAR/VTIMEZONE/STANDARD/TZOFFSETTO");
                bundle.Summary = reader.pR(parser, "/VCALENDAR/VTIMEZONE/STANDARD/TZNAME");
                daylightStart = reader.pR(parser, "/VCALENDAR/VTIMEZONE/DAYLIGHT/DTSTART");
                bundle.Comment = reader.pR(parser, "/VCALENDAR/VTIMEZONE/DAYLIGHT/RRULE");
                bundle.Url = reader.pR(parser, "/VCALENDAR/VTIMEZONE/DAYLIGHT/TZOFFSETFROM");
                bundle.Path = reader.pR(parser, "/VCALENDAR/VTIMEZONE/DAYLIGHT/TZOFFSETTO");
                daylightName = reader.pR(parser, "/VCALENDAR/VTIMEZONE/DAYLIGHT/TZNAME");
            }
        }
        public void SetTzId(string value) {
            tzId = value;
        }
        /// <summary>
        /// The version lives in bundle.Title. Besides its getter, only CopyFrom and ValuesEqual
        /// read it. Neither HasData nor Serialize uses it.
        /// </summary>
        public void SetVersion(string value) {
            bundle.Title = value;
        }
        public void SetLastModified(string value) {
            bundle.Subtitle = value;
        }
        public void SetUrl(string value) {
            url = value;
        }
        public void SetStandardStart(string value) {
            standardStart = value;
        }
        public void SetStandardRule(string value) {
            bundle.Author = value;
        }
        public void SetStandardFrom(string value) {
            bundle.Publisher = value;
        }
        public void SetStandardTo(string value) {
            bundle.Version = value;
        }
        public void SetStandardName(string value) {
            bundle.Summary = value;
        }
        public void SetDaylightStart(string value) {
            daylightStart = value;
        }
        public void SetDaylightRule(string value) {
            bundle.Comment = value;
        }
        public void SetDaylightFrom(string value) {
            bundle.Url = value;
        }
        public void SetDaylightTo(string value) {
            bundle.Path = value;
        }
        public void SetDaylightName(string value) {
            daylightName = value;
        }
        /// <summary>
        /// The source value counts toward HasData but is never written by Serialize.
        /// </summary>
        public void SetSource(string value) {
            bundle.Identifier = value;
        }
        public string GetTzId() {
            return tzId;
        }
        public string GetVersion() {
            return bundle.Title;
        }
        public string GetLastModified() {
            return bundle.Subtitle;
        }
        public string GetUrl() {
            return url;
        }
        public string GetStandardStart() {
            return standardStart;
        }
        public string GetStandardRule() {
            return bundle.Author;
        }
        public string GetStandardFrom() {
            return bundle.Publisher;
        }
        public string GetStandardTo() {
            return bundle.Version;
        }
        public string GetStandardName() {
            return bundle.Summary;
        }
        public string GetDaylightStart() {
            return daylightStart;
        }
        public string GetDaylightRule() {
            return bundle.Comment;
        }
        public string GetDaylightFrom() {
            return bundle.Url;
        }
        public string GetDaylightTo() {
            return bundle.Path;
        }
        public string GetDaylightName() {
            return daylightName;
        }
        public string GetSource() {
            return bundle.Identifier;
        }
        /// <summary>
        /// MemberwiseClone copies the bundle field itself, whereas CopyFrom copies each value into
        /// the new instance's own bundle.
        /// </summary>
        public object Duplicate() {
            return MemberwiseClone();
        }
        /// <summary>
        /// Returns null for null. A non-null object of another type gives a fresh reset instance,
        /// with empty values and version "2.0".
        /// </summary>
        public static TimeZoneComponent CopyFrom(object source) {
            if (source == null) {
                return null;
            }
            TimeZoneComponent copy = new TimeZoneComponent();
            TimeZoneComponent other = source as TimeZoneComponent;
            if (other != null) {
                copy.tzId = other.tzId;
                copy.bundle.Title = other.bundle.Title;
                copy.bundle.Subtitle = other.bundle.Subtitle;
                copy.url = other.url;
                copy.standardStart = other.standardStart;
                copy.bundle.Author = other.bundle.Author;
                copy.bundle.Publisher = other.bundle.Publisher;
                copy.bundle.Version = other.bundle.Version;
                copy.bundle.Summary = other.bundle.Summary;
                copy.daylightStart = other.daylightStart;
                copy.bundle.Comment = other.bundle.Comment;
                copy.bundle.Url = other.bundle.Url;
                copy.bundle.Path = other.bundle.Path;
                copy.daylightName = other.daylightName;
                copy.bundle.Identifier = other.bundle.Identifier;
            }
            return copy;
        }
        /// <summary>
        /// A null side is replaced by a newly reset instance, and then all fifteen values are
        /// compared in order until the first mismatch. A non-null argument of another type makes
        /// the cast throw InvalidCastException.
        /// </summary>
        public static bool ValuesEqual(object a, object b) {
            TimeZoneComponent left = a == null ? new TimeZoneComponent() : (TimeZoneComponent)a;
            TimeZoneComponent right = b == null ? new TimeZoneComponent() : (TimeZoneComponent)b;
            return XmlName.AreEqual<string, string>(left.tzId, right.tzId, 598, 545) && XmlName.AreEqual<string, string>(left.bundle.Title, right.bundle.Title, 460, 443) && XmlName.AreEqual<string, string>(left.bundle.Subtitle, right.bundle.Subtitle, 607, 552) && XmlName.AreEqual<string, string>(left.url, right.url, 638, 521) && XmlName.AreEqual<string, string>(left.standardStart, right.standardStart, 277, 354) && XmlName.AreEqual<string, string>(left.bundle.Author, right.bundle.Author, 158, 233) && XmlName.AreEqual<string, string>(left.bundle.Publisher, right.bundle.Publisher, 794, 877) && XmlName.AreEqual<string, string>(left.bundle.Version, right.bundle.Version, 836, 819) && XmlName.AreEqual<string, string>(left.bundle.Summary, right.bundle.Summary, 232, 159) && XmlName.AreEqual<string, string>(left.daylightStart, right.daylightStart, 217, 174) && XmlName.AreEqual<string, string>(left.bundle.Comment, right.bundle.Comment, 240, 135) && left.bundle.Url.Equals(right.bundle.Url) && left.bundle.Path.Equals(right.bundle.Path) && left.daylightName.Equals(right.daylightName) && left.bundle.Identifier.Equals(right.bundle.Identifier);
        }
        internal sealed class BufferState {
            internal byte[] data;
            internal bool isSet;
            internal BufferState() {
            }
        }
    }
}

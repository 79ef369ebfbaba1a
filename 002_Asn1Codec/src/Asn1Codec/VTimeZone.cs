/*
 * Models one VTIMEZONE block: a time zone id, last-modified text, a URL and raw text, plus a
 * STANDARD and a DAYLIGHT sub-block, each with start, rule, offset-from, offset-to and name. Parse
 * fills the fields from an XmlParser under /VCALENDAR/VTIMEZONE. Serialize writes them back out as
 * property lines through CalDavClient.WriteStringProperty, and Reset, Copy and AreEqual provide
 * the empty, copied and compared states. Most values sit in a ConfigStrings object called parts,
 * whose member names do not follow the properties they hold, so the setter and getter pairs show
 * which slot holds what. Version defaults to 2.0 and is neither written nor parsed.
 */
namespace Asn1Codec {
    using System;
    using System.Runtime.InteropServices;

    internal sealed partial class VTimeZone {

        private string tzid;
        private string version;
        private string lastModified;
        private string standardRule;
        private string daylightOffsetFrom;
        /// <summary>
        /// Slot map: Title holds the URL and Hint the raw text. Description and Value hold the
        /// STANDARD and DAYLIGHT DTSTART, and Path the DAYLIGHT RRULE. Prefix and Namespace hold
        /// the STANDARD offsets from and to, Key the DAYLIGHT offset to, and Name and Label the
        /// STANDARD and DAYLIGHT TZNAME.
        /// </summary>
        private MelmeTro.Formatters.SingleValueNotNullFormatter.ConfigStrings parts = new MelmeTro.Formatters.SingleValueNotNullFormatter.ConfigStrings();

        public VTimeZone() {
            this.Reset();
        }

        /// <summary>
        /// Sets every field to empty text except version, which becomes 2.0. The constructor runs
        /// only this, so a new instance and a reset one are alike.
        /// </summary>
        public void Reset() {
            this.tzid = "";
            this.version = "2.0";
            this.lastModified = "";
            this.parts.Title = "";
            this.parts.Description = "";
            this.standardRule = "";
            this.parts.Prefix = "";
            this.parts.Namespace = "";
            this.parts.Name = "";
            this.parts.Value = "";
            this.parts.Path = "";
            this.daylightOffsetFrom = "";
            this.parts.Key = "";
            this.parts.Label = "";
            this.parts.Hint = "";
        }

        /// <summary>
        /// True when any field other than version is non-empty, including the URL and raw text,
        /// which Serialize never writes. Version is left out, so a freshly Reset instance with its
        /// default of 2.0 still counts as empty.
        /// </summary>
        internal bool HasContent() {
            return ValueHelper.MeasureStringLength<string>(this.tzid, 104, 125) > 0 || ValueHelper.MeasureStringLength<string>(this.lastModified, 698, 687) > 0 || ValueHelper.MeasureStringLength<string>(this.parts.Title, 803, 822) > 0 || ValueHelper.MeasureStringLength<string>(this.parts.Hint, 251, 238) > 0 || ValueHelper.MeasureStringLength<string>(this.parts.Description, 692, 673) > 0 || ValueHelper.MeasureStringLength<string>(this.standardRule, 330, 351) > 0 || ValueHelper.MeasureStringLength<string>(this.parts.Prefix, 102, 115) > 0 || ValueHelper.MeasureStringLength<string>(this.parts.Namespace, 814, 827) > 0 || ValueHelper.MeasureStringLength<string>(this.parts.Name, 414, 395) > 0 || ValueHelper.MeasureStringLength<string>(this.parts.Value, 509, 488) > 0 || this.parts.Path.Length > 0 || this.parts.Label.Length > 0 || this.parts.Key.Length > 0 || this.daylightOffsetFrom.Length > 0;
        }

        /// <summary>
        /// Output order is fixed: BEGIN with VTIMEZONE, TZID, LAST-MODIFIED, an optional STANDARD
        /// block, an optional DAYLIGHT block, then END with VTIMEZONE.
        /// </summary>
        public string Serialize() {
            // An instance with no content yields an empty string rather than a bare BEGIN and END
            // pair.
            if (!this.HasContent ()) {
                return "";
            }

            ByteBuffer3 buffer = new ByteBuffer3();
            CalDavClient.WriteStringProperty(buffer, "BEGIN", "VTIMEZONE");
            // TZID and LAST-MODIFIED are passed to WriteStringProperty whether or not they are
            // empty. The URL and raw text are never written, although HasContent counts them.
            CalDavClient.WriteStringProperty(buffer, "TZID", this.tzid);
            CalDavClient.WriteStringProperty(buffer, "LAST-MODIFIED", this.lastModified);
            // The STANDARD block is written when any of its five values is non-empty, and then all
            // five are passed on, empty ones included. For example, with only the standard TZNAME
            // set, BEGIN STANDARD, DTSTART, RRULE, both offsets, TZNAME and END STANDARD are all
            // sent to WriteStringProperty.
            if (ValueHelper.MeasureStringLength<string>(this.parts.Description, 439, 418) > 0 || ValueHelper.MeasureStringLength<string>(this.standardRule, 611, 630) > 0 || ValueHelper.MeasureStringLength<string>(this.parts.Prefix, 307, 294) > 0 || ValueHelper.MeasureStringLength<string>(this.parts.Namespace, 22, 3) > 0 || ValueHelper.MeasureStringLength<string>(this.parts.Name, 872, 893) > 0) {
                CalDavClient.WriteStringProperty(buffer, "BEGIN", "STANDARD");
                CalDavClient.WriteStringProperty(buffer, "DTSTART", this.parts.Description);
                CalDavClient.WriteStringProperty(buffer, "RRULE", this.standardRule);
                CalDavClient.WriteStringProperty(buffer, "TZOFFSETFROM", this.parts.Prefix);
                CalDavClient.WriteStringProperty(buffer, "TZOFFSETTO", this.parts.Namespace);
                CalDavClient.WriteStringProperty(buffer, "TZNAME", this.parts.Name);
                CalDavClient.WriteStringProperty(buffer, "END", "STANDARD");
            }

            // The same rule applies to DAYLIGHT over Value, Path, daylightOffsetFrom, Key and
            // Label; with only standard fields set, this block is skipped entirely.
            if (ValueHelper.MeasureStringLength<string>(this.parts.Value, 863, 842) > 0 || ValueHelper.MeasureStringLength<string>(this.parts.Path, 226, 247) > 0 || ValueHelper.MeasureStringLength<string>(this.daylightOffsetFrom, 777, 796) > 0 || ValueHelper.MeasureStringLength<string>(this.parts.Key, 522, 543) > 0 || ValueHelper.MeasureStringLength<string>(this.parts.Label, 130, 151) > 0) {
                CalDavClient.WriteStringProperty(buffer, "BEGIN", "DAYLIGHT");
                CalDavClient.WriteStringProperty(buffer, "DTSTART", this.parts.Value);
                CalDavClient.WriteStringProperty(buffer, "RRULE", this.parts.Path);
                CalDavClient.WriteStringProperty(buffer, "TZOFFSETFROM", this.daylightOffsetFrom);
                CalDavClient.WriteStringProperty(buffer, "TZOFFSETTO", this.parts.Key);
                CalDavClient.WriteStringProperty(buffer, "TZNAME", this.parts.Label);
                CalDavClient.WriteStringProperty(buffer, "END", "DAYLIGHT");
            }

            CalDavClient.WriteStringProperty(buffer, "END", "VTIMEZONE");
            return buffer.o();
        }

        /// <summary>
        /// Creates a new IcsReader on each call. When no VTIMEZONE node matches, it returns and
        /// leaves every field as it was. Otherwise it overwrites every field except version,
        /// without calling Reset first, taking each value from reader.a at the property path that
        /// mirrors the one Serialize writes.
        /// </summary>
        public void Parse(XmlParser parser) {
            IcsReader reader = new IcsReader();
            if (!parser.HasXPathMatch("/VCALENDAR/VTIMEZONE")) {
                return;
            }

            // CheckXPath runs before GetNodeQName, and the name that call returns is kept as the
            // raw text in parts.Hint.
            parser.CheckXPath("/VCALENDAR/VTIMEZONE");
            this.parts.Hint = parser.GetNodeQName();
            this.tzid = reader.a(parser, "/VCALENDAR/VTIMEZONE/TZID");
            this.lastModified = reader.a(parser, "/VCALENDAR/VTIMEZONE/LAST-MODIFIED");
            // The URL lands in parts.Title; since Serialize writes no URL property, only the
            // fields themselves, Copy and AreEqual carry it.
            this.parts.Title = reader.a(parser, "/VCALENDAR/VTIMEZONE/URL");
            this.parts.Description = reader.a(parser, "/VCALENDAR/VTIMEZONE/STANDARD/DTSTART");
            this.standardRule = reader.a(parser, "/VCALENDAR/VTIMEZONE/STANDARD/RRULE");
            this.parts.Prefix = reader.a(parser, "/VCALENDAR/VTIMEZONE/STANDARD/TZOFFSETFROM");
            this.parts.Namespace = reader.a(parser, "/VCALENDAR/VTIMEZONE/STANDARD/TZOFFSETTO");
            this.parts.Name = reader.a(parser, "/VCALENDAR/VTIMEZONE/STANDARD/TZNAME");
            this.parts.Value = reader.a(parser, "/VCALENDAR/VTIMEZONE/DAYLIGHT/DTSTART");
            this.parts.Path = reader.a(parser, "/VCALENDAR/VTIMEZONE/DAYLIGHT/RRULE");
            this.daylightOffsetFrom = reader.a(parser, "/VCALENDAR/VTIMEZONE/DAYLIGHT/TZOFFSETFROM");
            this.parts.Key = reader.a(parser, "/VCALENDAR/VTIMEZONE/DAYLIGHT/TZOFFSETTO");
            this.parts.Label = reader.a(parser, "/VCALENDAR/VTIMEZONE/DAYLIGHT/TZNAME");
        }

        public void SetTzid(string value) {
            this.tzid = value;
        }

        public void SetVersion(string value) {
            this.version = value;
        }

        public void SetLastModified(string value) {
            this.lastModified = value;
        }

        public void SetUrl(string value) {
            this.parts.Title = value;
        }

        public void SetStandardStart(string value) {
            this.parts.Description = value;
        }

        public void SetStandardRule(string value) {
            this.standardRule = value;
        }

        public void SetStandardOffsetFrom(string value) {
            this.parts.Prefix = value;
        }

        public void SetStandardOffsetTo(string value) {
            this.parts.Namespace = value;
        }

        public void SetStandardName(string value) {
            this.parts.Name = value;
        }

        public void SetDaylightStart(string value) {
            this.parts.Value = value;
        }

        public void SetDaylightRule(string value) {
            this.parts.Path = value;
        }

        public void SetDaylightOffsetFrom(string value) {
            this.daylightOffsetFrom = value;
        }

        public void SetDaylightOffsetTo(string value) {
            this.parts.Key = value;
        }

        public void SetDaylightName(string value) {
            this.parts.Label = value;
        }

        /// <summary>
        /// Sets the same slot that Parse fills from GetNodeQName.
        /// </summary>
        public void SetRawText(string value) {
            this.parts.Hint = value;
        }

        public string GetTzid() {
            return this.tzid;
        }

        public string GetVersion() {
            return this.version;
        }

        public string GetLastModified() {
            return this.lastModified;
        }

        public string GetUrl() {
            return this.parts.Title;
        }

        public string GetStandardStart() {
            return this.parts.Description;
        }

        public string GetStandardRule() {
            return this.standardRule;
        }

        public string GetStandardOffsetFrom() {
            return this.parts.Prefix;
        }

        public string GetStandardOffsetTo() {
            return this.parts.Namespace;
        }

        public string GetStandardName() {
            return this.parts.Name;
        }

        public string GetDaylightStart() {
            return this.parts.Value;
        }

        public string GetDaylightRule() {
            return this.parts.Path;
        }

        public string GetDaylightOffsetFrom() {
            return this.daylightOffsetFrom;
        }

        public string GetDaylightOffsetTo() {
            return this.parts.Key;
        }

        public string GetDaylightName() {
            return this.parts.Label;
        }

        public string GetRawText() {
            return this.parts.Hint;
        }

        /// <summary>
        /// MemberwiseClone gives a shallow copy, whereas Copy builds a new instance and assigns
        /// each field into that instance's own parts object.
        /// </summary>
        public object Clone() {
            return this.MemberwiseClone ();
        }

        /// <summary>
        /// Null yields null, and an object of another type yields a fresh Reset instance with
        /// version 2.0. Otherwise all fifteen fields are copied, version and raw text among them.
        /// </summary>
        public static VTimeZone Copy(object source) {
            if (source == null) {
                return null;
            }

            VTimeZone copy = new VTimeZone();
            VTimeZone original = source as VTimeZone;
            if (original != null) {
                copy.tzid = original.tzid;
                copy.version = original.version;
                copy.lastModified = original.lastModified;
                copy.parts.Title = original.parts.Title;
                copy.parts.Description = original.parts.Description;
                copy.standardRule = original.standardRule;
                copy.parts.Prefix = original.parts.Prefix;
                copy.parts.Namespace = original.parts.Namespace;
                copy.parts.Name = original.parts.Name;
                copy.parts.Value = original.parts.Value;
                copy.parts.Path = original.parts.Path;
                copy.daylightOffsetFrom = original.daylightOffsetFrom;
                copy.parts.Key = original.parts.Key;
                copy.parts.Label = original.parts.Label;
                copy.parts.Hint = original.parts.Hint;
            }

            return copy;
        }

        /// <summary>
        /// A null side becomes a new instance, version 2.0 and every other field empty, so null is
        /// checked as if it were a freshly Reset instance. All fifteen fields are compared, version
        /// and raw text included, and the chain stops at the first mismatch; the last three use
        /// Equals on the left value.
        /// </summary>
        public static bool AreEqual(object first, object second) {
            VTimeZone left = first == null ? new VTimeZone() : (VTimeZone) first;
            VTimeZone right = second == null ? new VTimeZone() : (VTimeZone) second;
            return MelmeTro.unauth_rst.StringsEqual<string, string>(left.tzid, right.tzid, 188, 193) && MelmeTro.unauth_rst.StringsEqual<string, string>(left.version, right.version, 76, 49) && MelmeTro.unauth_rst.StringsEqual<string, string>(left.lastModified, right.lastModified, 817, 844) && MelmeTro.unauth_rst.StringsEqual<string, string>(left.parts.Title, right.parts.Title, 818, 847) && MelmeTro.unauth_rst.StringsEqual<string, string>(left.parts.Description, right.parts.Description, 232, 149) && MelmeTro.unauth_rst.StringsEqual<string, string>(left.standardRule, right.standardRule, 678, 731) && MelmeTro.unauth_rst.StringsEqual<string, string>(left.parts.Prefix, right.parts.Prefix, 88, 37) && MelmeTro.unauth_rst.StringsEqual<string, string>(left.parts.Namespace, right.parts.Namespace, 983, 938) && MelmeTro.unauth_rst.StringsEqual<string, string>(left.parts.Name, right.parts.Name, 201, 180) && MelmeTro.unauth_rst.StringsEqual<string, string>(left.parts.Value, right.parts.Value, 198, 187) && MelmeTro.unauth_rst.StringsEqual<string, string>(left.parts.Path, right.parts.Path, 478, 419) && MelmeTro.unauth_rst.StringsEqual<string, string>(left.daylightOffsetFrom, right.daylightOffsetFrom, 443, 454) && left.parts.Key.Equals (right.parts.Key) && left.parts.Label.Equals (right.parts.Label) && left.parts.Hint.Equals (right.parts.Hint);
        }
    }
}

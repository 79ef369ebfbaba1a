/*
 * Holds one calendar alarm (an iCalendar VALARM block) and converts it both ways.
 * LoadFromComponent fills the alarm from properties found under a parser path. BuildAlarmText
 * checks the values and writes them back out as VALARM text. Action, format type, attendee and
 * summary live in the item record (Count, Key, Value, Path), while the other values are plain
 * fields, so the constructors, Reset, CreateCopy and AreEqual all handle both. Action is an
 * integer from 0 to 3, and 0 means no alarm.
 */
namespace Asn1Codec
{
    internal sealed class CalendarAlarm
    {
        // Constants for alarm action values.
        private const int ActionNone = 0;

        private const int ActionAudio = 1;

        private const int ActionDisplay = 2;

        private const int ActionEmail = 3;

        private const int ActionCount = 4;

        private string attachment;

        private string duration;

        private string description;

        private string trigger;

        private int repeat;

        internal static char[] delimiters;

        /// <summary>
        /// Stores four alarm values rather than queue data: Count is the action, Key the format
        /// type, Value the attendee and Path the summary.
        /// </summary>
        private QueueStatusChecker.QueuedItem item;

        // Creates a new alarm with default settings.
        public CalendarAlarm()
        {
            // item is set up here before Reset, which writes into its members.
            item = new QueueStatusChecker.QueuedItem();
            item.Count = 0;
            repeat = 0;
            this.Reset();
        }

        /// <summary>
        /// Builds an alarm in one step, after the same defaults as the empty constructor; the
        /// action goes through SetAction, so a value outside 0 to 3 throws after the trigger is
        /// already stored.
        /// </summary>
        public CalendarAlarm(string trigger, int action)
        {
            item = new QueueStatusChecker.QueuedItem();
            item.Count = 0;
            repeat = 0;
            this.Reset();
            SetTrigger(trigger);
            SetAction(action);
        }

        // Public Methods
        public void Reset()
        {
            // Returns the alarm to its defaults: every text value becomes an empty string, the
            // action becomes 0 (none) and repeat becomes 0.
            attachment = "";
            item.Key = "";
            duration = "";
            description = "";
            item.Value = "";
            item.Path = "";
            trigger = "";
            item.Count = 0;
            repeat = 0;
        }

        public void SetAction(int action)
        {
            // Accepts only 0 (none), 1 (audio), 2 (display) and 3 (email); for example 4 or -1
            // throws PgpException 222 and leaves the current action unchanged.
            bool valid = action >= 0 && action < 4;
            if (!valid)
            {
                throw new PgpException(222, "Invalid value for AlarmAction.");
            }

            item.Count = action;
        }

        public void SetAttachment(string value)
        {
            attachment = value;
        }

        public void SetFormatType(string value)
        {
            item.Key = value;
        }

        public void SetDuration(string value)
        {
            duration = value;
        }

        public void SetDescription(string value)
        {
            description = value;
        }

        public void SetAttendee(string value)
        {
            item.Value = value;
        }

        public void SetSummary(string value)
        {
            item.Path = value;
        }

        public void SetTrigger(string value)
        {
            trigger = value;
        }

        public void SetRepeat(int value)
        {
            // No range check happens here; BuildAlarmText only checks repeat against duration.
            repeat = value;
        }

        public int Action()
        {
            return item.Count;
        }

        public string Attachment()
        {
            return attachment;
        }

        public string FormatType()
        {
            return item.Key;
        }

        public string Duration()
        {
            return duration;
        }

        public string Description()
        {
            return description;
        }

        public string Attendee()
        {
            return item.Value;
        }

        public string Summary()
        {
            return item.Path;
        }

        public string Trigger()
        {
            return trigger;
        }

        public int Repeat()
        {
            return repeat;
        }

        /// <summary>
        /// Reads each property from the element at path plus a suffix such as /DURATION and stores
        /// it through the setters; the alarm is not reset first, so values not overwritten below
        /// carry over.
        /// </summary>
        public void LoadFromComponent(MarkupParser parser, string path)
        {
            IcalReader reader = new IcalReader();
            string action = reader.ReadProperty(parser, path, "/ACTION");
            this.SetDuration(reader.ReadProperty(parser, path, "/DURATION"));
            SetDescription(reader.ReadProperty(parser, path, "/DESCRIPTION"));
            SetAttendee(reader.ReadProperty(parser, path, "/ATTENDEE"));
            SetSummary(reader.ReadProperty(parser, path, "/SUMMARY"));
            SetTrigger(reader.ReadProperty(parser, path, "/TRIGGER"));
            this.SetAttachment(reader.ReadProperty(parser, path, "/ATTACH"));
            SetRepeat(reader.ParseInt(reader.ReadProperty(parser, path, "/REPEAT")));
            // The ACTION text is mapped to its number after the other properties are read; any
            // other text, including a missing one, gives 0, so the alarm later builds as an empty
            // string.
            if (XmlName.AreEqual<string, string>(action, "AUDIO", 347, 300))
            {
                SetAction(1);
            }
            else if (XmlName.AreEqual<string, string>(action, "DISPLAY", 45, 90))
            {
                SetAction(2);
            }
            else if (XmlName.AreEqual<string, string>(action, "EMAIL", 166, 209))
            {
                SetAction(3);
            }
            else
            {
                SetAction(0);
            }

            // FMTTYPE is an attribute of the element at path; if validating the path or reading
            // the attribute raises PgpException, the format type keeps whatever value it had
            // before.
            try
            {
                parser.ValidateXPath(path);
                SetFormatType(parser.GetAttributeValueByName("FMTTYPE"));
            }
            catch (PgpException)
            {
            }
        }

        public string BuildAlarmText()
        {
            ByteBuffer2 buffer = new ByteBuffer2();
            // An alarm with action 0 produces no text and skips every check below.
            if (Action() == 0)
            {
                return "";
            }

            if (StringLengthHelper.LengthOf<string>(trigger, 1022, 989) == 0)
            {
                throw new PgpException(702, "A Trigger is required for each alarm.");
            }

            // Duration and repeat must be set together: duration PT5M with repeat 0 fails here,
            // and an empty duration with repeat 2 fails in the next check.
            if (StringLengthHelper.LengthOf<string>(duration, 473, 506) > 0 && repeat == 0)
            {
                throw new PgpException(703, "Alarm Duration and Repeat must both have a value, or both be 0.");
            }

            if (StringLengthHelper.LengthOf<string>(duration, 399, 428) == 0 && repeat > 0)
            {
                throw new PgpException(703, "Alarm Duration and Repeat must both have a value, or both be 0.");
            }

            string formatParameter = "";
            // The FMTTYPE parameter is built once from the format type passed through TrimString,
            // and is used only on the ATTACH lines of audio and email alarms.
            if (StringLengthHelper.LengthOf<string>(this.FormatType(), 597, 630) > 0)
            {
                formatParameter = AtomFeed.ConcatValues<string, string>("FMTTYPE=", nsoftware.core.CHTTPContextWrapper.TrimString<string>(this.FormatType(), 'ɝ', 628), 70, 127);
            }

            // TRIGGER, DURATION and REPEAT are written for every action, before the ACTION line;
            // each action then adds its own properties: audio the attachment, display the
            // description, and email the summary, description, attendee and attachment.
            CalendarClient.WriteProperty(buffer, "BEGIN", "VALARM");
            CalendarClient.WriteProperty(buffer, "TRIGGER", Trigger());
            CalendarClient.WriteProperty(buffer, "DURATION", Duration());
            CalendarClient.WriteIntProperty(buffer, "REPEAT", this.Repeat());
            switch (Action())
            {
                case 1:
                    CalendarClient.WriteProperty(buffer, "ACTION", "AUDIO");
                    CalendarClient.WritePropertyWithParams(buffer, "ATTACH", Attachment(), formatParameter);
                    break;
                case 2:
                    CalendarClient.WriteProperty(buffer, "ACTION", "DISPLAY");
                    CalendarClient.WriteProperty(buffer, "DESCRIPTION", Description());
                    break;
                case 3:
                    CalendarClient.WriteProperty(buffer, "ACTION", "EMAIL");
                    CalendarClient.WriteProperty(buffer, "SUMMARY", Summary());
                    CalendarClient.WriteProperty(buffer, "DESCRIPTION", Description());
                    CalendarClient.WriteProperty(buffer, "ATTENDEE", Attendee());
                    CalendarClient.WritePropertyWithParams(buffer, "ATTACH", Attachment(), formatParameter);
                    break;
                default:
                    throw new PgpException(222, "Invalid action encountered when building an alarm.");
            }

            CalendarClient.WriteProperty(buffer, "END", "VALARM");
            return buffer.GetString();
        }

        public object Clone()
        {
            // Returns a memberwise copy; CreateCopy instead builds a new alarm and copies each
            // value into it one by one.
            return MemberwiseClone();
        }

        public static CalendarAlarm CreateCopy(object source)
        {
            if (source == null)
            {
                return null;
            }

            // A source that is not a CalendarAlarm yields a default alarm rather than null.
            CalendarAlarm copy = new CalendarAlarm();
            CalendarAlarm original = source as CalendarAlarm;
            if (original != null)
            {
                copy.attachment = original.attachment;
                copy.item.Key = original.item.Key;
                copy.duration = original.duration;
                copy.description = original.description;
                copy.item.Value = original.item.Value;
                copy.item.Path = original.item.Path;
                copy.trigger = original.trigger;
                copy.item.Count = original.item.Count;
                copy.repeat = original.repeat;
            }

            return copy;
        }

        public static bool AreEqual(object first, object second)
        {
            // A null argument is compared as a newly built default alarm, so null equals an alarm
            // whose values are all empty or zero; a non-null argument of another type makes the
            // cast throw InvalidCastException.
            CalendarAlarm left = first == null ? new CalendarAlarm() : (CalendarAlarm)first;
            CalendarAlarm right = second == null ? new CalendarAlarm() : (CalendarAlarm)second;
            bool equal = XmlName.AreEqual<string, string>(left.attachment, right.attachment, 176, 199) && XmlName.AreEqual<string, string>(left.item.Key, right.item.Key, 183, 192) && XmlName.AreEqual<string, string>(left.duration, right.duration, 227, 148) && XmlName.AreEqual<string, string>(left.description, right.description, 859, 812) && XmlName.AreEqual<string, string>(left.item.Value, right.item.Value, 231, 144) && XmlName.AreEqual<string, string>(left.item.Path, right.item.Path, 260, 371) && XmlName.AreEqual<string, string>(left.trigger, right.trigger, 121, 14) && left.item.Count == right.item.Count && left.repeat == right.repeat;
            return equal;
        }
    }
}

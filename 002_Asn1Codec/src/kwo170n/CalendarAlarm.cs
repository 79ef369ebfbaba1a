/*
 * Holds the parts of one VALARM block: text fields plus an action code and a repeat count. Load
 * fills them from an RYQ document by reading path plus a property suffix through FpL. Build checks
 * the fields and writes them back out as property lines through RdZ into a GrowableByteBuffer.
 * Reset, which both constructors call first, makes every text field empty instead of null, which
 * the Length checks in Build depend on. Copy, Clone and AreEqual work field by field.
 */
using System;
using System.Collections;

namespace kwo170n
{
    internal sealed class CalendarAlarm
    {
        /// <summary>
        /// Codes kept in action: Build writes an ACTION line for 1 to 3 and returns an empty string
        /// for 0, while SetAction rejects 4.
        /// </summary>
        private const int ActionNone = 0;

        private const int ActionAudio = 1;

        private const int ActionDisplay = 2;

        private const int ActionEmail = 3;

        private const int ActionProcedure = 4;

        private string attachment;

        private string attachmentType;

        private string duration;

        private string description;

        private string attendee;

        private string summary;

        private string trigger;

        private int action = 0;

        private int repeat = 0;

        public CalendarAlarm() => Reset();

        /// <summary>
        /// Because this goes through SetAction, an action outside 0 to 3 throws CodedException 222
        /// here too.
        /// </summary>
        public CalendarAlarm(string trigger, int action)
        {
            Reset();
            this.SetTrigger(trigger);
            SetAction(action);
        }

        public void Reset()
        {
            attachment = "";
            attachmentType = "";
            duration = "";
            description = "";
            attendee = "";
            summary = "";
            trigger = "";
            action = 0;
            repeat = 0;
        }

        public void SetAction(int value)
        {
            // Accepts 0 to 3 only; anything else throws CodedException 222.
            if (value < 0 || value >= 4)
            {
                throw new CodedException(222, "Invalid value for AlarmAction.");
            }
            action = value;
        }

        public void SetAttachment(string value) => attachment = value;

        public void SetAttachmentType(string value) => attachmentType = value;

        public void SetDuration(string value) => duration = value;

        public void SetDescription(string value) => description = value;

        public void SetAttendee(string value) => attendee = value;

        public void SetSummary(string value) => summary = value;

        public void SetTrigger(string value) => trigger = value;

        public void SetRepeat(int value) => repeat = value;

        public int GetAction() => action;

        /// <summary>
        /// The interface-typed locals hold the same string reference, so each getter returns the
        /// field as stored, null included if a setter stored null.
        /// </summary>
        public string GetAttachment()
        {
            IEnumerable result = attachment;
            return (string)result;
        }

        public string GetAttachmentType()
        {
            IComparable result = attachmentType;
            return (string)result;
        }

        public string GetDuration()
        {
            IComparable result = duration;
            return result as string;
        }

        public string GetDescription()
        {
            IEquatable<string> result = description;
            return (string)result;
        }

        public string GetAttendee()
        {
            IEquatable<string> result = attendee;
            return (string)result;
        }

        public string GetSummary()
        {
            IConvertible result = summary;
            return result as string;
        }

        public string GetTrigger()
        {
            IComparable result = trigger;
            return (string)result;
        }

        public int GetRepeat() => repeat;

        /// <summary>
        /// Every property is read as path plus a suffix such as "/TRIGGER", and the text under
        /// /REPEAT goes through FpL.S to become the repeat count. Load does not call Reset, so if
        /// the FMTTYPE lookup below throws, attachmentType keeps its earlier value.
        /// </summary>
        public void Load(RYQ document, string path)
        {
            object reader = new FpL();
            IComparable comparable = ((FpL)reader).C(document, path, "/ACTION");
            SetDuration(((FpL)reader).C(document, path, "/DURATION"));
            SetDescription(((FpL)reader).C(document, path, "/DESCRIPTION"));
            SetAttendee(((FpL)reader).C(document, path, "/ATTENDEE"));
            SetSummary(((FpL)reader).C(document, path, "/SUMMARY"));
            SetTrigger(((FpL)reader).C(document, path, "/TRIGGER"));
            SetAttachment(((FpL)reader).C(document, path, "/ATTACH"));
            SetRepeat(((FpL)reader).S(((FpL)reader).C(document, path, "/REPEAT")));
            // Matching is exact and case-sensitive: "AUDIO" gives 1, "DISPLAY" 2 and "EMAIL" 3.
            // Anything else, including lowercase "audio" or an empty value, gives 0, which makes
            // Build write nothing.
            if ((string)comparable == "AUDIO")
            {
                SetAction(1);
            }
            else
            {
                if ((string)comparable == "DISPLAY")
                {
                    SetAction(2);
                }
                else
                {
                    if (comparable as string == "EMAIL")
                    {
                        SetAction(3);
                    }
                    else
                    {
                        SetAction(0);
                    }
                }
            }
            // An CodedException from either call is ignored.
            try
            {
                document.XX(path);
                SetAttachmentType(document.Z("FMTTYPE"));
            }
            catch (CodedException)
            {
            }
        }

        /// <summary>
        /// Validation runs only for a nonzero action, so an alarm with action 0 returns an empty
        /// string even without a trigger. Otherwise lines go out in a fixed order: BEGIN, TRIGGER,
        /// DURATION, REPEAT, the action's own lines, then END.
        /// </summary>
        public string Build()
        {
            object writer = new GrowableByteBuffer();
            IEquatable<string> typeParameter;
            object result;
            if (GetAction() == 0)
            {
                result = "";
            }
            else
            {
                // The trigger is checked first, so an alarm that lacks both a trigger and a valid
                // duration/repeat pair reports 702.
                if (trigger.Length == 0)
                {
                    throw new CodedException(702, "A Trigger is required for each alarm.");
                }
                // Duration and repeat go together: duration "PT5M" with repeat 0, or repeat 2 with
                // no duration, throws CodedException 703.
                if (duration.Length > 0 && repeat == 0)
                {
                    throw new CodedException(703, "Alarm Duration and Repeat must both have a value, or both be 0.");
                }
                if (duration.Length == 0 && repeat > 0)
                {
                    throw new CodedException(703, "Alarm Duration and Repeat must both have a value, or both be 0.");
                }
                // Built only from a nonempty attachment type: " text/plain " becomes
                // "FMTTYPE=text/plain". It is passed along with ATTACH for audio and email alarms.
                typeParameter = "";
                if (GetAttachmentType().Length > 0)
                {
                    typeParameter = "FMTTYPE=" + GetAttachmentType().Trim();
                }
                RdZ.O((GrowableByteBuffer)writer, "BEGIN", "VALARM");
                RdZ.O((GrowableByteBuffer)writer, "TRIGGER", GetTrigger());
                RdZ.O((GrowableByteBuffer)writer, "DURATION", GetDuration());
                RdZ.E((GrowableByteBuffer)writer, "REPEAT", GetRepeat());
                // Each action writes its own set of lines: AUDIO adds ATTACH, DISPLAY adds
                // DESCRIPTION, and EMAIL adds SUMMARY, DESCRIPTION, ATTENDEE and ATTACH.
                switch (GetAction())
                {
                    case 1:
                        RdZ.O((GrowableByteBuffer)writer, "ACTION", "AUDIO");
                        RdZ.r((GrowableByteBuffer)writer, "ATTACH", GetAttachment(), (string)typeParameter);
                        break;
                    case 2:
                        RdZ.O((GrowableByteBuffer)writer, "ACTION", "DISPLAY");
                        RdZ.O((GrowableByteBuffer)writer, "DESCRIPTION", GetDescription());
                        break;
                    case 3:
                        RdZ.O((GrowableByteBuffer)writer, "ACTION", "EMAIL");
                        RdZ.O((GrowableByteBuffer)writer, "SUMMARY", GetSummary());
                        RdZ.O((GrowableByteBuffer)writer, "DESCRIPTION", GetDescription());
                        RdZ.O((GrowableByteBuffer)writer, "ATTENDEE", GetAttendee());
                        RdZ.r((GrowableByteBuffer)writer, "ATTACH", GetAttachment(), (string)typeParameter);
                        break;
                    default:
                        throw new CodedException(222, "Invalid action encountered when building an alarm.");
                }
                RdZ.O((GrowableByteBuffer)writer, "END", "VALARM");
                result = ((GrowableByteBuffer)writer).i();
            }
            return (string)result;
        }

        /// <summary>
        /// A shallow copy; every field is a string or an int, so later setter calls on either
        /// object do not affect the other.
        /// </summary>
        public object Clone()
        {
            object result = MemberwiseClone();
            return result;
        }

        /// <summary>
        /// A null source gives null. A source that is not a CalendarAlarm gives a fresh alarm with
        /// all fields reset, not an error.
        /// </summary>
        public static CalendarAlarm Copy(object source)
        {
            object result;
            if (source == null)
            {
                result = null;
            }
            else
            {
                CalendarAlarm copy = new CalendarAlarm();
                if (source is CalendarAlarm)
                {
                    CalendarAlarm original = (CalendarAlarm)source;
                    copy.attachment = original.attachment;
                    copy.attachmentType = original.attachmentType;
                    copy.duration = original.duration;
                    copy.description = original.description;
                    copy.attendee = original.attendee;
                    copy.summary = original.summary;
                    copy.trigger = original.trigger;
                    copy.action = original.action;
                    copy.repeat = original.repeat;
                }
                result = copy;
            }
            return (CalendarAlarm)result;
        }

        /// <summary>
        /// A null argument counts as a freshly reset alarm, so AreEqual(null, new CalendarAlarm())
        /// is true. A non-null argument of another type throws InvalidCastException at the cast.
        /// String fields compare ordinally and case-sensitively.
        /// </summary>
        public static bool AreEqual(object first, object second)
        {
            object obj = ((first == null) ? new CalendarAlarm() : ((CalendarAlarm)first));
            object obj2 = ((second == null) ? new CalendarAlarm() : ((CalendarAlarm)second));
            bool result = ((CalendarAlarm)obj).attachment == ((CalendarAlarm)obj2).attachment
                && ((CalendarAlarm)obj).attachmentType == ((CalendarAlarm)obj2).attachmentType
                && ((CalendarAlarm)obj).duration == ((CalendarAlarm)obj2).duration
                && ((CalendarAlarm)obj).description == ((CalendarAlarm)obj2).description
                && ((CalendarAlarm)obj).attendee == ((CalendarAlarm)obj2).attendee
                && ((CalendarAlarm)obj).summary == ((CalendarAlarm)obj2).summary
                && ((CalendarAlarm)obj).trigger.Equals(((CalendarAlarm)obj2).trigger)
                && ((CalendarAlarm)obj).action == ((CalendarAlarm)obj2).action
                && ((CalendarAlarm)obj).repeat == ((CalendarAlarm)obj2).repeat;
            return result;
        }
    }
}

/*
 * Holds one calendar alarm (action, trigger, duration, repeat, description, summary, attendee,
 * attachment, format type), fills it from parsed XML under a given path, and writes it out as a
 * VALARM block. Some values sit in private string fields and the rest in the members of a single
 * `values` object, so every setter, getter, copy and compare must use the same member for each
 * value. `Load` maps action text to the numbers 0 to 3, and `Serialize` checks trigger, duration
 * and repeat before writing anything. `CopyOf` and `AreEqual` treat null as a freshly reset alarm.
 */
#pragma warning disable 1591

namespace Asn1Codec
{
	using System;
	using MelmeTro;

	internal sealed class CalendarAlarm
	{
		private const int ActionNone = 0;
		private const int ActionAudio = 1;
		private const int ActionDisplay = 2;
		private const int ActionEmail = 3;
		private const int ActionLimit = 4;

		private string attachment;
		private string duration;
		private string summary;
		/// <summary>
		/// Stores format type (`ResourceNames`), description (`ActionNames`), attendee
		/// (`ScriptName`), trigger (`Description`), action (`ResourceCount`) and repeat
		/// (`ActionCount`); the getters and setters below depend on this mapping.
		/// </summary>
		private MelmeTro.AppOps.DeleteConnection.ConnectionUsage values;

		public CalendarAlarm()
		{
			// `values` must exist before `Reset`, because `Reset` writes through it.
			this.values = new MelmeTro.AppOps.DeleteConnection.ConnectionUsage();
			int action = 0;
			this.values.ResourceCount = action;
			int repeat = 0;
			this.values.ActionCount = repeat;
			this.Reset();
		}

		public CalendarAlarm(string trigger, int action)
		{
			this.values = new MelmeTro.AppOps.DeleteConnection.ConnectionUsage();
			int initialAction = 0;
			this.values.ResourceCount = initialAction;
			int repeat = 0;
			this.values.ActionCount = repeat;
			this.Reset();
			// The trigger is set before the action, so an invalid action throws with the trigger
			// already stored on the partly built object.
			this.SetTrigger(trigger);
			this.SetAction(action);
		}

		public void Reset()
		{
			this.attachment = "";
			this.values.ResourceNames = "";
			this.duration = "";
			this.values.ActionNames = "";
			this.values.ScriptName = "";
			this.summary = "";
			this.values.Description = "";
			int action = 0;
			this.values.ResourceCount = action;
			int repeat = 0;
			this.values.ActionCount = repeat;
		}

		public void SetAction(int action)
		{
			// Only 0 to 3 are accepted: 0 means no alarm, and 1, 2 and 3 are the cases `Serialize`
			// writes; 4 is rejected with code 222.
			if (action < 0 || action >= 4)
			{
				OpmlException error = new OpmlException(222,
						"Invalid value for AlarmAction.");
				throw error;
			}
			this.values.ResourceCount = action;
		}

		public void SetAttachment(string value)
		{
			this.attachment = value;
		}

		public void SetFormatType(string value)
		{
			this.values.ResourceNames = value;
		}

		public void SetDuration(string value)
		{
			this.duration = value;
		}

		public void SetDescription(string value)
		{
			this.values.ActionNames = value;
		}

		public void SetAttendee(string value)
		{
			this.values.ScriptName = value;
		}

		public void SetSummary(string value)
		{
			this.summary = value;
		}

		public void SetTrigger(string value)
		{
			this.values.Description = value;
		}

		public void SetRepeat(int value)
		{
			this.values.ActionCount = value;
		}

		public int Action()
		{
			return this.values.ResourceCount;
		}

		public string Attachment()
		{
			return this.attachment;
		}

		public string FormatType()
		{
			return this.values.ResourceNames;
		}

		public string Duration()
		{
			return this.duration;
		}

		public string Description()
		{
			return this.values.ActionNames;
		}

		public string Attendee()
		{
			return this.values.ScriptName;
		}

		public string Summary()
		{
			return this.summary;
		}

		public string Trigger()
		{
			return this.values.Description;
		}

		public int Repeat()
		{
			return this.values.ActionCount;
		}

		public void Load(XmlParser parser, string path)
		{
			IcsReader reader = new IcsReader();
			// The ACTION text is read first and turned into a number only after the other values
			// are set.
			string action = reader.a(parser, path, "/ACTION");
			this.SetDuration(reader.a(parser, path, "/DURATION"));
			this.SetDescription(reader.a(parser, path, "/DESCRIPTION"));
			this.SetAttendee(reader.a(parser, path, "/ATTENDEE"));
			this.SetSummary(reader.a(parser, path, "/SUMMARY"));
			this.SetTrigger(reader.a(parser, path, "/TRIGGER"));
			this.SetAttachment(reader.a(parser, path, "/ATTACH"));
			// The REPEAT text is read as a string and passed to `reader.a` again to get the int
			// that `SetRepeat` needs.
			this.SetRepeat(reader.a(reader.a(parser, path, "/REPEAT")));

			if (MelmeTro.unauth_rst.StringsEqual<string, string>(action, "AUDIO", 30, 99))
			{
				this.SetAction(1);
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(action, "DISPLAY", 489, 404))
			{
				this.SetAction(2);
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(action, "EMAIL", 348, 289))
			{
				this.SetAction(3);
			}
			else
			{
				// Any text other than AUDIO, DISPLAY or EMAIL, including an empty one, becomes 0,
				// which makes `Serialize` return an empty string.
				this.SetAction(0);
			}

			// If the path check or the FMTTYPE lookup throws `OpmlException`, the error is
			// swallowed and the format type keeps its earlier value, since `Load` does not call
			// `Reset`.
			try
			{
				parser.CheckXPath(path);
				this.SetFormatType(parser.FindAttribute("FMTTYPE"));
			}
			catch (OpmlException)
			{
			}
		}

		public string Serialize()
		{
			string result = "";
			ByteBuffer3 buffer = new ByteBuffer3();
			int action = this.Action();
			string currentDuration = this.duration;
			MelmeTro.AppOps.DeleteConnection.ConnectionUsage store = this.values;

			// An alarm with action 0 produces "" and skips every validation below.
			if (action == 0)
			{
				return result;
			}

			if (ValueHelper.MeasureStringLength<string>(store.Description, 105, 124) == 0)
			{
				throw new OpmlException(702, "A Trigger is required for each alarm.");
			}
			else if (ValueHelper.MeasureStringLength<string>(currentDuration, 859, 846) > 0 && this.values.ActionCount == 0)
			{
				throw new OpmlException(703, "Alarm Duration and Repeat must both have a value, or both be 0.");
			}
			else if (ValueHelper.MeasureStringLength<string>(currentDuration, 876, 889) == 0
				&& this.values.ActionCount > 0)
			{
				throw new OpmlException(703, "Alarm Duration and Repeat must both have a value, or both be 0.");
			}

			string formatParameter = "";
			// The FMTTYPE parameter is built only when a format type is set and is passed only to
			// the ATTACH properties.
			if (ValueHelper.MeasureStringLength<string>(this.FormatType(), 104, 125) > 0)
			{
				formatParameter = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("FMTTYPE=",
					MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(this.FormatType(), 1013, 'Η'), 115, 'J');
			}

			// Properties are written in a fixed order: BEGIN, TRIGGER, DURATION, REPEAT, ACTION,
			// the properties for that action, then END.
			CalDavClient.WriteStringProperty(buffer, "BEGIN", "VALARM");
			CalDavClient.WriteStringProperty(buffer, "TRIGGER", this.Trigger());
			CalDavClient.WriteStringProperty(buffer, "DURATION", this.Duration());
			CalDavClient.WriteIntProperty(buffer, "REPEAT", this.Repeat());

			switch (this.Action())
			{
				case 1:
					CalDavClient.WriteStringProperty(buffer, "ACTION", "AUDIO");
					CalDavClient.WriteProperty(buffer, "ATTACH", this.Attachment(), formatParameter);
					break;
				case 2:
					CalDavClient.WriteStringProperty(buffer, "ACTION", "DISPLAY");
					CalDavClient.WriteStringProperty(buffer, "DESCRIPTION", this.Description());
					break;
				case 3:
					CalDavClient.WriteStringProperty(buffer, "ACTION", "EMAIL");
					CalDavClient.WriteStringProperty(buffer, "SUMMARY", this.Summary());
					CalDavClient.WriteStringProperty(buffer, "DESCRIPTION", this.Description());
					CalDavClient.WriteStringProperty(buffer, "ATTENDEE", this.Attendee());
					CalDavClient.WriteProperty(buffer, "ATTACH", this.Attachment(), formatParameter);
					break;
				// Any action outside 1 to 3 throws code 222 here, after BEGIN and the three shared
				// properties have already been written to the buffer.
				default:
					throw new OpmlException(222,
						"Invalid action encountered when building an alarm.");
			}

			CalDavClient.WriteStringProperty(buffer, "END", "VALARM");

			result = buffer.o();

			return result;
		}

		public object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>
		/// Returns null for null input, a reset alarm for an object that is not a `CalendarAlarm`,
		/// and otherwise a new alarm with its own `values` object holding each value copied one by
		/// one.
		/// </summary>
		public static CalendarAlarm CopyOf(object source)
		{
			CalendarAlarm
				copy,
				result;

			if (source == null)
			{
				result = null;
			}
			else
			{
				copy = new CalendarAlarm();

				if (source is CalendarAlarm)
				{
					CalendarAlarm original = (CalendarAlarm)source;
					copy.attachment = original.attachment;
					copy.values.ResourceNames = original.values.ResourceNames;
					copy.duration = original.duration;
					copy.values.ActionNames = original.values.ActionNames;
					copy.values.ScriptName = original.values.ScriptName;
					copy.summary = original.summary;
					copy.values.Description = original.values.Description;
					copy.values.ResourceCount = original.values.ResourceCount;
					copy.values.ActionCount = original.values.ActionCount;
				}

				result = copy;
			}

			return result;
		}

		/// <summary>
		/// A null argument is compared as a reset alarm, so two nulls are equal; a non-null
		/// argument of another type makes the cast throw `InvalidCastException`.
		/// </summary>
		public static bool AreEqual(object first, object second)
		{
			CalendarAlarm
				left = first == null ? new CalendarAlarm() : (CalendarAlarm)first,
				right = second == null ? new CalendarAlarm() : (CalendarAlarm)second;

			return MelmeTro.unauth_rst.StringsEqual<string, string>(left.attachment, right.attachment, 994, 927) &&
				MelmeTro.unauth_rst.StringsEqual<string, string>(left.values.ResourceNames, right.values.ResourceNames, 367, 274) &&
				MelmeTro.unauth_rst.StringsEqual<string, string>(left.duration, right.duration, 736, 669) &&
				MelmeTro.unauth_rst.StringsEqual<string, string>(left.values.ActionNames, right.values.ActionNames, 297, 340) &&
				MelmeTro.unauth_rst.StringsEqual<string, string>(left.values.ScriptName, right.values.ScriptName, 157, 224) &&
				MelmeTro.unauth_rst.StringsEqual<string, string>(left.summary, right.summary, 543, 610) &&
				MelmeTro.unauth_rst.StringsEqual<string, string>(left.values.Description, right.values.Description, 407, 490) &&
				left.values.ResourceCount == right.values.ResourceCount &&
				left.values.ActionCount == right.values.ActionCount;
		}
	}
}

#pragma warning restore 1591

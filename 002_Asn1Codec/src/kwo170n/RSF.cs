/*
 * Models one iCalendar VTIMEZONE component: a time zone id, last-modified and URL values, a
 * STANDARD and a DAYLIGHT sub-block each with start, rule, two offsets and a name, plus the raw
 * text of the component. Data comes in through the per-field setters or through v(RYQ), which
 * reads each property by path from a parsed calendar. It goes out through v(), which writes the
 * component as text and skips a sub-block whose fields all fail the check. f() resets everything,
 * and Q() reports whether anything is set, which decides whether v() writes anything at all.
 */
namespace kwo170n
{
	/// <summary>
	/// Summary description for VTimeZone.
	/// </summary>
	internal sealed class RSF
	{
		private string version;
		private string lastModified;
		private string url;
		private string standardStart;
		private string standardRule;
		private string standardOffsetFrom;
		private string standardOffsetTo;
		private string daylightOffsetFrom;
		private string rawText;
		/// <summary>
		/// Besides the plain fields, zone carries TZID in f, the STANDARD TZNAME in Q, and the
		/// DAYLIGHT DTSTART, RRULE, TZOFFSETTO and TZNAME in v, p, x and N.
		/// </summary>
		private SX.aac zone;

		public RSF()
		{
			f();
		}

		public void f()
		{
			zone.f = "";
			// Version is the only field not blank after a reset; it is neither written by v() nor
			// read by v(RYQ), so it changes only through T(string), vX or a clone.
			version = "2.0";
			lastModified = "";
			url = "";
			standardStart = "";
			standardRule = "";
			standardOffsetFrom = "";
			standardOffsetTo = "";
			zone.Q = "";
			zone.v = "";
			zone.p = "";
			daylightOffsetFrom = "";
			zone.x = "";
			zone.N = "";
			rawText = "";
		}

		/// <summary>
		/// Determines whether any property is defined.
		/// </summary>
		/// <returns></returns>
		internal bool Q()
		{
			// Version is left out of this test, so an instance holding only the default version
			// counts as empty. The last four fields are tested by Length directly, so a null in
			// any of them throws NullReferenceException.
			var defined =
				aR.h(zone.f, '˟', 'ʺ') > 0 ||
				aR.h(this.lastModified, 'ǃ', 'Ʀ') > 0 ||
				aR.h(url, 'ǔ', 'Ʊ') > 0 ||
				aR.h(rawText, 'Õ', '°') > 0 ||
				aR.h(standardStart, 'ɳ', 'Ȗ') > 0 ||
				aR.h(standardRule, 'ǟ', 'ƺ') > 0 ||
				aR.h(standardOffsetFrom, 'ƹ', 'ǜ') > 0 ||
				aR.h(standardOffsetTo, 'Ύ', 'ϫ') > 0 ||

				aR.h(this.zone.Q, 'ŗ', 'Ĳ') > 0 ||
				aR.h(this.zone.v, 'Ο', 'Ϻ') > 0 ||
				this.zone.p.Length > 0 ||
				this.zone.N.Length > 0 ||
				this.zone.x.Length > 0 ||
				daylightOffsetFrom.Length > 0;

			return defined;
		}

		/// <summary>
		/// Returns the TimeZone as string-data.
		/// </summary>
		/// <returns></returns>
		public string v()
		{
			// When Q() finds nothing set, the result is the empty string rather than an empty
			// BEGIN/END pair.
			if (!Q())
				return "";

			var writer = new GrowableByteBuffer();

			// The component carries TZID and LAST-MODIFIED at the top; URL and rawText are held
			// but never written here.
			RdZ.O(writer, "BEGIN", "VTIMEZONE");
			RdZ.O(writer, "TZID", zone.f);
			RdZ.O(writer, "LAST-MODIFIED", lastModified);
			// The STANDARD block is written only when at least one of its five fields passes the
			// check, so a zone with only daylight data gets no empty STANDARD block.
			if
			(
				aR.h(standardStart, 'Ύ', 'ϫ') > 0 ||
				aR.h(standardRule, 'ɧ', 'Ȃ') > 0 ||
				aR.h(standardOffsetFrom, 'ǚ', 'ƿ') > 0 ||
				aR.h(standardOffsetTo, '͠', '̅') > 0 ||
				aR.h(this.zone.Q, 'ͷ', '̒') > 0)
			{
				RdZ.O(writer, "BEGIN", "STANDARD");
				RdZ.O(writer, "DTSTART", standardStart);
				RdZ.O(writer, "RRULE", standardRule);
				RdZ.O(writer, "TZOFFSETFROM", standardOffsetFrom);
				RdZ.O(writer, "TZOFFSETTO", standardOffsetTo);
				RdZ.O(writer, "TZNAME", this.zone.Q);
				RdZ.O(writer, "END", "STANDARD");
			}

			// The DAYLIGHT block follows the same rule for its own five fields and always comes
			// after STANDARD.
			if
			(
				aR.h(zone.v, 'ƛ', 'Ǿ') > 0 ||
				aR.h(zone.p, 'ɚ', 'ȿ') > 0 ||
				aR.h(daylightOffsetFrom, 'ǉ', 'Ƭ') > 0 ||
				aR.h(zone.x, 'ͻ', '̞') > 0 ||
				aR.h(this.zone.N, 'ę', 'ż') > 0)
			{
				RdZ.O(writer, "BEGIN", "DAYLIGHT");
				RdZ.O(writer, "DTSTART", this.zone.v);
				RdZ.O(writer, "RRULE", this.zone.p);
				RdZ.O(writer, "TZOFFSETFROM", daylightOffsetFrom);
				RdZ.O(writer, "TZOFFSETTO", zone.x);
				RdZ.O(writer, "TZNAME", this.zone.N);
				RdZ.O(writer, "END", "DAYLIGHT");
			}

			RdZ.O(writer, "END", "VTIMEZONE");

			return writer.i();
		}

		/// <summary>
		/// Imports the time zone from the specified iCalendar data.
		/// </summary>
		/// <param name="calendar">Parsed iCalendar description.</param>
		public void v(RYQ calendar)
		{
			var reader = new FpL();

			// Verify whether VTIMEZONE component present
			if (!calendar.Xy("/VCALENDAR/VTIMEZONE"))
				return;

			// rawText holds whatever pg() returns after XX is called with the VTIMEZONE path.
			calendar.XX("/VCALENDAR/VTIMEZONE");
			rawText = calendar.pg();

			// Every field except version is overwritten from its matching path, with each STANDARD
			// and DAYLIGHT property read from its own sub-component.
			zone.f = reader.P(calendar, "/VCALENDAR/VTIMEZONE/TZID");
			lastModified = reader.P(calendar, "/VCALENDAR/VTIMEZONE/LAST-MODIFIED");
			this.url = reader.P(calendar, "/VCALENDAR/VTIMEZONE/URL");
			standardStart = reader.P(calendar, "/VCALENDAR/VTIMEZONE/STANDARD/DTSTART");
			standardRule = reader.P(calendar, "/VCALENDAR/VTIMEZONE/STANDARD/RRULE");
			standardOffsetFrom = reader.P(calendar, "/VCALENDAR/VTIMEZONE/STANDARD/TZOFFSETFROM");
			standardOffsetTo = reader.P(calendar, "/VCALENDAR/VTIMEZONE/STANDARD/TZOFFSETTO");
			zone.Q = reader.P(calendar, "/VCALENDAR/VTIMEZONE/STANDARD/TZNAME");
			zone.v = reader.P(calendar, "/VCALENDAR/VTIMEZONE/DAYLIGHT/DTSTART");
			zone.p = reader.P(calendar, "/VCALENDAR/VTIMEZONE/DAYLIGHT/RRULE");
			daylightOffsetFrom = reader.P(calendar, "/VCALENDAR/VTIMEZONE/DAYLIGHT/TZOFFSETFROM");
			zone.x = reader.P(calendar, "/VCALENDAR/VTIMEZONE/DAYLIGHT/TZOFFSETTO");
			zone.N = reader.P(calendar, "/VCALENDAR/VTIMEZONE/DAYLIGHT/TZNAME");
		}

		/// <summary>
		/// The setters from here on each store one value with no checks; X sets TZID and vv sets
		/// the raw text.
		/// </summary>
		public void X(string value)
		{
			zone.f = value;
		}

		public void T(string value)
		{
			version = value;
		}

		public void L(string value)
		{
			lastModified = value;
		}

		public void P(string value)
		{
			url = value;
		}

		public void D(string value)
		{
			standardStart = value;
		}

		public void f(string value)
		{
			standardRule = value;
		}

		public void a(string value)
		{
			standardOffsetFrom = value;
		}

		public void i(string value)
		{
			standardOffsetTo = value;
		}

		public void g(string value)
		{
			zone.Q = value;
		}

		public void u(string value)
		{
			zone.v = value;
		}

		public void C(string value)
		{
			zone.p = value;
		}

		public void Q(string value)
		{
			daylightOffsetFrom = value;
		}

		public void w(string value)
		{
			zone.x = value;
		}

		public void vY(string value)
		{
			zone.N = value;
		}

		public void vv(string value)
		{
			rawText = value;
		}

		/// <summary>
		/// The getters mirror the setters: N returns TZID, m the version and Qk the raw text.
		/// </summary>
		public string N()
		{
			return this.zone.f;
		}

		public string m()
		{
			return version;
		}

		public string r()
		{
			return this.lastModified;
		}

		public string w()
		{
			return url;
		}

		public string T()
		{
			return standardStart;
		}

		public string S()
		{
			return standardRule;
		}

		public string L()
		{
			return standardOffsetFrom;
		}

		public string Qf()
		{
			return standardOffsetTo;
		}

		public string QQ()
		{
			return this.zone.Q;
		}

		public string Qv()
		{
			return this.zone.v;
		}

		public string Qp()
		{
			return this.zone.p;
		}

		public string Qx()
		{
			return daylightOffsetFrom;
		}

		public string QN()
		{
			return this.zone.x;
		}

		public string Qm()
		{
			return zone.N;
		}

		public string Qk()
		{
			return rawText;
		}

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns></returns>
		public object Qc()
		{
			// The clone is shallow: reference-typed fields are shared, not duplicated.
			object clone = MemberwiseClone();
			return clone;
		}

		public static RSF vX(object source)
		{
			if (source == null)
				return null;

			// A null source gives null; any source that is not an RSF gives a freshly reset
			// instance with version "2.0".
			var copy = new RSF();

			var original = source as RSF;
			if (original != null)
			{
				copy.zone.f = original.zone.f;
				copy.version = original.version;
				copy.lastModified = original.lastModified;
				copy.url = original.url;
				copy.standardStart = original.standardStart;
				copy.standardRule = original.standardRule;
				copy.standardOffsetFrom = original.standardOffsetFrom;
				copy.standardOffsetTo = original.standardOffsetTo;
				copy.zone.Q = original.zone.Q;
				copy.zone.v = original.zone.v;
				copy.zone.p = original.zone.p;
				copy.daylightOffsetFrom = original.daylightOffsetFrom;
				copy.zone.x = original.zone.x;
				copy.zone.N = original.zone.N;
				copy.rawText = original.rawText;
			}

			return copy;
		}

		public static bool YG(object first, object second)
		{
			// Null arguments compare as reset instances, and a non-RSF argument makes the cast
			// throw. All fifteen fields, version and rawText included, must pass in order; the
			// last four use string.Equals, so a null in one of those fields of the left operand
			// throws NullReferenceException.
			var left = first == null ? new RSF() : (RSF)first;
			var right = second == null ? new RSF() : (RSF)second;
			return
				StringEqualsProxy.Q((string)left.zone.f, right.zone.f, 336, 362) &&
				StringEqualsProxy.Q((string)left.version, right.version, 160, 154) &&
				StringEqualsProxy.Q((string)left.lastModified, right.lastModified, 848, 874) &&
				StringEqualsProxy.Q((string)left.url, right.url, 776, 818) &&
				StringEqualsProxy.Q((string)left.standardStart, right.standardStart, 482, 472) &&
				StringEqualsProxy.Q((string)left.standardRule, right.standardRule, 786, 808) &&
				StringEqualsProxy.Q((string)left.standardOffsetFrom, right.standardOffsetFrom, 1020, 966) &&
				StringEqualsProxy.Q((string)left.standardOffsetTo, right.standardOffsetTo, 299, 273) &&
				StringEqualsProxy.Q((string)left.zone.Q, right.zone.Q, 654, 692) &&
				StringEqualsProxy.Q((string)left.zone.v, right.zone.v, 313, 259) &&
				StringEqualsProxy.Q((string)left.zone.p, right.zone.p, 768, 826) &&
				left.daylightOffsetFrom.Equals(right.daylightOffsetFrom) &&
				left.zone.x.Equals(right.zone.x) &&
				left.zone.N.Equals(right.zone.N) &&
				left.rawText.Equals(right.rawText);
		}
	}
}

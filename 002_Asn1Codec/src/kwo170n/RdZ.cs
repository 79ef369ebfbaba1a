/*
 * Talks CalDAV over the base class's HTTP plumbing and turns iCalendar text into one current
 * calendar component held in fields and in the shared state object. The request methods (fM, fQ,
 * fg, fz, Pt, Pf and the pass-throughs) each call AttachSettings first, then build an XML or
 * iCalendar body, send it, and read results back. Replies are rewritten by ConvertToXml into
 * nested elements and walked by path in ParseCalendar and ReadEvent, which report each component
 * to the RaO owner through L. SaveSnapshot keeps the raw calendar text beside copies of alarms,
 * free-busy periods, custom properties, timezone and recurrence, and fQ resends that text only
 * while IsSnapshotValid finds them unchanged. Most setters blank savedCalendar, which forces a
 * rebuild from fields on the next put or export.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using MelmeTro;

namespace kwo170n
{
	/// <summary>
	/// Holds both the outgoing request settings and the last parsed response, so request methods
	/// reset the response fields before sending.
	/// </summary>
	internal sealed class RdZ : Rdu
	{
		/// <summary>
		/// Same text as the literal "2.0" that ON, ResetEvent and ParseCalendar store in version.
		/// </summary>
		public const string goj = "2.0";

		private const string DefaultProductId = "/n software IPWorks CALDAV/S Component - www.nsoftware.com";

		/// <summary>
		/// Mode for ParseCalendar that reads only one component, chosen by a fixed priority order;
		/// used by the free-busy report.
		/// </summary>
		private const int ParseFirstComponent = 0;

		/// <summary>
		/// Mode for ParseCalendar that reports every VEVENT, VTODO, VJOURNAL and VFREEBUSY child of
		/// VCALENDAR through L.
		/// </summary>
		private const int ParseAllComponents = 1;

		public const int gol = 0;

		public const int gom = 1;

		public const int R = 2;

		public const int M = 3;

		public const int G = 4;

		public const int gon = 5;

		/// <summary>
		/// Matches the literal 222 thrown by Q for a bad EventType and by WriteEvent for VFREEBUSY.
		/// </summary>
		public const int goo = 222;

		public const int gop = 700;

		/// <summary>
		/// Passed to YI by ParseMultistatus when the response body has no bytes.
		/// </summary>
		public const int b = 701;

		public const int goq = 702;

		public const int j = 703;

		/// <summary>
		/// Code used for the exceptions thrown by Pf, BuildCalendarQuery and Om.
		/// </summary>
		public const int s = 704;

		private const string DavPrefix = "D";

		private const string CalDavPrefix = "C";

		/// <summary>
		/// Compared against each namespace entry in A by GetCalDavPrefix and bz, and registered
		/// under "C" by ON.
		/// </summary>
		private const string CalDavNamespace = "urn:ietf:params:xml:ns:caldav";

		private CalendarReportFilter reportFilter;

		private ObjectVector customProperties;

		/// <summary>
		/// Per-item results of RdC.m for the alarms held when the snapshot was taken;
		/// IsSnapshotValid compares state.c with this.
		/// </summary>
		private ObjectVector savedAlarms;

		/// <summary>
		/// Per-item results of RSk.y for the free-busy entries in state.d at snapshot time.
		/// </summary>
		private ObjectVector savedFreeBusy;

		private string serverProductId;

		private string maxDateTime;

		private string version;

		private string calendarData;

		private string attendees;

		private string categories;

		private string classification;

		private string created;

		private string description;

		private string lastModified;

		private string location;

		private string summary;

		private string transparency;

		private string uid;

		private string duration;

		private int priority;

		/// <summary>
		/// Raw calendar text from the last fetch, import or export; an empty value means fQ and Om
		/// must rebuild from fields.
		/// </summary>
		private string savedCalendar;

		/// <summary>
		/// Accumulates a multi-component calendar across the StartCalendar, BuildEvent and
		/// EndCalendar settings in dx.
		/// </summary>
		private GrowableByteBuffer calendarBuilder;

		private RSE recurrence;

		/// <summary>
		/// Set through the DebugTrace setting; when true ParseCalendar passes its XML to cc on
		/// channel 0 and reports per-component text instead of the whole body.
		/// </summary>
		internal bool gpg;

		private nkp.S state;

		/// <summary>
		/// Every collection is created before ON runs, so the getters return objects rather than
		/// null. Any CodedException from ON is swallowed so construction still succeeds.
		/// </summary>
		public RdZ(object owner, object context) : base(owner, context)
		{
			state = new nkp.S();
			state.N = new RSn();
			reportFilter = new CalendarReportFilter();
			state.H = new RSF();
			state.p = new RSF();
			state.c = new ObjectVector();
			state.d = new ObjectVector();
			customProperties = new ObjectVector();
			savedAlarms = new ObjectVector();
			savedFreeBusy = new ObjectVector();
			state.F = new ObjectVector();
			state.crz = 0;
			state.j = 0;
			state.q = 0;
			state.r = 0;
			goi = 0;
			priority = 0;
			savedCalendar = "";
			calendarBuilder = new GrowableByteBuffer();
			recurrence = new RSE();
			state.U = new RSE();
			gpg = false;

			// state.T is set only here and only for an RaO owner; with any other owner every
			// forwarding method below does nothing.
			if (owner is RaO)
			{
				state.T = (RaO)owner;
			}
			try
			{
				ON();
			}
			catch (CodedException)
			{
			}
		}

		/// <summary>
		/// Called by ReadEvent once per FREEBUSY line with its FBTYPE parameter and value text.
		/// </summary>
		public void g(string freeBusyType, string freeBusyRange)
		{
			if (state.T is RaO)
			{
				state.T.kn(freeBusyType, freeBusyRange);
			}
		}

		/// <summary>
		/// Reports one result (URL, status, ETag, data) to the owner; ParseCalendar,
		/// ParseMultistatus and Pf all go through here.
		/// </summary>
		public void L(string url, string status, string etag, string data)
		{
			if (state.T is RaO)
			{
				state.T.ls(url, status, etag, data);
			}
		}

		public override void YI(int code, string message)
		{
			if (state.T is RaO)
			{
				state.T.kj(code, message);
			}
		}

		/// <summary>
		/// The owner call reads gja[channel].u(position) before base.cc runs, so it sees the value
		/// as it was before the base handling of this data.
		/// </summary>
		public override void cc(int channel, long position, byte[] data)
		{
			if (state.T is RaO)
			{
				state.T.lh(channel, position, gja[channel].u(position), data);
			}
			base.cc(channel, position, data);
		}

		public override void lY(string text, int code, string description, string detail)
		{
			if (state.T is RaO)
			{
				state.T.cz(text, code, description);
			}
		}

		public override void YY(int level, string message)
		{
			if (state.T is RaO)
			{
				state.T.ko(level, message);
			}
		}

		/// <summary>
		/// Forwarded only while gga is null; otherwise the owner gets no call.
		/// </summary>
		public override void Yp(string name, string value)
		{
			if (state.T is RaO && gga == null)
			{
				state.T.kG(name, value);
			}
		}

		public override void Yn(string text, bool[] accept)
		{
			if (state.T is RaO)
			{
				state.T.kd(text, accept);
			}
		}

		public override void cI(string text, int code, string description)
		{
			if (state.T is RaO)
			{
				state.T.IA(text, code, description);
			}
		}

		public override void ds(int code)
		{
			if (state.T is RaO)
			{
				state.T.hb(code);
			}
		}

		public override void dh(int code)
		{
			if (state.T is RaO)
			{
				state.T.hs(code);
			}
		}

		public override void Y(string first, string second, string third, string fourth, string fifth, bool flag)
		{
			if (state.T is RaO && gga == null)
			{
				state.T.t(first, second, third, fourth, fifth, flag);
			}
		}

		/// <summary>
		/// Base handling runs first, then the owner is told.
		/// </summary>
		public override void YU(int level, string message)
		{
			base.YU(level, message);
			if (state.T is RaO)
			{
				state.T.kq(level, message);
			}
		}

		public override void cR(int code, string name, string value)
		{
			if (state.T is RaO)
			{
				state.T.Il(code, name, value);
			}
		}

		/// <summary>
		/// Ensures state.N exists and is bound to this instance, calling K only when r() returns
		/// some other object so repeated calls do not rebind.
		/// </summary>
		private void AttachSettings()
		{
			if (state.N == null)
			{
				state.N = new RSn();
			}
			if (!ReferenceEquals(state.N.r(), this))
			{
				state.N.K(this);
			}
		}

		public RSn i()
		{
			return state.N;
		}

		public CalendarReportFilter L()
		{
			return reportFilter;
		}

		public RSE D()
		{
			return recurrence;
		}

		public RSF X()
		{
			return state.H;
		}

		public ObjectVector g()
		{
			return state.c;
		}

		public ObjectVector K()
		{
			return customProperties;
		}

		public ObjectVector P()
		{
			return state.d;
		}

		public void f(RSn value)
		{
			state.N = value;
		}

		public void P(CalendarReportFilter value)
		{
			reportFilter = value;
		}

		public void D(RSE value)
		{
			recurrence = value;
		}

		public void E(RSF value)
		{
			state.H = value;
		}

		public void r(ObjectVector value)
		{
			state.c = value;
		}

		public void a(ObjectVector value)
		{
			customProperties = value;
		}

		public string B()
		{
			return gog;
		}

		public string H()
		{
			return state.G;
		}

		public void K(string value)
		{
			gog = value;
		}

		public void u(string value)
		{
			state.G = value;
		}

		/// <summary>
		/// Accepts 0 to 3 only, so 4 or -1 throws 222. Value 3 is stored here, but WriteEvent
		/// refuses to serialize it.
		/// </summary>
		public void Q(int value)
		{
			if (value < 0 || value >= 4)
			{
				throw new CodedException(222, "Invalid value for EventType.");
			}
			savedCalendar = "";
			state.r = value;
		}

		public void g(int value)
		{
			savedCalendar = "";
			priority = value;
		}

		public void ft(int value)
		{
			savedCalendar = "";
			goi = value;
		}

		public void ff(string value)
		{
			savedCalendar = "";
			attendees = value;
		}

		public void fP(string value)
		{
			savedCalendar = "";
			categories = value;
		}

		public void fW(string value)
		{
			savedCalendar = "";
			classification = value;
		}

		public void fD(string value)
		{
			savedCalendar = "";
			goh = value;
		}

		public void fh(string value)
		{
			savedCalendar = "";
			created = value;
		}

		public void fV(string value)
		{
			savedCalendar = "";
			description = value;
		}

		public void fY(string value)
		{
			savedCalendar = "";
			duration = value;
		}

		public void fo(string value)
		{
			savedCalendar = "";
			mp = value;
		}

		public void fb(string value)
		{
			savedCalendar = "";
			state.I = value;
		}

		public void fE(string value)
		{
			savedCalendar = "";
			lastModified = value;
		}

		public void fx(string value)
		{
			savedCalendar = "";
			location = value;
		}

		public void fr(string value)
		{
			savedCalendar = "";
			base.j = value;
		}

		public void fl(string value)
		{
			savedCalendar = "";
			state.K = value;
		}

		public void fa(string value)
		{
			savedCalendar = "";
			mX = value;
		}

		public void fI(string value)
		{
			savedCalendar = "";
			summary = value;
		}

		public void fj(string value)
		{
			savedCalendar = "";
			mD = value;
		}

		public void fK(string value)
		{
			savedCalendar = "";
			transparency = value;
		}

		public void fc(string value)
		{
			savedCalendar = "";
			uid = value;
		}

		public void fu(string value)
		{
			savedCalendar = "";
			ma = value;
		}

		/// <summary>
		/// Unlike the other setters this leaves savedCalendar alone, so ParseMultistatus and
		/// UpdateETag can store an ETag without invalidating the snapshot.
		/// </summary>
		public void fn(string value)
		{
			mm = value;
		}

		public int u()
		{
			return state.r;
		}

		public int m()
		{
			return priority;
		}

		public int N()
		{
			return goi;
		}

		public string y()
		{
			return ma;
		}

		public string r()
		{
			return z;
		}

		public string Z()
		{
			return attendees;
		}

		public string Oq()
		{
			return categories;
		}

		public string OO()
		{
			return classification;
		}

		public string OV()
		{
			return goh;
		}

		public string Oi()
		{
			return created;
		}

		public string OL()
		{
			return description;
		}

		public string OW()
		{
			return duration;
		}

		public string OD()
		{
			return mp;
		}

		public string OX()
		{
			return state.I;
		}

		public string Oe()
		{
			return lastModified;
		}

		public string Og()
		{
			return location;
		}

		public string OK()
		{
			return base.j;
		}

		public string OP()
		{
			return state.K;
		}

		public string OA()
		{
			return mX;
		}

		public string Os()
		{
			return summary;
		}

		public string OB()
		{
			return mD;
		}

		public string OH()
		{
			return transparency;
		}

		public string Ou()
		{
			return uid;
		}

		public string Oj()
		{
			return mm;
		}

		/// <summary>
		/// Sends MKCALENDAR with the XML from BuildMkCalendarRequest, after clearing the previous
		/// response fields.
		/// </summary>
		public void fM(string url)
		{
			AttachSettings();
			ResetResponse();
			Q(url, "MKCALENDAR", BuildMkCalendarRequest());
		}

		/// <summary>
		/// Uploads the current component as text/calendar. If the snapshot still matches the
		/// collections, the saved text is sent unchanged; otherwise BuildCalendar regenerates it
		/// from fields. The response ETag is stored afterwards through UpdateETag.
		/// </summary>
		public void fQ(string url)
		{
			AttachSettings();
			ResetResponse();
			this.Fa();
			bz("text/calendar");
			this.T(FN().B());
			if (IsSnapshotValid())
			{
				bc(TextByteUtil.HW(savedCalendar));
			}
			else
			{
				bc(TextByteUtil.HW(BuildCalendar()));
			}
			bs(url);
			bq(5);
			UpdateETag();
		}

		/// <summary>
		/// ParseCalendar runs before SaveSnapshot so the snapshot copies the alarms, free-busy list
		/// and recurrence just read from this same body.
		/// </summary>
		public void fg(string url)
		{
			AttachSettings();
			ResetEvent();
			Th(url);
			calendarData = TextByteUtil.Hu(EI());
			ParseCalendar(calendarData, ParseAllComponents);
			SaveSnapshot(TextByteUtil.Hu(EI()));
		}

		/// <summary>
		/// The OPTIONS method name is blanked in the finally block, so a failed request does not
		/// leave it set for later calls.
		/// </summary>
		public void fz(string url)
		{
			AttachSettings();
			ResetEvent();
			this.Fa();
			bs(url);
			Um("OPTIONS");
			this.T(FN().B());
			try
			{
				bX(1);
			}
			finally
			{
				Um("");
			}
		}

		/// <summary>
		/// Sends a calendar-query REPORT and hands the multistatus reply to ParseMultistatus, which
		/// reports each entry through L.
		/// </summary>
		public void Pt(string url)
		{
			AttachSettings();
			ResetEvent();
			Q(url, "REPORT", BuildCalendarQuery());
			ParseMultistatus();
		}

		/// <summary>
		/// Refuses to run unless the aR.h check on ReportFilter's start date (reportFilter.i()) is
		/// nonzero. Only the first component of the reply is parsed, then one L call reports the
		/// request URL, response status, header ETag and the whole body.
		/// </summary>
		public void Pf(string url)
		{
			AttachSettings();
			ResetEvent();
			if (reportFilter == null || aR.h<string>(reportFilter.i(), 'ˍ', 'ʨ') == 0)
			{
				throw new CodedException(s, "You must set a ReportFilter.StartDate before requesting a Free/Busy report.");
			}
			Q(url, "REPORT", BuildFreeBusyQuery());
			calendarData = TextByteUtil.Hu(EI());
			ParseFirstEvent(calendarData);
			UpdateETag();
			this.L(lJ(), Ks(), this.Oj(), calendarData);
		}

		public void H(string url, string method)
		{
			AttachSettings();
			Q(url, method);
		}

		public void u(string url, string destination)
		{
			AttachSettings();
			N(url, destination);
		}

		/// <summary>
		/// The XML content type is set before AttachSettings and the TF call.
		/// </summary>
		public void PP(string url)
		{
			bz("text/xml; charset=\"utf-8\"");
			AttachSettings();
			this.TF(url);
		}

		public void PW(string url)
		{
			bz("text/xml; charset=\"utf-8\"");
			AttachSettings();
			this.Tg(url);
		}

		public void PD(string url)
		{
			AttachSettings();
			this.Ta(url);
			UpdateETag();
		}

		/// <summary>
		/// Exports the calendar with a METHOD:REQUEST line. Without a valid snapshot it rebuilds
		/// with the method included. With one, the line is spliced in right after BEGIN:VCALENDAR
		/// when absent: "BEGIN:VCALENDAR\r\nVERSION:2.0" becomes
		/// "BEGIN:VCALENDAR\r\nMETHOD:REQUEST\r\nVERSION:2.0". The result is saved again so the
		/// next export returns it unchanged.
		/// </summary>
		public string Om()
		{
			if (!IsSnapshotValid())
			{
				calendarData = BuildCalendar(true);
				return calendarData;
			}
			if (savedCalendar.IndexOf("METHOD:") == -1)
			{
				string begin = "BEGIN:VCALENDAR";
				int num = savedCalendar.IndexOf(begin);
				if (num == -1)
				{
					throw new CodedException(s, "Unable to export this calendar. Missing BEGIN:VCALENDAR.");
				}
				string withMethod = savedCalendar.Substring(0, num + begin.Length) + "\r\nMETHOD:REQUEST" + savedCalendar.Substring(num + begin.Length);
				SaveSnapshot(withMethod);
			}
			return savedCalendar;
		}

		/// <summary>
		/// Imports text as if it had been fetched: every component is reported and the text becomes
		/// the snapshot.
		/// </summary>
		public void Ph(string text)
		{
			calendarData = text;
			ParseCalendar(text, ParseAllComponents);
			SaveSnapshot(text);
		}

		/// <summary>
		/// Appends rather than replaces, so the same name added twice is written twice by
		/// WriteEvent. Blanking savedCalendar makes the next put include it.
		/// </summary>
		public void T(string name, string value)
		{
			savedCalendar = "";
			if (customProperties == null)
			{
				customProperties = new ObjectVector();
			}
			ListAddProxy.R<object, System.Collections.ArrayList>(customProperties, new Rdi(name, value), 522, 617);
		}

		/// <summary>
		/// Restores defaults: DAV: under prefix "D" and the CalDAV namespace under "C", all limits
		/// 0, min and max dates and language empty, text/calendar content type, version 2.0, the
		/// default PRODID and ExpandRecurringEvents off. It also empties calendarBuilder and clears
		/// all response and component fields.
		/// </summary>
		public void ON()
		{
			base.bp();
			this.YE(true);
			ResetResponse();
			ResetEvent();
			reportFilter = new CalendarReportFilter();
			P(DavPrefix, "DAV:");
			P(CalDavPrefix, CalDavNamespace);
			state.crz = 0;
			state.j = 0;
			state.q = 0;
			gog = "";
			state.O = "";
			maxDateTime = "";
			V = "";
			state.E = "text/calendar";
			version = "2.0";
			state.G = DefaultProductId;
			state.M = false;
			if (calendarBuilder == null)
			{
				calendarBuilder = new GrowableByteBuffer();
			}
			calendarBuilder.D();
			UE(0L);
		}

		/// <summary>
		/// Clears only what a reply fills in (status, URL, calendar text, ETag, free-busy list,
		/// server identifiers); component properties stay for the next put.
		/// </summary>
		private void ResetResponse()
		{
			z = "";
			ma = "";
			calendarData = "";
			mm = "";
			state.d = new ObjectVector();
			serverProductId = "";
			state.B = "";
		}

		/// <summary>
		/// Clears every component property, alarms, timezone, recurrence and the snapshot text,
		/// then the response fields. Custom properties, the report filter and the request limits
		/// survive.
		/// </summary>
		private void ResetEvent()
		{
			serverProductId = "";
			state.B = "";
			savedCalendar = "";
			state.d = new ObjectVector();
			state.c = new ObjectVector();
			state.H = new RSF();
			version = "2.0";
			serverProductId = "";
			attendees = "";
			categories = "";
			classification = "";
			goh = "";
			created = "";
			description = "";
			mp = "";
			state.I = "";
			lastModified = "";
			location = "";
			base.j = "";
			recurrence = new RSE();
			state.K = "";
			mX = "";
			summary = "";
			mD = "";
			transparency = "";
			uid = "";
			duration = "";
			state.r = 0;
			goi = 0;
			priority = 0;
			ResetResponse();
		}

		/// <summary>
		/// Builds the MKCALENDAR body: a DAV set/prop block holding only the properties whose
		/// values pass their checks. The description carries an xml:lang from state.O, falling back
		/// to "en". Numeric limits are written only when above 0.
		/// </summary>
		private string BuildMkCalendarRequest()
		{
			GrowableByteBuffer fpd = new GrowableByteBuffer();
			string text = sA();
			string text2 = GetCalDavPrefix();
			fpd.S("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			fpd.S("\r\n<" + text2 + "mkcalendar" + base.Z() + ">\r\n");
			fpd.S("<" + text + "set>\r\n<" + text + "prop>\r\n");
			if (aR.h<string>(B(), '\u0085', 'à') > 0)
			{
				T(fpd, text, "displayname", B());
			}
			if (aR.h<string>(this.OL(), '͞', '̻') > 0)
			{
				string text3 = "xml:lang=\"" + ((aR.h<string>(state.O, '\u0098', 'ý') != 0) ? state.O : "en") + "\"";
				T(fpd, text2, "calendar-description", this.OL(), text3);
			}
			if (state.H.Q())
			{
				// The two literals join into "<![CDATA[", so the timezone text is embedded
				// unescaped inside a minimal VCALENDAR wrapper.
				fpd.S("<" + text2 + "calendar-timezone><![CD" + "ATA[");
				O(fpd, "BEGIN", "VCALENDAR");
				O(fpd, "PRODID", H());
				O(fpd, "VERSION", version);
				fpd.S(state.H.v());
				O(fpd, "END", "VCALENDAR");
				fpd.S("]]></" + text2 + "calendar-timezone>\r\n");
			}
			if (aR.h<string>(state.E, 'Ɍ', 'ȩ') > 0)
			{
				string attributes = "version=\"" + version + "\" content-type=\"" + state.E + "\"";
				fpd.S("<" + text2 + "supported-calendar-data>\r\n");
				T(fpd, text2, "calendar-data", "", attributes);
				fpd.S("</" + text2 + "supported-calendar-data>\r\n");
			}
			if (state.crz > 0)
			{
				v(fpd, text2, "max-instances", state.crz);
			}
			if (state.q > 0)
			{
				v(fpd, text2, "max-resource-size", state.q);
			}
			if (state.j > 0)
			{
				v(fpd, text2, "max-attendees-per-instance", state.j);
			}
			if (aR.h<string>(maxDateTime, '¯', 'Ê') > 0)
			{
				T(fpd, text2, "max-date-time", maxDateTime);
			}
			if (aR.h<string>(V, '|', '\u0019') > 0)
			{
				T(fpd, text2, "min-date-time", V);
			}
			fpd.S("</" + text + "prop>\r\n");
			fpd.S("</" + text + "set>\r\n");
			fpd.S("</" + text2 + "mkcalendar>\r\n");
			return fpd.i();
		}

		/// <summary>
		/// Builds a calendar-query with a prop section and a filter section. Filter type values map
		/// to 0 VEVENT, 1 VTODO, 2 VJOURNAL and 3 VFREEBUSY, while 4 leaves only the outer
		/// VCALENDAR comp-filter; any other value writes an empty name. Each comp-filter opened is
		/// closed at the end in reverse order.
		/// </summary>
		private string BuildCalendarQuery()
		{
			GrowableByteBuffer fpd = new GrowableByteBuffer();
			string text = sA();
			string text2 = GetCalDavPrefix();
			fpd.S("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<" + text2 + "calendar-query" + base.Z() + ">\r\n");
			g(fpd, text, "prop");
			if (reportFilter == null)
			{
				reportFilter = new CalendarReportFilter();
			}
			string startDate = reportFilter.i();
			string endDate = reportFilter.f();
			string recurStart = reportFilter.Q();
			string recurEnd = reportFilter.N();
			string alarmStart = reportFilter.P();
			string alarmEnd = reportFilter.w();
			// For type 3 with ReturnCalendarData set and a start or end date passing its check,
			// the dates go into limit-freebusy-set. Otherwise recurrence dates select expand or
			// limit-recurrence-set depending on ExpandRecurringEvents, and without them the query
			// asks for getetag plus optional empty calendar-data.
			if (reportFilter.r() != 3 || !reportFilter.v() || (aR.h<string>(startDate, 'ı', 'Ŕ') <= 0 && aR.h<string>(endDate, '͜', '̹') <= 0))
			{
				if (aR.h<string>(recurStart, 'Ĭ', 'ŉ') > 0 || aR.h<string>(recurEnd, 'Ϸ', 'Β') > 0)
				{
					if (!reportFilter.v())
					{
						// An expand or limit element only means something inside calendar-data, so
						// recurrence limits require ReturnCalendarData.
						throw new CodedException(s, "The ReturnCalendarData field must be true when filtering by Recurrence dates.");
					}
					g(fpd, text2, "calendar-data");
					WriteTimeRange(fpd, text2, state.M ? "expand" : "limit-recurrence-set", recurStart, recurEnd);
					S(fpd, text2, "calendar-data");
				}
				else
				{
					T(fpd, text, "getetag", "");
					if (reportFilter.v())
					{
						T(fpd, text2, "calendar-data", "");
					}
				}
			}
			else
			{
				g(fpd, text2, "calendar-data");
				WriteTimeRange(fpd, text2, "limit-freebusy-set", startDate, endDate);
				S(fpd, text2, "calendar-data");
			}
			S(fpd, text, "prop");
			g(fpd, text2, "filter");
			O(fpd, text2, "comp-filter", "name=\"VCALENDAR\"");
			if (reportFilter.r() != 4)
			{
				fpd.S("<" + text2 + "comp-filter name=\"");
				switch (reportFilter.r())
				{
				case 0:
					fpd.S("VEVENT");
					break;
				case 1:
					fpd.S("VTODO");
					break;
				case 3:
					fpd.S("VFREEBUSY");
					break;
				case 2:
					fpd.S("VJOURNAL");
					break;
				}
				fpd.S("\">\r\n");
			}
			WriteTimeRange(fpd, text2, "time-range", startDate, endDate);
			// Alarm limits become a nested VALARM comp-filter holding its own time-range, inside
			// the component filter.
			if (aR.h<string>(alarmStart, 'Ϊ', 'Ϗ') > 0 || aR.h<string>(alarmEnd, 'F', '#') > 0)
			{
				O(fpd, text2, "comp-filter", "name=\"VALARM\"");
				WriteTimeRange(fpd, text2, "time-range", alarmStart, alarmEnd);
				S(fpd, text2, "comp-filter");
			}
			if (aR.h<string>(reportFilter.S(), 'ˌ', 'ʩ') > 0)
			{
				O(fpd, text2, "prop-filter", "name=\"UID\"");
				T(fpd, text2, "text-match", reportFilter.S());
				S(fpd, text2, "prop-filter");
			}
			// reportFilter.m() runs first; then lists T and gpr are read in step by index. A name
			// whose match text fails the check becomes a self-closing prop-filter.
			if (aR.h<string>(reportFilter.K(), 'ÿ', '\u009A') > 0)
			{
				reportFilter.m();
				for (int i = 0; i < reportFilter.T.v(); i++)
				{
					string nameAttribute = "name=\"" + (string)reportFilter.T.i(i) + "\"";
					string match = (string)reportFilter.gpr.i(i);
					if (aR.h<string>(match, '́', '̤') > 0)
					{
						O(fpd, text2, "prop-filter", nameAttribute);
						T(fpd, text2, "text-match", match);
						S(fpd, text2, "prop-filter");
					}
					else
					{
						T(fpd, text2, "prop-filter", "", nameAttribute);
					}
				}
			}
			if (reportFilter.r() != 4)
			{
				S(fpd, text2, "comp-filter");
			}
			S(fpd, text2, "comp-filter");
			S(fpd, text2, "filter");
			// Whatever reportFilter.O() returns is appended unchanged after the filter element and
			// before the closing calendar-query tag.
			fpd.S(reportFilter.O());
			S(fpd, text2, "calendar-query");
			return fpd.i();
		}

		/// <summary>
		/// Starts with "C:" and scans every namespace entry; the last entry for the CalDAV
		/// namespace with a different prefix wins. For example, an entry mapping it to "cal" yields
		/// "cal:".
		/// </summary>
		private string GetCalDavPrefix()
		{
			string text = CalDavPrefix + ":";
			for (int i = 0; i < A.v(); i++)
			{
				Rag rag = (Rag)A.r(i);
				if (rag.f().Equals(CalDavNamespace) && aR.h<string>(rag.K(), 'Ŀ', 'Ś') > 0 && !rag.K().Equals(CalDavPrefix))
				{
					text = rag.K() + ":";
				}
			}
			return text;
		}

		/// <summary>
		/// Same scan as GetCalDavPrefix but for "DAV:", with "D:" as the default.
		/// </summary>
		protected internal override string sA()
		{
			string text = DavPrefix + ":";
			for (int i = 0; i < A.v(); i++)
			{
				Rag rag = (Rag)A.r(i);
				if (rag.f().Equals("DAV:") && aR.h<string>(rag.K(), 'Ő', 'ĵ') > 0 && !rag.K().Equals(DavPrefix))
				{
					text = rag.K() + ":";
				}
			}
			return text;
		}

		/// <summary>
		/// Writes nothing when both bounds fail their checks. When only end passes, attributes
		/// start with a space and T adds no second one. For example, start "S" and end "E" give
		/// start="S" end="E" on a self-closing element.
		/// </summary>
		private void WriteTimeRange(GrowableByteBuffer builder, string prefix, string name, string start, string end)
		{
			if (aR.h<string>(start, 'Ƌ', 'Ǯ') == 0 && aR.h<string>(end, 'Ϝ', 'ι') == 0)
			{
				return;
			}
			string attributes = "";
			if (aR.h<string>(start, 'ˤ', 'ʁ') > 0)
			{
				attributes = "start=\"" + start + "\"";
			}
			if (aR.h<string>(end, '˜', 'ʹ') > 0)
			{
				attributes = attributes + " end=\"" + end + "\"";
			}
			T(builder, prefix, name, "", attributes);
		}

		private string BuildFreeBusyQuery()
		{
			GrowableByteBuffer fpd = new GrowableByteBuffer();
			string prefix = GetCalDavPrefix();
			fpd.S("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			fpd.S("\r\n<" + prefix + "free-busy-query" + base.Z() + ">\r\n");
			WriteTimeRange(fpd, prefix, "time-range", reportFilter.i(), reportFilter.f());
			S(fpd, prefix, "free-busy-query");
			return fpd.i();
		}

		/// <summary>
		/// Adds the DAV: and CalDAV namespaces under their default prefixes only when no entry with
		/// that URI exists, so custom prefixes set by callers are kept.
		/// </summary>
		protected internal override void bz()
		{
			bool hasDav = false;
			bool hasCalDav = false;
			for (int i = 0; i < A.v(); i++)
			{
				Rag rag = (Rag)A.r(i);
				if ("DAV:".Equals(rag.f()))
				{
					hasDav = true;
				}
				if (CalDavNamespace.Equals(rag.f()))
				{
					hasCalDav = true;
				}
			}
			if (!hasDav)
			{
				ListAddProxy.R<object, System.Collections.ArrayList>(A, new Rag("DAV:", DavPrefix), 955, 984);
			}
			if (!hasCalDav)
			{
				A.Add(new Rag(CalDavNamespace, CalDavPrefix));
			}
		}

		private string BuildCalendar()
		{
			return BuildCalendar(false);
		}

		/// <summary>
		/// Produces one VCALENDAR holding exactly one component built from the current fields.
		/// </summary>
		private string BuildCalendar(bool withMethod)
		{
			GrowableByteBuffer fpd = new GrowableByteBuffer();
			WriteCalendarStart(fpd, withMethod);
			WriteEvent(fpd);
			WriteCalendarEnd(fpd);
			return fpd.i();
		}

		/// <summary>
		/// A null recurrence is replaced with a fresh one because WriteEvent reads from it without
		/// checking.
		/// </summary>
		private void WriteCalendarStart(GrowableByteBuffer builder, bool withMethod)
		{
			if (recurrence == null)
			{
				recurrence = new RSE();
			}
			bz("text/calendar");
			O(builder, "BEGIN", "VCALENDAR");
			O(builder, "PRODID", H());
			O(builder, "VERSION", version);
			if (withMethod)
			{
				O(builder, "METHOD", "REQUEST");
			}
			if (state.H != null)
			{
				builder.S(state.H.v());
			}
		}

		/// <summary>
		/// EventType 3 throws; any other value outside 0 to 2 keeps VEVENT. Properties are written
		/// in a fixed order, and r drops each one whose value fails its check, so unset fields
		/// simply disappear. Alarms are written from RdC.E() as stored, and custom properties come
		/// last, just before END.
		/// </summary>
		private void WriteEvent(GrowableByteBuffer builder)
		{
			string component = "VEVENT";
			switch (u())
			{
			case 0:
				component = "VEVENT";
				break;
			case 2:
				component = "VJOURNAL";
				break;
			case 1:
				component = "VTODO";
				break;
			case 3:
				throw new CodedException(222, "You cannot Put VFREEBUSY events.");
			}
			O(builder, "BEGIN", component);
			O(builder, "UID", this.Ou());
			O(builder, "DTSTAMP", this.OB());
			O(builder, "DTSTART", OP());
			// The comma-joined attendee string set by ff or gathered by ReadEvent is split back
			// into one ATTENDEE line per address.
			WriteValueList(builder, "ATTENDEE", this.Z());
			O(builder, "CATEGORIES", Oq());
			O(builder, "CLASS", this.OO());
			O(builder, "COMPLETED", OV());
			O(builder, "CREATED", this.Oi());
			O(builder, "DESCRIPTION", this.OL());
			O(builder, "DURATION", OW());
			O(builder, "DUE", OD());
			O(builder, "DTEND", this.OX());
			O(builder, "LAST-MODIFIED", Oe());
			O(builder, "LOCATION", this.Og());
			O(builder, "ORGANIZER", OK());
			E(builder, "PRIORITY", m());
			O(builder, "RDATE", recurrence.H());
			// Exception dates and their attribute list are split in step, so the Nth attribute
			// chunk goes with the Nth date.
			WriteValueList(builder, "EXDATE", recurrence.O(), recurrence.i());
			O(builder, "EXRULE", recurrence.g());
			O(builder, "RECURRENCE-ID", recurrence.J());
			O(builder, "RRULE", recurrence.a());
			E(builder, "SEQUENCE", N());
			O(builder, "STATUS", OA());
			O(builder, "SUMMARY", Os());
			O(builder, "TRANSP", this.OH());
			O(builder, "URL", ma);
			if (state.c == null)
			{
				state.c = new ObjectVector();
			}
			if (customProperties == null)
			{
				customProperties = new ObjectVector();
			}
			for (int i = 0; i < state.c.v(); i++)
			{
				RdC rdC = (RdC)state.c.i(i);
				builder.S(rdC.E());
			}
			for (int k = 0; k < customProperties.v(); k++)
			{
				Rdi rdi = (Rdi)customProperties.i(k);
				r(builder, rdi.J(), rdi.i(), rdi.P());
			}
			O(builder, "END", component);
		}

		private void WriteCalendarEnd(GrowableByteBuffer builder)
		{
			O(builder, "END", "VCALENDAR");
		}

		private void WriteValueList(GrowableByteBuffer builder, string name, string values)
		{
			WriteValueList(builder, name, values, "");
		}

		/// <summary>
		/// Splits values at commas and consumes attributes one comma-separated chunk per value. For
		/// example, values "a,b" and attributes "X=1" produce "NAME;X=1:a" and then "NAME:b",
		/// because the attribute list is empty after the first pass. A comma at index 0 does not
		/// count as a separator, since only num &gt; 0 continues the loop.
		/// </summary>
		private void WriteValueList(GrowableByteBuffer builder, string name, string values, string attributes)
		{
			if (values == null || aR.h<string>(values, 'Ǣ', 'Ƈ') <= 0)
			{
				return;
			}
			string text = "";
			string text2 = "";
			int num;
			int num2;
			do
			{
				num = values.IndexOf(",");
				if (num > 0)
				{
					text = values.Substring(0, num);
					values = values.Substring(num + 1);
					num2 = attributes.IndexOf(",");
					if (num2 >= 0)
					{
						text2 = attributes.Substring(0, num2);
						attributes = attributes.Substring(num2 + 1);
					}
					else
					{
						text2 = attributes;
						attributes = "";
					}
				}
				else
				{
					text = values;
					values = "";
					text2 = attributes;
					attributes = "";
				}
				r(builder, name, text, text2);
			}
			while (num > 0);
		}

		/// <summary>
		/// Each multistatus response is read into the fields and reported on its own. An
		/// unrecognized root throws.
		/// </summary>
		private void ParseMultistatus()
		{
			if (EI().Length == 0)
			{
				YI(b, "Calendar is empty.");
				return;
			}
			FpL fpL = new FpL();
			RYQ rYQ = new RYQ(state.T, new object());
			rYQ.DK(true);
			rYQ.Du(true);
			rYQ.DD(TextByteUtil.Hu(EI()));
			rYQ.XX("/");
			if (rYQ.pw().IndexOf("multistatus") == -1)
			{
				throw new CodedException(ComponentCore.V, "Unrecognized response.");
			}
			int num = rYQ.pX();
			for (int i = 0; i < num; i++)
			{
				// ResetEvent runs first for every entry so nothing from the previous response
				// leaks into this one; href, status and ETag are set after it.
				ResetEvent();
				ma = fpL.Q(rYQ, "/multistatus/[%i]/href", i);
				z = fpL.Q(rYQ, "/multistatus/[%i]/propstat/status", i);
				fn(fpL.Q(rYQ, "/multistatus/[%i]/propstat/prop/getetag", i));
				calendarData = fpL.Q(rYQ, "/multistatus/[%i]/propstat/prop/calendar-data", i);
				// A propstat status whose check returns 0 falls back to the response-level status
				// element.
				if (aR.h<string>(z, '˪', 'ʏ') == 0)
				{
					z = fpL.Q(rYQ, "/multistatus/[%i]/status", i);
				}
				// When calendar data is present ParseCalendar reports each component; otherwise a
				// single L call reports the entry with empty data.
				if (aR.h<string>(calendarData, 'ȑ', 'ɴ') > 0)
				{
					ParseCalendar(calendarData, ParseAllComponents);
				}
				else
				{
					this.L(y(), this.r(), this.Oj(), calendarData);
				}
				tK();
			}
		}

		/// <summary>
		/// Clears alarms, recurrence and attendees before reading, because attendees and exception
		/// dates are appended to. An element name outside the four component types returns early,
		/// leaving type 0 and the remaining properties untouched.
		/// </summary>
		private void ReadEvent(RYQ xml, string path)
		{
			FpL fpL = new FpL();
			recurrence = new RSE();
			state.c = new ObjectVector();
			ff("");
			if (state.d == null)
			{
				state.d = new ObjectVector();
			}
			Q(0);
			xml.XX(path);
			string text = xml.pw();
			if (TextByteUtil.Be(text, "VEVENT"))
			{
				Q(0);
			}
			else if (TextByteUtil.Be(text, "VTODO"))
			{
				Q(1);
			}
			else if (TextByteUtil.Be(text, "VJOURNAL"))
			{
				Q(2);
			}
			else if (TextByteUtil.Be(text, "VFREEBUSY"))
			{
				Q(3);
			}
			else
			{
				return;
			}
			// Each setter blanks savedCalendar, so callers such as fg and Ph must call
			// SaveSnapshot after parsing.
			this.g(fpL.S(fpL.C(xml, path, "/PRIORITY")));
			ft(fpL.S(fpL.C(xml, path, "/SEQUENCE")));
			fP(fpL.C(xml, path, "/CATEGORIES"));
			fW(fpL.C(xml, path, "/CLASS"));
			fD(fpL.C(xml, path, "/COMPLETED"));
			fh(fpL.C(xml, path, "/CREATED"));
			fV(fpL.C(xml, path, "/DESCRIPTION"));
			fY(fpL.C(xml, path, "/DURATION"));
			fo(fpL.C(xml, path, "/DUE"));
			fb(fpL.C(xml, path, "/DTEND"));
			fE(fpL.C(xml, path, "/LAST-MODIFIED"));
			fx(fpL.C(xml, path, "/LOCATION"));
			fr(fpL.C(xml, path, "/ORGANIZER"));
			recurrence.S(fpL.C(xml, path, "/RDATE"));
			recurrence.v(fpL.C(xml, path, "/EXRULE"));
			recurrence.T(fpL.C(xml, path, "/RECURRENCE-ID"));
			recurrence.X(fpL.C(xml, path, "/RRULE"));
			fl(fpL.C(xml, path, "/DTSTART"));
			fa(fpL.C(xml, path, "/STATUS"));
			fI(fpL.C(xml, path, "/SUMMARY"));
			fj(fpL.C(xml, path, "/DTSTAMP"));
			fK(fpL.C(xml, path, "/TRANSP"));
			fc(fpL.C(xml, path, "/UID"));
			ma = fpL.C(xml, path, "/URL");
			xml.XX(path);
			int num = xml.pX();
			// Children are addressed 1-based by position. Only VALARM, FREEBUSY, ATTENDEE and
			// EXDATE are handled here; the other properties were read above by name.
			for (int i = 1; i <= num; i++)
			{
				xml.XX(path + "/[" + i + "]");
				if (xml.pw().Equals("VALARM"))
				{
					RdC alarm = new RdC();
					alarm.D(xml, path + "/[" + i + "]");
					state.c.u(alarm);
					continue;
				}
				if (xml.pw().Equals("FREEBUSY"))
				{
					// Each free-busy period is stored, reported to the owner through g and
					// followed by tK, so the owner receives periods one at a time.
					string range = xml.UE();
					string type = xml.Z("FBTYPE");
					state.d.u(new RSk(type, range));
					this.g(type, range);
					tK();
					continue;
				}
				if (xml.pw().Equals("ATTENDEE") && aR.h<string>(xml.UE(), '˿', 'ʚ') > 0)
				{
					if (aR.h<string>(attendees, 'ʂ', '˧') > 0)
					{
						attendees += ",";
					}
					attendees += xml.UE();
					continue;
				}
				if (xml.pw().Equals("EXDATE") && aR.h<string>(xml.UE(), 'ƽ', 'ǘ') > 0)
				{
					string exceptionDates = recurrence.O();
					if (exceptionDates != null && aR.h<string>(exceptionDates, 'T', '1') > 0)
					{
						exceptionDates += ",";
					}
					exceptionDates += xml.UE();
					recurrence.D(exceptionDates);
				}
			}
		}

		private void ParseFirstEvent(string text)
		{
			ParseCalendar(text, ParseFirstComponent);
		}

		/// <summary>
		/// Converts the text to markup, loads the timezone into state.H and falls back to version
		/// "2.0" when the parsed version fails its check.
		/// </summary>
		private void ParseCalendar(string text, int mode)
		{
			string xmlText = ConvertToXml(text);
			if (gpg)
			{
				cc(0, 0L, TextByteUtil.HW(xmlText));
			}
			RYQ rYQ = new RYQ(state.T, new object());
			rYQ.Du(true);
			rYQ.DK(true);
			rYQ.DD(xmlText);
			state.H.v(rYQ);
			FpL fpL = new FpL();
			serverProductId = fpL.P(rYQ, "/VCALENDAR/PRODID");
			version = fpL.P(rYQ, "/VCALENDAR/VERSION");
			if (aR.h<string>(version, 't', '\u0011') == 0)
			{
				version = "2.0";
			}
			// Single-component mode picks the first of VEVENT, VTODO, VJOURNAL, VFREEBUSY present.
			// When none exist, the type stays 0 and nothing is read.
			if (mode == ParseFirstComponent)
			{
				Q(0);
				string componentPath = "";
				if (rYQ.Xy("/VCALENDAR/VEVENT"))
				{
					componentPath = "/VCALENDAR/VEVENT";
				}
				else if (rYQ.Xy("/VCALENDAR/VTODO"))
				{
					componentPath = "/VCALENDAR/VTODO";
				}
				else if (rYQ.Xy("/VCALENDAR/VJOURNAL"))
				{
					componentPath = "/VCALENDAR/VJOURNAL";
				}
				else
				{
					if (!rYQ.Xy("/VCALENDAR/VFREEBUSY"))
					{
						return;
					}
					componentPath = "/VCALENDAR/VFREEBUSY";
				}
				ReadEvent(rYQ, componentPath);
				return;
			}
			if (mode != ParseAllComponents)
			{
				return;
			}
			// The ETag already stored is kept aside because UpdateETag replaces it from the reply
			// headers. A multistatus entry whose ETag came from XML therefore keeps it when the
			// header has none.
			string previousETag = this.Oj();
			UpdateETag();
			string status = (aR.h<string>(this.r(), 'į', 'Ŋ') > 0) ? this.r() : Ks();
			string etag = (aR.h<string>(this.Oj(), '˒', 'ʷ') > 0) ? this.Oj() : previousETag;
			string data = calendarData;
			// The URL falls back to lJ() when no href was set. Inside the loop a component's own
			// URL property, read into ma by ReadEvent, overrides it.
			string url = (aR.h<string>(ma, '\u00A0', 'Å') > 0) ? ma : lJ();
			rYQ.XX("/VCALENDAR");
			int num = rYQ.pX();
			for (int i = 1; i <= num; i++)
			{
				string componentPath = "/VCALENDAR/[" + i + "]";
				rYQ.XX(componentPath);
				string name = rYQ.pw();
				if (TextByteUtil.Be(name, "VEVENT") || TextByteUtil.Be(name, "VTODO") || TextByteUtil.Be(name, "VJOURNAL") || TextByteUtil.Be(name, "VFREEBUSY"))
				{
					if (gpg)
					{
						data = rYQ.pg();
					}
					ReadEvent(rYQ, componentPath);
					this.L((aR.h<string>(ma, '\u001C', 'y') > 0) ? ma : url, status, etag, data);
					tK();
				}
			}
		}

		/// <summary>
		/// Rewrites iCalendar content lines as markup: BEGIN and END lines become open and close
		/// tags. For other lines, the text from line.T() is split on ';', the first token becomes
		/// the element name and the rest become space-separated attribute text.
		/// </summary>
		private string ConvertToXml(string text)
		{
			GrowableByteBuffer output = new GrowableByteBuffer();
			ObjectVector lines = new ObjectVector();
			Riw normalized = new Riw();
			// Line breaks are paired up as the text is copied: a '\r' is added before a '\n' not
			// preceded by one, and a '\n' after a '\r' that is last or not followed by one.
			for (int i = 0; i < aR.h<string>(text, '̶', '͓'); i++)
			{
				if (i > 0 && RBg.m<string>(text, i, 'X', 'T') == '\n' && RBg.m<string>(text, i - 1, 'ȫ', 'ȧ') != '\r')
				{
					normalized.Fz('\r');
				}
				normalized.Fz(RBg.m<string>(text, i, 'φ', 'ϊ'));
				if (RBg.m<string>(text, i, '˒', '˞') == '\r' && (i == aR.h<string>(text, 'Ο', 'Ϻ') - 1 || RBg.m<string>(text, i + 1, 'ʏ', 'ʃ') != '\n'))
				{
					normalized.Fz('\n');
				}
			}
			RjM.w(lines, normalized.B());
			for (int i = 0; i < lines.v(); i++)
			{
				RLj line = (RLj)lines.i(i);
				if (line.w("BEGIN"))
				{
					output.S("<" + line.v() + ">\r\n");
				}
				else if (line.w("END"))
				{
					output.S("</" + line.v() + ">\r\n");
				}
				else
				{
					Asn1Codec.StringTokenizer tokens = new Asn1Codec.StringTokenizer(line.T(), ";");
					string name = tokens.NextToken();
					string attributes = "";
					while (tokens.HasMoreTokens())
					{
						attributes = attributes + " " + tokens.NextToken();
					}
					output.S("<" + name + attributes + ">");
					// Removing CRLF-space undoes line folding, so a folded value becomes one
					// element body before escaping.
					output.S(EscapeXml(line.v().Replace("\r\n ", "")));
					output.S("</" + name + ">\r\n");
				}
			}
			return output.i();
		}

		/// <summary>
		/// Looks up the ETag entry from base.y; an absent entry clears the stored ETag instead of
		/// keeping a stale one.
		/// </summary>
		private void UpdateETag()
		{
			RLj etag = RjM.C(base.y, "ETag") as RLj;
			if (etag == null)
			{
				fn("");
			}
			else
			{
				fn(etag.v());
			}
		}

		/// <summary>
		/// An empty or null text clears the snapshot entirely. Otherwise the current alarms,
		/// free-busy entries, custom properties, timezone and recurrence are recorded, for
		/// IsSnapshotValid to compare against later.
		/// </summary>
		private void SaveSnapshot(string calendar)
		{
			if (calendar == null || aR.h<string>(calendar, 'Ʀ', 'ǃ') == 0)
			{
				ClearSnapshot();
				return;
			}
			savedCalendar = calendar;
			savedAlarms = new ObjectVector();
			savedFreeBusy = new ObjectVector();
			state.F = new ObjectVector();
			for (int i = 0; state.c != null && i < state.c.v(); i++)
			{
				savedAlarms.u(RdC.m(state.c.r(i)));
			}
			for (int i = 0; state.d != null && i < state.d.v(); i++)
			{
				savedFreeBusy.u(RSk.y(state.d.r(i)));
			}
			for (int i = 0; customProperties != null && i < customProperties.v(); i++)
			{
				state.F.u(Rdi.J(customProperties.r(i)));
			}
			state.p = RSF.vX(state.H);
			state.U = RSE.N(recurrence);
		}

		private void ClearSnapshot()
		{
			savedCalendar = "";
			savedAlarms = null;
			savedFreeBusy = null;
			state.F = null;
			state.p = null;
			state.U = null;
		}

		/// <summary>
		/// Null lists count as empty. Checks run in order: alarms, free-busy, custom properties,
		/// timezone, recurrence. The first mismatch clears the snapshot, so later calls fail at the
		/// first test. For example, two saved alarms against three current ones clears it, and fQ
		/// then rebuilds.
		/// </summary>
		private bool IsSnapshotValid()
		{
			if (savedCalendar == null || aR.h<string>(savedCalendar, 'þ', '\u009B') <= 0)
			{
				ClearSnapshot();
				return false;
			}
			ObjectVector current = state.c;
			ObjectVector saved = savedAlarms;
			if (current == null)
			{
				current = new ObjectVector();
			}
			if (saved == null)
			{
				saved = new ObjectVector();
			}
			if (current.v() != saved.v())
			{
				ClearSnapshot();
				return false;
			}
			for (int i = 0; i < current.v(); i++)
			{
				if (!RdC.u(current.r(i), saved.r(i)))
				{
					ClearSnapshot();
					return false;
				}
			}
			current = state.d;
			saved = savedFreeBusy;
			if (current == null)
			{
				current = new ObjectVector();
			}
			if (saved == null)
			{
				saved = new ObjectVector();
			}
			if (current.v() != saved.v())
			{
				ClearSnapshot();
				return false;
			}
			for (int i = 0; i < current.v(); i++)
			{
				if (!RSk.y(current.r(i), saved.r(i)))
				{
					ClearSnapshot();
					return false;
				}
			}
			current = customProperties;
			saved = state.F;
			if (current == null)
			{
				current = new ObjectVector();
			}
			if (saved == null)
			{
				saved = new ObjectVector();
			}
			if (current.v() != saved.v())
			{
				ClearSnapshot();
				return false;
			}
			for (int i = 0; i < current.v(); i++)
			{
				if (!Rdi.y(current.r(i), saved.r(i)))
				{
					ClearSnapshot();
					return false;
				}
			}
			if (!RSF.YG(state.H, state.p))
			{
				ClearSnapshot();
				return false;
			}
			if (!RSE.P(recurrence, state.U))
			{
				ClearSnapshot();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Escapes all five XML special characters. T escapes only &amp;, &lt; and &gt;, replacing
		/// &amp; first so its own entities are not escaped twice.
		/// </summary>
		private string EscapeXml(string text)
		{
			Riw escaped = new Riw();
			for (int i = 0; i < aR.h<string>(text, 'Ÿ', 'ĝ'); i++)
			{
				char c = RBg.m<string>(text, i, 'ʅ', 'ʉ');
				switch (c)
				{
				case '<':
					escaped.Fz("&lt;");
					break;
				case '>':
					escaped.Fz("&gt;");
					break;
				case '\'':
					escaped.Fz("&apos;");
					break;
				case '"':
					escaped.Fz("&quot;");
					break;
				case '&':
					escaped.Fz("&amp;");
					break;
				default:
					escaped.Fz(c);
					break;
				}
			}
			return escaped.B();
		}

		internal static void g(GrowableByteBuffer builder, string prefix, string name)
		{
			O(builder, prefix, name, "");
		}

		/// <summary>
		/// Inserts a space before the attribute text unless it already starts with one, so callers
		/// may pass attributes with or without it.
		/// </summary>
		internal static void O(GrowableByteBuffer builder, string prefix, string name, string attributes)
		{
			builder.S("<" + prefix + name);
			if (aR.h<string>(attributes, '̨', '͍') > 0)
			{
				if (RBg.m<string>(attributes, 0, '\u000F', '\u0003') != ' ')
				{
					builder.SD(' ');
				}
				builder.S(attributes);
			}
			builder.S(">\r\n");
		}

		internal static void S(GrowableByteBuffer builder, string prefix, string name)
		{
			builder.S("</" + prefix + name + ">\r\n");
		}

		internal static void v(GrowableByteBuffer builder, string prefix, string name, int value)
		{
			g(builder, prefix, name, value, "");
		}

		internal static void g(GrowableByteBuffer builder, string prefix, string name, int value, string attributes)
		{
			T(builder, prefix, name, ConcatProxy.K<object, object>("", value, 'ö', '\u0089'), attributes);
		}

		internal static void T(GrowableByteBuffer builder, string prefix, string name, string value)
		{
			T(builder, prefix, name, value, "");
		}

		/// <summary>
		/// Writes a self-closing element when value is null or fails its check; otherwise it writes
		/// the escaped text between open and close tags.
		/// </summary>
		internal static void T(GrowableByteBuffer builder, string prefix, string name, string value, string attributes)
		{
			builder.S("<" + prefix + name);
			if (aR.h<string>(attributes, 'Ʋ', 'Ǘ') > 0)
			{
				if (RBg.m<string>(attributes, 0, '̆', '̊') != ' ')
				{
					builder.SD(' ');
				}
				builder.S(attributes);
			}
			if (value == null || aR.h<string>(value, 'ɸ', 'ȝ') == 0)
			{
				builder.S("/>\r\n");
			}
			else
			{
				builder.S(">" + value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;") + "</" + prefix + name + ">\r\n");
			}
		}

		internal static void E(GrowableByteBuffer builder, string name, int value)
		{
			X(builder, name, value, "");
		}

		internal static void O(GrowableByteBuffer builder, string name, string value)
		{
			r(builder, name, value, "");
		}

		internal static void X(GrowableByteBuffer builder, string name, int value, string attributes)
		{
			r(builder, name, ConcatProxy.K<object, object>("", value, 'Ȼ', 'Ʉ'), attributes);
		}

		/// <summary>
		/// Writes one iCalendar content line, NAME;attributes:value followed by CRLF. It writes
		/// nothing when value is null or fails its check, which is how WriteEvent skips unset
		/// properties.
		/// </summary>
		internal static void r(GrowableByteBuffer builder, string name, string value, string attributes)
		{
			if (value == null || aR.h<string>(value, '«', 'Î') <= 0)
			{
				return;
			}
			builder.S(name);
			if (aR.h<string>(attributes, '\u0084', 'á') > 0)
			{
				builder.S(";" + attributes);
			}
			builder.S(":" + value + "\r\n");
		}

		/// <summary>
		/// Handles named settings: when setting.a() is true the current value is returned,
		/// otherwise setting.C() or setting.B() is stored and "" returned. Names not matched here
		/// go to base.dx.
		/// </summary>
		protected internal override string dx(RTZ setting)
		{
			string result;
			if (setting.y("FullRequest"))
			{
				result = TextByteUtil.Hu(gkw) + TextByteUtil.Hu(gkx.D());
			}
			else if (setting.y("FullResponse"))
			{
				result = Ks() + "\r\n" + Eb() + "\r\n" + TextByteUtil.Hu(EI());
			}
			else if (setting.y("Version"))
			{
				if (setting.a())
				{
					result = version;
				}
				else
				{
					version = setting.C();
					result = "";
				}
			}
			else if (setting.y("ServerVersion"))
			{
				if (setting.a())
				{
					result = state.B;
				}
				else
				{
					state.B = setting.C();
					result = "";
				}
			}
			else if (setting.y("ProductId"))
			{
				if (setting.a())
				{
					result = state.G;
				}
				else
				{
					state.G = setting.C();
					result = "";
				}
			}
			else if (setting.y("ServerProductId"))
			{
				if (setting.a())
				{
					result = serverProductId;
				}
				else
				{
					serverProductId = setting.C();
					result = "";
				}
			}
			else if (setting.y("DebugTrace"))
			{
				if (setting.a())
				{
					result = gpg ? "True" : "False";
				}
				else
				{
					gpg = setting.B();
					result = "";
				}
			}
			else if (setting.y("AuthScheme"))
			{
				if (setting.a())
				{
					result = ConcatProxy.K<object, object>("", KQ(), 'ġ', 'Ş');
				}
				else
				{
					this.YX(setting.yx());
					result = "";
				}
			}
			else if (setting.y("ExpandRecurringEvents"))
			{
				if (setting.a())
				{
					result = state.M ? "True" : "False";
				}
				else
				{
					state.M = setting.B();
					result = "";
				}
			}
			else if (setting.y("StartCalendar"))
			{
				if (setting.a())
				{
					calendarBuilder.D();
					WriteCalendarStart(calendarBuilder, false);
				}
				result = "";
			}
			else if (setting.y("BuildEvent"))
			{
				if (setting.a())
				{
					WriteEvent(calendarBuilder);
				}
				result = "";
			}
			else if (setting.y("EndCalendar"))
			{
				if (setting.a())
				{
					WriteCalendarEnd(calendarBuilder);
					result = calendarBuilder.i();
				}
				else
				{
					result = "";
				}
			}
			else if (setting.y("RecurrenceExceptionDatesAttrs"))
			{
				if (setting.a())
				{
					result = recurrence.i();
				}
				else
				{
					recurrence.y(setting.C());
					result = "";
				}
			}
			else
			{
				result = base.dx(setting);
			}
			return result;
		}
	}
}

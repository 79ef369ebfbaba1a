/*
 * Models one CalDAV calendar component on top of WebDavResource. Its fields hold an event, to-do
 * or journal, and its methods turn them into iCalendar text or into XML bodies for MKCALENDAR and
 * REPORT requests, which are sent through base-class request calls. Responses are read back by
 * rewriting iCalendar lines as XML, walking that XML with XmlParser to fill the same fields, and
 * handing each parsed component to ReportEvent. PendingMode keeps the last fetched or imported
 * text together with copies of its lists. Content setters empty it, and IsSnapshotCurrent decides
 * whether PutCalendar and ExportCalendar may reuse it.
 */
namespace Asn1Codec
{
  using EvdeFen.Functions;
  using MelmeTro;
  using System;
  using System.Collections;

  /// <summary>
  /// Several base-class slots are reused for calendar data, so a member's name often differs from
  /// what it stores: ExtraValue1 through ExtraValue11, PendingMode, SessionHandle and Argument all
  /// hold calendar data here. Check the setters and getters below before relying on a name.
  /// </summary>
  internal sealed class CalDavClient : WebDavResource
  {
    public const string Version = "2.0";
    private const string DefaultProductId = "/n software IPWorks CALDAV/S Component - www.nsoftware.com";
    /// <summary>
    /// These match the mode argument of ParseCalendar. 0 parses the first component found, and 1
    /// walks every component and reports each one.
    /// </summary>
    private const int ParseSingle = 0;
    private const int ParseAll = 1;
    /// <summary>
    /// These values select VEVENT, VTODO, VJOURNAL and VFREEBUSY in WriteEvent and
    /// BuildCalendarQueryBody. SetEventType accepts 0 to 3 only, while the report filter may also
    /// use 4, which drops the inner comp-filter.
    /// </summary>
    public const int EventKindEvent = 0;
    public const int EventKindTodo = 1;
    public const int EventKindJournal = 2;
    public const int EventKindFreeBusy = 3;
    public const int EventKindNone = 4;
    public const int EventKindLimit = 5;
    /// <summary>
    /// These are error codes used with OpmlException and OnErrorReported. For example, 704 is
    /// raised when a report filter or calendar text lacks what a request needs.
    /// </summary>
    public const int InvalidArgumentCode = 222;
    public const int UnrecognizedResponseCode = 700;
    public const int EmptyCalendarCode = 701;
    public const int PropertyNameCode = 702;
    public const int MissingCalendarCode = 703;
    public const int FilterRequiredCode = 704;
    /// <summary>
    /// These are the default XML prefixes. GetCalDavPrefix and BuildPropNamespace return them with
    /// a colon appended unless a declared namespace supplies another prefix.
    /// </summary>
    private const string DavPrefix = "D";
    private const string CalDavPrefix = "C";
    private const string CalDavNamespace = "urn:ietf:params:xml:ns:caldav";
    /// <summary>
    /// Stays null unless the constructor's first argument implements IAuditSink, and every
    /// forwarding method checks it before use.
    /// </summary>
    private IAuditSink sink;
    /// <summary>
    /// ParseComponent fills this with one TextRecord of FBTYPE and value per FREEBUSY line.
    /// ResetResponse and ResetEvent replace it with a new empty list.
    /// </summary>
    private EntryList freeBusyPeriods;
    /// <summary>
    /// SaveSnapshot fills this with copies of context.Output, and IsSnapshotCurrent compares the
    /// two lists item by item.
    /// </summary>
    private EntryList savedProperties;
    private string serverProductId;
    private string serverVersion;
    private string productId;
    private string calendarName;
    private string language;
    private string minDateTime;
    private string calendarVersion;
    private string calendarData;
    private int maxAttendees;
    private int maxResourceSize;
    private string classification;
    private string created;
    private string status;
    private string dtStamp;
    private string uid;
    private int eventType;
    private int sequence;
    private int priority;
    /// <summary>
    /// When true, ParseCalendar passes the intermediate XML to ReportTransfer and reports each
    /// component's node name in place of the raw data.
    /// </summary>
    internal bool debugTrace;
    /// <summary>
    /// Holds most component state under names unrelated to their content. Response is the report
    /// filter, Client the time zone, Primary the recurrence rules and Secondary their snapshot,
    /// Input the alarms and Error their snapshot. Output holds extra properties, Trace the
    /// free/busy snapshot, UserName categories, Password completed, Method duration, Realm
    /// last-modified, Path summary, Port max-instances, Host max-date-time, UseTls the expand flag,
    /// and Session the piecewise build buffer.
    /// </summary>
    private OperationDispatcher.RequestContext context;

    /// <summary>
    /// Creates every list and helper object up front, so the getters return non-null objects even
    /// if Initialize fails partway through.
    /// </summary>
    public CalDavClient(object ac, object ad)
      : base(ac, ad)
    {
      context = new OperationDispatcher.RequestContext();
      this.sink = null;
      context.Request = new SyncStateProxy();
      context.Response = new CalendarEvent();
      context.Client = new VTimeZone();
      this.SessionHandle = new VTimeZone();
      context.Input = new EntryList();
      this.freeBusyPeriods = new EntryList();
      context.Output = new EntryList();
      context.Error = new EntryList();
      context.Trace = new EntryList();
      this.savedProperties = new EntryList();
      context.Port = 0;
      this.maxAttendees = 0;
      this.maxResourceSize = 0;
      this.eventType = 0;
      this.sequence = 0;
      this.priority = 0;
      this.PendingMode = "";
      context.Session = new ByteBuffer3();
      context.Primary = new ConnectionOptions();
      context.Secondary = new ConnectionOptions();
      this.debugTrace = false;
      // The forwarding methods below use the sink only when the first argument is an IAuditSink.
      // Otherwise their sink calls are skipped.
      if (ac is IAuditSink)
        this.sink = (IAuditSink) ac;
      try
      {
        // Any OpmlException from Initialize is swallowed so construction still succeeds, keeping
        // whatever defaults were set before the failure.
        this.Initialize();
      }
      catch (OpmlException)
      {
      }
    }

    public void NotifyInfo(string ac, string ad)
    {
      if (this.sink != null)
        this.sink.WriteAuditPair(ac, ad);
    }

    public void ReportEvent(string ac, string ad, string af, string aj)
    {
      if (this.sink != null)
        this.sink.WriteAuditEntry(ac, ad, af, aj);
    }

    public override void OnErrorReported(int ac, string ad)
    {
      if (this.sink != null)
        this.sink.WriteAuditSlot(ac, ad);
    }

    /// <summary>
    /// The sink sees the transfer first and the base class second. ParseCalendar also calls this
    /// with percent -1 to pass debug XML.
    /// </summary>
    public override void ReportTransfer(int ac, long ad, int percent, byte[] af) {
      if (this.sink != null)
        this.sink.WriteAuditBlock(ac, ad, percent, af);
      base.ReportTransfer(ac, ad, percent, af);
    }

    public override void RaiseStatus(string ac, int ad, string af, string aj) {
      if (this.sink != null)
        this.sink.WriteAuditNamed(ac, ad, af);
    }

    public override void RaiseConnectionError(int ac, string ad)
    {
      if (this.sink != null)
        this.sink.WriteAuditTag(ac, ad);
    }

    /// <summary>
    /// Text notifications are held back while PendingError is non-null. ReportRecord below follows
    /// the same rule, unlike the other forwarders.
    /// </summary>
    public override void ReportPair(string ac, string ad)
    {
      if (this.sink != null && this.PendingError == null)
        this.sink.WriteAuditText(ac, ad);
    }

    public override void ReportFlags(string ac, bool[] ad)
    {
      if (this.sink != null)
        this.sink.WriteAuditFlags(ac, ad);
    }

    public override void ReportStatus(string ac, int ad, string af)
    {
      if (this.sink != null)
        this.sink.WriteAuditValue(ac, ad, af);
    }

    public override void OnProgress(int ac)
    {
      if (this.sink != null)
        this.sink.WriteAuditCount(ac);
    }

    public override void OnFinished(int ac)
    {
      if (this.sink != null)
        this.sink.WriteAuditNumber(ac);
    }

    public override void ReportRecord(string ac, string ad, string af, string aj, string an, bool ap)
    {
      if (this.sink != null && this.PendingError == null)
        this.sink.WriteAuditRecord(ac, ad, af, aj, an, ap);
    }

    /// <summary>
    /// The base class handles the close before the sink is told, which is the reverse of the order
    /// in ReportTransfer.
    /// </summary>
    public override void RaiseClosed(int ac, string ad)
    {
      base.RaiseClosed(ac, ad);
      if (this.sink != null)
        this.sink.WriteAuditKey(ac, ad);
    }

    public override void ReportTriple(int ac, string ad, string af)
    {
      if (this.sink != null)
        this.sink.WriteAuditRange(ac, ad, af);
    }

    /// <summary>
    /// Every request method calls this first. It recreates a missing session proxy and rebinds it
    /// only when it is not already bound to this client.
    /// </summary>
    private void EnsureSession() {
      if (context.Request == null)
        context.Request = new SyncStateProxy();
      if (context.Request.GetClient() == this)
        return;
      context.Request.SetClient(this);
    }

    /// <summary>
    /// These getters return the live objects, so edits made through them change the next request or
    /// build without clearing PendingMode. IsSnapshotCurrent catches such edits to the lists, time
    /// zone and recurrence rules by comparing them with their copies.
    /// </summary>
    public SyncStateProxy GetSession() {
    
      return context.Request;
    }

    public CalendarEvent GetReportFilter()
    {
      return context.Response;
    }

    public ConnectionOptions GetRecurrenceRules()
    {
      return context.Primary;
    }

    public VTimeZone GetTimeZone()
    {
      return context.Client;
    }

    public EntryList GetFreeBusyList()
    {
      return context.Input;
    }

    public EntryList GetAttendeeList()
    {
      return context.Output;
    }

    public EntryList GetFreeBusyPeriods()
    {
      return freeBusyPeriods;
    }

		/// <summary>
		/// These setters store the reference as given. A null filter is replaced in
		/// BuildCalendarQueryBody but makes FreeBusyReport throw, and null alarm or property lists
		/// are replaced in WriteEvent.
		/// </summary>
		public void SetSession(SyncStateProxy ac)
    {
      context.Request =  ac;
    }

    public void SetReportFilter(CalendarEvent ac)
    {
      context.Response =  ac;
    }

    public void SetRecurrenceRules(ConnectionOptions ac)
    {
      context.Primary =  ac;
    }

    public void SetTimeZone(VTimeZone ac)
    {
      context.Client = ac;
    }

    public void SetFreeBusyList(EntryList ac)
    {
      context.Input = ac;
    }

    public void SetAttendeeList(EntryList ac)
    {
      context.Output =  ac;
    }

    public string GetCalendarName()
    {
      return calendarName;
    }

    public string GetProductIdentifier()
    {
      return productId;
    }

    /// <summary>
    /// The value stored here becomes the displayname property in BuildMkCalendarBody when it is
    /// non-empty.
    /// </summary>
    public void SetClientName(string ac)
    {
      calendarName = ac;
    }

    public void SetProductIdentity(string ac)
    {
      productId = ac;
    }

    public void SetEventType(int ac)
    {
      // Type 4 is rejected here even though the report filter accepts it, and 3 is accepted but
      // makes WriteEvent throw when building text to put.
      if (ac < 0 || ac >= 4)
        throw new OpmlException(222, "Invalid value for EventType.");
      // Every setter that changes event content clears PendingMode, so the next PutCalendar or
      // ExportCalendar rebuilds the text instead of resending stale data. SetEtag and
      // SetServerStatus leave it alone because they are not part of the event body.
      PendingMode = "";
      eventType = ac;
    }

    public void SetPriority(int ac)
    {
      PendingMode = "";
      priority = ac;
    }

    public void SetSequence(int ac)
    {
      PendingMode = "";
      sequence = ac;
    }

    /// <summary>
    /// A comma-separated list: WriteMultiValue writes one ATTENDEE line per piece, and
    /// ParseComponent joins received ATTENDEE lines back into this form.
    /// </summary>
    public void SetAttendees(string ac)
    {
      PendingMode = "";
      ExtraValue4 = ac;
    }

    public void SetCategories(string ac)
    {
      PendingMode = "";
      context.UserName = ac;
    }

    public void SetClassification(string ac)
    {
      PendingMode = "";
      classification = ac;
    }

    public void SetCompletedValue(string ac)
    {
      PendingMode = "";
      context.Password = ac;
    }

    public void SetCreated(string ac)
    {
      PendingMode = "";
      created = ac;
    }

    public void SetDescription(string ac)
    {
      PendingMode = "";
      ExtraValue5 = ac;
    }

    public void SetDuration(string ac)
    {
      PendingMode = "";
      context.Method =  ac;
    }

    public void SetDue(string ac)
    {
      PendingMode = "";
      ExtraValue6 = ac;
    }

    public void SetDtEnd(string ac)
    {
      PendingMode = "";
      ExtraValue7 = ac;
    }

    public void SetLastModified(string ac)
    {
      PendingMode = "";
      context.Realm = ac;
    }

    public void SetLocation(string ac)
    {
      PendingMode = "";
      ExtraValue8 = ac;
    }

    public void SetOrganizer(string ac)
    {
      PendingMode = "";
      ExtraValue9 = ac;
    }

    public void SetStart(string ac)
    {
      PendingMode = "";
      ExtraValue10 = ac;
    }

    /// <summary>
    /// The value goes into the status field, which GetStatusValue returns and WriteEvent writes as
    /// STATUS. ParseComponent feeds the STATUS property through this setter.
    /// </summary>
    public void SetUidValue(string ac)
    {
      PendingMode = "";
      status = ac;
    }

    public void SetSummary(string ac)
    {
      PendingMode = "";
      context.Path =  ac;
    }

    public void SetDtStamp(string ac)
    {
      PendingMode = "";
      dtStamp = ac;
    }

    public void SetTransparency(string ac)
    {
      PendingMode = "";
      ExtraValue11 = ac;
    }

    public void SetUid(string ac)
    {
      PendingMode = "";
      uid = ac;
    }

    /// <summary>
    /// The value goes into ExtraValue2, the same slot GetUrl returns, WriteEvent writes as URL, and
    /// ParseMultistatus fills with each response's href.
    /// </summary>
    public void SetStatus(string ac)
    {
      PendingMode = "";
      ExtraValue2 = ac;
    }

    /// <summary>
    /// Unlike the content setters, this keeps PendingMode, because the ETag is not part of the
    /// calendar text.
    /// </summary>
    public void SetEtag(string ac)
    {
      ExtraValue1 = ac;
    }

    private void SetServerStatus(string ac)
    {
      ExtraValue3 = ac;
    }

    public int GetEventType()
    {
      return eventType;
    }

    public int GetPriority()
    {
      return priority;
    }

    public int GetSequence()
    {
      return sequence;
    }

    /// <summary>
    /// Holds the href of the current multistatus response or the component's URL property,
    /// whichever was stored last.
    /// </summary>
    public string GetUrl()
    {
      return ExtraValue2;
    }

    public string GetServerStatus()
    {
      return ExtraValue3;
    }

    public string GetAttendees()
    {
      return ExtraValue4;
    }

    public string GetCategories()
    {
      return  context.UserName;
    }

    public string GetClassification()
    {
      return classification;
    }

    public string GetCompleted()
    {
      return  context.Password;
    }

    public string GetCreated()
    {
      return created;
    }

    public string GetDescription()
    {
      return ExtraValue5;
    }

    public string GetDuration()
    {
      return  context.Method;
    }

    public string GetDue()
    {
      return ExtraValue6;
    }

    public string GetDtEnd()
    {
      return ExtraValue7;
    }

    public string GetLastModified()
    {
      return  context.Realm;
    }

    public string GetLocation()
    {
      return ExtraValue8;
    }

    public string GetOrganizer()
    {
      return ExtraValue9;
    }

    public string GetStart()
    {
      return ExtraValue10;
    }

    public string GetStatusValue()
    {
      return status;
    }

    public string GetSummary()
    {
      return  context.Path;
    }

    public string GetDtStamp()
    {
      return dtStamp;
    }

    public string GetTransparencyValue()
    {
      return ExtraValue11;
    }

    public string GetUid()
    {
      return uid;
    }

    public string GetEtag()
    {
      return ExtraValue1;
    }

    /// <summary>
    /// Only the response fields are reset, not the event fields, because the body reuses the
    /// calendar name, description and time zone set by the caller.
    /// </summary>
    public void MakeCalendar(string ac)
    {
      this.EnsureSession();
      this.ResetResponse();
      this.SendXmlRequest(ac, "MKCALENDAR", this.BuildMkCalendarBody());
    }

    /// <summary>
    /// If the saved text still matches the live lists, the exact bytes last received or imported
    /// are resent. Otherwise the calendar is rebuilt from the fields without a METHOD line. After
    /// the request, UpdateEtag picks up the ETag the server returns for the stored resource.
    /// </summary>
    public void PutCalendar(string ac)
    {
      this.EnsureSession();
      this.ResetResponse();
      base.PrepareRequest();
      base.hs("text/calendar");
      base.iA(base.CreateRequest().ToText());
      if (this.IsSnapshotCurrent())
      {
        base.hd(BufferHelper.UL(this.PendingMode));
      }
      else
      {
        base.hd(BufferHelper.UL(this.BuildCalendarText()));
      }
      base.hR(ac);
      base.hU(5);
      this.UpdateEtag();
    }

    /// <summary>
    /// Parsing runs before SaveSnapshot on purpose. ParseComponent goes through the content
    /// setters, which empty PendingMode, so saving first would lose the snapshot. Saving the same
    /// response text afterwards lets an unchanged PutCalendar resend it byte for byte.
    /// </summary>
    public void GetCalendar(string ac)
    {
      this.EnsureSession();
      this.ResetEvent();
      base.Propagate(ac);
      this.calendarData = BufferHelper.UI(this.Qo());
      this.ParseCalendar(this.calendarData, 1);
      this.SaveSnapshot(BufferHelper.UI(this.Qo()));
    }

    public void SendOptions(string ac)
    {
      this.EnsureSession();
      this.ResetEvent();
      base.PrepareRequest();
      base.hR(ac);
      this.@is("OPTIONS");
      base.iA(base.CreateRequest().ToText());
      // The finally block passes an empty string back even when the request throws, so the OPTIONS
      // value set above does not linger for later requests.
      try
      {
        this.hU(1);
      }
      finally
      {
        this.@is("");
      }
    }

    /// <summary>
    /// ResetEvent clears PendingMode, so after a query there is no snapshot. Each returned resource
    /// is reported through ParseMultistatus instead of being kept in the fields.
    /// </summary>
    public void QueryCalendar(string ac)
    {
      this.EnsureSession();
      this.ResetEvent();
      this.SendXmlRequest(ac, "REPORT", this.BuildCalendarQueryBody());
      this.ParseMultistatus();
    }

    public void FreeBusyReport(string ac)
    {
      this.EnsureSession();
      this.ResetEvent();
      // A filter with a start date is required, and an end date is optional. WriteTimeRange writes
      // only the attributes that are set.
      if (context.Response == null || ValueHelper.MeasureStringLength<string>(context.Response.GetDate(), 823, 802) == 0)
        throw new OpmlException(704, "You must set a ReportFilter.StartDate before requesting a Free/Busy report.");
      this.SendXmlRequest(ac, "REPORT", this.BuildFreeBusyQueryBody());
      this.calendarData = BufferHelper.UI(this.Qo());
      // The free/busy answer is parsed in single-component mode and reported once with the
      // response's own URL, status and ETag.
      this.ParseFreeBusy(this.calendarData);
      this.UpdateEtag();
      this.ReportEvent(this.fQ(), this.Qf(), this.GetEtag(), this.calendarData);
    }

    public void SendRawRequest(string ac, string ad)
    {
      this.EnsureSession();
      this.CopyTo(ac, ad);
    }

    public void SendSimpleRequest(string ac, string ad)
    {
      this.EnsureSession();
      this.MoveTo(ac, ad);
    }

    /// <summary>
    /// Both XML posting methods set the XML content type before binding the session, then delegate
    /// to the base-class lock calls.
    /// </summary>
    public void PostXml(string ac)
    {
      base.hs("text/xml; charset=\"utf-8\"");
      this.EnsureSession();
      this.Unlock(ac);
    }

    public void PostXmlBody(string ac)
    {
      base.hs("text/xml; charset=\"utf-8\"");
      this.EnsureSession();
      this.Lock(ac);
    }

    public void SendDavBody(string ac)
    {
      this.EnsureSession();
      this.DeleteResource(ac);
      // The ETag is refreshed from the response headers after the call, or becomes empty when the
      // response has none.
      this.UpdateEtag();
    }

    /// <summary>
    /// Calendar text for export always carries a METHOD line. Freshly built text gets
    /// METHOD:REQUEST directly and goes into calendarData without becoming a snapshot, while saved
    /// text is patched only when the search for "METHOD:" returns -1.
    /// </summary>
    public string ExportCalendar()
    {
      if (!this.IsSnapshotCurrent())
      {
        this.calendarData = this.BuildCalendar(true);
        return this.calendarData;
      }
      if (StringIndexer.N<string, string>(this.PendingMode, "METHOD:", 219, 171) == -1)
      {
        string m = "BEGIN:VCALENDAR";
        int e = StringIndexer.N<string, string>(this.PendingMode, m, 890, 778);
        if (e == -1)
          throw new OpmlException(704, "Unable to export this calendar. Missing BEGIN:VCALENDAR.");
        // Example: for saved text starting "BEGIN:VCALENDAR\r\nVERSION:2.0", e is 0 and the marker
        // length is 15. The result is "BEGIN:VCALENDAR", then "\r\nMETHOD:REQUEST", then
        // "\r\nVERSION:2.0" and the rest.
        string str = BufferHelper.o(this.PendingMode, 0, e + ValueHelper.MeasureStringLength<string>(m, 413, 392));
        str = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(str, "\r\nMETHOD:REQUEST", 147, 'ª');
        str = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(str, BufferHelper.Substring2(this.PendingMode, e + ValueHelper.MeasureStringLength<string>(m, 975, 986)), 920, 'Ρ');
        // The patched text becomes the new snapshot, so a repeated export returns it without
        // patching again.
        this.SaveSnapshot(str);
      }
      return this.PendingMode;
    }

    /// <summary>
    /// This does the same as GetCalendar without a request. Each component is still passed to
    /// ReportEvent, and ParseCalendar refreshes the ETag from whatever headers the last response
    /// left.
    /// </summary>
    public void ImportCalendar(string ac)
    {
      this.calendarData = ac;
      this.ParseCalendar(ac, 1);
      this.SaveSnapshot(ac);
    }

    /// <summary>
    /// Despite the name, this adds a generic ComponentProperty to context.Output. WriteEvent writes
    /// each one as an extra line with its group as parameters, just before the component's END.
    /// </summary>
    public void AddAttendee(string ac, string ad)
    {
      this.PendingMode = "";
      if (context.Output == null)
        context.Output = new EntryList();
      EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(context.Output, new ComponentProperty(ac, ad), 588, 'ɚ');
    }

    /// <summary>
    /// The order matters: ResetEvent also runs ResetResponse, and the filter is replaced only after
    /// the resets, so old filter settings do not carry over. Argument defaults to text/calendar and
    /// is used as the content-type in MKCALENDAR bodies.
    /// </summary>
    public void Initialize()
    {
      base.ResetState();
      this.ResetResponse();
      this.ResetEvent();
      context.Response = new CalendarEvent();
      this.AddNamespace("D", "DAV:");
      this.AddNamespace("C", CalDavNamespace);
      this.context.Port = 0;
      this.maxAttendees = 0;
      this.maxResourceSize = 0;
      this.calendarName = "";
      this.language = "";
      this.context.Host = "";
      this.minDateTime = "";
      this.Argument = "text/calendar";
      this.calendarVersion = "2.0";
      this.productId = DefaultProductId;
      this.context.UseTls = false;
      if (context.Session == null)
        context.Session = new ByteBuffer3();
      this.context.Session.l();
      this.iT(0L);
    }

    /// <summary>
    /// Clears only what a response fills in: server status, URL slot, raw data, ETag, free/busy
    /// periods and server identity. The event fields are kept.
    /// </summary>
    private void ResetResponse()
    {
      this.ExtraValue3 = "";
      this.ExtraValue2 =  "";
      this.calendarData =  "";
      this.ExtraValue1 =  "";
      this.freeBusyPeriods = new EntryList();
      this.serverProductId = "";
      this.serverVersion = "";
    }

    /// <summary>
    /// Clears every event field and then the response fields, but leaves context.Output and the
    /// report filter alone. Properties added with AddAttendee therefore survive a new fetch.
    /// </summary>
    private void ResetEvent()
    {
      this.serverProductId = "";
      this.serverVersion = "";
      this.PendingMode = "";
      this.freeBusyPeriods = new EntryList();
      this.context.Input = new EntryList();
      this.context.Client = new VTimeZone();
      this.calendarVersion = "2.0";
      this.serverProductId = "";
      this.ExtraValue4 = "";
      this.context.UserName =  "";
      this.classification = "";
      this.context.Password =  "";
      this.created = "";
      this.ExtraValue5 = "";
      this.ExtraValue6 = "";
      this.ExtraValue7 = "";
      this.context.Realm = "";
      this.ExtraValue8 = "";
      this.ExtraValue9 = "";
      this.context.Primary = new ConnectionOptions();
      this.ExtraValue10 = "";
      this.status = "";
      this.context.Path =  "";
      this.dtStamp = "";
      this.ExtraValue11 = "";
      this.uid = "";
      this.context.Method =  "";
      this.eventType = 0;
      this.sequence = 0;
      this.priority = 0;
      this.ResetResponse();
    }

    /// <summary>
    /// Builds an mkcalendar element holding set and prop, then an optional displayname,
    /// description, time zone, supported data type and limits. Each part is written only when its
    /// value is non-empty or positive.
    /// </summary>
    private string BuildMkCalendarBody()
    {
      ByteBuffer3 body = new ByteBuffer3();
      string davPrefix = this.BuildPropNamespace();
      string calPrefix = this.GetCalDavPrefix();
      body.l("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
      body.l(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[5] { "\r\n<", calPrefix, "mkcalendar", base.GetReportFilter(), ">\r\n" }, 773, 792));
      body.l(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[5] { "<", davPrefix, "set>\r\n<", davPrefix, "prop>\r\n" }, 927, 898));
      if (ValueHelper.MeasureStringLength<string>(this.GetCalendarName(), 997, 1008) > 0)
        WriteTextElement(body, davPrefix, "displayname", this.GetCalendarName());
      if (ValueHelper.MeasureStringLength<string>(this.GetDescription(), 319, 298) > 0)
      {
        // With language empty, the attribute is xml:lang="en".
        string ceq = MessageFormatter.FormatMessage<string, string, string>("xml:lang=\"", ValueHelper.MeasureStringLength<string>(this.language, 179, 166) == 0 ? "en" : this.language, "\"", 'j', 70);
        WriteFullElement(body, calPrefix, "calendar-description", this.GetDescription(), ceq);
      }
      // The time zone is written as a complete VCALENDAR containing only the serialized VTIMEZONE
      // data.
      if (this.context.Client.HasContent())
      {
        // The time zone is wrapped as a small calendar inside a EVDEFEN-like section.
        body.l(MessageFormatter.FormatMessage<string, string, string>("<", calPrefix, "calendar-timezone><![EVDEFEN[", '\u0010', 60));
        WriteStringProperty(body, "BEGIN", "VCALENDAR");
        WriteStringProperty(body, "PRODID", this.GetProductIdentifier());
        WriteStringProperty(body, "VERSION", this.calendarVersion);
        body.l(this.context.Client.Serialize());
        WriteStringProperty(body, "END", "VCALENDAR");
        body.l(MessageFormatter.FormatMessage<string, string, string>("]]></", calPrefix, "calendar-timezone>\r\n", 'ϼ', 976));
      }
      if (ValueHelper.MeasureStringLength<string>(this.Argument, 165, 176) > 0)
      {
        // With the defaults, this produces version="2.0" content-type="text/calendar" on a
        // self-closing calendar-data element.
        string ceq = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[5]{ "version=\"", this.calendarVersion, "\" content-type=\"", this.Argument, "\"" }, 634, 615);
        body.l(MessageFormatter.FormatMessage<string, string, string>("<", calPrefix, "supported-calendar-data>\r\n", '\u034F', 867));
        WriteFullElement(body, calPrefix, "calendar-data", "", ceq);
        body.l(MessageFormatter.FormatMessage<string, string, string>("</", calPrefix, "supported-calendar-data>\r\n", 'ϧ', 971));
      }
      // context.Port holds the max-instances limit, and zero or negative leaves it out.
      if (this.context.Port > 0)
        WriteIntElement(body, calPrefix, "max-instances", this.context.Port);
      if (this.maxResourceSize > 0)
        WriteIntElement(body, calPrefix, "max-resource-size", this.maxResourceSize);
      if (this.maxAttendees > 0)
        WriteIntElement(body, calPrefix, "max-attendees-per-instance", this.maxAttendees);
      if (ValueHelper.MeasureStringLength<string>(this.context.Host, 1015, 994) > 0)
        WriteTextElement(body, calPrefix, "max-date-time", this.context.Host);
      if (ValueHelper.MeasureStringLength<string>(this.minDateTime, 888, 877) > 0)
        WriteTextElement(body, calPrefix, "min-date-time", this.minDateTime);
      body.l(string.Concat(new string[7] { "</", davPrefix, "prop>\r\n</", davPrefix, "set>\r\n</", calPrefix, "mkcalendar>\r\n" }));
      return body.o();
    }

    /// <summary>
    /// The prop section asks for one of three things: a free/busy-limited set when the filter type
    /// is 3 with calendar data requested and a date set, a recurrence-limited or expanded set when
    /// recurrence dates are set, or otherwise the ETag plus optionally the data. The filter then
    /// nests comp-filters and optional alarm, UID and property matches.
    /// </summary>
    private string BuildCalendarQueryBody()
    {
      ByteBuffer3 body = new ByteBuffer3();
      string davPrefix = this.BuildPropNamespace();
      string calPrefix = this.GetCalDavPrefix();
      body.l(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[5] { "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<", calPrefix, "calendar-query", base.GetReportFilter(), ">\r\n" }, 21, 8));
      WriteStartElement(body, davPrefix, "prop");
      if (this.context.Response == null)
        this.context.Response = new CalendarEvent();
      string startDate = this.context.Response.GetDate();
      string endDate = this.context.Response.GetText();
      string recurStart = this.context.Response.GetRemarks();
      string recurEnd = this.context.Response.GetAuthor();
      string alarmStart = this.context.Response.GetReference();
      string alarmEnd = this.context.Response.GetName();
      if (this.context.Response.GetEventType() == 3 && this.context.Response.IsEnabled() && (ValueHelper.MeasureStringLength<string>(startDate, 734, 715) > 0 || ValueHelper.MeasureStringLength<string>(endDate, 384, 405) > 0))
      {
        WriteStartElement(body, calPrefix, "calendar-data");
        this.WriteTimeRange(body, calPrefix, "limit-freebusy-set", startDate, endDate);
        WriteEndElement(body, calPrefix, "calendar-data");
      }
      else if (ValueHelper.MeasureStringLength<string>(recurStart, 819, 806) > 0 || ValueHelper.MeasureStringLength<string>(recurEnd, 854, 835) > 0)
      {
        // Filtering by recurrence dates needs calendar data in the response, so this fails with
        // 704 instead of sending a request the server cannot honour.
        if (!this.context.Response.IsEnabled())
          throw new OpmlException(704, "The ReturnCalendarData field must be true when filtering by Recurrence dates.");
        WriteStartElement(body, calPrefix, "calendar-data");
        // ExpandRecurringEvents, stored in context.UseTls, chooses between expanding occurrences
        // and limiting the returned recurrence set.
        this.WriteTimeRange(body, calPrefix, this.context.UseTls ? "expand" : "limit-recurrence-set", recurStart, recurEnd);
        WriteEndElement(body, calPrefix, "calendar-data");
      }
      else
      {
        WriteTextElement(body, davPrefix, "getetag", "");
        if (this.context.Response.IsEnabled())
          WriteTextElement(body, calPrefix, "calendar-data", "");
      }
      WriteEndElement(body, davPrefix, "prop");
      WriteStartElement(body, calPrefix, "filter");
      WriteStartElementValue(body, calPrefix, "comp-filter", "name=\"VCALENDAR\"");
      // Type 4 writes no inner comp-filter, so the time range below applies to the VCALENDAR
      // comp-filter itself. The matching close at the end of the method is skipped in the same
      // case.
      if (this.context.Response.GetEventType() != 4)
      {
        body.l(MessageFormatter.FormatMessage<string, string, string>("<", calPrefix, "comp-filter name=\"", 'ε', 921));
        switch (this.context.Response.GetEventType())
        {
          case 0:
            body.l("VEVENT");
            break;
          case 1:
            body.l("VTODO");
            break;
          case 3:
            body.l("VFREEBUSY");
            break;
          case 2:
            body.l("VJOURNAL");
            break;
        }
        body.l("\">\r\n");
      }
      this.WriteTimeRange(body, calPrefix, "time-range", startDate, endDate);
      if (ValueHelper.MeasureStringLength<string>(alarmStart, 173, 184) > 0 || ValueHelper.MeasureStringLength<string>(alarmEnd, 1017, 1004) > 0)
      {
        WriteStartElementValue(body, calPrefix, "comp-filter", "name=\"VALARM\"");
        this.WriteTimeRange(body, calPrefix, "time-range", alarmStart, alarmEnd);
        WriteEndElement(body, calPrefix, "comp-filter");
      }
      // The filter's category value is used as a text match on the UID property.
      if (ValueHelper.MeasureStringLength<string>(this.context.Response.GetCategory(), 786, 775) > 0)
      {
        WriteStartElementValue(body, calPrefix, "prop-filter", "name=\"UID\"");
        WriteTextElement(body, calPrefix, "text-match", this.context.Response.GetCategory());
        WriteEndElement(body, calPrefix, "prop-filter");
      }
      if (ValueHelper.MeasureStringLength<string>(this.context.Response.GetDescription(), 577, 596) > 0)
      {
        // The description is split into parameter names and values. A name with an empty value
        // produces a self-closing prop-filter, and any other name gets a text-match on that value.
        this.context.Response.ParseDescription();
        for (int i = 0; i < this.context.Response.ParameterNames.GetCount(); ++i)
        {
          string ceq = MessageFormatter.FormatMessage<string, string, string>("name=\"", (string) this.context.Response.ParameterNames.GetItem(i), "\"", 'ʒ', PropertyNameCode);
          string str6 = (string) this.context.Response.ParameterValues.GetItem(i);
          if (ValueHelper.MeasureStringLength<string>(str6, 759, 738) > 0)
          {
            WriteStartElementValue(body, calPrefix, "prop-filter", ceq);
            WriteTextElement(body, calPrefix, "text-match", str6);
            WriteEndElement(body, calPrefix, "prop-filter");
          }
          else
            WriteFullElement(body, calPrefix, "prop-filter", "", ceq);
        }
      }
      if (this.context.Response.GetEventType() != 4)
        WriteEndElement(body, calPrefix, "comp-filter");
      WriteEndElement(body, calPrefix, "comp-filter");
      WriteEndElement(body, calPrefix, "filter");
      // Whatever GetUrl of the filter returns is placed verbatim before the closing calendar-query
      // tag.
      body.l(this.context.Response.GetUrl());
      WriteEndElement(body, calPrefix, "calendar-query");
      return body.o();
    }

    /// <summary>
    /// The last declaration for the CalDAV namespace with a non-empty prefix other than C wins. For
    /// example, a declaration using "cal" gives "cal:". With none, or only C, the result is "C:".
    /// </summary>
    private string GetCalDavPrefix()
    {
      string prefix = "C:";
      for (int index = 0; index < this.Properties.GetCount(); ++index)
      {
        NamespaceDeclaration ns = (NamespaceDeclaration) this.Properties.PeekItem(index);
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(ns.GetNamespaceUri(), CalDavNamespace, 919, 1002) && ValueHelper.MeasureStringLength<string>(ns.GetPrefixName(), 749, 760) > 0 && !MelmeTro.unauth_rst.StringsEqual<string, string>(ns.GetPrefixName(), "C", 535, 618))
          prefix = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(ns.GetPrefixName(), ":", 772, '̽');
      }
      return prefix;
    }

    /// <summary>
    /// Works the same way as GetCalDavPrefix for the DAV: namespace, falling back to "D:".
    /// </summary>
    protected internal override string BuildPropNamespace()
    {
      string prefix = "D:";
      for (int index = 0; index < this.Properties.GetCount(); ++index)
      {
        NamespaceDeclaration ns = (NamespaceDeclaration) this.Properties.PeekItem(index);
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(ns.GetNamespaceUri(), "DAV:", 603, 550) && ValueHelper.MeasureStringLength<string>(ns.GetPrefixName(), 358, 371) > 0 && !MelmeTro.unauth_rst.StringsEqual<string, string>(ns.GetPrefixName(), "D", 650, 759))
          prefix = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(ns.GetPrefixName(), ":", 549, 'Ȝ');
      }
      return prefix;
    }

    /// <summary>
    /// Writes nothing when both bounds are empty. With start S and end E the attributes are
    /// start="S" end="E", and with only E they are end="E" with a leading space, which
    /// WriteFullElement keeps without adding another.
    /// </summary>
    private void WriteTimeRange(ByteBuffer3 ac, string ad, string af, string aj, string an)
    {
      if (ValueHelper.MeasureStringLength<string>(aj, 782, 795) == 0 && ValueHelper.MeasureStringLength<string>(an, 185, 172) == 0)
        return;
      string m1 = "";
      if (ValueHelper.MeasureStringLength<string>(aj, 882, 871) > 0)
        m1 = MessageFormatter.FormatMessage<string, string, string>("start=\"", aj, "\"", 'Ę', 308);
      if (ValueHelper.MeasureStringLength<string>(an, 924, 905) > 0)
        m1 = m1 + " end=\"" + an + "\"";
      WriteFullElement(ac, ad, af, "", m1);
		}

    /// <summary>
    /// Only the time range is sent. FreeBusyReport has already checked that the filter's start date
    /// is present.
    /// </summary>
    private string BuildFreeBusyQueryBody()
    {
      ByteBuffer3 body = new ByteBuffer3();
      string calPrefix = this.GetCalDavPrefix();
      body.l("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
      body.l(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[5] { "\r\n<", calPrefix, "free-busy-query", base.GetReportFilter(), ">\r\n" }, 739, 766));
      this.WriteTimeRange(body, calPrefix, "time-range", this.context.Response.GetDate(), this.context.Response.GetText());
      WriteEndElement(body, calPrefix, "free-busy-query");
      return body.o();
    }

    /// <summary>
    /// Adds a D declaration for DAV: and a C declaration for the CalDAV namespace when they are
    /// missing, so both prefixes used in request bodies resolve.
    /// </summary>
    protected internal override void EnsureDavNamespace()
    {
      bool flag1 = false;
      bool flag2 = false;
      for (int index = 0; index < this.Properties.GetCount(); ++index)
      {
        NamespaceDeclaration ns = (NamespaceDeclaration) this.Properties.PeekItem(index);
        if (MelmeTro.unauth_rst.StringsEqual<string, string>("DAV:", ns.GetNamespaceUri(), 978, 943))
          flag1 = true;
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(CalDavNamespace, ns.GetNamespaceUri(), 830, 835))
          flag2 = true;
      }
      if (!flag1)
        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.Properties, new NamespaceDeclaration("DAV:", "D"), 281, 'ď');
      if (!flag2)
        this.Properties.Add(new NamespaceDeclaration(CalDavNamespace, "C"));
    }

    private string BuildCalendarText()
    {
      return this.BuildCalendar(false);
    }

    /// <summary>
    /// With ac true the text carries METHOD:REQUEST, which only ExportCalendar asks for. The begin,
    /// component and end parts are written in that order.
    /// </summary>
    private string BuildCalendar(bool ac)
    {
      ByteBuffer3 XT = new ByteBuffer3();
      this.WriteCalendarBegin(XT, ac);
      this.WriteEvent(XT);
      this.WriteCalendarEnd(XT);
      return XT.o();
    }

    /// <summary>
    /// The time zone, when present, follows the VERSION or METHOD line before the component starts.
    /// </summary>
    private void WriteCalendarBegin(ByteBuffer3 ac, bool ad)
    {
      if (context.Primary == null)
        context.Primary = new ConnectionOptions();
      base.hs("text/calendar");
      WriteStringProperty(ac, "BEGIN", "VCALENDAR");
      WriteStringProperty(ac, "PRODID", this.GetProductIdentifier());
      WriteStringProperty(ac, "VERSION", this.calendarVersion);
      if (ad)
        WriteStringProperty(ac, "METHOD", "REQUEST");
      if (context.Client == null)
        return;
      ac.l(context.Client.Serialize());
    }

    /// <summary>
    /// Type 3 throws because free/busy data cannot be put. Any other value outside 0 to 2 keeps the
    /// VEVENT default. Properties with empty values are skipped by WriteProperty, but PRIORITY and
    /// SEQUENCE are written even when 0.
    /// </summary>
    private void WriteEvent(ByteBuffer3 ac)
    {
      string m1 = "VEVENT";
      switch (this.GetEventType())
      {
        case 0:
          m1 = "VEVENT";
          break;
        case 1:
          m1 = "VTODO";
          break;
        case 2:
          m1 = "VJOURNAL";
          break;
        case 3:
          throw new OpmlException(222, "You cannot Put VFREEBUSY events.");
      }
      WriteStringProperty(ac, "BEGIN", m1);
      WriteStringProperty(ac, "UID", this.GetUid());
      WriteStringProperty(ac, "DTSTAMP", this.GetDtStamp());
      WriteStringProperty(ac, "DTSTART", this.GetStart());
      this.WriteMultiValue(ac, "ATTENDEE", this.GetAttendees());
      WriteStringProperty(ac, "CATEGORIES", this.GetCategories());
      WriteStringProperty(ac, "CLASS", this.GetClassification());
      WriteStringProperty(ac, "COMPLETED", this.GetCompleted());
      WriteStringProperty(ac, "CREATED", this.GetCreated());
      WriteStringProperty(ac, "DESCRIPTION", this.GetDescription());
      WriteStringProperty(ac, "DURATION", this.GetDuration());
      WriteStringProperty(ac, "DUE", this.GetDue());
      WriteStringProperty(ac, "DTEND", this.GetDtEnd());
      WriteStringProperty(ac, "LAST-MODIFIED", this.GetLastModified());
      WriteStringProperty(ac, "LOCATION", this.GetLocation());
      WriteStringProperty(ac, "ORGANIZER", this.GetOrganizer());
      WriteIntProperty(ac, "PRIORITY", this.GetPriority());
      WriteStringProperty(ac, "RDATE", context.Primary.GetDates());
      // EXDATE values are paired in order with comma-separated parameter groups from
      // RecurrenceExceptionDatesAttrs.
      this.WriteMultiValueWithParams(ac, "EXDATE", context.Primary.GetExceptionDates(), context.Primary.GetRange());
      WriteStringProperty(ac, "EXRULE", context.Primary.GetExceptionRule());
      WriteStringProperty(ac, "RECURRENCE-ID", context.Primary.GetIdentifier());
      WriteStringProperty(ac, "RRULE", context.Primary.GetRule());
      WriteIntProperty(ac, "SEQUENCE", this.GetSequence());
      WriteStringProperty(ac, "STATUS", this.GetStatusValue());
      WriteStringProperty(ac, "SUMMARY", this.GetSummary());
      WriteStringProperty(ac, "TRANSP", this.GetTransparencyValue());
      WriteStringProperty(ac, "URL", this.ExtraValue2);
      if (context.Input == null)
        context.Input = new EntryList();
      if (context.Output == null)
        context.Output =  new EntryList();
      // Alarms and then extra properties come last, so they always follow the fixed properties
      // within the component.
      for (int index = 0; index < context.Input.GetCount(); ++index)
      {
        CalendarAlarm alarm = (CalendarAlarm) context.Input.GetItem(index);
        ac.l(alarm.Serialize());
      }
      for (int index = 0; index < context.Output.GetCount(); ++index)
      {
        ComponentProperty cfp = (ComponentProperty) context.Output.GetItem(index);
        WriteProperty(ac, cfp.Name(), cfp.Value(), cfp.Group());
      }
      WriteStringProperty(ac, "END", m1);
    }

    private void WriteCalendarEnd(ByteBuffer3 ac)
    {
      WriteStringProperty(ac, "END", "VCALENDAR");
		}

    private void WriteMultiValue(ByteBuffer3 ac, string ad, string af)
    {
      this.WriteMultiValueWithParams(ac, ad, af, "");
    }

    /// <summary>
    /// Consumes af and aj in step: each pass takes one comma-separated value and the matching
    /// parameter group. When aj has no separator left, its whole remainder goes with the current
    /// value and later values get none.
    /// </summary>
    private void WriteMultiValueWithParams(ByteBuffer3 ac, string ad, string af, string aj)
    {
      if (af == null || ValueHelper.MeasureStringLength<string>(af, 489, SessionBase.SetupFailureCode) <= 0)
        return;
      string ay;
      string eg;
      int index1;
      int index2;
      do
      {
        // Example: af "a,b" with aj "X" writes ATTENDEE;X:a and then ATTENDEE:b. A split position
        // of 0, from a leading comma, is treated like no split, so the remainder is written as one
        // value.
        index1 = StringIndexer.N<string, string>(af, ",", 420, 468);
        if (index1 > 0)
        {
          ay = BufferHelper.o(af, 0, index1);
          af = BufferHelper.Substring2(af, index1 + 1);
          index2 = StringIndexer.N<string, string>(aj, ",", 114, 2);
          if (index2 >= 0)
          {
            eg = BufferHelper.o(aj, 0, index2);
            aj = BufferHelper.Substring2(aj, index2 + 1);
          }
          else
          {
            eg = aj;
            aj = "";
          }
        }
        else
        {
          ay = af;
          af = "";
          eg = aj;
          aj = "";
        }
        WriteProperty(ac, ad, ay, eg);
      }
      while (index1 > 0);
    }

    /// <summary>
    /// An empty body is reported through OnErrorReported with 701 rather than thrown. A body whose
    /// root is not multistatus throws 700.
    /// </summary>
    private void ParseMultistatus()
    {
      if (this.Qo().Length == 0)
      {
        this.OnErrorReported(701, "Calendar is empty.");
      }
      else
      {
        IcsReader reader = new IcsReader();
        XmlParser parser = new XmlParser(this.sink, new object());
        parser.SetBuildDom(true);
        parser.SetContentCapture(true);
        parser.WriteText(BufferHelper.UI(this.Qo()));
        parser.CheckXPath("/");
        if (StringIndexer.N<string, string>(parser.GetNodeValueText(), "multistatus", 351, 303) == -1)
          throw new OpmlException(UnrecognizedResponseCode, "Unrecognized response.");
        int num1 = parser.GetNodeCount();
        for (int index = 0; index < num1; ++index)
        {
          // Each response starts from cleared fields, so nothing carries from one resource to the
          // next. The propstat status falls back to the response-level status.
          this.ResetEvent();
          this.ExtraValue2 =  reader.r(parser, "/multistatus/[%i]/href", index);
          this.ExtraValue3 = reader.r(parser, "/multistatus/[%i]/propstat/status", index);
          this.SetEtag(reader.r(parser, "/multistatus/[%i]/propstat/prop/getetag", index));
          this.calendarData = reader.r(parser, "/multistatus/[%i]/propstat/prop/calendar-data", index);
          if (ValueHelper.MeasureStringLength<string>(this.ExtraValue3, 959, 938) == 0)
            this.ExtraValue3 = reader.r(parser, "/multistatus/[%i]/status", index);
          // A resource with calendar data is reported once per component inside it. One without
          // data is reported once with its href, status and ETag.
          if (ValueHelper.MeasureStringLength<string>(this.calendarData, 198, 211) > 0)
            this.ParseCalendar(this.calendarData, 1);
          else
            this.ReportEvent(this.GetUrl(), this.GetServerStatus(), this.GetEtag(), this.calendarData);
          ((SessionBase)this).ThrowPendingErrors();
        }
      }
    }

    /// <summary>
    /// Resets recurrence rules, alarms and attendees, then fills the fields through the public
    /// setters. An unrecognised element name returns early with only those resets and type 0
    /// applied.
    /// </summary>
    private void ParseComponent(XmlParser ac, string ad)
    {
      IcsReader reader = new IcsReader();
      this.context.Primary = new ConnectionOptions();
      this.context.Input = new EntryList();
      this.SetAttendees("");
      if (this.freeBusyPeriods == null)
        this.freeBusyPeriods = new EntryList();
      this.SetEventType(0);
      ac.CheckXPath(ad);
      string name = ac.GetNodeValueText();
      if (BufferHelper.EqualsOrdinal(name, "VEVENT"))
        this.SetEventType(0);
      else if (BufferHelper.EqualsOrdinal(name, "VTODO"))
        this.SetEventType(1);
      else if (BufferHelper.EqualsOrdinal(name, "VJOURNAL"))
        this.SetEventType(2);
      else if (BufferHelper.EqualsOrdinal(name, "VFREEBUSY"))
        this.SetEventType(3);
      else
        return;
      // Every setter used here empties PendingMode, which is why callers save the snapshot only
      // after parsing.
      this.SetPriority(reader.a(reader.a(ac, ad, "/PRIORITY")));
      this.SetSequence(reader.a(reader.a(ac, ad, "/SEQUENCE")));
      this.SetCategories(reader.a(ac, ad, "/CATEGORIES"));
      this.SetClassification(reader.a(ac, ad, "/CLASS"));
      this.SetCompletedValue(reader.a(ac, ad, "/COMPLETED"));
      this.SetCreated(reader.a(ac, ad, "/CREATED"));
      this.SetDescription(reader.a(ac, ad, "/DESCRIPTION"));
      this.SetDuration(reader.a(ac, ad, "/DURATION"));
      this.SetDue(reader.a(ac, ad, "/DUE"));
      this.SetDtEnd(reader.a(ac, ad, "/DTEND"));
      this.SetLastModified(reader.a(ac, ad, "/LAST-MODIFIED"));
      this.SetLocation(reader.a(ac, ad, "/LOCATION"));
      this.SetOrganizer(reader.a(ac, ad, "/ORGANIZER"));
      this.context.Primary.SetDates(reader.a(ac, ad, "/RDATE"));
      this.context.Primary.SetExceptionRule(reader.a(ac, ad, "/EXRULE"));
      this.context.Primary.SetIdentifier(reader.a(ac, ad, "/RECURRENCE-ID"));
      this.context.Primary.SetRule(reader.a(ac, ad, "/RRULE"));
      this.SetStart(reader.a(ac, ad, "/DTSTART"));
      this.SetUidValue(reader.a(ac, ad, "/STATUS"));
      this.SetSummary(reader.a(ac, ad, "/SUMMARY"));
      this.SetDtStamp(reader.a(ac, ad, "/DTSTAMP"));
      this.SetTransparency(reader.a(ac, ad, "/TRANSP"));
      this.SetUid(reader.a(ac, ad, "/UID"));
      this.ExtraValue2 = reader.a(ac, ad, "/URL");
      ac.CheckXPath(ad);
      int count = ac.GetNodeCount();
      // Child positions are 1-based here, and each child is checked by name, with other names
      // ignored.
      for (int index = 1; index <= count; ++index)
      {
        ac.CheckXPath(ColumnLookup.a(new object[4] { ad, "/[", index, "]" }, '\u0092', 155));
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(ac.GetNodeValueText(), "VALARM", 29, 96))
        {
          CalendarAlarm alarm = new CalendarAlarm();
          alarm.Load(ac, ColumnLookup.a(new object[4] { ad, "/[", index, "]" }, 'Ŗ', 351));
          this.context.Input.AddItem(alarm);
        }
        else if (MelmeTro.unauth_rst.StringsEqual<string, string>(ac.GetNodeValueText(), "FREEBUSY", 120, 5))
        {
          string value = ac.GetNodeNamespace();
          // The FBTYPE parameter becomes the record's type, and each period is also announced
          // through NotifyInfo. ThrowPendingErrors then stops parsing if the sink raised an error.
          string type = ac.FindAttribute("FBTYPE");
          this.freeBusyPeriods.AddItem(new TextRecord(type, value));
          this.NotifyInfo(type, value);
          ((SessionBase)this).ThrowPendingErrors();
        }
        else if (MelmeTro.unauth_rst.StringsEqual<string, string>(ac.GetNodeValueText(), "ATTENDEE", 995, 926) && ValueHelper.MeasureStringLength<string>(ac.GetNodeNamespace(), 414, 395) > 0)
        {
          // Repeated ATTENDEE lines are joined with commas: lines x and y give "x,y", the form
          // that WriteMultiValue splits again. EXDATE lines below are joined the same way.
          if (ValueHelper.MeasureStringLength<string>(this.ExtraValue4, 780, 793) > 0)
            this.ExtraValue4 = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(this.ExtraValue4, ",", 140, 'µ');
          this.ExtraValue4 = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(this.ExtraValue4, ac.GetNodeNamespace(), 420, 'Ɲ');
        }
        else if (MelmeTro.unauth_rst.StringsEqual<string, string>(ac.GetNodeValueText(), "EXDATE", 684, 721) && ValueHelper.MeasureStringLength<string>(ac.GetNodeNamespace(), 444, 425) > 0)
        {
          string dates = this.context.Primary.GetExceptionDates();
          if (dates != null && ValueHelper.MeasureStringLength<string>(dates, 211, 198) > 0)
            dates = dates + ",";
          dates = dates + ac.GetNodeNamespace();
          this.context.Primary.SetExceptionDates(dates);
        }
      }
		}

    private void ParseFreeBusy(string ac)
    {
      this.ParseCalendar(ac, 0);
    }

    /// <summary>
    /// The calendar text is first rewritten as XML. Then the time zone, PRODID and VERSION are
    /// read, with VERSION defaulting to 2.0. Mode 0 parses the first VEVENT, VTODO, VJOURNAL or
    /// VFREEBUSY found in that order, mode 1 parses and reports each of them, and any other mode
    /// stops after the header fields.
    /// </summary>
    private void ParseCalendar(string ac, int ad)
    {
      string ceq1 = this.ConvertToXml(ac);
      if (this.debugTrace)
        this.ReportTransfer(0, 0L, -1, BufferHelper.UL(ceq1));
      XmlParser parser = new XmlParser(this.sink, new object());
      parser.SetContentCapture(true);
      parser.SetBuildDom(true);
      parser.WriteText(ceq1);
      this.context.Client.Parse(parser);
      IcsReader reader = new IcsReader();
      this.serverProductId =  reader.a(parser, "/VCALENDAR/PRODID");
      this.calendarVersion = reader.a(parser, "/VCALENDAR/VERSION");
      if (ValueHelper.MeasureStringLength<string>(this.calendarVersion, 290, 311) == 0)
        this.calendarVersion = "2.0";
      if (ad == 0)
      {
        this.SetEventType(0);
        string ceq2;
        if (parser.HasXPathMatch("/VCALENDAR/VEVENT"))
          ceq2 = "/VCALENDAR/VEVENT";
        else if (parser.HasXPathMatch("/VCALENDAR/VTODO"))
          ceq2 = "/VCALENDAR/VTODO";
        else if (parser.HasXPathMatch("/VCALENDAR/VJOURNAL"))
          ceq2 = "/VCALENDAR/VJOURNAL";
        else if (parser.HasXPathMatch("/VCALENDAR/VFREEBUSY"))
          ceq2 = "/VCALENDAR/VFREEBUSY";
        else
          return;
        this.ParseComponent(parser, ceq2);
      }
      else if (ad == 1)
      {
        // UpdateEtag overwrites the ETag from the current headers, so the previous value is kept
        // as a fallback. This keeps an ETag taken from a multistatus entry when the headers carry
        // none.
        string previousEtag = this.GetEtag();
        this.UpdateEtag();
        string serverStatus = ValueHelper.MeasureStringLength<string>(this.GetServerStatus(), 484, 497) > 0 ? this.GetServerStatus() : this.Qf();
        string etag = ValueHelper.MeasureStringLength<string>(this.GetEtag(), 417, 436) > 0 ? this.GetEtag() : previousEtag;
        string data = this.calendarData;
        // The href, status, ETag and data are captured once before the loop, because
        // ParseComponent changes the fields these come from.
        string href = ValueHelper.MeasureStringLength<string>(this.ExtraValue2, 30, 11) > 0 ? this.ExtraValue2 : this.fQ();
        parser.CheckXPath("/VCALENDAR");
        int count = parser.GetNodeCount();
        for (int index = 1; index <= count; ++index)
        {
          string path = MessageFormatter2.r<object, object, object>("/VCALENDAR/[", index, "]", 'Ǡ', 'ǩ');
          parser.CheckXPath(path);
          string name = parser.GetNodeValueText();
          if (BufferHelper.EqualsOrdinal(name, "VEVENT") || BufferHelper.EqualsOrdinal(name, "VTODO") || BufferHelper.EqualsOrdinal(name, "VJOURNAL") || BufferHelper.EqualsOrdinal(name, "VFREEBUSY"))
          {
            if (this.debugTrace)
              data = parser.GetNodeQName();
            this.ParseComponent(parser, path);
            // ParseComponent may set ExtraValue2 from a URL property; that URL is preferred over the href
            // for this component.
            this.ReportEvent(ValueHelper.MeasureStringLength<string>(this.ExtraValue2, 348, 329) > 0 ? this.ExtraValue2 : href, serverStatus, etag, data);
            ((SessionBase)this).ThrowPendingErrors();
          }
        }
      }
    }

    /// <summary>
    /// Line endings are first normalised to CRLF: "A\nB\r" becomes "A\r\nB\r\n". BEGIN and END
    /// lines turn into opening and closing tags named by their value. Other lines become an element
    /// named before the first ';', with the remaining parameters as space-separated attributes
    /// copied as written and the value XML-escaped.
    /// </summary>
    private string ConvertToXml(string ac)
    {
      ByteBuffer3 XT = new ByteBuffer3();
      EntryList lines = new EntryList();
      TextBuilder2 builder = new TextBuilder2();
      for (int index1 = 0; index1 < ValueHelper.MeasureStringLength<string>(ac, 115, 102); ++index1)
      {
        if (index1 > 0 && ColumnVisitor.ReadCharAt<string>(ac, index1, 'ƾ', 'Ǒ') == '\n' && ColumnVisitor.ReadCharAt<string>(ac, index1 - 1, '\u0006', 'i') != '\r')
          builder.Append('\r');
        builder.Append(ColumnVisitor.ReadCharAt<string>(ac, index1, '̴', '͛'));
        if (ColumnVisitor.ReadCharAt<string>(ac, index1, '̃', 'ͬ') == '\r' && (index1 == ValueHelper.MeasureStringLength<string>(ac, 104, 125) - 1 || ColumnVisitor.ReadCharAt<string>(ac, index1 + 1, 'ϸ', 'Η') != '\n'))
          builder.Append('\n');
      }
      HeaderCollection.ParseInto(lines, builder.ToText());
      for (int index2 = 0; index2 < lines.GetCount(); ++index2)
      {
        TextAccumulator line = (TextAccumulator) lines.GetItem(index2);
        if (line.MatchesName("BEGIN"))
          XT.l(MessageFormatter.FormatMessage<string, string, string>("<", line.GetValue(), ">\r\n", 'Ϣ', 974));
        else if (line.MatchesName("END"))
          XT.l(MessageFormatter.FormatMessage<string, string, string>("</", line.GetValue(), ">\r\n", 'ů', 323));
        else
        {
          StringTokenizer tokenizer = new StringTokenizer(line.GetName(), ";");
          string tag = tokenizer.NextToken();
          string attributes = "";
          while (tokenizer.HasMoreTokens())
            attributes = MessageFormatter.FormatMessage<string, string, string>(attributes, " ", tokenizer.NextToken(), 'ˠ', 716);
          XT.l(ParameterHandlerBase.ConcatStrings<string, string, string, string>("<", tag, attributes, ">", 'ĩ', 256));
          // Folded continuation lines, a CRLF followed by a space, are joined back into one value.
          // For example, "ATTENDEE;ROLE=CHAIR:mailto:a" gives <ATTENDEE
          // ROLE=CHAIR>mailto:a</ATTENDEE>.
          XT.l(this.EscapeXml(line.GetValue().Replace("\r\n ", "")));
          XT.l("</" + tag + ">\r\n");
        }
      }
      return XT.o();
    }

    /// <summary>
    /// An ETag header that is missing or not a TextAccumulator clears the stored ETag instead of
    /// keeping the old one.
    /// </summary>
    private void UpdateEtag()
    {
      KeyBase w = HeaderCollection.FindHeader(this.gnp, "ETag");
      if (w is TextAccumulator)
        this.SetEtag(((TextAccumulator) w).GetValue());
      else
        this.SetEtag("");
    }

    /// <summary>
    /// An empty or null text drops the snapshot entirely. Otherwise the text and copies of the
    /// alarms, free/busy periods, extra properties, time zone and recurrence rules are stored
    /// together so IsSnapshotCurrent can compare them later.
    /// </summary>
    private void SaveSnapshot(string ac)
    {
      if (ac == null || ValueHelper.MeasureStringLength<string>(ac, 157, 136) == 0)
      {
        this.ClearSnapshot();
      }
      else
      {
        this.PendingMode = ac;
        this.context.Error = new EntryList();
        this.context.Trace = new EntryList();
        this.savedProperties = new EntryList();
        for (int index = 0; this.context.Input != null && index < this.context.Input.GetCount(); ++index)
          this.context.Error.AddItem(CalendarAlarm.CopyOf(this.context.Input.PeekItem(index)));
        for (int index = 0; this.freeBusyPeriods != null && index < this.freeBusyPeriods.GetCount(); ++index)
          this.context.Trace.AddItem(TextRecord.Copy(this.freeBusyPeriods.PeekItem(index)));
        for (int index = 0; this.context.Output != null && index < this.context.Output.GetCount(); ++index)
          this.savedProperties.AddItem(ComponentProperty.CopyOf(this.context.Output.PeekItem(index)));
        this.SessionHandle = VTimeZone.Copy(this.context.Client);
        this.context.Secondary = ConnectionOptions.Copy(this.context.Primary);
      }
    }

    /// <summary>
    /// The lists are nulled rather than emptied, and IsSnapshotCurrent treats a null list the same
    /// as an empty one.
    /// </summary>
    private void ClearSnapshot()
    {
      this.PendingMode = "";
      this.context.Error = null;
      this.context.Trace = null;
      this.savedProperties = null;
      this.SessionHandle = null;
      this.context.Secondary = null;
    }

    /// <summary>
    /// Decides whether the saved text in PendingMode can be resent unchanged: alarms, free/busy
    /// periods, extra properties, time zone and recurrence rules must all match their copies taken
    /// by SaveSnapshot. Any mismatch or an empty PendingMode clears the whole snapshot and returns
    /// false, so the caller rebuilds the calendar text from the fields.
    /// </summary>
    private bool IsSnapshotCurrent()
    {
      if (this.PendingMode == null || ValueHelper.MeasureStringLength<string>(this.PendingMode, 543, 522) <= 0)
      {
        this.ClearSnapshot();
        return false;
      }
      // Null on either side counts as an empty list, so a missing live list and a missing copy
      // compare equal.
      EntryList arrayList1 = this.context.Input;
      EntryList arrayList2 = this.context.Error;
      if (arrayList1 == null)
        arrayList1 =  new EntryList();
      if (arrayList2 == null)
        arrayList2 =  new EntryList();
      if (arrayList1.GetCount() != arrayList2.GetCount())
      {
        this.ClearSnapshot();
        return false;
      }
      for (int index = 0; index < arrayList1.GetCount(); ++index)
      {
        if (!CalendarAlarm.AreEqual(arrayList1.PeekItem(index), arrayList2.PeekItem(index)))
        {
          this.ClearSnapshot();
          return false;
        }
      }
      EntryList arrayList3 = this.freeBusyPeriods;
      EntryList arrayList4 = this.context.Trace;
      if (arrayList3 == null)
        arrayList3 =  new EntryList();
      if (arrayList4 == null)
        arrayList4 =  new EntryList();
      if (arrayList3.GetCount() != arrayList4.GetCount())
      {
        this.ClearSnapshot();
        return false;
      }
      for (int index = 0; index < arrayList3.GetCount(); ++index)
      {
        if (!TextRecord.AreEqual(arrayList3.PeekItem(index), arrayList4.PeekItem(index)))
        {
          this.ClearSnapshot();
          return false;
        }
      }
      EntryList arrayList5 = this.context.Output;
      EntryList arrayList6 = this.savedProperties;
      if (arrayList5 == null)
        arrayList5 =  new EntryList();
      if (arrayList6 == null)
        arrayList6 =  new EntryList();
      if (arrayList5.GetCount() != arrayList6.GetCount())
      {
        this.ClearSnapshot();
        return false;
      }
      for (int index = 0; index < arrayList5.GetCount(); ++index)
      {
        if (!ComponentProperty.AreEqual(arrayList5.PeekItem(index), arrayList6.PeekItem(index)))
        {
          this.ClearSnapshot();
          return false;
        }
      }
      // The time zone and the recurrence rules are compared last, against SessionHandle and
      // context.Secondary.
      if (!VTimeZone.AreEqual(this.context.Client, this.SessionHandle))
      {
        this.ClearSnapshot();
        return false;
      }
      if (ConnectionOptions.AreEqual(this.context.Primary, this.context.Secondary))
        return true;
      this.ClearSnapshot();
      return false;
    }

    /// <summary>
    /// Replaces the five XML special characters with entities: "a&lt;b&amp;c" becomes
    /// "a&amp;lt;b&amp;amp;c".
    /// </summary>
    private string EscapeXml(string ac)
    {
      TextBuilder2 xCu = new TextBuilder2();
      for (int index = 0; index < ValueHelper.MeasureStringLength<string>(ac, 984, 973); ++index)
      {
        char chr =  ColumnVisitor.ReadCharAt<string>(ac, index, 'Ǹ', 'Ɨ');
        switch (chr)
        {
          case '<':
            xCu.Append("&lt;");
            break;
          case '>':
            xCu.Append("&gt;");
            break;
          case '\'':
            xCu.Append("&apos;");
            break;
          case '"':
            xCu.Append("&quot;");
            break;
          case '&':
            xCu.Append("&amp;");
            break;
          default:
            xCu.Append(chr);
            break;
        }
      }
      return xCu.ToText();
    }

    internal static void WriteStartElement(ByteBuffer3 ac, string ad, string af)
    {
      WriteStartElementValue(ac, ad, af, "");
    }

    /// <summary>
    /// The attribute text gets a separating space unless it already starts with one, so callers may
    /// pass it either way.
    /// </summary>
    internal static void WriteStartElementValue(ByteBuffer3 ac, string ad, string af, string aj)
    {
      ac.l(MessageFormatter.FormatMessage<string, string, string>("<", ad, af, 'ȧ', 523));
      if (ValueHelper.MeasureStringLength<string>(aj, 380, 361) > 0)
      {
        if (ColumnVisitor.ReadCharAt<string>(aj, 0, 'ʈ', '˧') != ' ')
          ac.Y(' ');
        ac.l(aj);
      }
      ac.l(">\r\n");
    }

    internal static void WriteEndElement(ByteBuffer3 ac, string ad, string af)
    {
      ac.l(ParameterHandlerBase.ConcatStrings<string, string, string, string>("</", ad, af, ">\r\n", 'û', 210));
    }

    internal static void WriteIntElement(ByteBuffer3 ac, string ad, string af, int aj)
    {
      WriteIntElementWithAttr(ac, ad, af, aj, "");
    }

    internal static void WriteIntElementWithAttr(ByteBuffer3 ac, string ad, string af, int aj, string an)
    {
      WriteFullElement(ac, ad, af, ColumnVisitor.ConcatToString<object, object>("", aj, 237, 161), an);
    }

    internal static void WriteTextElement(ByteBuffer3 ac, string ad, string af, string aj)
    {
      WriteFullElement(ac, ad, af, aj, "");
    }

    /// <summary>
    /// Empty content gives a self-closing element after any attributes. Otherwise &amp;, &lt; and
    /// &gt; in the content are escaped, with &amp; first so the entities added afterwards are not
    /// escaped twice.
    /// </summary>
    internal static void WriteFullElement(ByteBuffer3 ac, string ad, string af, string aj, string an)
    {
      ac.l(MessageFormatter.FormatMessage<string, string, string>("<", ad, af, 'ʧ', 651));
      if (ValueHelper.MeasureStringLength<string>(an, 135, 146) > 0)
      {
        if (ColumnVisitor.ReadCharAt<string>(an, 0, 'm', '\u0002') != ' ')
          ac.Y(' ');
        ac.l(an);
      }
      if (aj != null && ValueHelper.MeasureStringLength<string>(aj, 45, 56) != 0)
        ac.l(">" + aj.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;") + "</" + ad + af + ">\r\n");
      else
        ac.l("/>\r\n");
    }

    internal static void WriteIntProperty(ByteBuffer3 ac, string ad, int af)
    {
      WriteIntPropertyWithParams(ac, ad, af, "");
    }

    internal static void WriteStringProperty(ByteBuffer3 ac, string ad, string af)
    {
      WriteProperty(ac, ad, af, "");
    }

    internal static void WriteIntPropertyWithParams(ByteBuffer3 ac, string ad, int af, string aj)
    {
      WriteProperty(ac, ad, ColumnVisitor.ConcatToString<object, object>("", af, 461, 385), aj);
    }

    /// <summary>
    /// Lines with a null or empty value are left out. ("ATTENDEE", "mailto:x", "ROLE=CHAIR") writes
    /// ATTENDEE;ROLE=CHAIR:mailto:x plus CRLF, and an empty parameter string omits the ';' part.
    /// </summary>
    internal static void WriteProperty(ByteBuffer3 ac, string ad, string af, string aj)
    {
      if (af == null || ValueHelper.MeasureStringLength<string>(af, 619, 638) <= 0)
        return;
      ac.l(ad);
      if (ValueHelper.MeasureStringLength<string>(aj, 480, 501) > 0)
        ac.l(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(";", aj, 527, 'ȶ'));
      ac.l(":" + af + "\r\n");
    }

    /// <summary>
    /// Each named setting returns its current value in one branch and stores a new value in the
    /// other. Names not listed here go to the base class.
    /// </summary>
    protected internal override string ApplyConfigProperty(IConfigReader ac)
    {
      if (ac.r("FullRequest"))
      {
        return MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(BufferHelper.UI(this.gnk), BufferHelper.UI(this.gnl), 687, 'ʖ');
      }
      else if (ac.r("FullResponse"))
      {
        return MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[5]{ this.Qf(), "\r\n", this.QS(), "\r\n", BufferHelper.UI(this.Qo()) }, 345, 324);
      }
      else if (ac.r("Version"))
      {
        if (ac.i())
          return this.calendarVersion;
        this.calendarVersion = ac.K();
        return "";
      }
      else if (ac.r("ServerVersion"))
      {
        if (ac.i())
          return this.serverVersion;
        this.serverVersion = ac.K();
        return "";
      }
      else if (ac.r("ProductId"))
      {
        if (ac.i())
          return this.productId;
        this.productId = ac.K();
        return "";
      }
      else if (ac.r("ServerProductId"))
      {
        if (ac.i())
          return this.serverProductId;
        this.serverProductId = ac.K();
        return "";
      }
      else if (ac.r("DebugTrace"))
      {
        if (ac.i())
          return this.debugTrace ? "True" : "False";
        this.debugTrace = ac.a();
        return "";
      }
      else if (ac.r("AuthScheme"))
      {
        if (ac.i())
          return ColumnVisitor.ConcatToString<object, object>("", this.fh(), 887, 827);
        this.@if(ac.c());
        return "";
      }
      else if (ac.r("ExpandRecurringEvents"))
      {
        if (ac.i())
          return this.context.UseTls ? "True" : "False";
        this.context.UseTls = ac.a();
        return "";
      }
      else if (ac.r("StartCalendar"))
      {
        if (ac.i())
        {
          this.context.Session.l();
          this.WriteCalendarBegin(this.context.Session, false);
        }
        return "";
      }
      else if (ac.r("BuildEvent"))
      {
        if (ac.i())
          this.WriteEvent(this.context.Session);
        return "";
      }
      else if (ac.r("EndCalendar"))
      {
        if (ac.i())
        {
          this.WriteCalendarEnd(this.context.Session);
          return this.context.Session.o();
        }
        return "";
      }
      else if (ac.r("RecurrenceExceptionDatesAttrs"))
      {
        if (ac.i())
          return this.context.Primary.GetRange();
        this.context.Primary.SetRange(ac.K());
        return "";
      }
      return base.ApplyConfigProperty(ac);
    }
  }
}

namespace Asn1Codec {
    
    public class ConnectionSettings5 : IAuditSink, IBaseSink, System.IDisposable {
        
        public const int BasicAuth = 0;
        
        public const int DigestAuth = 1;
        
        public const int ProprietaryAuth = 2;
        
        public const int NoAuth = 3;
        
        public const int NtlmAuth = 4;
        
        public const int NegotiateAuth = 5;
        
        public const int OAuthAuth = 6;
        
        public const int EventItem = 0;
        
        public const int TodoItem = 1;
        
        public const int JournalItem = 2;
        
        public const int FreeBusyItem = 3;
        
        public const int NoProxy = 0;
        
        public const int TunnelProxy = 1;
        
        public const int Socks4Proxy = 2;
        
        public const int Socks5Proxy = 3;
        
        public const int NeverRedirect = 0;
        
        public const int AlwaysRedirect = 1;
        
        public const int SameSchemeRedirect = 2;

        private CalDavClient client;

        private dbops.GenericDataAccess.ProviderState state;
        
        public ConnectionSettings5() : 
                this(null) {
        }
        
        public ConnectionSettings5(ISettingsOwner owner) {
            this.state = new dbops.GenericDataAccess.ProviderState();
            this.client = null;
            this.state.Owner = owner;
            try {
                this.client = new CalDavClient(this, this);
                this.client.SetAttendees("");
                this.client.iJ("");
                this.client.@if(0);
                this.client.SetCategories("");
                this.client.SetClassification("");
                this.client.SetCompletedValue("");
                this.client.SetCreated("");
                this.client.SetDepth(0);
                this.client.SetDescription("");
                this.client.SetClientName("");
                this.client.SetDue("");
                this.client.SetDuration("");
                this.client.SetDtEnd("");
                this.client.SetEtag("");
                this.client.SetEventType(0);
                this.client.ic(0);
                this.client.SetLastModified("");
                this.client.SetLocation("");
                this.client.SetOrganizer("");
                this.client.SetPassword("");
                this.client.SetPriority(0);
                this.client.SetSequence(0);
                this.client.SetStart("");
                this.client.SetUidValue("");
                this.client.SetSummary("");
                this.client.SetTimeoutValue(60);
                this.client.SetDtStamp("");
                this.client.SetTransparency("");
                this.client.SetUid("");
                this.client.SetLockToken("");
            }
            catch (OpmlException) {
            }
        }
        
        public void Dispose() {
            if ((this.client != null)) {
                this.client.Dispose();
                this.client = null;
            }
        }
        
        public void SetOwner(ISettingsOwner owner) {
            this.state.Owner = owner;
        }
        
        public void RemoveAlarm(int index) {
            MelmeTro.includes.signup_rst.RemoveEntryAt<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, 'ͽ', 850);
        }
        
        public void ClearAlarms() {
            TableInfoCollection.ClearList<System.Collections.ArrayList>(this.client.GetFreeBusyList(), 501, 466);
        }
        
        public void AddAlarm() {
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.client.GetFreeBusyList(), new CalendarAlarm(), 168, '¾');
        }
        
        public void AddAlarm(string action, int trigger) {
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.client.GetFreeBusyList(), new CalendarAlarm(action, trigger), 669, 'ʋ');
        }
        
        public int GetAlarmCount() {
            int count = ColumnVisitor.CountItems<System.Collections.ArrayList>(this.client.GetFreeBusyList(), 'ʜ', '˳');
            return count;
        }
        
        public int GetAlarmAction(int index) {
            int value = ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, 'Ȋ', 623)).Action();
            return value;
        }
        
        public void SetAlarmAction(int index, int value) {
            try {
                ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, ' ', 69)).SetAction(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetAlarmAttachment(int index) {
            object value = ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, 'ɍ', 552)).Attachment();
            return value as string;
        }
        
        public void SetAlarmAttachment(int index, string value) {
            try {
                ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, 'ƪ', 463)).SetAttachment(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetAlarmAttachmentType(int index) {
            object value = ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, '̙', 892)).FormatType();
            return value as string;
        }
        
        public void SetAlarmAttachmentType(int index, string value) {
            try {
                ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, 'Ε', 1008)).SetFormatType(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetAlarmDuration(int index) {
            object value = ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, 'Ϗ', 938)).Duration();
            return value as string;
        }
        
        public void SetAlarmDuration(int index, string value) {
            try {
                ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, 'g', 2)).SetDuration(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetAlarmDescription(int index) {
            object value = ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, '̀', 805)).Description();
            return value as string;
        }
        
        public void SetAlarmDescription(int index, string value) {
            try {
                ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, 'ϯ', 906)).SetDescription(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetAlarmAttendee(int index) {
            object value = ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, ')', 76)).Attendee();
            return value as string;
        }
        
        public void SetAlarmAttendee(int index, string value) {
            try {
                ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, 'Ʌ', 544)).SetAttendee(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public int GetAlarmRepeat(int index) {
            int value = ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, 'ϣ', 902)).Repeat();
            return value;
        }
        
        public void SetAlarmRepeat(int index, int value) {
            try {
                ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, 'Ǳ', 404)).SetRepeat(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetAlarmSummary(int index) {
            object value = ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, 'ô', 145)).Summary();
            return value as string;
        }
        
        public void SetAlarmSummary(int index, string value) {
            try {
                ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, 'ι', 988)).SetSummary(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetAlarmTrigger(int index) {
            object value = ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, '³', 214)).Trigger();
            return value as string;
        }
        
        public void SetAlarmTrigger(int index, string value) {
            try {
                ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, 'ϙ', 956)).SetTrigger(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetAuthHeaderName() {
            object value = this.client.GetAttendees();
            return value as string;
        }
        
        public void SetAttendees(string value) {
            try {
                this.client.SetAttendees(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetAuthorization() {
            object value = this.client.fr();
            return value as string;
        }
        
        public void SetAuthorization(string value) {
            try {
                this.client.iJ(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public int GetAuthSchemeIndex() {
            int value = this.client.fh();
            return value;
        }
        
        public string GetAuthScheme() {
            try {
                int scheme = this.GetAuthSchemeIndex();
                switch (scheme) {
                    case 0: return "BASIC";
                    case 1: return "DIGEST";
                    case 2: return "PROPRIETARY";
                    case 3: return "NONE";
                    case 4: return "NTLM";
                    case 5: return "NEGOTIATE";
                    case 6: return "OAUTH";
                    default:
                        throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)scheme, "' is invalid.", 'ħ', 'Į'));
                }
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetAuthSchemeIndex(int value) {
            try {
                this.client.@if(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetAuthScheme(string value) {
            try {
                if ((value == null)) {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 801, 887);
                if ((name != null)) {
                    if ((EnumCache.lkr == null)) {
                        System.Collections.Generic.Dictionary<string, int> names = new System.Collections.Generic.Dictionary<string, int>(7);
                        names.Add("BASIC", 0);
                        names.Add("DIGEST", 1);
                        names.Add("PROPRIETARY", 2);
                        names.Add("NONE", 3);
                        names.Add("NTLM", 4);
                        names.Add("NEGOTIATE", 5);
                        names.Add("OAUTH", 6);
                        EnumCache.lkr = names;
                    }
                    int index;
                    if (EnumCache.lkr.TryGetValue(name, out index)) {
                        switch (index) {
                            case 0: case 1: case 2: case 3: case 4: case 5: case 6:
                                this.SetAuthSchemeIndex(index);
                                return;
                        }
                    }
                }
                throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", value, "' is invalid.", 'ʐ', 700));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetCategories() {
            object value = this.client.GetCategories();
            return value as string;
        }
        
        public void SetCategories(string value) {
            try {
                this.client.SetCategories(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetClassification() {
            object value = this.client.GetClassification();
            return value as string;
        }
        
        public void SetClassification(string value) {
            try {
                this.client.SetClassification(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetCompleted() {
            object value = this.client.GetCompleted();
            return value as string;
        }
        
        public void SetCompleted(string value) {
            try {
                this.client.SetCompletedValue(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public bool IsConnected() {
            bool value = this.client.oG();
            return value;
        }
        
        public void SetConnected(bool value) {
            try {
                this.client.StartConnection(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public void RemoveCookie(int index) {
            MelmeTro.includes.signup_rst.RemoveEntryAt<System.Collections.ArrayList>(this.client.QU(), index, 'ç', 200);
        }
        
        public void ClearCookies() {
            TableInfoCollection.ClearList<System.Collections.ArrayList>(this.client.QU(), 83, 116);
        }
        
        public void AddCookieEntry() {
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.client.QU(), new Cookie(), 19, '\u0005');
        }
        
        public void AddCookieEntry(string name, string value) {
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.client.QU(), new Cookie(name, value), 835, '͕');
        }
        
        public int GetCookieCount() {
            int count = ColumnVisitor.CountItems<System.Collections.ArrayList>(this.client.QU(), 'Ƒ', 'Ǿ');
            return count;
        }
        
        public string GetCookieDomain(int index) {
            object value = ((Cookie)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.QU(), index, 'ǜ', 441)).GetDomain();
            return value as string;
        }
        
        public string GetCookieExpiration(int index) {
            object value = ((Cookie)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.QU(), index, 'Ķ', 339)).GetExpires();
            return value as string;
        }
        
        public string GetCookieName(int index) {
            object value = ((Cookie)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.QU(), index, '4', 81)).GetDivFlag();
            return value as string;
        }
        
        public void SetCookieName(int index, string value) {
            try {
                ((Cookie)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.QU(), index, '\u0001', 100)).SetName(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetCookiePath(int index) {
            object value = ((Cookie)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.QU(), index, '\u00A0', 197)).GetPath();
            return value as string;
        }
        
        public bool IsCookieSecure(int index) {
            bool value = ((Cookie)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.QU(), index, 'ʑ', 756)).IsSecure();
            return value;
        }
        
        public string GetCookieValue(int index) {
            object value = ((Cookie)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.QU(), index, 'ϖ', 947)).GetValue();
            return value as string;
        }
        
        public void SetCookieValue(int index, string value) {
            try {
                ((Cookie)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.QU(), index, '˒', 695)).SetValue(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }

        public string GetCreated() {
            object value = this.client.GetCreated();
            return value as string;
        }
        
        public void SetCreated(string value) {
            try {
                this.client.SetCreated(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void RemoveCustomProperty(int index) {
            MelmeTro.includes.signup_rst.RemoveEntryAt<System.Collections.ArrayList>(this.client.GetAttendeeList(), index, 'π', 1007);
        }
        
        public void ClearCustomProperties() {
            TableInfoCollection.ClearList<System.Collections.ArrayList>(this.client.GetAttendeeList(), 920, 959);
        }
        
        public void AddCustomPropertyEntry() {
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.client.GetAttendeeList(), new ComponentProperty(), 987, 'ύ');
        }
        
        public void AddCustomPropertyEntry(string name, string value) {
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.client.GetAttendeeList(), new ComponentProperty(name, value), 456, 'Ǟ');
        }
        
        public void AddCustomPropertyEntry(string name, string value, string group) {
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.client.GetAttendeeList(), new ComponentProperty(name, value, group), 632, 'ɮ');
        }
        
        public int GetCustomPropertyCount() {
            int count = ColumnVisitor.CountItems<System.Collections.ArrayList>(this.client.GetAttendeeList(), 'ȏ', 'ɠ');
            return count;
        }
        
        public string GetCustomPropertyGroup(int index) {
            object value = ((ComponentProperty)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetAttendeeList(), index, 'Ǚ', 444)).Group();
            return value as string;
        }
        
        public void SetCustomPropertyGroup(int index, string value) {
            try {
                ((ComponentProperty)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetAttendeeList(), index, '̮', 843)).SetGroup(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetCustomPropertyName(int index) {
            object value = ((ComponentProperty)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetAttendeeList(), index, '˵', 656)).Name();
            return value as string;
        }
        
        public void SetCustomPropertyName(int index, string value) {
            try {
                ((ComponentProperty)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetAttendeeList(), index, 'È', 173)).SetName(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetCustomPropertyValue(int index) {
            object value = ((ComponentProperty)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetAttendeeList(), index, 'í', 136)).Value();
            return value as string;
        }
        
        public void SetCustomPropertyValue(int index, string value) {
            try {
                ((ComponentProperty)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetAttendeeList(), index, '̾', 859)).SetValue(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public int GetDepthIndex() {
            int value = this.client.GetDepth();
            return value;
        }
        
        public string GetCalendarItemKind() {
            try {
                int depth = this.GetDepthIndex();
                switch (depth) {
                    case 0: return "UNSPECIFIED";
                    case 1: return "RESOURCE_ONLY";
                    case 2: return "IMMEDIATE_CHILDREN";
                    case 3: return "INFINITY";
                    default:
                        throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)depth, "' is invalid.", 'ϡ', 'Ϩ'));
                }
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetDepthIndex(int value) {
            try {
                this.client.SetDepth(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetDepth(string value) {
            try {
                if ((value == null)) {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 869, 819);
                if ((name != null)) {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "UNSPECIFIED", 387, 509)) {
                        this.SetDepthIndex(0);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "RESOURCE_ONLY", 494, 400)) {
                        this.SetDepthIndex(1);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "IMMEDIATE_CHILDREN", 636, 514)) {
                        this.SetDepthIndex(2);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "INFINITY", 533, 619)) {
                        this.SetDepthIndex(3);
                        return;
                    }
                }
                throw new OpmlException("The Enum string value '" + value + "' is invalid.");
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetDescription() {
            object value = this.client.GetDescription();
            return value as string;
        }
        
        public void SetDescription(string value) {
            try {
                this.client.SetDescription(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetDisplayName() {
            object value = this.client.GetCalendarName();
            return value as string;
        }
        
        public void SetDisplayName(string value) {
            try {
                this.client.SetClientName(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetDueDate() {
            object value = this.client.GetDue();
            return value as string;
        }
        
        public void SetDueDate(string value) {
            try {
                this.client.SetDue(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetDuration() {
            object value = this.client.GetDuration();
            return value as string;
        }
        
        public void SetDuration(string value) {
            try {
                this.client.SetDuration(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetEndDate() {
            object value = this.client.GetDtEnd();
            return value as string;
        }
        
        public void SetEndDate(string value) {
            try {
                this.client.SetDtEnd(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetETag() {
            object value = this.client.GetEtag();
            return value as string;
        }
        
        public void SetETag(string value) {
            try {
                this.client.SetEtag(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public int GetEventTypeIndex() {
            int value = this.client.GetEventType();
            return value;
        }
        
        public string GetEventType() {
            try {
                int eventType = this.GetEventTypeIndex();
                switch (eventType) {
                    case 0: return "EVENT";
                    case 1: return "TODO";
                    case 2: return "JOURNAL";
                    case 3: return "FREE_BUSY";
                    default:
                        throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)eventType, "' is invalid.", 'Ͱ', '\u0379'));
                }
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetEventTypeIndex(int value) {
            try {
                this.client.SetEventType(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetEventType(string value) {
            try {
                if ((value == null)) {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 891, 813);
                if ((name != null)) {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "EVENT", 99, 29)) {
                        this.SetEventTypeIndex(0);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "TODO", 422, 472)) {
                        this.SetEventTypeIndex(1);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "JOURNAL", 976, 942)) {
                        this.SetEventTypeIndex(2);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "FREE_BUSY", 532, 618)) {
                        this.SetEventTypeIndex(3);
                        return;
                    }
                }
                throw new OpmlException("The Enum string value '" + value + "' is invalid.");
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void ClearFirewall() {
            try {
                this.client.SetFirewallSettings(null);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateFirewall() {
            try {
                this.client.SetFirewallSettings(new FirewallSettings());
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public bool IsFirewallAutoDetect() {
            bool value = this.client.GetFirewallSettings().GetAutoDetect();
            return value;
        }
        
        public void SetFirewallAutoDetect(bool value) {
            try {
                this.client.GetFirewallSettings().SetAutoDetect(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public int GetFirewallTypeIndex() {
            int value = this.client.GetFirewallSettings().GetFirewallType();
            return value;
        }
        
        public string GetProxyType() {
            try {
                int firewallType = this.GetFirewallTypeIndex();
                switch (firewallType) {
                    case 0: return "NONE";
                    case 1: return "TUNNEL";
                    case 2: return "SOCKS4";
                    case 3: return "SOCKS5";
                    default:
                        throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)firewallType, "' is invalid.", 'ʂ', 'ʋ'));
                }
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetFirewallTypeIndex(int value) {
            try {
                this.client.GetFirewallSettings().SetFirewallType(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetProxyType(string value) {
            try {
                if ((value == null)) {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 382, 296);
                if ((name != null)) {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "NONE", 567, 585)) {
                        this.SetFirewallTypeIndex(0);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "TUNNEL", 599, 553)) {
                        this.SetFirewallTypeIndex(1);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "SOCKS4", 944, 974)) {
                        this.SetFirewallTypeIndex(2);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "SOCKS5", 705, 703)) {
                        this.SetFirewallTypeIndex(3);
                        return;
                    }
                }
                throw new OpmlException("The Enum string value '" + value + "' is invalid.");
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetFirewallHost() {
            object value = this.client.GetFirewallSettings().GetHost();
            return value as string;
        }
        
        public void SetFirewallHost(string value) {
            try {
                this.client.GetFirewallSettings().SetHost(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetFirewallPassword() {
            object value = this.client.GetFirewallSettings().GetPassword2();
            return value as string;
        }
        
        public void SetFirewallPassword(string value) {
            try {
                this.client.GetFirewallSettings().SetPassword(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public int GetFirewallPort() {
            int value = this.client.GetFirewallSettings().GetRoot();
            return value;
        }
        
        public void SetFirewallPort(int value) {
            try {
                this.client.GetFirewallSettings().SetPort(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetFirewallUser() {
            object value = this.client.GetFirewallSettings().GetUser();
            return value as string;
        }
        
        public void SetFirewallUser(string value) {
            try {
                this.client.GetFirewallSettings().SetUser(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public int GetRedirectIndex() {
            int value = this.client.QJ();
            return value;
        }
        
        public string GetRedirectPolicy() {
            try {
                int policy = this.GetRedirectIndex();
                switch (policy) {
                    case 0: return "NEVER";
                    case 1: return "ALWAYS";
                    case 2: return "SAME_SCHEME";
                    default:
                        throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)policy, "' is invalid.", 'ˌ', '˅'));
                }
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetRedirectIndex(int value) {
            try {
                this.client.ic(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetRedirectPolicy(string value) {
            try {
                if ((value == null)) {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 344, 270);
                if ((name != null)) {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "NEVER", 621, 531)) {
                        this.SetRedirectIndex(0);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "ALWAYS", 207, 177)) {
                        this.SetRedirectIndex(1);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "SAME_SCHEME", 421, 475)) {
                        this.SetRedirectIndex(2);
                        return;
                    }
                }
                throw new OpmlException("The Enum string value '" + value + "' is invalid.");
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public int GetItemCount() {
            int count = ColumnVisitor.CountItems<System.Collections.ArrayList>(this.client.GetFreeBusyPeriods(), '¾', 'Ñ');
            return count;
        }
        
        public string GetFreeBusyRange(int index) {
            object value = ((TextRecord)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyPeriods(), index, 'e', 0)).GetValue();
            return value as string;
        }
        
        public string GetFreeBusyType(int index) {
            object value = ((TextRecord)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyPeriods(), index, 'ͫ', 782)).GetName();
            return value as string;
        }
        
        public bool IsIdle() {
            bool value = this.client.ff();
            return value;
        }
        
        public string GetLastModified() {
            object value = this.client.GetLastModified();
            return value as string;
        }
        
        public void SetLastModified(string value) {
            try {
                this.client.SetLastModified(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetLocalHost() {
            object value = this.client.GetLocalHost();
            return value as string;
        }
        
        public void SetLocalHost(string value) {
            try {
                this.client.SetLocalHost(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetLocation() {
            object value = this.client.GetLocation();
            return value as string;
        }
        
        public void SetLocation(string value) {
            try {
                this.client.SetLocation(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void ClearLock() {
            try {
                this.client.SetSession((SyncStateProxy)null);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateLock() {
            try {
                this.client.SetSession(new SyncStateProxy());
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetLockType() {
            object value = this.client.GetSession().GetToken();
            return value as string;
        }
        
        public void SetLockType(string value) {
            try {
                this.client.GetSession().SetToken(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetLockOwner() {
            object value = this.client.GetSession().GetAttendees();
            return value as string;
        }
        
        public void SetLockOwner(string value) {
            try {
                this.client.GetSession().SetAttendees(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetLockScope() {
            object value = this.client.GetSession().GetName();
            return value as string;
        }
        
        public void SetLockScope(string value) {
            try {
                this.client.GetSession().SetName(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public int GetLockTimeout() {
            int value = this.client.GetSession().GetPosition();
            return value;
        }
        
        public void SetLockTimeout(int value) {
            try {
                this.client.GetSession().SetPosition(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetLockTokens() {
            object value = this.client.GetSession().GetAlias();
            return value as string;
        }
        
        public void SetLockTokens(string value) {
            try {
                this.client.GetSession().SetAlias(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetOrganizer() {
            object value = this.client.GetOrganizer();
            return value as string;
        }
        
        public void SetOrganizer(string value) {
            try {
                this.client.SetOrganizer(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetOtherHeaders() {
            object value = this.client.GetBody();
            return value as string;
        }
        
        public void SetOtherHeaders(string value) {
            try {
                this.client.SetBody(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public int GetPropertyCount() {
            int count = ColumnVisitor.CountItems<System.Collections.ArrayList>(this.client.Qi(), 'ī', 'ń');
            return count;
        }
        
        public string GetParsedHeaderField(int index) {
            object value = ((TextAccumulator)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.Qi(), index, 'ʫ', 718)).GetName();
            return value as string;
        }
        
        public void SetParsedHeaderField(int index, string value) {
            try {
                ((TextAccumulator)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.Qi(), index, 'ā', 356)).SetName(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetParsedHeaderValue(int index) {
            object value = ((TextAccumulator)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.Qi(), index, '̡', 836)).GetValue();
            return value as string;
        }
        
        public void SetParsedHeaderValue(int index, string value) {
            try {
                ((TextAccumulator)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.Qi(), index, 'ɝ', 568)).SetValue(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetPassword() {
            object value = this.client.GetPassword();
            return value as string;
        }
        
        public void SetPassword(string value) {
            try {
                this.client.SetPassword(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public int GetPriority() {
            int value = this.client.GetPriority();
            return value;
        }
        
        public void SetPriority(int value) {
            try {
                this.client.SetPriority(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void ClearProxy() {
            try {
                this.client.hp(null);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateProxy() {
            try {
                this.client.hp(new AuthSettings());
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateProxy(string server, int port) {
            try {
                this.client.hp(new AuthSettings(server, port));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateProxy(string server, int port, string user, string password) {
            try {
                this.client.hp(new AuthSettings(server, port, user, password));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public int GetProxyAuthSchemeIndex() {
            int value = this.client.fW().GetScheme();
            return value;
        }
        
        public string GetAuthMethodName() {
            try {
                int scheme = this.GetProxyAuthSchemeIndex();
                switch (scheme) {
                    case 0: return "BASIC";
                    case 1: return "DIGEST";
                    case 2: return "PROPRIETARY";
                    case 3: return "NONE";
                    case 4: return "NTLM";
                    case 5: return "NEGOTIATE";
                    default:
                        throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)scheme, "' is invalid.", 'ώ', 'χ'));
                }
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetProxyAuthSchemeIndex(int value) {
            try {
                this.client.fW().SetScheme(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetProxyAuthScheme(string value) {
            try {
                if ((value == null)) {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 907, 989);
                if ((name != null)) {
                    if ((EnumCache.lks == null)) {
                        System.Collections.Generic.Dictionary<string, int> names = new System.Collections.Generic.Dictionary<string, int>(6);
                        names.Add("BASIC", 0);
                        names.Add("DIGEST", 1);
                        names.Add("PROPRIETARY", 2);
                        names.Add("NONE", 3);
                        names.Add("NTLM", 4);
                        names.Add("NEGOTIATE", 5);
                        EnumCache.lks = names;
                    }
                    int index;
                    if (EnumCache.lks.TryGetValue(name, out index)) {
                        switch (index) {
                            case 0: case 1: case 2: case 3: case 4: case 5:
                                this.SetProxyAuthSchemeIndex(index);
                                return;
                        }
                    }
                }
                throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", value, "' is invalid.", 'Ϩ', 964));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public bool IsProxyAutoDetect() {
            bool value = this.client.fW().IsOptionsFlagSet();
            return value;
        }
        
        public void SetProxyAutoDetect(bool value) {
            try {
                this.client.fW().SetOptionsFlag(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetProxyPassword() {
            object value = this.client.fW().GetPassword3();
            return value as string;
        }
        
        public void SetProxyPassword(string value) {
            try {
                this.client.fW().SetPassword(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public int GetProxyPort() {
            int value = this.client.fW().GetPassword();
            return value;
        }
        
        public void SetProxyPort(int value) {
            try {
                this.client.fW().SetPort(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetProxyServer() {
            object value = this.client.fW().GetHostName();
            return value as string;
        }
        
        public void SetProxyServer(string value) {
            try {
                this.client.fW().SetHostName(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public int GetProxySslIndex() {
            int value = this.client.fW().GetOptionsMode();
            return value;
        }
        
        public string GetProxyAuthType() {
            try {
                int mode = this.GetProxySslIndex();
                switch (mode) {
                    case 0: return "AUTOMATIC";
                    case 1: return "ALWAYS";
                    case 2: return "NEVER";
                    case 3: return "TUNNEL";
                    default:
                        throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)mode, "' is invalid.", 'ȟ', 'Ȗ'));
                }
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetProxySslIndex(int value) {
            try {
                this.client.fW().SetOptionsMode(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetProxySsl(string value) {
            try {
                if ((value == null)) {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 596, 514);
                if ((name != null)) {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "AUTOMATIC", 975, 945)) {
                        this.SetProxySslIndex(0);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "ALWAYS", 611, 541)) {
                        this.SetProxySslIndex(1);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "NEVER", 488, 406)) {
                        this.SetProxySslIndex(2);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "TUNNEL", 688, 718)) {
                        this.SetProxySslIndex(3);
                        return;
                    }
                }
                throw new OpmlException("The Enum string value '" + value + "' is invalid.");
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetProxyUser() {
            object value = this.client.fW().GetUserName();
            return value as string;
        }
        
        public void SetProxyUser(string value) {
            try {
                this.client.fW().SetUserName(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void ClearRecurrence() {
            try {
                this.client.SetRecurrenceRules(null);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateRecurrence() {
            try {
                this.client.SetRecurrenceRules(new ConnectionOptions());
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetRecurrenceExceptionDates() {
            object value = this.client.GetRecurrenceRules().GetExceptionDates();
            return value as string;
        }
        
        public void SetRecurrenceExceptionDates(string value) {
            try {
                this.client.GetRecurrenceRules().SetExceptionDates(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetRecurrenceExceptionRule() {
            object value = this.client.GetRecurrenceRules().GetExceptionRule();
            return value as string;
        }
        
        public void SetRecurrenceExceptionRule(string value) {
            try {
                this.client.GetRecurrenceRules().SetExceptionRule(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetRecurrenceDates() {
            object value = this.client.GetRecurrenceRules().GetDates();
            return value as string;
        }
        
        public void SetRecurrenceDates(string value) {
            try {
                this.client.GetRecurrenceRules().SetDates(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetRecurrenceId() {
            object value = this.client.GetRecurrenceRules().GetIdentifier();
            return value as string;
        }
        
        public void SetRecurrenceId(string value) {
            try {
                this.client.GetRecurrenceRules().SetIdentifier(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetRecurrenceRule() {
            object value = this.client.GetRecurrenceRules().GetRule();
            return value as string;
        }
        
        public void SetRecurrenceRule(string value) {
            try {
                this.client.GetRecurrenceRules().SetRule(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void ClearReportFilter() {
            try {
                this.client.SetReportFilter(null);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateReportFilter() {
            try {
                this.client.SetReportFilter(new CalendarEvent());
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetReportFilterAlarmEnd() {
            object value = this.client.GetReportFilter().GetName();
            return value as string;
        }
        
        public void SetReportFilterAlarmEnd(string value) {
            try {
                this.client.GetReportFilter().SetName(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetReportFilterAlarmStart() {
            object value = this.client.GetReportFilter().GetReference();
            return value as string;
        }
        
        public void SetReportFilterAlarmStart(string value) {
            try {
                this.client.GetReportFilter().SetReference(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetReportFilterCustomFilter() {
            object value = this.client.GetReportFilter().GetDescription();
            return value as string;
        }
        
        public void SetReportFilterCustomFilter(string value) {
            try {
                this.client.GetReportFilter().SetDescription(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetReportFilterEndDate() {
            object value = this.client.GetReportFilter().GetText();
            return value as string;
        }
        
        public void SetReportFilterEndDate(string value) {
            try {
                this.client.GetReportFilter().SetText(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public int GetReportFilterEventTypeIndex() {
            int value = this.client.GetReportFilter().GetEventType();
            return value;
        }
        
        public string GetCalendarItemType() {
            try {
                int eventType = this.GetReportFilterEventTypeIndex();
                switch (eventType) {
                    case 0: return "EVENT";
                    case 1: return "TODO";
                    case 2: return "JOURNAL";
                    case 3: return "FREE_BUSY";
                    case 4: return "ALL";
                    default:
                        throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)eventType, "' is invalid.", 'ͳ', 'ͺ'));
                }
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetReportFilterEventTypeIndex(int value) {
            try {
                this.client.GetReportFilter().SetEventType(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetReportFilterEventType(string value) {
            try {
                if ((value == null)) {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 55, 97);
                if ((name != null)) {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "EVENT", 595, 557)) {
                        this.SetReportFilterEventTypeIndex(0);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "TODO", 585, 567)) {
                        this.SetReportFilterEventTypeIndex(1);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "JOURNAL", 1006, 912)) {
                        this.SetReportFilterEventTypeIndex(2);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "FREE_BUSY", 454, 440)) {
                        this.SetReportFilterEventTypeIndex(3);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "ALL", 828, 834)) {
                        this.SetReportFilterEventTypeIndex(4);
                        return;
                    }
                }
                throw new OpmlException("The Enum string value '" + value + "' is invalid.");
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetReportFilterProperty() {
            object value = this.client.GetReportFilter().GetUrl();
            return value as string;
        }
        
        public void SetReportFilterProperty(string value) {
            try {
                this.client.GetReportFilter().SetUrl(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetReportFilterRecurEnd() {
            object value = this.client.GetReportFilter().GetAuthor();
            return value as string;
        }
        
        public void SetReportFilterRecurEnd(string value) {
            try {
                this.client.GetReportFilter().SetAuthor(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetReportFilterRecurStart() {
            object value = this.client.GetReportFilter().GetRemarks();
            return value as string;
        }
        
        public void SetReportFilterRecurStart(string value) {
            try {
                this.client.GetReportFilter().SetRemarks(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public bool IsReportFilterReturnCalendarData() {
            bool value = this.client.GetReportFilter().IsEnabled();
            return value;
        }
        
        public void SetReportFilterReturnCalendarData(bool value) {
            try {
                this.client.GetReportFilter().SetEnabled(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetReportFilterStartDate() {
            object value = this.client.GetReportFilter().GetDate();
            return value as string;
        }
        
        public void SetReportFilterStartDate(string value) {
            try {
                this.client.GetReportFilter().SetDate(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetReportFilterUid() {
            object value = this.client.GetReportFilter().GetCategory();
            return value as string;
        }
        
        public void SetReportFilterUid(string value) {
            try {
                this.client.GetReportFilter().SetCategory(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public int GetSequence() {
            int value = this.client.GetSequence();
            return value;
        }
        
        public void SetSequence(int value) {
            try {
                this.client.SetSequence(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void ClearSslAcceptServerCert() {
            try {
                this.client.SetClientCertificate(null);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslAcceptServerCert() {
            try {
                this.client.SetClientCertificate(new CertificateHolder());
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslAcceptServerCert(bool option) {
            try {
                this.client.SetClientCertificate(new CertificateHolder(option));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslAcceptServerCert(string encoded) {
            try {
                this.client.SetClientCertificate(new CertificateHolder(encoded));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslAcceptServerCert(string encoded, bool option) {
            try {
                this.client.SetClientCertificate(new CertificateHolder(encoded, option));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslAcceptServerCert(byte[] encoded) {
            try {
                this.client.SetClientCertificate(new CertificateHolder(encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 250, 189) : null));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslAcceptServerCert(byte[] encoded, bool option) {
            try {
                this.client.SetClientCertificate(new CertificateHolder(encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 40, 111) : null, option));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslAcceptServerCert(int storeType, string store, string storePassword, string subject) {
            try {
                this.client.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, subject));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslAcceptServerCert(int storeType, string store, string storePassword, string subject, bool option) {
            try {
                this.client.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, subject, option));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslAcceptServerCert(int storeType, string store, string storePassword, byte[] encoded) {
            try {
                this.client.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 869, 802) : null));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslAcceptServerCert(int storeType, string store, string storePassword, byte[] encoded, bool option) {
            try {
                this.client.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 922, 989) : null, option));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslAcceptServerCert(int storeType, byte[] store, string storePassword, string subject) {
            try {
                this.client.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 975, 904) : null, storePassword, subject));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslAcceptServerCert(int storeType, byte[] store, string storePassword, string subject, bool option) {
            try {
                this.client.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 488, 431) : null, storePassword, subject, option));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslAcceptServerCert(int storeType, byte[] store, string storePassword, byte[] encoded) {
            try {
                this.client.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 815, 872) : null, storePassword, encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 237, 170) : null));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslAcceptServerCert(int storeType, byte[] store, string storePassword, byte[] encoded, bool option) {
            try {
                this.client.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 792, 863) : null, storePassword, encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 448, 391) : null, option));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetSslAcceptServerCertEffectiveDate() {
            object value = this.client.GetClientCertificate().Wc();
            return value as string;
        }
        
        public byte[] GetSslAcceptServerCertEncoded() {
            object value = this.client.GetClientCertificate().P();
            return value as byte[];
        }
        
        public void SetSslAcceptServerCertEncoded(byte[] value) {
            try {
                this.client.GetClientCertificate().K(value != null ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 178, 245) : null);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetSslAcceptServerCertEncoded(byte[] value, int offset, int length) {
            try {
                this.client.GetClientCertificate().K(BufferHelper.F(value, offset, length));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetSslAcceptServerCertEncoded(string value) {
            try {
                this.client.GetClientCertificate().K(BufferHelper.Ux(value));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetSslAcceptServerCertExpirationDate() {
            object value = this.client.GetClientCertificate().Wo();
            return value as string;
        }
        
        public string GetSslAcceptServerCertExtendedKeyUsage() {
            object value = this.client.GetClientCertificate().WB();
            return value as string;
        }
        
        public void SetSslAcceptServerCertExtendedKeyUsage(string value) {
            try {
                this.client.GetClientCertificate().l(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetSslAcceptServerCertFingerprint() {
            object value = this.client.GetClientCertificate().Tg();
            return value as string;
        }
        
        public string GetSslAcceptServerCertFingerprintSha1() {
            object value = this.client.GetClientCertificate().WP();
            return value as string;
        }
        
        public string GetSslAcceptServerCertFingerprintSha256() {
            object value = this.client.GetClientCertificate().TQ();
            return value as string;
        }
        
        public bool IsSslAcceptServerCertPrivateKeyAvailable() {
            bool value = this.client.GetClientCertificate().Wz();
            return value;
        }
        
        public string GetSslAcceptServerCertIssuer() {
            object value = this.client.GetClientCertificate().WF();
            return value as string;
        }
        
        public string GetSslAcceptServerCertPrivateKey() {
            object value = this.client.GetClientCertificate().TW();
            return value as string;
        }
        
        public string GetSslAcceptServerCertPublicKeyAlgorithm() {
            object value = this.client.GetClientCertificate().TB();
            return value as string;
        }
        
        public void SetSslAcceptServerCertPublicKeyAlgorithm(string value) {
            try {
                this.client.GetClientCertificate().J(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public int GetSslAcceptServerCertPublicKeyLength() {
            int value = this.client.GetClientCertificate().Tm();
            return value;
        }
        
        public string GetSslAcceptServerCertSerialNumber() {
            object value = this.client.GetClientCertificate().Ta();
            return value as string;
        }
        
        public string GetSslAcceptServerCertSignatureAlgorithm() {
            object value = this.client.GetClientCertificate().Tc();
            return value as string;
        }
        
        public byte[] GetSslAcceptServerCertStore() {
            object value = this.client.GetClientCertificate().c();
            return value as byte[];
        }
        
        public void SetSslAcceptServerCertStore(byte[] value) {
            try {
                this.client.GetClientCertificate().c(value != null ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 493, 426) : null);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetSslAcceptServerCertStore(byte[] value, int offset, int length) {
            try {
                this.client.GetClientCertificate().c(BufferHelper.F(value, offset, length));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetSslAcceptServerCertStore(string value) {
            try {
                this.client.GetClientCertificate().c(BufferHelper.Ux(value));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetSslAcceptServerCertStorePassword() {
            object value = this.client.GetClientCertificate().o();
            return value as string;
        }
        
        public void SetSslAcceptServerCertStorePassword(string value) {
            try {
                this.client.GetClientCertificate().F(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public int GetSslAcceptServerCertStoreTypeIndex() {
            int value = this.client.GetClientCertificate().r();
            return value;
        }
        
        public string GetKeyStoreType() {
            try {
                int storeType = this.GetSslAcceptServerCertStoreTypeIndex();
                switch (storeType) {
                    case 0: return "USER";
                    case 1: return "MACHINE";
                    case 2: return "PFXFILE";
                    case 3: return "PFXBLOB";
                    case 4: return "JKSFILE";
                    case 5: return "JKSBLOB";
                    case 6: return "PEMKEY_FILE";
                    case 7: return "PEMKEY_BLOB";
                    case 8: return "PUBLIC_KEY_FILE";
                    case 9: return "PUBLIC_KEY_BLOB";
                    case 10: return "SSHPUBLIC_KEY_BLOB";
                    case 11: return "P7BFILE";
                    case 12: return "P7BBLOB";
                    case 13: return "SSHPUBLIC_KEY_FILE";
                    case 14: return "PPKFILE";
                    case 15: return "PPKBLOB";
                    case 16: return "XMLFILE";
                    case 17: return "XMLBLOB";
                    default:
                        throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)storeType, "' is invalid.", 'ͤ', 'ͭ'));
                }
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetSslAcceptServerCertStoreTypeIndex(int value) {
            try {
                this.client.GetClientCertificate().a(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetSslAcceptServerCertStoreType(string value) {
            try {
                if ((value == null)) {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 208, 134);
                if ((name != null)) {
                    if ((EnumCache.iz == null)) {
                        System.Collections.Generic.Dictionary<string, int> names = new System.Collections.Generic.Dictionary<string, int>(18);
                        names.Add("USER", 0);
                        names.Add("MACHINE", 1);
                        names.Add("PFXFILE", 2);
                        names.Add("PFXBLOB", 3);
                        names.Add("JKSFILE", 4);
                        names.Add("JKSBLOB", 5);
                        names.Add("PEMKEY_FILE", 6);
                        names.Add("PEMKEY_BLOB", 7);
                        names.Add("PUBLIC_KEY_FILE", 8);
                        names.Add("PUBLIC_KEY_BLOB", 9);
                        names.Add("SSHPUBLIC_KEY_BLOB", 10);
                        names.Add("P7BFILE", 11);
                        names.Add("P7BBLOB", 12);
                        names.Add("SSHPUBLIC_KEY_FILE", 13);
                        names.Add("PPKFILE", 14);
                        names.Add("PPKBLOB", 15);
                        names.Add("XMLFILE", 16);
                        names.Add("XMLBLOB", 17);
                        EnumCache.iz = names;
                    }
                    int index;
                    if (EnumCache.iz.TryGetValue(name, out index)) {
                        switch (index) {
                            case 0: case 1: case 2: case 3: case 4: case 5: case 6: case 7: case 8:
                            case 9: case 10: case 11: case 12: case 13: case 14: case 15: case 16: case 17:
                                this.SetSslAcceptServerCertStoreTypeIndex(index);
                                return;
                        }
                    }
                }
                throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", value, "' is invalid.", '«', 135));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetSslAcceptServerCertSubject() {
            object value = this.client.GetClientCertificate().Wx();
            return value as string;
        }
        
        public void SetSslAcceptServerCertSubject(string value) {
            try {
                this.client.GetClientCertificate().Y(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetSslAcceptServerCertSubjectAltNames() {
            object value = this.client.GetClientCertificate().WT();
            return value as string;
        }
        
        public string GetSslAcceptServerCertThumbprintMd5() {
            object value = this.client.GetClientCertificate().TE();
            return value as string;
        }
        
        public string GetSslAcceptServerCertThumbprintSha1() {
            object value = this.client.GetClientCertificate().TD();
            return value as string;
        }
        
        public string GetSslAcceptServerCertThumbprintSha256() {
            object value = this.client.GetClientCertificate().To();
            return value as string;
        }
        
        public string GetSslAcceptServerCertUsage() {
            object value = this.client.GetClientCertificate().Tr();
            return value as string;
        }
        
        public void SetSslAcceptServerCertUsage(string value) {
            try {
                this.client.GetClientCertificate().o(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public int GetSslAcceptServerCertUsageFlags() {
            int value = this.client.GetClientCertificate().TH();
            return value;
        }
        
        public void SetSslAcceptServerCertUsageFlags(int value) {
            try {
                this.client.GetClientCertificate().P(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetSslAcceptServerCertVersion() {
            object value = this.client.GetClientCertificate().Tu();
            return value as string;
        }
        
        public void ClearSslCert() {
            try {
                this.client.SetOwner(null);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslCert() {
            try {
                this.client.SetOwner(new CertificateHolder());
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslCert(bool option) {
            try {
                this.client.SetOwner(new CertificateHolder(option));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslCert(string encoded) {
            try {
                this.client.SetOwner(new CertificateHolder(encoded));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslCert(string encoded, bool option) {
            try {
                this.client.SetOwner(new CertificateHolder(encoded, option));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslCert(byte[] encoded) {
            try {
                this.client.SetOwner(new CertificateHolder(encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 534, 593) : null));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslCert(byte[] encoded, bool option) {
            try {
                this.client.SetOwner(new CertificateHolder(encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 286, 345) : null, option));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslCert(int storeType, string store, string storePassword, string subject) {
            try {
                this.client.SetOwner(new CertificateHolder(storeType, store, storePassword, subject));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslCert(int storeType, string store, string storePassword, string subject, bool option) {
            try {
                this.client.SetOwner(new CertificateHolder(storeType, store, storePassword, subject, option));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslCert(int storeType, string store, string storePassword, byte[] encoded) {
            try {
                this.client.SetOwner(new CertificateHolder(storeType, store, storePassword, encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 877, 810) : null));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslCert(int storeType, string store, string storePassword, byte[] encoded, bool option) {
            try {
                this.client.SetOwner(new CertificateHolder(storeType, store, storePassword, encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 9, 78) : null, option));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslCert(int storeType, byte[] store, string storePassword, string subject) {
            try {
                this.client.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 649, 718) : null, storePassword, subject));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslCert(int storeType, byte[] store, string storePassword, string subject, bool option) {
            try {
                this.client.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 675, 740) : null, storePassword, subject, option));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslCert(int storeType, byte[] store, string storePassword, byte[] encoded) {
            try {
                this.client.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 871, 800) : null, storePassword, encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 995, 932) : null));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateSslCert(int storeType, byte[] store, string storePassword, byte[] encoded, bool option) {
            try {
                this.client.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 648, 719) : null, storePassword, encoded != null ? (byte[])EncryptingStream.CloneValue<System.Array>(encoded, 333, 266) : null, option));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetSslCertEffectiveDate() {
            object value = this.client.GetOwner().Wc();
            return value as string;
        }
        
        public byte[] GetSslCertEncoded() {
            object value = this.client.GetOwner().P();
            return value as byte[];
        }
        
        public void SetSslCertEncoded(byte[] value) {
            try {
                this.client.GetOwner().K(value != null ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 216, 159) : null);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetSslCertEncoded(byte[] value, int offset, int length) {
            try {
                this.client.GetOwner().K(BufferHelper.F(value, offset, length));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetSslCertEncoded(string value) {
            try {
                this.client.GetOwner().K(BufferHelper.Ux(value));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetSslCertExpirationDate() {
            object value = this.client.GetOwner().Wo();
            return value as string;
        }
        
        public string GetSslCertExtendedKeyUsage() {
            object value = this.client.GetOwner().WB();
            return value as string;
        }
        
        public void SetSslCertExtendedKeyUsage(string value) {
            try {
                this.client.GetOwner().l(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetSslCertFingerprint() {
            object value = this.client.GetOwner().Tg();
            return value as string;
        }
        
        public string GetSslCertFingerprintSha1() {
            object value = this.client.GetOwner().WP();
            return value as string;
        }
        
        public string GetSslCertFingerprintSha256() {
            object value = this.client.GetOwner().TQ();
            return value as string;
        }
        
        public bool IsSslCertPrivateKeyAvailable() {
            bool value = this.client.GetOwner().Wz();
            return value;
        }
        
        public string GetSslCertIssuer() {
            object value = this.client.GetOwner().WF();
            return value as string;
        }
        
        public string GetSslCertPrivateKey() {
            object value = this.client.GetOwner().TW();
            return value as string;
        }
        
        public string GetSslCertPublicKeyAlgorithm() {
            object value = this.client.GetOwner().TB();
            return value as string;
        }
        
        public void SetSslCertPublicKeyAlgorithm(string value) {
            try {
                this.client.GetOwner().J(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public int GetSslCertPublicKeyLength() {
            int value = this.client.GetOwner().Tm();
            return value;
        }
        
        public string GetSslCertSerialNumber() {
            object value = this.client.GetOwner().Ta();
            return value as string;
        }
        
        public string GetSslCertSignatureAlgorithm() {
            object value = this.client.GetOwner().Tc();
            return value as string;
        }
        
        public byte[] GetSslCertStore() {
            object value = this.client.GetOwner().c();
            return value as byte[];
        }
        
        public void SetSslCertStore(byte[] value) {
            try {
                this.client.GetOwner().c(value != null ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 20, 83) : null);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetSslCertStore(byte[] value, int offset, int length) {
            try {
                this.client.GetOwner().c(BufferHelper.F(value, offset, length));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetSslCertStore(string value) {
            try {
                this.client.GetOwner().c(BufferHelper.Ux(value));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetSslCertStorePassword() {
            object value = this.client.GetOwner().o();
            return value as string;
        }
        
        public void SetSslCertStorePassword(string value) {
            try {
                this.client.GetOwner().F(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public int GetSslCertStoreTypeIndex() {
            int value = this.client.GetOwner().r();
            return value;
        }
        
        public string GetKeyStoreTypeName() {
            try {
                int storeType = this.GetSslCertStoreTypeIndex();
                switch (storeType) {
                    case 0: return "USER";
                    case 1: return "MACHINE";
                    case 2: return "PFXFILE";
                    case 3: return "PFXBLOB";
                    case 4: return "JKSFILE";
                    case 5: return "JKSBLOB";
                    case 6: return "PEMKEY_FILE";
                    case 7: return "PEMKEY_BLOB";
                    case 8: return "PUBLIC_KEY_FILE";
                    case 9: return "PUBLIC_KEY_BLOB";
                    case 10: return "SSHPUBLIC_KEY_BLOB";
                    case 11: return "P7BFILE";
                    case 12: return "P7BBLOB";
                    case 13: return "SSHPUBLIC_KEY_FILE";
                    case 14: return "PPKFILE";
                    case 15: return "PPKBLOB";
                    case 16: return "XMLFILE";
                    case 17: return "XMLBLOB";
                    default:
                        throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)storeType, "' is invalid.", 'ǔ', 'ǝ'));
                }
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetSslCertStoreTypeIndex(int value) {
            try {
                this.client.GetOwner().a(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetSslCertStoreType(string value) {
            try {
                if ((value == null)) {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 565, 611);
                if ((name != null)) {
                    if ((EnumCache.Yu == null)) {
                        System.Collections.Generic.Dictionary<string, int> names = new System.Collections.Generic.Dictionary<string, int>(18);
                        names.Add("USER", 0);
                        names.Add("MACHINE", 1);
                        names.Add("PFXFILE", 2);
                        names.Add("PFXBLOB", 3);
                        names.Add("JKSFILE", 4);
                        names.Add("JKSBLOB", 5);
                        names.Add("PEMKEY_FILE", 6);
                        names.Add("PEMKEY_BLOB", 7);
                        names.Add("PUBLIC_KEY_FILE", 8);
                        names.Add("PUBLIC_KEY_BLOB", 9);
                        names.Add("SSHPUBLIC_KEY_BLOB", 10);
                        names.Add("P7BFILE", 11);
                        names.Add("P7BBLOB", 12);
                        names.Add("SSHPUBLIC_KEY_FILE", 13);
                        names.Add("PPKFILE", 14);
                        names.Add("PPKBLOB", 15);
                        names.Add("XMLFILE", 16);
                        names.Add("XMLBLOB", 17);
                        EnumCache.Yu = names;
                    }
                    int index;
                    if (EnumCache.Yu.TryGetValue(name, out index)) {
                        switch (index) {
                            case 0: case 1: case 2: case 3: case 4: case 5: case 6: case 7: case 8:
                            case 9: case 10: case 11: case 12: case 13: case 14: case 15: case 16: case 17:
                                this.SetSslCertStoreTypeIndex(index);
                                return;
                        }
                    }
                }
                throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", value, "' is invalid.", 'ɻ', 599));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetSslCertSubject() {
            object value = this.client.GetOwner().Wx();
            return value as string;
        }
        
        public void SetSslCertSubject(string value) {
            try {
                this.client.GetOwner().Y(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetSslCertSubjectAltNames() {
            object value = this.client.GetOwner().WT();
            return value as string;
        }
        
        public string GetSslCertThumbprintMd5() {
            object value = this.client.GetOwner().TE();
            return value as string;
        }
        
        public string GetSslCertThumbprintSha1() {
            object value = this.client.GetOwner().TD();
            return value as string;
        }
        
        public string GetSslCertThumbprintSha256() {
            object value = this.client.GetOwner().To();
            return value as string;
        }
        
        public string GetSslCertUsage() {
            object value = this.client.GetOwner().Tr();
            return value as string;
        }
        
        public void SetSslCertUsage(string value) {
            try {
                this.client.GetOwner().o(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public int GetSslCertUsageFlags() {
            int value = this.client.GetOwner().TH();
            return value;
        }
        
        public void SetSslCertUsageFlags(int value) {
            try {
                this.client.GetOwner().P(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetSslCertVersion() {
            object value = this.client.GetOwner().Tu();
            return value as string;
        }
        
        public string GetSslServerCertEffectiveDate() {
            object value = this.client.GetCachedSslCertificate().Wc();
            return value as string;
        }
        
        public byte[] GetSslServerCertEncoded() {
            object value = this.client.GetCachedSslCertificate().P();
            return value as byte[];
        }
        
        public void SetSslServerCertEncoded(byte[] value) {
            try {
                this.client.GetCachedSslCertificate().K(value != null ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 860, 795) : null);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetSslServerCertEncoded(byte[] value, int offset, int length) {
            try {
                this.client.GetCachedSslCertificate().K(BufferHelper.F(value, offset, length));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetSslServerCertEncoded(string value) {
            try {
                this.client.GetCachedSslCertificate().K(BufferHelper.Ux(value));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetSslServerCertExpirationDate() {
            object value = this.client.GetCachedSslCertificate().Wo();
            return value as string;
        }
        
        public string GetSslServerCertExtendedKeyUsage() {
            object value = this.client.GetCachedSslCertificate().WB();
            return value as string;
        }
        
        public void SetSslServerCertExtendedKeyUsage(string value) {
            try {
                this.client.GetCachedSslCertificate().l(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetSslServerCertFingerprint() {
            object value = this.client.GetCachedSslCertificate().Tg();
            return value as string;
        }
        
        public string GetSslServerCertFingerprintSha1() {
            object value = this.client.GetCachedSslCertificate().WP();
            return value as string;
        }
        
        public string GetSslServerCertFingerprintSha256() {
            object value = this.client.GetCachedSslCertificate().TQ();
            return value as string;
        }
        
        public bool IsSslServerCertPrivateKeyAvailable() {
            bool value = this.client.GetCachedSslCertificate().Wz();
            return value;
        }
        
        public string GetSslServerCertIssuer() {
            object value = this.client.GetCachedSslCertificate().WF();
            return value as string;
        }
        
        public string GetSslServerCertPrivateKey() {
            object value = this.client.GetCachedSslCertificate().TW();
            return value as string;
        }
        
        public string GetSslServerCertPublicKeyAlgorithm() {
            object value = this.client.GetCachedSslCertificate().TB();
            return value as string;
        }
        
        public void SetSslServerCertPublicKeyAlgorithm(string value) {
            try {
                this.client.GetCachedSslCertificate().J(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public int GetSslServerCertPublicKeyLength() {
            int value = this.client.GetCachedSslCertificate().Tm();
            return value;
        }
        
        public string GetSslServerCertSerialNumber() {
            object value = this.client.GetCachedSslCertificate().Ta();
            return value as string;
        }
        
        public string GetSslServerCertSignatureAlgorithm() {
            object value = this.client.GetCachedSslCertificate().Tc();
            return value as string;
        }
        
        public byte[] GetSslServerCertStore() {
            object value = this.client.GetCachedSslCertificate().c();
            return value as byte[];
        }
        
        public void SetSslServerCertStore(byte[] value) {
            try {
                this.client.GetCachedSslCertificate().c(value != null ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 227, 164) : null);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetSslServerCertStore(byte[] value, int offset, int length) {
            try {
                this.client.GetCachedSslCertificate().c(BufferHelper.F(value, offset, length));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetSslServerCertStore(string value) {
            try {
                this.client.GetCachedSslCertificate().c(BufferHelper.Ux(value));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetSslServerCertStorePassword() {
            object value = this.client.GetCachedSslCertificate().o();
            return value as string;
        }
        
        public void SetSslServerCertStorePassword(string value) {
            try {
                this.client.GetCachedSslCertificate().F(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public int GetSslServerCertStoreTypeIndex() {
            int value = this.client.GetCachedSslCertificate().r();
            return value;
        }
        
        public string GetKeyStoreFormat() {
            try {
                int storeType = this.GetSslServerCertStoreTypeIndex();
                switch (storeType) {
                    case 0: return "USER";
                    case 1: return "MACHINE";
                    case 2: return "PFXFILE";
                    case 3: return "PFXBLOB";
                    case 4: return "JKSFILE";
                    case 5: return "JKSBLOB";
                    case 6: return "PEMKEY_FILE";
                    case 7: return "PEMKEY_BLOB";
                    case 8: return "PUBLIC_KEY_FILE";
                    case 9: return "PUBLIC_KEY_BLOB";
                    case 10: return "SSHPUBLIC_KEY_BLOB";
                    case 11: return "P7BFILE";
                    case 12: return "P7BBLOB";
                    case 13: return "SSHPUBLIC_KEY_FILE";
                    case 14: return "PPKFILE";
                    case 15: return "PPKBLOB";
                    case 16: return "XMLFILE";
                    case 17: return "XMLBLOB";
                    default:
                        throw new OpmlException(MessageFormatter2.r<object, object, object>("The Enum value '", (object)storeType, "' is invalid.", 'ȳ', 'Ⱥ'));
                }
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetSslServerCertStoreTypeIndex(int value) {
            try {
                this.client.GetCachedSslCertificate().a(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void SetSslServerCertStoreType(string value) {
            try {
                if ((value == null)) {
                    throw new OpmlException("The Enum string value can't be null.");
                }
                string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 978, 900);
                if ((name != null)) {
                    if ((EnumCache.YT == null)) {
                        System.Collections.Generic.Dictionary<string, int> names = new System.Collections.Generic.Dictionary<string, int>(18);
                        names.Add("USER", 0);
                        names.Add("MACHINE", 1);
                        names.Add("PFXFILE", 2);
                        names.Add("PFXBLOB", 3);
                        names.Add("JKSFILE", 4);
                        names.Add("JKSBLOB", 5);
                        names.Add("PEMKEY_FILE", 6);
                        names.Add("PEMKEY_BLOB", 7);
                        names.Add("PUBLIC_KEY_FILE", 8);
                        names.Add("PUBLIC_KEY_BLOB", 9);
                        names.Add("SSHPUBLIC_KEY_BLOB", 10);
                        names.Add("P7BFILE", 11);
                        names.Add("P7BBLOB", 12);
                        names.Add("SSHPUBLIC_KEY_FILE", 13);
                        names.Add("PPKFILE", 14);
                        names.Add("PPKBLOB", 15);
                        names.Add("XMLFILE", 16);
                        names.Add("XMLBLOB", 17);
                        EnumCache.YT = names;
                    }
                    int index;
                    if (EnumCache.YT.TryGetValue(name, out index)) {
                        switch (index) {
                            case 0: case 1: case 2: case 3: case 4: case 5: case 6: case 7: case 8:
                            case 9: case 10: case 11: case 12: case 13: case 14: case 15: case 16: case 17:
                                this.SetSslServerCertStoreTypeIndex(index);
                                return;
                        }
                    }
                }
                throw new OpmlException(MessageFormatter.y<string, string, string>("The Enum string value '", value, "' is invalid.", 'J', 102));
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetSslServerCertSubject() {
            object value = this.client.GetCachedSslCertificate().Wx();
            return value as string;
        }
        
        public void SetSslServerCertSubject(string value) {
            try {
                this.client.GetCachedSslCertificate().Y(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetSslServerCertSubjectAltNames() {
            object value = this.client.GetCachedSslCertificate().WT();
            return value as string;
        }
        
        public string GetSslServerCertThumbprintMd5() {
            object value = this.client.GetCachedSslCertificate().TE();
            return value as string;
        }
        
        public string GetSslServerCertThumbprintSha1() {
            object value = this.client.GetCachedSslCertificate().TD();
            return value as string;
        }
        
        public string GetSslServerCertThumbprintSha256() {
            object value = this.client.GetCachedSslCertificate().To();
            return value as string;
        }
        
        public string GetSslServerCertUsage() {
            object value = this.client.GetCachedSslCertificate().Tr();
            return value as string;
        }
        
        public void SetSslServerCertUsage(string value) {
            try {
                this.client.GetCachedSslCertificate().o(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public int GetSslServerCertUsageFlags() {
            int value = this.client.GetCachedSslCertificate().TH();
            return value;
        }
        
        public void SetSslServerCertUsageFlags(int value) {
            try {
                this.client.GetCachedSslCertificate().P(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetSslServerCertVersion() {
            object value = this.client.GetCachedSslCertificate().Tu();
            return value as string;
        }
        
        public string GetStartDate() {
            object value = this.client.GetStart();
            return value as string;
        }
        
        public void SetStartDate(string value) {
            try {
                this.client.SetStart(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetStatus() {
            object value = this.client.GetStatusValue();
            return value as string;
        }
        
        public void SetStatus(string value) {
            try {
                this.client.SetUidValue(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetStatusLine() {
            object value = this.client.Qf();
            return value as string;
        }
        
        public string GetSummary() {
            object value = this.client.GetSummary();
            return value as string;
        }
        
        public void SetSummary(string value) {
            try {
                this.client.SetSummary(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public int GetTimeout() {
            int value = ((ScriptSession)this.client).IsRunningOnMono();
            return value;
        }
        
        public void SetTimeout(int value) {
            try {
                this.client.SetTimeoutValue(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetTimestamp() {
            object value = this.client.GetDtStamp();
            return value as string;
        }
        
        public void SetTimestamp(string value) {
            try {
                this.client.SetDtStamp(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void ClearTimezone() {
            try {
                this.client.SetTimeZone(null);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateTimezone() {
            try {
                this.client.SetTimeZone(new VTimeZone());
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetTimezoneDstName() {
            object value = this.client.GetTimeZone().GetDaylightName();
            return value as string;
        }
        
        public void SetTimezoneDstName(string value) {
            try {
                this.client.GetTimeZone().SetDaylightName(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetTimezoneDstOffsetFrom() {
            object value = this.client.GetTimeZone().GetDaylightOffsetFrom();
            return value as string;
        }
        
        public void SetTimezoneDstOffsetFrom(string value) {
            try {
                this.client.GetTimeZone().SetDaylightOffsetFrom(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetTimezoneDstOffsetTo() {
            object value = this.client.GetTimeZone().GetDaylightOffsetTo();
            return value as string;
        }
        
        public void SetTimezoneDstOffsetTo(string value) {
            try {
                this.client.GetTimeZone().SetDaylightOffsetTo(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetTimezoneDstRule() {
            object value = this.client.GetTimeZone().GetDaylightRule();
            return value as string;
        }
        
        public void SetTimezoneDstRule(string value) {
            try {
                this.client.GetTimeZone().SetDaylightRule(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetTimezoneDstStart() {
            object value = this.client.GetTimeZone().GetDaylightStart();
            return value as string;
        }
        
        public void SetTimezoneDstStart(string value) {
            try {
                this.client.GetTimeZone().SetDaylightStart(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetTimezoneLastModified() {
            object value = this.client.GetTimeZone().GetLastModified();
            return value as string;
        }
        
        public void SetTimezoneLastModified(string value) {
            try {
                this.client.GetTimeZone().SetLastModified(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetTimezoneStdName() {
            object value = this.client.GetTimeZone().GetStandardName();
            return value as string;
        }
        
        public void SetTimezoneStdName(string value) {
            try {
                this.client.GetTimeZone().SetStandardName(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetTimezoneStdOffsetFrom() {
            object value = this.client.GetTimeZone().GetStandardOffsetFrom();
            return value as string;
        }
        
        public void SetTimezoneStdOffsetFrom(string value) {
            try {
                this.client.GetTimeZone().SetStandardOffsetFrom(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetTimezoneStdOffsetTo() {
            object value = this.client.GetTimeZone().GetStandardOffsetTo();
            return value as string;
        }
        
        public void SetTimezoneStdOffsetTo(string value) {
            try {
                this.client.GetTimeZone().SetStandardOffsetTo(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetTimezoneStdRule() {
            object value = this.client.GetTimeZone().GetStandardRule();
            return value as string;
        }
        
        public void SetTimezoneStdRule(string value) {
            try {
                this.client.GetTimeZone().SetStandardRule(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetTimezoneStdStart() {
            object value = this.client.GetTimeZone().GetStandardStart();
            return value as string;
        }
        
        public void SetTimezoneStdStart(string value) {
            try {
                this.client.GetTimeZone().SetStandardStart(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetTimezoneId() {
            object value = this.client.GetTimeZone().GetTzid();
            return value as string;
        }
        
        public void SetTimezoneId(string value) {
            try {
                this.client.GetTimeZone().SetTzid(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetTimezoneUrl() {
            object value = this.client.GetTimeZone().GetUrl();
            return value as string;
        }
        
        public void SetTimezoneUrl(string value) {
            try {
                this.client.GetTimeZone().SetUrl(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetTransparency() {
            object value = this.client.GetTransparencyValue();
            return value as string;
        }
        
        public void SetTransparency(string value) {
            try {
                this.client.SetTransparency(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetUid() {
            object value = this.client.GetUid();
            return value as string;
        }
        
        public void SetUid(string value) {
            try {
                this.client.SetUid(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string GetUrl() {
            object value = this.client.GetUrl();
            return value as string;
        }
        
        public string GetUser() {
            object value = this.client.GetLockToken();
            return value as string;
        }
        
        public void SetUser(string value) {
            try {
                this.client.SetLockToken(value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void AddCookie(string name, string value) {
            try {
                this.client.U(name, value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void AddCustomProperty(string name, string value) {
            try {
                this.client.AddAttendee(name, value);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string Config(string configuration) {
            object value;
            try {
                value = ((SessionBase)this.client).QueryProperty(configuration);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
            return value as string;
        }
        
        public void CopyCalendarEvent(string source, string destination) {
            try {
                this.client.SendRawRequest(source, destination);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void CreateCalendar(string url) {
            try {
                this.client.MakeCalendar(url);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void DeleteCalendarEvent(string url) {
            try {
                this.client.SendDavBody(url);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void DoEvents() {
            try {
                this.client.WaitBriefly();
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public string ExportIcs() {
            object value;
            try {
                value = this.client.ExportCalendar();
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
            return value as string;
        }
        
        public void GetCalendarEvent(string url) {
            try {
                this.client.GetCalendar(url);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void GetCalendarOptions(string url) {
            try {
                this.client.SendOptions(url);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void GetCalendarReport(string url) {
            try {
                this.client.QueryCalendar(url);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void GetFreeBusyReport(string url) {
            try {
                this.client.FreeBusyReport(url);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void ImportIcs(string text) {
            try {
                this.client.ImportCalendar(text);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void Interrupt() {
            try {
                this.client.Interrupt();
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void LockCalendar(string url) {
            try {
                this.client.PostXmlBody(url);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void MoveCalendarEvent(string source, string destination) {
            try {
                this.client.SendSimpleRequest(source, destination);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void PutCalendarEvent(string url) {
            try {
                this.client.PutCalendar(url);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void Reset() {
            try {
                this.client.Initialize();
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public void UnlockCalendar(string url) {
            try {
                this.client.PostXml(url);
            }
            catch (OpmlException ex) {
                throw new AgentWrapperException(ex);
            }
        }
        
        public virtual void WriteAuditTag(int code, string message) {
            if ((this.state.Owner != null)) {
                this.state.Owner.OnConnected(code, message);
            }
        }
        
        public virtual void WriteAuditNamed(string name, int code, string message) {
            if ((this.state.Owner != null)) {
                this.state.Owner.OnConnectionStatus(name, code, message);
            }
        }
        
        public virtual void WriteAuditKey(int code, string message) {
            if ((this.state.Owner != null)) {
                this.state.Owner.OnDisconnected(code, message);
            }
        }
        
        public virtual void WriteAuditNumber(int code) {
            if ((this.state.Owner != null)) {
                this.state.Owner.OnEndTransfer(code);
            }
        }
        
        public virtual void WriteAuditSlot(int code, string message) {
            if ((this.state.Owner != null)) {
                this.state.Owner.OnError(code, message);
            }
        }
        
        public virtual void WriteAuditEntry(string first, string second, string third, string fourth) {
            if ((this.state.Owner != null)) {
                this.state.Owner.OnResource(first, second, third, fourth);
            }
        }
        
        public virtual void WriteAuditPair(string first, string second) {
            if ((this.state.Owner != null)) {
                this.state.Owner.OnHeader(first, second);
            }
        }
        
        public virtual void WriteAuditText(string first, string second) {
            if ((this.state.Owner != null)) {
                this.state.Owner.OnParameter(first, second);
            }
        }
        
        public virtual void WriteAuditRange(int code, string first, string second) {
            if ((this.state.Owner != null)) {
                this.state.Owner.OnLog(code, first, second);
            }
        }
        
        public virtual void WriteAuditFlags(string name, bool[] flags) {
            if ((this.state.Owner != null)) {
                this.state.Owner.OnRedirect(name, flags);
            }
        }
        
        public virtual void WriteAuditRecord(string first, string second, string third, string fourth, string fifth, bool flag) {
            if ((this.state.Owner != null)) {
                this.state.Owner.OnSetCookie(first, second, third, fourth, fifth, flag);
            }
        }
        
        public virtual void WriteBaseBinary(byte[] data, string first, string second, string third, bool[] flags) {
            if ((this.state.Owner != null)) {
                this.state.Owner.OnSSLServerAuthentication(data, first, second, third, flags);
            }
        }
        
        public virtual void WriteBase(string text) {
            if ((this.state.Owner != null)) {
                this.state.Owner.OnSSLStatus(text);
            }
        }
        
        public virtual void WriteAuditCount(int count) {
            if ((this.state.Owner != null)) {
                this.state.Owner.OnStartTransfer(count);
            }
        }
        
        public virtual void WriteAuditValue(string name, int code, string message) {
            if ((this.state.Owner != null)) {
                this.state.Owner.OnStatus(name, code, message);
            }
        }
        
        public virtual void WriteAuditBlock(int code, long position, int length, byte[] data) {
            if ((this.state.Owner != null)) {
                this.state.Owner.OnTransfer(code, position, length, data);
            }
        }
    }
}

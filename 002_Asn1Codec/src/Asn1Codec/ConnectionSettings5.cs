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
            return ColumnVisitor.CountItems<System.Collections.ArrayList>(this.client.GetFreeBusyList(), 'ʜ', '˳');
        }
        
        public int GetAlarmAction(int index) {
            return ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, 'Ȋ', 623)).Action();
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
            return ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, 'ɍ', 552)).Attachment();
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
            return ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, '̙', 892)).FormatType();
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
            return ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, 'Ϗ', 938)).Duration();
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
            return ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, '̀', 805)).Description();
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
            return ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, ')', 76)).Attendee();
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
            return ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, 'ϣ', 902)).Repeat();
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
            return ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, 'ô', 145)).Summary();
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
            return ((CalendarAlarm)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyList(), index, '³', 214)).Trigger();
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
            return this.client.GetAttendees();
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
            return this.client.fr();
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
            return this.client.fh();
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
            return this.client.GetCategories();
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
            return this.client.GetClassification();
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
            return this.client.GetCompleted();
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
            return this.client.oG();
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
            return ColumnVisitor.CountItems<System.Collections.ArrayList>(this.client.QU(), 'Ƒ', 'Ǿ');
        }
        
        public string GetCookieDomain(int index) {
            return ((Cookie)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.QU(), index, 'ǜ', 441)).GetDomain();
        }
        
        public string GetCookieExpiration(int index) {
            object value = ((Cookie)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.QU(), index, 'Ķ', 339)).GetExpires();
            return value as string;
        }
        
        public string GetCookieName(int index) {
            return ((Cookie)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.QU(), index, '4', 81)).GetDivFlag();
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
            return ((Cookie)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.QU(), index, '\u00A0', 197)).GetPath();
        }
        
        public bool IsCookieSecure(int index) {
            return ((Cookie)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.QU(), index, 'ʑ', 756)).IsSecure();
        }
        
        public string GetCookieValue(int index) {
            return ((Cookie)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.QU(), index, 'ϖ', 947)).GetValue();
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
            return this.client.GetCreated();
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
            return ColumnVisitor.CountItems<System.Collections.ArrayList>(this.client.GetAttendeeList(), 'ȏ', 'ɠ');
        }
        
        public string GetCustomPropertyGroup(int index) {
            return ((ComponentProperty)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetAttendeeList(), index, 'Ǚ', 444)).Group();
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
            return ((ComponentProperty)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetAttendeeList(), index, '˵', 656)).Name();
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
            return ((ComponentProperty)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetAttendeeList(), index, 'í', 136)).Value();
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
            return this.client.GetDepth();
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
            return this.client.GetDescription();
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
            return this.client.GetCalendarName();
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
            return this.client.GetDue();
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
            return this.client.GetDuration();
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
            return this.client.GetDtEnd();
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
            return this.client.GetEtag();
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
            return this.client.GetEventType();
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
            return this.client.GetFirewallSettings().GetAutoDetect();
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
            return this.client.GetFirewallSettings().GetFirewallType();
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
            return this.client.GetFirewallSettings().GetHost();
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
            return this.client.GetFirewallSettings().GetPassword2();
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
            return this.client.GetFirewallSettings().GetRoot();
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
            return this.client.GetFirewallSettings().GetUser();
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
            return this.client.QJ();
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
            return ColumnVisitor.CountItems<System.Collections.ArrayList>(this.client.GetFreeBusyPeriods(), '¾', 'Ñ');
        }
        
        public string GetFreeBusyRange(int index) {
            return ((TextRecord)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyPeriods(), index, 'e', 0)).GetValue();
        }
        
        public string GetFreeBusyType(int index) {
            return ((TextRecord)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.GetFreeBusyPeriods(), index, 'ͫ', 782)).GetName();
        }
        
        public bool IsIdle() {
            return this.client.ff();
        }
        
        public string GetLastModified() {
            return this.client.GetLastModified();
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
            return this.client.GetLocalHost();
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
            return this.client.GetLocation();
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
            return this.client.GetSession().GetToken();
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
            return this.client.GetSession().GetAttendees();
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
            return this.client.GetSession().GetName();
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
            return this.client.GetSession().GetPosition();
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
            return this.client.GetSession().GetAlias();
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
            return this.client.GetOrganizer();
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
            return this.client.GetBody();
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
            return ColumnVisitor.CountItems<System.Collections.ArrayList>(this.client.Qi(), 'ī', 'ń');
        }
        
        public string GetParsedHeaderField(int index) {
            return ((TextAccumulator)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.Qi(), index, 'ʫ', 718)).GetName();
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
            return ((TextAccumulator)FileAttachment.GetListItem<System.Collections.ArrayList>(this.client.Qi(), index, '̡', 836)).GetValue();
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
            return this.client.GetPassword();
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
            return this.client.GetPriority();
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
            return this.client.fW().GetScheme();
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
            return this.client.fW().IsOptionsFlagSet();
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
            return this.client.fW().GetPassword3();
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
            return this.client.fW().GetPassword();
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
            return this.client.fW().GetHostName();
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
            return this.client.fW().GetOptionsMode();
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
            return this.client.fW().GetUserName();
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
            return this.client.GetRecurrenceRules().GetExceptionDates();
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
            return this.client.GetRecurrenceRules().GetExceptionRule();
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
            return this.client.GetRecurrenceRules().GetDates();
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
            return this.client.GetRecurrenceRules().GetIdentifier();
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
            return this.client.GetRecurrenceRules().GetRule();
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
            return this.client.GetReportFilter().GetName();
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
            return this.client.GetReportFilter().GetReference();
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
            return this.client.GetReportFilter().GetDescription();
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
            return this.client.GetReportFilter().GetText();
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
            return this.client.GetReportFilter().GetEventType();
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
            return this.client.GetReportFilter().GetUrl();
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
            return this.client.GetReportFilter().GetAuthor();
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
            return this.client.GetReportFilter().GetRemarks();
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
            return this.client.GetReportFilter().IsEnabled();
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
            return this.client.GetReportFilter().GetDate();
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
            return this.client.GetReportFilter().GetCategory();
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
            return this.client.GetSequence();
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
            return this.client.GetClientCertificate().Wc();
        }
        
        public byte[] GetSslAcceptServerCertEncoded() {
            return this.client.GetClientCertificate().P();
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
            return this.client.GetClientCertificate().WB();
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
            return this.client.GetClientCertificate().Tg();
        }
        
        public string GetSslAcceptServerCertFingerprintSha1() {
            return this.client.GetClientCertificate().WP();
        }
        
        public string GetSslAcceptServerCertFingerprintSha256() {
            return this.client.GetClientCertificate().TQ();
        }
        
        public bool IsSslAcceptServerCertPrivateKeyAvailable() {
            return this.client.GetClientCertificate().Wz();
        }
        
        public string GetSslAcceptServerCertIssuer() {
            return this.client.GetClientCertificate().WF();
        }
        
        public string GetSslAcceptServerCertPrivateKey() {
            return this.client.GetClientCertificate().TW();
        }
        
        public string GetSslAcceptServerCertPublicKeyAlgorithm() {
            return this.client.GetClientCertificate().TB();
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
            return this.client.GetClientCertificate().Tm();
        }
        
        public string GetSslAcceptServerCertSerialNumber() {
            return this.client.GetClientCertificate().Ta();
        }
        
        public string GetSslAcceptServerCertSignatureAlgorithm() {
            return this.client.GetClientCertificate().Tc();
        }
        
        public byte[] GetSslAcceptServerCertStore() {
            return this.client.GetClientCertificate().c();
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
            return this.client.GetClientCertificate().o();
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
            return this.client.GetClientCertificate().r();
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
            return this.client.GetClientCertificate().Wx();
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
            return this.client.GetClientCertificate().WT();
        }
        
        public string GetSslAcceptServerCertThumbprintMd5() {
            return this.client.GetClientCertificate().TE();
        }
        
        public string GetSslAcceptServerCertThumbprintSha1() {
            return this.client.GetClientCertificate().TD();
        }
        
        public string GetSslAcceptServerCertThumbprintSha256() {
            return this.client.GetClientCertificate().To();
        }
        
        public string GetSslAcceptServerCertUsage() {
            return this.client.GetClientCertificate().Tr();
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
            return this.client.GetClientCertificate().TH();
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
            return this.client.GetClientCertificate().Tu();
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
            return this.client.GetOwner().Wc();
        }
        
        public byte[] GetSslCertEncoded() {
            return this.client.GetOwner().P();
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
            return this.client.GetOwner().WB();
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
            return this.client.GetOwner().Tg();
        }
        
        public string GetSslCertFingerprintSha1() {
            return this.client.GetOwner().WP();
        }
        
        public string GetSslCertFingerprintSha256() {
            return this.client.GetOwner().TQ();
        }
        
        public bool IsSslCertPrivateKeyAvailable() {
            return this.client.GetOwner().Wz();
        }
        
        public string GetSslCertIssuer() {
            return this.client.GetOwner().WF();
        }
        
        public string GetSslCertPrivateKey() {
            return this.client.GetOwner().TW();
        }
        
        public string GetSslCertPublicKeyAlgorithm() {
            return this.client.GetOwner().TB();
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
            return this.client.GetOwner().Tm();
        }
        
        public string GetSslCertSerialNumber() {
            return this.client.GetOwner().Ta();
        }
        
        public string GetSslCertSignatureAlgorithm() {
            return this.client.GetOwner().Tc();
        }
        
        public byte[] GetSslCertStore() {
            return this.client.GetOwner().c();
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
            return this.client.GetOwner().o();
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
            return this.client.GetOwner().r();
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
            return this.client.GetOwner().Wx();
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
            return this.client.GetOwner().WT();
        }
        
        public string GetSslCertThumbprintMd5() {
            return this.client.GetOwner().TE();
        }
        
        public string GetSslCertThumbprintSha1() {
            return this.client.GetOwner().TD();
        }
        
        public string GetSslCertThumbprintSha256() {
            return this.client.GetOwner().To();
        }
        
        public string GetSslCertUsage() {
            return this.client.GetOwner().Tr();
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
            return this.client.GetOwner().TH();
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
            return this.client.GetOwner().Tu();
        }
        
        public string GetSslServerCertEffectiveDate() {
            return this.client.GetCachedSslCertificate().Wc();
        }
        
        public byte[] GetSslServerCertEncoded() {
            return this.client.GetCachedSslCertificate().P();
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
            return this.client.GetCachedSslCertificate().WB();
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
            return this.client.GetCachedSslCertificate().Tg();
        }
        
        public string GetSslServerCertFingerprintSha1() {
            return this.client.GetCachedSslCertificate().WP();
        }
        
        public string GetSslServerCertFingerprintSha256() {
            return this.client.GetCachedSslCertificate().TQ();
        }
        
        public bool IsSslServerCertPrivateKeyAvailable() {
            return this.client.GetCachedSslCertificate().Wz();
        }
        
        public string GetSslServerCertIssuer() {
            return this.client.GetCachedSslCertificate().WF();
        }
        
        public string GetSslServerCertPrivateKey() {
            return this.client.GetCachedSslCertificate().TW();
        }
        
        public string GetSslServerCertPublicKeyAlgorithm() {
            return this.client.GetCachedSslCertificate().TB();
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
            return this.client.GetCachedSslCertificate().Tm();
        }
        
        public string GetSslServerCertSerialNumber() {
            return this.client.GetCachedSslCertificate().Ta();
        }
        
        public string GetSslServerCertSignatureAlgorithm() {
            return this.client.GetCachedSslCertificate().Tc();
        }
        
        public byte[] GetSslServerCertStore() {
            return this.client.GetCachedSslCertificate().c();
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
            return this.client.GetCachedSslCertificate().o();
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
            return this.client.GetCachedSslCertificate().r();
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
            return this.client.GetCachedSslCertificate().Wx();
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
            return this.client.GetCachedSslCertificate().WT();
        }
        
        public string GetSslServerCertThumbprintMd5() {
            return this.client.GetCachedSslCertificate().TE();
        }
        
        public string GetSslServerCertThumbprintSha1() {
            return this.client.GetCachedSslCertificate().TD();
        }
        
        public string GetSslServerCertThumbprintSha256() {
            return this.client.GetCachedSslCertificate().To();
        }
        
        public string GetSslServerCertUsage() {
            return this.client.GetCachedSslCertificate().Tr();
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
            return this.client.GetCachedSslCertificate().TH();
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
            return this.client.GetCachedSslCertificate().Tu();
        }
        
        public string GetStartDate() {
            return this.client.GetStart();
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
            return this.client.GetStatusValue();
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
            return this.client.Qf();
        }
        
        public string GetSummary() {
            return this.client.GetSummary();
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
            return ((ScriptSession)this.client).IsRunningOnMono();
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
            return this.client.GetDtStamp();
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
            return this.client.GetTimeZone().GetDaylightName();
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
            return this.client.GetTimeZone().GetDaylightOffsetFrom();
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
            return this.client.GetTimeZone().GetDaylightOffsetTo();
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
            return this.client.GetTimeZone().GetDaylightRule();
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
            return this.client.GetTimeZone().GetDaylightStart();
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
            return this.client.GetTimeZone().GetLastModified();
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
            return this.client.GetTimeZone().GetStandardName();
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
            return this.client.GetTimeZone().GetStandardOffsetFrom();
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
            return this.client.GetTimeZone().GetStandardOffsetTo();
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
            return this.client.GetTimeZone().GetStandardRule();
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
            return this.client.GetTimeZone().GetStandardStart();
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
            return this.client.GetTimeZone().GetTzid();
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
            return this.client.GetTimeZone().GetUrl();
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
            return this.client.GetTransparencyValue();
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
            return this.client.GetUid();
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
            return this.client.GetUrl();
        }
        
        public string GetUser() {
            return this.client.GetLockToken();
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

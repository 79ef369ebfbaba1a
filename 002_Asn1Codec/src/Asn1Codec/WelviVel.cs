using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
    internal sealed partial class AdapterManager : ScriptSession
    {
        public const int HostResolveErrorCode = 102;
        private const int RequestQueueFullCode = 131;
        private const int QueueNotEmptyCode = 132;
        private const int AdapterIndexErrorCode = 310;
        /// <summary>
        /// Kind 1 in waitCallback keeps the input as ipv4Address and hands back the resolved host
        /// name as the request result.
        /// </summary>
        private const int LookupByAddress = 1;  // resolve by ip
        /// <summary>
        /// Kind 2 in waitCallback keeps the input as resolvedHost and hands back the first resolved
        /// address as the request result.
        /// </summary>
        private const int LookupByName = 2; // resolve by hostname
        /// <summary>
        /// LookupRequest items queued by doFunction and guarded by SyncRoot. completeRequest or
        /// ClearPendingAbove remove them, and waitCallback quietly drops any item that is no longer
        /// in this list.
        /// </summary>
        private ArrayList pendingRequests;
        /// <summary>
        /// The four fields below are written together under SyncRoot by waitCallback on a pool
        /// thread, so the internal getters read them under the same lock.
        /// </summary>
        protected string resolvedHost;
        protected string ipv4Address;
        /// <summary>
        /// Holds the resolved entry's aliases joined by spaces, not addresses.
        /// </summary>
        protected string addressList;
        /// <summary>
        /// Holds every resolved address except the first, joined by spaces.
        /// </summary>
        protected string hostAlias;
        private string serviceName;
        private string protocolName;
        private int adapterIndex;
        /// <summary>
        /// Built once in the constructor and passed to ThreadPool.QueueUserWorkItem for every
        /// lookup.
        /// </summary>
        private WaitCallback lookupCallback;
        /// <summary>
        /// Stays null unless the sink given to the constructor implements IRangeSink. Every
        /// notification path checks for null first, so a null listener simply silences events.
        /// </summary>
        private IRangeSink listener;
        /// <summary>
        /// Shared state: Handle is the last request id, Flags is the queue limit, Label is the
        /// ARPAddress setting, Status is the service port, Parameters caches network parameters,
        /// Session is the selected adapter, Handler is the adapter list and IsActive selects the
        /// older adapter query.
        /// </summary>
        private MelmeTro.help.odata.pg_RSBcheck_rst.ConnectionState2 state;

        internal AdapterManager(object sink, object owner) : base(owner)
        {
            state.Handle = 0;   // last request id
            state.Flags = 1000;  // maximum queued requests
            pendingRequests = new ArrayList();
            resolvedHost = "";
            ipv4Address = "";
            addressList = "";
            hostAlias = "";
            state.Label = "";
            serviceAliases = "";
            serviceName = "";
            protocolName = "";
            state.Status = 0;
            state.Parameters = null;
            adapterIndex = 0;
            state.Session = null;
            state.Handler = new EntryList();
            lookupCallback = null;
            listener = null;
            // True on OS major versions 5 and below, or on Windows CE. LoadAdapters passes this
            // flag to QueryAdapterInfo, and the UseOldAPI setting can override it.
            state.IsActive = Environment.OSVersion.Version.Major <= 5 || Environment.OSVersion.Platform == PlatformID.WinCE;
            if (sink is IRangeSink)
            {
                listener = (IRangeSink)sink;
            }
            lookupCallback = new WaitCallback(this.waitCallback);
            // ResetState ends in LoadAdapters, which throws OpmlException 310 when the query fails
            // or finds no adapter, because SelectAdapter(0) rejects an empty list. Swallowing it
            // lets construction succeed, and getCurrentAdapter retries the load later.
            try
            {
                if (!SessionBase.IsRunningOnMono())
                {
                    ResetState();
                }
            } catch (OpmlException)
            {
            }
        }

        /// <summary>
        /// Matches confEntry against each known name in turn. When confEntry.i() is true the
        /// current value is returned as text; otherwise the new value is applied and "" is
        /// returned. Unknown names go to the base class.
        /// </summary>
        protected internal override string ApplyConfigProperty(IConfigReader confEntry)
        {
            if (confEntry.r("MaxRequests"))
            {
                if (confEntry.i())
                {
                    return "" + GetTimeout();
                }
                // MaxRequests writes state.Flags, the queue limit, and throws code 132 while any
                // request is pending.
                SetTimeout2(confEntry.c());
            } else if (confEntry.r("UseOldAPI"))
            {
                if (confEntry.i())
                {
                    return state.IsActive ? "True" : "False";
                }
                // Changing this flag alone leaves the adapter list stale, so the list is reloaded
                // at once with the newly chosen query.
                state.IsActive = confEntry.a();
                LoadAdapters();
            } else if (confEntry.r("ARPAddress"))
            {
                if (confEntry.i())
                {
                    return state.Label;
                }
                state.Label = (string)confEntry.B();
            } else if (confEntry.r("AdapterDadState") && confEntry.i())
            {
                return getCurrentAdapter().dadState;
            } else if (confEntry.r("AdapterIPv6DadState") && confEntry.i())
            {
                return getCurrentAdapter().ipV6DadState;
            } else if (confEntry.r("AdapterOtherDadStates") && confEntry.i())
            {
                return getCurrentAdapter().otherDadStates;
            } else
            {
                return base.ApplyConfigProperty(confEntry);
            }
            return "";
        }

        /// <summary>
        /// Reads proxyEnabled from the cached network parameters, as GetRecordFile does.
        /// </summary>
        public bool AreEventsSynchronized()
        {
            return getParams().proxyEnabled;
        }

        public bool IsRoutingEnabled()
        {
            return getParams().routingEnabled;
        }

        public string IsWindowsPlatform()
        {
            return (string)getParams().scopeId;
        }

        public string GetTimeout2()
        {
            return (string)getParams().hostName;
        }

        public string IsAbsoluteTimeout()
        {
            return (string)getParams().domainName;
        }

        /// <summary>
        /// Maps the numeric node type to a name; any other value is shown in brackets, e.g. 16
        /// gives "OTHER (16)". The default branch reads state.Parameters directly, which getParams
        /// has just filled.
        /// </summary>
        public string GetNodeType()
        {
            switch (getParams().nodeType)
            {
                case 1:
                    return "BROADCAST";
                case 2:
                    return "PEERTOPEER";
                case 4:
                    return "MIXED";
                case 8:
                    return "HYBRID";
                default:
                    return "OTHER (" + state.Parameters.nodeType + ")";
            }
        }

        public string GetPollInterval()
        {
            return (string)getParams().dnsServer;
        }

        public string IsMasterThreadEnabled()
        {
            return (string)getParams().otherDNSServers;
        }

        public bool GetRecordFile()
        {
            return getParams().proxyEnabled;
        }

        public bool IsDnsEnabled()
        {
            return getParams().dnsEnabled;
        }

        /// <summary>
        /// Returns the number of loaded adapters, the exclusive upper bound for SelectAdapter.
        /// </summary>
        public int UpdateDeadline()
        {
            return state.Handler.GetCount();
        }

        /// <summary>
        /// Accepts only 0 to count-1. It keeps the index and the matching snapshot together so the
        /// adapter getters below always read the selected entry.
        /// </summary>
        public void SelectAdapter(int value)
        {
            if (value < 0 || value >= state.Handler.GetCount())
            {
                throw new OpmlException(310, "Adapter index out of range.");
            }
            adapterIndex = value;
            state.Session = (AdapterSnapshot)state.Handler.GetItem(value);
        }

        public int GetSelectedAdapterIndex()
        {
            return adapterIndex;
        }

        /// <summary>
        /// The adapter getters go through getCurrentAdapter, so the first call can trigger a full
        /// adapter load and can throw its 310 error.
        /// </summary>
        public string AcquireMasterThread()
        {
            return (string)getCurrentAdapter().adapterType;
        }

        public string GetError()
        {
            return (string)getCurrentAdapter().adapterName;
        }

        public string GetDescription()
        {
            return (string)getCurrentAdapter().description;
        }

        public string GetPhysicalAddress()
        {
            return (string)getCurrentAdapter().physicalAddress;
        }

        public int GetIndex()
        {
            return getCurrentAdapter().index;
        }

        public bool IsDhcpEnabled()
        {
            return getCurrentAdapter().dhcpEnabled;
        }

        public string GetDhcpServers()
        {
            return (string)getCurrentAdapter().dhcpServers;
        }

        public string GetIpAddress()
        {
            return (string)getCurrentAdapter().ipAddress;
        }

        public string GetIpV6Address()
        {
            return (string)getCurrentAdapter().ipV6Address;
        }

        public string GetSubnetMask()
        {
            return (string)getCurrentAdapter().subnetMask;
        }

        public string GetOtherIpAddresses()
        {
            return (string)getCurrentAdapter().otherIpAddresses;
        }

        public string GetGateways()
        {
            return (string)getCurrentAdapter().gateways;
        }

        public bool UsesWins()
        {
            return getCurrentAdapter().usesWins;
        }

        public string GetPrimaryWinsServer()
        {
            return (string)getCurrentAdapter().primaryWinsServer;
        }

        public string GetSecondaryWinsServer()
        {
            return (string)getCurrentAdapter().secondaryWinsServer;
        }

        /// <summary>
        /// leaseObtained is already a string; ToString returns the same text.
        /// </summary>
        public string GetLeaseObtained()
        {
            return (string)getCurrentAdapter().leaseObtained.ToString();
        }

        public string GetLeaseExpires()
        {
            return (string)getCurrentAdapter().leaseExpires.ToString();
        }

        public int GetZoneId()
        {
            return getCurrentAdapter().zoneId;
        }

        public string GetDnsServers()
        {
            return (string)getCurrentAdapter().dnsServers;
        }

        internal EntryList GetAdapters()
        {
            return state.Handler;
        }

        public string ComputeBroadcastAddress()
        {
            try
            {
                string address = GetIpAddress();
                string mask = GetSubnetMask();
                if (string.IsNullOrEmpty(address) || string.IsNullOrEmpty(mask))
                {
                    return "";
                }
                string[] strings = (string[])BufferHelper.a(address, ".", true, false);
                string[] maskParts = (string[])BufferHelper.a(mask, ".", true, false);
                if ((strings.Length != 4) || (maskParts.Length != 4))
                {
                    return "";
                }
                int[] octets = new int[4];
                int[] maskOctets = new int[4];
                for (int i = 0; i < 4; i++)
                {
                    octets[i] = Int32.Parse(strings[i], CultureInfo.InvariantCulture);
                    maskOctets[i] = Int32.Parse(maskParts[i], CultureInfo.InvariantCulture);
                    octets[i] |= 0x000000FF - maskOctets[i];
                }

                string pattern = "{0}.{1}.{2}.{3}";
                return string.Format(pattern, new object[] { octets[0], octets[1], octets[2], octets[3] });
            } catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Loads lazily when nothing is selected. LoadAdapters either selects adapter 0 or throws,
        /// so a normal return is never null.
        /// </summary>
        private AdapterSnapshot getCurrentAdapter()
        {
            if (state.Session == null)
            {
                LoadAdapters();
            }
            return state.Session;
        }

        /// <summary>
        /// Throws 702 on Mono. Otherwise it fetches network parameters once and caches them in
        /// state.Parameters until ResetState clears the cache.
        /// </summary>
        private NetworkParameters getParams()
        {
            if (SessionBase.IsRunningOnMono())
            {
                throw new OpmlException(702, "This functionality is not available on Mono.");
            }

            if (state.Parameters == null)
            {
                state.Parameters = (NetworkParameters)CryptoApiError.GetNetworkParameters('ʄ', 753);
            }

            return state.Parameters;
        }

        /// <summary>
        /// Rebuilds the adapter list from scratch and then selects the first entry. A
        /// CSystemException from the query becomes OpmlException 310.
        /// </summary>
        internal void LoadAdapters()
        {
            if (SessionBase.IsRunningOnMono()) { throw new OpmlException(702, "This functionality is not available on Mono."); }
            // The list is cleared before the query, so a failed query leaves it empty rather than
            // holding old entries.
            state.Handler.Clear();
            ArrayList adapterList = new ArrayList();
            try
            {
                MelmeTro.includes.templateEditorModal_rst.QueryAdapterInfo<IList>(adapterList, state.IsActive, 221, 196);
            } catch (CSystemException q)
            {
                throw new OpmlException(310, "Adapter information is unavailable. Error: " + q.Message);
            }
            // Each AdapterInfo is copied into an AdapterSnapshot, so later changes on the system
            // show up only after another load.
            foreach (AdapterInfo info in adapterList)
            {
                state.Handler.Add(new AdapterSnapshot(info));
            }

            SelectAdapter(0);
        }

        /// <summary>
        /// Keeps the user's selection across a reload by matching adapterName. If no entry has the
        /// old name, the selection stays at index 0 as set by LoadAdapters. state.Session must be
        /// non-null on entry.
        /// </summary>
        internal void ReselectAdapter()
        {
            string interfaceName = state.Session.adapterName;
            this.LoadAdapters();
            for (int i = 0; i < state.Handler.Count; i++)
            {
                if (((AdapterSnapshot)state.Handler[i]).adapterName == interfaceName)
                {
                    SelectAdapter(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Clears the cached lookup results and network parameters and drops every pending request.
        /// Dropped requests make their workers return early. It then reloads the adapter list.
        /// </summary>
        internal void ResetState()
        {
            ipv4Address = resolvedHost = hostAlias = "";
            state.Parameters = null;
            ClearPendingAbove(0);
            this.LoadAdapters();
        }

        /// <summary>
        /// ReportResult is handed over as the callback, so any entry delivered through it reaches
        /// the listener as a range record.
        /// </summary>
        public string ResolveDnsEntry()
        {
            return (string)ElementReader.GetDnsCacheTable(new CDNSAPIDLL.DNSEntryCallback(this.ReportResult), 351, 328);
        }

        public bool IsPlatformSupported()
        {
            return PolicySequence.CheckTag('˥', 676);
        }

        /// <summary>
        /// Changes the queue limit only while the queue is empty. doFunction tests Count == Flags,
        /// so lowering the limit below a live count would let that equality never fire.
        /// </summary>
        public void SetTimeout2(int value)
        {
            lock (SyncRoot)
            {
                if (pendingRequests.Count > 0)
                {
                    throw new OpmlException(QueueNotEmptyCode, "Request queue must be empty for this operation.");
                }

                state.Flags = value;
            }
        }

        public int GetTimeout()
        {
            return state.Flags;
        }

        /// <summary>
        /// The snapshot holds copied values, so the adapters are reloaded after the release and the
        /// same adapter is reselected by name to show the new addressing.
        /// </summary>
        public void ReleaseDhcp()
        {
            if (state.Session == null)
            {
                throw new OpmlException(202, "You must select an adapter before calling DHCPRelease.");
            }
            if (!state.Session.dhcpEnabled)
            {
                throw new OpmlException(202, "The selected adapter does not support DHCP.");
            }
            state.Session.ReleaseDhcp();
            ReselectAdapter();
        }

        /// <summary>
        /// Has the same preconditions and the same reload as ReleaseDhcp, with the renew call in
        /// between.
        /// </summary>
        public void RenewDhcp()
        {
            if (state.Session == null)
            {
                throw new OpmlException(202, "You must select an adapter before calling DHCPRenew.");
            }
            if (!state.Session.dhcpEnabled)
            {
                throw new OpmlException(202, "This adapter does not support DHCP.");
            }
            state.Session.RenewDhcp();
            ReselectAdapter();
        }

        /// <summary>
        /// Passes the ARPAddress setting (state.Label) along with the target address. Library
        /// failures are rethrown as OpmlException 700 with the same message.
        /// </summary>
        public string QueryHostInfo(string ipaddr)
        {
            try
            {
                if (SessionBase.IsRunningOnMono()) { throw new OpmlException(702, "This functionality is not available on Mono."); }
                return (string)JoseCryptoContext.ResolveMacAddress(ipaddr, state.Label, 547, 'Ʌ');
            } catch (CSystemException exc)
            {
                throw new OpmlException(700, exc.Message);
            }
        }

        /// <summary>
        /// Queues a kind 1 lookup and blocks until it completes, returning the resolved host name.
        /// </summary>
        internal string ParseNumber(string addr)
        {
            return doFunction(addr, AdapterManager.LookupByAddress, true);
        }

        /// <summary>
        /// Queues a kind 2 lookup and blocks until it completes, returning the first resolved
        /// address.
        /// </summary>
        internal string ResolveReverse(string addr)
        {
            return doFunction(addr, AdapterManager.LookupByName, true);
        }

        /// <summary>
        /// Assigns the next id, queues the request, and hands it to a pool thread. For example, if
        /// Handle is 5, the new request gets id 6. A full queue (Count equal to the limit) throws
        /// 131 before any state changes.
        /// </summary>
        private string doFunction(string ipHostAddress, int funcToDo, bool wait)
        {
            lock (SyncRoot)
            {
                if (pendingRequests.Count == state.Flags)
                {
                    throw new OpmlException(131, "Request queue is full.");
                }

                int requestId = state.Handle + 1;
                state.Handle = requestId;
                LookupRequest resolveQueueItem = new LookupRequest(ipHostAddress, funcToDo, requestId, wait);
                pendingRequests.Add(resolveQueueItem);
                ThreadPool.QueueUserWorkItem(lookupCallback, resolveQueueItem);
                // With wait set, it polls until completeRequest marks the item done and then
                // rethrows any error that completeRequest stored through SetError. Without wait,
                // it returns whatever result holds at that moment, which is null unless the worker
                // has already finished.
                if (wait)
                {
                    while (!resolveQueueItem.completed)
                    {
                        WaitUntilDeadline();
                    }
                    ((SessionBase)this).ThrowPendingErrors();
                }
                return resolveQueueItem.result;
            }
        }

        /// <summary>
        /// Strips an IPv6 zone suffix, e.g. "fe80::1%12" becomes "fe80::1". A '%' at index 0 is
        /// left in place.
        /// </summary>
        private static string getCleanedIP(IPAddress addr)
        {
            string cleanedBuffer = addr.ToString();
            int percentIndex = cleanedBuffer.IndexOf('%');
            if (percentIndex > 0)
            {
                cleanedBuffer = cleanedBuffer.Substring(0, percentIndex);
            }
            return cleanedBuffer;
        }

        /// <summary>
        /// Runs on a pool thread for one queued request. A request removed from the queue before it
        /// runs is skipped with no notification. A resolve failure completes the request with code
        /// 102.
        /// </summary>
        private void waitCallback(object funcItem)
        {
            LookupRequest resolveQueueItem = (LookupRequest)funcItem;
            if (!pendingRequests.Contains(resolveQueueItem))
            {
                return;
            }
            IPHostEntry hostEntry = null;
            try
            {
                hostEntry = Base64Decoder2.ResolveHost(resolveQueueItem.host, 384, 'ƿ') as IPHostEntry;
            } catch (Exception caughtException)
            {
                OpmlException unknownHost = new OpmlException(102, "Could not resolve remote host: " + OpmlException.GetErrorText(caughtException));
                completeRequest(resolveQueueItem, unknownHost);
                return;
            }
            IPAddress[] addrs = hostEntry.AddressList;
            string bufferedHost = hostEntry.HostName;
            StringBuilder sb = new StringBuilder();
            string firstAddress = "";
            int cdx;
            // Two passes put IPv4 addresses ahead of all others. For example, a list [v6 A, v4 B,
            // v4 C] gives a first address of B and other addresses of "C A". The first non-IPv4
            // address becomes first only when there is no IPv4 address.
            for (cdx = 0; cdx < addrs.Length; cdx++)
            {
                if (addrs[cdx].AddressFamily == AddressFamily.InterNetwork)
                {
                    if (string.IsNullOrEmpty(firstAddress))
                    {
                        firstAddress = getCleanedIP(addrs[cdx]);
                    } else
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append(" ");
                        }
                        sb.Append(getCleanedIP(addrs[cdx]));
                    }
                }
            }
            for (cdx = 0; cdx < addrs.Length; cdx++)
            {
                if (addrs[cdx].AddressFamily != AddressFamily.InterNetwork)
                {
                    if (string.IsNullOrEmpty(firstAddress))
                    {
                        firstAddress = getCleanedIP(addrs[cdx]);
                    } else
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append(" ");
                        }
                        sb.Append(getCleanedIP(addrs[cdx]));
                    }
                }
            }
            string otherAddresses = sb.ToString();

            string aliasNames = string.Join(" ", hostEntry.Aliases);
            // All four result fields are published under the lock, then overwritten with the
            // caller's original input according to the lookup kind.
            lock (SyncRoot)
            {
                resolvedHost = bufferedHost;
                ipv4Address = firstAddress;
                addressList = aliasNames;
                hostAlias = otherAddresses;
                switch (resolveQueueItem.lookupKind)
                {
                    case AdapterManager.LookupByAddress:
                        ipv4Address = resolveQueueItem.host;
                        resolveQueueItem.result = resolvedHost;
                        break;
                    case AdapterManager.LookupByName:
                        resolvedHost = resolveQueueItem.host;
                        resolveQueueItem.result = ipv4Address;
                        break;
                }
                // Called while SyncRoot is held; completeRequest locks SyncRoot again, which C#
                // lock allows on the same thread.
                completeRequest(resolveQueueItem, null);
            }
        }

        /// <summary>
        /// Order matters here. The error is recorded, the item is dequeued, and the listener is
        /// told with the request id. For a waiting caller, SetError runs before completed is set,
        /// so doFunction finds the error when it leaves its wait loop.
        /// </summary>
        private void completeRequest(LookupRequest funcItem, OpmlException caughtException)
        {
            if (caughtException != null)
            {
                ReportError(caughtException);
            }
            lock (SyncRoot)
            {
                pendingRequests.Remove(funcItem);
            }
            NotifyError(funcItem.requestId, caughtException);
            if (caughtException != null && funcItem.waitForCompletion)
            {
                SetError(caughtException);
            }
            funcItem.completed = true;
        }

        /// <summary>
        /// Queues a kind 1 lookup without waiting. The outcome arrives through the result fields
        /// and the listener event.
        /// </summary>
        internal void UpdateForwardLookup(string funcItem)
        {
            doFunction(funcItem, AdapterManager.LookupByAddress, false);
        }

        internal string GetIpv4Address()
        {
            lock (SyncRoot)
            {
                return ipv4Address;
            }
        }

        internal string GetAddressList()
        {
            lock (SyncRoot)
            {
                return addressList;
            }
        }

        /// <summary>
        /// Queues a kind 2 lookup without waiting, like UpdateForwardLookup.
        /// </summary>
        internal void SetCharset(string funcItem)
        {
            doFunction(funcItem, AdapterManager.LookupByName, false);
        }

        internal string GetResolvedHost()
        {
            lock (SyncRoot)
            {
                return resolvedHost;
            }
        }

        /// <summary>
        /// An IOException from the host query yields "" instead of propagating.
        /// </summary>
        internal string GetLocalAddressText()
        {
            try
            {
                return (string)MelmeTro.src.listSchemaColumns_mirorel.GetHostInfo(635, 'ɛ');
            } catch (IOException)
            {
                return "";
            }
        }

        internal string GetHostAlias()
        {
            lock (SyncRoot)
            {
                return hostAlias;
            }
        }

        /// <summary>
        /// Trims the queue to at most count items by removing the oldest first; negative values act
        /// as 0. For example, five pending items with count 2 lose the three oldest.
        /// </summary>
        internal void ClearPendingAbove(int count)
        {
            if (count < 0)
            {
                count = 0;
            }
            lock (SyncRoot)
            {
                while (pendingRequests.Count > count)
                {
                    pendingRequests.RemoveAt(0);
                }
            }
        }

        internal int GetPendingCount()
        {
            lock (SyncRoot)
            {
                return pendingRequests.Count;
            }
        }

        /// <summary>
        /// Returns the id given to the most recent request, or 0 before any request.
        /// </summary>
        internal int GetNextRequestId()
        {
            lock (SyncRoot)
            {
                return state.Handle;
            }
        }

        internal string GetServiceAliases()
        {
            return (string)serviceAliases;
        }

        internal string GetServiceName()
        {
            return serviceName;
        }

        /// <summary>
        /// The name is stored before the lookup, so it stays set even if the lookup throws. The
        /// port goes into state.Status, and a null protocol from the result becomes "".
        /// </summary>
        internal void ParseInteger(string name)
        {
            serviceName = name;
            servent se = SymmetricEncryptedIntegrityProtectedData.LookupService(name, protocolName, 184, 155);
            serviceAliases = EvdeFen.Functions.DAYOFMONTH.GetHostAliases(se, 211, 220);
            state.Status = se.port;
            // The protocol now comes from the lookup result and is used as the filter for the next
            // service lookup.
            protocolName = se.protocol == null ? "" : se.protocol;
        }

        internal int GetServicePort()
        {
            return state.Status;
        }

        /// <summary>
        /// Stores the port first and then fills the name, aliases and protocol from the entry found
        /// for that port under the current protocol filter.
        /// </summary>
        internal void SetServiceByPort(int port)
        {
            state.Status = port;
            servent se = MelmeTro.AppOps.DeleteConnection.FindServiceByPort(port, protocolName, '\\', 104);
            serviceAliases = EvdeFen.Functions.DAYOFMONTH.GetHostAliases(se, 919, 920);
            serviceName = se.name == null ? "" : se.name;
            protocolName = se.protocol == null ? "" : se.protocol;
        }

        internal string GetProtocolName()
        {
            return protocolName;
        }

        internal void SetProtocolName(string protocol)
        {
            protocolName = protocol;
        }

        /// <summary>
        /// Sends one completion event per request id, code 0 with "OK" on success. Nothing is sent
        /// without a listener or while PendingError is set.
        /// </summary>
        internal void NotifyError(int funcType, OpmlException caughtException)
        {
            if (this.listener != null && PendingError == null)
            {
                if (caughtException != null)
                {
                    this.listener.WriteRangeBounds(funcType, caughtException.GetCode(), caughtException.FormatMessage());
                } else
                {
                    this.listener.WriteRangeBounds(funcType, 0, "OK");
                }
            }
        }

        /// <summary>
        /// Forwards the record to the listener; headers is not passed on.
        /// </summary>
        public void ReportResult(string id, int total, int processed, int speed, string remoteFile, string localFile, string transferredData, ArrayList headers)
        {
            if (this.listener != null)
            {
                this.listener.WriteRangeRecord(id, total, processed, speed, remoteFile, localFile, transferredData);
            }
        }

        /// <summary>
        /// Forwards reported errors to the listener when one is attached; otherwise they are
        /// dropped here.
        /// </summary>
        public override void OnErrorReported(int code, string message)
        {
            if (this.listener != null)
            {
                this.listener.WriteRangeStart(code, message);
            }
        }
    }

    /// <summary>
    /// One lookup's input and output. completeRequest sets completed last, and doFunction polls it.
    /// </summary>
    internal sealed class LookupRequest
    {
        public int lookupKind;
        public string host;
        public int requestId;
        /// <summary>
        /// Only requests with this flag set get their error stored for rethrow; the others learn of
        /// failure through the listener alone.
        /// </summary>
        public bool waitForCompletion;
        public string result;
        public bool completed = false;

        public LookupRequest(string host, int kind, int id, bool wait)
        {
            this.host = host;
            this.lookupKind = kind;
            requestId = id;
            waitForCompletion = wait;
        }
    }

    internal sealed partial class AdapterSnapshot
    {
        /// <summary>
        /// Plain copy of one adapter's data taken when the list is loaded. The values do not follow
        /// later system changes until AdapterManager reloads.
        /// </summary>
        public int comboIndex = 0;
        public string adapterName = "";
        public string description = "";
        public string physicalAddress = "";
        public int index = 0;
        public string adapterType = "";
        public bool dhcpEnabled = false;
        public string ipAddress = "";
        public string ipV6Address = "";
        public string subnetMask = "";
        public string otherIpAddresses = "";
        public string gateways = "";
        public string dhcpServers = "";
        public string dnsServers = "";
        public bool usesWins = false;
        public string primaryWinsServer = "";
        public string secondaryWinsServer = "";
        /// <summary>
        /// Default text, replaced by info.LeaseObtained in the constructor.
        /// </summary>
        public string leaseObtained = new DateTime(621355968000000000L).ToString();
        public string leaseExpires = new DateTime(621355968000000000L).ToString();
        public int zoneId = 0;
        public string dadState = "";
        public string ipV6DadState = "";
        public string otherDadStates = "";

        /// <summary>
        /// Copies every field from info. The WINS server fields are copied only when UsesWINS is
        /// true and otherwise keep their "" defaults.
        /// </summary>
        public AdapterSnapshot(AdapterInfo info)
        {
            this.adapterName = info.AdapterName;
            comboIndex = info.ComboIndex;
            this.adapterType = info.AdapterType;
            description = info.Description;
            this.physicalAddress = info.PhysicalAddress;
            index = info.Index;
            this.dhcpEnabled = info.DhcpEnabled;
            this.ipAddress = info.IpAddress;
            ipV6Address = info.IpV6Address;
            subnetMask = info.SubnetMask;
            otherIpAddresses = info.OtherIPAddresses;
            gateways = info.Gateways;
            dhcpServers = info.DhcpServers;
            dnsServers = info.DnsServers;
            usesWins = info.UsesWINS;
            if (info.UsesWINS)
            {
                primaryWinsServer = info.PrimaryWINSServer;
                secondaryWinsServer = info.SecondaryWINSServer;
            }
            leaseObtained = info.LeaseObtained;
            leaseExpires = info.LeaseExpires;
            zoneId = info.ZoneId;
            dadState = info.DadState;
            ipV6DadState = info.IpV6DadState;
            this.otherDadStates = info.OtherDadStates;
        }

        public string GetAdapterTypeText()
        {
            return (string)this.adapterType;
        }

        public string GetAdapterName()
        {
            return (string)this.adapterName;
        }

        public string GetDescription()
        {
            return (string)description;
        }

        public string GetPhysicalAddress()
        {
            return (string)this.physicalAddress;
        }

        public int GetIndex()
        {
            return index;
        }

        public bool IsDhcpEnabled()
        {
            return this.dhcpEnabled;
        }

        public string GetDhcpServers()
        {
            return (string)dhcpServers;
        }

        public string GetIpAddress()
        {
            return (string)this.ipAddress;
        }

        public string GetSubnetMask()
        {
            return (string)this.subnetMask;
        }

        public string GetOtherIpAddresses()
        {
            return (string)otherIpAddresses;
        }

        public string GetGateways()
        {
            return (string)gateways;
        }

        public string GetDnsServers()
        {
            return (string)dnsServers;
        }

        public bool UsesWins()
        {
            return usesWins;
        }

        public string GetPrimaryWinsServer()
        {
            return (string)primaryWinsServer;
        }

        public string GetSecondaryWinsServer()
        {
            return (string)secondaryWinsServer;
        }

        public string GetLeaseObtained()
        {
            return (string)leaseObtained;
        }

        public string GetLeaseExpires()
        {
            return (string)leaseExpires;
        }

        public int GetZoneId()
        {
            return zoneId;
        }

        public string GetDadState()
        {
            return (string)dadState;
        }

        public string GetIpV6DadState()
        {
            return (string)ipV6DadState;
        }

        public string GetOtherDadStates()
        {
            return (string)this.otherDadStates;
        }

        /// <summary>
        /// Calls the same routine as RenewDhcp, keyed by adapterName, with true here and false
        /// there.
        /// </summary>
        public void ReleaseDhcp()
        {
            AttributeSequence.ReleaseAndRenew(this.adapterName, true, 511, 474);
        }

        public void RenewDhcp()
        {
            AttributeSequence.ReleaseAndRenew(this.adapterName, false, 413, 440);
        }

        /// <summary>
        /// Holds settings, owner and revision; the empty constructor leaves them null, null and 0.
        /// </summary>
        internal sealed class StateBag2
        {
            internal ObjectHashtable settings;
            internal object owner;
            internal int revision;

            internal StateBag2()
            {
            }
        }
    }
}

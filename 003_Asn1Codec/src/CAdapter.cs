/*
 * Reads local network configuration and per-adapter details, and runs host-name and address
 * lookups through a bounded request queue. Adapter data is read into a list of AdapterSnapshot
 * entries held in requestState.Arguments. A selected index and its cached snapshot back every
 * per-adapter getter, and RefreshAdapters rebuilds the list and reselects index 0. Each lookup
 * becomes a QueuedRequest that is added to requestState.Items under a shared monitor and handed to
 * ProcessRequest as a WaitCallback. ProcessRequest resolves the target, writes the shared host
 * fields and calls CompleteRequest, which dequeues the request, reports status and finally sets
 * IsCompleted, the flag that waiting callers poll.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using nsoftware.Sys.Internal.Public;
namespace Asn1Codec
{
	/// <summary>
	/// Queue capacity starts at 1000 in the constructor and can change only while no request is
	/// pending.
	/// </summary>
	internal sealed class AdapterConfig : ScriptSession
	{
		/// <summary>
		/// Code attached to the error raised when ProcessRequest cannot resolve a target.
		/// </summary>
		public const int ResolveErrorCode = 102;
		private const int QueueFullErrorCode = 131;
		private const int QueueNotEmptyErrorCode = 132;
		private const int AdapterErrorCode = 310;
		/// <summary>
		/// Kind 1 takes an address and yields a host name; kind 2 takes a host name and yields an
		/// address, as the switch in ProcessRequest shows.
		/// </summary>
		private const int RequestKindHostName = 1;
		private const int RequestKindAddress = 2;
		/// <summary>
		/// Pre-incremented under the monitor for each enqueued request, so the first request gets
		/// id 1.
		/// </summary>
		private int requestCounter;
		/// <summary>
		/// These four fields hold the results of the most recent successful lookup; they are
		/// written and read under the shared monitor.
		/// </summary>
		protected string hostEntryName;
		protected string hostAddress;
		protected string aliasList;
		protected string ipAddressList;
		/// <summary>
		/// Passed with the target address to the ARP resolution call; set through the ARPAddress
		/// setting.
		/// </summary>
		private string arpAddress;
		private string serviceName;
		private string protocolName;
		/// <summary>
		/// Loaded lazily by GetNetworkParameters and cleared by ResetState.
		/// </summary>
		private nsoftware.Sys.Internal.Public.NetworkParameters networkParameters;
		private int selectedIndex;
		/// <summary>
		/// Snapshot at selectedIndex; null until the first refresh, which GetSelectedAdapter
		/// triggers on demand.
		/// </summary>
		private AdapterSnapshot selectedAdapter;
		private IProgressReporter progressReporter;
		/// <summary>
		/// Chosen from the OS version at construction: major version 5 or lower, or Windows CE,
		/// selects the old API.
		/// </summary>
		private bool useOldApi;
		/// <summary>
		/// Shared holder with several roles: Items is the pending request queue, Arguments the
		/// adapter list, Callback the worker entry point, and Key and Index the service host and
		/// port.
		/// </summary>
		private SoapClient.RequestState requestState;
		internal AdapterConfig(object owner, object parent)
			: base(parent)
		{
			requestState = new SoapClient.RequestState();
			requestCounter = 0;
			w = 1000;
			requestState.Items = new ArrayList();
			hostEntryName = "";
			hostAddress = "";
			aliasList = "";
			ipAddressList = "";
			arpAddress = "";
			requestState.Key = "";
			serviceName = "";
			protocolName = "";
			requestState.Index = 0;
			networkParameters = null;
			selectedIndex = 0;
			selectedAdapter = null;
			requestState.Arguments = new EntryList();
			requestState.Callback = null;
			progressReporter = null;
			useOldApi = Environment.OSVersion.Version.Major <= 5 || Environment.OSVersion.Platform == PlatformID.WinCE;
			if (owner is IProgressReporter)
			{
				progressReporter = (IProgressReporter)owner;
			}
			// Bound once, so every enqueued request is dispatched to ProcessRequest.
			requestState.Callback = new WaitCallback(ProcessRequest);
			// Adapters are loaded eagerly only when the platform check allows it; an OpmlException
			// during that load is swallowed so construction still succeeds.
			try
			{
				if (!SessionBase.GetAlgorithm())
				{
					ResetState();
				}
			}
			catch (OpmlException)
			{
			}
		}
		/// <summary>
		/// Each known name either returns its current value or stores a new one and returns an
		/// empty string. The three DAD-state names have only the returning branch, so any other
		/// request for them falls through to the base class.
		/// </summary>
		protected internal override string ApplySetting(IConfigReader setting)
		{
			if (setting.X("MaxRequests"))
			{
				if (!setting.t())
				{
					return Convert.ToString(GetMaxRequests(), CultureInfo.InvariantCulture);
				}
				SetMaxRequests(setting.C());
			}
			else if (setting.X("UseOldAPI"))
			{
				if (!setting.t())
				{
					return Convert.ToString(useOldApi, CultureInfo.InvariantCulture);
				}
				useOldApi = setting.u();
				// Switching the API mode re-reads the adapter list, which also resets the
				// selection to index 0.
				RefreshAdapters();
			}
			else if (setting.X("ARPAddress"))
			{
				if (!setting.t())
				{
					return arpAddress;
				}
				arpAddress = setting.b();
			}
			else if (setting.X("AdapterDadState") && !setting.t())
			{
				return new StringBuilder().Append(GetSelectedAdapter().DadState).ToString();
			}
			else if (setting.X("AdapterIPv6DadState") && !setting.t())
			{
				return new StringBuilder().Append(GetSelectedAdapter().IpV6DadState).ToString();
			}
			else if (setting.X("AdapterOtherDadStates") && !setting.t())
			{
				return new StringBuilder().Append(GetSelectedAdapter().OtherDadStates).ToString();
			}
			else
			{
				return base.ApplySetting(setting);
			}
			return Convert.ToString("", CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// The network-parameter getters read the cached parameters; loading them throws on the
		/// unsupported platform.
		/// </summary>
		public bool GetCompressionId()
		{
			return GetNetworkParameters().proxyEnabled;
		}
		public bool IsRoutingEnabled()
		{
			return GetNetworkParameters().routingEnabled;
		}
		public string IsIndenting()
		{
			return Convert.ToString(GetNetworkParameters().scopeId, CultureInfo.InvariantCulture);
		}
		public string IsConnected()
		{
			return GetNetworkParameters().hostName;
		}
		public string GetCompressionLevel()
		{
			return GetNetworkParameters().domainName;
		}
		/// <summary>
		/// Maps the node type to a name: 1 BROADCAST, 2 PEERTOPEER, 4 MIXED, 8 HYBRID. Any other
		/// value, such as 3, gives "OTHER (3)".
		/// </summary>
		public string GetLevel()
		{
			int nodeType = GetNetworkParameters().nodeType;
			if (nodeType == 4)
			{
				return "MIXED";
			}
			if (nodeType == 8)
			{
				return "HYBRID";
			}
			if (nodeType == 1)
			{
				return "BROADCAST";
			}
			if (nodeType == 2)
			{
				return "PEERTOPEER";
			}
			else
			{
				return new StringBuilder().Append("OTHER (").Append(networkParameters.nodeType).Append(")").ToString();
			}
		}
		public string GetDnsServer()
		{
			return Convert.ToString(GetNetworkParameters().dnsServer, CultureInfo.InvariantCulture);
		}
		public string GetQuoteChar()
		{
			return GetNetworkParameters().otherDNSServers;
		}
		public bool GetOutputPath()
		{
			return GetNetworkParameters().proxyEnabled;
		}
		public bool EndAllElements()
		{
			return GetNetworkParameters().dnsEnabled;
		}
		/// <summary>
		/// Number of adapter snapshots from the last refresh.
		/// </summary>
		public int ReadOutputBytes()
		{
			return requestState.Arguments.ItemCount();
		}
		/// <summary>
		/// The valid range is 0 to count-1, so with an empty list every index throws error 310.
		/// Updates both the index and the cached snapshot.
		/// </summary>
		public void SelectAdapter(int index)
		{
			if (index < 0 || index >= requestState.Arguments.ItemCount())
			{
				throw new OpmlException(310, "Adapter index out of range.");
			}
			selectedIndex = index;
			selectedAdapter = (AdapterSnapshot)requestState.Arguments.GetItem(index);
		}
		public int GetSelectedAdapterIndex()
		{
			return selectedIndex;
		}
		/// <summary>
		/// Each per-adapter getter reads the current snapshot and refreshes the list first if
		/// nothing is selected yet.
		/// </summary>
		public string GetAdapterDescription()
		{
			return Convert.ToString(GetSelectedAdapter().AdapterType, CultureInfo.InvariantCulture);
		}
		public string GetSignerCertificate()
		{
			return GetSelectedAdapter().AdapterName;
		}
		public string GetHeaders()
		{
			return Convert.ToString(GetSelectedAdapter().Description, CultureInfo.InvariantCulture);
		}
		public string GetAdapterMacAddress()
		{
			return GetSelectedAdapter().PhysicalAddress;
		}
		public int GetAdapterIndex()
		{
			return GetSelectedAdapter().Index;
		}
		public bool IsDhcpEnabled()
		{
			return GetSelectedAdapter().DhcpEnabled;
		}
		public string GetGatewayAddress()
		{
			return Convert.ToString(GetSelectedAdapter().DhcpServers, CultureInfo.InvariantCulture);
		}
		public string GetIpAddressString()
		{
			return Convert.ToString(GetSelectedAdapter().IpAddress, CultureInfo.InvariantCulture);
		}
		public string GetSubnetMaskString()
		{
			return GetSelectedAdapter().IpV6Address;
		}
		public string GetSubnetMask()
		{
			return GetSelectedAdapter().dev;
		}
		public string GetPrimaryWinsServer()
		{
			return Convert.ToString(GetSelectedAdapter().OtherIpAddresses, CultureInfo.InvariantCulture);
		}
		public string GetDhcpServerAddress()
		{
			return GetSelectedAdapter().Gateways;
		}
		public bool IsWinsEnabled()
		{
			return GetSelectedAdapter().UsesWins;
		}
		public string GetLeaseObtainedTime()
		{
			return Convert.ToString(GetSelectedAdapter().PrimaryWinsServer, CultureInfo.InvariantCulture);
		}
		public string GetLeaseExpiresTime()
		{
			return Convert.ToString(GetSelectedAdapter().SecondaryWinsServer, CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// The lease time is converted by a helper call and returned only if the result is a
		/// string; otherwise the method returns null.
		/// </summary>
		public string GetDnsSuffix()
		{
			object text = PrimaryChannel.ConvertToString<object>(GetSelectedAdapter().LeaseObtained, 909, 'φ');
			return text as string;
		}
		public string GetMacAddress()
		{
			object text = PrimaryChannel.ConvertToString<object>(GetSelectedAdapter().LeaseExpires, 121, '2');
			return text as string;
		}
		public int GetMtu()
		{
			return GetSelectedAdapter().ZoneId;
		}
		public string GetHostAddresses()
		{
			return GetSelectedAdapter().DnsServers;
		}
		/// <summary>
		/// Returns the live list rather than a new one, so a later refresh changes what the caller
		/// holds.
		/// </summary>
		internal EntryList GetAdapterList()
		{
			object obj = requestState.Arguments;
			return (EntryList)obj;
		}
		public string GetBroadcastAddress()
		{
			try
			{
				string address = GetIpAddressString();
				string mask = GetSubnetMask();
				if (PemEncodingHelper.IsNullOrShort(address) || PemEncodingHelper.IsNullOrShort(mask))
				{
					return "";
				}
				string[] addressParts = (string[])PemEncodingHelper.H(address, ".", true, false);
				string[] maskParts = (string[])PemEncodingHelper.H(mask, ".", true, false);
				if (addressParts.Length != 4 || maskParts.Length != 4)
				{
					return "";
				}
				int[] broadcast = new int[4];
				int[] maskBytes = new int[4];
				for (int i = 0; i < 4; i++)
				{
					broadcast[i] = int.Parse(addressParts[i]);
					maskBytes[i] = int.Parse(maskParts[i]);
					// For a byte value, 255 minus the mask octet equals its bitwise complement.
					broadcast[i] |= 255 - maskBytes[i];
				}
				return string.Format("{0}.{1}.{2}.{3}", broadcast[0], broadcast[1], broadcast[2], broadcast[3]);
			}
			catch (Exception)
			{
			}
			return "";
		}
		/// <summary>
		/// Refreshes lazily on first use. RefreshAdapters selects index 0, so when no adapters
		/// exist this throws instead of returning null.
		/// </summary>
		private AdapterSnapshot GetSelectedAdapter()
		{
			if (selectedAdapter == null)
			{
				RefreshAdapters();
			}
			object obj = selectedAdapter;
			return (AdapterSnapshot)obj;
		}
		/// <summary>
		/// Checks the platform before the cache, then loads the parameters once and reuses them
		/// until ResetState clears the field.
		/// </summary>
		private nsoftware.Sys.Internal.Public.NetworkParameters GetNetworkParameters()
		{
			if (SessionBase.GetAlgorithm())
			{
				string text = "This functionality is not available on Mono.";
				throw new OpmlException(SessionBase.r, text);
			}
			if (networkParameters == null)
			{
				networkParameters = AesEncryptor.GetNetworkParameters(414, 428);
			}
			object obj = networkParameters;
			return obj as nsoftware.Sys.Internal.Public.NetworkParameters;
		}
		/// <summary>
		/// The list is cleared before reading, so if the read fails the list stays empty.
		/// </summary>
		internal void RefreshAdapters()
		{
			if (SessionBase.GetAlgorithm())
			{
				string text = "This functionality is not available on Mono.";
				throw new OpmlException(SessionBase.r, text);
			}
			requestState.Arguments.Clear();
			ICollection adapters = new ArrayList();
			try
			{
				// Raw AdapterInfo entries are wrapped in AdapterSnapshot objects below; a system
				// error is rethrown as error 310 with the extracted message.
				NetworkAdapterHelper.ReadAdapterInfo<IList>((IList)adapters, useOldApi, 535, 'ɵ');
			}
			catch (nsoftware.Sys.Internal.Public.CSystemException ex)
			{
				throw new OpmlException(310, "Adapter information is unavailable. Error: " + AttributeCodec.ExtractErrorMessage<Exception>(ex, 157, 207));
			}
			foreach (object item in (IList)adapters)
			{
				AdapterInfo info = (AdapterInfo)item;
				requestState.Arguments.Add(new AdapterSnapshot(info));
			}
			// Resets the selection to the first adapter and throws when none were found.
			SelectAdapter(0);
		}
		/// <summary>
		/// Keeps the selection on the same adapter across a refresh by matching AdapterName. If
		/// that name is gone, the selection stays at index 0 from RefreshAdapters. A selection must
		/// already exist, because its name is read first.
		/// </summary>
		internal void ReselectAdapterByName()
		{
			string adapterName = selectedAdapter.AdapterName;
			RefreshAdapters();
			for (int index = 0; index < requestState.Arguments.Count; index++)
			{
				if (((AdapterSnapshot)requestState.Arguments[index]).AdapterName == adapterName)
				{
					SelectAdapter(index);
					break;
				}
			}
		}
		/// <summary>
		/// Clears the lookup results and cached parameters, empties the request queue and reloads
		/// adapters; aliasList is left unchanged.
		/// </summary>
		internal void ResetState()
		{
			hostEntryName = (hostAddress = (ipAddressList = ""));
			networkParameters = null;
			TrimRequestQueue(0);
			RefreshAdapters();
		}
		/// <summary>
		/// Each DNS cache entry is delivered to ReportAdapterStatus as a callback, which forwards
		/// it to the progress reporter.
		/// </summary>
		public string GetDnsEntries()
		{
			object entries = BufferedEncoder.ReadDnsCacheTable<nsoftware.Sys.Internal.Public.CDNSAPIDLL.DNSEntryCallback>(new nsoftware.Sys.Internal.Public.CDNSAPIDLL.DNSEntryCallback(ReportAdapterStatus), 216, 160);
			return entries as string;
		}
		public bool IsRuntimeSupported()
		{
			return SafeBag.FlushDnsState('ˤ', '˨');
		}
		/// <summary>
		/// Capacity can change only while the queue is empty; this is checked under the shared
		/// monitor, and error 132 is thrown otherwise.
		/// </summary>
		public void SetMaxRequests(int maxRequests)
		{
			Monitor.Enter(aqf);
			try
			{
				if (requestState.Items.Count > 0)
				{
					throw new OpmlException(132, "Request queue must be empty for this operation.");
				}
				w = maxRequests;
			}
			finally
			{
				Monitor.Exit(aqf);
			}
		}
		public int GetMaxRequests()
		{
			return w;
		}
		/// <summary>
		/// Requires a selected, DHCP-enabled adapter (error 202 otherwise) and acts on the
		/// snapshot. It then re-reads adapters and reselects by name, so the cached snapshot is
		/// replaced with freshly read data.
		/// </summary>
		public void ReleaseDhcpLease()
		{
			if (selectedAdapter == null)
			{
				throw new OpmlException(202, "You must select an adapter before calling DHCPRelease.");
			}
			if (!selectedAdapter.DhcpEnabled)
			{
				throw new OpmlException(202, "The selected adapter does not support DHCP.");
			}
			selectedAdapter.SelectAdapter();
			ReselectAdapterByName();
		}
		/// <summary>
		/// Same checks and reselect-by-name sequence as ReleaseDhcpLease, but calls the other
		/// snapshot operation.
		/// </summary>
		public void RenewDhcpLease()
		{
			if (selectedAdapter == null)
			{
				throw new OpmlException(202, "You must select an adapter before calling DHCPRenew.");
			}
			if (!selectedAdapter.DhcpEnabled)
			{
				throw new OpmlException(202, "This adapter does not support DHCP.");
			}
			selectedAdapter.DeselectAdapter();
			ReselectAdapterByName();
		}
		/// <summary>
		/// The platform check sits inside the try, but its OpmlException is not a CSystemException,
		/// so it propagates unchanged. System errors become an OpmlException carrying the extracted
		/// message.
		/// </summary>
		public string ResolveArpAddress(string address)
		{
			object result;
			try
			{
				if (SessionBase.GetAlgorithm())
				{
					string text = "This functionality is not available on Mono.";
					throw new OpmlException(SessionBase.r, text);
				}
				result = Qor.v<string, string>(address, arpAddress, 381, 'ĳ');
			}
			catch (nsoftware.Sys.Internal.Public.CSystemException ex)
			{
				throw new OpmlException(SessionBase.l, AttributeCodec.ExtractErrorMessage<Exception>(ex, 336, 258));
			}
			return (string)result;
		}
		/// <summary>
		/// Synchronous lookup: enqueues a kind 1 request and waits for the resolved host name.
		/// </summary>
		internal string ResolveHostname(string address)
		{
			return EnqueueRequest(address, 1, true);
		}
		/// <summary>
		/// Synchronous lookup: enqueues a kind 2 request and waits for the first resolved address.
		/// </summary>
		internal string SetComment(string hostName)
		{
			return EnqueueRequest(hostName, 2, true);
		}
		/// <summary>
		/// Under the shared monitor, refuses the request when the queue holds exactly the capacity
		/// (error 131). Otherwise it assigns the next id, queues the request and dispatches
		/// ProcessRequest with it. With wait set, it loops calling StartSession until
		/// CompleteRequest marks the request done and then returns its Result. Without wait, it
		/// returns Result immediately, which is still null.
		/// </summary>
		private string EnqueueRequest(string target, int kind, bool wait)
		{
			Monitor.Enter(aqf);
			try
			{
				// With the default capacity of 1000, the 1001st pending request is refused.
				if (requestState.Items.Count == w)
				{
					throw new OpmlException(131, "Request queue is full.");
				}
				QueuedRequest request = new QueuedRequest(target, kind, ++requestCounter, wait);
				requestState.Items.Add(request);
				NotationPacket.S<WaitCallback, object>(requestState.Callback, request, 789, '̎');
				if (wait)
				{
					// Polls until completion; Result is meaningful only after this loop exits.
					while (!request.IsCompleted)
					{
						StartSession();
					}
					IsFlagSet();
				}
				return request.Result;
			}
			finally
			{
				Monitor.Exit(aqf);
			}
		}
		/// <summary>
		/// Drops any scope suffix after '%', so "fe80::1%12" becomes "fe80::1". A '%' at position 0
		/// is kept, because only a positive index triggers the cut.
		/// </summary>
		private static string FormatAddress(IPAddress address)
		{
			string text = Convert.ToString(address, CultureInfo.InvariantCulture);
			int index = text.IndexOf("%");
			if (index > 0)
			{
				text = text.Substring(0, index);
			}
			return text;
		}
		/// <summary>
		/// Runs as the worker callback. It skips requests no longer in the queue, such as ones
		/// removed by TrimRequestQueue. A resolution failure completes the request with code 102
		/// and leaves the shared fields untouched.
		/// </summary>
		private void ProcessRequest(object state)
		{
			QueuedRequest request = (QueuedRequest)state;
			if (!requestState.Items.Contains(request))
			{
				return;
			}
			IPHostEntry hostEntry;
			try
			{
				hostEntry = (IPHostEntry)HostResolver.ResolveHost<string>(request.Target, 399, 441);
			}
			catch (Exception ex)
			{
				OpmlException error = new OpmlException(ResolveErrorCode, "Could not resolve remote host: " + OpmlException.GetErrorText(ex));
				CompleteRequest(request, error);
				return;
			}
			IPAddress[] addresses = hostEntry.AddressList;
			string hostName = hostEntry.HostName;
			string firstAddress = "";
			StringBuilder otherAddresses = new StringBuilder();
			for (int i = 0; i < addresses.Length; i++)
			{
				if (addresses[i].AddressFamily != AddressFamily.InterNetwork)
				{
					continue;
				}
				if (PemEncodingHelper.IsNullOrShort(firstAddress))
				{
					firstAddress = FormatAddress(addresses[i]);
				}
				else
				{
					if (otherAddresses.Length > 0)
					{
						otherAddresses.Append(" ");
					}
					otherAddresses.Append(FormatAddress(addresses[i]));
				}
			}
			for (int i = 0; i < addresses.Length; i++)
			{
				if (addresses[i].AddressFamily == AddressFamily.InterNetwork)
				{
					continue;
				}
				if (PemEncodingHelper.IsNullOrShort(firstAddress))
				{
					firstAddress = FormatAddress(addresses[i]);
				}
				else
				{
					if (otherAddresses.Length > 0)
					{
						otherAddresses.Append(" ");
					}
					otherAddresses.Append(FormatAddress(addresses[i]));
				}
			}
			string addressText = otherAddresses.ToString();
			string aliases = string.Join(" ", hostEntry.Aliases);
			// All result fields are updated together under the monitor, so the locked getters
			// never see a mix of two lookups.
			Monitor.Enter(aqf);
			try
			{
				hostEntryName = hostName;
				hostAddress = firstAddress;
				aliasList = aliases;
				ipAddressList = addressText;
				// The queried side keeps the caller's input: kind 1 stores the target as the
				// address and returns the resolved name, and kind 2 stores the target as the name
				// and returns the first address.
				switch (request.Kind)
				{
				case 1:
					hostAddress = request.Target;
					request.Result = hostEntryName;
					break;
				case 2:
					hostEntryName = request.Target;
					request.Result = hostAddress;
					break;
				}
				CompleteRequest(request, null);
			}
			finally
			{
				Monitor.Exit(aqf);
			}
		}
		/// <summary>
		/// Order matters here: the request leaves the queue and its status is reported before
		/// IsCompleted is set, so a waiting EnqueueRequest sees the queue already updated. A
		/// failure goes to ReportStatus and, for waiting requests only, also to ReportError.
		/// </summary>
		private void CompleteRequest(QueuedRequest request, OpmlException error)
		{
			if (error != null)
			{
				Y(error);
			}
			Monitor.Enter(aqf);
			try
			{
				requestState.Items.Remove(request);
			}
			finally
			{
				Monitor.Exit(aqf);
			}
			ReportStatus(request.RequestId, error);
			if (error != null && request.NotifyOnComplete)
			{
				ReportError(error);
			}
			request.IsCompleted = true;
		}
		/// <summary>
		/// Enqueues without waiting; the result appears later in the shared host fields.
		/// </summary>
		internal void LookupHostname(string address)
		{
			EnqueueRequest(address, 1, false);
		}
		/// <summary>
		/// These getters take the monitor because ProcessRequest writes the fields from the worker
		/// callback.
		/// </summary>
		internal string GetHostAddress()
		{
			Monitor.Enter(aqf);
			try
			{
				return hostAddress;
			}
			finally
			{
				Monitor.Exit(aqf);
			}
		}
		internal string GetAliasList()
		{
			Monitor.Enter(aqf);
			try
			{
				return aliasList;
			}
			finally
			{
				Monitor.Exit(aqf);
			}
		}
		/// <summary>
		/// Enqueues a kind 2 request without waiting.
		/// </summary>
		internal void SetText(string hostName)
		{
			EnqueueRequest(hostName, 2, false);
		}
		internal string GetHostEntryName()
		{
			Monitor.Enter(aqf);
			try
			{
				return hostEntryName;
			}
			finally
			{
				Monitor.Exit(aqf);
			}
		}
		/// <summary>
		/// Returns an empty string when the host-name call throws an IOException.
		/// </summary>
		internal string GetLocalHostName()
		{
			try
			{
				return SymmetricKeyEncryptedSessionKey.GetHostName(48, '\u0018');
			}
			catch (System.IO.IOException)
			{
			}
			return "";
		}
		internal string GetIpAddressList()
		{
			Monitor.Enter(aqf);
			try
			{
				return ipAddressList;
			}
			finally
			{
				Monitor.Exit(aqf);
			}
		}
		/// <summary>
		/// Negative limits are treated as 0, and the oldest entries are removed first until at most
		/// maxCount remain. ProcessRequest later skips the removed requests.
		/// </summary>
		internal void TrimRequestQueue(int maxCount)
		{
			if (maxCount < 0)
			{
				maxCount = 0;
			}
			Monitor.Enter(aqf);
			try
			{
				while (requestState.Items.Count > maxCount)
				{
					requestState.Items.RemoveAt(0);
				}
			}
			finally
			{
				Monitor.Exit(aqf);
			}
		}
		internal int GetRequestQueueCount()
		{
			Monitor.Enter(aqf);
			try
			{
				return requestState.Items.Count;
			}
			finally
			{
				Monitor.Exit(aqf);
			}
		}
		internal int GetRequestCounter()
		{
			Monitor.Enter(aqf);
			try
			{
				return requestCounter;
			}
			finally
			{
				Monitor.Exit(aqf);
			}
		}
		internal string GetServiceHostName()
		{
			return requestState.Key;
		}
		internal string GetServiceName()
		{
			return serviceName;
		}
		/// <summary>
		/// Looks up the service entry for the name and current protocol, then fills the host key,
		/// port and protocol from it; a null protocol becomes an empty string.
		/// </summary>
		internal void SetServiceName(string name)
		{
			serviceName = name;
			nsoftware.Sys.Internal.Public.servent servEntry = Asn1DateTimeReader.LookupService<string, string>(name, protocolName, '\u0016', '\u0008');
			requestState.Key = SymmetricDecryptor2.b(servEntry, 'ȏ', 605) as string;
			requestState.Index = servEntry.port;
			protocolName = ((servEntry.protocol != null) ? servEntry.protocol : "");
		}
		internal int GetServicePort()
		{
			return requestState.Index;
		}
		/// <summary>
		/// Reverse of SetServiceName: looks up the entry by port and current protocol and fills the
		/// name and protocol, mapping nulls to empty strings.
		/// </summary>
		internal void SetMode(int port)
		{
			requestState.Index = port;
			nsoftware.Sys.Internal.Public.servent servEntry = DirectoryFactory.D<string>(port, protocolName, 'Ŧ', 277);
			requestState.Key = SymmetricDecryptor2.b(servEntry, 'È', 154) as string;
			serviceName = ((servEntry.name != null) ? servEntry.name : "");
			protocolName = ((servEntry.protocol != null) ? servEntry.protocol : "");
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
		/// Reports only when a reporter exists and aqc is null. Success is reported as code 0 with
		/// "OK".
		/// </summary>
		internal void ReportStatus(int requestId, OpmlException error)
		{
			if (progressReporter != null && aqc == null)
			{
				if (error != null)
				{
					progressReporter.m(requestId, error.GetCode(), error.FormatMessage());
				}
				else
				{
					progressReporter.m(requestId, 0, "OK");
				}
			}
		}
		/// <summary>
		/// Forwards one DNS cache entry to the reporter; the fields list is not passed on.
		/// </summary>
		public void ReportAdapterStatus(string name, int type, int ttl, int dataLength, string section, string data, string text, ArrayList fields)
		{
			if (progressReporter != null)
			{
				progressReporter.k(name, type, ttl, dataLength, section, data, text);
			}
		}
		public override void ReportMessage(int level, string message)
		{
			if (progressReporter != null)
			{
				progressReporter.m(level, message);
			}
		}
		[StructLayout(LayoutKind.Auto)]
		internal struct RequestKey
		{
			internal string Name;
			internal string Value;
		}
	}
	/// <summary>
	/// One pending lookup. Result stays null until ProcessRequest succeeds, and IsCompleted is set
	/// last by CompleteRequest and polled by waiting callers.
	/// </summary>
	internal sealed class QueuedRequest
	{
		public int Kind;
		public string Target;
		public int RequestId;
		/// <summary>
		/// True for synchronous requests; it also decides whether a failure is raised through
		/// ReportError.
		/// </summary>
		public bool NotifyOnComplete;
		public string Result;
		public bool IsCompleted = false;
		public QueuedRequest(string target, int kind, int requestId, bool notifyOnComplete)
		{
			Target = target;
			Kind = kind;
			RequestId = requestId;
			NotifyOnComplete = notifyOnComplete;
		}
	}
}

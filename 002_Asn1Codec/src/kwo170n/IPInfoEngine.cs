/*
 * Answers queries about the local network setup and resolves host names and addresses for its
 * owner. Global parameters and the adapter list are loaded lazily and cached: GetNetworkParams
 * keeps one ECu, and ReReadAdapters wraps each ECR entry in an AdapterInfo and selects the first,
 * which the adapter getters then read. Resolve requests are added to requestQueue under the
 * monitor on A and handed to the thread pool. The worker stores the result in the shared host
 * fields, and EndRequest removes the request, reports it to callBack and sets signaled, which a
 * blocking caller waits on. Service name, port and protocol are kept in step through EMu lookups.
 */
namespace kwo170n
{
    #region Using Directives
    using System;
    using System.Text;
    using System.Threading;
    using System.Collections;
    #endregion

// ****************************************************************************
// Class: IPInfoEngine
//
internal sealed class IPInfoEngine : RdS
{
	public const int ResolveError = 102;
	private const int QueueFullError = 131;
	private const int QueueNotEmptyError = 132;
	private const int AdapterError = 310;
	/// <summary>
	/// Mode values stored in ResolveRequest.mode; the worker's switch reads them to decide whether
	/// the input was an address or a name.
	/// </summary>
	private const int ModeAddressToName = 1;
	private const int ModeNameToAddress = 2;

	// ========================================================================
	//								Private variables
	// ========================================================================
	#region Private Instance Variables

	private int	   requestCount	  = 0;		// serial number of requests

	/// <summary>
	/// Resolve rejects a new request once the queue holds this many; the limit can only be changed
	/// while the queue is empty.
	/// </summary>
	private int	   maxRequests	= 1000;		// max size of request queue

	/// <summary>
	/// Pending ResolveRequest objects in arrival order. Requests are appended and TrimQueue removes
	/// from index 0, so the oldest go first.
	/// </summary>
	private System.Collections.ArrayList  requestQueue = new System.Collections.ArrayList(); //queue for requests

	/// <summary>
	/// Results of the last completed resolve. Each finished request overwrites these fields under
	/// the monitor on A, so they describe only the most recent one.
	/// </summary>
	protected string hostName	   = "";
	protected string hostAddress   = "";
	protected string hostAliases	= "";
	protected string otherAddresses  = "";

	private string arpAddress = "";
	private string serviceName = "";
	private string serviceProtocol = "";

	private ECu netParams			  = null;

	private AdapterInfo currentAdapter	   = null;

	private ObjectVector adapterList		   = new ObjectVector();

	private System.Threading.WaitCallback waitCB = null;

	private RQk callBack		 = null;

	private bool useOldApi;

	/// <summary>
	/// state.v holds the service aliases, state.g the service port and state.W the index of the
	/// selected adapter.
	/// </summary>
	private MelmeTro.DbOps.ListTables.V state = new MelmeTro.DbOps.ListTables.V();
	#endregion

	internal IPInfoEngine(object callback, object owner) : base(owner)
	{
		this.state.v = "";
		this.state.g = 0;
		this.state.W = 0;

		// The legacy adapter API is chosen by default on OS major version 5 or lower, or on
		// Windows CE; version 6.1, for example, gives false. The UseOldAPI attribute can override
		// it later.
		this.useOldApi = System.Environment.OSVersion.Version.Major <= 5 || System.Environment.OSVersion.Platform == System.PlatformID.WinCE;

		// A callback of any other type is ignored, leaving callBack null so results and
		// notifications go nowhere.
		if (callback is RQk)
		{
			this.callBack		  = (RQk)callback;
		}
		// Bound to the object overload of Resolve, which the thread pool runs for each queued
		// request.
		waitCB		  = new System.Threading.WaitCallback(Resolve);

		try
		{
			// Defaults, including the adapter list, are loaded only when ComponentCore.i() is false. The
			// other calls here throw CodedException when it is true, and any CodedException thrown by SetDefaults is
			// ignored.
			if (!ComponentCore.i())
			{
				SetDefaults();
			}
		}
		catch (CodedException) {}							// ignore anything that we catch here
	}

	/// <summary>
	/// Handles the attributes this engine knows and passes every other name to base.dx. In each
	/// branch, a true attribute.a() returns the current value as a string, and a false one stores
	/// the supplied value and returns "".
	/// </summary>
	protected internal override string dx(RTZ attribute)
	{
		// Maximum number of queued requests.
		if (attribute.y("MaxRequests"))
		{
			if (attribute.a())
			{
				return Convert.ToString(getMaxRequests());
			}
			else
			{
				// setMaxRequests throws QueueNotEmptyError if any request is pending, so this set
				// fails while resolves are outstanding.
				setMaxRequests(attribute.yx());
				return "";
			}
		}
		// Determine whether to use the legacy API to enumerate adapters.
		if (attribute.y("UseOldAPI"))
		{
			if (attribute.a())
			{
				return Convert.ToString(useOldApi);
			}
			else
			{
				useOldApi = attribute.B();
				// Reloading at once applies the new choice, and it also moves the selection back
				// to adapter 0.
				ReReadAdapters();
				return "";
			}
		}
		// Source address used for ARP requests
		if (attribute.y("ARPAddress"))
		{
			if (attribute.a())
			{
				return arpAddress;
			}
			else
			{
				// Only stored here; resolveMacAddress passes it with each lookup.
				arpAddress = attribute.m();
				return "";
			}
		}
		// Address Duplicate Detection state
		if (attribute.y("AdapterDadState") && attribute.a())
		{
			return GetAdapterObject().AdapterDadState;
		}
		// IPv6 Address Duplicate Detection state
		if (attribute.y("AdapterIPv6DadState") && attribute.a())
		{
			return GetAdapterObject().AdapterIPv6DadState;
		}
		// Address Duplicate Detection states of other addresses
		if (attribute.y("AdapterOtherDadStates") && attribute.a())
		{
			return GetAdapterObject().AdapterOtherDadStates;
		}

		return base.dx(attribute);
	}

	#region Accessors

	/// <summary>
	/// get_arpProxy and get_arpProxyEnabled both read the same field v of the cached parameters.
	/// </summary>
	public bool get_arpProxy()
	{
		return this.GetNetworkParams().v;
	}
	public bool get_dnsEnabled()
	{
		return this.GetNetworkParams().R;
	}
	public string get_dhcpScope()
	{
		return this.GetNetworkParams().O as string;
	}
	public string get_dnsServer()
	{
		return this.GetNetworkParams().K;
	}
	public string get_domainName()
	{
		return this.GetNetworkParams().H;
	}
	public string get_nodeType()
	{
		// Maps node type code 1, 2, 4 or 8 to a name; any other value, say 16, yields "OTHER
		// (16)".
		switch (GetNetworkParams().f)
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
				return "OTHER (" + netParams.f + ")";
		}
	}
	public string get_otherDnsServers()
	{
		return this.GetNetworkParams().c;
	}
	public string get_localHostName()
	{
		return this.GetNetworkParams().Y;
	}
	public bool get_arpProxyEnabled()
	{
		return this.GetNetworkParams().v;
	}
	public bool get_routingEnabled()
	{
		return this.GetNetworkParams().n;
	}
	public int get_adapterCount()
	{
		return adapterList.v();
	}
	public void setCurrentAdapter(int i)
	{
		// The index must satisfy 0 <= i < adapter count. Otherwise CodedException is thrown with AdapterError
		// and the current selection is left unchanged.
		if (i < 0 || i >= adapterList.v())
			throw new CodedException(AdapterError, "Adapter index out of range.");
		// state.W and currentAdapter are updated together, so get_currentAdapter and the adapter
		// getters agree.
		this.state.W = i;
		currentAdapter = (AdapterInfo)adapterList.i(i);
	}
	public int get_currentAdapter()
	{
		return state.W;
	}
	/// <summary>
	/// Every adapter getter goes through GetAdapterObject, so the first such call loads the adapter
	/// list when none is selected.
	/// </summary>
	public string get_adapterDescription()
	{
		return GetAdapterObject().Description;
	}
	public string get_adapterFriendlyName()
	{
		return GetAdapterObject().friendlyName;
	}
	public string get_adapterPhysicalAddress()
	{
		return GetAdapterObject().PhysicalAddress;
	}
	public string get_adapterDefaultGateway()
	{
		return GetAdapterObject().defaultGateway;
	}
	public int get_adapterMtu()
	{
		return GetAdapterObject().mtu;
	}
	public bool get_adapterDhcpEnabled()
	{
		return GetAdapterObject().dhcpEnabled;
	}
	public string get_adapterDnsServers()
	{
		return GetAdapterObject().dnsServers;
	}
	public string get_adapterIpAddress()
	{
		return GetAdapterObject().ipAddress;
	}
	public string get_adapterDHCPServer()
	{
		return GetAdapterObject().DHCPServer;
	}
	public string get_adapterSubnetMask()
	{
		return GetAdapterObject().subnetMask;
	}
	public string get_adapterOtherIpAddresses()
	{
		return GetAdapterObject().otherIpAddresses;
	}
	public string get_adapterOtherSubnetMasks()
	{
		return GetAdapterObject().otherSubnetMasks;
	}
	public bool get_adapterUsesWins()
	{
		return GetAdapterObject().usesWins;
	}
	public string get_adapterWINSPrimaryServer()
	{
		return GetAdapterObject().WINSPrimaryServer;
	}
	public string get_adapterWINSSecondaryServer()
	{
		return GetAdapterObject().WINSSecondaryServer;
	}
	public string get_adapterLeaseObtained()
	{
		return nXk.Y<object>(GetAdapterObject().LeaseObtained, 623, 'Ȣ');
	}
	public string get_adapterLeaseExpires()
	{
		return nXk.Y<object>(GetAdapterObject().LeaseExpires, 106, '\'');
	}
	public int get_adapterRouterDiscoveryEnabled()
	{
		return GetAdapterObject().routerDiscoveryEnabled;
	}
	public string get_adapterIpv6Addresses()
	{
		return GetAdapterObject().ipv6Addresses;
	}

	internal ObjectVector GetAdapterList()
	{
		return adapterList;
	}

	/// <summary>
	/// Compute the broadcast address of the current adapter from its IP address
	/// and subnet mask, or "" if it cannot be computed.
	/// </summary>
	public string get_adapterBroadcastAddress()
	{
		try
		{
			string address = get_adapterIpAddress();
			string mask = this.get_adapterSubnetMask();
			if (TextByteUtil.ca(address) || TextByteUtil.ca(mask))
			{
				return "";
			}
			string[] addressParts = (string[])TextByteUtil.g(address, ".", true, false);
			string[] maskParts = (string[])TextByteUtil.g(mask, ".", true, false);
			// Anything other than exactly four dot-separated parts, such as an IPv6 address,
			// yields "".
			if (addressParts.Length != 4 || maskParts.Length != 4)
			{
				return "";
			}
			int[] addressOctets = new int[4];
			int[] maskOctets = new int[4];
			for (int i = 0; i < 4; i++)
			{
				addressOctets[i] = aR.h<string>(addressParts[i], 'ψ', 'ή');
				maskOctets[i] = aR.h<string>(maskParts[i], 'ʹ', '˟');
				addressOctets[i] = addressOctets[i] | 255 - maskOctets[i];
			}
			object[] octets = new object[4];
			octets[0] = addressOctets[0];
			octets[1] = addressOctets[1];
			octets[2] = addressOctets[2];
			octets[3] = addressOctets[3];
			return CS.D<string>("{0}.{1}.{2}.{3}", octets, 969, 1003);
		}
		catch (System.Exception)
		{
			// Any failure while splitting, converting or formatting the parts is reported as ""
			// rather than thrown.
			return "";
		}
	}
	#endregion

	private AdapterInfo GetAdapterObject()
	{
		// Loads the adapters on first use only. After that the cached selection is returned
		// without rereading, so changes on the machine appear only after ReReadAdapters or a lease
		// call.
		if (currentAdapter == null)
		{
			ReReadAdapters();
		}
		return currentAdapter;
	}

	private ECu GetNetworkParams()
	{
		if (ComponentCore.i())
		{
			throw new CodedException(ComponentCore.r, "This functionality is not available on Mono.");
		}
		// Fetches the global parameters once and caches them; SetDefaults clears netParams so the
		// next call fetches them again.
		if (netParams == null)
		{
			netParams = EMi.P();
		}
		return netParams;
	}

	/// <summary>
	/// Reload the adapter list and select the first adapter.
	/// </summary>
	internal void ReReadAdapters()
	{
		if (ComponentCore.i())
		{
			throw new CodedException(ComponentCore.r, "This functionality is not available on Mono.");
		}
		RXH.a<System.Collections.ArrayList>(adapterList, 525, 625);
		// Entries are collected into a new list first. An EMB failure is rethrown as AdapterError
		// with the text from EYR.T.
		System.Collections.ArrayList entries = new System.Collections.ArrayList();
		try
		{
			EMi.w(entries, useOldApi);
		}
		catch (EMB e)
		{
			throw new CodedException(AdapterError, "Adapter information is unavailable. Error: " + EYR.T<System.Exception>(e, 37, 'E'));
		}
		foreach (ECR entry in entries)
		{
			adapterList.Add(new AdapterInfo(entry));
		}
		// If no entries were found, setCurrentAdapter(0) throws AdapterError because 0 is not
		// below a count of 0; otherwise adapter 0 becomes current.
		this.setCurrentAdapter(0);
	}

	/// <summary>
	/// Reload the adapter list and reselect the adapter that was current before.
	/// </summary>
	internal void RefreshCurrentAdapter()
	{
		// The friendly name is saved before the reload because ReReadAdapters replaces
		// currentAdapter with adapter 0.
		string name = currentAdapter.friendlyName;
		ReReadAdapters();
		// The first adapter whose friendly name matches is reselected. If none matches, for
		// example after the adapter disappears, adapter 0 stays selected.
		for (int i = 0; i < adapterList.Count; i++)
		{
			if (StringEqualsProxy.Q<string, string>(((AdapterInfo)MM.E<System.Collections.ArrayList>(adapterList, i, 668, 658)).friendlyName, name, 991, 997))
			{
				this.setCurrentAdapter(i);
				break;
			}
		}
	}

	internal void SetDefaults()
	{
		// Clears the last resolve results, drops every pending request, forces the network
		// parameters to be fetched again and reloads the adapter list now.
		otherAddresses = "";
		hostName = "";
		hostAddress = "";
		netParams = null;
		TrimQueue(0);
		ReReadAdapters();
	}

	public string StartChangeNotification()
	{
		// Passes OnChangeNotification as the handler, so notifications reach callBack.t through
		// it.
		return (string)ECn.u(new ECn.FK(OnChangeNotification));
	}

	public bool StopChangeNotification()
	{
		return ECn.r();
	}

	public void setMaxRequests(int value)
	{
		// Checked and changed under the monitor on A, the same one Resolve holds while testing the
		// queue length against maxRequests.
		object l = A;
		Monitor.Enter(l);
		try
		{
			if (requestQueue.Count > 0)
			{
				throw new CodedException(QueueNotEmptyError, "Request queue must be empty for this operation.");
			}
			maxRequests = value;
		}
		finally
		{
			Monitor.Exit(l);
		}
	}

	public int getMaxRequests()
	{
		return maxRequests;
	}

	public void ReleaseDhcpLease()
	{
		// Both checks throw code 202: when no adapter is selected yet, or when the selected
		// adapter has DHCP off.
		if (currentAdapter == null)
		{
			throw new CodedException(202, "You must select an adapter before calling DHCPRelease.");
		}
		if (!currentAdapter.dhcpEnabled)
		{
			throw new CodedException(202, "The selected adapter does not support DHCP.");
		}
		currentAdapter.ReleaseDHCPLease();
		// The reload refreshes the cached lease and address fields and keeps the same adapter
		// selected by friendly name.
		RefreshCurrentAdapter();
	}

	public void RenewDhcpLease()
	{
		if (currentAdapter == null)
		{
			throw new CodedException(202, "You must select an adapter before calling DHCPRenew.");
		}
		if (!currentAdapter.dhcpEnabled)
		{
			throw new CodedException(202, "This adapter does not support DHCP.");
		}
		currentAdapter.RenewDHCPLease();
		// As in ReleaseDhcpLease, the reload picks up the renewed lease while keeping the adapter
		// selected.
		RefreshCurrentAdapter();
	}

	/// <summary>
	/// Return the MAC address of the specified IP address, resolved through ARP.
	/// </summary>
	/// <param name="ipAddr">IP address to resolve.</param>
	/// <returns>MAC address of the node.</returns>
	public string resolveMacAddress(string ipAddr)
	{
		try
		{
			if (ComponentCore.i())
			{
				throw new CodedException(ComponentCore.r, "This functionality is not available on Mono.");
			}

			// arpAddress, set through the ARPAddress attribute, goes with each lookup. EMB
			// failures are rethrown as CodedException with code ComponentCore.V.
			return EMi.D(ipAddr, arpAddress);
		}
		catch (EMB e)
		{
			throw new CodedException(ComponentCore.V, EYR.T<System.Exception>(e, 444, 'ǜ'));
		}
	}

	/// <summary>
	/// Resolve an address to a host name, waiting for the result.
	/// </summary>
	internal string resolveAddress(string address)
	{
		return this.Resolve(address, ModeAddressToName, true);
	}

	/// <summary>
	/// Resolve a host name to an address, waiting for the result.
	/// </summary>
	internal string resolveName(string name)
	{
		return this.Resolve(name, ModeNameToAddress, true);
	}

	/// <summary>
	/// Queue a resolve request.  In mode ModeAddressToName the name holds an
	/// address and the result is the host name; in mode ModeNameToAddress the
	/// name holds a host name and the result is its address.
	/// </summary>
	/// <param name="name">Name or address to resolve.</param>
	/// <param name="mode">Resolution mode.</param>
	/// <param name="blockCaller">Wait for the result when true.</param>
	/// <returns>Resolved value, or null if the caller did not wait.</returns>
	private string Resolve(string name, int mode, bool blockCaller)
	{
		object l = A;
		Monitor.Enter(l);
		try
		{
			// With the default of 1000, a request arriving while 1000 are pending throws
			// QueueFullError.
			if (this.requestQueue.Count == maxRequests)
			{
				throw new CodedException(QueueFullError, "Request queue is full.");
			}
			// requestCount is incremented before use, so the first request is numbered 1; this is
			// the number ReportResult passes to the callback.
			ResolveRequest rObj = new ResolveRequest(name, mode, requestCount = requestCount + 1, blockCaller);
			// The request is queued before it is handed to the thread pool, because the worker
			// drops any request it cannot find in requestQueue.
			requestQueue.Add(rObj);
			System.Threading.ThreadPool.QueueUserWorkItem(this.waitCB, rObj);
			// A blocking caller loops until EndRequest sets signaled as its last step. After a
			// failed resolve, resolvedHost is still null at that point.
			if (blockCaller)
			{
				while (!rObj.signaled)
				{
					tK();
				}
				B();
			}
			return rObj.resolvedHost;
		}
		finally
		{
			Monitor.Exit(l);
		}
	}

	private static string DropScopeId(System.Net.IPAddress addr)
	{
		string text = nXk.Y<object>(addr, 735, 'ʒ');
		int end = MelmeTro.OdataOps.DeleteTable.t<string, string>(text, "%", 536, 594);
		// When the position found for "%" is above zero, the text is cut to that length, dropping
		// the % suffix, so fe80::1%12 would become fe80::1. A result of zero or less leaves the
		// text as it is.
		if (end > 0)
		{
			text = Rpj.t<string>(text, 0, end, 148, '\u008C');
		}
		return text;
	}

	/// <summary>
	/// Worker that performs a queued resolve request.
	/// </summary>
	/// <param name="cookie">The request to perform.</param>
	private void Resolve(object cookie)
	{
		ResolveRequest request = (ResolveRequest)cookie;
		if (!RXu.K<System.Collections.ArrayList, object>(requestQueue, request, 'ͩ', 863))
		{
			return;
		}                   // already been removed
		System.Net.IPHostEntry hEntries = null;
		// A lookup failure ends the request with ResolveError and leaves the shared host fields
		// untouched.
		try
		{
			hEntries = (System.Net.IPHostEntry)nnv.K<string>(request.hostNode, 'ȝ', 'ȍ');
		}
		catch (System.Exception ex)
		{
			CodedException error = new CodedException(ResolveError, "Could not resolve remote host: " + CodedException.P(ex));
			EndRequest(request, error);
			return;
		}
		System.Net.IPAddress[] addList = (System.Net.IPAddress[])ConnectionDescriptorFragments.T<System.Net.IPHostEntry>(hEntries, 'ƈ', 488);
		string resolvedName = (string)ESR.F<System.Net.IPHostEntry>(hEntries, 547, 614);
		string firstAddress = "";
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		int i;
		for (i = 0; i < addList.Length; i++)
		{
			if (pC.r<System.Net.IPAddress>(addList[i], 183, 208) != System.Net.Sockets.AddressFamily.InterNetwork)
				continue;
			if (TextByteUtil.ca(firstAddress))
			{
				firstAddress = DropScopeId(addList[i]);
			}
			else
			{                               // IPv4 list
				if (Rgj.e<System.Text.StringBuilder>(sb, '\u000E', 122) > 0)
				{
					EpY.j<System.Text.StringBuilder, string>(sb, " ", 573, 'ȣ');
				}
				EpY.j<System.Text.StringBuilder, string>(sb, DropScopeId(addList[i]), 788, '̊');
			}
		}
		for (i = 0; i < addList.Length; i++)
		{
			if (pC.r<System.Net.IPAddress>(addList[i], 766, 665) == System.Net.Sockets.AddressFamily.InterNetwork)
				continue;
			if (TextByteUtil.ca(firstAddress))
			{
				firstAddress = DropScopeId(addList[i]);
			}
			else
			{                               // other address families
				if (Rgj.e<System.Text.StringBuilder>(sb, 'Ę', 364) > 0)
				{
					EpY.j<System.Text.StringBuilder, string>(sb, " ", 257, 'ğ');
				}
				EpY.j<System.Text.StringBuilder, string>(sb, DropScopeId(addList[i]), 115, 'm');
			}
		}

		string otherList = nXk.Y<object>(sb, 872, '̥');
		string aliases = (string)FaM.v<string>(" ", nju.t<System.Net.IPHostEntry>(hEntries, 671, 697), 96, '~');
		// The shared host fields are written under the monitor on A, which the get methods also
		// take before reading them.
		object l = A;
		Monitor.Enter(l);
		try
		{
			hostName = resolvedName;
			hostAddress = firstAddress;
			hostAliases = aliases;
			otherAddresses = otherList;
			// The input side of the result is replaced by the caller's own text. In
			// ModeAddressToName, hostAddress becomes the queried address and the reply is the
			// name; in ModeNameToAddress, hostName becomes the queried name and the reply is
			// firstAddress.
			switch (request.mode)
			{
				case ModeAddressToName:
					hostAddress = request.hostNode;
					request.resolvedHost = hostName;
					break;
				case ModeNameToAddress:
					hostName = request.hostNode;
					request.resolvedHost = hostAddress;
					break;
			}
			// EndRequest is called with the monitor still held and enters it again, which Monitor
			// allows on the owning thread.
			EndRequest(request, null);
		}
		finally
		{
			Monitor.Exit(l);
		}
	}

	/// <summary>
	/// Remove the specified request from the queue, report its result and signal
	/// that the resolve method can return to the caller.
	/// </summary>
	/// <param name="request">Request to remove from the queue.</param>
	/// <param name="exp">If non-null, the error of the request.</param>
	private void EndRequest(ResolveRequest request, CodedException exp)
	{
		if (exp != null)
			B(exp);
		object l = A;
		Monitor.Enter(l);
		try
		{
			// The request leaves the queue before the result is reported, so getQueueSize no
			// longer counts it when the callback runs.
			nZi.K<System.Collections.ArrayList, object>(requestQueue, request, 465, 466);
		}
		finally
		{
			Monitor.Exit(l);
		}
		this.ReportResult(request.requestNum, exp);
		if (exp != null && request.blockCaller)
		{
			dl(exp);
		}
		// signaled is set last, so a blocked Resolve call returns only after the queue removal,
		// the callback and any error handling are done.
		request.signaled = true;
	}

	internal void resolveAddressAsync(string address)
	{
		// Returns without waiting; the outcome reaches the callback under the request number, and
		// the host getters show the result once the worker finishes.
		Resolve(address, ModeAddressToName, false);
	}

	internal string getHostAddress()
	{
		string value;
		object l = A;
		Monitor.Enter(l);
		try
		{
			value = hostAddress;
		}
		finally
		{
			Monitor.Exit(l);
		}
		return value;
	}

	internal string getHostAliases()
	{
		string value;
		object l = A;
		Monitor.Enter(l);
		try
		{
			value = hostAliases;
		}
		finally
		{
			Monitor.Exit(l);
		}
		return value;
	}

	internal void resolveNameAsync(string name)
	{
		Resolve(name, ModeNameToAddress, false);
	}

	internal string getHostName()
	{
		string value;
		object l = A;
		Monitor.Enter(l);
		try
		{
			value = hostName;
		}
		finally
		{
			Monitor.Exit(l);
		}
		return value;
	}

	internal string getMachineName()
	{
		string name;

		// An IOException from the lookup gives an empty name instead of an error.
		try
		{
			name = (string)FSZ.d(883, 789);
		}
		catch (System.IO.IOException)
		{
			name = "";
		}
		return name;
	}

	internal string getOtherAddresses()
	{
		string value;
		object l = A;
		Monitor.Enter(l);
		try
		{
			value = otherAddresses;
		}
		finally
		{
			Monitor.Exit(l);
		}
		return value;
	}

	internal void TrimQueue(int maxSize)
	{
		// Negative sizes are treated as 0, which empties the queue. Removed requests are taken
		// from index 0, the oldest first, and their workers find them gone and return without
		// reporting.
		if (maxSize < 0)
			maxSize = 0;
		object l = A;
		Monitor.Enter(l);
		try
		{
			while (requestQueue.Count > maxSize)
			{
				RHn.j<System.Collections.ArrayList>
					(requestQueue, 0, 114, '{');
				               // remove oldest
			}
		}
		finally
		{
			Monitor.Exit(l);
		}
	}

	internal int getQueueSize()
	{
		int ret;
		object l = A;
		Monitor.Enter(l);
		try
		{
			ret = requestQueue.Count;
		}
		finally
		{
			Monitor.Exit(l);
		}
		return ret;
	}

	/// <summary>
	/// Return the value of requestCount.
	/// </summary>
	/// <returns>Value of requestCount</returns>
	internal int GetRequestCount()
	{
		int ret;
		object l = A;
		Monitor.Enter(l);
		try
		{
			ret = requestCount;
		}
		finally
		{
			Monitor.Exit(l);
		}
		return ret;
	}

	internal string getServiceAliases()
	{
		// Aliases and port are only as fresh as the last setServiceName or setServicePort call;
		// setServiceProtocol alone does not update them.
		return state.v;
	}

	internal string getServiceName()
	{
		return serviceName;
	}

	internal void setServiceName(string value)
	{
		// Looks the name up with the current protocol, then stores the aliases, port and protocol
		// from the result, turning a null protocol into "". Set the protocol first when it
		// matters, because the lookup uses it.
		serviceName = value;
		Euk info = EMu.u(value, serviceProtocol);
		this.state.v = EMu.J(info);
		this.state.g = info.t;
		this.serviceProtocol = info.a == null ? "" : info.a;
	}

	internal int getServicePort()
	{
		return state.g;
	}

	internal void setServicePort(int value)
	{
		// Like setServiceName but keyed by port; it also replaces serviceName, using "" when the
		// lookup returns none.
		this.state.g = value;
		Euk info = EMu.E(value, this.serviceProtocol);
		this.state.v = EMu.J(info);
		this.serviceName = info.b == null ? "" : info.b;
		this.serviceProtocol = info.a == null ? "" : info.a;
	}

	internal string getServiceProtocol()
	{
		return serviceProtocol;
	}

	internal void setServiceProtocol(string value)
	{
		serviceProtocol = value;
	}

	/// <summary>
	/// Report the result of a request to the callback.
	/// </summary>
	/// <param name="requestNumb">Number of the request.</param>
	/// <param name="exp">Error of the request, or null on success.</param>
	internal void ReportResult(int requestNumb, CodedException exp)
	{
		// Nothing is reported without a callback or while gga is set. Success is sent as code 0
		// with "OK"; a failure sends the exception's T() and B() values with the request number.
		if (callBack != null && gga == null)
		{
			if (exp != null)
			{
				callBack.R(requestNumb, exp.T(), exp.B());
			}
			else
			{
				callBack.R(requestNumb, 0, "OK");
			}
		}
	}

	public void OnChangeNotification(string address, int value1, int value2, int value3, string text1,
		string text2, string text3, System.Collections.ArrayList items)
	{
		// Forwards the seven scalar arguments to callBack.t; the items list is not passed on.
		if (callBack != null)
		{
			callBack.t(address, value1, value2, value3, text1, text2, text3);
		}
	}

	public override void YI(int num, string val)
	{
		// Forwards to callBack.b when a callback was given; otherwise the call does nothing.
		if (callBack != null)
		{
			callBack.b(num, val);
		}
	}
}
}

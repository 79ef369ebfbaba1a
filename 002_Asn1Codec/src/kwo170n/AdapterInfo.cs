/*
 * Holds a snapshot of one network adapter's settings, copied field by field from an ECR entry when
 * the object is built. IPInfoEngine builds one per entry each time it rereads adapters and serves
 * its adapter getters from these fields. The two lease methods pass the adapter's friendly name to
 * EMi.i, with a flag that tells release from renew.
 */
namespace kwo170n
{
internal sealed class AdapterInfo
{
	public int      index                = 0;
	public string	friendlyName	   = "";
	public string	PhysicalAddress	   = "";
	public string defaultGateway	   = "";
	public int		mtu				   = 0;
	public string	Description		   = "";
	public bool		dhcpEnabled		   = false;
	public string	ipAddress		   = "";
	public string	DHCPServer		   = "";
	public string	subnetMask		   = "";
	public string	otherIpAddresses	= "";
	public string	otherSubnetMasks	= "";
	public string	dnsServers			= "";
	public string	ipv6Addresses		= "";
	public bool		usesWins		   = false;
	public string	WINSPrimaryServer	= "";
	public string  WINSSecondaryServer = "";
	/// <summary>
	/// Both lease strings start from the same fixed tick count; the constructor replaces them with
	/// a.J and a.P.
	/// </summary>
	public string LeaseObtained = new System.DateTime(621355968000000000L).ToString();
	public string LeaseExpires = new System.DateTime(621355968000000000L).ToString();
	public int	 routerDiscoveryEnabled = 0;
	public string AdapterDadState	 = "";
	public string AdapterIPv6DadState	= "";
	public string AdapterOtherDadStates = "";

	/// <summary>
	/// Copies every field from the entry. The WINS server strings are the one exception: they are
	/// copied only when a.S is true.
	/// </summary>
	public AdapterInfo(ECR a)
	{
		this.friendlyName	   = a.F;
        this.index             = a.h;
		this.Description	   = a.u;
		this.PhysicalAddress   = a.D;
		this.defaultGateway	   = a.A;
		this.mtu			   = a.O;
		this.dhcpEnabled	   = a.R;
		this.ipAddress		   = a.X;
		this.DHCPServer		   = a.e;
		this.subnetMask		   = a.K;
		this.otherIpAddresses  = a.w;
		this.otherSubnetMasks  = a.y;
		this.dnsServers		   = a.H;
		this.ipv6Addresses	   = a.fsb;
		this.usesWins	 = a.S;
		// With WINS off, the two server fields keep their empty defaults, so callers see "" rather
		// than whatever the entry holds.
		if(a.S)
		{
		this.WINSPrimaryServer = a.t;
		this.WINSSecondaryServer	 = a.G;
		}
		this.LeaseObtained	   = a.J;
		this.LeaseExpires	   = a.P;
		this.routerDiscoveryEnabled	= a.U;
		this.AdapterDadState   = a.c;
		this.AdapterIPv6DadState  = a.n;
		this.AdapterOtherDadStates = a.o;
	}

	/// <summary>
	/// These getters read only the stored fields and never go back to the entry, so values stay as
	/// they were when it was copied.
	/// </summary>
	public string get_Description()		{ return this.Description;		}
	public string get_friendlyName()	{ return this.friendlyName;		}
	public string get_PhysicalAddress()	{ return this.PhysicalAddress;	}
	public string get_defaultGateway()	{ return this.defaultGateway;	}
	public int	 get_mtu()				{ return this.mtu;				}
	public bool	 get_dhcpEnabled()		{ return this.dhcpEnabled;		}
	public string get_dnsServers()		{ return this.dnsServers;		}
	public string get_ipAddress()		{ return this.ipAddress;		}
	public string get_subnetMask()		{ return this.subnetMask;		}
	public string get_otherIpAddresses()	{ return this.otherIpAddresses;	}
	public string get_otherSubnetMasks()	{ return this.otherSubnetMasks;	}
	public string get_ipv6Addresses()	{ return this.ipv6Addresses;	}
	public bool	 get_usesWins()		{ return this.usesWins;		}
	public string get_WINSPrimaryServer	() { return this.WINSPrimaryServer;	}
	public string get_WINSSecondaryServer()		{ return this.WINSSecondaryServer;		}
	public string get_LeaseObtained()		{ return this.LeaseObtained;		}
	public string get_LeaseExpires(){ return this.LeaseExpires;}
	public	int	 get_routerDiscoveryEnabled(){ return this.routerDiscoveryEnabled;}
	public string get_AdapterDadState()		{ return this.AdapterDadState;		}
	public string get_AdapterIPv6DadState()			{ return this.AdapterIPv6DadState;		}
	public string get_AdapterOtherDadStates()		{ return this.AdapterOtherDadStates;		}

	/// <summary>
	/// Release and renew differ only in the flag passed with the friendly name: true for release,
	/// false for renew. Neither updates this object's fields; IPInfoEngine rereads the adapter list
	/// afterwards to pick up the new lease.
	/// </summary>
	public void ReleaseDHCPLease() { EMi.i(this.friendlyName, true); }
	public void RenewDHCPLease() { EMi.i(this.friendlyName, false);}
}
}

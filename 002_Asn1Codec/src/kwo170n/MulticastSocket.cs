/*
 * Wraps a datagram socket from the RvO base with the multicast options loopback, send interface,
 * group membership and time-to-live. The loopback and send-interface getters, plus sR, read the
 * live option when a socket exists and fall back to the cached field when it doesn't or when
 * reading fails. Setters cache first and then apply to the socket if one exists, wrapping failures
 * in CodedException. The sY override reapplies the cached send interface before the base step
 * runs. Data and error callbacks from the base are passed on to an RQR owner, or dropped when
 * there is none.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace kwo170n
{
    internal sealed class MulticastSocket : RvO
    {
        private bool loopback;
        private String localHost;
        /// <summary>
        /// Stays null unless the constructor argument is an RQR, in which case cW and YI forward
        /// nothing.
        /// </summary>
        private RQR owner;
        /// <summary>
        /// Field j holds the send interface and t holds the current group address without its +/-
        /// prefix.
        /// </summary>
        private Lv.TextPair settings;

        /// <summary>
        /// The owner is taken as Object and kept only if it is an RQR, while config goes straight
        /// to the base constructor.
        /// </summary>
        internal MulticastSocket(Object owner, Object config)
            : base(config)
        {
            this.settings = new Lv.TextPair();
            this.loopback = false;
            this.localHost = "";
            this.settings.j = "";
            this.settings.t = "";
            this.owner = null;
            if (owner is RQR)
            {
                this.owner = (RQR)owner;
            }
            this.de(10);
        }

        internal bool GetLoopback()
        {
            bool result;
            lock (this.A)
            {
                if (this.ipSocket != null)
                {
                    try
                    {
                        // The option value is converted to bool, and any read or conversion
                        // failure leaves the previously cached flag in place.
                        this.loopback = Convert.ToBoolean(this.ipSocket.GetSocketOption(this.isIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastLoopback));
                    }
                    catch
                    {
                    }
                }
                result = this.loopback;
            }
            return result;
        }

        internal void SetLoopback(bool value)
        {
            lock (this.A)
            {
                // The flag is cached before the socket is touched, so it is kept even when the
                // socket is null or applying it throws.
                this.loopback = value;
                if (this.ipSocket != null)
                {
                    try
                    {
                        this.ipSocket.SetSocketOption(this.isIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastLoopback, value);
                    }
                    catch (Exception ex)
                    {
                        throw new CodedException(ComponentCore.V, "Could not set Loopback: " + CodedException.P(ex));
                    }
                }
            }
        }

        protected override void sY()
        {
            try
            {
                // A failure here is ignored so that base.sY still runs.
                this.SetSendInterface(this.settings.j);
            }
            catch
            {
            }
            base.sY();
        }

        internal void SetLocalHost(String value)
        {
            lock (this.A)
            {
                this.localHost = value;
            }
        }

        internal String GetLocalHost()
        {
            lock (this.A)
            {
                return this.localHost;
            }
        }

        internal void SetSendInterface(String value)
        {
            lock (this.A)
            {
                // The value is cached even when no socket exists yet, and sY applies it later.
                this.settings.j = value;
                if (this.ipSocket != null)
                {
                    try
                    {
                        if (this.isIPv6)
                        {
                            // Only for IPv6, an empty interface string is replaced by "0" before
                            // it is resolved.
                            value = value.Length == 0 ? "0" : value;
                        }
                        // The first resolved address is taken; an empty address list throws and is
                        // reported as an CodedException error.
                        Object addressBytes = Asn1Codec.IpAddressResolver.GetAddressBytes(Dns.GetHostEntry(value).AddressList[0]);
                        this.ipSocket.SetSocketOption(this.isIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastInterface, addressBytes as byte[]);
                    }
                    catch (Exception ex)
                    {
                        throw new CodedException(ComponentCore.V, "Could not set SendInterface: " + CodedException.P(ex));
                    }
                }
            }
        }

        internal String GetSendInterface()
        {
            lock (this.A)
            {
                if (this.ipSocket != null)
                {
                    try
                    {
                        // Any failure here, including the cast to String, is swallowed and the
                        // cached value is returned.
                        this.settings.j = (String)this.ipSocket.GetSocketOption(this.isIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastInterface);
                    }
                    catch
                    {
                    }
                }
                return this.settings.j;
            }
        }

        internal void SetMulticastGroup(String group)
        {
            lock (this.A)
            {
                if (group == null || group.Length == 0)
                {
                    this.settings.t = "";
                    return;
                }
                if (this.ipSocket == null)
                {
                    throw new CodedException(109, "Control must be Active for this operation.");
                }
                Int32 start = 0;
                SocketOptionName optionName = SocketOptionName.AddMembership;
                if (group[0] == '+')
                {
                    start = 1;
                }
                else
                {
                    if (group[0] == '-')
                    {
                        start = 1;
                        optionName = SocketOptionName.DropMembership;
                    }
                }
                // Resolving the local host happens before the group is parsed, so a failed lookup
                // or an unparsable group throws here, unwrapped by the CodedException handler below, and
                // leaves the stored group unchanged.
                IPAddress[] localAddressList = Dns.GetHostEntry(this.localHost).AddressList;
                IPAddress groupAddress = IPAddress.Parse(group.Substring(start));
                IPAddress localAddress = null;
                SocketOptionLevel optionLevel;
                Object optionValue;
                // The first address of the socket's family among the local host's addresses picks
                // the interface. For IPv6 its ScopeId becomes the interface index, and for IPv4
                // the address itself is used.
                if (this.isIPv6)
                {
                    optionLevel = SocketOptionLevel.IPv6;
                    IPAddress[] array = localAddressList;
                    for (Int32 i = 0; i < array.Length; i++)
                    {
                        IPAddress candidate = array[i];
                        if (candidate.AddressFamily == AddressFamily.InterNetworkV6)
                        {
                            localAddress = candidate;
                            break;
                        }
                    }
                    optionValue = new IPv6MulticastOption(groupAddress);
                    if (localAddress != null)
                    {
                        ((IPv6MulticastOption)optionValue).InterfaceIndex = localAddress.ScopeId;
                    }
                }
                else
                {
                    optionLevel = SocketOptionLevel.IP;
                    IPAddress[] array = localAddressList;
                    for (Int32 i = 0; i < array.Length; i++)
                    {
                        IPAddress candidate = array[i];
                        if (candidate.AddressFamily == AddressFamily.InterNetwork)
                        {
                            localAddress = candidate;
                            break;
                        }
                    }
                    optionValue = new MulticastOption(groupAddress);
                    if (localAddress != null)
                    {
                        ((MulticastOption)optionValue).LocalAddress = localAddress;
                    }
                }
                try
                {
                    // If applying the option with the chosen interface fails, it is retried once
                    // with no interface so that the system default is used.
                    try
                    {
                        this.ipSocket.SetSocketOption(optionLevel, optionName, optionValue);
                    }
                    catch
                    {
                        if (this.isIPv6)
                        {
                            // A fresh IPv6 option is built without an interface index, since the
                            // earlier one may already carry one.
                            optionValue = new IPv6MulticastOption(groupAddress);
                        }
                        else
                        {
                            ((MulticastOption)optionValue).LocalAddress = null;
                        }
                        this.ipSocket.SetSocketOption(optionLevel, optionName, optionValue);
                        // After a join succeeds only through the fallback, localHost is cleared,
                        // so later calls resolve the empty host name.
                        if (optionName == SocketOptionName.AddMembership)
                        {
                            this.localHost = "";
                        }
                    }
                }
                catch (Exception ex)
                {
                    // This catch wraps only failures of the fallback attempt, because the first
                    // failure triggers the retry instead.
                    throw new CodedException(ComponentCore.V, "Could not not modify Membership socket option: " + CodedException.P(ex));
                }
                // The group is stored only after the option was applied, and this holds for drops
                // as well, so the getter then returns the group just left.
                this.settings.t = group.Substring(start);
            }
        }

        /// <summary>
        /// The value is read without taking the lock, unlike the other accessors.
        /// </summary>
        internal String GetMulticastGroup()
        {
            return this.settings.t;
        }

        /// <summary>
        /// The live multicast TTL, when readable, overwrites the cached ttlValue before it is
        /// returned.
        /// </summary>
        internal override Int32 sR()
        {
            if (this.ipSocket != null)
            {
                try
                {
                    this.ttlValue = (Int32)this.ipSocket.GetSocketOption(this.isIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive);
                }
                catch
                {
                }
            }
            return this.ttlValue;
        }

        internal override void jt(Int32 value)
        {
            // A negative value caches 255 and leaves the socket untouched. For example, jt(-1)
            // stores 255, while jt(0) stores 0 and applies it.
            this.ttlValue = value >= 0 ? value : 255;
            if (this.ipSocket != null && value >= 0)
            {
                try
                {
                    this.ipSocket.SetSocketOption(this.isIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, value);
                }
                catch (Exception ex)
                {
                    throw new CodedException(ComponentCore.V, "Could not set TimeToLive: " + CodedException.P(ex));
                }
            }
        }

        protected override void sn()
        {
            base.sn();
            // Buffer sizes are applied only when at least one of qosTrafficClass or gse is non-zero; with both
            // zero the system defaults stay.
            if (this.qosTrafficClass != 0 || this.gse != 0)
            {
                this.st();
                // qosFlowHandle and gsg are passed by ref so EMY.K can update them along with the
                // socket.
                EMY.K(null, this.ipSocket, this.remoteIPEndPoint, ref this.qosFlowHandle, this.qosTrafficClass, ref this.gsg, this.gse);
            }
        }

        protected override void so()
        {
            // Runs before the base step, while ipSocket is still the socket these sizes belong to.
            EMY.S(this.ipSocket, null, ref this.qosFlowHandle, this.qosTrafficClass, ref this.gsg);
            // EMY.S runs first and gets the same handle fields by ref before the base step.
            base.so();
        }

        /// <summary>
        /// Received data, with the sender's host and port, goes to the owner's j and is dropped
        /// when there is no owner.
        /// </summary>
        public override void cW(Byte[] data, String host, Int32 port)
        {
            if (this.owner != null)
            {
                this.owner.j(data, host, port);
            }
        }

        /// <summary>
        /// Error code and text go to the owner's t, and are discarded when no owner exists.
        /// </summary>
        public override void YI(Int32 code, String description)
        {
            if (this.owner != null)
            {
                this.owner.t(code, description);
            }
        }
    }
}

/*
 * Runs a hop-by-hop route trace. SetLocalHost sends one ICMP echo per hop, with the time-to-live
 * set to the hop index plus one. RaiseDataIn is handed each incoming ICMP message, matches it to a
 * hop by the index and identifier written into the echo payload, and marks that hop in RouteHops.
 * The send loop waits under the aqf lock until the hop is marked or its time budget runs out, then
 * fills in a HopRecord and passes it to ProcessHop, which may start an asynchronous name lookup
 * that OnHostResolved completes. Results reach the optional IIndexWriter listener, and
 * state.IsFaulted acts as the busy flag that blocks a second trace.
 */
using System;
using nsoftware.Sys.Internal.Public;
using System.Windows.Forms;

using System.Collections;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Resources;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Diagnostics;

using nsoftware.Sys.Internal;

namespace Asn1Codec {
    /// <summary>
    /// Holds one hop's result: the responding host, a time value, status text, and a detail text
    /// and code kept in a separate record object.
    /// </summary>
    sealed class HopRecord: 
        ICloneable
    {
        string host;
        int responseTime;
        string status;

        /// <summary>
        /// Time the hop's echo was sent, in GetMilliseconds units; RaiseDataIn subtracts it from
        /// the reply time to get the elapsed value.
        /// </summary>
        internal long SentTicks = 0;

        CryptoHelpers.FileRecord record = new CryptoHelpers.FileRecord();

        /// <summary>
        /// Only host, detail text and time are set here; status stays null and the detail code
        /// keeps whatever the new record object starts with.
        /// </summary>
        public HopRecord(String host, String text, int time)
        {
            this.host = host;
            this.record.Name = text;
            this.responseTime = time;
        }        

        public HopRecord()
        {
            this.host = "";
            this.record.Name = "";
            this.responseTime = 0;
            this.record.Id = 0;
            this.status = "";
        }

        public String GetHost() {
            return host;
        }

        public String GetDetailText() {
            return record.Name;
        }

        /// <summary>
        /// Returns the stored response time rather than an index: RaiseDataIn stores the elapsed
        /// milliseconds here and SetLocalHost stores -1 for a timed-out hop.
        /// </summary>
        public int GetHopNumber() {
            return responseTime;
        }

        public int GetDetailCode() {
            return record.Id;
        }

        public String GetStatus() {
            return status;
        }

        public void SetHost(string value) {
            this.host = value;
        }

        public void SetDetailText(string value) {
            this.record.Name = value;
        }

        public void SetHopNumber(int value) {
            this.responseTime = value;
        }

        public void SetDetailCode(int value) {
            this.record.Id = value;
        }

        public void SetStatus(String value) {
            this.status = value;
        }

        /// <summary>
        /// The clone gets its own copy of the record object, so its Name and Id are not shared.
        /// </summary>
        public object Clone() {
            HopRecord copy = (HopRecord)MemberwiseClone();
            copy.record = new CryptoHelpers.FileRecord();
            copy.record.Name = record.Name;
            copy.record.Id = record.Id;
            return copy;
        }
    }
	sealed class TraceRouter : 
        IcmpPinger
	{
		internal const int ErrorCodeBase = 17000;

		internal const int ErrorBusy = 17312;

		internal const int ErrorHostUnknown = 17302;

		internal const int ErrorUnreachable = 17303;


		/// <summary>
		/// Per-hop states kept in RouteHops; zero means no reply yet, which keeps the wait loop in
		/// SetLocalHost polling.
		/// </summary>
		internal const int HopPending = 0;

		internal const int HopReceived = 1;

		internal const int HopUnreachable = 2;

		internal const int HopAnswered = 3;

		internal const int HopTimedOut = 4;



		/// <summary>
		/// Size of RouteHops and lookups; the hop index travels in one payload byte, so 256 slots
		/// cover every index a reply can carry.
		/// </summary>
		const int MaxHopSlots = 256;
		/// <summary>
		/// Payload bytes 4 up to this length are filled with a fixed byte; the send buffer is 21
		/// bytes, so its last byte stays zero.
		/// </summary>
		const int EchoDataLength = 20;

		/// <summary>
		/// Zero means no limit of its own, in which case SetLocalHost stops after 255 hops.
		/// </summary>
		int maxHops;
		/// <summary>
		/// Index of the hop being sent during a trace; afterwards it holds how many hops were sent.
		/// </summary>
		int currentHop;
		/// <summary>
		/// Pending asynchronous lookup per hop slot; OnHostResolved compares against it to ignore
		/// results that no longer belong to the slot.
		/// </summary>
		System.IAsyncResult[] lookups;
		EntryList hops;

		IIndexWriter listener;


		/// <summary>
		/// Position times Length is the per-hop time budget, Step is the 24-bit echo identifier,
		/// Retries counts finished hops for the final wait, IsCompleted enables name lookups and
		/// IsFaulted is the busy flag.
		/// </summary>
		DocumentProperties.AsyncState state;

		/// <summary>
		/// The listener is kept only when events implements IIndexWriter; Reset then reapplies the
		/// defaults along with the base-class setup.
		/// </summary>
		internal TraceRouter(object events, Object component) : base(null, component)
		{
            state = new DocumentProperties.AsyncState();
            maxHops = 64;
            currentHop = 0;
            state.Position = 10;
            state.Length = 1000;
            state.Step = 0;
            this.RouteHops = new int[MaxHopSlots];
            state.IsCompleted = false;
            state.Callback = null;
            this.lookups = new System.IAsyncResult[MaxHopSlots];
            state.Retries = 0;
            
            this.hops = new EntryList();

            state.IsFaulted = false;
            this.Timestamp = 0;
            this.listener = null;

            if (events is IIndexWriter)
            {
                this.listener = (IIndexWriter)events;
            }

            state.Callback = new AsyncCallback(this.OnHostResolved);

			this.Reset();
		}

		/// <summary>
		/// Restores hop limit, budget and buffers, then derives Timestamp so that GetMilliseconds
		/// can divide by it; if the call filling Timestamp fails, it is zeroed and GetMilliseconds
		/// uses its fallback clock.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
            maxHops = 64;
            currentHop = 0;
            state.Position = 10;
            state.Length = 1000;
            state.Step = 0;
            this.RouteHops = new int[MaxHopSlots];
            state.IsCompleted = false;
            state.Retries = 0;
            this.hops = new EntryList();

            state.IsFaulted = false;
            this.Timestamp = 0;

			this.SetTimeout(60);
			this.SetActive(true);
			if (!QjP.n(ref Timestamp, 193, 205))
				this.Timestamp = 0;

			// Example: a filled value of 10,000,000 becomes 10,000, so a counter reading of
			// 50,000,000 later yields 5,000.
			this.Timestamp = this.Timestamp / 1000L;
			if (!(SafeBagSequence.v<System.Version>(ComboSelectedItemGetter.O<System.OperatingSystem>(NotationPacket.Y(107, 70), '\u0008', 57), 421, 394) <= 5))
                this.SetActive2(true);
		}

		/// <summary>
		/// Uses the counter divided by Timestamp when both are available; otherwise it falls back
		/// to OAuthParameter.GetTickStamp.
		/// </summary>
		private long GetMilliseconds()
		{
			long counter = 0;

			if (this.Timestamp != 0 && FileEntry.ReadCounter(ref counter, 118, '4'))
				return counter / this.Timestamp;
			return OAuthParameter.GetTickStamp(128, 253);
		}

		/// <summary>
		/// With no value supplied, returns whether Length is 1 as text; with a value, true sets
		/// Length to 1 and false to 1000. With Position 10, that gives a per-hop budget of 10 or
		/// 10,000.
		/// </summary>
		protected internal override string ApplySetting(IConfigReader setting)
		{
			if (setting.X("HopTimeoutInMilliseconds"))
			{
				if (!setting.t())
				{
					return NumberBlock.JoinPair<object, object>("", (object)(this.state.Length == 1), 614, 547);
				}
				this.state.Length = setting.u() ? 1 : 1000;
				return "";
			}
			return base.ApplySetting(setting);
		}
		/// <summary>
		/// Zeroes every RouteHops slot so stale states cannot end the next trace's waits early.
		/// </summary>
		private void ClearHops()
		{
			currentHop = 0;
			int index = 0;
            while (index < MaxHopSlots)
            {
				RouteHops[index] = 0;
				index++;
            }
			TableInfoCollection.ClearArrayList<System.Collections.ArrayList>(hops, 482, 385);
		}

		private bool IsHopInRange(int hop)
		{		
			return hop > 0 || hop <= currentHop; 
		}

		public EntryList GetBuffer()
		{
			return hops; 
        }

		public int GetIcmpCode()
		{
			return currentHop;
		}
		public int GetSignerCertificate()
		{
			return maxHops; 	
		}

		/// <summary>
		/// Negative counts are clamped to zero, which SetLocalHost treats as a limit of 255 hops.
		/// </summary>
		internal void SetInBufferSize(int count)
		{
			if (count < 0)
                maxHops = 0;
			else
			     maxHops = count; 
		}

		internal int EndAllElements()
		{
			return state.Position; 
		}

		internal void SetQueriesPerHop(int value)
		{
			this.state.Position = value;
		}

		/// <summary>
		/// Acts only on an actual change, and mirrors the flag into SetActive.
		/// </summary>
		private void SetBusy(bool busy)
		{
			if (state.IsFaulted == busy)
				return;
			state.IsFaulted = busy;
			SetActive(busy);
		}

		private bool IsBusy()
		{
			return state.IsFaulted; 
        }

		public bool GetTypeOfService()
		{
            return !state.IsFaulted;
		}

        /// <summary>
        /// Computes the remaining wait from T, g and ArrayCopier.P(), passes it with the per-hop
        /// budget through ClampHelper.d, and uses the base timeout when the result is zero or
        /// negative.
        /// </summary>
        protected override int GetReplyTimeout()
        {
            int remaining = (int)(this.T + (IsConnected() * this.g) - ArrayCopier.P());
            remaining = ClampHelper.d(remaining, this.EndAllElements() * state.Length, 'ʌ', 677);
            return remaining <= 0 ? base.GetReplyTimeout() : remaining;
        }

		protected override bool ShouldUseLinkLocal()
		{
            return false;
		}
		/// <summary>
		/// An empty or null host only deactivates and starts no trace.
		/// </summary>
		internal void SetLocalHost(String host)
		{
			if (host == null || host.Length == 0)
                SetActive(false);
			else
			{
                // The busy check comes before any state changes, so a rejected call leaves the
                // running trace's hops intact.
                if (IsBusy())
                    throw new OpmlException(ErrorBusy, "Busy performing current action.");
				 
				IsFlagSet();
                SetBusy(true);
                ClearHops();
                base.SetRemoteHost(host);
				// The echo request type is 128 for ICMPv6 and 8 for ICMPv4.
				if (useIPv6 || (remoteAddress != null && remoteAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6))
					 SetIcmpTypeUnused(128);                    
				else
					SetIcmpTypeUnused(8);

				this.SetMode(0);

				// A 24-bit identifier taken from the clock is written little-endian into bytes 1
				// to 3; for example, 0x123456 gives 0x56, 0x34 and 0x12. RaiseDataIn drops replies
				// that carry a different identifier.
				state.Step = (int)(GetMilliseconds() & 16777215L); 
				byte[] buf = new byte[21];

				buf[1] = (byte)state.Step;
				buf[2] = (byte)(state.Step >> 8); 
				buf[3] = (byte)(state.Step >> 16);

				for (int index = 4; index < EchoDataLength; index++)
					buf[index] = 42;

				try
				{
					state.Retries = 0;
					// Stops at the hop limit, or at 255 when the limit is zero, or as soon as
					// base.GetQuoteChar() returns false.
					for (currentHop = 0; currentHop < (maxHops != 0 ? maxHops : 255) && base.GetQuoteChar(); currentHop++)
					{
                        HopRecord temp = new HopRecord();
						hops.AddItem(temp);
						lookups[currentHop] = null;
						// Byte 0 carries the hop index so that a reply can be mapped back to its
						// slot.
						buf[0] = (byte)currentHop;
						this.SetTimeToLive(currentHop + 1);
						temp.SentTicks = this.GetMilliseconds();

						// Send errors 135 and 201 are followed by a StartSession call: 135 retries
						// the send, while 201 gives up sending this hop but still waits for it.
						// Any other code propagates.
						while (true)
                        {
							try
							{
                                SendIcmpEcho(buf, 0, buf.Length);
                                break;
							}
                            catch (OpmlException exception)
                            {
								if (exception.GetCode() != 135 && exception.GetCode() != 201)
									 throw exception;
								 lock(this.aqf)
								{
									 this.StartSession();   
								}
								if (exception.GetCode() == 201)
                                    break;
                            }
						}
						 lock(this.aqf)
                         {		
                            // Polls until RaiseDataIn marks the slot or the budget passes; with
                            // Position 10 and Length 1000, a hop sent at 5,000 times out after
                            // 15,000.
                            while (RouteHops[currentHop] == 0 && base.GetQuoteChar())
                            {
                                if (this.GetMilliseconds() > temp.SentTicks + state.Position * state.Length)
                                {
                                    temp.SetHost("");
                                    RouteHops[currentHop] = HopTimedOut;
                                    break;
                                }
                                this.StartSession();
                            }

                            object text = NumberBlock.JoinPair<object, object>("Hop ", (object)currentHop, 271, 330);
                            // A timed-out hop has no host, so no lookup will count it later;
                            // Retries is incremented here instead so that the final wait does not
                            // stall on it.
                            if (RouteHops[currentHop] == HopTimedOut)
							{
                                temp.SetHopNumber(-1);
                                text = AtomFeed.ConcatValues<string, string>(text as string, " timed out.", 305, 264);
                                temp.SetDetailCode(ErrorHostUnknown);
                                temp.SetStatus((string)text);
                                this.ReportMessage(ErrorHostUnknown, text as string);
                                state.Retries++;
                            }
							else if (RouteHops[currentHop] == HopUnreachable)
							{
                                text = AtomFeed.ConcatValues<string, string>((string)text, " destination unreachable.", 628, 589);
                                temp.SetDetailCode(ErrorUnreachable);
                                temp.SetStatus(text as string);
								this.ReportMessage(ErrorUnreachable, (string)text);
							}
							this.ProcessHop(currentHop, temp.GetHost(), temp.GetHopNumber()); 
                        }
					}
				}
				finally
				{
					// When lookups are enabled, waits until every sent hop has been counted in
					// Retries, then clears the busy flag even if the wait throws.
					try
					{
						if (state.IsCompleted)
						{
							lock(this.aqf)
							{
								while (state.Retries < currentHop && IsBusy())
									this.StartSession(); 	
							}
						}
					}
					finally
					{
						SetBusy(false); 
					}
				}
			}
		}

		internal bool GetMaxPacketSize()
		{
			return state.IsCompleted; 
		}

		internal void SetConnected(bool value)
		{
			this.state.IsCompleted = value;
        }

		internal void Trace(String host)
		{
			SetLocalHost(host);
		}

        /// <summary>
        /// At most one lookup is started per slot, and only when lookups are enabled and a host is
        /// known; the slot index rides along as the async state. The listener sees 1-based hop
        /// numbers.
        /// </summary>
        internal void ProcessHop(int index, String host, int time)
		{
            if (state.IsCompleted && !string.IsNullOrEmpty(host) && lookups[index] == null)
			{
				lookups[index] = HashTransform.J<object, AsyncCallback, string>(host, this.state.Callback, (object)index, '͇', 860); 
			}
            ReportHop(index + 1, host, time);
		}

		/// <summary>
		/// A result whose slot now holds a different IAsyncResult is not written to any hop; a
		/// failed lookup stores an explanatory message as the detail text.
		/// </summary>
		private void OnHostResolved(IAsyncResult result)
		{
			int index = (int)result.AsyncState;
			if (lookups[index] == result)
			{
		        HopRecord hop = (HopRecord)hops.GetItem(index);

        		try			 
				{
					object entry = QSm.v<System.IAsyncResult>(result, 143, 182);
					hop.SetDetailText(HostLookup.GetHostName<System.Net.IPHostEntry>(entry as System.Net.IPHostEntry, 344, 'Ħ'));
				}
				catch (Exception exception)
				{
					hop.SetDetailText(AtomFeed.ConcatValues<string, string>("Address could not be resolved. ", AttributeCodec.ExtractErrorMessage<System.Exception>(exception, 824, 874), 53, 12));
				}
				ReportStatus(index + 1, 0, hop.GetDetailText());
			}
            // Counted even for stale callbacks, because it feeds the wait in SetLocalHost's
            // finally block; counted under the lock that wait holds.
            lock(this.aqf)
            {
                state.Retries++;
            }
		}

		public override void RaiseDataIn(int type, int code, byte[] data, bool truncated, string source)
		{
			 int index = 0, ident = 0; 

			switch(type)
			{
				case 8:
					if (!(base.GetTypeOfService() || this.CanBind()))
						return;
					break;
				case 0:
				case 129:
					// When neither base.GetTypeOfService() nor CanBind() is true, the 24-bit
					// identifier in bytes 1 to 3 must equal Step before byte 0 is trusted as the
					// hop index.
					if (!(base.GetTypeOfService() || this.CanBind()))
					{
						if (data.Length < 4)
							return;
						ident = data[1] | data[2] << 8 | data[3] << 16;
						if (ident != this.state.Step)
							return;
					}
					if (data.Length < 1)
						return;
					index = data[0];
					if (index >= hops.Count)
						return;
					RouteHops[index] = HopReceived;
					break;
				case 1:
				case 3:
				case 11:
					if (!(base.GetTypeOfService() || this.CanBind()))
					{
						// In error messages the echo payload starts at this offset, shifted 20
						// further for IPv6, so the byte before the identifier lines up with the
						// echo's hop-index byte.
						int offset = 29 + (useIPv6 ? EchoDataLength : 0);
						if (data.Length < offset + 3)
							return;
						ident = data[offset] | (data[offset + 1] << 8) + (data[offset + 2] << 16);
						if (ident != this.state.Step)
							return;
						index = data[offset - 1];
					}
					else
						index = currentHop;
					if (index < 0 || index >= hops.Count)
						return;
					// ICMPv6 type 1 and ICMPv4 type 3 mean destination unreachable; the other
					// accepted types count as a router answering.
					if (useIPv6)
						RouteHops[index] = type == 1 ? HopUnreachable : HopAnswered;
                    else
						RouteHops[index] = type == 3 ? HopUnreachable : HopAnswered;
					break;
				default:
					return;
			}
			HopRecord hop = (HopRecord)hops.GetItem(index);
			// The difference is masked to 32 bits before it is cast to int.
			int elapsed = (int)((this.GetMilliseconds() - hop.SentTicks) & uint.MaxValue);
            // A reply inside the budget records the sender and elapsed time; a late one turns the
            // slot into a timeout, overriding the state set above.
            if (elapsed < (this.state.Position * this.state.Length))
            {
                hop.SetHost(source);
                hop.SetHopNumber(elapsed);
            }
            else
                this.RouteHops[index] = HopTimedOut;

            // An echo reply means the destination itself answered, so the pinger is deactivated.
            if (this.RouteHops[index] == HopReceived)
            {
                this.SetActive(false);
            }

            HashtableUtil.K(aqf);
        }

        public override void ReportMessage(int code, string message)
		{
			if (listener != null)
				listener.O(code, message);	
		}

		/// <summary>
		/// Hops are reported only when a listener exists and aqc is null; ReportStatus applies the
		/// same condition.
		/// </summary>
		public void ReportHop(int index, string host, int time)
		{
			if (!(listener == null || aqc != null))
				listener.Y(index, host, time);
		}

		public void ReportStatus(int index, int code, string text)
		{
			if (!(listener == null || aqc != null))
				listener.q(index, code, text);
		}
	}
}

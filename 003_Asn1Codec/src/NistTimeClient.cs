/*
 * Queries a time server over packets and turns its reply into formatted server and local time
 * strings. RunAction claims the idle slot under the aqf lock, builds either a 48-byte NTP request
 * or the text "time?", sends it, and then loops under the lock until OnDataReceived fills Detail.
 * OnDataReceived reads a big-endian seconds count since 1900, optionally with a fraction, and sets
 * the system clock when the running action is 2. SetProtocol keeps the port in step with the
 * protocol, and the Closing flag controls whether the fraction is appended.
 */
using System;
using System.Threading;
using System.Data.Common;
using System.Net.Sockets;
using System.Security.Cryptography;
namespace Asn1Codec
{
	internal sealed class NistTimeClient : DnsClientBase
	{
		public const int BusyTimeoutMs = 1000;
		private const int ActionNone = 0;
		private const int ActionQuery = 1;
		private const int ActionSetTime = 2;
		private const int LeapIndicatorShift = 0;
		private const int VersionShift = 2;
		private const int ModeShift = 5;
		private const int StratumOffset = 1;
		private const int PollOffset = 2;
		private const int PrecisionOffset = 3;
		private const int RootDelayOffset = 4;
		private const int RootDispersionOffset = 8;
		private const int ReferenceIdOffset = 12;
		private const int ReferenceTimestampOffset = 16;
		private const int OriginateTimestampOffset = 24;
		private const int ReceiveTimestampOffset = 32;
		private const int TransmitTimestampOffset = 40;
		private const int TransmitFractionOffset = 44;
		private const int PacketSize = 48;
		protected internal const int DaytimeProtocolCode = 0;
		protected internal const int NtpProtocolCode = 1;
		/// <summary>
		/// 0 sends the text query and reads seconds from byte 0; 1 sends the NTP packet and reads
		/// the transmit timestamp.
		/// </summary>
		protected internal int Protocol;
		private int currentAction;
		private int port;
		private string server;
		/// <summary>
		/// Filled only when the owner implements IErrorSink; otherwise ReportMessage drops
		/// messages.
		/// </summary>
		private ImpersonationHelper.ImpersonationState errorSink;
		public NistTimeClient(object owner, object context) : base(owner, context)
		{
			errorSink = new ImpersonationHelper.ImpersonationState();
			this.Protocol = 0;
			this.currentAction = 0;
			this.Detail = "";
			this.Greeting = "";
			this.port = 37;
			this.server = "clock.nist.gov";
			this.Closing = false;
			errorSink.Identity = null;
			bool isSink = owner is IErrorSink;
			if (isSink)
			{
				errorSink.Identity = (IErrorSink)owner;
			}
			this.ApplyDefaults();
		}
		public override void Reset()
		{
			this.ApplyDefaults();
		}
		private void ApplyDefaults()
		{
			this.Protocol = 0;
			this.currentAction = 0;
			this.Detail = "";
			this.Greeting = "";
			this.port = 37;
			this.server = "clock.nist.gov";
			this.Closing = false;
		}
		/// <summary>
		/// Runs action 2, whose reply also sets the system clock in OnDataReceived.
		/// </summary>
		public void GetSignerCertificate()
		{
			this.StartAction(2);
		}
		public void QueryTime()
		{
			this.StartAction(1);
		}
		/// <summary>
		/// For the ReturnSecondsFraction entry, t() chooses between reporting Closing as a string
		/// and storing u() into it; every other entry goes to the base class.
		/// </summary>
		protected internal override string ApplySetting(ConfigEntry2 setting)
		{
			string result;
			bool isFractionSetting = setting.X("ReturnSecondsFraction");
			if (isFractionSetting)
			{
				bool isQuery = setting.t();
				if (isQuery)
				{
					result = "" + this.Closing;
				}
				else
				{
					this.Closing = setting.u();
					result = "";
				}
			}
			else
			{
				result = base.ApplySetting(setting);
			}
			return result;
		}
		public int GetTypeOfService()
		{
			int action = this.currentAction;
			return action;
		}
		/// <summary>
		/// Clearing Detail matters because RunAction's wait loop ends only once Detail becomes
		/// non-empty.
		/// </summary>
		internal void ReadOutputBytes()
		{
			this.Detail = (this.Greeting = "");
			this.StatusText();
		}
		internal override void Close()
		{
			object sync;
			Monitor.Enter(sync = this.aqf);
			try
			{
				base.Close();
				this.Detail = (this.Greeting = "");
				HashtableUtil.K(this.aqf);
			}
			finally
			{
				Monitor.Exit(sync);
			}
		}
		public bool IsIdle()
		{
			bool idle = this.currentAction == 0;
			return idle;
		}
		public void StartAction(int action)
		{
			this.RunAction(action);
		}
		/// <summary>
		/// Action 0 closes the client instead of sending anything.
		/// </summary>
		private void RunAction(int action)
		{
			bool none = action == 0;
			if (none)
			{
				this.Close();
				return;
			}
			object sync;
			Monitor.Enter(sync = this.aqf);
			try
			{
				// Only one action may run at a time; a second caller gets PgpException 1000
				// instead of waiting.
				bool idle = this.currentAction == 0;
				if (!idle)
				{
					throw new PgpException(1000, "Control is busy performing current action.");
				}
				this.ReadOutputBytes();
				this.currentAction = action;
			}
			finally
			{
				Monitor.Exit(sync);
			}
			this.SetRemotePort(this.port);
			this.SetRemoteHost(this.server);
			ByteBuffer3 packet = new ByteBuffer3();
			try
			{
				bool isNtp = this.Protocol == 1;
				if (isNtp)
				{
					// The NTP request is the byte 27 followed by 47 zero bytes, 48 in all.
					packet.u((byte)27);
					for (int index = 1; index < 48; index++)
					{
						packet.u((byte)0);
					}
				}
				else
				{
					packet.K(TextCodec3.EncodeAsciiOrLatin1Bytes("time?"));
				}
				this.SetActive(true);
				this.SendPacket(packet.r());
				Monitor.Enter(sync = this.aqf);
				try
				{
					// Only OnDataReceived sets Detail, so the loop exits once a reply is parsed or
					// something inside it throws.
					while (this.Detail.Length == 0)
					{
						this.BR();
					}
				}
				finally
				{
					Monitor.Exit(sync);
				}
			}
			finally
			{
				// Runs even on failure, so the client returns to idle and a later action is not
				// rejected as busy.
				this.currentAction = 0;
				this.SetActive(false);
			}
		}
		public string GetQuoteChar()
		{
			string localTime = this.Greeting;
			return localTime;
		}
		public string GetAlgorithm()
		{
			string serverTime = this.Detail;
			return serverTime;
		}
		public int GetCompressionId()
		{
			int value = this.port;
			return value;
		}
		public void SetPort(int value)
		{
			this.port = value;
		}
		public string GetSyncFlag()
		{
			string host = this.server;
			return host;
		}
		public void SetFileHashAlgorithm(string value)
		{
			this.server = value;
		}
		public int GetPasswordString()
		{
			int value = this.Protocol;
			return value;
		}
		public void SetProtocol(int value)
		{
			// Only 0 and 1 are accepted; choosing either one resets the port to 123 or 37,
			// replacing any earlier SetPort.
			bool valid = value >= 0 && value <= 1;
			if (!valid)
			{
				throw new PgpException(202, "Invalid Protocol.");
			}
			this.Protocol = value;
			bool isNtp = value == 1;
			if (isNtp)
			{
				this.SetPort(123);
				return;
			}
			this.SetPort(37);
		}
		public override void ReportMessage(int code, string message)
		{
			bool hasSink = this.errorSink.Identity != null;
			if (hasSink)
			{
				this.errorSink.Identity.i(code, message);
			}
		}
		public override void OnDataReceived(byte[] data, string host, int remotePort)
		{
			int secondsOffset = 0;
			int fractionOffset = -1;
			bool isNtp = this.Protocol == 1;
			if (isNtp)
			{
				secondsOffset = TransmitTimestampOffset;
				fractionOffset = TransmitFractionOffset;
			}
			// Replies too short to hold four seconds bytes are ignored, which leaves RunAction
			// still waiting.
			bool complete = data != null && data.Length >= secondsOffset + 4;
			if (!complete)
			{
				return;
			}
			try
			{
				this.SetActive(false);
			}
			catch (PgpException)
			{}
			// Masking to 32 bits treats the four bytes as unsigned, so values of 2^31 and above
			// stay positive.
			long seconds = TextCodec3.ReadInt64Big(data, secondsOffset, 4) & 4294967295L;
			long fraction = 0L;
			bool hasFraction = fractionOffset > 0 && data.Length >= fractionOffset + 4;
			if (hasFraction)
			{
				fraction = (TextCodec3.ReadInt64Big(data, fractionOffset, 4) & 4294967295L);
				// Scales the 32-bit fraction to four rounded decimal digits, e.g. 2147483648 gives
				// 0.5, then 0.50005 × 10000, which is 5000.
				double part = (double)fraction / 4.294967296E+09;
				fraction = (long)((part + 5E-05) * (double)10000);
			}
			object culture = new System.Globalization.CultureInfo("en-US", false);
			// Counting starts at 1900-01-01; because the result has Unspecified kind, ToLocalTime
			// below treats it as UTC.
			System.DateTime serverTime = new System.DateTime(1900, 1, 1, 0, 0, 0, 0, ((System.Globalization.CultureInfo)culture).Calendar);
			serverTime = serverTime.AddMilliseconds((double)(seconds * 1000L));
			System.DateTime localTime = serverTime.ToLocalTime();
			try
			{
				// A failure to set the clock is passed to DD, and the time strings are still
				// produced.
				bool setClock = this.currentAction == 2;
				if (setClock)
				{
					KeyedCipherTransform.SetSystemClock(localTime, 734, 661);
				}
			}
			catch (Exception ex)
			{
				string reason = ex.Message;
				this.DD(new PgpException(BufferDefaults.l, "Could not set system time: " + reason));
			}
			this.Detail = serverTime.ToString("MM/dd/yyyy HH:mm:ss", (System.Globalization.CultureInfo)culture);
			// Closing appends the fraction as ".dddd", e.g. ".5000"; with protocol 0 the fraction
			// is always ".0000".
			bool withFraction = this.Closing;
			if (withFraction)
			{
				this.Detail = this.Detail + "." + fraction.ToString("d4");
			}
			this.Greeting = localTime.ToString("MM/dd/yyyy HH:mm:ss", (System.Globalization.CultureInfo)culture);
		}
		private static long EpochOffsetEasternMs = 2208970800000L;
		private static long EasternOffsetMs = 18000000L;
		/// <summary>
		/// 2208970800000 + 18000000 = 2208988800000 ms, the span from 1900-01-01 to 1970-01-01.
		/// </summary>
		private static long EpochOffsetMs = NistTimeClient.EpochOffsetEasternMs + NistTimeClient.EasternOffsetMs;
	}
}

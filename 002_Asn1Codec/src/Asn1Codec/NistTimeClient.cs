/*
 * Asks a time server over UDP for its time and reports it. PerformAction marks the client busy
 * with an action code under SyncRoot. It sends either a text request (mode 0) or a 48-byte packet
 * (mode 1), then waits under the same lock until ServerName is non-empty. OnDataReceived fills
 * ServerName from the reply and localTimeText from a converted value, and for action 2 it also
 * sets the system clock. The action code returns to 0 whether the wait succeeds or throws, so a
 * later action can start.
 */
using System;
using System.Globalization;
namespace Asn1Codec
{
	internal sealed class NistTimeClient : UdpRequestBase
	{
		public const int BusyErrorCode = 1000;

		private const int TransmitTimestampOffset = 40;

		private const int TransmitFractionOffset = 44;

		private const int NtpPacketLength = 48;

		protected internal const int StandardMode = 0;

		protected internal const int ClientMode = 1;

		/// <summary>
		/// 0 reads a 4-byte seconds value at offset 0 of the reply; 1 sends a 48-byte packet and
		/// reads the seconds at offset 40.
		/// </summary>
		protected internal int ProtocolMode;

		private string localTimeText;

		/// <summary>
		/// Holds the running action code; 0 means idle, and any other value makes a new action
		/// throw error 1000.
		/// </summary>
		private ProviderLimits.ValueHolder actionHolder;

		public NistTimeClient(object owner, object context) : base(owner, context)
		{
			this.actionHolder = new ProviderLimits.ValueHolder();
			this.ProtocolMode = 0;
			this.actionHolder.Value = 0;
			base.ServerName = "";
			this.localTimeText = "";
			this.RetryCount2 = 37;
			base.ZoneName = "clock.nist.gov";
			this.IsEnabled = false;
			this.Observer = null;
			if (owner is ILabelSink)
			{
				this.Observer = (ILabelSink)owner;
			}
			this.ResetDefaults();
		}

		public override void ResetOptions()
		{
			this.ResetDefaults();
		}

		private void ResetDefaults()
		{
			this.ProtocolMode = 0;
			this.actionHolder.Value = 0;
			base.ServerName = "";
			this.localTimeText = "";
			this.RetryCount2 = 37;
			base.ZoneName = "clock.nist.gov";
			this.IsEnabled = false;
		}

		/// <summary>
		/// Runs action 2, which also sets the system clock from the reply.
		/// </summary>
		public void GetSyncRoot()
		{
			this.IntToString(2);
		}

		/// <summary>
		/// Runs action 1, which only reads the time.
		/// </summary>
		public void UpdateDeadline()
		{
			this.IntToString(1);
		}

		/// <summary>
		/// Handles the ReturnSecondsFraction setting: when ac.i() is true the current IsEnabled is
		/// returned as text, otherwise IsEnabled is set from ac.a(); other names go to the base
		/// class.
		/// </summary>
		protected internal override string ApplyConfigProperty(IConfigReader ac)
		{
			object result;
			if (ac.r("ReturnSecondsFraction"))
			{
				if (ac.i())
				{
					result = ColumnVisitor.ConcatToString<object, object>("", this.IsEnabled, 499, 447);
				}
				else
				{
					this.IsEnabled = ac.a();
					result = "";
				}
			}
			else
			{
				result = base.ApplyConfigProperty(ac);
			}
			return (string)result;
		}

		public int GetTimeout2()
		{
			return this.actionHolder.Value;
		}

		/// <summary>
		/// Clears both results before a request so the wait loop sees an empty ServerName until a
		/// reply arrives.
		/// </summary>
		internal void IsActive()
		{
			this.localTimeText = "";
			base.ServerName = "";
			base.GetSyncRoot();
		}

		internal override void RaiseInterrupted()
		{
			object e;
			ItemForwarder.EnterLock<object>(e = this.SyncRoot, '¼', 212);
			try
			{
				base.RaiseInterrupted();
				this.localTimeText = "";
				base.ServerName = "";
				SocketHelper.J(this.SyncRoot);
			}
			finally
			{
				global::MelmeTro.ApiOps.Delete.ExitMonitor<object>(e, 257, 265);
			}
		}

		public bool IsIdle()
		{
			return this.actionHolder.Value == 0;
		}

		public void IntToString(int ac)
		{
			this.PerformAction(ac);
		}

		/// <summary>
		/// Code 0 interrupts the client; any other code starts a request.
		/// </summary>
		private void PerformAction(int ac)
		{
			if (ac == 0)
			{
				this.RaiseInterrupted();
			}
			else
			{
				object e;
				ItemForwarder.EnterLock<object>(e = this.SyncRoot, 'ʤ', 716);
				try
				{
					bool flag = this.actionHolder.Value != 0;
					if (flag)
					{
						throw new OpmlException(NistTimeClient.BusyErrorCode, "Control is busy performing current action.");
					}
					this.IsActive();
					this.actionHolder.Value = ac;
				}
				finally
				{
					global::MelmeTro.ApiOps.Delete.ExitMonitor<object>(e, 712, 704);
				}
				// Port and host are applied on every action, so SetPort or SetRecordFile take
				// effect on the next call.
				this.SetRemotePort(this.RetryCount2);
				this.SetRemoteHost(base.ZoneName);
				object obj = new ByteBuilder();
				try
				{
					bool flag = this.ProtocolMode == 1;
					if (flag)
					{
						((ByteBuilder)obj).AppendByte(27);
						int i = 1;
						while (i < NistTimeClient.NtpPacketLength)
						{
							((ByteBuilder)obj).AppendByte(0);
							i++;
						}
					}
					else
					{
						((ByteBuilder)obj).Append(BufferHelper.ToAsciiBytes("time?"));
					}
					base.SetMasterThreadEnabled(true);
					object right = ((ByteBuilder)obj).ToArray();
					this.SendBytes(right as byte[]);
					ItemForwarder.EnterLock<object>(e = this.SyncRoot, 'Γ', 1019);
					try
					{
						// ServerName serves as the completion signal; OnDataReceived sets it to
						// the formatted time.
						while (ValueHelper.MeasureStringLength<string>(base.ServerName, 700, 681) == 0)
						{
							this.WaitUntilDeadline();
						}
					}
					finally
					{
						global::MelmeTro.ApiOps.Delete.ExitMonitor<object>(e, 604, 596);
					}
				}
				finally
				{
					// Runs even when sending or waiting throws, so the client does not stay marked
					// busy.
					this.actionHolder.Value = 0;
					base.SetMasterThreadEnabled(false);
				}
			}
		}

		public string GetQosFlags()
		{
			return this.localTimeText;
		}

		public string GetLastError()
		{
			return base.ServerName;
		}

		public int GetPort()
		{
			return this.RetryCount2;
		}

		public void SetPort(int ac)
		{
			this.RetryCount2 = ac;
		}

		public string AreEventsSynchronized()
		{
			return base.ZoneName;
		}

		public void SetRecordFile(string ac)
		{
			base.ZoneName = ac;
		}

		public int IsMasterThreadEnabled()
		{
			return this.ProtocolMode;
		}

		/// <summary>
		/// Only 0 and 1 are accepted (error 202); choosing a mode also sets the port to 123 for
		/// mode 1 and 37 for mode 0, replacing any earlier SetPort.
		/// </summary>
		public void SetProtocolMode(int ac)
		{
			bool flag = ac < 0 || ac > 1;
			if (flag)
			{
				throw new OpmlException(202, "Invalid Protocol.");
			}
			this.ProtocolMode = ac;
			flag = (ac == 1);
			if (flag)
			{
				this.SetPort(123);
			}
			else
			{
				this.SetPort(37);
			}
		}

		public override void OnErrorReported(int ac, string ad)
		{
			bool flag = this.Observer != null;
			if (flag)
			{
				this.Observer.WriteLabelText(ac, ad);
			}
		}

		public override void OnDataReceived(byte[] ac, string ad, int af)
		{
			try
			{
				base.SetMasterThreadEnabled(false);
			}
			catch (OpmlException)
			{
			}
			int num = 0;
			int num2 = -1;
			bool flag = this.ProtocolMode == 1;
			if (flag)
			{
				num = NistTimeClient.TransmitTimestampOffset;
				num2 = NistTimeClient.TransmitFractionOffset;
			}
			// Masking keeps the 32-bit seconds count non-negative once widened to long.
			long num3 = BufferHelper.h(ac, num, 4) & 4294967295L;
			long num4 = 0L;
			// The fraction is read only in mode 1 and only when the reply reaches 48 bytes.
			flag = (num2 > 0 && ac.Length >= num2 + 4);
			if (flag)
			{
				num4 = (BufferHelper.h(ac, num2, 4) & 4294967295L);
				// Rounds the fraction of a second to four digits: 2,147,483,648 / 4,294,967,296 =
				// 0.5, plus 0.00005, times 10,000 gives 5000.
				double num5 = num4 / 4.294967296E+09;
				num4 = (long)((num5 + 5E-05) * 10000d);
			}
			object arg_147_0 = new CultureInfo("en-US", false);
			DateTime dateTime = new DateTime(1900, 1, 1, 0, 0, 0, 0, LiteralDataPacket.GetCultureCalendar<CultureInfo>((CultureInfo)arg_147_0, 458, 'Ǧ'));
			// Seconds are counted from 1 January 1900.
			dateTime = AdapterSnapshot.AddMillisecondsSafe(ref dateTime, num3 * 1000L, 636, 630);
			DateTime dateTime2 = AsymmetricKeyBase2.ParseUtcTime(ref dateTime, '˒', '˒');
			try
			{
				flag = (this.actionHolder.Value == 2);
				if (flag)
				{
					DsaKeyFactory2.ApplySystemTime(dateTime2, 'Ē', 264);
				}
			}
			catch (Exception value)
			{
				// A failure to set the clock is reported through SetError with code 700, and the
				// reply is still recorded.
				object left = global::MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Could not set system time: ", OpmlException.GetErrorText(value), 697, 'ʀ');
				this.SetError(new OpmlException(700, (string)left));
			}
			base.ServerName = dateTime.ToString("MM/dd/yyyy HH:mm:ss", (CultureInfo)arg_147_0);
			flag = this.IsEnabled;
			if (flag)
			{
				// When IsEnabled is set, the four-digit fraction is appended, e.g. ".5000".
				base.ServerName = base.ServerName + "." + num4.ToString("d4");
			}
			this.localTimeText = dateTime2.ToString("MM/dd/yyyy HH:mm:ss", (CultureInfo)arg_147_0);
		}
	}
}

/*
 * Sends and receives syslog-style messages over UDP. WriteMessage builds "<PRI>timestamp host
 * message", where PRI packs facility and severity, and sends it, by default to broadcast port 514.
 * OnDataReceived parses each datagram with a regex, splits PRI back into its parts and passes the
 * fields through EmitEntry to the owner's RaisePacket. Two flags, set through the UseHostname and
 * UseLocalTime properties, choose how the hostname and timestamp are produced.
 */
using System;

namespace Asn1Codec
{
	internal sealed class SyslogSender:UdpRequestBase
	{
		/// <summary>
		/// Groups: 1 PRI digits, 2 whole timestamp, 3 day, 4 optional year, 5 optional extra
		/// seconds field, 6 host, 7 message text.
		/// </summary>
		private const string SyslogPattern="<(\\d{1,3})>((?:Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec) ([ \\d]?\\d)( \\d{4})? \\d{2}:\\d{2}:\\d{2}(:\\d{2,3})?) ([^ ]+) (.*)";
		private static AlgorithmNameRegex y_syslogRegex=new AlgorithmNameRegex(SyslogPattern,5
		);
		/// <summary>
		/// Indexed by facility code 0 to 23; EmitEntry maps codes outside this range to
		/// "&lt;unknown facility&gt;".
		/// </summary>
		private static string[] y_facilityNames=new string[]{"Kernel","User-level","Mail System","System Daemons","Security/authorization","Internal","Line Printer Subsystem","Network News Subsystem","UUCP Subsystem","Clock Daemon","Security/Authorization",@"FTP","NTP Subsystem","Log Audit","Log Alert","Clock Daemon","Local Use 0","Local Use 1","Local Use 2","Local Use 3","Local Use 4","Local Use 5","Local Use 6","Local Use 7"}
		;
		/// <summary>
		/// Indexed by severity 0 to 7.
		/// </summary>
		private static string[] y_severityNames=new string[]{"Emergency: System Is Unusable","Alert: Action Must Be Taken Immediately","Critical Condition","Error Condition","Warning Condition","Notice: Normal But Significant Condition","Informational Message","Debug-level Messages"}
		;
		private AssociationProperty.AssociationState y_socketEvents;
		public SyslogSender(object owner,object parent):base(owner,parent)
		{
			y_socketEvents=new AssociationProperty.AssociationState();
			y_socketEvents.IsRequired=true;
			y_socketEvents.IsOptional=false;
			y_socketEvents.Owner=null;
			// Packets are only raised when the owner is a ConfigSource; otherwise Owner stays null
			// and received data is dropped.
			if(owner is ConfigSource)
			{
				y_socketEvents.Owner=(ConfigSource)owner;
			}
			this.ApplyDefaults();
		}

		public override void ResetOptions()
		{
			this.ApplyDefaults();
		}

		private void ApplyDefaults()
		{
			y_socketEvents.IsRequired=true;
			y_socketEvents.IsOptional=false;
			try
			{
				// An OpmlException from any setter is swallowed, so the settings after a failing
				// one are not applied.
				this.SetTimeoutValue(0);
				this.SetLocalPort(514);
				this.SetRemotePort(514);
				this.SetRemoteHost("255.255.255.255");
			}
			catch(OpmlException)
			{
			}
		}

		protected internal override string ApplyConfigProperty(IConfigReader prop)
		{
			// For each flag, when prop.i() holds, the current value is returned as text; otherwise
			// the flag is set from prop.a() and an empty string is returned. Other names go to the
			// base class.
			if(prop.r("UseHostname"))
			{
				if(prop.i())
				{
					return ""+y_socketEvents.IsRequired;
				}
				y_socketEvents.IsRequired=prop.a();
				return "";
			}
			if(prop.r("UseLocalTime"))
			{
				if(prop.i())
				{
					return ""+y_socketEvents.IsOptional;
				}
				y_socketEvents.IsOptional=prop.a();
				return "";
			}
			return base.ApplyConfigProperty(prop);
		}

		public void WriteMessage(int facility, int severity, string message)
		{
			// PRI keeps 5 bits of facility and 3 of severity: facility 1, severity 5 gives 8|5 =
			// 13, sent as "<13>". Facility 32 wraps to 0.
			byte num=(byte)((facility<<3&248)|(severity&7));
			DateValue cFo=new DateValue();
			string format=string.Empty;
			// For days 1 to 9 the day is padded with a space instead of a zero (GetHour gives the
			// day of the month).
			if(cFo.GetHour()>=10)
			{
				format="MMM dd HH:mm:ss";
			}
			else
			{
				format="MMM  d HH:mm:ss";
			}
			string letter=string.Empty;
			// UseLocalTime picks FormatPattern, otherwise FormatRaw.
			if(y_socketEvents.IsOptional)
			{
				letter=cFo.FormatPattern(format);
			}
			else
			{
				letter=cFo.FormatRaw(format);
			}
			string computerName=string.Empty;
			// If the hostname lookup throws, the message is still sent with an empty host field.
			try
			{
				if(y_socketEvents.IsRequired)
				{
					computerName=SocketHelper.i();
				}
				else
				{
					computerName=SocketHelper.S();
				}
			}
			catch(Exception)
			{
				computerName=string.Empty;
			}
			string obj=string.Concat(new object[]{"<",num,">",letter," ",computerName," ",message});
			// Under SyncRoot the master thread is enabled on first use, so WriteMessage works
			// without a prior explicit start.
			lock(SyncRoot)
			{
				if(!this.IsActive())
				{
					this.SetMasterThreadEnabled(true);
				}
				this.SendBytes(BufferHelper.hs(obj,Settings.S()));
			}
		}

		public override void OnDataReceived(byte[] bytes, string remoteHost, int remotePort)
		{
			AsnNode cVb=y_syslogRegex.Match(BufferHelper.hT(bytes,Settings.P()));
			if(cVb.i())
			{
				// The regex allows at most three digits, so int.Parse gets a number from 0 to 999.
				// "<13>" gives facility 13>>3 = 1, severity 13&7 = 5.
				int num=int.Parse(cVb.F(1));
				int facility=num>>3&31;
				int num2=num&7;
				string message=cVb.F(2);
				// True only when a day was captured and both cVb.r(4) and cVb.r(5) hold.
				bool useLocalTime=cVb.F(3).Length>0&&cVb.r(4)&&cVb.r(5);
				string prop=cVb.F(6);
				string message2=cVb.F(7);
				this.EmitEntry(facility,num2,message,prop,message2,useLocalTime,bytes,remoteHost,remotePort);
			}
			else
			{
				// Datagrams that do not match are still reported, with zero codes, empty fields
				// and the raw bytes.
				this.EmitEntry(0,0,@"",@"",@"",false,bytes,remoteHost,remotePort);
			}
		}

		public void EmitEntry(int facility, int severity, string timestamp, string host,string message, bool useLocalTime, byte[] rawBytes, string remoteHost, int remotePort)
		{
			if(y_socketEvents.Owner!=null)
			{
				y_socketEvents.Owner.RaisePacket(facility,(facility>-1&&facility<y_facilityNames.Length) ? y_facilityNames[facility] : "<unknown facility>",severity,(severity>-1&&severity<y_severityNames.Length) ? y_severityNames[severity] : "<unknown severity>",timestamp,host,message,useLocalTime,rawBytes,remoteHost,remotePort);
			}
		}

		static SyslogSender()
		{
		}
	}
}

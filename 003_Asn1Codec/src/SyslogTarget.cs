/*
 * Sends syslog-style lines and parses received ones. By default both ports are 514 and the remote
 * host is the broadcast address. SendSyslogMessage builds "<PRI>timestamp host text" and sends it
 * while holding a monitor. OnDataReceived matches incoming text against MessagePattern, splits the
 * priority into facility and severity, and passes the pieces to ForwardRecord. ForwardRecord maps
 * the codes to names from the static tables and hands everything to the owner's sink.
 */
using System;
using System.Collections;

namespace Asn1Codec {
	sealed class SyslogTarget : DnsClientBase {
		#region Constants
		/// <summary>
		/// The capture groups are: 1 the priority digits, 2 the whole timestamp, 3 the day, 4 the
		/// optional year, 5 the optional fraction, 6 the host, and 7 the rest of the text. For
		/// example, "&lt;13&gt;Oct  5 14:02:11 hostA hi" gives "13", "Oct  5 14:02:11", " 5",
		/// "hostA" and "hi".
		/// </summary>
		private const string MessagePattern = @"<(\d{1,3})>" +
		(@"((?:Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec) " +
		(@"([ \d]?\d)") + (@"( \d{4})?" + (@" \d{2}:\d{2}:\d{2}" + (@"(:\d{2,3})?) ") + (@"([^ ]+) (.*)"))));
		#endregion
		#region Variables
		private static PatternMatcher Pattern = new PatternMatcher(MessagePattern, 5);
		private static string[] facilityNames;
		private static string[] severityNames;
		private bool useHostname = true;
		private bool useLocalTime = false;
		#endregion

		#region Construction
		/// <summary>
		/// Stores the owner as the sink only when it implements IConnectionInfoSink. If it doesn't,
		/// ForwardRecord drops every received record.
		/// </summary>
		public SyslogTarget(object owner, object context) : base(owner, context) {
			y = new CipherModeTransform.ConstantsHolderA();
			useHostname = true;
			useLocalTime = false;

			if (owner is IConnectionInfoSink) {
				y.M = (IConnectionInfoSink) owner;
			}

			ResetDefaults();
		}
		public override void Reset() {
			ResetDefaults();
		}
		/// <summary>
		/// A PgpException from any setter is swallowed, so a reset never throws. The settings
		/// applied before the failing call stay in place.
		/// </summary>
		private void ResetDefaults() {
			useHostname = true;
			useLocalTime = false;

			try {
				SetTimeout(0);

				SetLocalPort(514);
				SetRemotePort(514);
				SetRemoteHost("255.255.255.255");
			}
			catch (PgpException) {
			}
		}
		#endregion

		#region InspectorSocketBase
		/// <summary>
		/// For the two names handled here, a true t() returns the current flag as text ("True" or
		/// "False"). Otherwise the flag takes u()'s result and an empty string comes back. Every
		/// other setting goes to the base class.
		/// </summary>
		protected internal override string ApplySetting(ConfigEntry2 setting) {
			if (setting.X("UseHostname")) {
				if (setting.t()) {
					return "" + useHostname;
				}

				useHostname = setting.u();
			}
			else if (setting.X("UseLocalTime")) {
				if (setting.t()) {
					return "" + useLocalTime;
				}

				useLocalTime = setting.u();
			}
			else {
				return base.ApplySetting(setting);
			}

			return "";
		}
		#endregion
		#region Send
		/// <summary>
		/// The priority packs the facility into the upper five bits and the severity into the low
		/// three. For example, facility 1 and severity 5 give (1&lt;&lt;3)|5 = 13, so the line
		/// starts with "&lt;13&gt;".
		/// </summary>
		public void SendSyslogMessage(int facility, int severity, string text) {
			// value of < 191 
			byte priority = (byte) ((facility << 3) & 0xF8 | (severity & 0x07));

			var now = new DateValue();

			String timestampFormat = "";
			// The day format depends on the current hour. Below 10 it uses two spaces and an
			// unpadded day; otherwise it uses a zero-padded day.
			if (now.GetHour() < 10) {
				timestampFormat = "MMM  d HH:mm:ss";
			}
			else {
				timestampFormat = "MMM dd HH:mm:ss";
			}

			System.IComparable<string> timestamp = "";
			if (useLocalTime) {
				timestamp = now.FormatAs(timestampFormat);
			}
			else {
				timestamp = now.FormatWithPattern(timestampFormat);
			}

			Object host = "";
			// If host lookup throws any exception, the host stays empty, and the message is still
			// sent with an empty host field.
			try {
				if (useHostname) {
					host = Asn1Codec.HashtableUtil.i();
				}
				else {
					host = Asn1Codec.HashtableUtil.H();
				}
			}
			catch (Exception) {
				host = "";
			}

			System.Array parts = new Object[] {"<", (Object) priority, ">", (Object) timestamp as string, " ", (string) host, " ", text};
			System.IComparable<String> message = TextValue2.JoinStrings(parts as object[], 798, '̏');

			Object syncRoot;
			// The finally block calls Monitor.Exit on this same object, so the activation and the
			// send run before that exit, which still happens when SendPacket throws.
			HmacMd5.ReleaseResources<object>((object) (syncRoot = aqf), 873, '\u034F');
			try {
				if (!GetQuoteChar()) {
					SetActive(true);
				}

				SendPacket(TextCodec3.EncodeWithCharset((object) message as string, M.V()));
			}
			finally {
				System.Threading.Monitor.Exit(syncRoot);
			}
		}
		#endregion

		#region Socket
		/// <summary>
		/// Data that doesn't match is still forwarded: codes are zero, the strings are empty, and
		/// the raw bytes come along.
		/// </summary>
		public override void OnDataReceived(byte[] data, string remoteHost, int remotePort) {
			Object match = Pattern.S(TextCodec3.fh(data, M.i()));

			if ((match as MatchEnumerator).IsDone()) {
				int priority = KeyStoreEntry.LookupTableIndex<string>(((MatchEnumerator) match).GetGroupValue(1), '¾', 203);
				// Priority 13 gives facility (13>>3)&0x1F = 1 and severity 13&7 = 5.
				int facility = (priority >> 3) & 0x1F;
				int severity = priority & 0x07;
				Object time = (match as MatchEnumerator).GetGroupValue(2);
				// hasDay is true only when the day group has text and both the year and fraction
				// groups are empty.
				bool hasDay = (StringLengthHelper.LengthOf<string>((match as MatchEnumerator).GetGroupValue(3), 63, 28) > 0) && (match as MatchEnumerator).IsGroupEmpty(4) && (match as MatchEnumerator).IsGroupEmpty(5);
				Object host = ((MatchEnumerator) match).GetGroupValue(6);
				System.IConvertible message = (match as MatchEnumerator).GetGroupValue(7);
				ForwardRecord((int) facility, (int) severity, 
				                (string) time, (string) host, (Object) message as string, hasDay, data,
				                remoteHost, remotePort);
			}
			else {
				ForwardRecord(0, 0, 
				                "", "", "", false, data,
				                remoteHost, remotePort);
			}
		}

		/// <summary>
		/// Codes outside the tables get placeholder names. The facility table has 24 entries, so
		/// 5-bit facilities 24 to 31 become "&lt;unknown facility&gt;". Severities 0 to 7 are
		/// always named.
		/// </summary>
		public void ForwardRecord(int facility, int severity, string time, string host, string message, bool hasDay, byte[] data, string remoteHost, int remotePort) {
			if (y.M != null) {
				System.IConvertible facilityText = "<unknown facility>";
				if ((facility > -1) && (facility < facilityNames.Length)) {
					facilityText = facilityNames[facility];
				}

				System.Collections.IEnumerable severityText = "<unknown severity>";
				if ((severity > -1) && (severity < severityNames.Length)) {
					severityText = severityNames[severity];
				}

				y.M.X(facility, (string) facilityText, severity,
				                 (Object) severityText as string, time,
				                 host, message, hasDay, data,
				                 remoteHost, remotePort);
			}
		}
		#endregion

		/// <summary>
		/// Each table is indexed by its numeric code, so the order of its entries matters.
		/// </summary>
		static SyslogTarget() {
			facilityNames = new String[] {
				"Kernel", "User-level", "Mail System", "System Daemons",
				"Security/authorization", "Internal", "Line Printer Subsystem",
				"Network News Subsystem", "UUCP Subsystem", "Clock Daemon",
				"Security/Authorization", "FTP", "NTP Subsystem", "Log Audit",
				"Log Alert", "Clock Daemon", "Local Use 0", "Local Use 1",
				"Local Use 2", "Local Use 3", "Local Use 4", "Local Use 5",
				"Local Use 6", "Local Use 7"
			};
			severityNames = new String[] {
				"Emergency: System Is Unusable", "Alert: Action Must Be Taken Immediately",
				"Critical Condition", "Error Condition", "Warning Condition",
				"Notice: Normal But Significant Condition", "Informational Message",
				"Debug-level Messages"
			};
		}
	}

	}

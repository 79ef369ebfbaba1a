/*
 * Writes timestamped lines to System.Diagnostics.Trace, gated by one static TraceSwitch that
 * SetTraceLevel hands to a helper along with the new level. Each Write method tests that switch
 * through a helper for its severity: verbose, info, or error-or-warning. It then passes the
 * prefixed text to Trace.WriteLineIf. The TRACE symbol defined here keeps those Trace calls
 * compiled in, because Trace methods are conditional on it.
 */
#define TRACE
using System;
using System.Diagnostics;

namespace Asn1Codec
{
	public static class TraceLog
	{
		public static void SetTraceLevel(TraceLevel level)
		{
			SecretKeyPacket.SetTraceLevel<TraceSwitch>(TraceLog.traceSwitch, level, 70, '\u007F');
		}
		public static void WriteVerbose(string message)
		{
			// The message text, prefix included, is built before WriteLineIf tests the condition,
			// so the formatting runs even when nothing is written.
			Trace.WriteLineIf(AesCipher.IsTraceVerboseEnabled<TraceSwitch>(TraceLog.traceSwitch, 207, '\u0091'), AtomFeed.ConcatValues<string, string>(TraceLog.GetPrefix(), message, 616, 593));
		}
		public static void WriteVerboseValue(string format, object value)
		{
			Trace.WriteLineIf(AesCipher.IsTraceVerboseEnabled<TraceSwitch>(TraceLog.traceSwitch, 206, '\u0090'), TraceLog.GetPrefix() + Formatter.Format<string, object>(format, value, 613, 524));
		}
		public static void WriteVerboseFormat(string format, params object[] args)
		{
			Trace.WriteLineIf(AesCipher.IsTraceVerboseEnabled<TraceSwitch>(TraceLog.traceSwitch, 124, '"'), TraceLog.GetPrefix() + Cipher64Algorithm.FormatMessage<string>(format, args, 89, 50));
		}
		public static void WriteInfo(string message)
		{
			Trace.WriteLineIf(AttributeSetWriter.IsTraceEnabled<TraceSwitch>(TraceLog.traceSwitch, 652, 723), AtomFeed.ConcatValues<string, string>(TraceLog.GetPrefix(), message, 353, 344));
		}
		public static void WriteInfoValue(string format, object value)
		{
			Trace.WriteLineIf(AttributeSetWriter.IsTraceEnabled<TraceSwitch>(TraceLog.traceSwitch, 873, 822), TraceLog.GetPrefix() + Formatter.Format<string, object>(format, value, 356, 269));
		}
		public static void WriteInfoFormat(string format, params object[] args)
		{
			Trace.WriteLineIf(AttributeSetWriter.IsTraceEnabled<TraceSwitch>(TraceLog.traceSwitch, 862, 769), TraceLog.GetPrefix() + Cipher64Algorithm.FormatMessage<string>(format, args, 962, 937));
		}
		public static void WriteError(string message)
		{
			// Two checks are joined by OR here, so an error line is written when either the error
			// check or the warning check passes.
			Trace.WriteLineIf(JwsSigner.IsTraceErrorEnabled<TraceSwitch>(TraceLog.traceSwitch, 314, 348) || SignatureNormalizer.IsTraceWarningEnabled<TraceSwitch>(TraceLog.traceSwitch, 'ϭ', 897), TraceLog.GetPrefix() + message);
		}
		public static void WriteErrorFormat(string format, params object[] args)
		{
			Trace.WriteLineIf(JwsSigner.IsTraceErrorEnabled<TraceSwitch>(TraceLog.traceSwitch, 124, 26) || SignatureNormalizer.IsTraceWarningEnabled<TraceSwitch>(TraceLog.traceSwitch, 'ǐ', 444), TraceLog.GetPrefix() + string.Format(format, args));
		}
		public static void WriteException(string message, Exception exception)
		{
			// The verbose check picks which helper turns the exception into detail text. That
			// choice runs before the null test below, so both paths evaluate it.
			object exDetails = AesCipher.IsTraceVerboseEnabled<TraceSwitch>(TraceLog.traceSwitch, 792, '͆') ? PrimaryChannel.ConvertToString<object>(exception, 286, 'ŕ') : AttributeCodec.ExtractErrorMessage<Exception>(exception, 717, 671);
			if (exception != null)
			{
				Trace.WriteLineIf(JwsSigner.IsTraceErrorEnabled<TraceSwitch>(TraceLog.traceSwitch, 748, 650) || SignatureNormalizer.IsTraceWarningEnabled<TraceSwitch>(TraceLog.traceSwitch, 'ˍ', 673), AtomFeed.ConcatValues<string, string>(TraceLog.GetPrefix(), RsaPublicKey.FormatMessage<string, object, object>("{0}\r\nException details: {1}", message, exDetails as string, 351, 'ĭ'), 714, 755));
				return;
			}
			// With no exception, only the message is written. TraceError or TraceWarning is true
			// whenever the switch level is Error or higher.
			Trace.WriteLineIf(TraceLog.traceSwitch.TraceError || TraceLog.traceSwitch.TraceWarning, TraceLog.GetPrefix() + string.Format("{0}", message));
		}
		private static string GetPrefix()
		{
			// The date and time parts are both formatted from this one captured timestamp, giving
			// a prefix of the form "<date> <time>: ".
			DateTime now = AuthBlob.CurrentTimestamp(595, 536);
			object result = PropertyNamespaces.FormatShortDate(ref now, 87, 'F') + " " + DsaKeyAsn1.FormatTime(ref now, '\0', '\t') + ": ";
			return (string)result;
		}
		/// <summary>
		/// Every Write method reads this one switch. TraceSwitch can also take its level from
		/// application configuration under the display name passed here.
		/// </summary>
		private static TraceSwitch traceSwitch = new TraceSwitch("MIRORELTrace", "Examplesoft Integration Server Trace Switch");
	}
}

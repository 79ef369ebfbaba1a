/*
 * Passes the long and int of each OnDataWritten call to target.ReportReadProgress, unless target
 * is null; the other callbacks do nothing.
 */
namespace Asn1Codec
{
	internal sealed partial class PrimaryForwarder : WriterHostAlt, ZipFileOptions
	{
		internal IArchiveNotifier target;
		public PrimaryForwarder(IArchiveNotifier c)
		{
			target = c;
		}
		public void OnDataWritten(byte[] c, string d, long e, int f)
		{
			if (target != null)
			{
				target.ReportReadProgress(e, f);
			}
		}
		public void OnNamesRead(string[] c, bool[] d)
		{
		}
		public void OnEntryStarted(string c, int d, int e, string f, bool[] h)
		{
		}
		public void OnFlagsRead(int c, bool[] d)
		{
		}
		public void OnCountRead(int c)
		{
		}
	}
}

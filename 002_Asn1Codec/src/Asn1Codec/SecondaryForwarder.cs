/*
 * Passes the long and int of each OnDataWritten call to target.ReportWriteProgress, unless target
 * is null; the other callbacks do nothing.
 */
namespace Asn1Codec
{
	internal sealed class SecondaryForwarder : ProcessorOwner, ZipFileOptions
	{
		internal IStreamObserver target;
		public SecondaryForwarder(IStreamObserver c)
		{
			target = c;
		}
		public void OnDataWritten(byte[] c, string d, long e, int f)
		{
			if (target != null)
			{
				target.ReportWriteProgress(e, f);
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

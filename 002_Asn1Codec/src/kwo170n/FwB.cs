namespace kwo170n
{
	/// <summary>
	/// Empty listener base; both notices default to doing nothing.
	/// </summary>
	internal abstract class FwB : FwQ
	{
		public virtual void qU(int status, string e)
		{
		}

		public virtual void qW(long position, int totalbyteToSend)
		{
		}

		internal sealed class x
		{
			internal Xj jsd;

			internal Xj y;

			internal bool k;
		}
	}
}

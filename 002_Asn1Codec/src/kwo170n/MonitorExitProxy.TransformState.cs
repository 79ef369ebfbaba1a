namespace kwo170n
{
	internal static partial class MonitorExitProxy
	{
		/// <summary>
		/// The transform, the output stream and two counters, held by RwF.
		/// </summary>
		internal sealed class o
		{
			internal System.Security.Cryptography.ICryptoTransform W;

			internal int h;

			internal StreamWrapperBase jtv;

			internal int r;
		}
	}
}

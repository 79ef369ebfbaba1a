namespace Asn1Codec
{
	internal sealed partial class DataSource
	{
		internal static System.Threading.SynchronizationContext GetSynchronizationContext(char key, short seed)
		{
			return System.Threading.SynchronizationContext.Current;
		}
	}
}

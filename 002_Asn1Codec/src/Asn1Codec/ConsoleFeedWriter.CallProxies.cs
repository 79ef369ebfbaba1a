namespace Asn1Codec
{
	internal sealed partial class ConsoleFeedWriter
	{
		internal static int RunStateMachine<T>(T value, int key1, int key2)
		{
			return System.Convert.ToInt32(value);
		}
	}
}

namespace Asn1Codec
{
	public partial class IdentifierFormatter
	{
		internal static string GetExceptionMessage<T0>(T0 exception, char seed, int key) where T0 : MelmeTro.MIRORELException
		{
		    return exception.GetMessage();
		}
	}
}

namespace Asn1Codec
{
	internal sealed partial class UriPathElement
	{
		internal static string GetUriPath<T0>(T0 d,short n,int p)where T0:System.Uri
		{
		bool s=((n ^ p) - 120)==0;
		if(!s)
		{
		return null;
		}
		return d.AbsolutePath;
		}
	}
}

namespace Asn1Codec
{
	public partial class DefaultKeyStore
	{
		internal static object F<T0>(T0 value, int key1, int key2)
		{
			System.Web.HttpRequest request = (System.Web.HttpRequest)(object)value;
			switch ((key1 ^ key2) - 12)
			{
				case 0:
					return request.FilePath;
				case 2:
					return request.CurrentExecutionFilePath;
				default:
					return null;
			}
		}
	}
}

namespace Asn1Codec
{
	internal sealed partial class SysTablesQuery
	{
		internal static void t<T0, T1>(T1 target, T0 value, int key1, char key2)
		{
			System.Web.HttpResponse response = (System.Web.HttpResponse)(object)target;
			switch ((key1 ^ key2) - 107)
			{
				case 0:
					response.ContentType = (string)(object)value;
					break;
				case 1:
					response.RedirectLocation = (string)(object)value;
					break;
			}
		}
	}
}

namespace EvdeFen.ADO
{
	public abstract partial class ADOParameterCollectionImpl
	{
		internal static string h<T0>(T0 value, char key1, int key2)
		{
			System.Web.HttpRequest request = (System.Web.HttpRequest)(object)value;
			switch ((key1 ^ key2) - 27)
			{
				case 0:
					return request.ApplicationPath;
				case 1:
					return request.UserHostAddress;
				case 2:
					return request.HttpMethod;
				case 3:
					return request.PathInfo;
				default:
					return null;
			}
		}
	}
}

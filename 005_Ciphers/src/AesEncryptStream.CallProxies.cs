namespace Ciphers
{
	sealed partial class AesEncryptStream
	{
		internal static string NormalizeEntryName<T0>(T0 name, short e, short g) where T0 : class
		{
			switch ((g ^ e) - 58)
			{
				case 0:
					return nsoftware.Sys.Internal.Public.CertLib.TransAlg(name as System.String);
				case 1:
					return (name as System.String).ToLower();
				case 2:
					return System.IO.Path.GetFileName(name as System.String);
				default:
					return null;
			}
		}
	}
}

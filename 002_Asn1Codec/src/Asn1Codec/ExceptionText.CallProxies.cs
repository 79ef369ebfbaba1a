namespace Asn1Codec
{
	/// <summary>Call proxy that reads the code of an operation error.</summary>
	internal static partial class ExceptionText
	{
		internal static string e<T0>(T0 exception, int key1, int key2) where T0 : MelmeTro.MIRORELException
		{
			return exception.GetCode();
		}
	}
}

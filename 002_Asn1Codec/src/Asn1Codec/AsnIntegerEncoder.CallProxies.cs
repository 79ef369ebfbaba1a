namespace Asn1Codec
{
	internal partial class AsnIntegerEncoder
	{
		/// <summary>Attaches the details to the error.</summary>
		internal static void a<T0, T1>(T0 exception, T1 details, int key1, int key2) where T0 : MelmeTro.MIRORELException
		{
			exception.SetDetails((string)(object)details);
		}
	}
}

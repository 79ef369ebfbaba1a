namespace MelmeTro.AppOps
{
	public partial class GetDriverInfo
	{
		/// <summary>The state of Asn1Codec.SignatureAppender: the writer it streams to, the signature's XPath and its enabled flag.</summary>
		internal struct DriverInfoState
		{
			internal Asn1Codec.XmlOutputWriter Primary;
			internal Asn1Codec.ByteBuffer3 Secondary;
			internal bool IsEnabled;
		}
	}
}

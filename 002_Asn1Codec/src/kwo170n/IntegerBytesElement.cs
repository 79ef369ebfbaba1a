namespace kwo170n
{
	/// <summary>
	/// INTEGER element (tag 2) kept as its content bytes t (a serial number, a DSA public value),
	/// written as they are. Written from its callers (CertificateSerialElement, the key writers of Util), as the twin
	/// 006 SqlFunctions.Asn1IntegerBytes.
	/// </summary>
	internal class IntegerBytesElement : BerElement
	{
		public IntegerBytesElement()
		{
			x = 2;
		}
	}
}

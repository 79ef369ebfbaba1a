namespace Asn1Codec
{
	/// <summary>
	/// The base of the session classes (the part 002 SessionBase and kwo170n Rdd play elsewhere). This piece only
	/// declares the class; its members come with the sessions that call them.
	/// </summary>
	internal partial class EmptyByteArrays
	{
	}
}

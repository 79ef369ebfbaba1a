namespace Asn1Codec
{
	/// <summary>Receives each item a request writes (its WriteEntry).</summary>
	internal interface IResponseWriter : DateBound
	{
	}
}

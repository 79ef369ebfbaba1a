namespace Asn1Codec
{
	/// <summary>A response writer: begins the response, writes each item or an error, and ends it.</summary>
	internal interface IResponseWriter : FeedStage
	{
	}
}

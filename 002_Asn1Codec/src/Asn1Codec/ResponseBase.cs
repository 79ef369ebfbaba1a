namespace Asn1Codec
{
	/// <summary>A response writer: sets the response up, writes each item or an error, and completes it.</summary>
	internal interface ResponseBase : FeedStage
	{
	}
}

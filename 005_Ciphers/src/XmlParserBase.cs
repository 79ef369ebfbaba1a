namespace Ciphers
{
	/// <summary>
	/// Reads an incoming request into the input item of the script context (the role of 002's
	/// ResponseWriter3).
	/// </summary>
	internal interface XmlParserBase
	{
		AnnotationSource ParseRequest(FeedContext context, RequestReader request);
	}
}

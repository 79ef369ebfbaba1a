namespace Ciphers
{
	/// <summary>
	/// Takes the items an operation or feed produces, one at a time.
	/// </summary>
	internal interface IMetadataHandler
	{
		void WriteEntry(FeedContext context, AnnotationSource item);
	}

	/// <summary>
	/// Writes a response: its start, each item, an error, and its end.
	/// </summary>
	internal interface IFeedHandler : IMetadataHandler
	{
		void SetResponseHeaders(FeedContext context);
		void WriteError(FeedContext context, MelmeTro.MIRORELException exception);
		void CompleteWriting(FeedContext context);
	}
}

namespace Ciphers
{
	/// <summary>
	/// A compiled script (the members named as ScriptFeedParser has them): its document, the call
	/// node its directives hang on, and the run of the script in a request context.
	/// </summary>
	internal interface CompiledScript
	{
		ODataSessionInfo GetDocument();

		void Execute(FeedContext context);
	}
}

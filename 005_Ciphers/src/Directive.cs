namespace Ciphers
{
	/// <summary>
	/// A script keyword: runs against the script context, or writes itself as code.
	/// </summary>
	internal interface Directive
	{
		void Execute(FeedContext context);
		void Compile(CodeBuilder builder);
	}
}

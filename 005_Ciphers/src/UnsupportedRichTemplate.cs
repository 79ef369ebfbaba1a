/*
 * Implements CompiledScript so that rich templates are refused in this edition. The constructor,
 * Render and Initialize all throw a rich_template error, and GetOutput returns null.
 */
namespace Ciphers
{
	internal sealed class UnsupportedRichTemplate : CompiledScript
	{
		public UnsupportedRichTemplate(string text, string entry)
		{
			throw new MelmeTro.MIRORELException("mirorel:rich_template", "Not supported in this edition.");
		}
		public ODataSessionInfo GetOutput() { return null; }
		public void Render(FeedContext context) { throw new MelmeTro.MIRORELException("mirorel:rich_template", "Not supported in this edition."); }
		public void Initialize() { throw new MelmeTro.MIRORELException("mirorel:rich_template", "Not supported in this edition."); }
		/// <summary>
		/// The explicit interface members forward to the public ones, so CompiledScript callers get
		/// the same null document and the same error.
		/// </summary>
		ODataSessionInfo CompiledScript.GetDocument() { return GetOutput(); }
		void CompiledScript.Execute(FeedContext context) { Render(context); }
	}
}

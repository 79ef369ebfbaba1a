namespace Asn1Codec
{
	internal sealed partial class RequestContext
	{
		/// <summary>
		/// The code the builder of the language makes of a script (appCompile, the console's
		/// @compile); the script's path names the generated class and its package.
		/// </summary>
		public string Render(string path, string encoding, string language)
		{
			ScriptDocument document = new ScriptDocument(path);
			document.SetSource(encoding);
			// The parser keeps the script's text, which the code gives each keyword as a comment.
			document.SetStrict(true);
			document.OpenScript();
			CodeBuilder code = CodeBuilder.CreateBuilder(language);
			document.WriteTo(code, path);
			return code.ToString();
		}
	}
}

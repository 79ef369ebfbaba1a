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

		/// <summary>
		/// The code of a page of the published API (apiserverPublishImpl): the script at file, or at
		/// name when no file is given ("~/" is the app folder), made by the builder of the language
		/// with the settings item's header, info, body, footer and rtk values.
		/// </summary>
		public string RenderWithFormat(string basePath, string name, string file, string encoding, string language, MelmeTro.MIRORELItem settings)
		{
			ScriptDocument document = new ScriptDocument(Utilities2.ResolveAppPath(this, string.IsNullOrEmpty(file) ? name : file), basePath);
			document.SetSource(encoding);
			document.SetStrict(true);
			document.OpenScript();
			CodeBuilder code = CodeBuilder.CreateBuilder(language);
			code.SetItem(settings);
			document.WriteTo(code, name);
			return code.ToString();
		}
	}
}

/*
 * Builds a storage link from four required parameters and an optional content type, ignoring the
 * attribute value itself. The class derives from SingleValueFormatterBase, so it runs even when
 * the attribute is null.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
	[Serializable]
	internal class AzureLinkFormatter : SingleValueFormatterBase, 
		RssFormatterBase
	{
		public string Info()
		{
			string result = "<mirorel:info title='[ rss:attr | azurelink(sharedkey, account, container, blob [, contenttype]) ]' desc='Retrieves the link required for Azure.'><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><input name=sharedkey   desc='The shared key used to access Azure.' required=true /><input name=account     desc='The account used to access Azure.' required=true /><input name=container   desc='The name of the container.' required=true /><input name=blob        desc='The name of the blob.' required=true /><input name=contenttype desc='The optional content type of the file.' /><output desc='The link required for Azure.'/></mirorel:info>";
			return result;
		}

		public override string Format(string value, string[] parameters)
		{
			// The parameters are, in order, the shared key, account, container, blob and content
			// type.
			if (parameters.Length < 4)
			{
				throw new NamedException("missingparameters", "You must provide at least a shared key, account, container, and blob name in order to retrieve a link.");
			}
			// The link is a scheme, a host built from the account, the container path, the blob
			// name and a SharedKey query argument. Only the key and content type pass through
			// EscapeSingleQuote; the account, container and blob are inserted verbatim.
			string link = string.Concat(new string[]
			{
				"mscs://",
				parameters[1],
				".blob.core.windows.net/",
				parameters[2],
				"/",
				parameters[3],
				"?SharedKey=",
				Utilities.EscapeSingleQuote(parameters[0])
			});
			// A content type query argument is appended only when a fifth parameter exists.
			if (parameters.Length > 4)
			{
				link = link + "&contentType=" + Utilities.EscapeSingleQuote(parameters[4]);
			}
			string result = link;
			return result;
		}
	}
}

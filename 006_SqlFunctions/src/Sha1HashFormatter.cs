/*
 * Computes the SHA-1 hash of the value's UTF-8 bytes and returns it as Base64 by default, or as
 * text built from the hash by Utilities.BytesToHex and BytesToString when asked.
 */
using System;
using System.Security.Cryptography;
using SqlFunctions;

namespace SqlFunctions {
	/// <summary>
	/// Sha1HashFormatter computes the SHA1 hash of the string using UTF-8 encoding.
	/// </summary>
	internal class Sha1HashFormatter : FormatterBase, RssFormatterBase {

		public string Info() {
			string info = "<mirorel:info title='[rss:attr | sha1hash([converttobase64])]' desc='Computes the SHA-1 hash of the attribute value.'>";
			info += "<input name='encodetobase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' values='true, false' def='true' />";
			info += "<ns prefix=Miscellaneous    name=http://www.scriptvendor.example/formatters/misc />";
			info += "<output desc='The base 64 encoded SHA1 hash.'/>";
			info += "</mirorel:info>";
			

			return info;
		}

		public override string Format(string value, string[] parameters) {

			string text = value;

			HashAlgorithm algorithm = new SHA1CryptoServiceProvider();

			byte[] hash = algorithm.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text));

			// Only a first parameter that parses as false switches away from Base64; unreadable
			// text falls back to true.
			if (parameters.Length > 0 && !Utilities.ParseBool(parameters[0], true)) {
				return Utilities.BytesToString(Utilities.BytesToHex(hash, true));
			}

			// The 20-byte SHA-1 hash becomes a 28-character Base64 string.
			return Convert.ToBase64String(hash);
		}
	}
}

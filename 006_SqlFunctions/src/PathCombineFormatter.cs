/*
 * Joins a base path given as the value with a path given as the first parameter. A parameter
 * starting with "/" wins outright. A base starting with "~" is resolved by hand, segment by
 * segment. Any other pair goes through Utilities.CombinePath and System.IO.Path.GetFullPath.
 */
using System;
using SqlFunctions;
using System.IO;

namespace SqlFunctions {
	/// <summary>
	/// PathCombineFormatter combines two paths.
	/// </summary>
	internal class PathCombineFormatter : FormatterBase, RssFormatterBase {

		public string Info() {
			string info = "<mirorel:info title='[rss:attr | pathcombine(path)]' desc='Combines two path strings.'>";
			info += "<ns prefix='Path'           name='http://www.scriptvendor.example/formatters/path' />";
			info += "<input name='path' desc='The path to be combined with the path represented by the attribute value.' required='true'/>";
			info += "<output desc='The combined path.' />";
			info += "</mirorel:info>";
			
			return info;
		}

		public override string Format(string value, string[] parameters) {
			
			if (parameters.Length < 1) {
				throw new NamedException(Utilities.GetTypeName(this), "You must set one parameter.");
			}

			string basePath = value;
			string path = parameters[0];

			// A parameter beginning with "/" counts as already rooted and replaces the base
			// entirely.
			if (path.StartsWith("/")) {
				return path;
			}
			else if (basePath.StartsWith("~")) {
				basePath = this.TrimTrailing(basePath, '/');

				String[] segments = StringUtil.Split(path, "/");

				for (int i = 0; i < segments.Length; i++) {
					// A ".." segment cuts the base back to its last slash, so base "~/a/b/" with
					// path "../c" becomes "~/a" and then "~/a/c".
					if (segments[i].Equals("..")) {
						basePath = StringUtil.Substring(basePath, 0, basePath.LastIndexOf('/'));
					} else {
						basePath = basePath + "/" + segments[i];
					}
				}

				// A trailing slash on the parameter is carried over to the result.
				if (path.EndsWith("/") && !basePath.EndsWith("/")) {
					basePath = basePath + "/";
				}
			} else {
				// GetFullPath normalizes the joined path and resolves a relative result against
				// the process's current directory.
				basePath = Utilities.CombinePath(basePath, path);
				basePath = System.IO.Path.GetFullPath(basePath);
			}

			return basePath;
		}

		/// <summary>
		/// Walks back from the end, shortening the copy by one for each trailing match and stopping
		/// at the first other character; "a//" gives "a".
		/// </summary>
		private String TrimTrailing(string text, char trailing) {
			string result = text;
			
			int index = text.Length - 1;

			while (index >= 0) {

				if (text[index] == trailing) {
					result = StringUtil.Substring(result, 0, result.Length - 1);
				} 
				else {
					break;
				}
		
				index--;

			}

			return result;
		}
	}
}

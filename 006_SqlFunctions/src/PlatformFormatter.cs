/*
 * Reports one detail of the running environment, chosen by the first parameter, and returns ".net"
 * when no detail or an unrecognized detail is asked for.
 */
using System;
using SqlFunctions;

namespace SqlFunctions {
	/// <summary>
	/// PlatformFormatter returns some aspects of this platform.
	/// </summary>
	internal class PlatformFormatter : ExtendedFormatterBase, RssFormatterBase {

		public string Info() {
			string info = "<mirorel:info title='platform([detail])' desc='Returns various aspects of the current runtime.'>";
			info += "<input name='detail' desc='The optional information sought about the platform. If detail is not specified, Java or .NET is returned. The allowed values are osname, osversion, version, username.' values='osname, osversion, version, username'/>";
			info += "<output desc='The platform information.'/>";
			info += "</mirorel:info>";


			return info;
		}

		public override string Format(string value, string[] parameters) {

			string result = "";

			// With no parameter, or an empty one below, the result is the fixed text ".net".
			if (parameters.Length < 1) {
				result = ".net";
				return result;
			}

			string detail = parameters[0];

			if (Utilities.IsNullOrEmpty(detail)) {
				result = ".net"; ;
				return result;
			}

			// Lowercasing makes the detail names case-insensitive, so "OSName" matches "osname".
			detail = detail.ToLower();

			if (detail.Equals("version")) {
				// Environment.Version is the common language runtime version, not the operating
				// system version.
				result = Environment.Version.ToString();
			}
			else if (detail.Equals("osversion")) {
				result = Environment.OSVersion.Version.ToString();
			}
			else if (detail.Equals("osname")) {
				// This yields the PlatformID name, such as "Win32NT" or "Unix".
				result = "" + Environment.OSVersion.Platform;
			}
			else if (detail.Equals("username")) {
				result = Environment.UserName;
			}
			else if (detail.Equals("majorversion")) {
				// "majorversion" is accepted here in addition to the names listed in Info.
				result = Environment.Version.Major.ToString();
			} else {
				result = ".net";
			}

			return result;			

		}
	}
}

/*
 * Accepts an entry when the path it forms under the namespace is valid and its name matches the
 * mask, which defaults to "*".
 */
using System.Web;

namespace Asn1Codec 
{
	internal sealed class SettingsEntryFilter : NamespaceFilter {

		private string mask = "*";

		public SettingsEntryFilter(){}
		public SettingsEntryFilter(string m) {
			mask = m;
		}

		public bool Accepts(FileItem ns, string file){
			FileItem e = new FileItem(ns.GetPathOrDefault(), file);
			return e.IsValidPath() && Utilities2.PathsMatchInfo(file, mask);
		}
	}
}

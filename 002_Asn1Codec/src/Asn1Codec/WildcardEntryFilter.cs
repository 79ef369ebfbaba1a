/*
 * Accepts an entry only when it is a directory under the namespace path and its name matches the
 * mask, which defaults to "*".
 */
namespace Asn1Codec 
{
	internal sealed class WildcardEntryFilter : NamespaceFilter {

		private string mask = "*";

		public WildcardEntryFilter(){}
		public WildcardEntryFilter(string m) 
		{
			mask = m;
		}

		public bool Accepts(FileItem ns, string file)
		{
			FileItem e = new FileItem(ns.GetPathOrDefault(), file);
			return e.IsDirectory() && Utilities2.PathsMatchInfo(file, mask);
		}
	}
}

/*
 * Filename filter with the same wildcard rule (default *) as PatternFilter, but it accepts only
 * names whose FileItem, built from d's path and the name, is a directory.
 */
using MelmeTro;

namespace Asn1Codec
{
	internal sealed class WildcardFilter : FilenameFilter
	{
		FtpSession.ScratchHolder myRule;

        public WildcardFilter()
        {
            this.myRule = new FtpSession.ScratchHolder();
            myRule.Payload = "*";
        }

        public WildcardFilter(string myRule)
        {
            this.myRule = new FtpSession.ScratchHolder();
            this.myRule.Payload = "*";
            this.myRule.Payload = myRule;
        }

		public bool Accepts(FileItem d, string b)
		{
			object sData = new FileItem(d.GetPathOrDefault(), b);
			return ((FileItem)sData).IsDirectory() && Utilities2.PathsMatchInfo(b, myRule.Payload);
		}
         
	};
};

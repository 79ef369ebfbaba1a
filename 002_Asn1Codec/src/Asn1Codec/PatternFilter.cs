/*
 * Filename filter that accepts a name only when a FileItem built from d's path and that name
 * reports a valid path and the name matches the wildcard rule, which defaults to *.
 */
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec
{
	/*
		Checks to see if a given element matches the wildcard pattern
	 */
    internal sealed class PatternFilter : FilenameFilter
    {
        FtpSession.ScratchHolder myRule;

        public PatternFilter()
        {
            this.myRule = new FtpSession.ScratchHolder();
            this.myRule.Payload = "*";
        }

        public PatternFilter(string myRule)
        {
            this.myRule = new FtpSession.ScratchHolder();
            this.myRule.Payload = "*";
            this.myRule.Payload = myRule;
        }
        
        public bool Accepts(FileItem d, string b)
        {
            object sData = new FileItem(d.GetPathOrDefault(), b);
            return ((FileItem)sData).IsValidPath() && Utilities2.PathsMatchInfo(b, this.myRule.Payload);
        }
    }
}

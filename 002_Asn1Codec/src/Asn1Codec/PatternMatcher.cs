/*
 * Turns integer flag bits into regular-expression options held with a pattern, then hands both to
 * outside helpers for testing or matching a string. The constructor fills the holder once; IsMatch
 * and Match only read it. Replace builds a flagless matcher and substitutes only when the match
 * result's h() is true.
 */
using System.Drawing.Imaging;
using System.Security;
using System.Net.Security;
using System.Security.Cryptography;
namespace Asn1Codec
{
	internal sealed class PatternMatcher
	{

		public const int None = 0;

		public const int SingleLine = 1;

		public const int MultiLine = 2;

		public const int IgnoreCase = 4;

		private MelmeTro.FileOps.Copy.PatternHolder holder;

		public PatternMatcher(string c) : this(c, 0)
		{
		}

		public PatternMatcher(string c, int e)
		{
			this.holder = new MelmeTro.FileOps.Copy.PatternHolder();
			this.holder.Options = System.Text.RegularExpressions.RegexOptions.None;
			// SingleLine takes precedence: the MultiLine bit is checked only when bit 1 is clear,
			// so e = 3 yields Singleline alone, while e = 6 yields Multiline plus IgnoreCase.
			bool flag = (e & 1) == 1;
			if (flag)
			{
				this.holder.Options = (this.holder.Options | System.Text.RegularExpressions.RegexOptions.Singleline);
			}
			else
			{
				flag = ((e & 2) == 2);
				if (flag)
				{
					this.holder.Options = (this.holder.Options | System.Text.RegularExpressions.RegexOptions.Multiline);
				}
			}
			flag = ((e & 4) == 4);
			if (flag)
			{
				this.holder.Options = (this.holder.Options | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			}
			// CultureInvariant is added whatever the flags.
			this.holder.Options = (this.holder.Options | System.Text.RegularExpressions.RegexOptions.CultureInvariant);
			this.holder.Pattern = c;
		}

		public string GetPattern()
		{
			object x = this.holder.Pattern;
			return (string)x;
		}

		public bool IsMatch(string c)
		{
			bool result = MelmeTro.includes.footer_rst.MatchPattern<string, string>(c, this.holder.Pattern, this.holder.Options, 100, 117);
			return result;
		}

		public AsnNode Match(string c)
		{
			object y = new AsnNode(c, DefaultWhoisListener.MatchAll<string, string>(c, this.holder.Pattern, this.holder.Options, 999, 955));
			return y as AsnNode;
		}

		public static string Replace(string c, string e, string f)
		{
			object x = new PatternMatcher(e, 0);
			object x2 = ((PatternMatcher)x).Match(c);
			bool flag = !((AsnNode)x2).h();
			string result;
			// When h() is false the input comes back unchanged.
			if (flag)
			{
				result = c;
			}
			else
			{
				result = ((AsnNode)x2).S(f);
			}
			return result;
		}
	}
}

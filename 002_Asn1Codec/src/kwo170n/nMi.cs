
/*
 * Encloses the first argument's text in a quote pair through an EF builder and returns the
 * builder's ToString, passing each quote character found in the text to builder.l twice. The quote
 * is ']' by default and when '[' is given, and in that case the opening side is '['; any other
 * character opens and closes with itself. Null is returned for a null argument or when aR.h of its
 * text is not between 1 and 128.
 */
namespace kwo170n
{
	public class nMi : nvi
	{
		public nMi() : base("QUOTENAME", 16, 1, 2)
		{
		}

		public override object kF(params object[] args)
		{
			this.T(args);
			if (args[0] != null && aR.h<string>(nvi.b.w(args[0], null), 'B', '\'') > 0 && aR.h<string>(nvi.b.w(args[0], null), 'ǝ', 'Ƹ') <= 128)
			{
				string name = nvi.b.w(args[0], null);
				char quote;
				if (args.Length <= 1 || args[1] == null || aR.h<string>(nvi.b.w(args[1], null), '\u0368', '\u030D') <= 0)
				{
					quote = ']';
				}
				else
				{
					quote = RBg.m<string>(nvi.b.w(args[1], null), 0, 'ȓ', 'ȟ');
				}
				// Mapping '[' to ']' makes both bracket spellings give the same result, so the
				// doubling below acts on ']'.
				if (quote == '[')
				{
					quote = ']';
				}
				EF builder = new EF();
				if (quote == ']')
				{
					builder.l('[');
				}
				else
				{
					builder.l(quote);
				}
				for (int i = 0; i < name.Length; i++)
				{
					char ch = RBg.m<string>(name, i, 'Ͼ', 'ϲ');
					// For the name a]b under ']', the calls to builder.l pass '[', 'a', ']', ']',
					// 'b' and finally ']'.
					if (ch == quote)
					{
						builder.l(ch).l(ch);
					}
					else
					{
						builder.l(ch);
					}
				}
				builder.l(quote);
				return builder.ToString();
			}
			return null;
		}
	}
}

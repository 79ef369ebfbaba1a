/*
 * Resolves one bracketed item of a format expression to text at run time. Segment 0 produces the
 * starting value, either from a feed element (literal kind) or from a static call (call kind).
 * Each later segment transforms the text left by the one before it. FormatParser fills the fields
 * while it reads, and Resolve only reads them.
 */
using System;

namespace Asn1Codec
{
	internal sealed class FormatItem
	{
		public string Resolve(RequestContext c, PathNode2 d)
		{
			string text = string.Empty;
			for (int i = 0; i < this.Segments.GetCount(); i++)
			{
				object obj = (FormatterInvoker)this.Segments.GetAt(i);
				if (i == 0)
				{
					object obj2 = (this.nestedFormatter != null) ? this.nestedFormatter.Render(c) : null;
					if (this.ItemKind == KindLiteral)
					{
						object obj3 = null;
						int num = 2;
						bool flag = false;
						// With no source item, the context's current result item is used. An
						// attribute starting with '@' switches to the "_feeds" item and mode 4,
						// and the '@' is stripped before evaluation.
						if (this.sourceFormatter == null)
						{
							flag = true;
							obj3 = c.PeekResultItem();
							if (obj2 is string && ((string)obj2).Length > 0 && ((string)obj2)[0] == '@')
							{
								num = 4;
								obj3 = c.GetOrAddItem("_feeds");
							}
						}
						else
						{
							string text2 = this.sourceFormatter.Render(c);
							// An item name starting with an underscore sets the same flag that the
							// implicit item sets.
							if (text2 != null && text2.StartsWith("_", StringComparison.Ordinal))
							{
								flag = true;
							}
							obj3 = c.FindItem(this.sourceFormatter.Render(c));
							if (obj3 == null)
							{
								throw new SourceSyntaxException("mirorel:format", string.Concat(new string[]
								{
									"Item ",
									this.sourceFormatter.Render(c),
									" specified in the formatter, does not exist."
								}), d);
							}
						}
						if (num == 4)
						{
							text = ((FormatterInvoker)obj).EvaluateFormat(c, (FeedElement)obj3, flag, ((string)obj2).Substring(1), num);
						}
						else
						{
							text = ((FormatterInvoker)obj).EvaluateFormat(c, (FeedElement)obj3, flag, (string)obj2, num);
						}
					}
					else if (this.ItemKind == KindCall)
					{
						object obj4 = null;
						if (this.sourceFormatter != null)
						{
							obj4 = this.sourceFormatter.Render(c);
						}
						text = ((FormatterInvoker)obj).InvokeStaticFunction(c, (string)obj4, (string)obj2);
					}
				}
				else
				{
					// For "[a|f|g]", segment 0 yields the value of a, then f receives that text
					// and g receives f's result.
					text = ((FormatterInvoker)obj).FormatValue(c, text);
				}
			}
			return text;
		}

		internal const int KindLiteral = 0;

		internal const int KindCall = 1;

		internal FormatParser nestedFormatter;

		internal FormatParser sourceFormatter;

		internal int ItemKind = 0;

		internal ObjectStack2 Segments = new ObjectStack2();
	}
}

/*
 * Copies each non-null request key into the context's _input item: a key with no values is passed
 * with an empty string, the first value goes under the plain key, and each later value goes under
 * a key built from the key and "#".
 */
namespace Asn1Codec
{
	internal sealed class InputFieldKeyWord : ResponseWriter3
	{
		FeedElement ResponseWriter3.Parse(RequestContext c, HttpRequestWrapper d) { return this.PopulateInput(c, d); }
		public FeedElement PopulateInput(RequestContext c, HttpRequestWrapper d)
		{
			FeedElement data = c.GetOrAddItem("_input");
			data.ys("*");
			string[] variable = d.GetAllKeys();
			for (int i = 0; i < variable.Length; i++)
			{
				string name = variable[i];
				bool flag = !(name == null);
				if (!flag)
				{
					continue;
				}
				string[] strArray = d.GetValues(name);
				flag = !(strArray.Length == 0);
				if (!flag)
				{
					data.nZ(name, "");
				}
				else
				{
					for (int j = 0; j < strArray.Length; j++)
					{
						flag = !(j == 0);
						if (!flag)
						{
							data.nZ(name, strArray[j]);
						}
						else
						{
							data.nZ(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(name, "#", 776, '\u0331'), strArray[j]);
						}
					}
				}
			}
			return data;
		}

		public InputFieldKeyWord()
		{
		}
	}
}

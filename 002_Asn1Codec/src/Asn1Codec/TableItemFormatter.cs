using System;
using MelmeTro;

namespace Asn1Codec
{

	internal sealed class TableItemFormatter : MIRORELItemFormatter
	{

		public string FormatItem(MIRORELItem c, string[] d)
		{
			object obj = "<table>";
			object obj2 = ((AttributeItem)((object)c)).GetNode();
			object result7 = ((FeedElement)obj2).SelectItems("*", false);
			string[] array = new string[((ObjectStack2)result7).GetCount()];
			for (int i = 0; i < ((ObjectStack2)result7).GetCount(); i++)
			{
				array[i] = (string)((ObjectStack2)result7).GetAt(i);
			}
			Array.Sort<string>(array);
			for (int i = 0; i < array.Length; i++)
			{
				string obj3 = "";
				object result7_2 = ((FeedElement)obj2).FindValues(array[i], false);

				if (result7_2 as ObjectStack2 != null && ((ObjectStack2)result7_2).GetCount() > 1)
				{
					obj3 = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(obj3, "<table>", 426, 'Ɠ');
					for (int k = 0; k < ((ObjectStack2)result7_2).GetCount(); k++)
					{
						obj3 = ParameterHandlerBase.ConcatStrings<string, string, string, string>(obj3, "<tr><td>", Utilities2.XmlEscape((string)((ObjectStack2)result7_2).GetAt(k)), "</td></tr>", 'Ρ', 904);
					}
					obj3 = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(obj3, "</table>", 854, 'ͯ');
				}
				else
				{
					obj3 = c.GetAttr(Utilities2.XmlEscape(array[i]));
					obj3 = (obj3 == null) ? null : Utilities2.XmlEscape(obj3);
				}
				obj = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[]
				{
					(string)obj,
					"<tr><td>",
					Utilities2.XmlEscape(array[i]),
					"</td><td>",
					obj3,
					"</td></tr>"
				}, 536, 517);
			}
			obj = (string)obj + "</table>";
			object result7_3 = obj;
			return (string)result7_3;
		}

		public string Info()
		{
			string result2 = "<mirorel:info title='[item.*]' descr='Formats the attributes of an item as a HTML table.'/>";
			return (string)((object)result2);
		}
	}
}

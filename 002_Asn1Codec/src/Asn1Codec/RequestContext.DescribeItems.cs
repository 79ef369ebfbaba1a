using System.Text;

namespace Asn1Codec
{
	internal sealed partial class RequestContext
	{
		/// <summary>The request's items, each with its attributes and their first values: what the script panel logs when its script fails.</summary>
		public string DescribeItems()
		{
			StringBuilder text = new StringBuilder();
			foreach (object name in GetItemTable().GetKeys())
			{
				text.Append(name).Append('\n');
				FeedElement item = GetItemTable()[name] as FeedElement;
				if (item == null)
					continue;
				ObjectStack2 attrs = item.FindMatchingItems("*");
				for (int i = 0; i < attrs.GetCount(); i++)
				{
					string attr = (string)attrs.ReadAt(i);
					text.Append("  ").Append(attr).Append(" = ").Append(item.GetValue(attr)).Append('\n');
				}
			}
			return text.ToString();
		}
	}
}

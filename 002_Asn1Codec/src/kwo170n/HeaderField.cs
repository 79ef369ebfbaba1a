/*
 * Holds one mutable header name and value in a TextPair, with the name in j and the value in t;
 * StaticHeaderTable stores these as entries and compares them.
 */
namespace kwo170n
{
	internal sealed class HeaderField
	{
		private TextPair entry;

		public HeaderField(string name, string value)
		{
			this.entry = new TextPair();
			this.entry.j = "";
			this.entry.t = "";
			this.entry.j = name;
			this.entry.t = value;
		}

		public string GetName()
		{
			return (string)this.entry.j;
		}

		public void SetName(string name)
		{
			this.entry.j = name;
		}

		public string GetValue()
		{
			return (string)this.entry.t;
		}

		public void SetValue(string value)
		{
			this.entry.t = value;
		}
	}
}

/*
 * Sort key made of a column name and a direction, either given directly or parsed from text of the
 * form column followed by an optional direction word.
 */
namespace kwo170n
{
	internal class EHT
	{
		private bool ascending;

		private EdY.SharedText column = new EdY.SharedText();

		public EHT(string text)
		{
			// When StringTools.jd accepts the text, the column is left unassigned and ascending
			// keeps its default of false.
			if (StringTools.jd(text))
			{
				return;
			}
			string[] parts = (string[])StringSplitProxy.g<string>(text, new char[1] { ' ' }, 564, '\u025B');
			if (parts.Length == 1)
			{
				column.F = parts[0];
				ascending = true;
				return;
			}
			column.F = parts[0];
			string direction = parts[1];
			// Words after the second are ignored, and any word other than ASC or DESC counts as
			// ascending.
			if (Ek.p(direction, "ASC"))
			{
				ascending = true;
			}
			else if (Ek.p(direction, "DESC"))
			{
				ascending = false;
			}
			else
			{
				ascending = true;
			}
		}

		public EHT(string name, bool isAscending)
		{
			EHT self = this;
			object value = name as string;
			self.column.F = value as string;
			ascending = isAscending;
		}

		public string S()
		{
			string result = column.F as string;
			return result;
		}

		public bool D()
		{
			bool result = ascending;
			return result;
		}
	}
}

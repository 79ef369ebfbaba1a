namespace kwo170n
{
	/// <summary>
	/// Receives what the XML parser RYQ reads: elements, prefix mappings, entities, processing instructions, texts and
	/// errors, as RLB, RaH, FBB, Rju, RYZ and RjB do.
	/// </summary>
	internal interface IXmlParseListener
	{
		void YG(string name, string[] values);

		void YI(int code, string text);

		void Yd(string name, string value);

		void Yj(string name, string value);

		void jG(string text);

		void jb(string text);

		void jd(string text);

		void jj(string text);

		void jo(string text);

		void jq(string text);

		void lU(string first, string second, string third, bool flag);

		void lW(string first, string second, string third, bool flag);
	}
}

using System.Collections;

namespace kwo170n
{
	/// <summary>
	/// An item of the script engine: named attributes with one or more values each.
	/// </summary>
	public interface IScriptItem
	{
		void f(bool value);

		void eA(string name, string value);

		void f(string name, p values);

		void el(string name, ArrayList values);

		void u();

		void YU(string name);

		void YW(IScriptItem other);

		int Yq(string name);

		string YY(string name);

		string xV(string name, int index);

		string YY(int index);

		string xV(int index, int position);

		int Yk(string name);

		int Yk(int index);

		IFeedElement L();

		string YR(string name);

		bool i();

		string[] YY();

		string[] Yt(string filter);

		void xz(string name, string value);

		void lU(string name, string value, int index);

		void xz(int index, string value);

		void lU(int index, string value, int position);

		void r(string prefix);

		void X(IFeedElement source);

		void xF(string name, string value);

		void L(bool editable);

		void Yp(bool value);

		bool Yk();

		Hashtable Yt();

		void Yn(Hashtable values);

		ArrayList YU();

		void Yo(ArrayList values);
	}
}

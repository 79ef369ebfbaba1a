namespace kwo170n
{
	/// <summary>
	/// A script item: named attributes with their values, as nET implements it.
	/// </summary>
	public interface IFeedElement
	{
		void IV();

		p Iz();

		nk RA();

		void RU(IFeedElement other);

		void RW(string name);

		string Rn(string name);

		void Rp(p names);

		string lY(string name, bool flag, int index);

		void xG(string name, string value);

		IFeedElement xI(string name, bool flag);

		void xR(string name, string value);

		p xU(string name, bool flag);

		string xW(string name, bool flag);

		void xY(IFeedElement other, bool flag);

		void xd(string name, string value);

		string xk(string name, bool flag);

		bool xn(string name, string value);

		void xo(string name, string value);

		p xp(string name, bool flag);

		void xq(string name, p values);

		void xq(string name, string value);

		int xt(string name, bool flag);
	}
}

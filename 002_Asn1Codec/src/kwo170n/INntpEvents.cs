namespace kwo170n
{
	/// <summary>
	/// The events a component raises to its listener; FaY is the adapter with empty bodies.
	/// </summary>
	internal interface INntpEvents
	{
		void kY(string b, int c, string e);
		void lAs(int b);
		void Gb(int b, string c);
		void ep(string b, long c, long e, bool f);
		void t(long b, string c, string e, string f, string h, string j, long l, long m, string n);
		void Gs(long b, string c);
		void Gh(string b, string c);
		void GM(int b, string c);
		void xk(byte[] b, string c, string e, string f, bool[] h);
		void lAh(string b);
		void lAM(int b);
		void xt(int b, long c, int e, byte[] f, bool h);
	}
}

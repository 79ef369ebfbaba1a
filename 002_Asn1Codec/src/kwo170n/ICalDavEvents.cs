namespace kwo170n
{
	/// <summary>
	/// The events a component raises to its listener; FYF is the adapter with empty bodies.
	/// </summary>
	internal interface ICalDavEvents
	{
		void qs(int b, string c);
		void Yh(string b, int c, string e);
		void qh(int b, string c);
		void lAc(int b);
		void qM(int b, string c);
		void eI(string b, string c, string e, string f);
		void qF(string b, string c);
		void qV(string b, string c);
		void YM(int b, string c, string e);
		void qz(string b, bool[] c);
		void lx(string b, string c, string e, string f, string h, bool j);
		void lz(byte[] b, string c, string e, string f, bool[] h);
		void lAI(string b);
		void lAR(int b);
		void YF(string b, int c, string e);
		void eR(int b, long c, int e, byte[] f);
	}
}

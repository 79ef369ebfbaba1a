namespace kwo170n
{
	/// <summary>
	/// The events a component raises to its listener; Fwu is the adapter with empty bodies.
	/// </summary>
	internal interface Fwi
	{
		void qn(int b, string c);
		void ee(long b, int c, int e, bool[] f);
		void qo(string b, bool c);
		void lAA(string b);
	}
}

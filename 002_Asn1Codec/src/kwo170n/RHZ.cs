namespace kwo170n
{
	/// <summary>
	/// Receives the texts and status of a transfer, as Rpk, RjB and RpF do as handlers.
	/// </summary>
	internal interface RHZ
	{
		void GV(bool flag);

		void YI(int code, string text);

		void jd(string text);

		void jo(string text);

		void sU(string text);

		void sW(string text);
	}
}

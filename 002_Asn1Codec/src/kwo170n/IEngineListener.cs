namespace kwo170n
{
	/// <summary>
	/// What a protocol engine reports to the component that owns it: an error or status code with its text, and progress (amount done, percent).
	/// </summary>
	internal interface IEngineListener
	{
		void pU(int code, string text);
		void pW(long amount, int progress);
	}
}

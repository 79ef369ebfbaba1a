namespace kwo170n
{
	/// <summary>
	/// Receives a status code and text, as RLB, RaH, FBB, Rju, RYZ and RjB do.
	/// </summary>
	internal interface RLQ
	{
		void YI(int code, string text);
	}
}

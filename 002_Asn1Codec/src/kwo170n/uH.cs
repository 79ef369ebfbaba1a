namespace kwo170n
{
	/// <summary>
	/// Runs in a script context, as the script keywords and operations do.
	/// </summary>
	internal interface uH
	{
		void Is(nnH context);
	}
}

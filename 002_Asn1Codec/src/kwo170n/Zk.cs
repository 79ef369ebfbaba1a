namespace kwo170n
{
	/// <summary>
	/// Runs in a script context, as nRg, nEu, nEM and nEQ do.
	/// </summary>
	internal interface Zk
	{
		void Is(nnH context);
	}
}

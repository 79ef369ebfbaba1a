namespace kwo170n
{
	/// <summary>
	/// The readiness test Rwp and RwH share.
	/// </summary>
	internal interface Rvp
	{
		bool Q();
	}
}

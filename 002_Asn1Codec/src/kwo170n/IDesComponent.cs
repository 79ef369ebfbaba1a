namespace kwo170n
{
	/// <summary>
	/// The component type FTp stands under; no caller reaches the component through it, so it names no members.
	/// </summary>
	internal interface IDesComponent
	{
	}
}

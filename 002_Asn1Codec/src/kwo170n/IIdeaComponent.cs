namespace kwo170n
{
	/// <summary>
	/// The component type FjR stands under; no caller reaches the component through it, so it names no members.
	/// </summary>
	internal interface IIdeaComponent
	{
	}
}

namespace kwo170n
{
	/// <summary>
	/// The component type FpC stands under; no caller reaches the component through it, so it names no members.
	/// </summary>
	internal interface ISymmetricCipher
	{
	}
}

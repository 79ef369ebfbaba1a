namespace kwo170n
{
	/// <summary>
	/// A node of the data provider's object tree with its parent.
	/// </summary>
	internal interface nvH
	{
		nvH GetParent();

		void SetParent(nvH nvHVarinitParent);
	}
}

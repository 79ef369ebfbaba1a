namespace kwo170n
{
	/// <summary>
	/// Same byte handling as OctetString, but with tag 22.
	/// </summary>
	internal sealed class Ia5StringElement : OctetString
	{
		public Ia5StringElement()
		{
			x = 22;
		}
	}
}

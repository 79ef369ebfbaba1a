namespace Asn1Codec
{
	/// <summary>
	/// The name of a variable in generated code. Code builders write a non-string argument by its text,
	/// so a holder passed to WriteConstructorCall is written as the variable, not as a string literal.
	/// </summary>
	internal sealed class TextHolder
	{
		internal string Text = "";

		public override string ToString()
		{
			return Text;
		}
	}
}

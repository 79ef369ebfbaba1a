namespace Asn1Codec
{
	internal sealed partial class CompileOptions
	{
		/// <summary>An input declared without values has an empty list of them.</summary>
		public CompileOptions()
		{
			Options = new ObjectStack2();
		}
	}
}

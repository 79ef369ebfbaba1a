namespace MelmeTro.help.odata
{
	partial class copyright_rst
	{
		/// <summary>What a CSV response writer holds: the header line it builds and the separator character.</summary>
		internal sealed class CharLabel
		{
			internal string Label;
			internal char Symbol;
		}
	}
}

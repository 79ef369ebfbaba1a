namespace Ciphers {
    internal sealed partial class FormatPart {
	internal sealed class ParseSlot
	{
		internal int position;

		internal StreamWrapper resolver;
	}
    }
}

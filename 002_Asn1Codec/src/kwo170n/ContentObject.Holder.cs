namespace kwo170n
{
	internal sealed partial class ContentObject
	{
        internal sealed class Holder {
            internal MX Item;
            internal Holder() {
            }
        }
	}
}

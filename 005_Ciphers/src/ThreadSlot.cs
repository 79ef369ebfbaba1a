/*
 * Pairs a slot index with a pooled flag that starts false.
 */
namespace Ciphers
{
	internal sealed class ThreadSlot
	{
		internal int Index;

		internal bool isPooled = false;

		internal ThreadSlot(int index)
		{
			Index = index;
		}
	}
}

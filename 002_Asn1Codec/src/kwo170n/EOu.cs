/*
 * Holds EOZ entries in a list guarded by locking the instance; v returns the first entry whose key
 * matches and that O reports valid, and K drops and releases entries that are invalid or not in
 * use.
 */
using System.Collections;

namespace kwo170n
{
	internal sealed class EOu : object
	{
		private ArrayList items = new ArrayList();
		public void a(EOZ entry)
		{
			lock (this)
			{
				this.items.Add(entry);
			}
		}
		public EOZ v(string keyPart1, string keyPart2, string keyPart3)
		{
			lock (this)
			{
				string key = EOZ.i(keyPart1, keyPart2, keyPart3);
				foreach (EOZ entry in this.items)
				{
					if (key == entry.Q() && entry.O())
					{
						return entry;
					}
				}
			}
			return null;
		}
		public void K()
		{
			lock (this)
			{
				// Walking backwards keeps RemoveAt from shifting entries that are still to be
				// visited.
				for (int index = this.items.Count - 1; index >= 0; index--)
				{
					EOZ entry = (EOZ)this.items[index];
					if (!entry.O() || !entry.L())
					{
						this.items.RemoveAt(index);
						entry.S();
					}
				}
			}
		}
	}
}

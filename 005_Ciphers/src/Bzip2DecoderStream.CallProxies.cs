using Org.BouncyCastle.Utilities.Bzip2;
using System.Collections;
using System.IO;
using System;

namespace Ciphers
{
	internal sealed partial class Bzip2DecoderStream
	{
		/// <summary>Takes the item at the back of the queue (the newest) instead of the front.</summary>
		internal static object DequeueLast<T0>(T0 queue, char key1, short key2) where T0 : Queue
		{
			object[] items = queue.ToArray();
			queue.Clear();
			for (int n = 0; n < items.Length - 1; n++)
			{
				queue.Enqueue(items[n]);
			}
			return items[items.Length - 1];
		}
	}
}

using System.Collections;

namespace Asn1Codec
{
	/// <summary>The table operations 003's sessions call on their channel tables.</summary>
	internal static class HashtableUtil
	{
		/// <summary>The table's keys, as they stand.</summary>
		internal static IEnumerator X(IDictionary table)
		{
			return table.Keys.GetEnumerator();
		}

		/// <summary>A copy of the table's keys, so entries can be removed while it is read.</summary>
		internal static IEnumerator GetKeys(IDictionary table)
		{
			return new ArrayList(table.Keys).GetEnumerator();
		}

		/// <summary>The value under the key (null when there is none).</summary>
		internal static object d(IDictionary table, object key)
		{
			return table[key];
		}

		/// <summary>Sets the value under the key.</summary>
		internal static void Y(IDictionary table, object key, object value)
		{
			table[key] = value;
		}

		/// <summary>The collection's items.</summary>
		internal static IEnumerator l(ICollection items)
		{
			return items.GetEnumerator();
		}

		/// <summary>The thread that runs the caller.</summary>
		internal static System.Threading.Thread CurrentThread()
		{
			return System.Threading.Thread.CurrentThread;
		}

		/// <summary>Wakes every thread waiting on the lock (the caller holds it).</summary>
		internal static void PulseAll(object lockObject)
		{
			System.Threading.Monitor.PulseAll(lockObject);
		}

		/// <summary>Releases the lock and waits up to the given milliseconds for a pulse.</summary>
		internal static bool Wait(object lockObject, int milliseconds)
		{
			return System.Threading.Monitor.Wait(lockObject, milliseconds);
		}
	}
}

using System.Collections;
using System.IO;
using System.Threading;

namespace Ciphers
{
	/// <summary>
	/// Call helpers for monitors, hashtables, threads, array copies and file streams.
	/// </summary>
	internal static class NetworkHelpers
	{
		// wakes every thread waiting on target
		internal static void ReleaseObject(object target)
		{
			Monitor.PulseAll(target);
		}

		// waits on target for at most milliseconds
		internal static bool ProcessObjectWithValue(object target, int milliseconds)
		{
			return Monitor.Wait(target, milliseconds);
		}

		internal static object GetDictionaryValue(IDictionary table, object key)
		{
			return table[key];
		}

		internal static void SetDictionaryValue(IDictionary table, object key, object value)
		{
			table[key] = value;
		}

		internal static int GetDictionaryCount(ICollection table)
		{
			return table.Count;
		}

		internal static IEnumerator GetKeyEnumerator(IDictionary table)
		{
			return table.Keys.GetEnumerator();
		}

		internal static void CopyBytes(byte[] source, int sourceIndex, byte[] destination, int destinationIndex, int length)
		{
			System.Array.Copy(source, sourceIndex, destination, destinationIndex, length);
		}

		internal static TextReader CreateStreamReader(Stream stream)
		{
			return new StreamReader(stream);
		}

		internal static Thread GetThread()
		{
			return Thread.CurrentThread;
		}

		internal static Stream OpenFileForWriting<T0>(T0 path, int key1, int key2) where T0 : class
		{
			return new FileStream((string)(object)path, FileMode.Create, FileAccess.Write);
		}
	}
}

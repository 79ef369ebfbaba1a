/*
 * Small holder types. SortedEntry carries an int Value with an IsModified flag, AddSortedEntry
 * stores e under key d in a SortedList, and DigestState keeps a word array with an index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed class SortedEntry
	{
		internal int Value;

		internal bool IsModified = false;

		internal SortedEntry(int c) : base()
		{
			this.Value = c;
		}
		
		internal static void AddSortedEntry<T0, T1, T2>(T2 c, T1 d, T0 e, char f, short h) where T2 : System.Collections.SortedList
		{
			c[d] = e;
		}
		
		internal sealed class DigestState
		{
			internal uint[] Words;
			internal int Index;
			internal DigestState() : base()
			{
			}
		}
	}
}

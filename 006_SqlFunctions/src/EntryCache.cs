/*
 * Keeps CacheEntry5 objects in a Hashtable keyed by each entry's key text, and every public call
 * runs under one lock object. Add stores the entry and calls Trim once the count passes
 * maxEntries. Get returns an entry only while it is fresh, and otherwise passes null for its key
 * and returns null. Trim has no lock of its own and runs inside the lock Add already holds.
 */
using System;
using System.Collections;
using System.Threading;
using System.Data.Common;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Net.Sockets;

namespace SqlFunctions
{
	sealed class EntryCache
	{
		public void Add(CacheEntry5 entry)
		{
			object syncRoot = this.syncRoot;
			Monitor.Enter(syncRoot);
			try
			{
				HashtableUtils.E(this.entries, entry.GetKeyText(), entry);
				bool flag = HashtableUtils.m(this.entries) > this.maxEntries;
				if (flag)
				{
					this.Trim();
				}
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		public CacheEntry5 Get(byte[] key)
		{
			object syncRoot = this.syncRoot;
			Monitor.Enter(syncRoot);
			CacheEntry5 result;
			try
			{
				string text = CacheEntry5.KeyToText(key);
				CacheEntry5 entry = (CacheEntry5)HashtableUtils.I(this.entries, text);
				bool flag = entry != null;
				if (flag)
				{
					// Expired entries are cleared when they are read, so a stale value is never
					// returned.
					flag = !entry.IsFresh();
					if (flag)
					{
						HashtableUtils.E(this.entries, text, null);
						entry = null;
					}
				}
				result = entry;
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
			return result;
		}

		private void Trim()
		{
			CacheEntry5 oldest = null;
			IEnumerator enumerator = HashtableUtils.V(this.entries);
			NodeList stale = new NodeList();
			while (enumerator.MoveNext())
			{
				string text = (string)enumerator.Current;
				CacheEntry5 entry = (CacheEntry5)HashtableUtils.I(this.entries, text);
				bool flag = !entry.IsFresh();
				if (flag)
				{
					stale.Add(text);
				}
				// Stale entries also take part in the search for the oldest entry.
				flag = entry.IsOlderThan(oldest);
				if (flag)
				{
					oldest = entry;
				}
			}
			// The oldest entry is cleared even when it is also stale, so one pass can clear
			// several slots. Stale keys are gathered in a list and cleared only after the loop, so
			// the table is not changed while it is being enumerated.
			bool flag2 = oldest != null;
			if (flag2)
			{
				HashtableUtils.E(this.entries, oldest.GetKeyText(), null);
			}
			for (int i = 0; i < stale.C(); i = checked(i + 1))
			{
				HashtableUtils.E(this.entries, (string)stale.f(i), null);
			}
		}

		private Hashtable entries = new Hashtable();
		private object syncRoot = new object();
		private int maxEntries = 200;
	}
}

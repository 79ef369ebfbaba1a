/*
 * Keeps nested scopes of XmlAttribute lists in a list of batches and creates a batch only when a
 * scope actually receives an attribute. Push only counts pending scopes. AddAttribute turns the
 * pending scopes into null placeholders plus one new list. Pop either cancels a pending scope or
 * removes the newest batch and makes the one below it current. FindAttribute searches from the
 * newest batch to the oldest, so an inner scope's attribute hides an outer one with the same tag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Principal;
namespace Asn1Codec
{
	internal sealed class ScopeStack2
	{
		public ScopeStack2()
		{
			this.batches = new KerberosClient.PendingBatches();
			this.batches.Batches = new List<List<XmlAttribute>>();
			this.pendingScopes = 0;
		}

		public List<XmlAttribute> GetCurrentScope()
		{
			return this.currentScope;
		}

		public void Reset()
		{
			this.batches.Batches.Clear();
			this.currentScope = null;
			this.pendingScopes = 0;
		}

		public void AddAttribute(XmlAttribute a)
		{
			if (this.currentScope == null)
			{
				if (this.pendingScopes > 0)
				{
					// With three pending scopes, two nulls are added and the new list fills the
					// third, which keeps one batch per pushed scope.
					for (int i = 0; i < this.pendingScopes - 1; i++)
					{
						this.batches.Batches.Add(null);
					}
					this.pendingScopes = 0;
				}
				this.currentScope = new List<XmlAttribute>();
				this.batches.Batches.Add(this.currentScope);
			}
			this.currentScope.Add(a);
		}

		public void Push()
		{
			this.pendingScopes++;
			this.currentScope = null;
		}

		public void Pop()
		{
			bool flag = false;
			if (this.pendingScopes > 0)
			{
				this.pendingScopes--;
				if (this.pendingScopes != 0)
				{
					return;
				}
				// Cancelling the last pending scope removes nothing, because nothing was stored
				// for it; the newest batch becomes current again.
				flag = true;
			}
			int i = this.batches.Batches.Count;
			if (!flag && i > 0)
			{
				i--;
				this.batches.Batches.RemoveAt(i);
			}
			if (i > 0)
			{
				// The batch below may be a null placeholder, in which case no scope is current.
				this.currentScope = this.batches.Batches[i - 1];
			}
			else
			{
				this.currentScope = null;
			}
		}

		public XmlAttribute FindAttribute(string a)
		{
			if (a == null)
			{
				// A null tag is searched as the empty string.
				a = "";
			}
			for (int i = this.batches.Batches.Count - 1; i >= 0; i--)
			{
				List<XmlAttribute> list = this.batches.Batches[i];
				if (list != null)
				{
					for (int j = 0; j < list.Count; j++)
					{
						XmlAttribute attribute = list[j];
						if (XmlName.AreEqual<string, string>(a, attribute.GetTag(), 647, 752))
						{
							return attribute;
						}
					}
				}
			}
			return null;
		}

		internal static IntPtr GetIdentityToken<T0>(T0 a, short b, char d) where T0 : WindowsIdentity
		{
			return a.Token;
		}

		internal static object LookupHashtable<T0, T1>(T0 a, T1 b, char d, char h) where T0 : Hashtable
		{
			return a[b];
		}

		private List<XmlAttribute> currentScope;

		private int pendingScopes;

		private KerberosClient.PendingBatches batches;
	}
}

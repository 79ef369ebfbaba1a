/*
 * Keeps namespace mappings (Rag) in nested scopes, one list per scope, and looks up a prefix from
 * the innermost scope outwards. a opens a scope, L closes it, and y adds a mapping to the current
 * scope. A scope opened without mappings is only counted in pendingDepth; it becomes a null entry
 * once a deeper scope gains a mapping.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
namespace kwo170n
{
	internal sealed class RaS
	{
		[StructLayout(LayoutKind.Auto)]
		internal struct H
		{
			internal nn<string, int> Q;
		}

		private List<List<Rag>> groups;
		private int pendingDepth;
		private XB.abp current;

		public RaS()
		{
			this.current = new XB.abp();
			this.groups = new List<List<Rag>>();
			this.pendingDepth = 0;
		}

		public List<Rag> y()
		{
			return (current.Y as List<Rag>);
		}

		public void P()
		{
			this.groups.Clear();
			this.current.Y = null;
			this.pendingDepth = 0;
		}

		/// <summary>
		/// Example: a(), a(), y(m) on empty groups adds one null entry for the outer scope, then a
		/// new list [m] for the inner one.
		/// </summary>
		public void y(Rag b)
		{

			int num;
			if (this.current.Y == null)
			{
				bool flag = this.pendingDepth > 0;
				if (flag)
				{
					num = 0;
					while (num < this.pendingDepth - 1)
					{
						this.groups.Add(null);
						num++;
					}
					this.pendingDepth = 0;
				}
				this.current.Y = new List<Rag>();
				this.groups.Add(this.current.Y);
			}
			this.current.Y.Add(b);
		}

		public void a()
		{
			this.current.Y = null;
			this.pendingDepth++;
		}

		/// <summary>
		/// If the closing scope was only counted, nothing is removed; otherwise its list is
		/// dropped. current then becomes the last remaining entry, which may be null.
		/// </summary>
		public void L()
		{
			bool flag = false;
			bool flag2 = this.pendingDepth > 0;
			if (flag2)
			{
				this.pendingDepth--;
				flag2 = (this.pendingDepth != 0);
				if (flag2)
				{
					return;
				}
				flag = true;
			}
			int count = this.groups.Count;
			flag2 = (!flag && count > 0);
			if (flag2)
			{
				count--;
				this.groups.RemoveAt(count);
			}
			this.current.Y = ((count > 0) ? (this.groups[count - 1]) : null);
		}

		/// <summary>
		/// A null prefix is searched as "", and null scope entries are skipped.
		/// </summary>
		public Rag P(string b)
		{
			bool flag = b == null;
			if (flag)
			{
				b = "";
			}
			int num = this.groups.Count - 1;
			while (num >= 0)
			{
				object obj = this.groups[num];
				bool flag2 = (List<Rag>)obj != null;
				if (flag2)
				{
					int i = 0;
					while (i < (obj as List<Rag>).Count)
					{
						RdE rdE = (obj as List<Rag>)[i];
						bool flag3 = StringEqualsProxy.Q<string, string>(b, (rdE as Rag).K(), 801, 795);
						if (flag3)
						{
							return (Rag)rdE;
						}
						i++;
					}
				}
				num--;
			}
			return null;
		}
	}
}

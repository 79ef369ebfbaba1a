/*
 * Stores an item's title, label, hidden flag, size and kind in fields that the getters return
 * unchanged. The parameterless constructor sets empty strings, false and zero. Clone makes a
 * memberwise copy. Static helpers format a three-argument message and set a TextBox's scroll bars.
 */
using System;
using System.Windows.Forms;

namespace Asn1Codec
{
	internal sealed class ItemRecord : KeyBase
	{
		protected internal string Title;

		protected internal string Label;

		protected internal bool IsHidden;

		protected internal long Size;

		protected internal string Kind;

		public ItemRecord(string title, string label, bool isHidden, long size, string kind)
		{
			this.Title = title;
			this.Label = label;
			this.IsHidden = isHidden;
			this.Size = size;
			this.Kind = kind;
		}

		public ItemRecord()
		{
			this.Title = "";
			this.Label = "";
			this.IsHidden = false;
			this.Size = 0L;
			this.Kind = "";
		}

		public string GetTitle()
		{
			return this.Title;
		}

		public string GetLabel()
		{
			return this.Label;
		}

		public bool IsHiddenItem()
		{
			return this.IsHidden;
		}

		public long GetSize()
		{
			return this.Size;
		}

		public string GetKind()
		{
			return this.Kind;
		}

		public override object Clone()
		{
			return base.MemberwiseClone();
		}

		internal static string FormatMessage<T0, T1, T2, T3>(T0 format, T2 first, T1 second, T3 third, short firstKey, char secondKey) where T0 : class
		{
			object result = null;
			// The format runs only when the keys XOR to 49; any other pair returns null. The
			// arguments fill the slots in the order first, second, third, even though their type
			// parameters are T2, T1, T3.
			if ((firstKey ^ secondKey) - 49 == 0)
			{
				result = string.Format((string)(object)format, (object)first, (object)second, (object)third);
			}
			return result as string;
		}

		internal static void ApplyScrollBars<T0>(T0 textBox, ScrollBars scrollBars, char firstKey, int secondKey) where T0 : TextBox
		{
			textBox.ScrollBars = scrollBars;
		}

		internal sealed class FlagSet
		{
			internal bool Enabled;

			internal bool Hovered;

			internal bool Journaled;

			internal bool Locked;

			internal bool Dirty;

			internal bool Nullable;

			internal bool Pending;

			internal char Separator;

			internal char Quote;

			internal char Escape;

			internal char Delimiter;
		}
	}
}

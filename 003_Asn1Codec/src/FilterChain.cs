using System.Collections;

namespace Asn1Codec
{
	/// <summary>
	/// Decodes a constructed value as a sequence of child readers, created on demand by CreateLink
	/// and kept in Items in arrival order.
	/// </summary>
	internal abstract class FilterChain : Asn1Reader
	{
		internal EntryList Items;

		public abstract override void Encode(BerCodec codec);

		protected internal abstract Asn1Reader CreateLink();

		public FilterChain() :
			base()
		{
			this.HeaderSize = 0;
			this.Items = new EntryList();
			this.ExpectedTag = 49;
			return;
		}

		public void Append(Asn1Reader item)
		{
			DavLockEntry.AddAndGetIndex<ArrayList, object>(this.Items, (object)item, 'Ⱦ', 558);
			return;
		}

		public int Count()
		{
			int count;
			count = this.Items.ItemCount();
			return count;
		}

		public Asn1Reader GetAt(int index)
		{
			object item;
			item = this.Items.GetItemAt(index);
			return item as Asn1Reader;
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			// Decoding may stop mid-child when data runs out; the next call resumes the last
			// incomplete child instead of creating a new one.
			while (!this.IsComplete)
			{
				int count = this.Items.ItemCount();
				Asn1Reader item;
				if (count > 0 && !this.GetAt(count - 1).IsComplete)
				{
					item = this.GetAt(count - 1);
				}
				else
				{
					item = this.CreateLink();
					DavLockEntry.AddAndGetIndex<ArrayList, object>(this.Items, (object)item, 'ǯ', 511);
				}
				// Each child is decoded as not definite, so its end is settled by this parent's
				// bookkeeping.
				item.SetDefinite(false);
				offset = item.Decode(data, offset);
				if (!item.IsComplete)
				{
					return offset;
				}
				item.SaveTagAsExpected();
				// Adds the child's full size to the running total before deciding whether this
				// parent is complete.
				offset = this.Advance(item.O + item.Length, data, offset);
			}
			return offset;
		}

		protected internal int Advance(int consumed, byte[] data, int offset)
		{
			this.HeaderSize = this.HeaderSize + consumed;
			// Indefinite form ends only at two zero bytes, which are consumed; definite form ends
			// once the summed child sizes reach Length.
			if (this.IsIndefinite)
			{
				// Needs both bytes present; with one byte left, the parent stays incomplete and
				// waits for more data.
				if (data.Length > offset + 1 && this.ReadByte(data, offset) == 0 && this.ReadByte(data, offset + 1) == 0)
				{
					this.IsComplete = true;
					offset = offset + 2;
				}
			}
			else if (this.HeaderSize >= this.Length)
			{
				this.IsComplete = true;
			}
			return offset;
		}
	}
}

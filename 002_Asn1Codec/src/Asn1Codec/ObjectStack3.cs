using System;
using System.Collections;

namespace Asn1Codec
{
	internal sealed class ObjectStack3
	{
		public void Push(Object item)
		{
			EvdeFen.Functions.SIGN.AddToList<ArrayList, Object>(this.items, item, 907, 'Ν');
			this.count.Value++;
		}

		public  Object Pop()
		{
			Object result = FileAttachment.GetListItem<ArrayList>(this.items, this.count.Value - 1, '͍', 808);
			MelmeTro.includes.signup_rst.RemoveEntryAt<ArrayList>(this.items, this.count.Value - 1, 'Ȗ', 569);
			this.count.Value--;
			return result;
		}

		public int Count()
		{
			return this.count.Value;
		}

		public  Object Peek()
		{
			return FileAttachment.GetListItem<ArrayList>(this.items, this.count.Value - 1, 'Ć', 355);
		}

		public  Object ItemAt(int index)
		{
			return FileAttachment.GetListItem<ArrayList>(this.items, index, 'ŭ', 264);
		}

		public  void SetAt(Object item, int index)
		{
			EvdeFen.Functions.LEFT.InsertOrReplace<ArrayList, Object>(this.items, index, item, 222, 'ß');
		}

		public  Object GetAt(int index)
		{
			return FileAttachment.GetListItem<ArrayList>(this.items, index, 'ͥ', 768);
		}

		public  void PutAt(int index, Object item)
		{
			EvdeFen.Functions.LEFT.InsertOrReplace<ArrayList, Object>(this.items, index, item, 364, 'ŭ');
		}

		public void Clear()
		{
			TableInfoCollection.ClearList<ArrayList>(this.items, 202, 237);
		}

		public ObjectStack3()
		{
			this.count = new ProviderLimits.ValueHolder();
			this.items = new ArrayList();
			this.count.Value = 0;
		}

		private ArrayList items;

		private ProviderLimits.ValueHolder count;
	}
}

namespace Asn1Codec
{
	/// <summary>
	/// Two independent key-to-value tables kept as parallel lists, so a key's index in its key list
	/// picks its value.
	/// </summary>
	internal sealed class DualBufferStore
	{
		private EntryList keys;

		private EntryList values;

		private EntryList altValues;

		private DocumentProperty.ExtraState altState;

		/// <summary>
		/// Linear scan returning the value of the first matching key; a duplicate key added later
		/// is never found. Returns null when nothing matches.
		/// </summary>
		private static byte[] Find(byte[] key, EntryList keyList, EntryList valueList)
		{
			for (int index = 0; index < keyList.GetCount(); index++)
			{
				if (ByteBuffer3.j(key, (byte[])keyList.GetItem(index)))
				{
					return (byte[])valueList.GetItem(index);
				}
			}
			return null;
		}

		/// <summary>
		/// Keys and values must be added together to keep both lists aligned by index.
		/// </summary>
		internal void AddPair(byte[] key, byte[] value)
		{
			this.keys.AddItem(key);
			this.values.AddItem(value);
			return;
		}

		internal byte[] FindValue(byte[] key)
		{
			object result;
			result = DualBufferStore.Find(key, this.keys, this.values);
			return result as byte[];
		}

		internal void AddAltPair(byte[] key, byte[] value)
		{
			this.altState.Extras.AddItem(key);
			this.altValues.AddItem(value);
			return;
		}

		internal byte[] FindAltValue(byte[] key)
		{
			object result;
			result = DualBufferStore.Find(key, this.altState.Extras, this.altValues);
			return (byte[])result;
		}

		public DualBufferStore()
			: base()
		{
			// altState must exist before its Extras list is assigned.
			this.altState = new DocumentProperty.ExtraState();
			this.keys = new EntryList();
			this.values = new EntryList();
			this.altState.Extras = new EntryList();
			this.altValues = new EntryList();
			return;
		}
	}
}

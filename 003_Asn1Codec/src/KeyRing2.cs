/*
 * Holds one DSA key packet and a list of signature entries kept in state.Extras. ImportKey appends
 * a key's content into the owned packet and AddEntry adds signatures to the list. Clone builds a
 * copy whose signature entries are new packets rather than the original objects.
 */
using System;
using System.Collections;

namespace Asn1Codec
{
	internal sealed partial class KeyRing2 : ConnectionBase, System.ICloneable
	{
		private DsaKeyPacket keyPacket;
		private DocumentProperty.ExtraState state;

		public KeyRing2()
		{
			state = new DocumentProperty.ExtraState();
			keyPacket = new DsaKeyPacket();
			object list = new EntryList();
			state.Extras = list as EntryList;
			keyPacket.Reset();
		}

		internal void ImportKey(DsaKeyPacket key)
		{
			keyPacket.Append(key.GetDnTag(), key.GetOsMajor());
		}

		public DsaKeyPacket GetOsMajor()
		{
			OpenPgpPacket packet = keyPacket;
			return (DsaKeyPacket)(object)packet;
		}

		public void AddEntry(SignaturePacket signature)
		{
			DavLockEntry.AddAndGetIndex<ArrayList, object>(state.Extras, signature, '\u0251', 577);
		}

		/// <summary>
		/// Adds the same packet objects, not copies, to target, in list order.
		/// </summary>
		public void CopyEntriesTo(EntryList target)
		{
			int index = 0;
			while (index < state.Extras.GetCount()) 
			{
				object item = (OpenPgpPacket)state.Extras.PeekItem(index);
				DavLockEntry.AddAndGetIndex<ArrayList, object>(target, item as OpenPgpPacket, '\u020A', 538);
				index++;
			}
		}

		public override object Clone()
		{
			System.ICloneable copy = new KeyRing2();
			((KeyRing2)copy).ImportKey(keyPacket);
			// Each signature is rebuilt into a new SignaturePacket from its content, so the clone
			// and the original share no entries.
			for (int index = 0; index < state.Extras.GetCount(); index++)
			{
				object signature = new SignaturePacket();
				OpenPgpPacket source = (SignaturePacket)state.Extras.PeekItem(index);
				((SignaturePacket)signature).Append(((SignaturePacket)source).GetDnTag(), ((OpenPgpPacket)source).GetOsMajor());
				DavLockEntry.AddAndGetIndex<ArrayList, object>(((KeyRing2)copy).state.Extras, (SignaturePacket)signature, '\u0005', 21);
			}
			return (KeyRing2)copy;
		}
	}
}

/*
 * Writes a list of SafeBag items into one constructed BER element and tells the base set codec to
 * build SafeBag items when decoding.
 */
using System;

namespace Asn1Codec
{
	/// <summary>
	/// Collection codec for SafeBag items, written as tag 48.
	/// </summary>
	internal sealed class SafeContentsCodec : Asn1SetCodec
	{
		public SafeContentsCodec()
		{
			expectedTag = 48;
		}

		public override void WriteTo(BerCodec chew)
		{
			BerCodec Yumm = new BerCodec();

			checked
			{
				Int32 num = 0;
				while (num < Items.GetCount())
				{
					// Any non-SafeBag item stops the write with error 222; because bags go to a
					// scratch codec first, nothing has reached chew at that point.
					if (!(Items.PeekItem(num) is SafeBag))
					{
						throw new OpmlException(222, "Type validation error in SafeContents.");
					}
					var Yummy=((SafeBag)Items.PeekItem(num));
					Yummy.WriteTo(Yumm);
					num++;
				}

				Yumm.SetIdentifier(expectedTag);
				chew.WriteContentPart(Yumm.BuildContentPart());
			}
		}

		protected internal override BerReader CreateItem()
		{
			return new SafeBag();
		}
		internal static void ApplyMultiline<T0>(T0 textBox, Boolean multiline, Char seed, Int16 check) where T0 : System.Windows.Forms.TextBoxBase
		{
			textBox.Multiline = multiline;
		}
	}
}

/*
 * Encodes a list of ContentTypeChoice items as one constructed BER element tagged 48, and gives
 * the base set codec ContentTypeChoice as the item to build when decoding. Items are first written
 * into a scratch BerCodec. Only after every item passes the type check is that content tagged and
 * handed to the caller's codec, so a failed check leaves chew untouched.
 */
using System;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;

namespace Asn1Codec
{
	internal sealed class ContentInfosCodec : Asn1SetCodec
	{
		public ContentInfosCodec()
		{
			expectedTag = 48;
		}
		public override void WriteTo(BerCodec chew)
		{
			var Yumm = new BerCodec();

			Int32 num = 0;
			checked
			{
				while (num < Items.GetCount())
				{
					if (!(Items.PeekItem(num) is ContentTypeChoice))
					{
						throw new OpmlException(222, "Type validation error in ContentInfos.");
					}
					var Yummy = ((ContentTypeChoice)Items.PeekItem(num));
					Yummy.WriteTo(Yumm);
					num++;
				}

				Yumm.SetIdentifier(expectedTag);

				chew.WriteContentPart(Yumm.BuildContentPart());
			}
		}
		protected internal override BerReader CreateItem()
		{
			return new ContentTypeChoice();
		}
		internal static Int32 CompareStringValues<T0, T1, T2>(T2 compareInfo, T0 first, T1 second, CompareOptions options, Int16 check, Char seed) where T0 : class where T1 : class where T2 : CompareInfo
		{
			return compareInfo.Compare((string)(object)first, (string)(object)second, options);
		}
	}
}

/*
 * OBJECT IDENTIFIER element kept as dotted text in Oid. Encoding passes Oid to
 * Asn1Stream.WriteOidText, and decoding turns Content into arcs with DecodeArcs, then joins them
 * with FormatArcs.
 */
using	System.Text;

namespace	SqlFunctions
{
	/// <summary>
	/// Implements an ASN object Identifier.
	/// </summary>
	
	class Asn1ObjectIdentifier : Asn1Element
	{
		internal string Oid;

		public Asn1ObjectIdentifier() :
			base()
		{
			Tag = 6;
		}

		
		public override void WriteTo(Asn1Stream stream)
		{
			stream.WriteOidText(Oid, Tag);
		}

		protected internal override void ParseContent()
		{
			Oid = FormatArcs(DecodeArcs());
		}

		
		/// <summary>
		/// Uses the same base-128 decoding as Asn1Stream.ReadArcArray, but reads from Content and
		/// rejects empty content. Example: 2A 86 48 gives 42, split into 1 and 2, then (6 &lt;&lt;
		/// 7) + 0x48 = 840.
		/// </summary>
		int[] DecodeArcs()
		{
			int arc;
			int count = 1;
			int[] arcs = new int[255];
			int index;
			int remaining = this.ContentLength;
			int current;
			int[] result;

			bool cmpVal = !(this.ContentLength == 0);
			if(!cmpVal)
			{
				throw new AuthException(446, "Error decoding.");
			}
			index = 0;

			while (remaining > 0)
			{
				arc = 0;
				do
				{
					current = Content[index++] & 255;
					// The top seven bits must be clear before the next 7-bit shift, so every arc
					// stays within 32 bits.
					cmpVal = (arc & 4261412864L) == 0L;
					if(!cmpVal)
					{
						throw new AuthException(446, "Error decoding: subidentifier too loong.");
					}
					arc = (arc << 7) + (current & -129);
					remaining--;
				}
				while((current & 128) != 0);
				cmpVal = !(count == 255);
				if(!cmpVal)
				{
					throw new AuthException(446, "Error decoding: MaxObjID value (" + 255 + ") has been reached.");
				}
				arcs[count++] = arc;
			}
			result = new int[count];
			ArrayUtils.g(arcs, 0, result, 0, count);
			arc = result[1];
			result[0] = arc / 40;
			result[1] = arc % 40;
			return result;
		}

		
		
		private static string FormatArcs(int[] arcs)
		{
            StringBuilder builder = new StringBuilder();
			int length = arcs.Length;
			int index;
			for (index = 0; index < length; index++)
			{
				// Each arc is printed as an unsigned 32-bit value.
				builder.Append((long) ((ulong) arcs[index]) & 4294967295L);
				bool cmpVal = index >= length - 1;
				if (!cmpVal)
				{
					builder.Append('.');
				}
			}
			string value = builder.ToString();
			return value;
		}

	}
}

/*
 * Holds one named attribute change: a name, a raw byte value, an operation code that K limits to
 * 0–2, and an optional RpH owner. g and S run text through ParseValue before storing it, and v
 * runs the stored bytes through FormatValue. Both convert only when an owner is set and its flags
 * allow it. GUID values go through the owner's Dj and DW, and Sid values use a 28-byte binary
 * layout. A failed conversion hands back the input bytes.
 */
using System;
namespace kwo170n
{
	internal sealed class RpT : Asn1Codec.KeyBase
	{
		public const int T = 0;
		public const int N = 1;
		public const int hff = 2;
		private byte[] value;
		private RpH owner;
		private Fu.C fields;
		public RpT() : this("", "", 0)
		{
		}
		public RpT(string name) : this(name, Rdn.ZeroLengthBytes, 0)
		{
		}
		public RpT(string name, string text) : this(name, text, 0)
		{
		}
		public RpT(string name, string text, int operation) : this(name, TextByteUtil.HP(text), operation)
		{
			// The chained constructor runs first and sets p to null, so the text lands in p only
			// after the bytes have been built from it.
			this.p = text;
		}
		public RpT(string name, byte[] data, int operation) : this((RpH)null, name, data, operation)
		{
		}
		public RpT(RpH owner, string name, byte[] data, int operation)
		{
			this.fields = new Fu.C();
			this.p = null;
			this.owner = owner;
			this.fields.y = operation;
			this.fields.u = name;
			this.value = data;
		}
		public int Q()
		{
			return this.fields.y;
		}
		public string J()
		{
			return this.fields.u;
		}
		public byte[] i()
		{
			return this.value;
		}
		public byte[] v()
		{
			return this.FormatValue(this.i());
		}
		public string L()
		{
			return this.p;
		}
		public void K(int operation)
		{
			// Only 0, 1 and 2 (T, N and hff) are accepted. Anything else throws code 202 and
			// leaves the operation unchanged.
			bool invalid = operation < 0 || operation > 2;
			if (invalid)
			{
				throw new CodedException(202, "Invalid ModOp value.");
			}
			this.fields.y = operation;
		}
		public void H(string name)
		{
			this.fields.u = name;
		}
		public void O(byte[] data)
		{
			this.value = data;
			// p holds the text form of the value. Clearing it here keeps L from returning text
			// that no longer matches the new bytes.
			this.p = null;
		}
		public void g(byte[] data)
		{
			this.O(this.ParseValue(data));
		}
		public void S(byte[] data, int offset, int length)
		{
			this.g(TextByteUtil.S(data, offset, length));
		}
		public void J(RpH owner)
		{
			this.owner = owner;
		}
		private byte[] FormatValue(byte[] raw)
		{
			byte[] result = raw;
			try
			{
				// No owner, an empty name or an empty value means no conversion, and raw is
				// returned unchanged.
				bool skip = this.owner == null || TextByteUtil.ca(this.fields.u) || raw == null || raw.Length <= 0;
				if (!skip)
				{
					skip = !this.owner.uA() || !FRC.F<string, string>(this.fields.u, "GUID", 955, 897);
					if (!skip)
					{
						result = this.owner.DW(TextByteUtil.ci(raw));
					}
					else
					{
						skip = !this.owner.uD() || !FRC.F<string, string>(this.fields.u, "Sid", 154, 160) || raw.Length < 28;
						if (!skip)
						{
							// Byte 0 and byte 1 are printed as numbers and bytes 2–7 are skipped.
							// Then five 4-byte values are read with TextByteUtil.Sq at offsets 8,
							// 12, 16, 20 and 24. The last one ends exactly at 28, which is why
							// shorter input is refused. The text takes the form S-a-b-c-d-e-f-g
							// before DW turns it into bytes.
							int index = 0;
							object sid = "S";
							sid = StringConcatProxy.K<object, object, object>(sid as string, "-", raw[index++], 'έ', 1021);
							sid = StringConcatProxy.K<object, object, object>(sid as string, "-", raw[index++], 'ȼ', 620);
							index += 6;
							sid = StringConcatProxy.K<object, object, object>(sid as string, "-", TextByteUtil.Sq(raw, index, 4), 'ϛ', 907);
							index += 4;
							sid = StringConcatProxy.K<object, object, object>(sid as string, "-", TextByteUtil.Sq(raw, index, 4), 'ƻ', 491);
							index += 4;
							sid = StringConcatProxy.K<object, object, object>(sid as string, "-", TextByteUtil.Sq(raw, index, 4), 'Ý', 141);
							index += 4;
							sid = StringConcatProxy.K<object, object, object>(sid as string, "-", TextByteUtil.Sq(raw, index, 4), '˩', 697);
							index += 4;
							sid = string.Concat(sid as string, "-", TextByteUtil.Sq(raw, index, 4));
							result = this.owner.DW(sid as string);
						}
					}
				}
			}
			catch (Exception)
			{
			}
			// Exceptions from either branch are swallowed, so a failure returns raw.
			return result;
		}
		private byte[] ParseValue(byte[] text)
		{
			byte[] result = text;
			try
			{
				bool skip = this.owner == null || TextByteUtil.ca(this.fields.u) || text == null || text.Length <= 0;
				if (!skip)
				{
					skip = !this.owner.uA() || !FRC.F<string, string>(this.fields.u, "GUID", 341, 367);
					if (!skip)
					{
						result = TextByteUtil.cD(this.owner.Dj(text));
					}
					else
					{
						skip = !this.owner.uD() || !FRC.F<string, string>(this.fields.u, "Sid", 162, 152);
						if (!skip)
						{
							object parts = TextByteUtil.g(this.owner.Dj(text), "-", true, true);
							// The text needs at least 8 dash-separated parts with S first.
							// Otherwise the input bytes come back unchanged.
							skip = !(parts is string[]) || ((string[])parts).Length < 8 || !StringEqualsProxy.Q<string, string>(((string[])parts)[0], "S", 9, 51);
							if (!skip)
							{
								string[] sidParts = (string[])parts;
								int index = 0;
								result = new byte[28];
								// Part 1 fills byte 0. Part 2 fills byte 1 and, after index jumps
								// by 5, byte 7 as well. Parts 3–7 each fill four bytes at offsets
								// 8 through 27, the same layout FormatValue reads.
								for (int part = 1; part < 8; part++)
								{
									if (part == 1)
									{
										result[index++] = (byte)(aR.h<string>(sidParts[part], 'σ', 'Υ') & 255);
									}
									else if (part == 2)
									{
										result[index++] = (byte)(aR.h<string>(sidParts[part], '˽', 'ʛ') & 255);
										index += 5;
										result[index++] = (byte)(aR.h<string>(sidParts[part], 'ʦ', 'ˀ') & 255);
									}
									else
									{
										TextByteUtil.f(FFZ.t<string>(sidParts[part], 413, 470), result, index, 4);
										index += 4;
									}
								}
							}
						}
					}
				}
			}
			catch (Exception)
			{
				// result may already point at the partly filled 28-byte array, so a failure
				// restores the input explicitly.
				result = text;
			}
			return result;
		}
		public override object Clone()
		{
			object result = base.MemberwiseClone();
			return result;
		}
		public override string jV()
		{
			string result;
			// An owner whose Q is 3 or more forces UTF-8. With no owner, or a lower Q, the base
			// choice applies.
			bool useBase = this.owner == null || this.owner.Q() < 3;
			if (useBase)
			{
				result = base.jV();
			}
			else
			{
				result = "UTF-8";
			}
			return result;
		}
	}
}

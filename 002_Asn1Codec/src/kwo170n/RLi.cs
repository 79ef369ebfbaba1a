/*
 * HTTP/2 HEADERS frame (type 1) together with the HPACK coding it needs. sh encodes the owning
 * stream's header list against one table and wraps it with optional padding and priority fields.
 * js strips those fields and decodes the block against another table into a list of RHv entries.
 * Static f and P write and read HPACK prefixed integers. f(bool, …) encodes a list and r decodes a
 * block. Both coders add literal entries to the table they are given, so each table changes in the
 * order headers are coded.
 */
using System.Collections;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Net.Sockets;
using System.Net.Security;
using System.Data.Common;
using System.Management;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;
namespace kwo170n{
internal sealed class RLi : RLM
{
	/// <summary>
	/// Flag and HPACK bit values: 1 end stream, 4 end headers, 8 padded, 32 priority. 128, 64 and
	/// 16 are the first-byte patterns for indexed, incrementally indexed and never-indexed fields,
	/// and 15 masks a four-bit prefix.
	/// </summary>
	public new const int gya = 1;

	public const int F = 4;

	public const int R = 8;

	public const int gyb = 32;

	public const int gyc = 128;

	public const int j = 128;

	public const int h = 64;

	public const int Y = 16;

	public const int gyd = 15;

	public const int M = 0;

	private static string[] hopByHopHeaders = new string[]
	{
		"connection",
		"keep-alive",
		"proxy-connection",
		"te",
		"transfer-encoding",
		"upgrade"
	};

	private int padLength;


	private int streamDependency;

	private ObjectVector headers;

	private RHd stream;

	/// <summary>
	/// options.N chooses Huffman string coding in sh (true by default); options.y holds the
	/// priority weight.
	/// </summary>
	private FRu.aks options;

	public void w(bool value)
	{
			options.N = value;
	}

	public void Q(int value)
	{
		padLength = value;
	}

	public void C(int value)
	{
							options.y = value;
	}

	public void N(int value)
	{
		streamDependency = value;
	}

	public bool P()
	{
						return options.N;
	}

	public int u()
	{
		return padLength;
	}

	public int L()
	{
						return options.y;
	}

	public int i()
	{
		return streamDependency;
	}

	public ObjectVector r()
	{
					return headers as ObjectVector;
	}

	public bool Q()
	{
		return (base.L() & 1) == 1;
	}

	public bool y()
	{
		return (base.L() & 4) == 4;
	}

	public bool f()
	{
		return (base.L() & 32) == 32;
	}

	public void H()
	{
		u(base.L() | 1);
	}

	public void E()
	{
		u(base.L() | 4);
	}

	public void a()
	{
		u(base.L() | 32);
	}

	public RLi(RHd owner)
	{
		options = new FRu.aks();
		options.N = true;
		padLength = 0;
		options.y = 0;
		streamDependency = 0;
		headers = new ObjectVector();
		stream = null as RHd;
		stream = owner;
	}

	/// <summary>
	/// Returns true at the first listed name that TextByteUtil.Be matches, and false when none
	/// match.
	/// </summary>
	public static bool u(string name)
	{
		bool result;
		for (int i = 0; i < hopByHopHeaders.Length; i++)
		{
			if (TextByteUtil.Be(name, hopByHopHeaders[i]))
			{
				result = true;
				return result;
			}
		}
		result = false;
		return result;
	}

	/// <summary>
	/// The pad length goes first, and flag 8 is set only when padLength is positive. Priority
	/// fields are written only when flag 32 is already set: stream dependency, then weight. The
	/// header block comes from encoding stream.N with the table and never-indexed list that
	/// stream.L() returns, and the zero padding follows it.
	/// </summary>
	public override byte[] sh()
	{
		object obj = new Rvp();
		if (padLength > 0)
		{
			(obj as Rvp).uE(padLength);
			u(base.L() | 8);
		}
		if (f())
		{
			(obj as Rvp).uI(this.streamDependency);
			(obj as Rvp).uE(options.y);
		}
		(obj as Rvp).uu(RLi.f(this.options.N, stream.N, stream.L().K(), stream.L().Z()));
		if (padLength > 0)
		{
			(obj as Rvp).uu(new byte[padLength]);
		}
		P(1);
		i((obj as Rvp).r());
		return base.sh() as byte[];
	}

	/// <summary>
	/// A pad length at or above the payload length raises CodedException 1. Everything left after
	/// the optional fields goes to r with the trailing padLength bytes cut off, so padding is never
	/// read as headers.
	/// </summary>
	public override void js(byte[] frame)
	{
		base.js(frame);
		object obj = new Rvp(v());
		if ((base.L() & 8) == 8)
		{
			padLength = (int)(obj as Rvp).P();
			if (padLength >= T())
			{
				throw new CodedException(1, "PROTOCOL_ERROR: Received HeadersFrame has padLength greater than dataLength");
			}
		}
		if (f())
		{
			this.streamDependency = (int)(obj as Rvp).m();
			options.y = (int)(obj as Rvp).P();
		}
		byte[] array = (((obj as Rvp).w()) as byte[]);
		headers = RLi.r(array, 0, array.Length - padLength, stream.L().E());
	}

	/// <summary>
	/// Writes an HPACK integer with an N-bit prefix. Values below 2^N - 1 fit in one byte.
	/// Otherwise the first byte is all ones and the rest follows in 7-bit groups, lowest group
	/// first, with bit 128 set on all but the last. For 1337 with prefix 5: the first byte is 31;
	/// 1306 % 128 + 128 = 154; 1306 / 128 = 10, giving the bytes 31, 154, 10. Callers OR the
	/// pattern bits into byte 0 afterwards.
	/// </summary>
	public static byte[] f(int value, int prefixBits)
	{
		object obj = new FpS();
		int num = (1 << prefixBits) - 1;
		if (value < num)
		{
			(obj as FpS).vp((byte)(value & 255));
		}
		else
		{
			(obj as FpS).vp((byte)(num & 255));
			value -= num;
			while (value >= j)
			{
				(obj as FpS).vp((byte)((value % j + j & 255)));
				value /= j;
			}
			(obj as FpS).vp((byte)(value & 255));
		}
		return (obj as FpS).u() as byte[];
	}

	/// <summary>
	/// Reverses f. Bits above the prefix in the first byte are masked off. If the prefix is all
	/// ones, 7-bit groups are added at shifts 0, 7, 14 and so on while bit 128 is set. Bytes 31,
	/// 154, 10 with prefix 5 give 31 + 26 = 57, then 57 + 10 * 128 = 1337.
	/// </summary>
	public static int P(Rvp reader, int prefixBits)
	{
		int num = (1 << prefixBits) - 1;
		int num2 = (int)(reader.P() & 255) & num;
		int result;
		if (num2 >= num)
		{
			int num3 = 0;
			int num4;
			do
			{
				// A shift past 28 or a sum above int.MaxValue raises CodedException 9, which ends
				// runaway or overflowing continuation bytes.
				if (num3 > 28)
				{
					throw new CodedException(9, "COMPRESSION_ERROR: Header integer exceeds maximum size.");
				}
				num4 = (int)(reader.P() & 255);
				long next = (long)num2 + (long)(num4 & 127) * (1L << num3);
				if (next > int.MaxValue)
				{
					throw new CodedException(9, "COMPRESSION_ERROR: Header integer exceeds maximum size.");
				}
				num2 = (int)next;
				num3 += 7;
			}
			while ((num4 & 128) == j);
			result = num2;
		}
		else
		{
			result = num2;
		}
		return result;
	}

	/// <summary>
	/// For each header, a full name-and-value match becomes one indexed field (7-bit index, bit
	/// 128). A name-only match writes the index with a 4-bit prefix and the top nibble cleared for
	/// never-indexed names, or with a 6-bit prefix and bit 64 otherwise. With no match, a 0 or 64
	/// byte comes first and the name follows as a string. Strings carry a 7-bit length; bit 128
	/// marks Huffman bytes from RHT.w, while plain strings take their length from aR.h and their
	/// bytes from TextByteUtil.HW.
	/// </summary>
	public static byte[] f(bool huffman, ObjectVector headerList, RHL table, string neverIndexed)
	{
		// neverIndexed is split on commas only when aR.h gives a positive result; otherwise no
		// name counts as never indexed.
		string[] array = aR.h<string>(neverIndexed, 'ϋ', 'ή') > 0 ? TextByteUtil.SR(neverIndexed, ",", true) as string[] : new string[0];
		object obj = new Rvp();
		for (int i = 0; i < (int)headerList.v(); i++)
		{
			bool flag = false;
			// Each name passes through Http2ConnectionState.T with key 400 and selector 'Ʒ' before
			// lookup and coding.
			string name = Http2ConnectionState.T<string>(((RHv)headerList.r(i)).T(), 400, 'Ʒ');
			object value = ((RHv)headerList.r(i)).N();
			for (int i2 = 0; i2 < array.Length; i2++)
			{
				if (TextByteUtil.Be(name, array[i2]))
				{
					flag = true;
					break;
				}
			}
			int index = table.B(new RHv(name, value as string));
			if (index != -1)
			{
				object obj3 = RLi.f(index, 7);
				(obj3 as byte[])[0] = (byte)((obj3 as byte[])[0] | j);
				(obj as Rvp).uu(obj3 as byte[]);
			}
			else
			{
				index = table.L(name);
				if (index != -1)
				{
					object obj3;
					if (flag)
					{
						obj3 = RLi.f(index, 4);
						(obj3 as byte[])[0] = (byte)((obj3 as byte[])[0] & 15);
					}
					else
					{
						obj3 = RLi.f(index, 6);
						(obj3 as byte[])[0] = (byte)((obj3 as byte[])[0] | h);
					}
					(obj as Rvp).uu(obj3 as byte[]);
				}
				else
				{
					if (flag)
					{
						(obj as Rvp).uP(0);
					}
					else
					{
						(obj as Rvp).uP(h);
					}
					if (huffman)
					{
						byte[] array2 = (RHT.w(name) as byte[]);
						int num = array2.Length;
						object obj3 = RLi.f(num, 7);
						(obj3 as byte[])[0] = (byte)((obj3 as byte[])[0] | j);
						(obj as Rvp).uu(obj3 as byte[]);
						(obj as Rvp).w(array2, 0, num);
					}
					else
					{
						object obj3 = RLi.f(aR.h<string>(name, '̕', 'Ͱ'), 7);
						(obj as Rvp).uu(obj3 as byte[]);
						(obj as Rvp).uu(TextByteUtil.HW(name));
					}
				}
				if (huffman)
				{
					byte[] array2 = (RHT.w(value as string) as byte[]);
					int num = array2.Length;
					object obj3 = RLi.f(num, 7);
					(obj3 as byte[])[0] = (byte)((obj3 as byte[])[0] | j);
					(obj as Rvp).uu(obj3 as byte[]);
					(obj as Rvp).w(array2, 0, num);
				}
				else
				{
					object obj3 = RLi.f(aR.h<string>(value as string, 'e', '\0'), 7);
					(obj as Rvp).uu(obj3 as byte[]);
					(obj as Rvp).uu(TextByteUtil.HW(value as string));
				}
				// Only literal fields reach this point, and never-indexed names are left out of
				// the table. This matches r, which adds entries only for the 64 pattern.
				if (!flag)
				{
					table.P(62, name, value as string);
				}
			}
		}
		return (obj as Rvp).r() as byte[];
	}

	/// <summary>
	/// Reads one HPACK string. Bit 128 of the byte from reader.E(reader.g()) selects RHT.Q over
	/// TextByteUtil.Hu. The 7-bit length is checked against reader.T() before the bytes are taken.
	/// </summary>
	private static string K(Rvp reader)
	{
		int num = reader.E(reader.g());
		bool flag = (num & 128) == j;
		int length = RLi.P(reader, 7);
		if (length > reader.T())
		{
			throw new CodedException(9, "COMPRESSION_ERROR: Header string length exceeds remaining data.");
		}
		object result;
		if (flag)
		{
			result = RHT.Q(reader.uh(length));
		}
		else
		{
			result = TextByteUtil.Hu(reader.uh(length));
		}
		return result as string;
	}

	/// <summary>
	/// Decodes fields until g() plus offset reaches length, testing the first byte from the top bit
	/// down so that each byte matches exactly one branch: 1xxxxxxx indexed, 01 literal added to the
	/// table, 001 table size update, 0001 and 0000 literals not added. When the first byte is the
	/// bare pattern (64, 16 or 0), the name follows as a string, and that byte is consumed with P
	/// before K reads the name.
	/// </summary>
	public static ObjectVector r(byte[] data, int offset, int length, RHL table)
	{
		ObjectVector headerList = new ObjectVector();
		object obj = new Rvp(data);
		while ((obj as Rvp).g() + offset < length)
		{
			int i = 0;
			string name = "";
			string value = "";
			int num = (obj as Rvp).E((obj as Rvp).g());
			if ((num & 128) == j)
			{
				i = RLi.P(obj as Rvp, 7);
				name = table.T(i).T();
				value = table.T(i).N();
			}
			else if ((num & 64) == h)
			{
				if (num != h)
				{
					i = RLi.P(obj as Rvp, 6);
					name = table.T(i).T();
				}
				else
				{
					(obj as Rvp).P();
					name = RLi.K(obj as Rvp);
				}
				value = RLi.K(obj as Rvp);
				table.P(62, name, value);
			}
			else if ((num & 32) == 32)
			{
				// The size value is read and dropped, and continue skips adding a header.
				RLi.P(obj as Rvp, 5);
				continue;
			}
			else if ((num & 16) == RLi.Y)
			{
				if (num != RLi.Y)
				{
					i = RLi.P(obj as Rvp, 4);
					name = table.T(i).T();
				}
				else
				{
					(obj as Rvp).P();
					name = RLi.K(obj as Rvp);
				}
				value = RLi.K(obj as Rvp);
			}
			else if ((num & 15) == num)
			{
				if (num != 0)
				{
					i = RLi.P(obj as Rvp, 4);
					name = table.T(i).T();
				}
				else
				{
					(obj as Rvp).P();
					name = RLi.K(obj as Rvp);
				}
				value = RLi.K(obj as Rvp);
			}
			// Every other branch appends one RHv, including indexed fields whose name and value
			// both come from the table.
			ListAddProxy.R<object, System.Collections.ArrayList>(headerList as ObjectVector, new RHv(name, value), 987, 952);
		}
		return headerList as ObjectVector;
	}
}}

/*
 * Implements tagged binary packets that serialize and parse themselves lazily, plus a streaming
 * packet that compresses or decompresses data. FRS keeps a body buffer, a read cursor jaz and a
 * state flag. Setters mark the body for rebuilding, so v() re-serializes it through zY; P() stores
 * raw bytes that E() later parses through VF. FRS also supplies field readers and writers and the
 * one-, two- and five-byte length encodings, including 131072-byte partial chunks. FRv adds the
 * 131072-byte buffer L, which Vz refills for reads and zA drains for writes; FRL builds its stream
 * chains on these hooks, and FRH collects their output and passes it to FRv.J, which writes the
 * header, the body and the length-prefixed chunks.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;

namespace kwo170n
{
	/// <summary>
	/// Base packet holding the tag, the subpacket and critical flags, the new-format flag and the
	/// body buffer. Every field reader advances jaz and checks bounds with g(count) first.
	/// </summary>
	internal class FRS : Asn1Codec.KeyBase
	{
		protected internal const int M = 0;

		protected internal const int h = 254;

		protected internal const int V = 255;

		private const int StateClean = 0;

		private const int StateDirty = 1;

		private const int StateUnparsed = 2;

		/// <summary>
		/// Read cursor into body. vO resets it to 0, and each reader moves it past the bytes it
		/// consumed.
		/// </summary>
		protected internal int jaz;

		private bool isSubpacket;

		private bool isCritical;

		internal byte T;

		internal GrowableByteBuffer A;

		internal int o;

		internal GrowableByteBuffer jbc;

		internal int jbd;

		internal int e;

		internal int jbe;

		internal int jbf;

		internal ObjectVector x;

		internal long jbg;

		internal int jbh;

		internal GrowableByteBuffer p;

		internal int J;

		internal GrowableByteBuffer G;

		internal int U;

		internal bool jbi;

		internal FEj jbj;

		/// <summary>
		/// In this class X tracks sync state: 1 means v() must rebuild body, 2 means body holds raw
		/// bytes that E() has not parsed yet, and 0 means both agree. Y holds the tag and v the
		/// new-format flag.
		/// </summary>
		private Qw.abh packetState;

		/// <summary>
		/// Shared text buffer for vg and for subclass ToString. vg clears it, so its contents last
		/// only until the next vg call.
		/// </summary>
		protected internal GrowableByteBuffer a = new GrowableByteBuffer();

		private GrowableByteBuffer body = new GrowableByteBuffer();

		/// <summary>
		/// Defaults to new format, tag 0 and the in-sync state, with an empty body and the cursor
		/// at 0.
		/// </summary>
		public FRS()
		{
			packetState.v = true;
			packetState.Y = 0;
			body.D();
			packetState.X = 0;
			jaz = 0;
			isSubpacket = false;
			isCritical = false;
		}

		public void r(int tag)
		{
			packetState.Y = tag;
			packetState.X = 1;
		}

		/// <summary>
		/// Marks this object as a subpacket; r then stores the type and marks the body for
		/// rebuilding.
		/// </summary>
		public void v(int type, bool critical)
		{
			isCritical = critical;
			isSubpacket = true;
			r(type);
		}

		/// <summary>
		/// Rebuilds the body through zY only when it is marked dirty. After P() the state is 2, so
		/// the raw bytes come back unchanged.
		/// </summary>
		public byte[] v()
		{
			if (vp())
			{
				body.D();
				zY(body);
				vn();
			}
			return (byte[])body.w();
		}

		/// <summary>
		/// Calls v() first so the count includes any pending rebuild.
		/// </summary>
		public int O()
		{
			v();
			return body.O();
		}

		/// <summary>
		/// Loads raw bytes and leaves parsing until an accessor calls E().
		/// </summary>
		public void P(byte[] data, int length)
		{
			body.g(data, length);
			vv();
		}

		public bool g()
		{
			return packetState.v;
		}

		public void D(bool newFormat)
		{
			packetState.v = newFormat;
		}

		public int u()
		{
			return packetState.Y;
		}

		public bool X()
		{
			return isSubpacket;
		}

		public bool w()
		{
			return isCritical;
		}

		public virtual bool VM()
		{
			return false;
		}

		/// <summary>
		/// Empties the body, marks it in sync and rewinds the cursor.
		/// </summary>
		public void Q()
		{
			body.D();
			vn();
			vO();
		}

		protected internal virtual void VF()
		{
		}

		protected internal virtual void zY(GrowableByteBuffer buffer)
		{
		}

		/// <summary>
		/// Parses once for each P(): rewinds the cursor, lets VF read the fields, then marks the
		/// body in sync so later calls skip parsing.
		/// </summary>
		protected internal void E()
		{
			if (vY())
			{
				vO();
				VF();
				vn();
			}
		}

		/// <summary>
		/// Used by setters: discards the body so that the next v() rebuilds it.
		/// </summary>
		protected internal void vR()
		{
			body.D();
			packetState.X = 1;
		}

		protected internal void vv()
		{
			packetState.X = 2;
		}

		protected internal void vn()
		{
			packetState.X = 0;
		}

		protected internal bool vp()
		{
			return packetState.X == 1;
		}

		protected internal bool vY()
		{
			return packetState.X == 2;
		}

		protected internal int vd()
		{
			return jaz;
		}

		protected internal void vO()
		{
			jaz = 0;
		}

		protected internal bool vF()
		{
			return jaz < body.O();
		}

		/// <summary>
		/// Reads a 1-4 byte integer at the cursor. A single byte is masked to 0-255; wider values
		/// come from FgL.B. A count outside 1-4, or too few remaining bytes, throws code 105.
		/// </summary>
		protected internal int B(int count)
		{
			if (count < 1 || count > 4)
			{
				throw new CodedException(105, FgL.pH(105));
			}
			g(count);
			int result = ((count == 1) ? (body.w()[jaz] & 0xFF) : FgL.B(body.w(), jaz, count));
			jaz += count;
			return result;
		}

		/// <summary>
		/// Counts outside 1-4 throw code 106. With size 1 only the low 8 bits of value are written.
		/// </summary>
		protected internal static void O(GrowableByteBuffer buffer, int value, int size)
		{
			if (size < 1 || size > 4)
			{
				throw new CodedException(106, FgL.pH(106));
			}
			if (size == 1)
			{
				buffer.SA((byte)(value & 0xFF));
			}
			else
			{
				FgL.i(buffer, (long)value, size);
			}
		}

		/// <summary>
		/// Stored as a 4-byte count of seconds and returned in milliseconds, so a stored 60 comes
		/// back as 60000.
		/// </summary>
		protected internal long vt()
		{
			g(4);
			long seconds = FgL.B(body.w(), jaz, 4);
			jaz += 4;
			return seconds * 1000;
		}

		/// <summary>
		/// Drops sub-second precision: 1500 ms is written as 1 and reads back as 1000.
		/// </summary>
		protected internal static void w(GrowableByteBuffer buffer, long time)
		{
			FRS.O(buffer, (int)(time / 1000), 4);
		}

		protected internal void y(GrowableByteBuffer target)
		{
			Q(target, true);
		}

		/// <summary>
		/// Reads a 2-byte bit count, then (bits + 7) / 8 bytes; 1023 bits gives 128 bytes and 9
		/// bits gives 2. With trimLeadingZeros the copy loses its leading zero bytes before it is
		/// appended, but the cursor still moves past the full length.
		/// </summary>
		protected internal void Q(GrowableByteBuffer target, bool trimLeadingZeros)
		{
			g(2);
			int length = (B(2) + 7) / 8;
			g(length);
			GrowableByteBuffer value = new GrowableByteBuffer();
			value.g(body.Sm(jaz), length);
			while (value.O() > 0 && value.w()[0] == 0 && trimLeadingZeros)
			{
				value.Sz(1);
			}
			target.u(value.w(), value.O());
			jaz += length;
		}

		/// <summary>
		/// Writes only the 2-byte bit count. The count starts at length * 8; scanning from the
		/// first byte, from bit 7 down, it drops by one for each bit until FgL.WL first returns
		/// true. A byte with no hit costs all 8 and the scan moves on. A null value throws code
		/// 106.
		/// </summary>
		protected internal static void i(GrowableByteBuffer buffer, byte[] value, int length)
		{
			if (value == null)
			{
				throw new CodedException(106, FgL.pH(106));
			}
			int bitCount = length * 8;
			int index = 0;
			for (int bit = -1; bit < 0 && index < length; index++)
			{
				for (bit = 7; bit >= 0; bit--)
				{
					if (FgL.WL(value[index], bit))
					{
						break;
					}
					bitCount--;
				}
			}
			O(buffer, bitCount, 2);
		}

		/// <summary>
		/// Computes the same bit count as i, then appends the bytes from the one where the scan
		/// stopped to the end, so the leading bytes it skipped are not written.
		/// </summary>
		protected internal static void L(GrowableByteBuffer buffer, byte[] value, int length)
		{
			if (value == null)
			{
				throw new CodedException(106, FgL.pH(106));
			}
			int bitCount = length * 8;
			int index = 0;
			for (int bit = -1; bit < 0 && index < length; index++)
			{
				for (bit = 7; bit >= 0; bit--)
				{
					if (FgL.WL(value[index], bit))
					{
						break;
					}
					bitCount--;
				}
			}
			O(buffer, bitCount, 2);
			index--;
			buffer.D(TextByteUtil.S(value, index, length - index));
		}

		/// <summary>
		/// A negative count takes everything from the cursor up to body.O(). g rejects any count
		/// that runs past the end before copying.
		/// </summary>
		protected internal void N(GrowableByteBuffer target, int count)
		{
			if (count < 0)
			{
				count = body.O() - jaz;
			}
			g(count);
			target.u(body.Sm(jaz), count);
			jaz += count;
		}

		/// <summary>
		/// Uses the same count and bounds rules as N, but copies through FgL.Q.
		/// </summary>
		protected internal void i(GrowableByteBuffer target, int count)
		{
			if (count < 0)
			{
				count = body.O() - jaz;
			}
			g(count);
			FgL.Q(target, body.w(), jaz, count);
			jaz += count;
		}

		protected internal static void f(GrowableByteBuffer buffer, string text)
		{
			FgL.Wi(buffer, text);
		}

		protected internal void m(GrowableByteBuffer target)
		{
			N(target, 8);
		}

		/// <summary>
		/// Accepts exactly 8 bytes; any other length, or null, throws code 106.
		/// </summary>
		protected internal static void D(GrowableByteBuffer buffer, byte[] keyId, int length)
		{
			if (keyId == null || length != 8)
			{
				throw new CodedException(106, FgL.pH(106));
			}
			buffer.u(keyId, length);
		}

		/// <summary>
		/// Requires at least 2 bytes, then advances by the count that value.y reports.
		/// </summary>
		protected internal void C(Fgw value)
		{
			g(2);
			jaz += value.y(body.w(), jaz);
		}

		protected internal static void K(GrowableByteBuffer buffer, Fgw value)
		{
			if (value == null)
			{
				throw new CodedException(106, FgL.pH(106));
			}
			value.y(buffer);
		}

		/// <summary>
		/// Bounds guard called before reads: throws code 105 when fewer than count bytes remain
		/// after the cursor.
		/// </summary>
		protected internal void g(int count)
		{
			if (jaz + count > body.O())
			{
				throw new CodedException(105, FgL.pH(105));
			}
		}

		/// <summary>
		/// A null list writes nothing. Each packet gives one CRLF-terminated line, either the
		/// detailed form or the vg summary.
		/// </summary>
		public static void X(GrowableByteBuffer buffer, ObjectVector packets, bool detailed)
		{
			for (int index = 0; packets != null && index < packets.v(); index++)
			{
				FRS packet = (FRS)packets.r(index);
				buffer.S(detailed ? nXk.Y<object>(packet, 190, 'ó') : packet.vg());
				buffer.S("\r\n");
			}
		}

		/// <summary>
		/// True for first length bytes 224-254, the partial-chunk range that g decodes as a power
		/// of two. 255 is left out because it introduces a 4-byte length.
		/// </summary>
		public static bool S(byte lengthByte)
		{
			int value = lengthByte & 0xFF;
			return value > 223 && value < 255;
		}

		/// <summary>
		/// Decodes a length, or with sizeOnly the number of length bytes after the first. In new
		/// format, 224-254 give 1 &lt;&lt; (first &amp; 0x1F), so 241 gives 131072. 192-223 use two
		/// bytes: 195, 40 gives (3 &lt;&lt; 8) + 40 + 192 = 1000. 255 takes FgL.B of the next 4
		/// bytes, and a first byte below 192 is the length itself.
		/// </summary>
		public static int g(byte[] lengthBytes, bool newFormat, bool sizeOnly)
		{
			int first = lengthBytes[0] & 0xFF;
			if (newFormat)
			{
				if (S(lengthBytes[0]))
				{
					return sizeOnly ? 0 : (1 << (first & 0x1F));
				}
				if (first >= 192 && first <= 223)
				{
					return sizeOnly ? 1 : ((first - 192 << 8) + (lengthBytes[1] & 0xFF) + 192);
				}
				if (first == 255)
				{
					return sizeOnly ? 4 : FgL.B(lengthBytes, 1, 4);
				}
				return sizeOnly ? 0 : first;
			}
			// Old format keeps the length type in the low two bits. Types 0, 1 and 2 need 1, 2 and
			// 4 following bytes; type 3 returns -1 in both modes.
			int lengthType = first & 3;
			if (lengthType < 3)
			{
				int size = lengthType + ((lengthType == 2) ? 2 : 1);
				return sizeOnly ? size : FgL.B(lengthBytes, 1, size);
			}
			return -1;
		}

		/// <summary>
		/// Encodes a new-format length for g to read back. Partial chunks of 131072 or more get the
		/// single byte 241, which decodes to 131072 whatever length was passed. Lengths over 8383
		/// use 255 plus 4 bytes. Lengths 192-8383 use two bytes, so 1000 gives 195, 40 and 8383
		/// gives 223, 255. Anything smaller takes one byte.
		/// </summary>
		public static void K(GrowableByteBuffer buffer, int length, bool partial)
		{
			if (partial && length >= 131072)
			{
				buffer.SA(241);
				return;
			}
			if (length > 8383)
			{
				buffer.SA(255);
				FgL.i(buffer, (long)length, 4);
				return;
			}
			if (length >= 192)
			{
				int value = length - 192;
				buffer.SA((byte)((value >> 8) + 192));
				buffer.SA((byte)(value & 0xFF));
				return;
			}
			buffer.SA((byte)(length & 0xFF));
		}

		/// <summary>
		/// A null or empty list writes nothing; otherwise it writes a titled section with one
		/// indented line per packet.
		/// </summary>
		protected internal static void P(string title, ObjectVector packets, GrowableByteBuffer buffer)
		{
			if (packets != null && packets.v() > 0)
			{
				buffer.S("\r\n\t");
				buffer.S(title);
				buffer.S(": ");
				for (int index = 0; index < packets.v(); index++)
				{
					FRS packet = (FRS)packets.r(index);
					buffer.S("\r\n\t\t");
					buffer.S(nXk.Y<object>(packet, 550, 'ɫ'));
				}
			}
		}

		/// <summary>
		/// Builds a one-line summary in the shared buffer a. Calling v() may rebuild the body, and
		/// len is the size of that serialized body. Subpackets add the critical flag and take their
		/// name from FgL.QQ; packets use FgL.Qp.
		/// </summary>
		public string vg()
		{
			GrowableByteBuffer data = new GrowableByteBuffer();
			data.g(v(), O());
			a.D();
			a.m(isSubpacket ? "subpacket type:\t" : "packet tag:\t");
			a.T(packetState.Y);
			a.S(",\t");
			if (isSubpacket)
			{
				a.S("critical:\t");
				a.S(isCritical ? "True" : "False");
				a.S(",\t");
			}
			a.S(isSubpacket ? FgL.QQ(packetState.Y) : FgL.Qp(packetState.Y));
			a.S(",\tlen: ");
			a.T(data.O());
			return (string)a.i();
		}

		public override string ToString()
		{
			return (string)vg();
		}
	}

	/// <summary>
	/// Streaming packet that is both a byte source (FEj) and a byte sink (FEw). For reads, i is the
	/// next byte in L, P is the filled count and Vz refills. For writes, L fills from P and zA
	/// drains it, and the resulting bytes come back through J.
	/// </summary>
	internal abstract class FRv : FRS, FEj, FEw
	{
		/// <summary>
		/// Input bytes left in the current chunk; -1 means no limit.
		/// </summary>
		private int remainingLength;

		private FEw output;

		protected internal byte[] L;

		protected internal int i;

		protected internal int P;

		/// <summary>
		/// New-format output waiting to be written. J drains it in 131072-byte partial chunks, and
		/// Vd writes the remainder behind a final length.
		/// </summary>
		private GrowableByteBuffer partialBuffer;

		internal GrowableByteBuffer t;

		internal int a;

		internal byte[] jbl;

		internal GrowableByteBuffer r;

		internal GrowableByteBuffer f;

		internal GrowableByteBuffer l;

		internal byte C;

		internal int h;

		/// <summary>
		/// Its o flag stays true until J has written the header and body once.
		/// </summary>
		private CH.w headerState;

		public abstract int VV();

		protected internal abstract void Vz();

		protected internal abstract void zA();

		public FRv()
		{
			headerState = new CH.w();
			L = new byte[131072];
			partialBuffer = new GrowableByteBuffer();
			remainingLength = 0;
			jbi = false;
			jbj = null;
			headerState.o = true;
			output = null;
			i = 0;
			P = 0;
			partialBuffer.D();
		}

		public override bool VM()
		{
			return true;
		}

		/// <summary>
		/// Any negative length becomes -1, which Q treats as no limit.
		/// </summary>
		public void K(int length)
		{
			if (length < 0)
			{
				length = -1;
			}
			remainingLength = length;
		}

		public void u(bool partial)
		{
			jbi = partial;
		}

		public void X(FEj input)
		{
			jbj = input;
		}

		public void S(FEw target)
		{
			output = target;
		}

		protected internal int T()
		{
			return remainingLength;
		}

		protected internal bool N()
		{
			return jbi;
		}

		protected internal bool H()
		{
			return jbj != null;
		}

		protected internal bool B()
		{
			return output != null;
		}

		protected internal FEj O()
		{
			return jbj;
		}

		public int Vt()
		{
			return 1;
		}

		/// <summary>
		/// Returns the next byte as 0-255, refilling L through Vz when i reaches P. Returns -1 when
		/// a refill leaves P at 0.
		/// </summary>
		public int VU()
		{
			int result = -1;
			if (i >= P)
			{
				Vz();
				if (P == 0)
				{
					return result;
				}
			}
			result = L[i++] & 0xFF;
			return result;
		}

		/// <summary>
		/// Fills buffer from index 0. The first byte comes through VU, so -1 is returned only when
		/// nothing is available; after that, whole runs are copied out of L with refills as needed.
		/// Returns the number of bytes copied, which is below count when a refill yields nothing.
		/// </summary>
		public int ne(byte[] buffer, int count)
		{
			int read = VU();
			if (read == -1)
			{
				return read;
			}
			buffer[0] = (byte)read;
			read = 1;
			count--;
			while (count > 0)
			{
				if (i >= P)
				{
					Vz();
					if (P == 0)
					{
						break;
					}
				}
				int chunk = ((count >= P - i) ? (P - i) : count);
				FgL.lV(L, i, buffer, read, chunk);
				count -= chunk;
				i += chunk;
				read += chunk;
			}
			return read;
		}

		/// <summary>
		/// Rewinds the read position only; P and the bytes in L stay as they are.
		/// </summary>
		public void E()
		{
			i = 0;
		}

		/// <summary>
		/// Copies into L in chunks no larger than the free space and calls VW to drain whenever L
		/// is full, so count may exceed 131072.
		/// </summary>
		public void nc(byte[] data, int count)
		{
			int offset = 0;
			while (count > 0)
			{
				if (P >= 131072)
				{
					VW();
				}
				int chunk = FgL.WO(count, 131072 - P);
				FgL.lV(data, offset, L, P, chunk);
				P += chunk;
				offset += chunk;
				count -= chunk;
			}
		}

		public void Vj(int value)
		{
			if (P >= 131072)
			{
				VW();
			}
			L[P++] = (byte)(value & 0xFF);
		}

		/// <summary>
		/// Drains L through zA and then flushes output, which must already be set through S.
		/// </summary>
		public void VW()
		{
			zA();
			output.VW();
		}

		/// <summary>
		/// Finishing step. It drains L, lets zl finish the stream chain, then writes whatever
		/// partialBuffer still holds behind a definite, non-partial length, so that last chunk ends
		/// the packet. output is closed only when closeOutput is true.
		/// </summary>
		public void Vd(bool closeOutput)
		{
			VW();
			zl();
			if (partialBuffer.O() > 0)
			{
				GrowableByteBuffer lengthBytes = new GrowableByteBuffer();
				FRS.K(lengthBytes, partialBuffer.O(), false);
				output.nc(lengthBytes.w(), lengthBytes.O());
				output.nc(partialBuffer.w(), partialBuffer.O());
				partialBuffer.D();
			}
			if (closeOutput)
			{
				output.Vd(closeOutput);
			}
		}

		/// <summary>
		/// Throws code 105 when no input is attached. count is capped at the bytes left in the
		/// current chunk when that number is known, and -1 is returned if nothing may be read. When
		/// a chunk runs out, ReadPartialLength loads the next chunk's length.
		/// </summary>
		protected internal int Q(byte[] buffer, int count)
		{
			int read = -1;
			if (jbj == null)
			{
				throw new CodedException(105, FgL.pH(105));
			}
			if (T() >= 0)
			{
				count = FgL.WO(count, T());
			}
			if (count <= 0)
			{
				return read;
			}
			read = jbj.ne(buffer, count);
			if (read < 0)
			{
				return read;
			}
			if (T() >= 0)
			{
				K(T() - read);
				if (T() == 0)
				{
					ReadPartialLength();
				}
			}
			return read;
		}

		protected internal virtual void zl()
		{
		}

		/// <summary>
		/// Receives drained bytes from FRH. The first call writes the header byte and the
		/// serialized body; base.O() is FRS's body size, because FRv.O() returns the input. In new
		/// format the body goes into partialBuffer ahead of the data, so it counts toward the first
		/// chunk. Each 131072-byte chunk is written after the byte 241. The loop runs only while
		/// more than 131072 bytes are held, so some bytes are always left for Vd's final length.
		/// Old format writes straight through.
		/// </summary>
		protected internal void J(byte[] data, int count)
		{
			if (headerState.o)
			{
				GrowableByteBuffer headerBytes = new GrowableByteBuffer();
				WriteHeader(headerBytes);
				output.nc(headerBytes.w(), headerBytes.O());
				partialBuffer.D();
				if (g())
				{
					partialBuffer.u(v(), base.O());
				}
				else
				{
					output.nc(v(), base.O());
				}
				headerState.o = false;
			}
			if (g())
			{
				partialBuffer.u(data, count);
				while (partialBuffer.O() > 131072)
				{
					GrowableByteBuffer lengthBytes = new GrowableByteBuffer();
					FRS.K(lengthBytes, 131072, true);
					output.nc(lengthBytes.w(), lengthBytes.O());
					output.nc(partialBuffer.w(), 131072);
					partialBuffer.Sz(131072);
				}
			}
			else
			{
				output.nc(data, count);
			}
		}

		/// <summary>
		/// Acts only in new format, while the current chunk is partial and an input exists. It
		/// reads one byte, then as many more as g reports with sizeOnly, and throws code 105 if the
		/// input ends. The decoded length becomes the new limit, and the chunk stays partial only
		/// if its first byte is 224-254.
		/// </summary>
		private void ReadPartialLength()
		{
			if (!g())
			{
				return;
			}
			if (!N())
			{
				return;
			}
			if (!H())
			{
				return;
			}
			byte[] lengthBytes = new byte[5];
			int value = jbj.VU();
			if (value < 0)
			{
				throw new CodedException(105, FgL.pH(105));
			}
			lengthBytes[0] = (byte)value;
			int extraBytes = FRS.g(lengthBytes, g(), true);
			for (int index = 0; index < extraBytes; index++)
			{
				value = jbj.VU();
				if (value < 0)
				{
					throw new CodedException(105, FgL.pH(105));
				}
				lengthBytes[index + 1] = (byte)value;
			}
			int length = FRS.g(lengthBytes, g(), false);
			K(length);
			u(FRS.S(lengthBytes[0]));
		}

		/// <summary>
		/// Writes one header byte with bit 7 set. New format adds 0x40 and the low six tag bits, so
		/// tag 8 gives 0xC8. Old format puts the low four tag bits in bits 2-5 and sets length type
		/// 3, so tag 8 gives 0xA3 and the length is left open.
		/// </summary>
		private void WriteHeader(GrowableByteBuffer buffer)
		{
			int tag = 128;
			if (g())
			{
				tag |= 0x40;
				tag |= u() & 0x3F;
				buffer.SA((byte)(tag & 0xFF));
			}
			else
			{
				tag |= (u() & 0xF) << 2;
				tag |= 3;
				buffer.SA((byte)(tag & 0xFF));
			}
		}
	}

	/// <summary>
	/// Tag-8 packet holding an algorithm byte C and a payload. C chooses the stream classes used
	/// both to convert the whole payload and to stream data through the FRv buffer. Codes 1 and 2
	/// also take the level h.
	/// </summary>
	internal sealed class FRL : FRv
	{
		internal StreamWrapperBase A;

		internal StreamWrapperBase b;

		private GrowableByteBuffer payload = new GrowableByteBuffer();

		/// <summary>
		/// r(8) stores the tag and marks the body for rebuilding; the defaults are algorithm 1 and
		/// level 4.
		/// </summary>
		public FRL()
		{
			((FRS)this).r(8);
			C = 1;
			h = 4;
			A = null;
			b = null;
		}

		/// <summary>
		/// The cast to FRS calls the parsing E() rather than FRv.E(), which only rewinds, so C
		/// reflects any raw bytes loaded with P().
		/// </summary>
		public byte f()
		{
			((FRS)this).E();
			return C;
		}

		/// <summary>
		/// Marks the body dirty only when the value changes, so setting the same code keeps the
		/// existing body.
		/// </summary>
		public void u(byte algorithm)
		{
			if (C != algorithm)
			{
				C = algorithm;
				((FRS)this).vR();
			}
		}

		public byte[] K()
		{
			((FRS)this).E();
			System.Array result = payload.w();
			return (byte[])result;
		}

		public int E()
		{
			((FRS)this).E();
			return payload.O();
		}

		/// <summary>
		/// Replaces the payload and discards the body so that the next v() rebuilds it.
		/// </summary>
		public void S(byte[] data, int length)
		{
			payload.g(data, length);
			((FRS)this).vR();
		}

		public int w()
		{
			return h;
		}

		public void B(int level)
		{
			h = level;
		}

		public override int VV()
		{
			return 1;
		}

		/// <summary>
		/// Decodes the stored payload into target. It wraps the payload in RiB and adds the stream
		/// for codes 1-3; any other code copies the payload unchanged. Reads 65536-byte chunks
		/// until cY returns 0 or less, and an IOException becomes code 132.
		/// </summary>
		public void f(GrowableByteBuffer target)
		{
			StreamWrapperBase input = new RiB(K());
			try
			{
				switch (f())
				{
				case 1:
					input = new FvC(input);
					break;
				case 2:
					input = new Fpn(input);
					break;
				case 3:
					input = new FLd(input, new FLE(), 4096, 0, false);
					break;
				}
				int read = 0;
				byte[] chunk = new byte[65536];
				while ((read = input.cY(chunk, 0, chunk.Length)) > 0)
				{
					target.u(chunk, read);
				}
			}
			catch (IOException ex)
			{
				throw new CodedException(ex, 132, "Decompress data failed.");
			}
		}

		/// <summary>
		/// Encodes data into the payload using the stream chosen by f(). Null or non-positive input
		/// changes nothing, and an unrecognised code stores the data as given. After ck and bF, the
		/// bytes from buffer.Q() become the payload; an IOException becomes code 133.
		/// </summary>
		public void D(byte[] data, int length)
		{
			if (data == null || length <= 0)
			{
				return;
			}
			MemoryStreamWrapper buffer = new MemoryStreamWrapper();
			StreamWrapperBase compressor = null;
			try
			{
				switch (f())
				{
				case 1:
				{
					FSE deflater = new FSE(buffer);
					deflater.Q(h);
					compressor = deflater;
					break;
				}
				case 2:
				{
					FpR zlib = new FpR(buffer);
					zlib.Q(h);
					compressor = zlib;
					break;
				}
				case 3:
					compressor = new FSR(buffer, 4096, null);
					break;
				default:
					S(data, length);
					return;
				}
				compressor.ck(data, 0, length);
				compressor.bF();
				byte[] compressed = (byte[])buffer.Q();
				S(compressed, compressed.Length);
			}
			catch (IOException ex)
			{
				throw new CodedException(ex, 133, "Decompress data failed.");
			}
		}

		/// <summary>
		/// Builds the read chain once, over an FRp on this packet, and reuses it afterwards. Code 0
		/// reads the source directly and unknown codes throw 132. Each call refills L from the
		/// start; P stays 0 when cY returns nothing, and VU and ne treat that as the end.
		/// </summary>
		protected internal override void Vz()
		{
			try
			{
				if (A == null)
				{
					FRp source = new FRp(this);
					switch (f())
					{
					case 1:
						A = new FvC(source);
						break;
					case 2:
						A = new Fpn(source);
						break;
					case 3:
						A = new FLd(source, new FLE(), 4096, 0, false);
						break;
					case 0:
						A = source;
						break;
					default:
						throw new CodedException(132, "Unsupported compression algorithm.");
					}
				}
				base.i = 0;
				P = 0;
				int read = A.cY(L, 0, 131072);
				if (read > 0)
				{
					P = read;
				}
			}
			catch (IOException ex)
			{
				throw new CodedException(ex, 132, "Decompress data failed.");
			}
		}

		/// <summary>
		/// Builds the write chain once, over an FRH sink on this packet, then writes L[0..P) into
		/// it and empties L. Codes 1 and 2 receive level h; unknown codes throw 133.
		/// </summary>
		protected internal override void zA()
		{
			try
			{
				if (b == null)
				{
					FRH sink = new FRH(this);
					switch (f())
					{
					case 1:
						b = new FSE(sink);
						((FSE)b).Q(h);
						break;
					case 2:
						b = new FpR(sink);
						((FpR)b).Q(h);
						break;
					case 3:
						b = new FSR(sink, 4096, null);
						break;
					case 0:
						b = sink;
						break;
					default:
						throw new CodedException(133, "Unsupported compression algorithm.");
					}
				}
				b.ck(L, 0, P);
				P = 0;
			}
			catch (IOException ex)
			{
				throw new CodedException(ex, 133, "Decompress data failed.");
			}
		}

		/// <summary>
		/// Depends on b already existing. This holds when Vd calls it, because VW runs zA first.
		/// </summary>
		protected internal override void zl()
		{
			try
			{
				b.bF();
			}
			catch (IOException ex)
			{
				throw new CodedException(ex, 133, "Decompress data failed.");
			}
		}

		/// <summary>
		/// Writes the algorithm byte. The payload follows only when no output is attached, because
		/// streamed data arrives later through J. Without output, an empty payload throws code 131.
		/// </summary>
		protected internal override void zY(GrowableByteBuffer buffer)
		{
			FRS.O(buffer, (int)C, 1);
			if (!B())
			{
				if (payload.O() <= 0)
				{
					throw new CodedException(131, FgL.pH(131));
				}
				buffer.u(payload.w(), payload.O());
			}
		}

		/// <summary>
		/// Reads the algorithm byte and takes every remaining body byte as the payload.
		/// </summary>
		protected internal override void VF()
		{
			C = (byte)base.B(1);
			payload.D();
			((FRS)this).N(payload, -1);
		}

		/// <summary>
		/// base.ToString refills the shared buffer a, and these lines are appended to it. With
		/// input or output attached the data is shown as dynamic, plus the remaining chunk length
		/// when reading; otherwise the payload is written out through FgL.dd.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			((FRS)this).a.S("\r\n\tCompression Algorithm: ");
			((FRS)this).a.S(FgL.QB(f()));
			((FRS)this).a.S("\r\n\tCompressed Data: ");
			if (H() || B())
			{
				((FRS)this).a.S("[Dynamic Data]");
				if (H())
				{
					((FRS)this).a.S(", len = ");
					((FRS)this).a.T(T());
				}
			}
			else
			{
				FgL.dd(K(), E(), ((FRS)this).a);
			}
			return (string)((FRS)this).a.i();
		}
	}

	/// <summary>
	/// Output stream at the end of FRL's write chain. It collects bytes in the 131072-byte array x
	/// and passes them to the packet's J when x is full, or on bV or bF.
	/// </summary>
	internal sealed class FRH : StreamWrapperBase
	{
		protected internal byte[] x;

		protected internal int jbm = 0;

		private CertBagElement.ajf target;

		internal FRH(FRL packet)
		{
			target = new CertBagElement.ajf();
			x = new byte[131072];
			target.W = packet;
		}

		/// <summary>
		/// Flushes before writing when x is full, so x never overflows; only the low 8 bits of
		/// value are kept.
		/// </summary>
		public override void jY(int value)
		{
			if (jbm >= 131072)
			{
				Q();
			}
			x[jbm++] = (byte)(value & 0xFF);
		}

		public override void jY(byte[] data)
		{
			ck(data, 0, data.Length);
		}

		/// <summary>
		/// Null data throws NullReferenceException, and an out-of-range offset or count throws
		/// Exception. Otherwise bytes go one at a time through jY(int), so flushing happens at the
		/// 131072-byte boundary.
		/// </summary>
		public override void ck(byte[] data, int offset, int count)
		{
			if (data == null)
			{
				throw new NullReferenceException();
			}
			if (offset < 0 || offset > data.Length || count < 0 || offset + count > data.Length || offset + count < 0)
			{
				throw new Exception();
			}
			if (count == 0)
			{
				return;
			}
			for (int index = 0; index < count; index++)
			{
				jY((int)data[offset + index]);
			}
		}

		public override void jY(string text)
		{
			jY(TextByteUtil.HP(text));
		}

		/// <summary>
		/// Keeps only the low 8 bits of value, as jY(int) does.
		/// </summary>
		public override void jY(long value)
		{
			jY((int)value);
		}

		public override void jY(char value)
		{
			jY((int)value);
		}

		public override void bV()
		{
			Q();
		}

		public override void bF()
		{
			Q();
		}

		/// <summary>
		/// Throws code 106 when no packet is set. Otherwise it passes x[0..jbm) to J and empties
		/// the buffer, even when jbm is 0.
		/// </summary>
		protected internal void Q()
		{
			if (target.W == null)
			{
				throw new CodedException(106, FgL.pH(106));
			}
			target.W.J(x, jbm);
			jbm = 0;
		}

		/// <summary>
		/// Runs a state machine that returns result only from state 3. Transitions depend on
		/// entries of FYH.A, wF.y, SaslPlainMechanism.S and nXQ.DK and on mode, key and counter.
		/// Its branches set result from Regex.IsMatch, from string.Contains, or to true, and state
		/// 9 also writes ndg.Dc[251].
		/// </summary>
		internal static bool f<T0, T1>(T1 text, T0 pattern, int key, char mode) where T0 : class where T1 : class
		{
			bool result = false;
			int seed = 0;
			int counter = 0;
			int state = 2;
			char[] firstTable = FYH.A;
			byte[] secondTable = wF.y;
			int[] thirdTable = SaslPlainMechanism.S;
			char[] fourthTable = nXQ.DK;
			while (true)
			{
				switch (state)
				{
				case 0:
					result = Regex.IsMatch((string)(object)text, (string)(object)pattern);
					state = 11;
					break;
				case 1:
				case 7:
					result = true;
					state = 11;
					break;
				case 2:
					counter = 0;
					state = firstTable[23] - 16374;
					break;
				case 3:
					return result;
				case 4:
					switch ((mode ^ key) - 95 ^ counter)
					{
					case 0:
						state = 12;
						break;
					case 1:
						state = 0;
						break;
					default:
						state = 7;
						break;
					}
					break;
				case 5:
				case 10:
					state = fourthTable[357] - 27033;
					break;
				case 6:
				case 11:
					counter++;
					seed = mode * mode;
					seed = mode + seed;
					state = secondTable[115] - 146;
					break;
				case 9:
					ndg.Dc[251] = (char)((ndg.Dc[251] | key) & 32);
					state = (seed % 2 != 0) ? 4 : (thirdTable[32] - 37438);
					break;
				case 12:
					result = ((string)(object)text).Contains((string)(object)pattern);
					state = 11;
					break;
				default:
					state = 2;
					break;
				}
			}
		}

		internal sealed class ProviderAlgorithmLists
		{
			internal IList F;

			internal IList D;

			internal ProviderAlgorithmLists()
			{
			}
		}
	}
}

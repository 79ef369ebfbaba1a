/*
 * Reads and writes ASCII-armored blocks: BEGIN and END marker lines, "Name: value" headers, a
 * blank line, body lines, a "=" checksum line and, for signed messages, a dash-escaped clear-text
 * section followed by a signature block. ProcessLine parses one line at a time, moving parseState
 * through 0 begin, 1 headers, 2 signed text, 3 body, 4 checksum and 5 done. ParseLines feeds it
 * from a whole buffer. ReadStream, then Read or ReadByte, feed it from a stream through FillBuffer
 * and ReadLine. Output comes either all at once from WriteArmor or as a stream through BeginWrite,
 * Write, Flush and FinishWrite, where FlushBuffers cuts the body into lines and folds in a running
 * checksum.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Asn1Codec
{
	internal sealed class ArmoredStream : ConnectionBase, IHashSource, IBufferWriter
	{
		/// <summary>
		/// Kinds 0 to 6 index GetBlockTitle and match the literal numbers used throughout the
		/// class.
		/// </summary>
		public const int MessageKind = 0;

		public const int PublicKeyKind = 1;

		public const int PrivateKeyKind = 2;

		/// <summary>
		/// Kinds 3 and 4 share one title; ProcessLine tells them apart by what follows it.
		/// </summary>
		public const int MessagePartKind = 3;

		public const int MessageLastPartKind = 4;

		public const int SignatureKind = 5;

		public const int SignedMessageKind = 6;

		/// <summary>
		/// ProcessLine tries titles only below this count, so a begin line matching none of them
		/// fails with error 102.
		/// </summary>
		public const int BlockKindCount = 7;

		/// <summary>
		/// In this kind, reads and writes bypass the armor entirely and move raw bytes.
		/// </summary>
		public const int NoArmorKind = 99;

		private const string Dash = "-";

		private const string DashLine = "-----";

		private const string BeginPrefix = "-----BEGIN ";

		private const string EndPrefix = "-----END ";

		private const string HeaderSeparator = ": ";

		private const string ChecksumPrefix = "=";

		private const string DashEscape = "- ";

		private const string HashHeader = "Hash";

		/// <summary>
		/// These values match the literal parseState numbers in ProcessLine, FillBuffer and the
		/// write path.
		/// </summary>
		private const int StateBegin = 0;

		private const int StateHeaders = 1;

		private const int StateSignedText = 2;

		private const int StateBody = 3;

		private const int StateChecksum = 4;

		private const int StateDone = 5;

		/// <summary>
		/// Values sit at the same index as the header names held in the shared state; RemoveHeader,
		/// SetHeaderName and SetHeaderValue keep the two lists in step.
		/// </summary>
		private FormVariableList headerValues;

		/// <summary>
		/// Hash header values of a signed message, joined with commas on read and written back as
		/// one Hash line by WriteHeader.
		/// </summary>
		private ByteBuffer2 hashNames;

		/// <summary>
		/// Clear text of a signed message with dash escapes removed, lines joined by NewLine.
		/// </summary>
		private ByteBuffer2 signedText;

		private int parseState;

		/// <summary>
		/// Reset sets this to 64; it bounds both body line length and wrapped header lines.
		/// </summary>
		private int lineWidth;

		private bool wrapHeaders;

		/// <summary>
		/// On read, this holds line data that did not fit the 1572864-byte buffer, for the next
		/// FillBuffer. On write, it holds body text shorter than one line or a partial clear-text
		/// line.
		/// </summary>
		private ByteBuffer2 pendingOutput;

		/// <summary>
		/// On read, this holds raw input chunks that ReadLine splits at newlines. On write, it
		/// holds clear text waiting to be escaped.
		/// </summary>
		private byte[] lineBuffer;

		private int lineLength;

		private BufferedStreamBase output;

		private ArmorStates.ArmorState state;

		public ArmoredStream()
		{
			state = new ArmorStates.ArmorState();
			state.c = new FormVariableList();
			headerValues = new FormVariableList();
			state.b = new ByteBuffer2();
			hashNames = new ByteBuffer2();
			signedText = new ByteBuffer2();
			// The 1572864-byte (1.5 MiB) size is the limit that every fill, flush and chunk
			// calculation below compares against.
			state.d = new byte[1572864];
			pendingOutput = new ByteBuffer2();
			lineBuffer = new byte[1572864];
			Reset();
			// A Version header is added only when the helper returns a string that passes the
			// length check, so a new instance may start with zero headers.
			IComparable<string> version = CryptoHelper.X();
			if (!TextCodec3.IsNullOrShort((string)version))
			{
				state.c.j("Version");
				headerValues.j((object)version as string);
			}
			int num = 0;
			state.i = num;
			int num2 = 0;
			state.X = num2;
			int num3 = 0;
			state.n = num3;
			lineLength = 0;
			int num4 = 0;
			state.T = num4;
			object source = null;
			state.l = source as BufferedStreamBase;
			output = null;
			IOffsetReader reader = null;
			state.Y = reader;
		}

		public int GetHeaderCount()
		{
			int result = state.c.r();
			return result;
		}

		/// <summary>
		/// The same count goes to both name and value lists. ProcessLine calls this with one more
		/// than the current header count before filling the new index.
		/// </summary>
		public void RemoveHeader(int count)
		{
			state.c.m(count);
			headerValues.m(count);
		}

		public string GetHeaderName(int index)
		{
			System.IComparable name = state.c.a(index);
			return name as string;
		}

		public void SetHeaderName(int index, string name)
		{
			state.c.l(index, name);
		}

		public string GetHeaderValue(int index)
		{
			System.IComparable value = headerValues.a(index);
			return (string)value;
		}

		public void SetHeaderValue(int index, string value)
		{
			headerValues.l(index, value);
		}

		public int GetBlockType()
		{
			int result = state.K;
			return result;
		}

		public void SetBlockType(int blockType)
		{
			state.K = blockType;
		}

		/// <summary>
		/// Returns the line width set by SetLineWidth.
		/// </summary>
		public int GetOsMajor()
		{
			int result = lineWidth;
			return result;
		}

		public void SetLineWidth(int width)
		{
			lineWidth = width;
		}

		public bool GetWrapHeaders()
		{
			bool result = wrapHeaders;
			return result;
		}

		public void SetWrapHeaders(bool wrap)
		{
			wrapHeaders = wrap;
		}

		public string GetText()
		{
			System.IComparable text = signedText.Q();
			return (string)text;
		}

		public void AppendText(string text)
		{
			signedText.i(text);
		}

		public string GetHashNames()
		{
			System.Collections.Generic.IEnumerable<char> names = hashNames.Q();
			return names as string;
		}

		public void AddHashName(string name)
		{
			hashNames.i(name);
		}

		public byte[] GetOutputBytes()
		{
			System.Array bytes = state.b.j();
			return bytes as byte[];
		}

		public int GetOutputLength()
		{
			int result = state.b.S();
			return result;
		}

		public void AppendOutputBytes(byte[] data, int length)
		{
			state.b.X(data, length);
		}

		public int GetPosition()
		{
			int result = 0;
			return result;
		}

		/// <summary>
		/// Parses a complete armored block from memory. As an example, take the lines BEGIN PGP
		/// MESSAGE, "Version: x", a blank line, body lines, "=abcd" and END. The states then move 0
		/// to 1 at the begin line, stay at 1 for the header, go to 3 at the blank line and append
		/// each body line. At "=abcd" they go to 4 and check "abcd", and at the end line they reach
		/// 5, which stops the loop.
		/// </summary>
		public void ParseLines(ByteBuffer2 input, bool allowTrailing)
		{
			// Empty input is rejected before Reset, so existing contents survive this error.
			if (input.S() <= 0)
			{
				throw new PgpException(101, CryptoHelper.qW(101));
			}
			Reset();
			ByteBuffer2 line = new ByteBuffer2();
			ByteBuffer2 lineData = new ByteBuffer2();
			int end = 0;
			int start = 0;
			string text = input.Q().ToString();
			do
			{
				start = end;
				// end is the next newline at or after start, or the input length when no newline
				// is left; the text in between forms one line.
				end = RequestOptions.FindIndex<string, string>(text, "\n", start, '϶', 'Ά');
				if (end < 0)
				{
					end = input.S();
				}
				line.i(TextCodec3.SubstringRange(text, start, end));
				CryptoHelper.qN(line);
				lineData.K();
				ProcessLine(line, lineData);
				switch (parseState)
				{
				case 2:
					signedText.f(lineData.j(), lineData.S());
					break;
				// Body text is gathered raw here; it is converted as a whole once the checksum
				// line arrives.
				case 3:
					state.b.f(lineData.j(), lineData.S());
					break;
				case 4:
				{
					ByteBuffer2 checksum = new ByteBuffer2();
					// The stored body is converted before the checksum is computed over it. A
					// mismatch with the four characters after "=" throws 103.
					state.b.a();
					ComputeChecksum(state.b, checksum);
					if (!checksum.jj(lineData.Q()))
					{
						throw new PgpException(103, CryptoHelper.qW(103));
					}
					break;
				}
				case 0:
				case 1:
				case 5:
					break;
				}
				// Steps past the newline so the next line starts after it.
				end++;
			}
			while (end <= input.S() && parseState != 5);
			// Stopping short of state 5 is an error. The one exception is allowTrailing with state
			// 0, where only blank lines were seen.
			if (parseState != 5 && (!allowTrailing || parseState != 0))
			{
				throw new PgpException(101, CryptoHelper.qW(101));
			}
			// The stop position goes back to the input buffer, so a caller can continue with any
			// text after this block.
			if (allowTrailing)
			{
				input.jT(end);
			}
		}

		/// <summary>
		/// Writes the whole block from stored data. A signed message first gets its header with the
		/// Hash line and its escaped clear-text lines. It then switches to kind 5, so a signature
		/// block with the normal headers, body, checksum and end line follows.
		/// </summary>
		public void WriteArmor(ByteBuffer2 target)
		{
			object checksum = new ByteBuffer2();
			int blockType = state.K;

			if (blockType == 6)
			{
				WriteHeader(blockType, target, true);
				int end = 0;
				int start = 0;
				do
				{
					start = end;
					// Each pass takes one newline-separated clear-text line; end + 1 skips the
					// newline, and the last line runs to the text length.
					end = signedText.z("\n", start);
					end = (end >= 0) ? end : signedText.S();
					object line = new ByteBuffer2();
					(line as ByteBuffer2).V(signedText.jd(start), end - start);
					EscapeLine(line as ByteBuffer2);
					target.O(((ByteBuffer2)line).Q());
					end++;
				}
				while (end <= signedText.S());
				blockType = 5;
			}
			WriteHeader(blockType, target, false);
			target.fB(state.b.j(), state.b.S());
			// Ensures the checksum line starts on its own line even when the body lacks a trailing
			// newline.
			if (target.jL(target.S() - 1) != '\n')
			{
				target.O(ProtocolConstants.NewLine);
			}
			target.O("=");
			ComputeChecksum(state.b, (ByteBuffer2)checksum);
			target.O((checksum as ByteBuffer2).Q());
			target.O(ProtocolConstants.NewLine);
			target.O("-----END ");
			target.O(GetBlockTitle(blockType));
			target.O(DashLine);
			target.O(ProtocolConstants.NewLine);
		}

		/// <summary>
		/// Returns the first header whose name compares equal, or -1. A name rejected by the helper
		/// check also yields -1 without scanning.
		/// </summary>
		public int FindHeaderIndex(string name)
		{
			int index;
			if (CryptoHelper.qr(name))
			{
				index = -1;
			}
			else
			{
				for (int i = 0; i < GetHeaderCount(); i++)
				{
					if (XmlName.AreEqual<string, string>(name, this.GetHeaderName(i), 41, 94))
					{
						return i;
					}
				}
				index = -1;
			}
			return index;
		}

		public void SetProgressHandler(IOffsetReader handler)
		{
			ArmoredStream self = this;
			object reader = handler;
			self.state.Y = (reader as IOffsetReader);
		}

		/// <summary>
		/// Prepares streamed reading: clears state, stores the source and seeds the running
		/// checksum. If the first byte fails the armor test, or the stream is empty and allowEmpty
		/// is set, the instance switches to kind 99 and later reads return raw bytes. Otherwise
		/// lines are parsed until the clear text, body or checksum begins, and Read takes over from
		/// there.
		/// </summary>
		public void ReadStream(BufferedStreamBase input, bool allowEmpty)
		{
			Reset();
			ArmoredStream self = this;
			object source = input;
			self.state.l = (source as BufferedStreamBase);
			ArmoredStream self2 = this;
			int crcInit = 11994318;
			self2.state.T = crcInit;
			object firstByte = new byte[1];
			try
			{
				int read = state.l.ReadRange(firstByte as byte[], 0, 1);
				// An empty stream is an error (141) unless the caller allows it.
				if (!allowEmpty && read < 1)
				{
					throw new PgpException(141, CryptoHelper.qW(141));
				}
				this.ReportProgress(read);
				if (read < 1 || !CryptoHelper.X((byte)(((byte[])firstByte)[0] & 0xFF)))
				{
					if (read > 0)
					{
						state.d[state.X++] = (byte)(((byte[])firstByte)[0] & 0xFF);
					}
					ArmoredStream self3 = this;
					int noArmor = 99;
					self3.state.K = noArmor;
					return;
				}
			}
			catch (IOException ioex)
			{
				throw new PgpException(115, AtomFeed.ConcatValues<string, string>("An I/O exception has occurred: ", PgpException.Y(ioex), 63, 6));
			}
			object lineInput = new ByteBuffer2();
			(lineInput as ByteBuffer2).X((byte[])firstByte, 1);
			object lineData = new ByteBuffer2();
			// Running out of input before the body starts throws 101 through this conditional
			// throw.
			while ((ReadLine((ByteBuffer2)lineInput) >= 0) ? true : throw new PgpException(101, CryptoHelper.qW(101)))
			{
				ProcessLine((ByteBuffer2)lineInput, lineData as ByteBuffer2);
				((ByteBuffer2)lineInput).K();
				((ByteBuffer2)lineData).K();
				if (parseState == 2 || parseState == 3 || parseState == 4)
				{
					break;
				}
			}
		}

		public int Read(byte[] buffer, int count)
		{
			int result = ReadBytes(buffer, count, false);
			return result;
		}

		/// <summary>
		/// The first byte comes through ReadNextByte, so -1 means nothing was left. The rest is
		/// copied in chunks from the decode buffer, refilling as needed. The result can be shorter
		/// than count at end of data. For example, count 10 with 4 bytes buffered copies 4,
		/// refills, then copies up to 6 more. buffer must hold at least one byte.
		/// </summary>
		public int ReadBytes(byte[] buffer, int count, bool readSignedText)
		{
			int value = ReadNextByte(readSignedText);
			if (value == -1)
			{
				return value;
			}
			buffer[0] = (byte)value;
			int offset = 1;
			count--;
			while (count > 0)
			{
				if (state.i >= state.X)
				{
					FillBuffer(readSignedText);
					if (state.X == 0)
					{
						return offset;
					}
				}
				// chunk is the smaller of the bytes still wanted and the bytes buffered.
				int chunk = (count >= state.X - state.i) ? (state.X - state.i) : count;
				CryptoHelper.A(state.d, state.i, buffer, offset, chunk);
				count -= chunk;
				state.i = state.i + chunk;
				offset += chunk;
			}
			return offset;
		}

		public int ReadByte()
		{
			int result = ReadNextByte(false);
			return result;
		}

		/// <summary>
		/// Returns a value from 0 to 255, or -1 once FillBuffer finds no more data for the
		/// requested section.
		/// </summary>
		public int ReadNextByte(bool readSignedText)
		{
			int result = -1;
			if (state.i >= state.X)
			{
				FillBuffer(readSignedText);
				if (state.X == 0)
				{
					return result;
				}
			}
			byte[] data = state.d;
			int position = state.i;
			state.i = position + 1;
			result = (data[position] & 0xFF);
			return result;
		}

		/// <summary>
		/// Starts streamed output. Counters are cleared and the checksum is seeded with the same
		/// value ComputeChecksum uses. For armored kinds, the begin header is written at once.
		/// parseState is reused to track the write phase: 2 while clear text of a signed message is
		/// expected, 3 for body data.
		/// </summary>
		public void BeginWrite(BufferedStreamBase target)
		{
			output = target;
			pendingOutput.K();
			ArmoredStream self = this;
			int zero = 0;
			self.state.i = zero;
			ArmoredStream self2 = this;
			int zero2 = 0;
			self2.state.X = zero2;
			ArmoredStream self3 = this;
			int zero3 = 0;
			self3.state.n = zero3;
			lineLength = 0;
			ArmoredStream self4 = this;
			int crcInit = 11994318;
			self4.state.T = crcInit;
			if (state.K != 99)
			{
				parseState = ((state.K != 6) ? 3 : 2);
				object header = new ByteBuffer2();
				WriteHeader(state.K, header as ByteBuffer2, state.K == 6);
				WriteOutput(((ByteBuffer2)header).j(), 0, (header as ByteBuffer2).S());
			}
		}

		/// <summary>
		/// Flushes everything, writes any short final body line, then writes "=" with the running
		/// checksum and the end line. A signed message closes with the signature title, because its
		/// last block is the signature.
		/// </summary>
		public void FinishWrite(bool final)
		{
			if (state.K != 99)
			{
				this.FlushBuffers(false);
				if (pendingOutput.S() > 0)
				{
					pendingOutput.O(ProtocolConstants.NewLine);
					WriteOutput(pendingOutput.j(), 0, pendingOutput.S());
					pendingOutput.K();
				}
				object footer = new ByteBuffer2();
				object crc = new ByteBuffer2();
				(footer as ByteBuffer2).O("=");
				EncodeCrc(state.T, (ByteBuffer2)crc);
				((ByteBuffer2)footer).O(((ByteBuffer2)crc).Q());
				((ByteBuffer2)footer).O(ProtocolConstants.NewLine);
				(footer as ByteBuffer2).O("-----END ");
				(footer as ByteBuffer2).O(GetBlockTitle((state.K == 6) ? 5 : state.K));
				(footer as ByteBuffer2).O(DashLine);
				((ByteBuffer2)footer).O(ProtocolConstants.NewLine);
				WriteOutput((footer as ByteBuffer2).j(), 0, ((ByteBuffer2)footer).S());
				parseState = 5;
			}
		}

		public void Write(byte[] data, int count)
		{
			WriteBuffered(data, count, false);
		}

		/// <summary>
		/// Kind 99 writes straight through. Otherwise bytes are copied into the clear-text line
		/// buffer (toLineBuffer) or the body buffer, and FlushBuffers runs whenever the chosen
		/// buffer is full. For example, 2,000,000 bytes into an empty body buffer copy 1572864,
		/// flush, then copy 427136. For a signed message, clear text must be written before body
		/// data, because the first full flush closes the clear-text section.
		/// </summary>
		public void WriteBuffered(byte[] data, int count, bool toLineBuffer)
		{
			if (state.K == 99)
			{
				WriteOutput(data, 0, count);
				return;
			}
			int offset = 0;
			while (count > 0)
			{
				if ((toLineBuffer ? lineLength : state.X) >= 1572864)
				{
					this.FlushBuffers(toLineBuffer);
				}
				int chunk = CryptoHelper.vb(count, 1572864 - (toLineBuffer ? lineLength : state.X));
				CryptoHelper.A(data, offset, toLineBuffer ? lineBuffer : state.d, toLineBuffer ? lineLength : state.X, chunk);
				if (toLineBuffer)
				{
					lineLength += chunk;
				}
				else
				{
					ArmoredStream self = this;
					int length = self.state.X + chunk;
					self.state.X = length;
				}
				offset += chunk;
				count -= chunk;
			}
		}

		public void WriteByte(int value)
		{
			WriteSingleByte(value, false);
		}

		/// <summary>
		/// Same buffering rules as WriteBuffered, for one byte.
		/// </summary>
		public void WriteSingleByte(int value, bool toLineBuffer)
		{
			if (state.K == 99)
			{
				this.WriteOutputByte(value);
				return;
			}
			if ((toLineBuffer ? lineLength : state.X) >= 1572864)
			{
				this.FlushBuffers(toLineBuffer);
			}
			if (toLineBuffer)
			{
				lineBuffer[lineLength++] = (byte)value;
			}
			else
			{
				byte[] data = state.d;
				int position = state.X;
				state.X = position + 1;
				data[position] = (byte)value;
			}
		}

		/// <summary>
		/// Only a full body buffer is encoded here. Partial data stays buffered until FinishWrite,
		/// and only the underlying stream is flushed.
		/// </summary>
		public void Flush()
		{

			if (state.X >= 1572864)
			{
				this.FlushBuffers(false);
			}
			try
			{
				output.Flush();
			}
			catch (IOException ex)
			{
				ByteBuffer2 message = new ByteBuffer2();
				message.i("An I/O exception has occurred: ");
				message.O(PgpException.Y(ex));
				throw new PgpException(ex, 116, message.Q());
			}
		}

		/// <summary>
		/// Restores defaults shared by reading and writing: no headers, no data, kind 0, state 0,
		/// width 64, wrapping on and a zero checksum. The first-line flag is set again, so
		/// ProcessLine adds no newline before the first clear-text line.
		/// </summary>
		private void Reset()
		{
			state.c.K();
			headerValues.K();
			state.b.K();
			hashNames.K();
			signedText.K();
			ArmoredStream self = this;
			int zero = 0;
			self.state.K = zero;
			parseState = 0;
			lineWidth = 64;
			ArmoredStream self2 = this;
			bool firstLine = true;
			self2.state.S = firstLine;
			wrapHeaders = true;
			pendingOutput.K();
			ArmoredStream self3 = this;
			int zero2 = 0;
			self3.state.i = zero2;
			ArmoredStream self4 = this;
			int zero3 = 0;
			self4.state.X = zero3;
			ArmoredStream self5 = this;
			int zero4 = 0;
			self5.state.n = zero4;
			lineLength = 0;
			ArmoredStream self6 = this;
			int crc = 0;
			self6.state.T = crc;
		}

		/// <summary>
		/// Refills the decode buffer from position 0. Kind 99 reads raw bytes. Armored input first
		/// takes overflow left from the previous call, then parses lines until the block ends, the
		/// buffer fills, or the section changes away from the one requested. For example, a body
		/// read stops when it meets clear text.
		/// </summary>
		private void FillBuffer(bool readSignedText)
		{
			state.i = 0;
			state.X = 0;
			if (state.K == 99)
			{
				try
				{
					state.X = state.l.ReadRange(state.d, 0, 101);
					if (state.X < 0)
					{
						state.X = 0;
					}
					this.ReportProgress(state.X);
				}
				catch (IOException ioex)
				{
					throw new PgpException(115, AtomFeed.ConcatValues<string, string>("An I/O exception has occurred: ", PgpException.Y(ioex), 285, 292));
				}
				return;
			}
			// Armored reading needs ReadStream to have set a source first.
			if (state.l == null)
			{
				throw new PgpException(101, CryptoHelper.qW(101));
			}
			if (pendingOutput.S() >= 1572864)
			{
				CryptoHelper.A(pendingOutput.j(), 0, state.d, state.X, 1572864);
				state.X = state.X + 1572864;
				pendingOutput.jT(state.X);
			}
			else if (pendingOutput.S() > 0)
			{
				CryptoHelper.A(pendingOutput.j(), 0, state.d, state.X, pendingOutput.S());
				state.X = state.X + pendingOutput.S();
				pendingOutput.K();
			}
			ByteBuffer2 line = new ByteBuffer2();
			ByteBuffer2 lineData = new ByteBuffer2();
			ByteBuffer2 checksum = new ByteBuffer2();
			while (parseState != 5 && state.X < 1572864)
			{
				// Stops when the state is signed text or body but not the section this call asked
				// for.
				if (!(parseState != 3 && parseState != 2 || parseState == (readSignedText ? 2 : 3)))
				{
					break;
				}
				line.K();
				lineData.K();
				if (ReadLine(line) < 0)
				{
					if (parseState == 5)
					{
						break;
					}
					throw new PgpException(101, CryptoHelper.qW(101));
				}
				ProcessLine(line, lineData);
				if (parseState == 3 || parseState == 2)
				{
					// Line data beyond the free space is carried in pendingOutput, so no line is
					// split and lost.
					int available = 1572864 - state.X;
					int count;
					if (lineData.S() > available)
					{
						pendingOutput.X(lineData.jM(available), lineData.S() - available);
						count = available;
					}
					else
					{
						count = lineData.S();
					}
					CryptoHelper.A(lineData.j(), 0, state.d, state.X, count);
					state.X = state.X + count;
				}
				else if (parseState == 4)
				{
					// The checksum text is kept and compared only after this fill's data is folded
					// into the running checksum.
					checksum.jX(lineData);
				}
			}
			// Body bytes are converted, and the result replaces the raw line text in the buffer.
			// The running checksum covers the converted bytes across all fills.
			if (!readSignedText && state.X > 0)
			{
				ByteBuffer2 decoded = new ByteBuffer2();
				decoded.X(state.d, state.X);
				decoded.a();
				state.T = UpdateCrc(decoded, state.T);
				CryptoHelper.A(decoded.j(), 0, state.d, 0, decoded.S());
				state.X = decoded.S();
			}
			if (checksum.S() > 0)
			{
				ByteBuffer2 expected = new ByteBuffer2();
				EncodeCrc(state.T, expected);
				if (!checksum.jj(expected.Q()))
				{
					throw new PgpException(103, CryptoHelper.qW(103));
				}
			}
		}

		/// <summary>
		/// Builds one line from lineBuffer, refilling it from the source as needed, so a line split
		/// across reads is joined. For example, chunks "abc" and "de\n" give one line. Returns the
		/// line length, or -1 at end of input with nothing gathered. A final line without a newline
		/// is returned as is.
		/// </summary>
		private int ReadLine(ByteBuffer2 line)
		{
			int result = -1;
			while (true)
			{
				while (state.n < lineLength)
				{
					line.b(lineBuffer[state.n]);
					if (lineBuffer[state.n] == 10)
					{
						break;
					}
					state.n = state.n + 1;
				}
				if (state.n < lineLength)
				{
					// Moves past the newline, which was already appended to the line.
					state.n = state.n + 1;
					CryptoHelper.qN(line);
					result = line.S();
					return result;
				}
				state.n = 0;
				lineLength = 1572864;
				try
				{
					lineLength = state.l.ReadRange(lineBuffer, 0, lineLength);
					this.ReportProgress(lineLength);
				}
				catch (IOException ex)
				{
					throw new PgpException(115, AtomFeed.ConcatValues<string, string>("An I/O exception has occurred: ", PgpException.Y(ex), 64, 121));
				}
				if (lineLength <= 0)
				{
					if (line.S() > 0)
					{
						result = line.S();
					}
					return result;
				}
			}
		}

		/// <summary>
		/// Advances the parse state by one line and places any clear-text, body or checksum bytes
		/// into data for the caller.
		/// </summary>
		private void ProcessLine(ByteBuffer2 line, ByteBuffer2 data)
		{
			// Only clear-text lines skip the Y call, so their content reaches the caller unchanged
			// by it.
			if (parseState != 2)
			{
				line.Y();
			}
			switch (parseState)
			{
			case 0:
				// Blank lines before the begin marker are ignored.
				if (line.S() <= 0)
				{
					break;
				}
				if (!line.jc("-----BEGIN "))
				{
					throw new PgpException(101, CryptoHelper.qW(101));
				}
				line.jO(CryptoHelper.qh("-----BEGIN "));
				state.K = 0;
				while (state.K < 7)
				{
					if (line.jc(GetBlockTitle(state.K)))
					{
						if (state.K == 3 || state.K == 4)
						{
							// A "/" after the part title, as in PART 1/3, selects kind 3;
							// otherwise the part is taken as kind 4.
							state.K = ((line.jS("/") > 0) ? 3 : 4);
						}
						break;
					}
					state.K++;
				}
				if (state.K >= 7)
				{
					throw new PgpException(102, CryptoHelper.qW(102));
				}
				parseState = 1;
				break;
			case 1:
				if (line.S() <= 0)
				{
					// The blank line ends the headers. A signed message continues with clear text,
					// any other kind with body lines.
					parseState = ((state.K == 6) ? 2 : 3);
					break;
				}
				int separator = line.jS(": ");
				if (separator < 0)
				{
					throw new PgpException(101, CryptoHelper.qW(101));
				}
				ByteBuffer2 name = new ByteBuffer2();
				ByteBuffer2 value = new ByteBuffer2();
				name.V(line.Q(), separator);
				value.i(line.jd(separator + 2));
				// Inside a signed-message header, only Hash lines are allowed (else 104); their
				// values are collected comma-joined.
				if (state.K == 6)
				{
					if (!name.jj(HashHeader))
					{
						throw new PgpException(104, CryptoHelper.qW(104));
					}
					if (hashNames.S() > 0)
					{
						hashNames.O(",");
					}
					hashNames.O(value.Q());
					break;
				}
				int index;
				// A repeated header name appends its value directly to the earlier one, with no
				// separator. A new name takes the next index.
				if ((index = FindHeaderIndex(name.Q())) >= 0)
				{
					ByteBuffer2 combined = new ByteBuffer2();
					combined.i(GetHeaderValue(index));
					combined.O(value.Q());
					value.i(combined.Q());
				}
				else
				{
					index = GetHeaderCount();
					RemoveHeader(index + 1);
				}
				SetHeaderName(index, name.Q());
				SetHeaderValue(index, value.Q());
				break;
			case 2:
				if (state.K != 6)
				{
					throw new PgpException(101, CryptoHelper.qW(101));
				}
				// A begin line inside the clear text must start the signature block. The kind
				// becomes 5 and its headers are parsed next.
				if (line.jc("-----BEGIN "))
				{
					line.jO(CryptoHelper.qh("-----BEGIN "));
					if (!line.jc(GetBlockTitle(5)))
					{
						throw new PgpException(104, CryptoHelper.qW(104));
					}
					state.K = 5;
					parseState = 1;
				}
				else
				{
					if (line.jc(DashEscape))
					{
						line.jO(CryptoHelper.qh(DashEscape));
					}
					// The first clear-text line gets no leading newline; each later one is joined
					// by NewLine.
					if (state.S)
					{
						state.S = false;
					}
					else
					{
						data.O(ProtocolConstants.NewLine);
					}
					data.f(line.j(), line.S());
				}
				break;
			case 3:
				// A line of exactly "=" plus four characters is the checksum. Those four
				// characters are passed on and state 4 expects the end line next.
				if (line.jc("=") && line.S() == 5)
				{
					data.f(line.jM(1), 4);
					parseState = 4;
				}
				else
				{
					data.f(line.j(), line.S());
				}
				break;
			case 4:
				if (line.S() > 0)
				{
					if (!line.jc("-----END "))
					{
						throw new PgpException(101, CryptoHelper.qW(101));
					}
					line.jO(CryptoHelper.qh("-----END "));
					if (!line.jc(GetBlockTitle(state.K)))
					{
						throw new PgpException(101, CryptoHelper.qW(101));
					}
					parseState = 5;
					// The flag is cleared only after clear text was seen, so a parsed signed
					// message reports kind 6 again rather than 5.
					if (!state.S)
					{
						state.K = 6;
					}
				}
				break;
			}
		}

		/// <summary>
		/// Writes the begin line, then either the single Hash line for a signed header or every
		/// stored header, then the blank line that ends the header section.
		/// </summary>
		private void WriteHeader(int blockType, ByteBuffer2 target, bool signedHeader)
		{
			target.O("-----BEGIN ");
			target.O(GetBlockTitle(blockType));
			target.O(DashLine);
			target.O(ProtocolConstants.NewLine);
			if (signedHeader)
			{
				if (hashNames.S() > 0)
				{
					target.O(HashHeader);
					target.O(": ");
					target.O(hashNames.Q());
					if (target.jL(target.S() - 1) != '\n')
					{
						target.O(ProtocolConstants.NewLine);
					}
				}
			}
			else
			{
				for (int i = 0; i < GetHeaderCount(); i++)
				{
					object name = new ByteBuffer2();
					object val = new ByteBuffer2();
					((ByteBuffer2)name).i(this.GetHeaderName(i));
					((ByteBuffer2)val).i(this.GetHeaderValue(i));
					// With wrapping on, a long value is split and the name repeated on each line.
					// Each pass writes lineWidth minus name length minus 2 characters of the
					// value. For example, width 64 and name "Comment" give 55 per line, so a
					// 120-character value takes lines of 55, 55 and 10.
					while (wrapHeaders && ((ByteBuffer2)val).S() + ((ByteBuffer2)name).S() + CryptoHelper.qh(": ") > lineWidth)
					{
						target.O(((ByteBuffer2)name).Q());
						target.O(": ");
						target.m(((ByteBuffer2)val).Q(), lineWidth - ((ByteBuffer2)name).S() - CryptoHelper.qh(": "));
						if (target.jL(target.S() - 1) != '\n')
						{
							target.O(ProtocolConstants.NewLine);
						}
						((ByteBuffer2)val).jO(lineWidth - ((ByteBuffer2)name).S() - CryptoHelper.qh(": "));
					}
					target.O(((ByteBuffer2)name).Q());
					target.O(": ");
					target.O(((ByteBuffer2)val).Q());
					if (target.jL(target.S() - 1) != '\n')
					{
						target.O(ProtocolConstants.NewLine);
					}
				}
			}
			target.O(ProtocolConstants.NewLine);
		}

		/// <summary>
		/// I/O failures are rethrown as error 116, wrapping the original exception.
		/// </summary>
		private void WriteOutput(byte[] data, int offset, int count)
		{
			try
			{
				output.WriteRange(data, offset, count);
			}
			catch (IOException ex)
			{
				ByteBuffer2 message = new ByteBuffer2();
				message.i("An I/O exception has occurred: ");
				message.O(PgpException.Y(ex));
				throw new PgpException((Exception)ex, 116, message.Q());
			}
		}

		private void WriteOutputByte(int value)
		{
			try
			{
				output.Write(value);
			}
			catch (IOException ex)
			{
				ByteBuffer2 message = new ByteBuffer2();
				message.i("An I/O exception has occurred: ");
				message.O(PgpException.Y(ex));
				throw new PgpException((Exception)ex, 116, message.Q());
			}
		}

		/// <summary>
		/// Clear text comes first. Any held partial line is prepended, then each complete line in
		/// lineBuffer is dash-escaped and written. A final partial line is held when
		/// keepPartialLine is set, otherwise written. The final flush of signed text then opens the
		/// signature block and moves to state 3. Body bytes then update the running checksum, are
		/// converted, and are written in lines of lineWidth plus CRLF.
		/// </summary>
		private void FlushBuffers(bool keepPartialLine)
		{
			if (lineLength > 0)
			{
				object line = new ByteBuffer2();
				(line as ByteBuffer2).jX(pendingOutput);
				pendingOutput.K();
				int k = 0;
				while (k < lineLength)
				{
					((ByteBuffer2)line).b(lineBuffer[k]);
					if (lineBuffer[k] == 10)
					{
						EscapeLine((ByteBuffer2)line);
						WriteOutput(((ByteBuffer2)line).j(), 0, (line as ByteBuffer2).S());
						((ByteBuffer2)line).K();
					}
					k++;
				}
				lineLength = 0;
				if (((ByteBuffer2)line).S() > 0)
				{
					if (keepPartialLine)
					{
						pendingOutput.jX(line as ByteBuffer2);
					}
					else
					{
						EscapeLine(line as ByteBuffer2);
						WriteOutput(((ByteBuffer2)line).j(), 0, ((ByteBuffer2)line).S());
					}
				}
				else if (!keepPartialLine)
				{
					// When the clear text ended with a newline, the final flush still writes a
					// CRLF before the signature block.
					WriteOutput(ProtocolConstants.CrLfBytes, 0, 2);
				}
			}
			if (!keepPartialLine && parseState == 2)
			{
				object header = new ByteBuffer2();
				WriteHeader(5, (ByteBuffer2)header, false);
				WriteOutput(((ByteBuffer2)header).j(), 0, ((ByteBuffer2)header).S());
				parseState = 3;
			}
			if (state.X > 0)
			{
				ArmoredStream self = this;
				int crc = ComputeCrc(state.d, state.X, state.T);
				self.state.T = crc;
				pendingOutput.j(TextCodec3.ConvertSegmentWithFlag(state.d, 0, state.X, false));
				ArmoredStream self2 = this;
				int zero = 0;
				self2.state.X = zero;
				int offset = 0;
				int remaining = pendingOutput.S();
				System.Array encoded = pendingOutput.j();
				// Only full lines are written. For example, 200 characters at width 64 give three
				// lines (192) and leave 8 for the next flush or FinishWrite.
				while (remaining >= lineWidth)
				{
					WriteOutput((byte[])encoded, offset, lineWidth);
					WriteOutput(ProtocolConstants.CrLfBytes, 0, 2);
					offset += lineWidth;
					remaining -= lineWidth;
				}
				pendingOutput.jT(offset);
			}
		}

		/// <summary>
		/// A line starting with "-" gets "- " in front, so "-----BEGIN" becomes "- -----BEGIN" and
		/// cannot be taken for a marker; ProcessLine removes this prefix in state 2. NewLine is
		/// always appended.
		/// </summary>
		private void EscapeLine(ByteBuffer2 line)
		{
			CryptoHelper.qN(line);
			if (line.jc("-"))
			{
				object escaped = new ByteBuffer2();
				(escaped as ByteBuffer2).i(DashEscape);
				(escaped as ByteBuffer2).O(line.Q());
				line.i(((ByteBuffer2)escaped).Q());
			}
			line.O(ProtocolConstants.NewLine);
		}

		private void ReportProgress(long count)
		{
			if (state.Y != null)
			{
				state.Y.ReportWritten(count);
			}
		}

		/// <summary>
		/// Kinds 3 and 4 both return the part title; any other unknown kind yields an empty string.
		/// </summary>
		private static string GetBlockTitle(int blockType)
		{
			object title;
			switch (blockType)
			{
			case 0:
				title = "PGP MESSAGE";
				break;
			case 1:
				title = "PGP PUBLIC KEY BLOCK";
				break;
			case 2:
				title = "PGP PRIVATE KEY BLOCK";
				break;
			case 3:
			case 4:
				title = "PGP MESSAGE, PART ";
				break;
			case 5:
				title = "PGP SIGNATURE";
				break;
			case 6:
				title = "PGP SIGNED MESSAGE";
				break;
			default:
				title = "";
				break;
			}
			return title as string;
		}

		private static int UpdateCrc(ByteBuffer2 data, int crc)
		{
			int result = ComputeCrc(data.j(), data.S(), crc);
			return result;
		}

		/// <summary>
		/// Table-driven checksum: each byte shifts the value left 8 bits and XORs a table entry
		/// chosen by bits 16 to 23 XOR the byte. High bits are not masked here; EncodeCrc keeps
		/// only the low 24. Zero length returns crc unchanged.
		/// </summary>
		private static int ComputeCrc(byte[] data, int length, int crc)
		{
			int num = crc;
			int result;
			if (length <= 0)
			{
				result = num;
			}
			else
			{
				for (int i = 0; i < length; i++)
				{
					num = (num << 8) ^ CryptoHelper.ebg[((num >> 16) ^ data[i]) & 0xFF];
				}
				result = num;
			}
			return result;
		}

		private static void EncodeCrc(int crc, ByteBuffer2 target)
		{
			// Keeps the low 24 bits and writes them as 3 bytes, which become the text compared
			// against the four characters after "=".
			crc &= 16777215;
			object encoded = new ByteBuffer2();
			CryptoHelper.Dh((ByteBuffer2)encoded, crc, 3);
			target.K();
			target.fB((encoded as ByteBuffer2).j(), 3);
		}

		private static void ComputeChecksum(ByteBuffer2 data, ByteBuffer2 target)
		{
			// Starts from the same seed as ReadStream and BeginWrite, so one-shot and streamed
			// checksums agree.
			ArmoredStream.EncodeCrc(ArmoredStream.UpdateCrc(data, 11994318), target);
		}

		/// <summary>
		/// One-shot helper. The new instance carries the constructor's Version header when one was
		/// added.
		/// </summary>
		public static void WriteArmorBlock(ByteBuffer2 target, byte[] data, int length, int blockType)
		{
			IHashSource source = new ArmoredStream();
			(source as ArmoredStream).AppendOutputBytes(data, length);
			(source as ArmoredStream).SetBlockType(blockType);
			(source as ArmoredStream).WriteArmor(target);
		}
	}
}

/*
 * Converts between binary data and OpenPGP ASCII armor: BEGIN and END marker lines, "Key: Value"
 * headers, an optional dash-escaped clear text for signed messages, the body lines, and a checksum
 * line starting with "=". Whole-buffer use goes through ReadArmorText, WriteArmor and the static
 * Encode. Streaming use needs ReadFromStream before ReadBytes or ReadRawByte, and BeginEncode
 * before WriteBytes or WriteByte, with FinishArmor last. ParseLine runs a line-level state machine
 * from Begin through Headers, ClearText or Body, and Checksum to Done. Reading and writing share
 * the two large byte buffers, their cursors and a running checksum held in context, and the
 * Finished type passes bytes through unarmored.
 */
using System;
using System.IO;
using MelmeTro;

namespace Asn1Codec
{
	/// <summary>
	/// Reads and writes OpenPGP ASCII-armored blocks.
	/// </summary>
	internal sealed class ArmorStream : KeyBase, IPacketSource, IPacketWriter
	{
		/// <summary>
		/// These explicit interface members only forward to the public methods, so GetAvailable
		/// always reports 0 through GetZeroCount.
		/// </summary>
		int IPacketSource.GetAvailable() { return this.GetZeroCount(); }
		int IPacketSource.Read(byte[] buffer, int count) { return this.ReadBytes(buffer, count); }
		void IPacketWriter.Finish(bool close) { this.FinishArmor(close); }
		void IPacketWriter.Flush() { this.FlushOutput(); }
		void IPacketWriter.Write(byte[] buffer, int count) { this.WriteBytes(buffer, count); }
		/// <summary>
		/// "PGP MESSAGE" block.
		/// </summary>
		public const int MessageBlock = 0;
		
		/// <summary>
		/// "PGP PUBLIC KEY BLOCK" block.
		/// </summary>
		public const int PublicKeyBlock = 1;
		
		/// <summary>
		/// "PGP PRIVATE KEY BLOCK" block.
		/// </summary>
		public const int PrivateKeyBlock = 2;
		
		/// <summary>
		/// "PGP MESSAGE, PART x/y" block.
		/// </summary>
		public const int PartHeaderBlock = 3;
		
		/// <summary>
		/// "PGP MESSAGE, PART x" block.
		/// </summary>
		public const int PartBodyBlock = 4;
		
		/// <summary>
		/// "PGP SIGNATURE" block.
		/// </summary>
		public const int SignatureBlock = 5;
		
		/// <summary>
		/// "PGP SIGNED MESSAGE" block with clear text.
		/// </summary>
		public const int SignedMessageBlock = 6;
		
		/// <summary>
		/// Unknown block type.
		/// </summary>
		public const int UnknownBlock = 7;
		
		/// <summary>
		/// Data is passed through without armor.
		/// </summary>
		public const int Finished = 99;
		
		/// <summary>
		/// EscapeLine prefixes any clear-text line starting with this, so such a line cannot be
		/// taken for a BEGIN marker.
		/// </summary>
		private const string Dash = "-";
		
		private const string Dashes = "-----";
		
		private const string BeginMarker = "-----BEGIN ";
		
		private const string EndMarker = "-----END ";
		
		private const string HeaderSeparator = ": ";
		
		private const string ChecksumPrefix = "=";
		
		/// <summary>
		/// Added on write before clear-text lines that start with a dash, and stripped on read in
		/// the ClearText state.
		/// </summary>
		private const string EscapePrefix = "- ";
		
		private const string HashHeader = "Hash";
		
		/// <summary>
		/// ParseLine advances these states, and FillBuffer and FlushBuffer check them to decide
		/// where bytes go.
		/// </summary>
		private const int StateBegin = 0;
		
		private const int StateHeaders = 1;
		
		private const int StateClearText = 2;
		
		private const int StateBody = 3;
		
		private const int StateChecksum = 4;
		
		private const int StateDone = 5;
		
		/// <summary>
		/// Holds one of the block constants. While parsing it is overwritten when the BEGIN line is
		/// matched, and for a signed message it moves to SignatureBlock and back.
		/// </summary>
		private int blockType;
		
		/// <summary>
		/// Header names; they pair by index with the values in context.archive, so both lists must
		/// change together.
		/// </summary>
		private StringList headerKeys;
		
		/// <summary>
		/// Body content for the whole-buffer methods ReadArmorText and WriteArmor, and for the
		/// decoded-data accessors.
		/// </summary>
		private ByteBuffer3 data;
		
		private int state;
		
		/// <summary>
		/// When reading, it holds line content that did not fit into context.buffer. When writing,
		/// it holds an unfinished clear-text line or body text shorter than one output line.
		/// </summary>
		private ByteBuffer3 pending;
		
		/// <summary>
		/// Number of valid bytes in context.buffer. context.offset is the read cursor into it, and
		/// during encoding it is the fill level.
		/// </summary>
		private int bufferLength;
		
		/// <summary>
		/// Holds raw input read by ReadLine, or clear text queued by WriteBlock with clearText
		/// true.
		/// </summary>
		private byte[] textBuffer;
		
		/// <summary>
		/// Fill level of textBuffer; context.length is the scan position used by ReadLine.
		/// </summary>
		private int textLength;
		
		private StreamAdapter input;
		
		private StreamAdapter output;
		
		private IPgpEvents listener;
		
		private CompressedArchive.ParseContext context;

		/// <summary>
		/// Create new OpenPGP block.
		/// </summary>
		public ArmorStream()
		{
			// Both working buffers are 1572864 bytes, and every full-buffer check in the read and
			// write paths compares against that same size.
			context = new CompressedArchive.ParseContext();
			headerKeys = new StringList();
			context.archive = new StringList();
			data = new ByteBuffer3();
			context.first = new ByteBuffer3();
			context.second = new ByteBuffer3();
			context.buffer = new byte[1572864];
			pending = new ByteBuffer3();
			textBuffer = new byte[1572864];
			// Reset runs before the Version header is added, so a new instance writes that header.
			// A later ReadArmorText or ReadFromStream calls Reset again and clears it.
			Reset();
			
			// The Version pair is added only when CryptoHelper4.Y returns a non-empty string, and
			// it then takes index 0.
			string version = CryptoHelper4.Y();
			if (!BufferHelper.IsNullOrEmpty(version))
			{
				headerKeys.P("Version");
				context.archive.P(version);
			}
			
			context.offset = 0;
			bufferLength = 0;
			context.length = 0;
			textLength = 0;
			context.position = 0;
			input = null;
			output = null;
			this.listener = null;
		}

		/// <summary>
		/// Get number of headers.
		/// Returns the number of headers in the current block.
		/// </summary>
		public int GetHeaderCount()
		{
			return headerKeys.v();
		}

		/// <summary>
		/// Set number of headers.
		/// Specifies the number of headers in the current block.
		/// </summary>
		public void RemoveHeaderAt(int count)
		{
			// Both parallel lists get the same call so indexes keep matching. ParseLine passes the
			// current count plus one before it fills the new last index.
			headerKeys.T(count);
			context.archive.T(count);
		}

		/// <summary>
		/// Get a header name.
		/// Returns the header name for a particular header index.
		/// </summary>
		public string GetHeaderKey(int index)
		{
			return headerKeys.J(index);
		}

		/// <summary>
		/// Set a header name.
		/// Specifies the header name for a particular header index.
		/// </summary>
		public void SetHeaderKey(int index, string name)
		{
			headerKeys.B(index, name);
		}

		/// <summary>
		/// Get a header value.
		/// Returns the header value for a particular header index.
		/// </summary>
		public string GetHeaderValue(int index)
		{
			return context.archive.J(index);
		}

		/// <summary>
		/// Set a header value.
		/// Specifies the header value for a particular header index.
		/// </summary>
		public void SetHeaderValue(int index, string value)
		{
			context.archive.B(index, value);
		}

		/// <summary>
		/// Get block type.
		/// </summary>
		public int GetBlockType()
		{
			return blockType;
		}

		/// <summary>
		/// Set block type.
		/// </summary>
		public void SetBlockType(int type)
		{
			blockType = type;
		}

		/// <summary>
		/// Get line length.
		/// </summary>
		public int ContributorUri()
		{
			// context.count serves as the width for wrapping headers in WriteHeader and for body
			// lines in FlushBuffer; Reset sets it to 64.
			return context.count;
		}

		/// <summary>
		/// Set line length.
		/// </summary>
		public void SetLineLength(int length)
		{
			context.count = length;
		}

		/// <summary>
		/// Get whether long header lines are wrapped.
		/// </summary>
		public bool GetWrapLines()
		{
			// Reset sets this flag to true, so headers are wrapped unless it is turned off.
			return context.isDone;
		}

		/// <summary>
		/// Set whether long header lines are wrapped.
		/// </summary>
		public void SetWrapLines(bool wrap)
		{
			context.isDone = wrap;
		}

		/// <summary>
		/// Get clear text of a signed message.
		/// </summary>
		public string GetComment()
		{
			// When reading, clear-text lines are joined here with CRLF and without a trailing line
			// break.
			return context.second.o();
		}

		/// <summary>
		/// Set clear text of a signed message.
		/// </summary>
		public void SetComment(string text)
		{
			context.second.x(text);
		}

		/// <summary>
		/// Get signature hash algorithms.
		/// </summary>
		public string GetHash()
		{
			// Several Hash headers read from a signed message are joined here with commas.
			return context.first.o();
		}

		/// <summary>
		/// Set signature hash algorithms.
		/// </summary>
		public void SetHash(string hash)
		{
			context.first.x(hash);
		}

		/// <summary>
		/// Get block data.
		/// </summary>
		public byte[] GetDecodedData()
		{
			return data.r();
		}

		/// <summary>
		/// Get block data length.
		/// </summary>
		public int GetDecodedLength()
		{
			return data.Q();
		}

		/// <summary>
		/// Specifies the block data.
		/// </summary>
		public void AppendDecodedBytes(byte[] bytes, int length)
		{
			data.B(bytes, length);
		}

		public int GetZeroCount()
		{
			return 0;
		}

		/// <summary>
		/// Read a block from armored text.
		/// </summary>
		public void ReadArmorText(ByteBuffer3 text, bool partial)
		{
			// An empty input is rejected with error 101 before any state is reset.
			if (text.Q() <= 0)
			{
				throw new OpmlException(101, CryptoHelper4.UR(101));
			}
			Reset();
			ByteBuffer3 line = new ByteBuffer3();
			ByteBuffer3 content = new ByteBuffer3();
			int end = 0;
			int start = 0;
			// The source is split at each "\n". When none is left, end becomes the text length, so
			// a last line without a newline is still parsed.
			string source = text.o();
			do
			{
				start = end;
				end = XmlNamespaceDeclaration.E<string, string>(source, "\n", start, 303, 343);
				end = (end < 0 ? text.Q() : end);
				line.x(BufferHelper.o(source, start, end));
				CryptoHelper4.Ua(line);
				content.l();
				ParseLine(line, content);
				// After each line, state decides where the extracted content goes: clear text,
				// body, or checksum verification.
				switch (state)
				{
				case StateClearText:
					context.second.S(content.r(), content.Q());
					break;
				case StateBody:
					data.S(content.r(), content.Q());
					break;
				case StateChecksum:
				{
					ByteBuffer3 checksum = new ByteBuffer3();
					// The checksum is computed over data only after the data.B() call, the same
					// order FillBuffer keeps before ComputeCrc. It must match the four characters
					// from the "=" line, or error 103 is thrown.
					data.B();
					ComputeChecksum(data, checksum);
					if (!checksum.c(content.o()))
					{
						throw new OpmlException(103, CryptoHelper4.UR(103));
					}
					break;
				}
				default:
					break;
				}
				
				// This steps past the newline. If the text ran out, end becomes length + 1, which
				// ends the loop.
				++end;
			} while (end <= text.Q() && state != StateDone);
			
			// Success needs the END line, or, with partial set, no BEGIN line at all; in the Begin
			// state that is possible only when every line was blank.
			if (!((state == StateDone) || (partial && (state == StateBegin))))
			{
				throw new OpmlException(101, CryptoHelper4.UR(101));
			}
			
			if (partial)
			{
				text.hw(end);
			}
		}

		/// <summary>
		/// Write a block as armored text.
		/// </summary>
		public void WriteArmor(ByteBuffer3 text)
		{
			ByteBuffer3 checksum = new ByteBuffer3();
			int type = blockType;
			
			// A signed message writes a header holding only Hash and then the escaped clear text.
			// It continues as a SignatureBlock, so the body and footer carry the signature name.
			if (type == SignedMessageBlock)
			{
				WriteHeader(type, text, true);
				
				int end = 0;
				int start = 0;
				do
				{
					start = end;
					// The clear text is split at "\n" like the reader does, and EscapeLine adds
					// CRLF to each line.
					end = context.second.ph("\n", start);
					end = (end < 0 ? context.second.Q() : end);
					ByteBuffer3 line = new ByteBuffer3();
					line.Q(context.second.hT(start), end - start);
					EscapeLine(line);
					text.l(line.o());
					++end;
				} while (end <= context.second.Q());
				
				type = SignatureBlock;
			}
			
			WriteHeader(type, text, false);
			text.pG(data.r(), data.Q());
			
			// A CRLF is added when the body does not already end in a newline, so the "=" checksum
			// line starts on its own line.
			if (text.hx(text.Q() - 1) != '\n')
			{
				text.l(Defaults.CrLfText);
			}
			
			text.l(ChecksumPrefix);
			ComputeChecksum(data, checksum);
			text.l(checksum.o());
			text.l(Defaults.CrLfText);
			text.l(EndMarker);
			text.l(GetBlockName(type));
			text.l(Dashes);
			text.l(Defaults.CrLfText);
		}

		/// <summary>
		/// A linear search that returns the first matching index. It returns -1 when
		/// CryptoHelper4.Uc flags the name or when no key matches.
		/// </summary>
		public int FindHeaderIndex(string name)
		{
			if (CryptoHelper4.Uc(name))
			{
				return -1;
			}
			
			for (int index = 0; index < GetHeaderCount(); ++index)
			{
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, GetHeaderKey(index), 949, 968))
				{
					return index;
				}
			}
			
			return -1;
		}

		public void SetProgressListener(IPgpEvents progressListener)
		{
			this.listener = progressListener;
		}

		/// <summary>
		/// Process a block from a stream.
		/// </summary>
		public void ReadFromStream(StreamAdapter stream, bool allowEmpty)
		{
			Reset();
			input = stream;
			// The checksum accumulator starts from the same seed that ComputeChecksum uses, so
			// streamed and whole-buffer checksums agree.
			context.position = 11994318;
			
			byte[] first = new byte[1];
			try
			{
				// The first byte decides the mode. If CryptoHelper4.UU rejects it, the byte is
				// kept in context.buffer and the type becomes Finished, so later reads return raw
				// input starting with that byte.
				int read = input.ReadBlock(first, 0, 1);
				// Without allowEmpty an empty stream raises error 141. With it, zero bytes give a
				// Finished block whose first read returns -1.
				if (!allowEmpty && (read < 1))
				{
					throw new OpmlException(141, CryptoHelper4.UR(141));
				}
				
				ReportProgress(read);
				
				if (!((read >= 1) && CryptoHelper4.UU((byte)(first[0] & 0xff))))
				{
					if (read >= 1)
					{
						context.buffer[bufferLength++] = (byte)(first[0] & 0xff);
					}
					blockType = Finished;
					return;
				}
			}
			catch (IOException ex)
			{
				throw new OpmlException(115, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("An I/O exception has occurred: ", OpmlException.GetErrorText(ex), 456, 'Ǳ'));
			}
			
			ByteBuffer3 line = new ByteBuffer3();
			// The peeked byte seeds the line, so ReadLine continues that same first line.
			line.B(first, 1);
			ByteBuffer3 content = new ByteBuffer3();
			
			// Lines are parsed until the state reaches clear text, body or checksum, and the
			// remaining lines are left for FillBuffer. End of input before that raises error 101.
			do
			{
				int length = ReadLine(line);
				
				if (length < 0)
				{
					throw new OpmlException(101, CryptoHelper4.UR(101));
				}
				
				ParseLine(line, content);
				line.l();
				content.l();
			} while (state != StateClearText && state != StateBody && state != StateChecksum);
		}

		/// <summary>
		/// Read data from a block.
		/// </summary>
		public int ReadBytes(byte[] buffer, int count)
		{
			return ReadBlock(buffer, count, false);
		}

		/// <summary>
		/// Read data from a block.
		/// </summary>
		public int ReadBlock(byte[] buffer, int count, bool clearText)
		{
			// The first byte comes from ReadRawByte, which returns -1 at the end, and chunks then
			// follow with refills. Writing always starts at buffer[0]. For example, with count 10
			// and 5 bytes buffered, one byte is read and then 4 are copied, leaving 5 to get after
			// a refill.
			int value = ReadRawByte(clearText);
			
			if (value == -1)
			{
				return value;
			}
			
			buffer[0] = (byte)value;
			int total = 1;
			--count;
			
			int chunk = 0;
			while (count > 0)
			{
				if (context.offset >= bufferLength)
				{
					FillBuffer(clearText);
					// A refill that yields nothing ends the read early, so the result can be
					// smaller than count.
					if (bufferLength == 0)
					{
						return total;
					}
				}
				
				chunk = (count < (bufferLength - context.offset) ? count : bufferLength - context.offset);
				CryptoHelper4.h(context.buffer, context.offset, buffer, total, chunk);
				
				count -= chunk;
				context.offset += chunk;
				total += chunk;
			}
			
			return total;
		}

		/// <summary>
		/// Read a single byte from a block.
		/// </summary>
		public int ReadByte()
		{
			return ReadRawByte(false);
		}

		/// <summary>
		/// Read a single byte from a block.
		/// </summary>
		public int ReadRawByte(bool clearText)
		{
			int value = -1;
			
			if (context.offset >= bufferLength)
			{
				FillBuffer(clearText);
				if (bufferLength == 0)
				{
					return value;
				}
			}
			
			value = context.buffer[context.offset++] & 0xff;
			
			return value;
		}

		/// <summary>
		/// Process a block into a stream.
		/// </summary>
		public void BeginEncode(StreamAdapter stream)
		{
			// This resets the cursors and seeds the checksum. For Finished no header is written. A
			// signed message starts in ClearText, so clear text must be written before body bytes.
			output = stream;
			pending.l();
			
			context.offset = 0;
			bufferLength = 0;
			context.length = 0;
			textLength = 0;
			context.position = 11994318;
			
			if (blockType == Finished)
			{
				return;
			}
			
			state = ((blockType == SignedMessageBlock) ? StateClearText : StateBody);
			
			ByteBuffer3 header = new ByteBuffer3();
			WriteHeader(blockType, header, blockType == SignedMessageBlock);
			WriteOutput(header.r(), 0, header.Q());
		}

		/// <summary>
		/// Complete processing a block.
		/// </summary>
		public void FinishArmor(bool close)
		{
			// Finished blocks get no footer. Otherwise remaining clear text and body are flushed,
			// body text shorter than a full line is written with CRLF, and the footer uses the
			// accumulated checksum.
			if (blockType == Finished)
			{
				return;
			}
			FlushBuffer(false);
			if (pending.Q() > 0)
			{
				pending.l(Defaults.CrLfText);
				WriteOutput(pending.r(), 0, pending.Q());
				pending.l();
			}
			
			ByteBuffer3 footer = new ByteBuffer3();
			ByteBuffer3 checksum = new ByteBuffer3();
			footer.l(ChecksumPrefix);
			EncodeChecksum(context.position, checksum);
			footer.l(checksum.o());
			footer.l(Defaults.CrLfText);
			footer.l(EndMarker);
			// A signed message closes with the signature name, since its body belongs to the
			// signature block.
			footer.l(GetBlockName(blockType == SignedMessageBlock ? SignatureBlock : blockType));
			footer.l(Dashes);
			footer.l(Defaults.CrLfText);
			WriteOutput(footer.r(), 0, footer.Q());
			state = StateDone;
		}

		/// <summary>
		/// Process data into a block.
		/// </summary>
		public void WriteBytes(byte[] buffer, int count)
		{
			WriteBlock(buffer, count, false);
		}

		/// <summary>
		/// Bytes are queued in textBuffer or context.buffer and flushed whenever the chosen buffer
		/// is full. For Finished they go straight to output.
		/// </summary>
		public void WriteBlock(byte[] buffer, int count, bool clearText)
		{
			if (blockType == Finished)
			{
				WriteOutput(buffer, 0, count);
				return;
			}
			
			int offset = 0;
			while (count > 0)
			{
				if ((clearText ? textLength : bufferLength) >= 1572864)
				{
					FlushBuffer(clearText);
				}
				
				int chunk = CryptoHelper4.UM(count, 1572864 - (clearText ? textLength : bufferLength));
				CryptoHelper4.h(buffer, offset, clearText ? textBuffer : context.buffer, clearText ? textLength : bufferLength, chunk);
				
				if (clearText)
				{
					textLength += chunk;
				}
				else
				{
					bufferLength += chunk;
				}
				
				offset += chunk;
				count -= chunk;
			}
		}

		/// <summary>
		/// Process a byte into a block.
		/// </summary>
		public void WriteByte(int value)
		{
			WriteByteTo(value, false);
		}

		/// <summary>
		/// Process a byte into a block.
		/// </summary>
		public void WriteByteTo(int value, bool clearText)
		{
			if (blockType == Finished)
			{
				WriteOutputByte(value);
				return;
			}
			
			// A full buffer is flushed before the store, so the index never passes the buffer end.
			if ((clearText ? textLength : bufferLength) >= 1572864)
			{
				FlushBuffer(clearText);
			}
			
			if (clearText)
			{
				textBuffer[textLength++] = (byte)value;
			}
			else
			{
				context.buffer[bufferLength++] = (byte)value;
			}
		}

		/// <summary>
		/// Flush the output stream.
		/// </summary>
		public void FlushOutput()
		{
			// Bytes are encoded only when the buffer is full; smaller amounts stay queued until
			// FinishArmor. output is null until BeginEncode sets it.
			if (bufferLength >= 1572864)
			{
				FlushBuffer(false);
			}
			
			try
			{
				output.Flush();
			}
			catch (IOException ex)
			{
				throw new OpmlException(ex, 116, "An I/O exception has occurred: " + OpmlException.GetErrorText(ex));
			}
		}

		/// <summary>
		/// Sets the defaults every read starts from: MessageBlock, state Begin, line length 64,
		/// wrapping on, first clear-text line pending, and all cursors at 0.
		/// </summary>
		private void Reset()
		{
			headerKeys.B();
			context.archive.B();
			data.l();
			context.first.l();
			context.second.l();
			blockType = MessageBlock;
			state = StateBegin;
			context.count = 64;
			context.isOpen = true;
			context.isDone = true;
			pending.l();
			context.offset = 0;
			
			bufferLength = 0;
			context.length = 0;
			textLength = 0;
			context.position = 0;
		}

		/// <summary>
		/// For Finished it reads raw input, up to 101 bytes per call. Otherwise it first drains
		/// pending, then parses lines into context.buffer until the END line or a full buffer.
		/// </summary>
		private void FillBuffer(bool clearText)
		{
			context.offset = 0;
			bufferLength = 0;
			if (blockType == Finished)
			{
				try
				{
					bufferLength = input.ReadBlock(context.buffer, 0, 101);
					if (bufferLength < 0)
					{
						bufferLength = 0;
					}
					ReportProgress(bufferLength);
				}
				catch (IOException ex)
				{
					throw new OpmlException(115, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("An I/O exception has occurred: ", OpmlException.GetErrorText(ex), 5, '<'));
				}
			}
			else
			{
				// Armored reading needs an input from ReadFromStream, otherwise error 101.
				if (input == null)
				{
					throw new OpmlException(101, CryptoHelper4.UR(101));
				}
				if (pending.Q() >= 1572864)
				{
					CryptoHelper4.h(pending.r(), 0, context.buffer, bufferLength, 1572864);
					bufferLength += 1572864;
					pending.hw(bufferLength);
				}
				else
				{
					if (pending.Q() > 0)
					{
						CryptoHelper4.h(pending.r(), 0, context.buffer, bufferLength, pending.Q());
						bufferLength += pending.Q();
						pending.l();
					}
				}
				
				ByteBuffer3 line = new ByteBuffer3();
				ByteBuffer3 content = new ByteBuffer3();
				ByteBuffer3 checksum = new ByteBuffer3();
				
				while (state != StateDone && bufferLength < 1572864)
				{
					// A call for body bytes stops while the state is ClearText, and a call for
					// clear text stops once the state is Body, so each kind must be read with the
					// matching flag.
					if ((state == StateBody || state == StateClearText) && state != (clearText ? StateClearText : StateBody))
					{
						break;
					}
					
					line.l();
					content.l();
					
					if (ReadLine(line) < 0)
					{
						if (state == StateDone)
						{
							break;
						}
						
						throw new OpmlException(101, CryptoHelper4.UR(101));
					}
					
					ParseLine(line, content);
					if ((state == StateBody) || (state == StateClearText))
					{
						int room = 1572864 - bufferLength;
						// Content that does not fit is parked in pending, and only the fitting
						// part is copied; the next call starts with the parked bytes.
						if (content.Q() > room)
						{
							pending.B(content.hs(room), content.Q() - room);
						}
						else
						{
							room = content.Q();
						}
						
						CryptoHelper4.h(content.r(), 0, context.buffer, bufferLength, room);
						bufferLength += room;
					}
					else if (state == StateChecksum)
					{
						checksum.hB(content);
					}
				}
				
				// Only body content goes through the decoded.B() step and into the checksum; clear
				// text does neither.
				if (!clearText && bufferLength > 0)
				{
					ByteBuffer3 decoded = new ByteBuffer3();
					decoded.B(context.buffer, bufferLength);
					decoded.B();
					context.position = ComputeCrc(decoded, context.position);
					CryptoHelper4.h(decoded.r(), 0, context.buffer, 0, decoded.Q());
					bufferLength = decoded.Q();
				}
				
				// The checksum field is filled only when this call parsed the "=" line. By then
				// every body chunk has entered context.position, so the comparison covers the
				// whole body.
				if (checksum.Q() > 0)
				{
					ByteBuffer3 expected = new ByteBuffer3();
					EncodeChecksum(context.position, expected);
					if (!checksum.c(expected.o()))
					{
						throw new OpmlException(103, CryptoHelper4.UR(103));
					}
				}
			}
		}

		/// <summary>
		/// Bytes are copied from textBuffer up to and including byte 10. After CryptoHelper4.Ua the
		/// line length is returned, or -1 at end of input with nothing collected.
		/// </summary>
		private int ReadLine(ByteBuffer3 line)
		{
			int length = -1;
			
			while (true)
			{
				while (context.length < textLength)
				{
					line.P(textBuffer[context.length]);
					if (textBuffer[context.length] == 10)
					{
						break;
					}
					++context.length;
				}
				
				if (context.length < textLength)
				{
					++context.length;
					CryptoHelper4.Ua(line);
					length = line.Q();
					return length;
				}
				
				// The line is not cleared here, so a line split across two input reads keeps its
				// first part.
				context.length = 0;
				textLength = 1572864;
				try
				{
					// A final line without a newline is still returned once the input has no more
					// bytes.
					textLength = input.ReadBlock(textBuffer, 0, textLength);
					ReportProgress(textLength);
				}
				catch (IOException ex)
				{
					throw new OpmlException(115, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("An I/O exception has occurred: ", OpmlException.GetErrorText(ex), 0, '9'));
				}
				
				if (textLength <= 0)
				{
					if (line.Q() > 0)
					{
						length = line.Q();
					}
					
					return length;
				}
			}
		}

		private void ParseLine(ByteBuffer3 line, ByteBuffer3 content)
		{
			// Every state except clear text runs line.e() first, so clear-text lines are passed on
			// without that call.
			if (state != StateClearText)
			{
				line.e();
			}
			
			switch (state)
			{
			// Blank lines before the BEGIN marker are skipped, and any other text raises error
			// 101.
			case StateBegin:
				if (line.Q() > 0)
				{
					if (!line.hl(BeginMarker))
					{
						throw new OpmlException(101, CryptoHelper4.UR(101));
					}
					line.Q(CryptoHelper4.Uw(BeginMarker));
					blockType = MessageBlock;
					while (blockType < UnknownBlock)
					{
						// Names are tried in constant order, with trailing dashes except for the
						// part types. The dashes keep "PGP MESSAGE-----" from matching "PGP
						// MESSAGE, PART 1/2". For example, "-----BEGIN PGP SIGNATURE-----" fails
						// types 0 to 4 and matches 5.
						if (line.hl(GetBlockName(blockType) + (((blockType == PartHeaderBlock) || (blockType == PartBodyBlock)) ? "" : Dashes)))
						{
							if ((blockType == PartHeaderBlock) || (blockType == PartBodyBlock))
							{
								// A "/" after the part prefix means the "PART x/y" form; otherwise
								// it is the "PART x" form.
								blockType = (line.hi("/") > 0 ? PartHeaderBlock : PartBodyBlock);
							}
							break;
						}
						++blockType;
					}
					
					if (blockType >= UnknownBlock)
					{
						throw new OpmlException(102, CryptoHelper4.UR(102));
					}
					
					state = StateHeaders;
				}
				break;
			case StateHeaders:
			{
				// A blank line ends the headers. Signed messages continue with clear text and all
				// other types with the body.
				if (line.Q() <= 0)
				{
					state = ((blockType == SignedMessageBlock) ? StateClearText : StateBody);
					break;
				}
				
				int separator = line.hi(HeaderSeparator);
				if (separator < 0)
				{
					throw new OpmlException(101, CryptoHelper4.UR(101));
				}
				
				ByteBuffer3 key = new ByteBuffer3();
				ByteBuffer3 value = new ByteBuffer3();
				key.h(line.o(), separator);
				value.F(line.hT(separator + 2));
				// A signed message accepts only Hash headers (error 104 otherwise), and it stores
				// their values in context.first joined by commas, not in the header lists.
				if (blockType == SignedMessageBlock)
				{
					if (!key.c(HashHeader))
					{
						throw new OpmlException(104, CryptoHelper4.UR(104));
					}
					if (context.first.Q() > 0)
					{
						context.first.l(",");
					}
					context.first.l(value.o());
					break;
				}
				
				int index = this.FindHeaderIndex(key.o());
				// A repeated key gets its value appended without a separator, which rejoins
				// headers that WriteHeader split across several lines.
				if (index >= 0)
				{
					ByteBuffer3 combined = new ByteBuffer3();
					combined.x(GetHeaderValue(index));
					combined.l(value.o());
					value.x(combined.o());
				}
				else
				{
					index = GetHeaderCount();
					this.RemoveHeaderAt(index + 1);
				}
				
				this.SetHeaderKey(index, key.o());
				SetHeaderValue(index, value.o());
				break;
			}
			case StateClearText:
				// Clear text is valid only inside a signed message.
				if (blockType != SignedMessageBlock)
				{
					throw new OpmlException(101, CryptoHelper4.UR(101));
				}
				
				// The clear text ends at a BEGIN line, which must name the signature block (error
				// 104 otherwise); then headers are parsed as a SignatureBlock.
				if (line.hl(BeginMarker))
				{
					line.Q(CryptoHelper4.Uw(BeginMarker));
					if (!line.hl(GetBlockName(SignatureBlock)))
					{
						throw new OpmlException(104, CryptoHelper4.UR(104));
					}
					blockType = SignatureBlock;
					state = StateHeaders;
					break;
				}
				
				if (line.hl(EscapePrefix))
				{
					line.Q(CryptoHelper4.Uw(EscapePrefix));
				}
				
				// The first line is added without a prefix and each later line is preceded by
				// CRLF, so the joined text has no trailing line break.
				if (context.isOpen)
				{
					context.isOpen = false;
				}
				else
				{
					content.l(Defaults.CrLfText);
				}
				
				content.S(line.r(), line.Q());
				break;
			case StateBody:
				// Only a line of exactly five characters starting with "=" is taken as the
				// checksum; its four characters after "=" become the content. Other lines are body
				// content.
				if (line.hl(ChecksumPrefix) && (line.Q() == 5))
				{
					content.S(line.hs(1), 4);
					state = StateChecksum;
					break;
				}
				
				content.S(line.r(), line.Q());
				break;
			case StateChecksum:
				if (line.Q() > 0)
				{
					if (!line.hl(EndMarker))
					{
						throw new OpmlException(101, CryptoHelper4.UR(101));
					}
					line.Q(CryptoHelper4.Uw(EndMarker));
					if (!line.hl(GetBlockName(blockType)))
					{
						throw new OpmlException(101, CryptoHelper4.UR(101));
					}
					state = StateDone;
					// If clear text was read, the reported type returns to SignedMessageBlock
					// after the signature's END line.
					if (!context.isOpen)
					{
						blockType = SignedMessageBlock;
					}
				}
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Writes the BEGIN line, then either the Hash header for clear text or all headers, then a
		/// blank line. With wrapping on, a pair longer than context.count is split. For example,
		/// with width 64 and key "Comment", 80 value characters give a first line split at 64 − 7 −
		/// 2 = 55, then a line with the last 25.
		/// </summary>
		private void WriteHeader(int type, ByteBuffer3 text, bool clearText)
		{
			text.l(BeginMarker);
			text.l(GetBlockName(type));
			text.l(Dashes);
			text.l(Defaults.CrLfText);
			
			if (clearText)
			{
				if (context.first.Q() > 0)
				{
					text.l(HashHeader);
					text.l(HeaderSeparator);
					text.l(context.first.o());
					
					if (text.hx(text.Q() - 1) != '\n')
					{
						text.l(Defaults.CrLfText);
					}
				}
			}
			else
			{
				for (int index = 0; index < GetHeaderCount(); ++index)
				{
					ByteBuffer3 key = new ByteBuffer3();
					ByteBuffer3 value = new ByteBuffer3();
					key.x(this.GetHeaderKey(index));
					value.x(GetHeaderValue(index));
					
					while (context.isDone && value.Q() + key.Q() + CryptoHelper4.Uw(HeaderSeparator) > context.count)
					{
						text.l(key.o());
						text.l(HeaderSeparator);
						text.h(value.o(), context.count - key.Q() - CryptoHelper4.Uw(HeaderSeparator));
						if (text.hx(text.Q() - 1) != '\n')
						{
							text.l(Defaults.CrLfText);
						}
						value.Q(context.count - key.Q() - CryptoHelper4.Uw(HeaderSeparator));
					}
					
					text.l(key.o());
					text.l(HeaderSeparator);
					text.l(value.o());
					if (text.hx(text.Q() - 1) != '\n')
					{
						text.l(Defaults.CrLfText);
					}
				}
			}
			
			text.l(Defaults.CrLfText);
		}

		private void WriteOutput(byte[] buffer, int offset, int count)
		{
			try
			{
				output.WriteRange(buffer, offset, count);
			}
			catch (IOException ex)
			{
				throw new OpmlException(ex, 116, "An I/O exception has occurred: " + OpmlException.GetErrorText(ex));
			}
		}

		private void WriteOutputByte(int value)
		{
			try
			{
				output.WriteByte(value);
			}
			catch (IOException ex)
			{
				throw new OpmlException(ex, 116, "An I/O exception has occurred: " + OpmlException.GetErrorText(ex));
			}
		}

		private void FlushBuffer(bool clearText)
		{
			// Clear text is written line by line through EscapeLine. An unfinished last line is
			// carried in pending while more clear text may follow, and otherwise it is written
			// out.
			if (textLength > 0)
			{
				ByteBuffer3 line = new ByteBuffer3();
				line.hB(pending);
				pending.l();
				
				for (int index = 0; index < textLength; ++index)
				{
					line.P(textBuffer[index]);
					
					if (textBuffer[index] == 10)
					{
						EscapeLine(line);
						this.WriteOutput(line.r(), 0, line.Q());
						line.l();
					}
				}
				
				textLength = 0;
				
				if (line.Q() > 0)
				{
					if (clearText)
					{
						pending.hB(line);
					}
					else
					{
						EscapeLine(line);
						this.WriteOutput(line.r(), 0, line.Q());
					}
				}
				else if (!clearText)
				{
					// On a final flush whose clear text ended exactly at a newline, one extra CRLF
					// is written.
					this.WriteOutput(Defaults.CrLfBytes, 0, 2);
				}
			}
			
			// The first body flush during clear text writes the signature header and moves to
			// Body, so the header comes after all clear text.
			if (!clearText && state == StateClearText)
			{
				ByteBuffer3 header = new ByteBuffer3();
				WriteHeader(SignatureBlock, header, false);
				this.WriteOutput(header.r(), 0, header.Q());
				state = StateBody;
			}
			
			if (bufferLength > 0)
			{
				// The checksum is updated over the raw bytes before BufferHelper.i turns them into
				// the text appended to pending.
				context.position = UpdateCrc(context.buffer, bufferLength, context.position);
				pending.h(BufferHelper.i(context.buffer, 0, bufferLength, false));
				bufferLength = 0;
				int offset = 0;
				int remaining = pending.Q();
				byte[] encoded = pending.r();
				
				// Only whole lines of context.count characters are written, each followed by CRLF.
				// For example, 150 characters at width 64 give two lines and leave 22 in pending.
				while (remaining >= context.count)
				{
					this.WriteOutput(encoded, offset, context.count);
					this.WriteOutput(Defaults.CrLfBytes, 0, 2);
					offset += context.count;
					remaining -= context.count;
				}
				pending.hw(offset);
			}
		}

		private void EscapeLine(ByteBuffer3 line)
		{
			// CryptoHelper4.Ua runs first, then a line starting with "-" gets the "- " prefix and
			// every line gets CRLF.
			CryptoHelper4.Ua(line);
			
			if (line.hl(Dash))
			{
				ByteBuffer3 escaped = new ByteBuffer3();
				escaped.x(EscapePrefix);
				escaped.l(line.o());
				line.x(escaped.o());
			}
			
			line.l(Defaults.CrLfText);
		}

		private void ReportProgress(long count)
		{
			if (this.listener == null)
			{
				return;
			}
			
			this.listener.UpdateProgress(count);
		}

		private static string GetBlockName(int type)
		{
			// The numbers are the block constants. Both part types share one prefix, and an
			// unknown type gives an empty name.
			switch (type)
			{
			case 0:
				return "PGP MESSAGE";
			case 1:
				return "PGP PUBLIC KEY BLOCK";
			case 2:
				return "PGP PRIVATE KEY BLOCK";
			case 3:
			case 4:
				return "PGP MESSAGE, PART ";
			case 5:
				return "PGP SIGNATURE";
			case 6:
				return "PGP SIGNED MESSAGE";
			default:
				return "";
			}
		}

		private static int ComputeCrc(ByteBuffer3 buffer, int crc)
		{
			return UpdateCrc(buffer.r(), buffer.Q(), crc);
		}

		/// <summary>
		/// Table-driven and processes one byte per step. The result is not masked here;
		/// EncodeChecksum keeps its low 24 bits.
		/// </summary>
		private static int UpdateCrc(byte[] bytes, int length, int crc)
		{
			int result = crc;
			
			if (length <= 0)
			{
				return result;
			}
			
			int index = 0;
			while (index < length)
			{
				result = result << 8 ^ CryptoHelper4.y[(result >> 16 ^ bytes[index++]) & 0xff];
			}
			
			return result;
		}

		private static void EncodeChecksum(int crc, ByteBuffer3 text)
		{
			// Only the low 24 bits are encoded, as three bytes through CryptoHelper4.x.
			crc &= 0xffffff;
			
			ByteBuffer3 encoded = new ByteBuffer3();
			CryptoHelper4.x(encoded, (long)crc, 3);
			text.l();
			text.pG(encoded.r(), 3);
		}

		private static void ComputeChecksum(ByteBuffer3 buffer, ByteBuffer3 text)
		{
			// The seed matches the one ReadFromStream and BeginEncode set, so whole-buffer and
			// streamed checksums are computed the same way.
			EncodeChecksum(ComputeCrc(buffer, 11994318), text);
		}

		/// <summary>
		/// Armors the given data as a block of the given type.
		/// </summary>
		public static void Encode(ByteBuffer3 text, byte[] bytes, int length, int type)
		{
			// A new instance is used, so the result has the default headers, including Version
			// when CryptoHelper4.Y returns one, and line length 64.
			ArmorStream armor = new ArmorStream();
			armor.AppendDecodedBytes(bytes, length);
			armor.SetBlockType(type);
			armor.WriteArmor(text);
		}

		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct ReadState
		{
			internal int Count;
			internal byte[] Data;
		}
	}
}

/*
 * Defines several TaggedValue classes that differ only in the arguments they pass to
 * InitTypeWithFlag, plus two BufferedPacket subclasses that run a symmetric cipher in CFB mode
 * with PaddingMode.None over a packet body as it streams. Both cipher classes use a prefix of unit
 * + 2 bytes, where the unit is Reserved or Total. The last two prefix bytes repeat the two before
 * them, and the read side compares those pairs to reject a wrong key. The integrity variant also
 * passes the prefix, the body and a two-byte marker through hasher, and ends the plaintext with a
 * 22-byte trailer. On reading, FillBuffer decrypts whole units as chunks arrive and keeps partial
 * units for the next call; on writing, FlushBuffer encrypts whole units and OnFlushFinal closes
 * with TransformFinalBlock. A setup method (VerifyHeader, PrepareDecryption, ReadHeader or
 * SetupCipher) must run first, because the streaming overrides use the transform and unit it sets.
 */
using System;
using System.IO;

namespace Asn1Codec
{
    internal sealed class SessionKeyPacket : TaggedValue
    {
        public SessionKeyPacket()
        { 
			// Only the InitTypeWithFlag arguments and IndentLevel distinguish this class; the
			// nested types below carry no behavior.
			this.InitTypeWithFlag(26, 1, false); 
			this.IndentLevel = 3; 
		}

		/// <summary>
		/// Field holder with an empty constructor, so every field keeps its default (null, 0, '\0',
		/// false) until a caller sets it.
		/// </summary>
		internal sealed class ParseState
		{
			internal StringStack Session;
			internal string Path;
			internal string Title;
			internal int Index;
			internal char Separator;
			internal bool IsOpen;
			internal bool IsHidden;
			internal bool IsLocked;
			internal bool IsSelected;
			internal bool IsChecked;
			internal IMessageSink Info;

			internal ParseState()
			{
			}
		}

		/// <summary>
		/// LayoutKind.Auto lets the runtime reorder the three int fields, so nothing may rely on a
		/// fixed memory layout or interop marshaling of this struct.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct PacketHeader
		{
			internal int Tag;
			internal int BodyLength;
			internal int Flags;
		}
    }
}

namespace Asn1Codec
{
    internal sealed class MarkerPacket : TaggedValue
    {
        public MarkerPacket()
        { 
			// Same pattern as SessionKeyPacket, with its own InitTypeWithFlag arguments.
			this.InitTypeWithFlag(27, 4, false); 
			this.IndentLevel = 3;
		}
    }
}

namespace Asn1Codec
{
    internal sealed class UserIdPacket : TaggedValue
    {
        public UserIdPacket() 
		{
			this.InitTypeWithFlag(28, 1, false);
			this.IndentLevel = 3;
		}

		/// <summary>
		/// Pairs a FileNotFoundException with a FileInfo; like ParseState it has no logic and both
		/// fields start null.
		/// </summary>
		internal sealed class FileErrorState
		{
			internal FileNotFoundException Error;
			internal FileInfo File;

			internal FileErrorState()
			{
			}
		}
    }
}

namespace Asn1Codec
{
    internal sealed class PublicKeyPacket2 : TaggedValue
    {
        public PublicKeyPacket2() 
		{
			this.InitTypeWithFlag(30, 4, false); 
			this.IndentLevel = 3;
		}
    }
}

namespace Asn1Codec
{
    internal sealed class EncryptedDataPacket : BufferedPacket
    {

		/// <summary>
		/// buffers.A receives the raw prefix in VerifyHeader and PrepareDecryption; buffers.B holds
		/// the body that Reset, GetNetVersion, WriteBody and OnFinish read or fill.
		/// </summary>
		private InflaterStream.StreamPair buffers;

        /// <summary>
        /// All three buffers are created here, so later methods can call into them without null
        /// checks; SetTag(9) is the only tag-specific setup.
        /// </summary>
        public EncryptedDataPacket() 
		{
			object header = new ByteBuffer2();
			this.buffers.A = (header as ByteBuffer2);
			this.Writer = new ByteBuffer2();
			object data = new ByteBuffer2();
			this.buffers.B = (ByteBuffer2)data;

			this.SetTag(9);
		}

		/// <summary>
		/// Returns 0, where EncryptedIntegrityPacket returns 1.
		/// </summary>
		public override int GetVersion()
		{
			int version = 0;
			return version;
		}

		/// <summary>
		/// Process runs first so buffers.B reflects pending work before its contents are returned;
		/// nothing in this method clears state.
		/// </summary>
		public byte[] Reset()
		{
			this.Process();
			object data = this.buffers.B.j();
			return (byte[])data;
		}

		/// <summary>
		/// Same as Reset but returns buffers.B.S() instead of the contents.
		/// </summary>
		public int GetNetVersion()
		{
			this.Process();
			int length = this.buffers.B.S();
			return length;
		}

		/// <summary>
		/// Reserved is CryptoHelper4.O's result divided by 8, and every later whole-unit rounding
		/// in this class uses it, so this method or PrepareDecryption must run before any
		/// streaming.
		/// </summary>
		public void VerifyHeader(byte[] key, int offset, int algorithmId)
		{
			object algorithm;
			int headerLength, available;
			object prefix;
			int read;
			object decoded;
			object output;
			try
			{
				algorithm = CryptoHelper4.S(algorithmId);
				CryptoHelper4.P(algorithm as System.Security.Cryptography.SymmetricAlgorithm, System.Security.Cryptography.CipherMode.CFB);
				CryptoHelper4.K(algorithm as System.Security.Cryptography.SymmetricAlgorithm, System.Security.Cryptography.PaddingMode.None);
				this.Reserved = CryptoHelper4.O(algorithm as System.Security.Cryptography.SymmetricAlgorithm) / 8;
				// The first transform gets a fresh Reserved-byte array as its third argument and
				// is used only to decrypt the prefix for the check below.
				this.Transform = MemoryBufferStream.CreateDecryptorTransform<System.Security.Cryptography.SymmetricAlgorithm>((System.Security.Cryptography.SymmetricAlgorithm)algorithm, key, new byte[this.Reserved], 667, 726);
				// With Reserved 16, headerLength is 18 and up to 32 bytes are gathered.
				headerLength = this.Reserved + 2;
				available = this.Reserved * 2;
				prefix = new byte[available];
				// When HasReceiver() is true, the prefix comes from the stream through ReadChunk;
				// otherwise it is copied from GetDnTag(), with the count passed through
				// CryptoHelper4.vb together with GetOsMajor().
				bool flag = !this.HasReceiver();
				if (!flag)
				{
					read = 0;
					read = ReadChunk((byte[])prefix, available);
					available = CryptoHelper4.vb(available, read);
				}
				else
				{
					available = CryptoHelper4.vb(available, this.GetOsMajor());
					CryptoHelper4.A(this.GetDnTag(), 0, (byte[])prefix, 0, available);
				}
				// Fewer than headerLength bytes cannot hold the prefix, so the method raises error
				// 130 before decrypting anything.
				flag = available >= headerLength;
				if (!flag)
				{
					throw new OpmlException(130, "No enought data.");
				}
				decoded = new ByteBuffer2();
				output = new byte[available];
				this.Transform.TransformBlock((byte[])prefix, 0, available, (byte[])output, 0);
				((ByteBuffer2)decoded).u(output as byte[]);
				// With headerLength 18 this compares jL(15) with jL(17) and jL(14) with jL(16); if
				// either pair differs, error 130 is raised.
				flag = (decoded as ByteBuffer2).jL(headerLength - 3) == ((ByteBuffer2)decoded).jL(headerLength - 1) && (decoded as ByteBuffer2).jL(headerLength - 4) == ((ByteBuffer2)decoded).jL(headerLength - 2);
				if (!flag)
				{
					throw new OpmlException(130, "The key is invalid.");
				}
				// The transform is rebuilt with CopySegment(prefix, 2, Reserved) in place of the
				// fresh array. The segment is taken from the raw input bytes, not from the
				// decrypted output.
				this.Transform = MemoryBufferStream.CreateDecryptorTransform<System.Security.Cryptography.SymmetricAlgorithm>((System.Security.Cryptography.SymmetricAlgorithm)algorithm, key, PemEncodingHelper.CopySegment(prefix as byte[], 2, this.Reserved), 743, 682);
				// X receives the raw prefix and available, then jT receives headerLength. In the
				// stream case Writer.jX gets buffers.A before buffers.A.K(), so bytes read past
				// the header reach FillBuffer through Writer.
				this.buffers.A.X((byte[])prefix, available);
				this.buffers.A.jT(headerLength);
				flag = !this.HasReceiver();
				if (!flag)
				{
					this.Writer.jX(this.buffers.A);
					this.buffers.A.K();
				}
			}
			catch (System.Exception ex)
			{
				object error = ex;
				throw new OpmlException((System.Exception)error, 130, CryptoHelper4.qW(130));
			}
		}

		/// <summary>
		/// Whole-buffer variant: after VerifyHeader it decrypts GetDnTag() from Reserved + 2 to the
		/// end; with Reserved 16 and GetOsMajor() 100, that is 82 bytes starting at offset 18.
		/// </summary>
		public void DecryptInto(byte[] key, int offset, int algorithmId, ByteBuffer2 output)
		{
			try
			{
				this.VerifyHeader(key, offset, algorithmId);
				output.u(this.Transform.TransformFinalBlock(this.GetDnTag(), this.Reserved + 2, this.GetOsMajor() - this.Reserved - 2));
			}
			catch (System.Exception ex)
			{
				object error = ex;
				throw new OpmlException((System.Exception)error, 130, CryptoHelper4.qW(130));
			}
		}

		/// <summary>
		/// Write-side counterpart of VerifyHeader: builds the prefix, transforms it into buffers.B,
		/// then rebuilds the transform from a segment of that output.
		/// </summary>
		public void PrepareDecryption(byte[] key, int offset, int algorithmId)
		{
			try
			{
				object algorithm = CryptoHelper4.S(algorithmId);
				CryptoHelper4.P(algorithm as System.Security.Cryptography.SymmetricAlgorithm, System.Security.Cryptography.CipherMode.CFB);
				CryptoHelper4.K(algorithm as System.Security.Cryptography.SymmetricAlgorithm, System.Security.Cryptography.PaddingMode.None);
				this.Reserved = CryptoHelper4.O(algorithm as System.Security.Cryptography.SymmetricAlgorithm) / 8;
				object prefix = new ByteBuffer2();
				// CryptoHelper4.a receives prefix and Reserved + 2. The next two lines set
				// position S()-1 from S()-3 and S()-2 from S()-4 (17 from 15 and 16 from 14 when
				// Reserved is 16), which are the pairs VerifyHeader compares.
				CryptoHelper4.a(prefix as ByteBuffer2, this.Reserved + 2);
				((ByteBuffer2)prefix).j((prefix as ByteBuffer2).S() - 1, (prefix as ByteBuffer2).jL(((ByteBuffer2)prefix).S() - 3));
				((ByteBuffer2)prefix).j((prefix as ByteBuffer2).S() - 2, ((ByteBuffer2)prefix).jL((prefix as ByteBuffer2).S() - 4));
				this.buffers.A.jX(prefix as ByteBuffer2);
				this.Transform = CryptoTransformFactory.a<System.Security.Cryptography.SymmetricAlgorithm>((System.Security.Cryptography.SymmetricAlgorithm)algorithm, key, new byte[this.Reserved], 216, 221);
				// The whole prefix goes through a single TransformFinalBlock, and its output
				// becomes the start of buffers.B.
				this.buffers.B.u(this.Transform.TransformFinalBlock(this.buffers.A.j(), 0, this.buffers.A.S()));
				// VerifyHeader takes the same segment from its input bytes, which correspond to
				// these output bytes, so both sides build the second transform from matching data.
				this.Transform = CryptoTransformFactory.a<System.Security.Cryptography.SymmetricAlgorithm>(algorithm as System.Security.Cryptography.SymmetricAlgorithm, key, PemEncodingHelper.CopySegment(this.buffers.B.j(), 2, this.Reserved), 327, 322);
			}
			catch (System.Exception ex)
			{
				object error;
				error = ex;
				throw new OpmlException((System.Exception)error, 130, CryptoHelper4.qW(130));
			}
		}

		/// <summary>
		/// Single-shot variant: after PrepareDecryption, length bytes of data are transformed and
		/// passed to buffers.B.j.
		/// </summary>
		public void DecryptBlock(byte[] key, int offset, int algorithmId, byte[] data, int length)
		{
			try
			{
				this.PrepareDecryption(key, offset, algorithmId);
				this.buffers.B.j(this.Transform.TransformFinalBlock(data, 0, length));
			}
			catch (System.Exception ex)
			{
				object error;
				error = ex;
				throw new OpmlException(error as System.Exception, 130, CryptoHelper4.qW(130));
			}
		}

		/// <summary>
		/// Each call reads up to 131072 bytes into Writer and transforms them into Bytes from
		/// BufferCount, which is reset to 0 first along with ReadPosition.
		/// </summary>
		protected internal override void FillBuffer()
		{
			this.ReadPosition = 0;
			this.BufferCount = 0;
			System.Array chunk = new byte[131072];
			// isLast starts as !GetCritical(). If that is false but GetTag() returns 0, it is
			// forced to true, so either condition marks the final chunk.
			bool isLast = !this.GetCritical();
			int read = 0;
			read = ReadChunk((byte[])chunk, 131072);
			int blockBytes;
			object decrypted, error;
			bool flag = isLast || this.GetTag() != 0;
			if (!flag)
			{
				isLast = true;
			}
			flag = read <= 0;
			if (!flag)
			{
				this.Writer.f((byte[])chunk, read);
			}
			flag = this.Writer.S() <= 0;
			if (!flag)
			{
				try
				{
					// Rounds Writer's count down to whole units: 100 pending bytes with Reserved
					// 16 give 96, leaving 4 for the next call.
					blockBytes = this.Writer.S() / this.Reserved * this.Reserved;
					decrypted = new ByteBuffer2();
					// TransformFinalBlock runs only on the final chunk and while blockBytes +
					// BufferCount stays below 131072. Otherwise only whole units go through
					// TransformBlock, and the cipher state carries over to the next call.
					flag = !isLast || !(blockBytes + this.BufferCount < 131072);
					if (!flag)
					{
						((ByteBuffer2)decrypted).u(this.Transform.TransformFinalBlock(this.Writer.j(), 0, this.Writer.S()));
						// Writer.K() follows the final transform because all pending bytes were
						// passed to it.
						this.Writer.K();
						CryptoHelper4.A(((ByteBuffer2)decrypted).j(), 0, this.Bytes, this.BufferCount, (decrypted as ByteBuffer2).S());
						this.BufferCount += ((ByteBuffer2)decrypted).S();
					}
					else
					{
						// Decrypts straight into Bytes at BufferCount; Writer.jT(blockBytes) then
						// leaves only the partial unit.
						this.Transform.TransformBlock(this.Writer.j(), 0, blockBytes, this.Bytes, this.BufferCount);
						this.Writer.jT(blockBytes);
						this.BufferCount += blockBytes;
					}
				}
				catch (System.Exception ex)
				{
					error = ex;
					throw new OpmlException(error as System.Exception, 130, CryptoHelper4.qW(130));
				}
			}
		}

		/// <summary>
		/// Encrypts only whole units of Bytes. With BufferCount 50 and Reserved 16, 48 bytes are
		/// transformed and appended, and the 2 left over move to the front of Bytes for the next
		/// flush or OnFlushFinal.
		/// </summary>
		protected internal override void FlushBuffer()
		{
			int blockBytes;
			object encrypted, error;
			// buffers.A.K() runs whenever buffers.A is not empty, before any encryption.
			bool flag = this.buffers.A.S() <= 0;
			if (!flag)
			{
				this.buffers.A.K();
			}
			blockBytes = this.BufferCount / this.Reserved * this.Reserved;
			flag = blockBytes <= 0;
			if (!flag)
			{
				encrypted = new byte[blockBytes];
				try
				{
					this.Transform.TransformBlock(this.Bytes, 0, blockBytes, (byte[])encrypted, 0);
				}
				catch (System.Exception ex)
				{
					error = ex;
					// Write-side failures use code 123, while read-side failures use 130.
					throw new OpmlException((System.Exception)error, 123, CryptoHelper4.qW(123));
				}
				this.Append((byte[])encrypted, blockBytes);
			}
			this.BufferCount = this.BufferCount - blockBytes;
			CryptoHelper4.A(this.Bytes, blockBytes, this.Bytes, 0, this.BufferCount);
		}

		/// <summary>
		/// The remaining partial unit, which is empty when BufferCount is 0, goes through
		/// TransformFinalBlock, and its output is appended as the last piece.
		/// </summary>
		protected internal override void OnFlushFinal()
		{
			object output = new ByteBuffer2();
			object remaining;
			try
			{
				remaining = new ByteBuffer2();
				bool flag = this.BufferCount <= 0;
				if (!flag)
				{
					(remaining as ByteBuffer2).f(this.Bytes, this.BufferCount);
				}
				(output as ByteBuffer2).u(this.Transform.TransformFinalBlock((remaining as ByteBuffer2).j(), 0, ((ByteBuffer2)remaining).S()));
			}
			catch (System.Exception ex)
			{
				object error = ex;
				throw new OpmlException(error as System.Exception, 123, CryptoHelper4.qW(123));
			}
			this.Append(((ByteBuffer2)output).j(), ((ByteBuffer2)output).S());
		}

		/// <summary>
		/// A body is written only when HasSink() is true or buffers.B has content; otherwise error
		/// 113 is raised.
		/// </summary>
		protected internal override void WriteBody(ByteBuffer2 output)
		{
			bool hasData = this.HasSink() || this.buffers.B.S() > 0;
			if (!hasData)
			{
				throw new OpmlException(113, CryptoHelper4.qW(113));
			}
			output.f(this.buffers.B.j(), this.buffers.B.S());
		}

		/// <summary>
		/// buffers.B.K() runs before CopyTo is given buffers.B and -1.
		/// </summary>
		protected internal override void OnFinish()
		{
			this.buffers.B.K();
			this.CopyTo(this.buffers.B, -1);
		}

		/// <summary>
		/// base.ToString() is called only for its effect on Output. Dynamic data prints a
		/// placeholder, plus GetTag() as its length when HasReceiver() is true; static data goes to
		/// CryptoHelper4.Dk with GetDnTag() and GetOsMajor().
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			this.Output.O("\r\n\tEncrypted Data: ");
			System.ICloneable text;
			bool isStatic = !this.HasReceiver() && !this.HasSink();
			if (!isStatic)
			{
				this.Output.O("[Dynamic Data]");
				isStatic = !this.HasReceiver();
				if (!isStatic)
				{
					this.Output.O(", len = ");
					this.Output.S(this.GetTag());
				}
			}
			else
			{
				CryptoHelper4.Dk(this.GetDnTag(), this.GetOsMajor(), this.Output);
			}
			text = this.Output.Q();
			return (object)text as string;
		}

		/// <summary>
		/// Field holder with no logic; every field starts at its default.
		/// </summary>
		internal sealed class ConnectionState
		{
			internal int Mode;
			internal int Offset;
			internal bool Enabled;
			internal byte[] Key;
			internal int Flags;
			internal NtlmAuthenticator Authenticator;
			internal byte[] Challenge;
			internal byte[] Response;
			internal string Domain;
			internal bool UseSsl;
			internal bool IsConnected;
			internal bool KeepAlive;
			internal ByteSource Source;
			internal EntryCache Cache;
			internal bool Verified;
			internal string Host;
			internal bool Secure;
			internal bool Anonymous;
			internal string User;
			internal bool Started;
			internal int Timeout;
			internal ByteBuffer3 Buffer;
			internal string Password;
			internal bool Ended;

			internal ConnectionState()
			{
			}
		}
    }
}

namespace Asn1Codec
{
    internal sealed class EncryptedIntegrityPacket : BufferedPacket
    {

		/// <summary>
		/// Set by ReadHeader or SetupCipher and used by every streaming method.
		/// </summary>
		private System.Security.Cryptography.ICryptoTransform cipher;
		/// <summary>
		/// Read-side plaintext not yet released; FillBuffer keeps its last 22 bytes here between
		/// calls so HasSink can check them.
		/// </summary>
		private ByteBuffer2 decrypted;
		/// <summary>
		/// Count of staged bytes at the start of state.B still waiting to form whole units.
		/// </summary>
		private int pendingLength;
		/// <summary>
		/// Created with CryptoHelper4.V(2) in ReadHeader and SetupCipher; every byte before the
		/// trailer is passed to CryptoHelper4 along with it.
		/// </summary>
		internal System.Security.Cryptography.HashAlgorithm hasher;
		/// <summary>
		/// state.A holds the encrypted body used by GetCritical, HasReceiver, WriteBody and
		/// OnFinish; state.B is the 262144-byte staging array for FillBuffer.
		/// </summary>
		private StateHolder.BufferState state;

		public EncryptedIntegrityPacket() 
		{
			this.state = new StateHolder.BufferState();
			object output = new ByteBuffer2();
			this.state.A = (output as ByteBuffer2);
			this.Trailer = new ByteBuffer2();
			this.decrypted = new ByteBuffer2();
			object pending = new byte[262144];
			this.state.B = (byte[])pending;

			// Mode2 starts at 1, the only version OnFinish accepts. Total stays 0 until a setup
			// method runs, so streaming before that would divide by zero in the unit rounding.
			this.SetTag(18); 
			this.Mode2 = 1; 
			this.Total = 0; 
			this.pendingLength = 0;
		}

		/// <summary>
		/// Returns Mode2 after Process. This method and the next three reuse base method names, so
		/// code here that needs the base meaning calls them through base, as FillBuffer and
		/// ToString do.
		/// </summary>
		public int GetTag()
		{
			this.Process();
			int version = this.Mode2;
			return version;
		}

		/// <summary>
		/// Returns state.A's contents after Process; ReadHeader reads the prefix and body from here
		/// when not streaming.
		/// </summary>
		public byte[] GetCritical()
		{
			this.Process();
			object data = this.state.A.j();
			return (byte[])data;
		}

		/// <summary>
		/// Returns state.A's count after Process, and serves as the non-stream length in
		/// ReadHeader.
		/// </summary>
		public int HasReceiver()
		{
			this.Process();
			int length = this.state.A.S();
			return length;
		}

		public override int GetVersion()
		{
			int version = 1;
			return version;
		}

		/// <summary>
		/// Same prefix check as EncryptedDataPacket.VerifyHeader, with Total in place of Reserved.
		/// Here the cipher is not rebuilt afterwards, and the decrypted prefix also goes into
		/// hasher.
		/// </summary>
		public void ReadHeader(byte[] key, int offset, int algorithmId)
		{
			object algorithm;
			object header;
			int headerLength, available;
			object prefix;
			int read;
			object output;
			try
			{
				algorithm = CryptoHelper4.S(algorithmId);
				CryptoHelper4.P(algorithm as System.Security.Cryptography.SymmetricAlgorithm, System.Security.Cryptography.CipherMode.CFB);
				CryptoHelper4.K(algorithm as System.Security.Cryptography.SymmetricAlgorithm, System.Security.Cryptography.PaddingMode.None);
				this.Total = CryptoHelper4.O(algorithm as System.Security.Cryptography.SymmetricAlgorithm) / 8;
				this.cipher = MemoryBufferStream.CreateDecryptorTransform<System.Security.Cryptography.SymmetricAlgorithm>((System.Security.Cryptography.SymmetricAlgorithm)algorithm, key, new byte[this.Total], 786, 863);
				header = new ByteBuffer2();
				headerLength = this.Total + 2;
				available = this.Total * 2;
				prefix = new byte[available];
				// base.HasReceiver() chooses the source: the stream through ReadChunk, or this
				// class's HasReceiver and GetCritical, which read state.A.
				bool flag = !base.HasReceiver();
				if (!flag)
				{
					read = 0;
					read = this.ReadChunk(prefix as byte[], available);
					available = CryptoHelper4.vb(available, read);
				}
				else
				{
					available = CryptoHelper4.vb(available, this.HasReceiver());
					CryptoHelper4.A(this.GetCritical(), 0, prefix as byte[], 0, available);
				}
				flag = available >= headerLength;
				if (!flag)
				{
					throw new OpmlException(130, "No enought data.");
				}
				output = new byte[available];
				this.cipher.TransformBlock(prefix as byte[], 0, available, output as byte[], 0);
				((ByteBuffer2)header).u(output as byte[]);
				flag = ((ByteBuffer2)header).jL(headerLength - 3) == (header as ByteBuffer2).jL(headerLength - 1) && (header as ByteBuffer2).jL(headerLength - 4) == ((ByteBuffer2)header).jL(headerLength - 2);
				if (!flag)
				{
					throw new OpmlException(130, "The key is invalid.");
				}
				// hasher is created only after the prefix passes the check, and it receives
				// exactly headerLength decrypted bytes.
				this.hasher = CryptoHelper4.V(2);
				CryptoHelper4.Dx(this.hasher, (header as ByteBuffer2).j(), headerLength);
				// Trailer keeps the decrypted bytes past headerLength; in the stream case they
				// move to decrypted, so FillBuffer releases them before any new input.
				this.Trailer.jX((ByteBuffer2)header);
				this.Trailer.jT(headerLength);
				flag = !base.HasReceiver();
				if (!flag)
				{
					this.decrypted.jX(this.Trailer);
					this.Trailer.K();
				}
			}
			catch (System.Exception ex)
			{
				object error = ex;
				throw new OpmlException(error as System.Exception, 130, CryptoHelper4.qW(130));
			}
		}

		/// <summary>
		/// Whole-buffer variant. With Total 16 and 14 bytes left in Trailer, start is 32, the end
		/// of the 2 * Total bytes the first overload read, so only the rest of GetCritical() is
		/// decrypted here.
		/// </summary>
		public void ReadHeader(byte[] key, int offset, int algorithmId, ByteBuffer2 output)
		{
			try
			{
				this.ReadHeader(key, offset, algorithmId);
				int start = this.Trailer.S() + this.Total + 2;
				output.jX(this.Trailer);
				output.j(this.cipher.TransformFinalBlock(this.GetCritical(), start, this.HasReceiver() - start));
				// The last 22 bytes of plaintext form the trailer: two marker bytes followed by a
				// 20-byte digest. Hashing stops before the trailer; the check hashes the marker.
				CryptoHelper4.Dx(this.hasher, output.j(), output.S() - 22);
				// The 22 trailer bytes go to decrypted and are cut from output, leaving their
				// check to HasSink.
				this.decrypted.X(output.jM(output.S() - 22), 22);
				output.jE(output.S() - 22);
			}
			catch (System.Exception ex)
			{
				object error;
				error = ex;
				throw new OpmlException((System.Exception)error, 130, CryptoHelper4.qW(130));
			}
		}

		/// <summary>
		/// Write-side setup: puts the Total + 2 prefix with its repeated pair into Trailer, creates
		/// cipher with a fresh Total-byte array, and creates hasher. Only CryptographicException is
		/// wrapped here, unlike the other methods.
		/// </summary>
		public void SetupCipher(byte[] key, int offset, int algorithmId)
		{
			try
			{
				object algorithm = CryptoHelper4.S(algorithmId);
				CryptoHelper4.P(algorithm as System.Security.Cryptography.SymmetricAlgorithm, System.Security.Cryptography.CipherMode.CFB);
				CryptoHelper4.K(algorithm as System.Security.Cryptography.SymmetricAlgorithm, System.Security.Cryptography.PaddingMode.None);
				this.Total = CryptoHelper4.O(algorithm as System.Security.Cryptography.SymmetricAlgorithm) / 8;
				object header = new ByteBuffer2();
				CryptoHelper4.a(header as ByteBuffer2, this.Total + 2);
				((ByteBuffer2)header).j((header as ByteBuffer2).S() - 1, (header as ByteBuffer2).jL((header as ByteBuffer2).S() - 3));
				(header as ByteBuffer2).j((header as ByteBuffer2).S() - 2, ((ByteBuffer2)header).jL((header as ByteBuffer2).S() - 4));
				this.Trailer.jX((ByteBuffer2)header);
				this.cipher = CryptoTransformFactory.a<System.Security.Cryptography.SymmetricAlgorithm>(algorithm as System.Security.Cryptography.SymmetricAlgorithm, key, new byte[this.Total], 400, 405);
				this.hasher = CryptoHelper4.V(2);
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				object error = ex;
				throw new OpmlException((System.Exception)(System.Security.Cryptography.CryptographicException)error, 130, CryptoHelper4.qW(130));
			}
		}

		/// <summary>
		/// Single-shot write: the prefix, data and marker are fed to hasher in that order and
		/// concatenated in the same order in packet. N then receives hasher and packet before one
		/// TransformFinalBlock fills state.A.
		/// </summary>
		public void WriteTrailer(byte[] key, int offset, int algorithmId, byte[] data, int length)
		{
			try
			{
				this.SetupCipher(key, offset, algorithmId);
				CryptoHelper4.Dx(this.hasher, this.Trailer.j(), this.Trailer.S());
				CryptoHelper4.Dx(this.hasher, data, length);
				System.Array marker = new byte[2];
				((byte[])marker)[0] = 211;
				((byte[])marker)[1] = 20;
				// The marker goes through Do, as in HasSink and OnFlushFinal, while the other
				// bytes go through Dx.
				CryptoHelper4.Do(this.hasher, marker as byte[], 2);
				object packet = new ByteBuffer2();
				(packet as ByteBuffer2).f(this.Trailer.j(), this.Trailer.S());
				((ByteBuffer2)packet).f(data, length);
				((ByteBuffer2)packet).f((byte[])marker, 2);
				CryptoHelper4.N(this.hasher, packet as ByteBuffer2);
				this.state.A.u(this.cipher.TransformFinalBlock((packet as ByteBuffer2).j(), 0, ((ByteBuffer2)packet).S()));
			}
			catch (System.Exception ex)
			{
				object error = ex;
				throw new OpmlException((System.Exception)error, 130, CryptoHelper4.qW(130));
			}
		}

		/// <summary>
		/// decrypted must hold exactly 22 bytes starting with 211 and 20. The first 22 - 20 = 2
		/// bytes go to Do, jT(2) leaves the last 20, and those are compared with the result N
		/// produces. A wrong length, a wrong marker or a mismatch all lead to the same throw.
		/// </summary>
		public void HasSink()
		{
			bool modified = true;
			object digest;
			bool flag = !(this.decrypted.S() == 22);
			if (!flag)
			{
				flag = this.decrypted.jL(0) != 211 || !(this.decrypted.jL(1) == 20);
				if (!flag)
				{
					try
					{
						CryptoHelper4.Do(this.hasher, this.decrypted.j(), this.decrypted.S() - 20);
					}
					catch (System.Exception ex)
					{
						object error = ex;
						throw new OpmlException(error as System.Exception, 130, CryptoHelper4.qW(130));
					}
					this.decrypted.jT(2);
					digest = new ByteBuffer2();
					CryptoHelper4.N(this.hasher, digest as ByteBuffer2);
					modified = !((ByteBuffer2)digest).u(this.decrypted.j(), this.decrypted.S());
				}
			}
			flag = !modified;
			if (!flag)
			{
				// This throw sits outside the try blocks, so callers get this message directly;
				// decrypted.K() runs only when the check succeeds.
				throw new OpmlException(123, "The decrypted data was modified.");
			}
			this.decrypted.K();
		}

		protected internal override void WriteBody(ByteBuffer2 output)
		{
			// Mode2 is written with width argument 1, matching OnFinish's ReadNumber(1).
			OpenPgpPacket.WriteNumber(output, this.Mode2, 1);
			bool hasData = base.HasSink() || this.state.A.S() > 0;
			if (!hasData)
			{
				throw new OpmlException(113, CryptoHelper4.qW(113));
			}
			output.f(this.state.A.j(), this.state.A.S());
		}

		protected internal override void OnFinish()
		{
			// Only version 1 is accepted. Any other value raises error 108 with the value in the
			// message, before state.A is touched.
			this.Mode2 = ((OpenPgpPacket)this).ReadNumber(1);
			object message;
			bool unsupported = !(this.Mode2 == 1);
			if (!unsupported)
			{
				this.state.A.K();
				this.CopyTo(this.state.A, -1);
			}
			else
			{
				message = new ByteBuffer2();
				((ByteBuffer2)message).i("Do not support version ");
				((ByteBuffer2)message).S(this.Mode2);
				((ByteBuffer2)message).O(" symmetrically encrypted integrity protected data packet.");
				throw new OpmlException(108, (message as ByteBuffer2).Q());
			}
		}

		/// <summary>
		/// Unlike EncryptedDataPacket, input is staged in state.B at pendingLength, and plaintext
		/// goes first to decrypted so the last 22 bytes can be held back from Bytes.
		/// </summary>
		protected internal override void FillBuffer()
		{
			this.ReadPosition = 0;
			this.BufferCount = 0;
			object chunk = new byte[131072];
			bool isLast = !base.GetCritical();
			int read = 0;
			read = ReadChunk(chunk as byte[], 131072);
			int blockBytes;
			object block;
			bool flag = isLast || base.GetTag() != 0;
			if (!flag)
			{
				isLast = true;
			}
			flag = read <= 0;
			if (!flag)
			{
				// New bytes are appended after whatever the previous call left staged.
				CryptoHelper4.A(chunk as byte[], 0, this.state.B, this.pendingLength, read);
				this.pendingLength += read;
			}
			flag = this.pendingLength <= 0;
			if (!flag)
			{
				try
				{
					// With pendingLength 100 and Total 16, 96 bytes are transformed and the 4 left
					// over move to the start of state.B.
					blockBytes = this.pendingLength / this.Total * this.Total;
					flag = !isLast || !(blockBytes + this.BufferCount < 131072);
					if (!flag)
					{
						// On the final chunk, all staged bytes, including a partial unit, go
						// through TransformFinalBlock.
						this.decrypted.j(this.cipher.TransformFinalBlock(this.state.B, 0, this.pendingLength));
						this.pendingLength = 0;
					}
					else
					{
						block = new byte[blockBytes];
						this.cipher.TransformBlock(this.state.B, 0, blockBytes, (byte[])block, 0);
						this.decrypted.f((byte[])block, blockBytes);
						flag = blockBytes >= this.pendingLength;
						if (!flag)
						{
							CryptoHelper4.A(this.state.B, blockBytes, this.state.B, 0, this.pendingLength - blockBytes);
							this.pendingLength -= blockBytes;
						}
						else
						{
							this.pendingLength = 0;
						}
					}
				}
				catch (System.Exception ex)
				{
					object error = ex;
					throw new OpmlException((System.Exception)error, 130, CryptoHelper4.qW(130));
				}
			}
			// Only bytes beyond the last 22 are released. With 100 bytes in decrypted, 78 go to
			// Bytes and to Dx, and 22 remain for HasSink; with 22 or fewer, nothing is released on
			// this call.
			flag = this.decrypted.S() <= 22;
			if (!flag)
			{
				CryptoHelper4.A(this.decrypted.j(), 0, this.Bytes, this.BufferCount, this.decrypted.S() - 22);
				this.BufferCount += this.decrypted.S() - 22;
				try
				{
					CryptoHelper4.Dx(this.hasher, this.decrypted.j(), this.decrypted.S() - 22);
				}
				catch (System.Security.Cryptography.CryptographicException ex)
				{
					object error = ex;
					throw new OpmlException((System.Exception)error, 130, CryptoHelper4.qW(130));
				}
				this.decrypted.jT(this.decrypted.S() - 22);
			}
		}

		/// <summary>
		/// On the first flush Trailer still holds SetupCipher's prefix, so it is placed before
		/// Bytes and then cleared. Example: prefix 18, BufferCount 100 and Total 16 give available
		/// 118, 112 bytes hashed and encrypted, and 6 carried over.
		/// </summary>
		protected internal override void FlushBuffer()
		{
			object combined = new ByteBuffer2();
			System.Array source = this.Bytes;
			int available = this.BufferCount;
			int blockBytes;
			object encrypted;
			bool flag = this.Trailer.S() <= 0;
			if (!flag)
			{
				((ByteBuffer2)combined).f(this.Trailer.j(), this.Trailer.S());
				this.Trailer.K();
				(combined as ByteBuffer2).f(this.Bytes, this.BufferCount);
				source = ((ByteBuffer2)combined).j();
				available = ((ByteBuffer2)combined).S();
			}
			blockBytes = available / this.Total * this.Total;
			flag = blockBytes <= 0;
			if (!flag)
			{
				encrypted = new byte[blockBytes];
				try
				{
					CryptoHelper4.Dx(this.hasher, (byte[])source, blockBytes);
					this.cipher.TransformBlock((byte[])source, 0, blockBytes, (byte[])encrypted, 0);
				}
				catch (System.Exception ex)
				{
					object error = ex;
					throw new OpmlException((System.Exception)error, 123, CryptoHelper4.qW(123));
				}
				this.Append((byte[])encrypted, blockBytes);
			}
			this.BufferCount = available - blockBytes;
			// source may be the combined buffer, so the remainder is copied from it into Bytes
			// rather than shifted within Bytes.
			CryptoHelper4.A((byte[])source, blockBytes, this.Bytes, 0, this.BufferCount);
		}

		/// <summary>
		/// Ends the write side: the partial unit goes to Dx, the marker to Do, the marker is
		/// appended, and N gets hasher and remaining before the final transform. This produces the
		/// tail that ReadHeader and HasSink expect.
		/// </summary>
		protected internal override void OnFlushFinal()
		{
			object output = new ByteBuffer2();
			object remaining, marker;
			try
			{
				remaining = new ByteBuffer2();
				bool flag = this.BufferCount <= 0;
				if (!flag)
				{
					(remaining as ByteBuffer2).f(this.Bytes, this.BufferCount);
					CryptoHelper4.Dx(this.hasher, this.Bytes, this.BufferCount);
				}
				marker = new byte[2];
				((byte[])marker)[0] = 211;
				((byte[])marker)[1] = 20;
				CryptoHelper4.Do(this.hasher, marker as byte[], 2);
				((ByteBuffer2)remaining).f(marker as byte[], 2);
				CryptoHelper4.N(this.hasher, remaining as ByteBuffer2);
				(output as ByteBuffer2).u(this.cipher.TransformFinalBlock(((ByteBuffer2)remaining).j(), 0, (remaining as ByteBuffer2).S()));
			}
			catch (System.Exception ex)
			{
				object error = ex;
				throw new OpmlException(error as System.Exception, 123, CryptoHelper4.qW(123));
			}
			this.Append(((ByteBuffer2)output).j(), (output as ByteBuffer2).S());
		}

		/// <summary>
		/// Like EncryptedDataPacket.ToString, but prints Mode2 first and calls HasReceiver, HasSink
		/// and GetTag through base where the base meaning is needed.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			this.Output.O("\r\n\tVersion: ");
			this.Output.S(this.GetTag());
			this.Output.O("\r\n\tEncrypted Data: ");
			System.Collections.Generic.IEnumerable<char> text;
			bool isStatic = !base.HasReceiver() && !base.HasSink();
			if (!isStatic)
			{
				this.Output.O("[Dynamic Data]");
				isStatic = !base.HasReceiver();
				if (!isStatic)
				{
					this.Output.O(", len = ");
					this.Output.S(base.GetTag());
				}
			}
			else
			{
				CryptoHelper4.Dk(this.GetCritical(), this.HasReceiver(), this.Output);
			}
			text = this.Output.Q();
			return (string)(object)text;
		}
    }
}

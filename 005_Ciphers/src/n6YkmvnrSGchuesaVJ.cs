/*
 * Holds a set of internal interfaces and a family of System.Security.Cryptography.ICryptoTransform
 * block-mode classes. CipherModeBase holds the state every mode shares: block size in agm, the
 * working block ago, the chaining vector agp, mode agq, padding agr, and the holding buffer agt
 * with its byte count in L. TransformBlock and ProcessBlocks pick a per-mode loop from agq.
 * EncryptionModeBase and DecryptionModeBase write those loops in each direction around a one-block
 * primitive that subclasses override; BlockCipherEncryptor2 supplies one with 16-byte blocks.
 * TransformFinalBlock then adds or strips padding, or finishes CTS from the bytes left in agt.
 */
using System;
using Ciphers;
using CryptoBridge = Asn1Codec.CryptoHelper3;
using Certificate = Asn1Codec.Certificate;

namespace Ciphers
{
	internal interface IByteSink
	{
		void WriteBytes(byte[] buffer, int offset, int count);
	}

	/// <summary>
	/// Implementers of IStatusSink must also implement every member of IConnectionEvents, since the
	/// interface extends it.
	/// </summary>
	internal interface IStatusSink : IConnectionEvents
	{
		void RaiseErrorCode(int code, string message);
		void ProcessRecord(string record, int index, string text);
		void SetPayload(byte[] payload, bool final);
		void SetLabel(int index, string text);
		void SetTitle(int index, string text);
		void Flush();
	}

	/// <summary>
	/// Any IChildNode is itself an Asn1Codec.IArchiveCallback, so a node can be attached as the
	/// child of another node.
	/// </summary>
	internal interface IChildNode : Asn1Codec.IArchiveCallback
	{
		void AttachChild(Asn1Codec.IArchiveCallback child);
	}

	internal interface IRecordWriter
	{
		void WriteRecord(byte[] data, string name, long position, int flags);
		void ApplyFlags(string[] names, bool[] flags);
		void SendCommand(string command, int code, int index, string text, bool[] flags);
		void SetOptions(int options, bool[] flags);
		void SetIndex(int index);
	}

	internal interface ISession
	{
		void SetTimeout(int timeout);
		void SetEnabled(bool enabled);
		void SetHandler(ZipEntryMetadata handler);
		void Reset();
		void SetActive(bool active);
		void WriteRange(byte[] buffer, int offset, int count);
		void Write(int value);
		void Start();
		void Flush();
		void SetName(string name);
		void SetOffset(long offset);
	}

	internal interface IChannelReader
	{
		void SetVerbose(bool verbose);
		void ReadChunk(byte[] buffer, int offset, int count);
		void SetPriority(int priority);
		void Close();
		void Open();
		void SetPath(string path);
		bool Exists(string path);
		void ClearBuffer();
		bool IsReady();
	}

	/// <summary>
	/// Configure and ApplyOptions take the same ten parameters in the same order, so callers can
	/// build one argument set and pass it to either.
	/// </summary>
	internal interface IRemoteStore
	{
		void Configure(string name, int type, int flags, int options, Certificate certificate, EntryMetadata metadata, ObjectList settings, string location, int revision, string comment);
		void Attach(CertificateManager manager);
		void SetLicense(string license);
		EntryMetadata LoadKeyBytes(string name, byte[] data);
		EntryMetadata LoadKeyString(string name, string data);
		byte[] GetPayload(string name);
		Certificate[] ListItems(string filter);
		nint GetHandle();
		int GetCount();
		string Lookup(string name, string defaultValue);
		bool Contains(string name);
		string Normalize(string value);
		AsymmetricKeyHandle Resolve(string name, string password);
		string Encode(string name, byte[] data);
		IPublicKey Wrap(string name, byte[] data);
		void Register(string name, string value, string description, int flags);
		void StoreBlob(byte[] data, string name, string description, int flags);
		void ApplyOptions(string name, int type, int flags, int options, Certificate certificate, EntryMetadata metadata, ObjectList settings, string location, int revision, string comment);
		void WriteEntry(int index, byte[] data, string name);
		void Commit();
		void Release(nint handle);
		string Format(byte[] data, long position, int offset, int count, string format);
	}

	internal interface IElement
	{
		bool IsEmpty();
		int ReadBytes(byte[] buffer, int offset, int count);
		void Append(byte[] buffer, int offset, int count);
		void Fill(byte[] buffer, int offset, int count, int value);
		object GetState();
		object GetTag();
		void SetOwner(IConnection owner);
		void SetCaption(string caption);
		void SetDescription(string description);
		void SetHidden(bool hidden);
		void SetItem(Certificate item);
		void SetContext(object context);
		void SetDepth(int depth);
		void SetSource(ItemCache source);
		void SetFlag(bool flag);
		void SetLocked(bool locked);
		void SetParent(IConnectionEvents parent);
		void Detach();
		void SetVisible(bool visible);
	}

	internal interface IEntryWriter
	{
		void EmitEntry(byte[] data, string name, string path, string comment, int index, int flags);
		void WriteEntry(byte[] data, string name, string path, string comment, bool overwrite);
		void InsertEntry(string name, int index, string comment, int flags);
		void RemoveEntry(int index, string comment);
		void DeleteEntry(string comment);
	}

	internal abstract partial class CipherModeBase : System.Security.Cryptography.ICryptoTransform, System.IDisposable
	{
		/// <summary>
		/// The fields are first set to neutral defaults and then overwritten from the arguments.
		/// agm must be assigned before the arrays are sized: ago gets one block and agt gets two,
		/// which is the most that BufferAndProcess ever keeps back for CTS. A null iv leaves agp
		/// null, and the CBC, OFB and CFB loops then have no chaining vector to read.
		/// </summary>
		protected CipherModeBase(byte[] iv, int blockSize, int feedbackSize, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding)
		{
			this.agv = new ListAccess.fs.HeaderState();
			this.agk = false;
			this.agl = false;
			this.agm = 0;
			this.agn = 0;
			this.ago = null;
			this.agp = null;
			this.agq = System.Security.Cryptography.CipherMode.ECB;
			this.agr = System.Security.Cryptography.PaddingMode.None;
			this.ags = false;
			this.agt = null;
			this.L = 0;
			// agu starts true, so OFB and CFB use their full-block loops until
			// SetEncryptingFlag(false) is called.
			this.agu = true;
			this.agv.h = false;
			this.agm = blockSize;
			this.agn = feedbackSize;
			this.agq = mode;
			this.agr = padding;
			this.agp = (iv != null) ? (byte[]) CryptoUtil.CloneArray<System.Array>(iv, 854, '\u036A') : null;
			this.ago = new byte[this.agm];
			this.agt = new byte[this.agm * 2];
			this.L = 0;
			this.agu = true;
		}

		public virtual bool IsReusable()
		{
			return this.agk;
		}

		public virtual bool IsMultiBlock()
		{
			return this.agl;
		}

		public virtual int GetBlockSize()
		{
			return this.agm;
		}

		public virtual int GetFeedbackSize()
		{
			return this.agn;
		}

		/// <summary>
		/// Whatever the parameter is called, this flag only changes dispatch for OFB and CFB. True
		/// picks ProcessOfb or ProcessCfb, which use a whole block of cipher output per step. False
		/// picks the Shifted loops, which use one byte per block operation. ECB, CBC and CTS ignore
		/// it.
		/// </summary>
		public void SetEncryptingFlag(bool encrypting)
		{
			this.agu = encrypting;
		}

		/// <summary>
		/// The public properties call the virtual getters, and the explicit ICryptoTransform
		/// members below call the properties. A subclass can change what callers see by overriding
		/// either layer.
		/// </summary>
		public virtual bool ReuseEnabled{
		get	{
			return this.IsReusable();
		}
}

		public virtual bool MultiBlockEnabled{
		get	{
			return this.IsMultiBlock();
		}
}

		public virtual int BlockSize{
		get	{
			return this.GetBlockSize();
		}
}

		public virtual int FeedbackSize{
		get	{
			return this.GetFeedbackSize();
		}
}

		bool System.Security.Cryptography.ICryptoTransform.CanReuseTransform
		{
			get { return this.ReuseEnabled; }
		}

		bool System.Security.Cryptography.ICryptoTransform.CanTransformMultipleBlocks
		{
			get { return this.MultiBlockEnabled; }
		}

		int System.Security.Cryptography.ICryptoTransform.InputBlockSize
		{
			get { return this.BlockSize; }
		}

		/// <summary>
		/// OutputBlockSize reports the feedback size rather than agm. BlockCipherEncryptor2 passes
		/// 16 for both, so there the two match.
		/// </summary>
		int System.Security.Cryptography.ICryptoTransform.OutputBlockSize
		{
			get { return this.FeedbackSize; }
		}

		/// <summary>
		/// The agv.h check makes a second call return at once. A finalizer run after Dispose
		/// therefore does no further work.
		/// </summary>
		protected virtual void ReleaseResources(bool disposing)
		{
			if (this.agv.h)
			{
				return;
			}

			this.agv.h = true;
		}

		~CipherModeBase()
		{
			this.ReleaseResources(false);
		}

		public void Dispose()
		{
			this.ReleaseResources(true);
		}

		/// <summary>
		/// The output bound is checked against count, so output needs count bytes of room even
		/// where fewer will be written.
		/// </summary>
		public int TransformBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			if (inputOffset + count > input.Length)
			{
				throw new System.Exception("Input offset and length combination goes beyond bounds of array.");
			}
			if (outputOffset + count > output.Length)
			{
				throw new System.Exception("Output offset and length combination goes beyond bounds of array.");
			}

			// When ags is set, the whole count goes to ProcessWholeBuffer in a single operation
			// with no block rounding.
			if (this.ags)
			{
				this.ProcessWholeBuffer(input, inputOffset, count, output, outputOffset);
				return count;
			}
			else
			{
				// For ECB, CBC and CTS, count is rounded down to whole blocks and the rest of the
				// input is left for a later call. With agm 16 and count 40, only 32 bytes go on
				// and 32 is returned. OFB and CFB keep the exact count because they work byte by
				// byte.
				if (this.agq != System.Security.Cryptography.CipherMode.CFB && this.agq != System.Security.Cryptography.CipherMode.OFB)
				{
					count = count / this.agm * this.agm;
				}
			}
			return this.ProcessBlocks(input, inputOffset, count, output, outputOffset);
		}

		/// <summary>
		/// Every mode except CTS returns count unchanged. CTS returns only what BufferAndProcess
		/// actually encrypted or decrypted, which can be less than count and can be 0. A mode value
		/// that matches no branch writes nothing but still returns count.
		/// </summary>
		public int ProcessBlocks(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			if (this.agq == System.Security.Cryptography.CipherMode.ECB)
			{
				this.ProcessEcb(input, inputOffset, count, output, outputOffset);
			}
			else
			{
				if (this.agq == System.Security.Cryptography.CipherMode.CBC)
				{
					this.ProcessCbc(input, inputOffset, count, output, outputOffset);
				}
				else
				{
					if (this.agq == System.Security.Cryptography.CipherMode.OFB)
					{
						if (this.agu)
						{
							this.ProcessOfb(input, inputOffset, count, output, outputOffset);
						}
						else
						{
							this.ProcessOfbShifted(input, inputOffset, count, output, outputOffset);
						}
					}
					else
					{
						if (this.agq == System.Security.Cryptography.CipherMode.CFB)
						{
							if (this.agu)
							{
								this.ProcessCfb(input, inputOffset, count, output, outputOffset);
							}
							else
							{
								this.ProcessCfbShifted(input, inputOffset, count, output, outputOffset);
							}
						}
						else
						{
							if (this.agq == System.Security.Cryptography.CipherMode.CTS)
							{
								return this.BufferAndProcess(input, inputOffset, count, output, outputOffset);
							}
						}
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Keeps back up to two blocks in agt so the final call always has the last full block and
		/// the partial tail that CTS needs. processed grows in agm steps while more than 2*agm
		/// bytes would remain. With agm 16, L 0 and count 48, one step runs: 48 &gt; 32, then 32
		/// &gt; 32 fails. So 16 bytes are CBC-processed and L becomes 32. A later call with count
		/// 16 gives 48 again, processes 16 and leaves L at 32.
		/// </summary>
		protected int BufferAndProcess(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			int processed = 0;
			while (this.L + count - processed > (2 * this.agm))
			{
				processed += this.agm;
			}

			// The held bytes come first in combined and the new input follows, so CBC sees the
			// data in its original order. The last L bytes of combined are then kept back in agt.
			if (processed > 0)
			{
				byte[] combined = new byte[this.L + count];
				ArrayUtil.m(this.agt, 0, combined, 0, this.L);
				ArrayUtil.m(input, inputOffset, combined, this.L, count);
				this.ProcessCbc(combined, 0, processed, output, outputOffset);
				this.L = combined.Length - processed;
				ArrayUtil.m(combined, processed, this.agt, 0, this.L);
			}
			else
			{
				// This path runs only when L + count is at most 2*agm, so the new bytes always fit
				// in agt.
				ArrayUtil.m(input, inputOffset, this.agt, this.L, count);
				this.L += count;
			}
			return processed;
		}
	}

	internal abstract partial class EncryptionModeBase : CipherModeBase
	{
		/// <summary>
		/// Kept separately from agp because the CBC, OFB and CFB loops write their final register
		/// back into agp. ResetChain needs the untouched starting value.
		/// </summary>
		private byte[] startIv;

		protected EncryptionModeBase(byte[] iv, int blockSize, int feedbackSize, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, blockSize, feedbackSize, mode, padding)
		{
			this.startIv = (this.agp != null) ? (byte[]) this.agp.Clone() : null;
		}

		// After a final block the transform starts again from its IV, ready for the next message.
		private void ResetChain()
		{
			this.agp = (this.startIv != null) ? (byte[]) this.startIv.Clone() : null;
			this.L = 0;
		}

		/// <summary>
		/// Each pass consumes agm bytes. Callers reach this loop with whole-block counts:
		/// TransformBlock rounds count down, and TransformFinalBlock pads or throws first.
		/// </summary>
		protected override void ProcessEcb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			while (count > 0)
			{
				ArrayUtil.m(input, inputOffset, this.ago, 0, this.agm);
				inputOffset += this.agm;
				this.EncryptBlock();
				ArrayUtil.m(this.ago, 0, output, outputOffset, this.agm);
				outputOffset += this.agm;
				count -= this.agm;
			}
		}

		/// <summary>
		/// Standard CBC encryption. ago starts from the chaining vector in agp, and each plaintext
		/// block is XORed into it before EncryptBlock. ago therefore carries the previous
		/// ciphertext block into the next one. The last ciphertext block ends in agp, so
		/// consecutive TransformBlock calls continue one chain.
		/// </summary>
		protected override void ProcessCbc(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			ArrayUtil.m(this.agp, 0, this.ago, 0, this.agm);
			while (count > 0)
			{
				for (int index = 0; index < this.agm; index++)
				{
					this.ago[index] ^= input[inputOffset++];
				}
				this.EncryptBlock();
				ArrayUtil.m(this.ago, 0, output, outputOffset, this.agm);
				outputOffset += this.agm;
				count -= this.agm;
			}
			ArrayUtil.m(this.ago, 0, this.agp, 0, this.agm);
		}

		/// <summary>
		/// OFB keystream: ago is encrypted again on every pass and is never mixed with input, so
		/// encrypting and decrypting are the same XOR. On a short last pass only chunk keystream
		/// bytes are used. The next call restarts from the register held in agp.
		/// </summary>
		protected override void ProcessOfb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			ArrayUtil.m(this.agp, 0, this.ago, 0, this.agm);
			while (count > 0)
			{
				this.EncryptBlock();
				int chunk = SpecialFolderEntry.Minimum(count, this.agm, 374, 353);
				for (int index = 0; index < chunk; index++)
				{
					output[outputOffset++] = (byte) (this.ago[index] ^ input[inputOffset++]);
					count--;
				}
			}
			ArrayUtil.m(this.ago, 0, this.agp, 0, this.agm);
		}

		/// <summary>
		/// One output byte per block operation. previous holds the register as it was before
		/// encryption. The new register is previous shifted left by one byte, with the first
		/// keystream byte appended. The last slot is set before the shift because the shift
		/// overwrites ago[0].
		/// </summary>
		protected override void ProcessOfbShifted(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			ArrayUtil.m(this.agp, 0, this.ago, 0, this.agm);
			byte[] previous = new byte[this.agm];
			while (count > 0)
			{
				ArrayUtil.m(this.ago, 0, previous, 0, this.agm);
				this.EncryptBlock();
				output[outputOffset++] = (byte) (this.ago[0] ^ input[inputOffset++]);
				count--;
				this.ago[this.agm - 1] = this.ago[0];
				ArrayUtil.m(previous, 1, this.ago, 0, this.agm - 1);
			}
			ArrayUtil.m(this.ago, 0, this.agp, 0, this.agm);
		}

		/// <summary>
		/// Unlike the OFB variant, the byte fed back into the register is the ciphertext byte just
		/// produced. The decrypting variant feeds back its input byte, which is that same
		/// ciphertext, so the two registers stay in step.
		/// </summary>
		protected override void ProcessCfbShifted(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			ArrayUtil.m(this.agp, 0, this.ago, 0, this.agm);
			byte[] previous = new byte[this.agm];
			while (count > 0)
			{
				ArrayUtil.m(this.ago, 0, previous, 0, this.agm);
				this.EncryptBlock();
				byte value = (byte) (this.ago[0] ^ input[inputOffset++]);
				this.ago[this.agm - 1] = value;
				output[outputOffset++] = value;
				count--;
				ArrayUtil.m(previous, 1, this.ago, 0, this.agm - 1);
			}
			ArrayUtil.m(this.ago, 0, this.agp, 0, this.agm);
		}

		/// <summary>
		/// Each ciphertext byte replaces the keystream byte it came from. The next EncryptBlock
		/// therefore encrypts the previous ciphertext block, as CFB requires.
		/// </summary>
		protected override void ProcessCfb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			ArrayUtil.m(this.agp, 0, this.ago, 0, this.agm);
			while (count > 0)
			{
				this.EncryptBlock();
				int chunk = SpecialFolderEntry.Minimum(count, this.agm, 50, 37);
				for (int index = 0; index < chunk; index++)
				{
					byte value = (byte) (this.ago[index] ^ input[inputOffset++]);
					this.ago[index] = value;
					output[outputOffset++] = value;
					count--;
				}
			}
			ArrayUtil.m(this.ago, 0, this.agp, 0, this.agm);
		}

		/// <summary>
		/// ago is resized to count and run through EncryptBlock once. ago keeps the new length
		/// after this call.
		/// </summary>
		protected override void ProcessWholeBuffer(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			if (this.ago == null || this.ago.Length != count)
			{
				this.ago = new byte[count];
			}
			ArrayUtil.m(input, inputOffset, this.ago, 0, count);
			this.EncryptBlock();
			ArrayUtil.m(this.ago, 0, output, outputOffset, count);
		}

		/// <summary>
		/// Ciphertext stealing. With agm 16 and a single 40-byte final call, BufferAndProcess
		/// encrypts 16 bytes and leaves L at 24. The first held block is CBC-encrypted into
		/// lastFull. agt is zeroed from index 24, and the padded second block is CBC-encrypted,
		/// chaining from lastFull through agp, into lastPartial. The result is 40 bytes: 16
		/// processed, then 16 of lastPartial, then the first 8 of lastFull.
		/// </summary>
		protected override byte[] ProcessCtsTail(byte[] input, int inputOffset, int count)
		{
			// buffered is sized from L before BufferAndProcess changes it, which is enough room
			// for any bytes it writes.
			byte[] buffered = new byte[count + this.L];
			int processed = this.BufferAndProcess(input, inputOffset, count, buffered, 0);
			// L at or below agm means there is no partial block after a full one to steal from, so
			// the message is rejected.
			if (this.L <= this.agm)
			{
				throw new System.Exception("CTS require the plaintext to be longer than one block.");
			}
			byte[] lastFull = new byte[this.agm];
			this.ProcessCbc(this.agt, 0, this.agm, lastFull, 0);
			for (int index = this.L; index < this.agt.Length; index++)
			{
				this.agt[index] = 0;
			}
			byte[] lastPartial = new byte[this.agm];
			this.ProcessCbc(this.agt, this.agm, this.agm, lastPartial, 0);
			byte[] result = new byte[processed + this.L];
			ArrayUtil.m(buffered, 0, result, 0, processed);
			ArrayUtil.m(lastPartial, 0, result, processed, lastPartial.Length);
			ArrayUtil.m(lastFull, 0, result, processed + lastPartial.Length, this.L - this.agm);
			return result;
		}

		public override byte[] TransformFinalBlock(byte[] input, int inputOffset, int count)
		{
			if (inputOffset + count > input.Length)
			{
				throw new System.Exception("Offset and length combination goes beyond bounds of array.");
			}

			// The whole-buffer path returns without ResetChain, while both the CTS path and the
			// padded path below call it.
			if (this.ags)
			{
				byte[] whole = new byte[count];
				this.ProcessWholeBuffer(input, inputOffset, count, whole, 0);
				return whole;
			}
			else
			{
				if (this.agq == System.Security.Cryptography.CipherMode.CTS)
				{
					byte[] tail = this.ProcessCtsTail(input, inputOffset, count);
					this.ResetChain();
					return tail;
				}
				else
				{
					// OFB and CFB skip both the block-size check and padding below, so their
					// output is exactly count bytes.
					int remainder = count % this.agm;
					if (this.agq != System.Security.Cryptography.CipherMode.CFB && this.agq != System.Security.Cryptography.CipherMode.OFB)
					{
						// With padding None, a whole-block count passes through unpadded and only
						// a remainder throws.
						if (remainder > 0 && this.agr == System.Security.Cryptography.PaddingMode.None)
						{
							throw new System.Exception("Length is not a multiple of InputBlockSize and Padding is set to None.");
						}

						if (this.agr != System.Security.Cryptography.PaddingMode.None)
						{
							// A remainder of 0 gives a full extra block of padding (padLength =
							// agm), so when padding is not None or Zeros the padded length always
							// grows. With 16-byte blocks and count 20, padLength is 12 and the
							// output is 32 bytes.
							int padLength = (this.agr == System.Security.Cryptography.PaddingMode.Zeros && remainder == 0) ? 0 : this.agm - remainder;
							if (padLength > 0)
							{
								byte[] padded = new byte[count + padLength];
								ArrayUtil.m(input, inputOffset, padded, 0, count);
								byte padValue = 0;
								// PKCS7 fills every pad byte with padLength. ANSIX923 keeps
								// padLength only in the last byte and zeroes the rest. ISO10126
								// puts random bytes before the final length byte. Zeros writes
								// only zeros. With count 20 and PKCS7, twelve bytes of value 12
								// follow the data.
								switch (this.agr)
								{
									case System.Security.Cryptography.PaddingMode.PKCS7:
									case System.Security.Cryptography.PaddingMode.ANSIX923:
									case System.Security.Cryptography.PaddingMode.ISO10126:
										padValue = (byte) padLength;
										break;
									case System.Security.Cryptography.PaddingMode.Zeros:
										padValue = 0;
										break;
								}
								// A block of random bytes is requested on every padded call,
								// whatever the padding mode, but only ISO10126 reads it, indexed
								// by position modulo agm.
								byte[] randomBytes = CryptoBridge.GenerateRandomBytes(this.agm);
								for (int index = count; index < count + padLength; index++)
								{
									byte value = padValue;
									if (index < count + padLength - 1)
									{
										if (this.agr == System.Security.Cryptography.PaddingMode.ANSIX923)
										{
											value = 0;
										}

										if (this.agr == System.Security.Cryptography.PaddingMode.ISO10126)
										{
											value = randomBytes[index % this.agm];
										}
									}
									padded[index] = value;
								}
								input = padded;
								inputOffset = 0;
								count += padLength;
							}
						}
					}
					byte[] output = new byte[count];
					this.ProcessBlocks(input, inputOffset, count, output, 0);
					this.ResetChain();
					return output;
				}
			}
		}
	}

	internal sealed partial class BlockCipherEncryptor2 : EncryptionModeBase
	{
		/// <summary>
		/// Both block size and feedback size are fixed at 16. M.h is given 10 first, then replaced
		/// by the value ExpandKey returns. EncryptBlock later passes M.h as its third argument
		/// along with KeySchedule. Setting agk and agl makes CanReuseTransform and
		/// CanTransformMultipleBlocks report true.
		/// </summary>
		internal BlockCipherEncryptor2(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, 16, 16, mode, padding)
		{
			this.KeySchedule = new uint[64];
			int rounds = 10;
			M.h = rounds;
			rounds = Asn1Codec.AesCore.ExpandKey(key, this.KeySchedule, new uint[64]);
			M.h = rounds;
			this.agk = true;
			this.agl = true;
		}

		protected override void EncryptBlock()
		{
			Asn1Codec.AesCore.EncryptBlock(this.ago, this.KeySchedule, M.h);
		}
	}

	internal abstract partial class DecryptionModeBase : CipherModeBase
	{
		protected DecryptionModeBase(byte[] iv, int blockSize, int feedbackSize, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, blockSize, feedbackSize, mode, padding)
		{
		}

		protected override void ProcessEcb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			while (count > 0)
			{
				ArrayUtil.m(input, inputOffset, this.ago, 0, this.agm);
				inputOffset += this.agm;
				this.EncryptOrDecryptBlock();
				ArrayUtil.m(this.ago, 0, output, outputOffset, this.agm);
				outputOffset += this.agm;
				count -= this.agm;
			}
		}

		/// <summary>
		/// CBC decryption. Each ciphertext block is decrypted in ago and then XORed with agp. Each
		/// agp byte is read for the XOR before it is replaced by the ciphertext byte just consumed.
		/// After a block, agp holds that block's ciphertext as the chain for the next one. Unlike
		/// the encrypting loop, ago is not started from agp.
		/// </summary>
		protected override void ProcessCbc(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			while (count > 0)
			{
				ArrayUtil.m(input, inputOffset, this.ago, 0, this.agm);
				this.EncryptOrDecryptBlock();
				for (int index = 0; index < this.agm; index++)
				{
					this.ago[index] ^= this.agp[index];
					this.agp[index] = input[inputOffset++];
				}
				ArrayUtil.m(this.ago, 0, output, outputOffset, this.agm);
				outputOffset += this.agm;
				count -= this.agm;
			}
		}

		protected override void ProcessOfb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			ArrayUtil.m(this.agp, 0, this.ago, 0, this.agm);
			while (count > 0)
			{
				this.EncryptOrDecryptBlock();
				int chunk = SpecialFolderEntry.Minimum(count, this.agm, 890, 877);
				for (int index = 0; index < chunk; index++)
				{
					output[outputOffset++] = (byte) (this.ago[index] ^ input[inputOffset++]);
					count--;
				}
			}
			ArrayUtil.m(this.ago, 0, this.agp, 0, this.agm);
		}

		protected override void ProcessOfbShifted(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			ArrayUtil.m(this.agp, 0, this.ago, 0, this.agm);
			byte[] previous = new byte[this.agm];
			while (count > 0)
			{
				ArrayUtil.m(this.ago, 0, previous, 0, this.agm);
				this.EncryptOrDecryptBlock();
				output[outputOffset++] = (byte) (this.ago[0] ^ input[inputOffset++]);
				count--;
				this.ago[this.agm - 1] = this.ago[0];
				ArrayUtil.m(previous, 1, this.ago, 0, this.agm - 1);
			}
			ArrayUtil.m(this.ago, 0, this.agp, 0, this.agm);
		}

		protected override void ProcessCfbShifted(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			ArrayUtil.m(this.agp, 0, this.ago, 0, this.agm);
			byte[] previous = new byte[this.agm];
			while (count > 0)
			{
				ArrayUtil.m(this.ago, 0, previous, 0, this.agm);
				this.EncryptOrDecryptBlock();
				byte value = (byte) (this.ago[0] ^ input[inputOffset]);
				this.ago[this.agm - 1] = input[inputOffset++];
				output[outputOffset++] = value;
				count--;
				ArrayUtil.m(previous, 1, this.ago, 0, this.agm - 1);
			}
			ArrayUtil.m(this.ago, 0, this.agp, 0, this.agm);
		}

		/// <summary>
		/// value must be computed before ago[index] is overwritten. The register then takes the
		/// ciphertext byte from input, which is what the encrypting loop stored in the same slot.
		/// </summary>
		protected override void ProcessCfb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			ArrayUtil.m(this.agp, 0, this.ago, 0, this.agm);
			while (count > 0)
			{
				this.EncryptOrDecryptBlock();
				int chunk = SpecialFolderEntry.Minimum(count, this.agm, 929, 950);
				for (int index = 0; index < chunk; index++)
				{
					byte value = (byte) (this.ago[index] ^ input[inputOffset]);
					this.ago[index] = input[inputOffset++];
					output[outputOffset++] = value;
					count--;
				}
			}
			ArrayUtil.m(this.ago, 0, this.agp, 0, this.agm);
		}

		protected override void ProcessWholeBuffer(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			if (this.ago == null || this.ago.Length != count)
			{
				this.ago = new byte[count];
			}
			ArrayUtil.m(input, inputOffset, this.ago, 0, count);
			this.EncryptOrDecryptBlock();
			ArrayUtil.m(this.ago, 0, output, outputOffset, count);
		}

		/// <summary>
		/// Reverses the encrypting tail. agp is set to the short tail block zero-filled to agm.
		/// CBC-decrypting the first held block against it gives lastPlain. Its first L - agm bytes
		/// are the final plaintext, and the rest were XORed with zeros. With agm 16 and L 24, an
		/// 8-byte tail plus lastPlain's last 8 bytes rebuilds a full block. That block is decrypted
		/// with the original chain into previousPlain.
		/// </summary>
		protected override byte[] ProcessCtsTail(byte[] input, int inputOffset, int count)
		{
			byte[] buffered = new byte[count + this.L];
			int processed = this.BufferAndProcess(input, inputOffset, count, buffered, 0);
			if (this.L <= this.agm)
			{
				throw new System.Exception("CTS require the cipher text to be longer than one block.");
			}
			byte[] savedIv = new byte[this.agm];
			ArrayUtil.m(this.agp, 0, savedIv, 0, this.agm);
			ArrayUtil.m(this.agt, this.agm, this.agp, 0, this.L - this.agm);
			for (int index = this.L - this.agm; index < this.agm; index++)
			{
				this.agp[index] = 0;
			}
			byte[] lastPlain = new byte[this.agm];
			this.ProcessCbc(this.agt, 0, this.agm, lastPlain, 0);
			// The earlier ProcessCbc call left agp holding the held block it consumed. Restoring
			// savedIv here makes the rebuilt block chain from the correct earlier value.
			ArrayUtil.m(savedIv, 0, this.agp, 0, this.agm);
			byte[] rebuilt = new byte[this.agm];
			ArrayUtil.m(this.agt, this.agm, rebuilt, 0, this.L - this.agm);
			ArrayUtil.m(lastPlain, this.L - this.agm, rebuilt, this.L - this.agm, (2 * this.agm) - this.L);
			byte[] previousPlain = new byte[this.agm];
			this.ProcessCbc(rebuilt, 0, this.agm, previousPlain, 0);
			byte[] result = new byte[processed + this.L];
			ArrayUtil.m(buffered, 0, result, 0, processed);
			ArrayUtil.m(previousPlain, 0, result, processed, previousPlain.Length);
			ArrayUtil.m(lastPlain, 0, result, processed + previousPlain.Length, this.L - this.agm);
			return result;
		}

		public override byte[] TransformFinalBlock(byte[] input, int inputOffset, int count)
		{
			if (inputOffset + count > input.Length)
			{
				throw new System.Exception("Offset and length combination goes beyond bounds of array.");
			}

			if (this.ags)
			{
				byte[] whole = new byte[count];
				this.ProcessWholeBuffer(input, inputOffset, count, whole, 0);
				return whole;
			}
			else
			{
				if (this.agq == System.Security.Cryptography.CipherMode.CTS)
				{
					return this.ProcessCtsTail(input, inputOffset, count);
				}
				else
				{
					if (this.agq != System.Security.Cryptography.CipherMode.CFB && this.agq != System.Security.Cryptography.CipherMode.OFB)
					{
						if (count % this.agm != 0)
						{
							throw new System.Exception("Length must be a multiple of InputBlockSize.");
						}
					}
					byte[] output = new byte[count];
					this.ProcessBlocks(input, inputOffset, count, output, 0);
					// Padding is stripped only for ECB, CBC and similar block modes. A final OFB
					// or CFB block returns all count bytes.
					if (this.agq != System.Security.Cryptography.CipherMode.CFB && this.agq != System.Security.Cryptography.CipherMode.OFB)
					{
						int padLength = 0;
						// PKCS7, ANSIX923 and ISO10126 all take the pad length from the last byte
						// alone: a 32-byte result ending in 12 becomes 20 bytes. Zeros counts
						// trailing zero bytes instead, so data that ends in zeros loses them too,
						// and an all-zero result becomes empty. Padding None leaves padLength at
						// 0.
						switch (this.agr)
						{
							case System.Security.Cryptography.PaddingMode.PKCS7:
							case System.Security.Cryptography.PaddingMode.ANSIX923:
							case System.Security.Cryptography.PaddingMode.ISO10126:
								padLength = output[output.Length - 1];
								break;
							case System.Security.Cryptography.PaddingMode.Zeros:
								while (output.Length > padLength && output[output.Length - (1 + padLength)] == 0)
								{
									padLength++;
								}
								break;
						}
						// Only a pad length longer than the whole output is rejected. Any smaller
						// value is trimmed without checking the other pad bytes.
						if (padLength > output.Length)
						{
							throw new System.Security.Cryptography.CryptographicException("Invalid padding. This may be an indication that the key is incorrect.");
						}

						if (padLength > 0)
						{
							byte[] trimmed = new byte[output.Length - padLength];
							ArrayUtil.m(output, 0, trimmed, 0, trimmed.Length);
							output = trimmed;
						}
					}
					return output;
				}
			}
		}
	}
}

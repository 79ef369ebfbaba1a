namespace Asn1Codec
{
	using System;
	using System.Security.Cryptography;
	using System.Collections.Concurrent;

	internal partial class TransformContainer : AeadCipher
	{
		/// <summary>
		/// AES-GCM encryption.
		/// </summary>
		internal sealed class AuthenticatedEncryptor : CipherModeTransform, ICryptoBlockTransform, ICryptoTransform, IDisposable
		{
			private PasswordKeyDeriver.DerivedState gcmh;
			private byte[] aad;

			/// <summary>
			/// Runs as a stream transform: TransformFinalBlock handles the whole message, and the
			/// CBC/None arguments are not used for chaining.
			/// </summary>
			internal AuthenticatedEncryptor(byte[] key, byte[] iv, byte[] aad, int tagLength) : base(iv, 16, 16, CipherMode.CBC, PaddingMode.None)
			{
				this.gcmh					= new PasswordKeyDeriver.DerivedState();

				this.gcmh.Context			= new Formatter();
				this.gcmh.Buffer			= null;
				this.aad					= null;
				// 96 is a default that is replaced by tagLength below.
				this.gcmh.Count				= 96;
				_useCng						= true;
				_initialized				= true;
				_streamMode					= true;
				this.gcmh.Context.Schedule	= new uint[64];

				this.gcmh.Buffer			= iv;
				this.aad					= aad;
				// Tag length is in bits; EncryptSegment makes a tag of Count / 8 bytes.
				this.gcmh.Count				= tagLength;

				// The returned round count is kept in Index next to the schedule.
				this.gcmh.Context.Index		= AesAlgorithm.W(key,this.gcmh.Context.Schedule,new uint[64]);
			}

			/// <summary>
			/// Sets a new IV, additional data and tag length.
			/// </summary>
			public override void SetIvAndTagLength(byte[] iv, byte[] aad, int tagLength)
			{
				// Only the inputs are replaced; context Rounds is not reset here, so whether the
				// IV and data are applied again depends on the Rounds check in RunEncryption.
				this.gcmh.Buffer		= iv;
				this.aad				= aad;
				this.gcmh.Count			= tagLength;
			}

			/// <summary>
			/// Encryption an full block.
			/// </summary>
			protected override void ProcessBuffer()
			{
				_buff = RunEncryption(_buff);
			}				

			/// <summary>
			/// private encrypt.
			/// </summary>
			/// <param name="p_buf"></param>
			/// <returns>Returns the encryption bytes.</returns>
			protected byte[] RunEncryption(byte[] p_buf)
			{
				// The setup sequence (h, then IV through T, then additional data through B) runs
				// only while Rounds is not 2, and must keep this order.
				if(this.gcmh.Context.Rounds != 2)
				{
					AesGcmAlgorithm.h(this.gcmh.Context);
					AesGcmAlgorithm.T(this.gcmh.Context,this.gcmh.Buffer);
					AesGcmAlgorithm.B(this.gcmh.Context,this.aad);
				}

                byte[] temp = new byte[p_buf.Length];

                // Encrypt writes into a new array, so p_buf is left unchanged.
                AesGcmAlgorithm.A(this.gcmh.Context, p_buf, temp, true);

				return temp;
			}			

			protected byte[] EncryptSegment(byte[] input, int offset, int length)
			{
				if ((offset + length) > input.Length)
				{
					throw new System.Exception("Offset and length combination goes beyond bounds of array.");
				}

				byte[] data			= new byte[length];
				byte[] encData		= new byte[length];
                Array.Copy(input, offset, encData, 0, length);

				data				= RunEncryption(encData);
				// Example: a tagLength of 128 gives a 16-byte tag.
				byte[] tag			= new byte[this.gcmh.Count / 8];
				AesGcmAlgorithm.L(this.gcmh.Context, tag);
				// The tag is kept in the context for GetTag; before the final block it returns
				// whatever Buffer holds.
				this.gcmh.Context.Buffer = tag;

				return data;
			}

			/// <summary>
			/// TransformFinalBlock
			/// </summary>
			/// <param name="inputBuffer"></param>
			/// <param name="inputOffset"></param>
			/// <param name="inputCount"></param>
			/// <returns></returns>
			public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
			{
				byte[] data			= EncryptSegment(inputBuffer, inputOffset, inputCount);
				return data;
			}

			/// <summary>
			/// GetTag.
			/// </summary>
			/// <returns>Return the tag.</returns>
			public byte[] GetTag()
			{
				byte[] temp		= this.gcmh.Context.Buffer;

				return temp;
			}

			/// <summary>
			/// Ignores a tag given for encryption.
			/// </summary>
			/// <param name="tag"></param>
			public void RejectTag(byte[] tag)
			{
			}
		}

		/// <summary>
		/// AES-GCM decryption.
		/// </summary>
		internal sealed class AuthenticatedDecryptor : BlockCipherModeBase, ICryptoBlockTransform, ICryptoTransform, IDisposable
		{
			private Qbi.KeyState gcmh;
			private byte[] aad;
			private byte[] tag;
			private int tagLength;

			/// <summary>
			/// Constructure.
			/// </summary>
			/// <param name="key"></param>
			/// <param name="iv"></param>
			/// <param name="aad"></param>
			/// <param name="tag"></param>
			/// <param name="tagLength"></param>
			internal AuthenticatedDecryptor(byte[] key, byte[] iv, byte[] aad, byte[] tag, int tagLength) : base(iv, 16, 16, CipherMode.CBC, PaddingMode.None)
			{
				this.gcmh					= new Qbi.KeyState();

				this.gcmh.ern				= new Formatter();
				this.gcmh.W					= null;
				this.aad					= null;
				this.tag					= null;
				// 96 is a default that is replaced by tagLength below.
				this.tagLength				= 96;
				_useCng						= true;
				_initialized				= true;
				_streamMode					= true;
				this.gcmh.ern.Schedule		= new uint[64];

				this.gcmh.W					= iv;
				this.aad					= aad;
				this.tag					= tag;
				this.tagLength				= tagLength;

				this.gcmh.ern.Index			= AesAlgorithm.W(key,this.gcmh.ern.Schedule,new uint[64]);
			}

			/// <summary>
			/// Sets a new IV, additional data, tag and tag length.
			/// </summary>
			public override void ResetState(byte[] iv, byte[] aad, byte[] tag, int tagLength)
			{
				this.gcmh.W				= iv;
				this.aad				= aad;
				this.tag				= tag;
				this.tagLength			= tagLength;
			}

			/// <summary>
			/// Decrypts a full block.
			/// </summary>
			protected override void ProcessBlock()
			{
				_buff = RunDecryption(_buff);
			}

			/// <summary>
			/// Decrypts the given bytes.
			/// </summary>
			/// <param name="p_buf"></param>
			/// <returns>Returns the decrypted bytes.</returns>
			protected byte[] RunDecryption(byte[] p_buf)
			{
				if(this.gcmh.ern.Rounds != 2)
				{
					AesGcmAlgorithm.h(this.gcmh.ern);
					AesGcmAlgorithm.T(this.gcmh.ern,this.gcmh.W);
					AesGcmAlgorithm.B(this.gcmh.ern,this.aad);
				}

                byte[] temp = new byte[p_buf.Length];

                // Argument order is the opposite of encryption: output temp comes before input
                // p_buf, with false choosing decryption.
                AesGcmAlgorithm.A(this.gcmh.ern,temp,p_buf,false);

				return temp;
			}

			/// <summary>
			/// Decrypts first and checks the tag afterwards; no plaintext is returned when the tag
			/// does not match.
			/// </summary>
			protected byte[] DecryptAndVerify(byte[] p_enc, int offset, int length)
			{
				if ((offset+length) > p_enc.Length)
				{
					throw new System.Exception("Offset and length combination goes beyond bounds of array.");
				}

				// An expected tag must be set before decryption; this check reads this.tag, so it
				// must not be null.
				if (this.tag.Length <= 0)
				{
                    throw new OpmlException("Tag must be specified.");
				}

				string protoError		= "Failed to decrypt: invalid cipher/tag.";

				// tagLength is in bits, so 128 must go with a 16-byte tag. A mismatch fails with
				// the same error as a wrong tag.
				if (this.tagLength/8 != this.tag.Length)
				{
                    throw new OpmlException(2001, protoError);
				}

				byte[] encData		= new byte[length];
                Array.Copy(p_enc, offset, encData, 0, length);

				byte[] data			= RunDecryption(encData);

				byte[] tag			= new byte[this.tag.Length];

				AesGcmAlgorithm.L(this.gcmh.ern,tag);
                // Every byte is compared, so the run time does not depend on where the tags first
                // differ.
                int diff = 0;
                for (int i = 0; i < this.tag.Length; i++)
				{
                        diff |= tag[i] ^ this.tag[i];
				}
                if (diff != 0)
                {
                        throw new OpmlException(2001, protoError);
                }

                return data;
			}

			/// <summary>
			/// TransformFinalBlock
			/// </summary>
			/// <param name="inputBuffer"></param>
			/// <param name="inputOffset"></param>
			/// <param name="inputCount"></param>
			/// <returns></returns>
			public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
			{
				byte[] data			= DecryptAndVerify(inputBuffer, inputOffset, inputCount);
				return data;
			}

			/// <summary>
			/// GetTag.
			/// </summary>
			/// <returns>Return the tag.</returns>
			public byte[] GetTag()
			{
				// Returns the expected tag that was set, not one computed from the data.
				byte[] temp		= this.tag;

				return temp;
			}

			/// <summary>
			/// Sets the expected tag.
			/// </summary>
			/// <param name="tag"></param>
			public void RejectTag(byte[] tag)
			{
				this.tag = tag;
			}
		}
	}
}

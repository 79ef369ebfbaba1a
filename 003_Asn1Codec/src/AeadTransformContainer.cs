namespace Asn1Codec
{
	using System;
	using System.Security.Cryptography;
	using System.Collections.Concurrent;

	internal sealed class AeadTransformContainer : AeadCipher
	{
		/// <summary>
		/// Authenticated encryption.
		/// </summary>
		internal sealed class EncryptingAeadTransform : EncryptModeBase, ICryptoBlockTransform, ICryptoTransform, IDisposable
		{
			private CompressedDataReader.StateHolder cmsdata;

			/// <summary>
			/// Constructor for authenticated encryption.
			/// </summary>
			/// <param name="rgbKey"></param>
			/// <param name="rgbIV"></param>
			/// <param name="aad"></param>
			/// <param name="macsize"></param>
			/// <param name="aadsize"></param>
			internal EncryptingAeadTransform(byte[] rgbKey, byte[] rgbIV, byte[] aad, int macsize, long aadsize) : base(rgbIV, 16, 16, CipherMode.CBC, PaddingMode.None)
			{
				this.cmsdata = new CompressedDataReader.StateHolder();
				this.cmsdata.entry = new ChaCha20Poly1305Cipher();
				_useCng						= true;
				_initialized				= true;
				_streamMode					= true;
				
				// Encrypt setup passes no tag; macsize and aadsize go to the cipher as given.
				this.cmsdata.entry.Setup(rgbKey, rgbIV, aad, null, macsize, aadsize, true);
			}

			/// <summary>
			/// Sets a new IV, additional data and tag length.
			/// </summary>
			public override void SetIvAndTagLength(byte[] iv, byte[] aad, int tagLength)
			{
				// Passes null as the tag because encryption creates its own.
				this.cmsdata.entry.Restart(iv, aad, null, tagLength);
			}

			protected override void ProcessBuffer()
			{
				_buff = this.cmsdata.entry.Encrypt(_buff);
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
				byte[] data			= this.cmsdata.entry.Finish(inputBuffer, inputOffset, inputCount);
				return data;
			}

			/// <summary>
			/// GetTag.
			/// </summary>
			/// <returns>Return the tag.</returns>
			public byte[] GetTag()
			{
				byte[] temp		= this.cmsdata.entry.GetTag();

				return temp;
			}

			/// <summary>
			/// Refuses a tag given for encryption.
			/// </summary>
			/// <param name="tag"></param>
			public void RejectTag(byte[] tag)
			{
				// Encryption makes its own tag, so setting one throws.
				throw new OpmlException("Encrypt can not set tag.");
			}
		}

		/// <summary>
		/// Authenticated decryption.
		/// </summary>
		sealed internal class DecryptingAeadTransform : PaddedCipherTransform, ICryptoBlockTransform, ICryptoTransform, IDisposable
		{
			private CompressedDataReader.StateHolder cmsdata;

			/// <summary>
			/// Constructor for authenticated decryption.
			/// </summary>
			/// <param name="ourKey"></param>
			/// <param name="rgbIV"></param>
			/// <param name="aad"></param>
			/// <param name="tag"></param>
			/// <param name="aadsize"></param>
			internal DecryptingAeadTransform(byte[] ourKey, byte[] rgbIV, byte[] aad, byte[] tag, long aadsize) : base(rgbIV, 16, 16, CipherMode.CBC, PaddingMode.None)
			{
				this.cmsdata = new CompressedDataReader.StateHolder();
				this.cmsdata.entry = new ChaCha20Poly1305Cipher();
				_useCng						= true;
				_initialized				= true;
				_streamMode					= true;
				
				// The tag-size argument is fixed at 16 here, whatever tag is given; ResetState can
				// pass a different tagLength.
				this.cmsdata.entry.Setup(ourKey, rgbIV, aad, tag, 16, aadsize, false);
			}

			/// <summary>
			/// Sets a new IV, additional data, tag and tag length.
			/// </summary>
			public override void ResetState(byte[] iv, byte[] aad, byte[] tag, int tagLength)
			{
				this.cmsdata.entry.Restart(iv, aad, tag, tagLength);
			}

			protected override void ProcessBlock()
			{
				_buff = this.cmsdata.entry.Decrypt(_buff);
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
				// Finish handles the last segment; any tag check is done by GcmCipher.
				byte[] data			= this.cmsdata.entry.Finish(inputBuffer, inputOffset, inputCount);
				return data;
			}

			/// <summary>
			/// GetTag.
			/// </summary>
			/// <returns>Return the tag.</returns>
			public byte[] GetTag()
			{
				byte[] temp		= this.cmsdata.entry.GetTag();

				return temp;
			}

			/// <summary>
			/// Sets the expected tag.
			/// </summary>
			/// <param name="tag"></param>
			public void RejectTag(byte[] tag)
			{
				this.cmsdata.entry.SetTag(tag);
			}
		}
	}
}

/*
 * Represents a symmetric-key encrypted session key packet: a version, a cipher id, an S2K
 * specifier and optional encrypted key bytes. WriteBody writes these fields and OnFinish reads
 * them back in the same order. Getters call base.Process before returning a field.
 * DecryptSessionKey derives a key from a passphrase and, when encrypted key bytes are present,
 * decrypts them in CFB mode with an all-zero IV one block long to get the session key.
 */
using System;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;

namespace Asn1Codec
{
    internal sealed class SymmetricKeyPacket : Packet
    {
        private byte algorithm;

        private S2kSpecifier stringToKey;

        private ChunkTypes.ChunkState state;

        /// <summary>
        /// A new packet defaults to tag 3, version 4 and cipher id 3, with an empty encrypted-key
        /// buffer.
        /// </summary>
        public SymmetricKeyPacket()
		{
			this.stringToKey = new S2kSpecifier();
			ByteBuffer2 s = new ByteBuffer2();
			this.state.Data = s;
			this.SetTag(3);
			int num = 4;
			this.state.Version = num;
			this.algorithm = 3;
		}

		public int Process()
		{
			base.Process();
			return this.state.Version;
		}

		/// <summary>
		/// Returns the cipher id, not the packet tag set in the constructor.
		/// </summary>
		public byte GetTag()
		{
			return this.algorithm;
		}

		/// <summary>
		/// Start runs only on an actual change, so setting the same id leaves the packet's state
		/// alone.
		/// </summary>
		public void SetAlgorithm(byte value)
		{
			if (this.algorithm != value)
			{
				this.algorithm = value;
				this.Start();
			}
		}

		public S2kSpecifier GetStringToKey()
		{
			base.Process();
			return this.stringToKey;
		}

		public byte[] GetEnabled()
		{
			base.Process();
			return this.state.Data.GetBytes();
		}

		/// <summary>
		/// Gives the number of valid encrypted-key bytes; DecryptSessionKey passes this count to
		/// TransformFinalBlock.
		/// </summary>
		public int GetTag2()
		{
			base.Process();
			return this.state.Data.GetLength();
		}

		/// <summary>
		/// The derived key is written into key. If encrypted bytes exist, key is replaced by those
		/// bytes decrypted with the derived key; otherwise the derived key itself serves as the
		/// session key. Any failure is wrapped as a PgpException with code 130.
		/// </summary>
		public void DecryptSessionKey(string passphrase, ByteBuffer2 key)
		{
            SymmetricAlgorithm symmetricAlgorithm;
            try
            {
                this.GetStringToKey().DeriveKey(key, passphrase, CryptoHelper.GetKeyLength(this.algorithm));
                if (this.GetEnabled() != null && this.GetTag2() > 0)
                {
                    symmetricAlgorithm = CryptoHelper.CreateAlgorithm((int)this.algorithm);
                    CryptoHelper.SetMode(symmetricAlgorithm, CipherMode.CFB);
                    CryptoHelper.SetPadding(symmetricAlgorithm, PaddingMode.None);
                    var num = MemoryBufferStream.CreateDecryptorTransform<SymmetricAlgorithm>(symmetricAlgorithm, key.GetBytes(), new byte[CryptoHelper.GetBlockSize(symmetricAlgorithm) / 8], 532, 601).TransformFinalBlock(this.GetEnabled(), 0, this.GetTag2());
                    key.SetBytes(num);
                }
            }
            catch (Exception ex)
            {
                throw new PgpException(ex, 130, CryptoHelper.GetErrorMessage(130));
            }
        }

        /// <summary>
        /// Writes the version and cipher id as one byte each, then the S2K specifier, then the
        /// encrypted key bytes, in the order OnFinish reads them.
        /// </summary>
        protected internal override void WriteBody(ByteBuffer2 output)
        {
            Packet.WriteNumber(output, this.state.Version, 1);
            Packet.WriteNumber(output, this.algorithm & 255, 1);
            Packet.EmitSubpacket(output, this.stringToKey);
            if (this.state.Data.GetLength() >= 0)
            {
                output.AppendBytes(this.state.Data.GetBytes(), this.state.Data.GetLength());
            }
        }

        /// <summary>
        /// Treats all remaining bytes as the encrypted key. A version other than 4 is rejected only
        /// after every field has been read.
        /// </summary>
        protected internal override void OnFinish()
		{
			this.state.Version = (int)this.ReadNumber(1);
			this.algorithm = (byte)this.ReadNumber(1);
			this.WriteSubpacket(this.stringToKey);
			this.state.Data.Clear();
			this.CopyTo(this.state.Data, -1);
			if (this.state.Version != 4)
			{
				ByteBuffer2 s = new ByteBuffer2();
				s.SetText("Do not support version ");
				s.AppendInt(this.state.Version);
				s.AppendText(" symmetric key encrypted session key packet.");
				throw new PgpException(108, s.GetText());
			}
		}

		/// <summary>
		/// Adds version, cipher name, S2K and the encoded session key to the base description.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			this.Output.AppendText("\r\n\tVersion: ");
			this.Output.AppendInt(this.Process());
			this.Output.AppendText("\r\n\tSymmetric Algorithm: ");
			this.Output.AppendText(CryptoHelper.GetAlgorithmName(this.GetTag()));
			this.Output.AppendText("\r\n\tS2K: ");
			this.Output.AppendText(this.stringToKey.ToString());
			this.Output.AppendText("\r\n\tEncrypted Session Key: ");
			CryptoHelper.AppendEncoded(this.GetEnabled(), this.GetTag2(), this.Output);
			return this.Output.GetText();
		}

		/// <summary>
		/// Parses text against the given formats; code and marker are not used.
		/// </summary>
		internal static DateTime ParseDateTime<T0, T1>(T0 text, string[] formats, T1 provider, DateTimeStyles styles, short code, char marker) where T0 : class where T1 : IFormatProvider
		{
			return DateTime.ParseExact((string)(object)text, formats, provider, styles);
		}

		internal static string GetHostName(int code, char marker)
		{
			return Dns.GetHostName();
		}
	}
}

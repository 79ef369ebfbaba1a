/*
 * Encrypts a byte stream and writes it to another IChannelReader in a fixed layout: the salt and
 * password verifier go out in the constructor, then the data in encrypted 16-byte blocks, then the
 * first 10 bytes of the Hmac value when the stream is finished. Write keeps bytes that do not fill
 * a block in PendingBlock, so every block except the last is passed on whole, and WriteFinalBlock
 * flushes that remainder. AuthCalculator and Hmac are created once in InitializeCrypto and are
 * applied to blocks in the order the bytes arrive. Once finished, further writes throw.
 */
namespace Asn1Codec {
  using System;
  using System.IO;

  using System.Security.Cryptography;


  //The following class implements the AES encrypted output stream
  internal sealed class AesEncryptStream : IChannelReader {
    /// <summary>
    /// Used as the block size: it sizes PendingBlock and sets the unit in which Write hands data to
    /// AuthCalculator.
    /// </summary>
    public const int KeyLength = 16;

    internal IChannelReader Output = null;

    #region Aes fields
    internal byte[] DerivedKey = null;
    internal byte[] HmacKey = null;
    internal byte[] Salt = null;
    internal byte[] PasswordVerifier = null;

    internal CtrKeystream AuthCalculator = null;
    internal ByteCodes Hmac = null;

    #endregion

    internal int BytesWritten = 0;
    internal bool IsFinished = false;
    /// <summary>
    /// Holds the tail of earlier writes that did not fill a block; PendingCount counts its valid
    /// bytes and is 0 to 15 between calls.
    /// </summary>
    internal byte[] PendingBlock = new byte[KeyLength];
    internal int PendingCount = 0;

    public AesEncryptStream(IChannelReader output, int strength, byte[] password, KeyHeader header) {
      Output = output;

      try {
        InitializeCrypto(strength, password, header);

      } catch (Exception exp) {
        // Any failure while preparing keys is rethrown as IOException, so nothing is written to
        // output in that case.
        throw new System.IO.IOException(PgpException.GetMessage(exp));
      }
      output.Write(Salt, 0, Salt.Length);
      output.Write(PasswordVerifier, 0, PasswordVerifier.Length);
      BytesWritten += (Salt.Length + PasswordVerifier.Length);
    }

    #region IChannelReader Members

    public int GetBytesWritten() {
      int count = BytesWritten;

      return count;
    }


    public void SetAutoFlush(bool value) {
    }

    /// <summary>
    /// encrypts and writes the data in buffer to underlying stream.
    /// </summary>
    /// <param name="buffer">The in buffer</param>
    /// <param name="offset">The offset in in buffer to write from</param>
    /// <param name="count">The number of bytes to write</param>
    public void Write(byte[] buffer, int offset, int count) {
      int copied;
      byte[] macOutput;
      int blockBytes;
      object block;
      Exception error;
      if (IsFinished) {
        throw new IOException("Zip AES output was already finished.");
      }
      try {
        // First top up a partly filled PendingBlock. For example, with PendingCount 10 and count
        // 40, 6 bytes are copied, the block is completed and sent, and 34 bytes at offset + 6 are
        // left for the step below.
        if (PendingCount > 0) {
          // 1. there is something in PendingBlock.
          copied = 0;
          copied = KeyLength - PendingCount;
          if (count < copied) {
            copied = count;
          }
          ArrayCopier.Copy(buffer, offset, PendingBlock, PendingCount, copied);
          PendingCount += copied;
          if (PendingCount == KeyLength) // a full block is ready, write it
          {
            AuthCalculator.EncryptAll(PendingBlock);
            macOutput = new byte[PendingBlock.Length];
            // Hmac is fed PendingBlock after EncryptAll has run on it, the same bytes that are
            // then written out.
            CbcCipher.TransformHashBlock<System.Security.Cryptography.HashAlgorithm>(Hmac, PendingBlock, 0, PendingBlock.Length, (byte[])macOutput, 0, (char)868, 788);

            Output.Write(PendingBlock, 0, 16);
            PendingCount = 0;
          }
          offset += copied;
          count -= copied;

        }
        if (count > 0) // handle the 16 bytes block
        {
          // Only whole blocks go out here: 34 bytes gives blockBytes 32, and the last 2 go to
          // PendingBlock below.
          blockBytes = (count - (count % KeyLength));

          if (blockBytes > 0) {
            block = TextCodec3.CopySegment(buffer, offset, blockBytes);
            AuthCalculator.EncryptAll(((byte[])block));
            CbcCipher.TransformHashBlock<System.Security.Cryptography.HashAlgorithm>(Hmac, (byte[])block, 0, ((byte[])block).Length, (byte[])block, 0, (char)510, 398);
            Output.Write((byte[])block, 0, ((byte[])block).Length);

          }
          // The 0 to 15 trailing bytes are saved at the start of PendingBlock, where they wait for
          // the next Write or for WriteFinalBlock.
          ArrayCopier.Copy(buffer, offset + blockBytes, PendingBlock, 0, count % KeyLength);
          PendingCount = count % KeyLength;
        }
      } catch (Exception exp) {
        error = exp;
        throw new System.IO.IOException(PgpException.GetMessage(error));
      }
    }

    public void WriteByte(int value) {
      object single = new byte[1];
      ((byte[])single)[0] = (byte)value;
      Write((byte[])single, 0, 1);
    }

    /// <summary>
    /// Unlike Finish, calling this again after the stream is finished does not throw; it just
    /// returns Output.
    /// </summary>
    public IChannelReader Complete() {
      object output;
      if (!IsFinished) {
        WriteFinalBlock();
      }
      output = Output;
      return (IChannelReader)output;
    }

    private void WriteFinalBlock() {
      object mac;
      Exception error;

      try {
        // Only the PendingCount valid bytes of the short last block are hashed and written, so the
        // output is not padded to 16.
        if (PendingCount > 0) {
          AuthCalculator.EncryptAll(PendingBlock);
          // because PendingCount is not multiply of 16, this will not block
          CbcCipher.TransformHashBlock<System.Security.Cryptography.HashAlgorithm>(Hmac, PendingBlock, 0, PendingCount, PendingBlock, 0, (char)348, 300);
          Output.Write(PendingBlock, 0, PendingCount);

        }
        // Hmac is given a final, empty input before GetHashValue reads its result.
        ReadWriteBuffer.TransformData<System.Security.Cryptography.HashAlgorithm>(Hmac, BufferDefaults.EmptyBuffer, 0, 0, 562, 515);

        mac = CryptoBridge.GetHashValue(Hmac);
        // Only the first 10 bytes of the MAC value are written and counted.
        Output.Write((byte[])mac, 0, 10);
        BytesWritten += 10;
        // Set only after everything is written, so if a write throws, IsFinished stays false.
        IsFinished = true;

      } catch (Exception exp) {
        error = exp;
        throw new System.IO.IOException(PgpException.GetMessage(error));
      }
    }

    public void Finish() {
      if (!IsFinished) {
        WriteFinalBlock();
      } else {
        throw new IOException("Zip AES output was already finished.");
      }
    }

    public void Flush() {
      Output.Flush();
    }
    public void SetEntryName(String name) {
      throw new IOException("Not supported.");
    }
    public bool ContainsEntry(String name) {
      throw new IOException("Not supported.");
    }
    public void Rewind() {
      throw new IOException("Not supported.");
    }

    public bool CanSeek() {
      bool result = false;
      return result;
    }

    #endregion

    /// <summary>
    /// PrepareKeys runs on header before the getters read the salt, AES key, MAC key and verifier
    /// from it.
    /// </summary>
    private void InitializeCrypto(int strength, byte[] password, KeyHeader header) {
      object keyStrength = (new AesKeyStrength(strength));
      header.PrepareKeys(password, (AesKeyStrength)keyStrength);

      Salt = header.GetSalt();
      DerivedKey = header.GetAesKey();
      HmacKey = header.GetMacKey();
      PasswordVerifier = header.GetPasswordVerifier();

      try {
        AuthCalculator = new CtrKeystream(DerivedKey);
        Hmac = new ByteCodes(HmacKey);
        HashInitializer.InitializeHash<System.Security.Cryptography.HashAlgorithm>(Hmac, 406, 490);
      }
      catch (System.Exception g) {
        throw new System.IO.IOException(PgpException.GetMessage(g));
      }
    }
  }

}

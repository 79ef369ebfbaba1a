using System;
using System.IO;
using System.Security.Cryptography;
using CryptoBridge = Asn1Codec.CryptoHelper3;

namespace Ciphers {
sealed class DecryptingStream : StreamWrapper {
private StreamWrapper source;
private int bufferIndex;
private byte[] plainBuffer;
private CryptoState state;
public DecryptingStream(StreamWrapper input, byte[] password, long length) {
    state = new CryptoState();
    Cipher = null;
    state.transform = null;
    Position = 0L;
    Size = 0;
    bufferIndex = 0;
    state.offset = 0;
    plainBuffer = null;
    try {
    source = input;
    Position = length;
    int ivSize = ReadUInt16();
    byte[] iv = new byte[ivSize];
    input.ReadBlock(iv, 0, iv.Length);
    int lengthSize = ReadUInt32();
    Position -= (6 + ivSize + lengthSize);
    int type = ReadUInt16();
    int algorithm = ReadUInt16();
    int keyBits = ReadUInt16();
    int flags = ReadUInt16();
    if ((flags & 1) != 1)
      throw new CodecException(702, "Not implemented.");
    int saltSize = ReadUInt16();
    byte[] saltData = new byte[saltSize];
    input.ReadBlock(saltData, 0, saltData.Length);
    byte[] reserved = new byte[4];
    input.ReadBlock(reserved, 0, reserved.Length);
    int valueSize = ReadUInt16();
    byte[] value = new byte[valueSize];
    input.ReadBlock(value, 0, value.Length);
    Cipher = CryptoBridge.CreateSymmetricAlgorithm("aes");
    CryptoBridge.SetCipherMode(Cipher, CipherMode.CBC);
    Sha1Algorithm sha1 = new Sha1Algorithm();
    MelmeTro.BeldeVio.GetInfo.InitializeHash<HashAlgorithm>(sha1, 820, '\u031D');
    ZipEntryMetadata.FinalizeTransform<HashAlgorithm>(sha1, password, 0, password.Length, 895, 854);
    byte[] passwordHash = EntrySource.F<HashAlgorithm>(sha1, 934, 901) as byte[];
    byte[] key = Asn1Codec.PemEncodingHelper.CopyRange(DeriveKey(passwordHash), 0, keyBits / 8) as byte[];
    state.transform = AsnPublicKeyAlgorithm.i<SymmetricAlgorithm>(Cipher, key, iv, 232, 254) as ICryptoTransform;
    byte[] computedValue = state.transform.TransformFinalBlock(saltData, 0, saltData.Length);
    MelmeTro.BeldeVio.GetInfo.InitializeHash<HashAlgorithm>(sha1, 206, '\u00E7');
    HashBlockWriter.Q<HashAlgorithm>(sha1, iv, 0, iv.Length, iv, 0, 649, 745);
    ZipEntryMetadata.FinalizeTransform<HashAlgorithm>(sha1, computedValue, 0, computedValue.Length - 16, 620, 581);
    passwordHash = EntrySource.F<HashAlgorithm>(sha1, 838, 869) as byte[];
    key = Asn1Codec.PemEncodingHelper.CopyRange(DeriveKey(passwordHash), 0, keyBits / 8) as byte[];
    state.transform = AsnPublicKeyAlgorithm.i<SymmetricAlgorithm>(Cipher, key, iv, 962, 980) as ICryptoTransform;
    state.transform.TransformBlock(value, 0, value.Length, value, 0);
      }
    catch (Exception) {
      throw new CodecException(199, "Error creating keys.");
    }

}
byte[] DeriveKey(byte[] hash) {
    byte[] output = new byte[hash.Length * 2];
    try {
    byte[] pad = new byte[64];
    for (int i = 0; i < pad.Length; i++) {
        pad[i] = 0x36;
        if (i < hash.Length) {
            pad[i] ^= hash[i];
        }
    }

    Sha1Algorithm sha1 = new Sha1Algorithm();
    byte[] digest = WideStateCipher.HashBytes<HashAlgorithm>(sha1, pad, '\u00F1', 186) as byte[];
    ArrayUtil.m(digest, 0, output, 0, digest.Length);
    pad = new byte[64];
    for (int i = 0; i < pad.Length; i++) {
        pad[i] = 0x5C;
        if (i < hash.Length) {
            pad[i] ^= hash[i];
        }
    }
    byte[] digest2 = WideStateCipher.HashBytes<HashAlgorithm>(sha1, pad, '\u033F', 884) as byte[];
    ArrayUtil.m(digest2, 0, output, digest.Length, digest2.Length);
      }
    catch (Exception) {
      throw new CodecException(199, "Error creating keys.");
    }

    return output;
}
int ReadUInt16() {
    int value = ReadLittleEndian(2);
    return value;
}
int ReadUInt32() {
    int value = ReadLittleEndian(4);
    return value;
}
int ReadLittleEndian(int length) {
    byte[] temp = new byte[length];
    int b = 0;
    while (b < length)
    {
      int next = source.ReadByte();
      if (next == -1)
        throw new IOException("Could not read from underlying input stream.");
      temp[b] = (byte)next;
      b++;
    }
    int value = ToLittleEndianInt(temp, 0, length);
    return value;
}
int ToLittleEndianInt(byte[] data, int offset, int bytecount) {
    int value = 0;
    for (int i = bytecount - 1; i >= 0; i--)
    {
      value = (value << 8) | (data[offset  + i] & 0xFF);
    }

    int _result = value;
    return _result;
}
public override int ReadBlock(byte[] data, int offset, int count) {
    int i;
    for (i = 0; i < count; i++)
    {
      int d = ReadByte();
      if (d == -1)
        break;
      data[offset + i] = (byte)d;
    }

    int result = i;
    return result;
}
public override int ReadByte() {
    if (bufferIndex >= Size)
    {
      bufferIndex = 0;
      if (!FillBuffer())
      {
        return -1;
      }
    }
    return plainBuffer[bufferIndex++] & 0xff;
}
bool FillBuffer() {
    byte[] encrypted = new byte[16 * 4096];
    int read = source.ReadBlock(encrypted, 0, encrypted.Length);
    if (read <= 0) return false;
    state.offset += read;
    if (state.offset == Position)
    {
      try
      {
        plainBuffer = state.transform.TransformFinalBlock(encrypted, 0, read);
      }
      catch(Exception) {
        throw new CodecException(199, "Error decrypting data.");
      }
      Size = plainBuffer.Length;
    }
    else
    {
      plainBuffer = new byte[16 * 4096 + 16];  // must be (buffersize + 16) bytes
      try
      {
        Size = state.transform.TransformBlock(encrypted, 0, read, plainBuffer, 0);
      }
      catch(Exception) {
        throw new CodecException(199, "Error decrypting data.");
      }
    }
    return true;
}

  /// <summary>The decrypting transform and how many encrypted bytes were read.</summary>
  private sealed class CryptoState {
    internal ICryptoTransform transform;
    internal int offset;
  }
}
}

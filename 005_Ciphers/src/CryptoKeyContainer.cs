/*
 * Wraps a Windows CryptoAPI provider context and one key handle, both kept as raw handles that
 * start at zero. AcquireContext and AcquireContextWithContainer open the provider after releasing
 * whatever was held, and only then can keys be fetched, generated or imported into keyHandle.
 * Release, which the finalizer also calls, closes the context first and then destroys the key,
 * zeroing each handle so a repeated call does nothing. Failures surface as CodecException or
 * Asn1Codec.CryptoApiError.
 */
using nsoftware.Sys.Internal.Public;
using System;
using System.Data;

namespace Ciphers
{
  internal sealed class CryptoKeyContainer
  {
    /// <summary>
    /// Provider type numbers passed to CryptAcquireContext; DeleteKeyset is instead a flag bit
    /// tested in AcquireContextInternal.
    /// </summary>
    internal const uint ProvRsaFull = 1;
    internal const uint ProvRsaSig = 2;
    internal const uint ProvDss = 3;
    internal const uint ProvFortezza = 4;
    internal const uint ProvMsExchange = 5;
    internal const uint ProvSsl = 6;
    internal const uint ProvRsaSchannel = 12;
    internal const uint ProvDssDh = 13;
    internal const uint ProvEcEcdsaSig = 14;
    internal const uint ProvEcEcnraSig = 15;
    internal const uint DeleteKeyset = 16;
    internal const uint ProvEcEcnraFull = 17;
    internal const uint ProvDhSchannel = 18;
    internal const uint ProvSpyrusLynks = 20;
    internal const uint ProvRng = 21;
    internal const uint ProvIntelSec = 22;
    internal const uint ProvReplaceOwf = 23;
    internal const uint ProvRsaAes = 24;
    private IntPtr keyHandle;
    private FileOpsState.NativeHandle providerHandle;

    internal sealed class CodecTables
    {
      internal bool[] Flags;
      internal char[] Chars;
      internal char[] Symbols;
      internal int[] Codes;
      internal short[] Lengths;
      internal int[] Table;
      internal Asn1Codec.IArchiveCallback Host;
      internal int Offset;
      internal int Depth;
      internal bool Enabled;
      internal int Width;
      internal int Group;
      internal int Count;
      internal int[] Indexes;
    }

    internal sealed class RowUpdateInfo
    {
      internal int Index;
      internal UpdateRowSource Source;
      internal bool Enabled;
    }

    /// <summary>
    /// Both handles start at zero, which ReleaseContext and DestroyKey treat as nothing to free.
    /// </summary>
    internal CryptoKeyContainer() => this.providerHandle.Pointer = this.keyHandle = IntPtr.Zero;

    ~CryptoKeyContainer() => this.Release();

    internal IntPtr GetProviderHandle() => this.providerHandle.Pointer;

    internal IntPtr GetKeyHandle() => this.keyHandle;

    internal void Release()
    {
      this.ReleaseContext();
      this.DestroyKey();
    }

    private void ReleaseContext()
    {
      if (!(this.providerHandle.Pointer != IntPtr.Zero))
        return;
      WinSSL.CryptReleaseContext.Invoke(this.providerHandle.Pointer, 0U);
      this.providerHandle.Pointer = IntPtr.Zero;
    }

    private void DestroyKey()
    {
      if (!(this.keyHandle != IntPtr.Zero))
        return;
      WinSSL.CryptDestroyKey.Invoke(this.keyHandle);
      this.keyHandle = IntPtr.Zero;
    }

    /// <summary>
    /// Returns 1 for a null or empty name and for any name not listed. A name ending in
    /// ":&lt;number&gt;" has the number returned and the suffix cut from the ref argument, for
    /// example "My CSP:24" gives 24 and leaves "My CSP".
    /// </summary>
    public static uint GetProviderType(ref string providerName)
    {
      if (string.IsNullOrEmpty(providerName))
        return 1;
      int length = providerName.IndexOf(':');
      if (length > 0)
      {
        try
        {
          // If the suffix does not parse, the exception is swallowed and the full name, colon
          // included, goes on to the name comparisons.
          uint num = ZipArchiveFile.ParseUInt32<string>(providerName.Substring(length + 1), 423, 417);
          providerName = providerName.Substring(0, length);
          return num;
        }
        catch (Exception)
        {
        }
      }
      if (string.Compare(providerName, "Microsoft Base DSS and Diffie-Hellman Cryptographic Provider", true) == 0)
        return 13;
      if (string.Compare(providerName, "Microsoft Base DSS Cryptographic Provider", true) == 0)
        return 3;
      if (string.Compare(providerName, "Microsoft DH SChannel Cryptographic Provider", true) == 0)
        return 18;
      if (string.Compare(providerName, "Microsoft Enhanced DSS and Diffie-Hellman Cryptographic Provider", true) == 0)
        return 13;
      if (string.Compare(providerName, "Microsoft Enhanced RSA and AES Cryptographic Provider", true) == 0)
        return 24;
      return string.Compare(providerName, "Microsoft RSA SChannel Cryptographic Provider", true) == 0 ? 12U : 1U;
    }

    internal void AcquireContext(string providerName) => this.AcquireContextInternal(providerName, (string) null, 0U);

    internal void AcquireContextWithContainer(string providerName, string containerName) => this.AcquireContextInternal(providerName, containerName, 0U);

    /// <summary>
    /// Any held context and key are released first. An empty provider name becomes null, which
    /// leaves the choice of provider to CryptAcquireContext, with type 1.
    /// </summary>
    internal void AcquireContextInternal(string providerName, string containerName, uint flags)
    {
      this.Release();
      if (providerName != null && providerName.Length == 0)
        providerName = (string) null;
      uint providerType = CryptoKeyContainer.GetProviderType(ref providerName);
      if (WinSSL.CryptAcquireContext.Invoke(ref this.providerHandle.Pointer, containerName, providerName, providerType, flags))
        return;
      // When the flags ask for keyset deletion, a failed call returns without an error.
      if (((int) flags & (int) DeleteKeyset) == (int) DeleteKeyset)
        return;
      // Only error code -2146893802 triggers a retry with flag 8 added to the flags. Any other
      // failure throws CodecException 221, and a failed retry throws it with the "new keyset"
      // message.
      if (-2146893802 != Cipher64Algorithm.GetLastErrorCode(286, 'Ř'))
      {
        string message = string.Format("Could not acquire CSP: {0}", (object) NSSystem.FormatLastError());
        throw new CodecException(221, message);
      }
      if (WinSSL.CryptAcquireContext.Invoke(ref this.providerHandle.Pointer, containerName, providerName, providerType, 8U | flags))
        return;
      string keysetMessage = string.Format("Could not create new keyset: {0}", (object) ByteSourceStream.GetLastErrorText(728, 702));
      throw new CodecException(221, keysetMessage);
    }

    internal IntPtr GetUserKey(int keySpec)
    {
      return this.TryGetUserKey(keySpec) ? this.keyHandle : throw new CodecException(221, "Cannot find user key.");
    }

    /// <summary>
    /// Destroys the held key before asking for the user key, so a failed lookup leaves keyHandle at
    /// zero rather than at the old key.
    /// </summary>
    internal bool TryGetUserKey(int keySpec)
    {
      this.DestroyKey();
      return WinSSL.CryptGetUserKey.Invoke(this.providerHandle.Pointer, keySpec, ref this.keyHandle);
    }

    internal void GenerateKey(int algorithmId, uint keyLength) => this.GenerateKeyInternal(algorithmId, keyLength, 1);

    /// <summary>
    /// The key length goes in the upper 16 bits and the flags in the lower ones. For example, 2048
    /// with flags 1 gives 134217729. Lengths above 65535 lose their high bits in the shift.
    /// </summary>
    internal void GenerateKeyInternal(int algorithmId, uint keyLength, int flags)
    {
      if (!WinSSL.CryptGenKey.Invoke(this.providerHandle.Pointer, algorithmId, keyLength << 16 | (uint) flags, ref this.keyHandle))
        throw new CodecException(222, "Could not generate key.");
    }

    internal void ImportKey(byte[] buffer) => this.ImportKeyInternal(buffer, 1U);

    /// <summary>
    /// The whole buffer is passed as the key blob with no decrypting key; on failure the last error
    /// code is carried in the exception.
    /// </summary>
    internal void ImportKeyInternal(byte[] buffer, uint flags)
    {
      if (!WinSSL.CryptImportKey.Invoke(this.providerHandle.Pointer, buffer, buffer.Length, IntPtr.Zero, flags, ref this.keyHandle))
        throw new Asn1Codec.CryptoApiError(Cipher64Algorithm.GetLastErrorCode(741, 'ʣ'), "Could not import key.");
    }
  }
}

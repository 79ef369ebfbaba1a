/*
 * Holds internal identification strings and a nested CipherState holder for a crypto transform
 * with input and output buffers, whose constructor leaves all three fields null.
 */
using MelmeTro;
using System;
using System.Security.Permissions;
using System.Security.Cryptography;

namespace Asn1Codec {
  static class ProviderConstants2 {
    internal const String ProviderVersion="17.0.6667.0";
    internal const String ProductName="APIServer";
    internal const String VendorName="CData";
    internal sealed class CipherState {
      internal ICryptoTransform Cipher;
      internal ByteBuffer3 Input;
      internal ByteBuffer3 Output;
      internal CipherState() {
      }
    }
  }
}

/*
 * Computes hashes either incrementally or in one call. An instance holds one HashAlgorithm created
 * from a name: the constructor also runs InitializeAlgorithm, then AppendBytes or AppendRange feed
 * data, and FinalizeHash reads the digest once. The static methods hash a whole array or stream.
 * Instance methods wrap CryptographicException in PgpException. ComputeHash2 and
 * ComputeHashFromStream let their FIPS rejection escape as CryptographicException.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Asn1Codec {

    internal sealed class HashComputer {
      internal System.Security.Cryptography.HashAlgorithm Algorithm = null;

      public HashComputer(String hashAlg) {
        Algorithm = CryptoBridge.CreateHashAlgorithm(hashAlg);
        InitializeAlgorithm();
      }

      public void InitializeAlgorithm() {
        try {
          HashInitializer.InitializeHash(Algorithm, 603, 551);
        } catch (CryptographicException ex) {
          throw new PgpException(ex);
        }
      }

      public void AppendBytes(byte [] data) {
        try {
          // Hashes the whole array, which is passed as both the input and the output buffer.
          CbcCipher.TransformHashBlock(Algorithm, data, 0, data.Length, data, 0, 'Ø', 168);
        } catch (CryptographicException ex) {
          throw new PgpException(ex);
        }
      }

      public void AppendRange(byte [] data, int pos, int len) {
        try {
          CbcCipher.TransformHashBlock(Algorithm, data, pos, len, data, 0, 'ġ', 337);
        } catch (CryptographicException ex) {
          throw new PgpException(ex);
        }
      }

      public byte [] FinalizeHash() {
        // A zero-length array is passed as the last input before the hash value is read back.
        byte [] data = new byte[0];
        try {
          ReadWriteBuffer.TransformData(Algorithm, data, 0, 0, 697, 648);
          return TabIndexSelector.GetHash(Algorithm, 516, 516);
        } catch (CryptographicException ex) {
          throw new PgpException(ex);
        }
      }

      public static byte [] HashSha1(byte [] data) {
        // Any exception is swallowed and this empty array is returned in its place.
        byte [] result = new byte[0];
        try {
          result = ComputeHash2("sha1", data);
        } catch (Exception) {
        }
        return result;
      }

      public static byte [] ComputeHash2(String alg, byte [] data) {

        // A null or empty algorithm name returns null instead of throwing.
        if (alg == null || alg.Length <= 0) {
          return null;
        }
        else {
          alg = GeneralSettings.NormalizeName(alg, 'ş', 257);
            // In FIPS mode, names that TripleDesHelper.MatchStrings matches against MD are
            // rejected before any hashing.
            if (BufferDefaults.FipsMode && TripleDesHelper.MatchStrings(alg, "MD", 287, 300)) {
              throw new CryptographicException("Hash algorithm \"" +
                        alg + "\" is not supported in FIPS compliance mode.");
            }
          return CryptoBridge.ComputeHash(alg, data);
        }
      }

      public static byte [] ComputeHashFromStream(String alg, BufferedStreamBase sm) {
        byte [] buf;

        if (alg == null || alg.Length <= 0) {
          return null;
        }
        else {
          alg = GeneralSettings.NormalizeName(alg, 'ï', 177);
            if (BufferDefaults.FipsMode && TripleDesHelper.MatchStrings(alg, "MD", 387, 432)) {
              throw new CryptographicException("Hash algorithm \"" +
                        alg + "\" is not supported in FIPS compliance mode.");
            }
            try {
                HashAlgorithm ha = CryptoBridge.CreateHashAlgorithm(alg);
                // Reads the stream from its current position to its end. Only IOException is
                // wrapped here.
                buf = ha.ComputeHash((Stream)sm);
            } catch (System.IO.IOException ex) {
              throw new PgpException(ex);
            }
            return buf;
        }
      }
    }
}

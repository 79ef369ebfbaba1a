/*
 * Pushes bytes through ICryptoTransform objects made from a SymmetricAlgorithm that EZd.yU returns
 * for "3des", after PaddingMode.PKCS7 is handed to nCX.R. Each method allocates an array the
 * length of the IV and passes it with the IV to nFj.x. It then gives the key and that array to
 * CreateEncryptorProxy.C or ColumnDescription.I. The byte-array methods finish in a single
 * TransformFinalBlock call. The stream methods push full 1000-block chunks through TransformBlock
 * and end with TransformFinalBlock on the short remainder. S only reports the transform's
 * InputBlockSize.
 */
#pragma warning disable

using System;
using System.Data.SqlClient;
using System.Management;
using System.Resources;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Windows.Forms;
using MelmeTro;

namespace kwo170n
{
   sealed class RBd
   {
      /// <summary>
      /// Builds its transform through CreateEncryptorProxy.C and runs all of data through one
      /// TransformFinalBlock call, so the whole input and result sit in memory at once.
      /// </summary>
      public static byte[] K(byte[] data, byte[] key, byte[] iv)
      {
         object transform = null;
         object algorithm = EZd.yU("3des");
         nCX.R<SymmetricAlgorithm>((SymmetricAlgorithm) algorithm, PaddingMode.PKCS7, 'Ǒ', 418);
         object ivCopy = new byte[iv.Length];
         nFj.x<Array, Array>(iv, 0, (byte[]) ivCopy, 0, iv.Length, 969, 921);
         transform = CreateEncryptorProxy.C<SymmetricAlgorithm>((SymmetricAlgorithm) algorithm, key, (byte[]) ivCopy, 'ΐ', 1009);
         object result = ((ICryptoTransform)transform).TransformFinalBlock(data, 0, data.Length);
         return (byte[]) (object)result;
      }

      /// <summary>
      /// Follows the same steps as the byte-array K, except that the transform comes from
      /// ColumnDescription.I; an empty data array still goes through TransformFinalBlock.
      /// </summary>
      public static byte[] u(byte[] data, byte[] key, byte[] iv)
      {
         IDisposable transform = null;
         object algorithm = EZd.yU("3des");
         nCX.R<SymmetricAlgorithm>((SymmetricAlgorithm) algorithm, PaddingMode.PKCS7, '̋', 888);
         object ivCopy = new byte[iv.Length];
         nFj.x<Array, Array>(iv, 0, (byte[]) ivCopy, 0, iv.Length, 758, 678);
         transform = ColumnDescription.I<SymmetricAlgorithm>(algorithm as SymmetricAlgorithm, key, (byte[]) ivCopy, 206, 229);
         object result = ((ICryptoTransform)(object)transform).TransformFinalBlock(data, 0, data.Length);
         return (byte[]) result;
      }

      /// <summary>
      /// The transform, built through CreateEncryptorProxy.C, receives prefix followed by the bytes
      /// read from input; null entries in hashes are skipped at every step.
      /// </summary>
      public static void a(byte[] prefix, StreamWrapperBase input, StreamWrapperBase output, byte[] key, byte[] iv, HashAlgorithm[] hashes)
      {
         IDisposable transform = null;
         object algorithm = EZd.yU("3des");
         nCX.R<SymmetricAlgorithm>((SymmetricAlgorithm) algorithm, PaddingMode.PKCS7, '\u0090', 227);
         object ivCopy = new byte[iv.Length];
         nFj.x<Array, Array>(iv, 0, (byte[]) ivCopy, 0, iv.Length, 109, 61);
         transform = CreateEncryptorProxy.C<SymmetricAlgorithm>((SymmetricAlgorithm) algorithm, key, (byte[]) ivCopy, 'Ç', 166);
         // Both buffers hold 1000 blocks; with an InputBlockSize of 8 the input buffer is 8000
         // bytes.
         object inputBuffer = new byte[((ICryptoTransform)(object)transform).InputBlockSize * 1000];
         object outputBuffer = new byte[((ICryptoTransform)(object)transform).OutputBlockSize
                                * 1000];
         int filled = 0;
         int written = 0;
         if (prefix.Length > 0)
         {
            RRi.N<Array, Array>(prefix, (byte[]) inputBuffer, prefix.Length, 143, '¸');
            // filled starts past the prefix, so the first read from input lands right after it in
            // the same buffer.
            filled = prefix.Length;
         }

         // Every non-null hash goes to RSn.x once, before any data reaches it.
         for (int index = 0; index < hashes.Length; index++)
         {
            if (hashes[index] != null)
            {
               RSn.x<HashAlgorithm>(hashes[index], 139, 255);
            }
         }

         // A negative count from cY adds nothing, and the loop ends when a read leaves the buffer
         // empty. With an 8000-byte buffer and a 100-byte prefix, a read of 7900 fills it; a later
         // read of 300 leaves filled at 300 and takes the break below.
         while ((filled += Math.Max(0, input.cY
            ((byte[]) inputBuffer, filled, ((byte[]) inputBuffer).Length - filled))) > 0)
         {
            // Only a full buffer goes through TransformBlock; a partial one stays in inputBuffer
            // for TransformFinalBlock after the loop.
            if (filled != ((byte[]) inputBuffer).Length)
            {
               break;
            }

            written = ((ICryptoTransform)(object)transform).TransformBlock
                   ((byte[]) inputBuffer, 0, filled, (byte[])(object) outputBuffer, 0);
            // Each non-null hash is handed the same filled bytes that just went through
            // TransformBlock.
            for (int index = 0; index < hashes.Length; index++)
            {
               if (hashes[index] != null)
               {
                  ETd.W<HashAlgorithm>(hashes[index], (byte[]) inputBuffer, 0, filled, (byte[]) inputBuffer, 0, 'Ŋ',
                  335);
               }
            }

            output.ck((byte[]) outputBuffer, 0, written);
            // Resetting filled makes the next read start at the front of the buffer.
            filled = 0;
         }

         // The leftover filled bytes, possibly none, go through TransformFinalBlock, and the
         // result goes to output.jY.
         output.jY(((ICryptoTransform)(object)transform).TransformFinalBlock
                ((byte[]) inputBuffer, 0, (filled == -1) ? 0 : filled));
         // The hashes finish over the same leftover bytes, so the transform and the hashes end on
         // the same chunk.
         for (int index = 0; index < hashes.Length; index++)
         {
            if (hashes[index] != null)
            {
               hashes[index].TransformFinalBlock
               ((byte[]) inputBuffer, 0, (filled == -1) ? 0 : filled);
            }
         }
      }

      /// <summary>
      /// Streams input through the transform built by ColumnDescription.I; unlike a, it has no
      /// prefix or hashes, and each jR call reads into the buffer from its start.
      /// </summary>
      public static void K(StreamWrapperBase input, StreamWrapperBase output, byte[] key, byte[] iv)
      {
         object transform = null;
         object algorithm = EZd.yU("3des");
         nCX.R<SymmetricAlgorithm>((SymmetricAlgorithm) algorithm, PaddingMode.PKCS7, 'ϲ', 897);
         object ivCopy = new byte[iv.Length];
         nFj.x<Array, Array>(iv, 0, (byte[]) ivCopy, 0, iv.Length, 821, 869);
         transform = ColumnDescription.I<SymmetricAlgorithm>((SymmetricAlgorithm) algorithm, key,
               (byte[]) ivCopy, 664, 691);
         object inputBuffer = new byte[((ICryptoTransform)transform).InputBlockSize * 1000];
         int read = 0;
         // A return of zero or less ends the loop; a result of -1 later counts as zero bytes for
         // the final block.
         while ((read = input.jR((byte[]) inputBuffer)) > 0)
         {
            object outputBuffer = new byte[((ICryptoTransform)transform).OutputBlockSize *
                                   1000];
            int written;
            // A short read is taken as the last chunk: the loop stops, and those bytes go to
            // TransformFinalBlock without any further read.
            if (read != ((byte[]) (object)inputBuffer).Length)
            {
               break;
            }

            written = ((ICryptoTransform)transform).TransformBlock((byte[]) (object)inputBuffer,
                   0, read, (byte[]) (object) outputBuffer, 0);
            output.ck((byte[]) (object) outputBuffer, 0, written);
         }

         // If a full chunk is followed by a zero read, the final block is called with zero bytes.
         output.jY(((ICryptoTransform)transform).TransformFinalBlock
                ((byte[]) (object) inputBuffer, 0, (read == -1) ? 0 : read));
      }

      /// <summary>
      /// Needs key and iv only because the block size is read from a transform built with them
      /// through CreateEncryptorProxy.C.
      /// </summary>
      public static int S(byte[] key, byte[] iv)
      {
         IDisposable transform = null;
         object algorithm = EZd.yU("3des");
         nCX.R<SymmetricAlgorithm>((SymmetricAlgorithm) algorithm, PaddingMode.PKCS7, 'Ċ', 377);
         object ivCopy = new byte[iv.Length];
         nFj.x<Array, Array>(iv, 0, (byte[]) (object) ivCopy, 0, iv.Length, 778, 858);
         transform = CreateEncryptorProxy.C<SymmetricAlgorithm>(algorithm as SymmetricAlgorithm, key,
               (byte[]) (object) ivCopy, '˸', 665);
         int blockSize = ((ICryptoTransform)(object)transform).InputBlockSize;
         return blockSize;
      }
   }
}

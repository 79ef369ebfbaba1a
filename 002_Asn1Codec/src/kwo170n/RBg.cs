/*
 * Gives every public byte-array and stream method a body that throws a plain Exception saying RC4
 * is not supported unless UseCryptoAPI is true, so callers get no output; m is the only member
 * that returns a value.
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
   sealed class RBg
   {
      public static byte[] y(byte[] data, byte[] key)
      {
         throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
      }

      public static byte[] P(byte[] data, byte[] key)
      {
         throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
      }

      public static void y(byte[] prefix, StreamWrapperBase input, StreamWrapperBase output, byte[] key, HashAlgorithm[] hashes)
      {
         throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
      }

      public static void y(StreamWrapperBase input, StreamWrapperBase output, byte[] key)
      {
         throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
      }

      public static int a(byte[] data, byte[] key)
      {
         throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
      }

      /// <summary>
      /// Returns the character at index of text cast to string; key and check are not used, and a
      /// non-string T0 fails the cast.
      /// </summary>
      internal static char m<T0>(T0 text, int index, int key, int check)
      {
         return ((string)(object)text)[index];
      }
   }
}

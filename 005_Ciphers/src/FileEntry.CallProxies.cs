namespace Ciphers { 
using System;
using System.Net;
using System.Security.Cryptography;

internal partial class FileEntry
{
      internal static byte[] ComputeHash<T0>(T0 algorithm, byte[] buffer, int offset, int count, short check1, int check2) where T0:HashAlgorithm {
            byte[] hash = algorithm.ComputeHash(buffer, offset, count);
            return hash;
      }      
      internal static void SetTimeout<T0>(T0 request, int timeout, short check1, int check2) where T0:WebRequest {
            request.Timeout = timeout;
      }      
      internal static DateTime ParseDate<T0>(T0 value, char check1, int check2) where T0:class {
            DateTime parsed = DateTime.Parse(value as string);
            return parsed;
      }
      internal static TimeSpan Difference(ref DateTime value, DateTime other, char check1, short check2) {
            TimeSpan difference = value.Subtract(other);
            return difference;
      }
}
}

/*
 * Wraps a public-key coder without adding behavior. A static helper opens a file with sharing
 * options only when its key pair passes a check.
 */
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using nsoftware.Sys;
using nsoftware.Sys.Internal;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal sealed class FileStreamCodec : SubjectPublicKeyCoder
	{
		public FileStreamCodec()
		{
		}

		/// <summary>
		/// Opens only when key2 XOR key1 equals 66; otherwise returns null. path must be a string
		/// at run time.
		/// </summary>
		internal static FileStream OpenFileStream<T>(T path, FileMode fileMode, FileAccess fileAccess, FileShare fileShare, int key1, short key2) where T : class
		{
			Stream stream = null;
			bool flag = ((key2 ^ key1) - 66) == 0;
			if (flag)
			{
				stream = File.Open((string)(object)path, fileMode, fileAccess, fileShare);
			}
			return stream as FileStream;
		}

		/// <summary>
		/// Plain field holder with no behavior.
		/// </summary>
		internal sealed class SourceRecord
		{
			internal int Count;

			internal string Name;

			internal WhoisListener Source;
		}
	}
}

/*
 * Builds an algorithm identifier whose parameters field holds a second, nested algorithm
 * identifier, with both object identifiers set by the constructor. Two static helpers run a string
 * replace or open a file, but only when their key pair passes a check.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using nsoftware.Sys;
using nsoftware.Sys.EvdeFen;
using nsoftware.Sys.Internal;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal sealed class AlgorithmIdentifierCodec : PrivateKeyInfo
	{
		/// <summary>
		/// Linked as base.Payload in the constructor, so whatever object identifier this inner
		/// identifier carries is what gets encoded as the outer parameters.
		/// </summary>
		internal DigestAlgorithmIdentifier Parameters = new DigestAlgorithmIdentifier();

		public AlgorithmIdentifierCodec()
		{
			base.Algorithm.ObjectId = "1.2.840.113549.1.1.8";
			base.Payload = this.Parameters;
			// Turns off the inner identifier's own parameters so they are left out when it is
			// encoded.
			this.Parameters.Payload.SetIsValid(false);
			this.Parameters.Algorithm.ObjectId = "1.3.14.3.2.26";
		}

		/// <summary>
		/// Replaces only when key1 XOR key2 equals 122; otherwise returns null. text must be a
		/// string at run time or the cast throws.
		/// </summary>
		internal static string ReplaceInText<T>(T text, char oldChar, char newChar, int key1, int key2) where T : class
		{
			string result = null;
			bool flag = ((key1 ^ key2) - 122) == 0;
			if (flag)
			{
				result = ((string)(object)text).Replace(oldChar, newChar);
			}
			return result;
		}

		/// <summary>
		/// Opens only when key1 XOR key2 equals 122; otherwise returns null. Exceptions from
		/// File.Open propagate to the caller.
		/// </summary>
		internal static FileStream OpenFileOrNull<T>(T path, FileMode fileMode, FileAccess fileAccess, int key1, int key2) where T : class
		{
			Stream stream = null;
			bool flag = ((key1 ^ key2) - 122) == 0;
			if (flag)
			{
				stream = File.Open((string)(object)path, fileMode, fileAccess);
			}
			return stream as FileStream;
		}
	}
}

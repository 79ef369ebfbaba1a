using System;
using System.Globalization;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	/// <summary>
	/// Base record of connection settings shared by protocol handlers.
	/// </summary>
	internal abstract class ConnectionBase : ProtocolConstants, ICloneable
	{
		internal string Host;

		internal string Owner;

		internal long Timestamp;

		internal int Port;

		internal int Retries;

		internal XmlElement Mode;

		internal int BufferSize;

		internal NamespaceList Headers;

		internal byte[] Payload;

		internal bool IsSecure;

		internal byte[] Token;

		internal string Scheme;

		internal string Realm;

		internal string Cookie2;

		internal int Sequence;

		internal int Revision;

		internal INetworkService Cipher;

		internal bool IsOpen;

		internal string Alias;

		internal string UserName;

		internal string Password;

		internal string Domain;

		internal int MinWindow;

		internal int MaxWindow;

		internal int Mask;

		internal string Hash;

		internal string Body;

		internal bool IsFinal;

		internal string Subject;

		internal string Origin;

		internal bool IsCompressed;

		internal bool IsEncrypted;

		internal PathNode InputBuffer;

		internal PathNode OutputBuffer;

		internal string Nonce;

		internal string Fingerprint;

		internal string Salt;

		internal string Pepper;

		internal string Locale;

		internal string Notes;

		internal string Marker;

		internal string Prefix;

		internal int Attempts;

		internal int Limit;

		internal bool IsReady;

		internal byte[] Digest;

		internal int Offset;

		internal string Reason;

		internal long Length;

		internal bool IsValid;

		internal ByteBuffer2 FirstLink;

		internal ByteBuffer2 SecondLink;

		internal ByteBuffer2 ThirdLink;

		internal ByteBuffer2 FourthLink;

		internal SignaturePacket Options;

		/// <summary>
		/// Shallow copy: arrays, lists and buffer objects stay shared between the clone and the
		/// original.
		/// </summary>
		public virtual object Clone()
		{
			return this.MemberwiseClone();
		}

		/// <summary>
		/// Keeps reference equality; records with equal fields are still different.
		/// </summary>
		public override bool Equals(object other)
		{
			return base.Equals(other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Returns null unless a subclass provides a description.
		/// </summary>
		public virtual string Describe()
		{
			return null;
		}

		/// <summary>
		/// Copies nothing here; subclasses that need copying must override it.
		/// </summary>
		public virtual void Assign(ConnectionBase source)
		{
			return;
		}

		protected ConnectionBase()
			: base()
		{
			return;
		}

		/// <summary>
		/// Only seed and check are unused; text must be a string or the cast throws. Invalid or
		/// out-of-range text throws from long.Parse.
		/// </summary>
		internal static long ParseLong<T0>(T0 text, NumberStyles styles, char seed, char check) where T0 : class
		{
			return long.Parse((string)(object)text, styles);
		}

		internal static void ReleaseSecBuffer(SecBuffer buffer, int seed, short check)
		{
			SSLSockFilter.FreeContextBuffer(buffer);
		}
	}
}

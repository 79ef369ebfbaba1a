/*
 * Declares an abstract base holding protocol fields (channels, encoder, header and payload bytes,
 * offsets, flags and labels) with shallow cloning and reference equality; it inherits the shared
 * constants of ProtocolConstants.
 */
using System;
using System.Text;

namespace Asn1Codec
{
	internal abstract partial class ProtocolBase : ProtocolConstants, ICloneable
	{
		internal PathNode3 ReadChannel;

		internal PathNode3 WriteChannel = null;

		internal PathNode3 ControlChannel = null;

		internal int Columns = 0;

		internal string DelimiterText;

		internal int Rows;

		internal PathNode2 Encoder;

		internal int PaddingLength;

		internal string Endpoint;

		internal string Host;

		internal bool IsReadOnly;

		internal string Label;

		internal byte[] HeaderBytesField;

		internal byte[] PayloadBytes;

		internal string Tag;

		internal int Sequence;

		internal int Length;

		internal bool IsFinal;

		internal bool IsAcknowledged;

		internal int Priority;

		internal int Retries;

		internal string Title;

		internal string Comment;

		internal long StartOffset;

		internal long EndOffset;

		internal byte[] Checksum;

		internal byte[] Signature;

		internal OutputStream Source;

		internal OutputStream Destination;

		internal bool IsCompressed;

		internal bool IsSigned;

		internal byte[] Trailer = null;

		internal int Flags;

		internal string Owner;

		internal string Description;

		internal string Name;

		/// <summary>
		/// MemberwiseClone makes a shallow copy, so the clone shares byte arrays, streams and
		/// channel objects with the original.
		/// </summary>
		public virtual object Clone()
		{
			return base.MemberwiseClone();
		}

		/// <summary>
		/// Keeps reference equality: two instances are equal only when they are the same object,
		/// even if all their fields match.
		/// </summary>
		public override bool Equals(object obj)
		{
			return base.Equals(obj);
		}

		/// <summary>
		/// Stays consistent with Equals by using the identity-based hash.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		protected ProtocolBase()
		{
		}
	}
}

using System;

namespace Asn1Codec
{
	/// <summary>Byte buffer that reads and writes values through the
	/// streaming codec.</summary>
	internal sealed class BigEndianBuffer : ByteBuffer
	{
		/// <summary>Constructs a buffer that can be filled with data.</summary>
		internal BigEndianBuffer() : base()
		{
		}

		/// <summary>Constructs a buffer populated with data.</summary>
		internal BigEndianBuffer(byte[] data, int offset, int length) : this()
		{
			// Runs after base() has already created the codec through the override below.
			SetRange(data, offset, length);
		}

		internal BigEndianBuffer(byte[] data) : this(data, 0, data.Length)
		{
		}

		/// <summary>Constructs a buffer of a given capacity.</summary>
		/// <remarks>
		/// Call this constructor if you need to write a message
		/// but don't have a buffer already sized correctly.
		/// </remarks>
		internal BigEndianBuffer(int capacity) : this(new byte[capacity])
		{
		}

		/// <summary>Provide polymorphic sub-classes with a chance to instantiate the
		/// correct type.</summary>
		protected internal override StreamCodec CreateCodec()
		{
			// Replaces the base class's BufferedCodec, so every Put, Get, Read and Write of
			// integers here uses StreamingCodec.
			object codec = new StreamingCodec();
			return codec as StreamCodec;
		}
	}
}

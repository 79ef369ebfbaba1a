using Asn1Codec;
using System;

namespace Asn1Codec
{
	/// <summary>
	/// This is a replacement for StringBuilder that offers access to
	/// its internal char buffer.  This is a significant performance
	/// advantage, as it gives us the chance to analyze the string
	/// looking for features before we commit to creating it, without
	/// actually modifying the underlying state.
	/// </summary>
	internal sealed class CharBuilder2
	{
		private char[] buffer;	//may grow as needed
		private SafeBag.ParseState state;


		/// <summary>
		/// Creates a new string builder.
		/// </summary>
		public CharBuilder2() : this(16) {} 

		/// <summary>
		/// Creates a new string builder.
		/// </summary>
		/// <param name="capacity">the initial capacity of the builder.</param>
		public CharBuilder2( int capacity ) {
			this.state = new SafeBag.ParseState();
			buffer = null;
			// The length is kept in h and the capacity in d.
			state.Offset = 0;
			state.Count = 0;
			buffer = new char[capacity];
			state.Count = capacity;
		}

		/// <summary>
		/// Called when the size of the string builder
		/// needs to grow.
		/// </summary>
		private void Grow() {
			state.Count *= 2;
			// Doubling past int.MaxValue wraps negative, so the size is held at int.MaxValue
			// instead.
			if( state.Count < 0 ) {
				state.Count = int.MaxValue;
			}
			char[] node = new char[state.Count];
			Array.Copy( buffer, 0, node, 0, state.Offset );
			buffer = node;
		}

		/// <summary>
		/// Appends a new char to the string builder.  Grows if required.
		/// </summary>
		/// <param name="newval">the new char to append</param>
		public void Append( char newval ) {
			buffer[state.Offset++] = newval;
			// The buffer grows once it is full, so Append always has a free slot; a builder of 16
			// grows to 32 on the 16th char.
			if( state.Offset == state.Count ) {
				Grow();
			}
		}

		/// <summary>
		/// Gets the current length of the string builder.
		/// </summary>
		public int Length { get { return state.Offset; } }

		/// <summary>
		/// Resets the string builder to its empty state.
		/// </summary>
		public void Clear() { state.Offset = 0; }

		/// <summary>
		/// Returns the current string builder as a String.
		/// </summary>
		/// <returns>the String</returns>
		public override string ToString() { return (new string(buffer, 0, state.Offset)); }

		/// <summary>
		/// Gets a String starting at the specified start
		/// pointer, and ending just before the specified end
		/// pointer.
		/// </summary>
		/// <param name="start">the starting char</param>
		/// <param name="end">the ending char (non-inclusive)</param>
		/// <returns>the substring</returns>
		public string Substring( int start, int end ) {
			// Out-of-range bounds are clamped rather than rejected, so Substring(-3, 100) on "abc"
			// returns "abc".
			if( start < 0 ) {
				start = 0;
			}
			if( end > state.Offset ) {
				end = state.Offset;
			}
			// An empty or reversed range gives an empty string instead of throwing.
			if( end <= start ) {
				return "";
			}
			return (new string(buffer, start, end-start));
		}

		/// <summary>
		/// Formats the given format string with the given arguments.
		/// </summary>
		internal static string Format<T0>( T0 format, object[] args, char key1, char key2 ) where T0 : class {
			// The two key arguments play no part in the result.
			return string.Format( (string)(object)format, args );
		}
	}
}

#pragma warning disable
using System;

namespace Asn1Codec
{
	// Encodes and decodes printable text with a variable-length bit code.
	internal sealed class BitTextCodec
	{
		static internal bool Initialize()
		{
			if (!initialized)
				initialized = true;
			else
				return true;

			codes = new EntryList();
			symbols = new EntryList();

			codes.Add( new byte[] {0, 1, 0, 1, 0, 0} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 1, 1, 0, 0, 0} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 1, 1, 0, 0, 1} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 1, 0} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 1} );
			codes.Add( new byte[] {0, 1, 0, 1, 0, 1} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 0, 0, 0} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 1, 1, 1, 0, 1, 0} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 1, 1, 0, 1, 0} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 1, 1, 0, 1, 1} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 0, 0, 1} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 1, 1, 1, 0, 1, 1} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 0, 1, 0} );
			codes.Add( new byte[] {0, 1, 0, 1, 1, 0} );
			codes.Add( new byte[] {0, 1, 0, 1, 1, 1} );
			codes.Add( new byte[] {0, 1, 1, 0, 0, 0} );
			codes.Add( new byte[] {0, 0, 0, 0, 0} );
			codes.Add( new byte[] {0, 0, 0, 0, 1} );
			codes.Add( new byte[] {0, 0, 0, 1, 0} );
			codes.Add( new byte[] {0, 1, 1, 0, 0, 1} );
			codes.Add( new byte[] {0, 1, 1, 0, 1, 0} );
			codes.Add( new byte[] {0, 1, 1, 0, 1, 1} );
			codes.Add( new byte[] {0, 1, 1, 1, 0, 0} );
			codes.Add( new byte[] {0, 1, 1, 1, 0, 1} );
			codes.Add( new byte[] {0, 1, 1, 1, 1, 0} );
			codes.Add( new byte[] {0, 1, 1, 1, 1, 1} );
			codes.Add( new byte[] {1, 0, 1, 1, 1, 0, 0} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 0, 1, 1} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0} );
			codes.Add( new byte[] {1, 0, 0, 0, 0, 0} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 1, 1} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 1, 1, 1, 0, 0} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 1, 0} );
			codes.Add( new byte[] {1, 0, 0, 0, 0, 1} );
			codes.Add( new byte[] {1, 0, 1, 1, 1, 0, 1} );
			codes.Add( new byte[] {1, 0, 1, 1, 1, 1, 0} );
			codes.Add( new byte[] {1, 0, 1, 1, 1, 1, 1} );
			codes.Add( new byte[] {1, 1, 0, 0, 0, 0, 0} );
			codes.Add( new byte[] {1, 1, 0, 0, 0, 0, 1} );
			codes.Add( new byte[] {1, 1, 0, 0, 0, 1, 0} );
			codes.Add( new byte[] {1, 1, 0, 0, 0, 1, 1} );
			codes.Add( new byte[] {1, 1, 0, 0, 1, 0, 0} );
			codes.Add( new byte[] {1, 1, 0, 0, 1, 0, 1} );
			codes.Add( new byte[] {1, 1, 0, 0, 1, 1, 0} );
			codes.Add( new byte[] {1, 1, 0, 0, 1, 1, 1} );
			codes.Add( new byte[] {1, 1, 0, 1, 0, 0, 0} );
			codes.Add( new byte[] {1, 1, 0, 1, 0, 0, 1} );
			codes.Add( new byte[] {1, 1, 0, 1, 0, 1, 0} );
			codes.Add( new byte[] {1, 1, 0, 1, 0, 1, 1} );
			codes.Add( new byte[] {1, 1, 0, 1, 1, 0, 0} );
			codes.Add( new byte[] {1, 1, 0, 1, 1, 0, 1} );
			codes.Add( new byte[] {1, 1, 0, 1, 1, 1, 0} );
			codes.Add( new byte[] {1, 1, 0, 1, 1, 1, 1} );
			codes.Add( new byte[] {1, 1, 1, 0, 0, 0, 0} );
			codes.Add( new byte[] {1, 1, 1, 0, 0, 0, 1} );
			codes.Add( new byte[] {1, 1, 1, 0, 0, 1, 0} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 1, 0, 0} );
			codes.Add( new byte[] {1, 1, 1, 0, 0, 1, 1} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 1, 0, 1} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 1, 1} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0} );
			codes.Add( new byte[] {1, 0, 0, 0, 1, 0} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 1} );
			codes.Add( new byte[] {0, 0, 0, 1, 1} );
			codes.Add( new byte[] {1, 0, 0, 0, 1, 1} );
			codes.Add( new byte[] {0, 0, 1, 0, 0} );
			codes.Add( new byte[] {1, 0, 0, 1, 0, 0} );
			codes.Add( new byte[] {0, 0, 1, 0, 1} );
			codes.Add( new byte[] {1, 0, 0, 1, 0, 1} );
			codes.Add( new byte[] {1, 0, 0, 1, 1, 0} );
			codes.Add( new byte[] {1, 0, 0, 1, 1, 1} );
			codes.Add( new byte[] {0, 0, 1, 1, 0} );
			codes.Add( new byte[] {1, 1, 1, 0, 1, 0, 0} );
			codes.Add( new byte[] {1, 1, 1, 0, 1, 0, 1} );
			codes.Add( new byte[] {1, 0, 1, 0, 0, 0} );
			codes.Add( new byte[] {1, 0, 1, 0, 0, 1} );
			codes.Add( new byte[] {1, 0, 1, 0, 1, 0} );
			codes.Add( new byte[] {0, 0, 1, 1, 1} );
			codes.Add( new byte[] {1, 0, 1, 0, 1, 1} );
			codes.Add( new byte[] {1, 1, 1, 0, 1, 1, 0} );
			codes.Add( new byte[] {1, 0, 1, 1, 0, 0} );
			codes.Add( new byte[] {0, 1, 0, 0, 0} );
			codes.Add( new byte[] {0, 1, 0, 0, 1} );
			codes.Add( new byte[] {1, 0, 1, 1, 0, 1} );
			codes.Add( new byte[] {1, 1, 1, 0, 1, 1, 1} );
			codes.Add( new byte[] {1, 1, 1, 1, 0, 0, 0} );
			codes.Add( new byte[] {1, 1, 1, 1, 0, 0, 1} );
			codes.Add( new byte[] {1, 1, 1, 1, 0, 1, 0} );
			codes.Add( new byte[] {1, 1, 1, 1, 0, 1, 1} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 1} );
			codes.Add( new byte[] {1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 1} );

			symbols.Add( ' ' );
			symbols.Add( '!' );
			symbols.Add( '\"' );
			symbols.Add( '#' );
			symbols.Add( '$' );
			symbols.Add( '%' );
			symbols.Add( '&' );
			symbols.Add( '\'' );
			symbols.Add( '(' );
			symbols.Add( ')' );
			symbols.Add( '*' );
			symbols.Add( '+' );
			symbols.Add( ',' );
			symbols.Add( '-' );
			symbols.Add( '.' );
			symbols.Add( '/' );
			symbols.Add( '0' );
			symbols.Add( '1' );
			symbols.Add( '2' );
			symbols.Add( '3' );
			symbols.Add( '4' );
			symbols.Add( '5' );
			symbols.Add( '6' );
			symbols.Add( '7' );
			symbols.Add( '8' );
			symbols.Add( '9' );
			symbols.Add( ':' );
			symbols.Add( ';' );
			symbols.Add( '<' );
			symbols.Add( '=' );
			symbols.Add( '>' );
			symbols.Add( '?' );
			symbols.Add( '@' );
			symbols.Add( 'A' );
			symbols.Add( 'B' );
			symbols.Add( 'C' );
			symbols.Add( 'D' );
			symbols.Add( 'E' );
			symbols.Add( 'F' );
			symbols.Add( 'G' );
			symbols.Add( 'H' );
			symbols.Add( 'I' );
			symbols.Add( 'J' );
			symbols.Add( 'K' );
			symbols.Add( 'L' );
			symbols.Add( 'M' );
			symbols.Add( 'N' );
			symbols.Add( 'O' );
			symbols.Add( 'P' );
			symbols.Add( 'Q' );
			symbols.Add( 'R' );
			symbols.Add( 'S' );
			symbols.Add( 'T' );
			symbols.Add( 'U' );
			symbols.Add( 'V' );
			symbols.Add( 'W' );
			symbols.Add( 'X' );
			symbols.Add( 'Y' );
			symbols.Add( 'Z' );
			symbols.Add( '[' );
			symbols.Add( '\\' );
			symbols.Add( ']' );
			symbols.Add( '^' );
			symbols.Add( '_' );
			symbols.Add( '`' );
			symbols.Add( 'a' );
			symbols.Add( 'b' );
			symbols.Add( 'c' );
			symbols.Add( 'd' );
			symbols.Add( 'e' );
			symbols.Add( 'f' );
			symbols.Add( 'g' );
			symbols.Add( 'h' );
			symbols.Add( 'i' );
			symbols.Add( 'j' );
			symbols.Add( 'k' );
			symbols.Add( 'l' );
			symbols.Add( 'm' );
			symbols.Add( 'n' );
			symbols.Add( 'o' );
			symbols.Add( 'p' );
			symbols.Add( 'q' );
			symbols.Add( 'r' );
			symbols.Add( 's' );
			symbols.Add( 't' );
			symbols.Add( 'u' );
			symbols.Add( 'v' );
			symbols.Add( 'w' );
			symbols.Add( 'x' );
			symbols.Add( 'y' );
			symbols.Add( 'z' );
			symbols.Add( '{' );
			symbols.Add( '|' );
			symbols.Add( '}' );
			symbols.Add( '~' );

			decoder = new HuffmanDecoder();

			return true;
		}
		public static int GetCodeCount()
		{
			return codes.ItemCount();
		}
		public static byte[] GetCode( int n )
		{
			return (byte[])codes.GetItemAt( n );
		}
		public static char GetSymbol( int v )
		{
			return (char)symbols.GetItemAt( v );
		}
		public static byte[] Encode( string str )
		{
			ByteBuffer3 buffer = new ByteBuffer3();
			int bitCount = 0;
			byte current = 0;

			for (int i = 0; i < str.Length; i++)
			{
				int v = symbols.IndexOf( str[i] );

				if (v < 0)
					continue;

				byte[] cb = (byte[])codes.GetItemAt( v );

				for (int j = 0; j < cb.Length; j++)
				{
					if (cb[j] == 1)
						current |= (byte)(1 << (7 - bitCount));

					bitCount++;

					if (bitCount == 8)
					{
						buffer.u( current );
						current = 0;
						bitCount = 0;
					}
				}
			}

			if (bitCount != 0)
			{
				for (int j = bitCount; j < 8; j++)
					current |= (byte)(1 << (7 - j));

				buffer.u( current );
			}

			return buffer.r();
		}
		
		public static string Decode( byte[] ba )
		{
			TextBuilder2 text = new TextBuilder2();

			ByteBuffer3 bits = new ByteBuffer3();

			for (int i = 0; i < ba.Length; i++)
			{
				for (int j = 0; j < 8; j++)
				{
					if ((ba[i] & (1 << (7 - j))) > 0)
						bits.j( 1 );
					else
						bits.j( 0 );

					if( decoder.Decode( bits.r(), text ) )
						bits = new ByteBuffer3();
				}
			}

			return text.ToText() as string;
		}

		public BitTextCodec ()
		{
		}

		private static bool initialized = Initialize();

		private static EntryList codes;
		private static EntryList symbols;
		private static HuffmanDecoder decoder;
	}
}

/*
 * Converts text to a packed bit stream and back using a fixed prefix-code table. Initialize is run
 * once by the static field initializer. It fills two parallel lists, so the bit pattern at index i
 * belongs to the character at index i, and then creates the tree that Decode consults. Encode
 * finds each character's index in the symbol list, writes the matching bits most significant bit
 * first, and pads the last byte with ones. Decode splits bytes back into bits and passes the
 * growing bit prefix to the tree after every bit, starting a new prefix whenever the tree's Decode
 * returns true.
 */
using System;

namespace Asn1Codec
{
	/// <summary>
	/// Holds only static state; the two lists and the tree are assigned only inside Initialize and
	/// are read by every other member.
	/// </summary>
	internal sealed class HuffmanCodec
	{
		/// <summary>
		/// Returns true in both branches. On a repeat call it returns the flag that is already set.
		/// On the first call it sets the flag before building the tables, so a later or nested call
		/// returns at once and never adds duplicate entries to the lists.
		/// </summary>
		internal static bool Initialize()
		{
			bool result;
			if (HuffmanCodec.initialized)
			{
				result = HuffmanCodec.initialized;
			}
			else
			{
				HuffmanCodec.initialized = true;
				// Both lists are filled in the same order. Inserting, removing or reordering an
				// entry in one list without the same change in the other shifts every later
				// pairing between a character and its bits.
				HuffmanCodec.codes = new EntryList();
				HuffmanCodec.symbols = new EntryList();
				// Each entry is an array of 0 and 1 values, read first to last as the bits of one
				// code. Entries are 5 to 19 values long, and there are 95 of them, one per symbol
				// added below.
				HuffmanCodec.codes.Add(new byte[]
				{
					0,
					1,
					0,
					1,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					0,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					0,
					0,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					0,
					1,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					0,
					0,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					0,
					1,
					0,
					1,
					0,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					0,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					0,
					1,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					0,
					1,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					0,
					1,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					0,
					0,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					0,
					1,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					0,
					1,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					0,
					1,
					0,
					1,
					1,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					0,
					1,
					0,
					1,
					1,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					0,
					1,
					1,
					0,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					0,
					0,
					0,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					0,
					0,
					0,
					0,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					0,
					0,
					0,
					1,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					0,
					1,
					1,
					0,
					0,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					0,
					1,
					1,
					0,
					1,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					0,
					1,
					1,
					0,
					1,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					0,
					1,
					1,
					1,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					0,
					1,
					1,
					1,
					0,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					0,
					1,
					1,
					1,
					1,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					0,
					1,
					1,
					1,
					1,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					0,
					1,
					1,
					1,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					0,
					1,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					0,
					0,
					0,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					0,
					1,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					0,
					1,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					0,
					0,
					0,
					0,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					0,
					1,
					1,
					1,
					0,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					0,
					1,
					1,
					1,
					1,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					0,
					1,
					1,
					1,
					1,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					0,
					0,
					0,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					0,
					0,
					0,
					0,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					0,
					0,
					0,
					1,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					0,
					0,
					0,
					1,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					0,
					0,
					1,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					0,
					0,
					1,
					0,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					0,
					0,
					1,
					1,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					0,
					0,
					1,
					1,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					0,
					1,
					0,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					0,
					1,
					0,
					0,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					0,
					1,
					0,
					1,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					0,
					1,
					0,
					1,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					0,
					1,
					1,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					0,
					1,
					1,
					0,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					0,
					1,
					1,
					1,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					0,
					1,
					1,
					1,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					0,
					0,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					0,
					0,
					0,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					0,
					0,
					1,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					1,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					0,
					0,
					1,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					1,
					0,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					0,
					1,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					0,
					0,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					0,
					0,
					0,
					1,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					0,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					0,
					0,
					0,
					1,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					0,
					0,
					0,
					1,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					0,
					0,
					1,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					0,
					0,
					1,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					0,
					0,
					1,
					0,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					0,
					0,
					1,
					0,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					0,
					0,
					1,
					1,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					0,
					0,
					1,
					1,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					0,
					0,
					1,
					1,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					0,
					1,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					0,
					1,
					0,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					0,
					1,
					0,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					0,
					1,
					0,
					0,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					0,
					1,
					0,
					1,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					0,
					0,
					1,
					1,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					0,
					1,
					0,
					1,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					0,
					1,
					1,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					0,
					1,
					1,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					0,
					1,
					0,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					0,
					1,
					0,
					0,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					0,
					1,
					1,
					0,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					0,
					1,
					1,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					0,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					0,
					0,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					0,
					1,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					0,
					1,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					0,
					0
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					0,
					1
				});
				HuffmanCodec.codes.Add(new byte[]
				{
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					1,
					0,
					1
				});
				// The symbols are the 95 printable ASCII characters from space to tilde, in
				// ascending code order; any other character, such as a tab, newline or non-ASCII
				// letter, has no entry in this list.
				HuffmanCodec.symbols.Add(' ');
				HuffmanCodec.symbols.Add('!');
				HuffmanCodec.symbols.Add('"');
				HuffmanCodec.symbols.Add('#');
				HuffmanCodec.symbols.Add('$');
				HuffmanCodec.symbols.Add('%');
				HuffmanCodec.symbols.Add('&');
				HuffmanCodec.symbols.Add('\'');
				HuffmanCodec.symbols.Add('(');
				HuffmanCodec.symbols.Add(')');
				HuffmanCodec.symbols.Add('*');
				HuffmanCodec.symbols.Add('+');
				HuffmanCodec.symbols.Add(',');
				HuffmanCodec.symbols.Add('-');
				HuffmanCodec.symbols.Add('.');
				HuffmanCodec.symbols.Add('/');
				HuffmanCodec.symbols.Add('0');
				HuffmanCodec.symbols.Add('1');
				HuffmanCodec.symbols.Add('2');
				HuffmanCodec.symbols.Add('3');
				HuffmanCodec.symbols.Add('4');
				HuffmanCodec.symbols.Add('5');
				HuffmanCodec.symbols.Add('6');
				HuffmanCodec.symbols.Add('7');
				HuffmanCodec.symbols.Add('8');
				HuffmanCodec.symbols.Add('9');
				HuffmanCodec.symbols.Add(':');
				HuffmanCodec.symbols.Add(';');
				HuffmanCodec.symbols.Add('<');
				HuffmanCodec.symbols.Add('=');
				HuffmanCodec.symbols.Add('>');
				HuffmanCodec.symbols.Add('?');
				HuffmanCodec.symbols.Add('@');
				HuffmanCodec.symbols.Add('A');
				HuffmanCodec.symbols.Add('B');
				HuffmanCodec.symbols.Add('C');
				HuffmanCodec.symbols.Add('D');
				HuffmanCodec.symbols.Add('E');
				HuffmanCodec.symbols.Add('F');
				HuffmanCodec.symbols.Add('G');
				HuffmanCodec.symbols.Add('H');
				HuffmanCodec.symbols.Add('I');
				HuffmanCodec.symbols.Add('J');
				HuffmanCodec.symbols.Add('K');
				HuffmanCodec.symbols.Add('L');
				HuffmanCodec.symbols.Add('M');
				HuffmanCodec.symbols.Add('N');
				HuffmanCodec.symbols.Add('O');
				HuffmanCodec.symbols.Add('P');
				HuffmanCodec.symbols.Add('Q');
				HuffmanCodec.symbols.Add('R');
				HuffmanCodec.symbols.Add('S');
				HuffmanCodec.symbols.Add('T');
				HuffmanCodec.symbols.Add('U');
				HuffmanCodec.symbols.Add('V');
				HuffmanCodec.symbols.Add('W');
				HuffmanCodec.symbols.Add('X');
				HuffmanCodec.symbols.Add('Y');
				HuffmanCodec.symbols.Add('Z');
				HuffmanCodec.symbols.Add('[');
				HuffmanCodec.symbols.Add('\\');
				HuffmanCodec.symbols.Add(']');
				HuffmanCodec.symbols.Add('^');
				HuffmanCodec.symbols.Add('_');
				HuffmanCodec.symbols.Add('`');
				HuffmanCodec.symbols.Add('a');
				HuffmanCodec.symbols.Add('b');
				HuffmanCodec.symbols.Add('c');
				HuffmanCodec.symbols.Add('d');
				HuffmanCodec.symbols.Add('e');
				HuffmanCodec.symbols.Add('f');
				HuffmanCodec.symbols.Add('g');
				HuffmanCodec.symbols.Add('h');
				HuffmanCodec.symbols.Add('i');
				HuffmanCodec.symbols.Add('j');
				HuffmanCodec.symbols.Add('k');
				HuffmanCodec.symbols.Add('l');
				HuffmanCodec.symbols.Add('m');
				HuffmanCodec.symbols.Add('n');
				HuffmanCodec.symbols.Add('o');
				HuffmanCodec.symbols.Add('p');
				HuffmanCodec.symbols.Add('q');
				HuffmanCodec.symbols.Add('r');
				HuffmanCodec.symbols.Add('s');
				HuffmanCodec.symbols.Add('t');
				HuffmanCodec.symbols.Add('u');
				HuffmanCodec.symbols.Add('v');
				HuffmanCodec.symbols.Add('w');
				HuffmanCodec.symbols.Add('x');
				HuffmanCodec.symbols.Add('y');
				HuffmanCodec.symbols.Add('z');
				HuffmanCodec.symbols.Add('{');
				HuffmanCodec.symbols.Add('|');
				HuffmanCodec.symbols.Add('}');
				HuffmanCodec.symbols.Add('~');
				// The tree is created with no arguments, only after both lists are complete; the
				// flag returned below is already true at this point.
				HuffmanCodec.tree = new HuffmanTree();
				result = HuffmanCodec.initialized;
			}
			return result;
		}

		/// <summary>
		/// Returns how many code entries are stored, 95 after Initialize. It reads only the code
		/// list, so it equals the symbol count only while the two lists stay parallel.
		/// </summary>
		public static int GetTableCount()
		{
			return HuffmanCodec.codes.GetCount();
		}

		/// <summary>
		/// Returns the bit array stored at index, cast back from the list's object item, with its 0
		/// and 1 values in the order Encode writes them.
		/// </summary>
		public static byte[] GetCodeBits(int index)
		{
			return (byte[])HuffmanCodec.codes.PeekItem(index);
		}

		/// <summary>
		/// Unboxes the stored character at index; the cast succeeds because Initialize adds only
		/// char values to the symbol list.
		/// </summary>
		public static char GetCharFor(int index)
		{
			object obj = HuffmanCodec.symbols.PeekItem(index);
			return (char)obj;
		}

		/// <summary>
		/// Encodes left to right. A null string throws when Length is read, and an empty string
		/// yields an empty array because no bits are collected and nothing is padded.
		/// </summary>
		public static byte[] Encode(string text)
		{
			System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
			// num counts the bits already placed in b, the byte under construction, and stays
			// between 0 and 7 between steps; b starts at zero, so only the 1 bits need to be set.
			int num = 0;
			byte b = 0;
			for (int i = 0; i < text.Length; i++)
			{
				int num2 = HuffmanCodec.symbols.IndexOf(text[i]);
				// A negative index means the character has no entry, so no bits are written for it
				// and it is left out of the output without any error.
				if (num2 >= 0)
				{
					byte[] array = (byte[])HuffmanCodec.codes.PeekItem(num2);
					for (int j = 0; j < array.Length; j++)
					{
						if (array[j] == 1)
						{
							// Bits fill each byte from the most significant end. With num at 0 the
							// bit lands on 0x80, and with num at 7 it lands on 0x01, which is the
							// order Decode reads them back.
							b |= (byte)(1 << 7 - num);
						}
						num++;
						// A full byte is flushed and the counters reset, so a code can start in
						// one byte and finish in the next. For example, a 6-bit code followed by a
						// 5-bit code writes one byte after the eighth bit and keeps 3 bits
						// pending.
						if (num == 8)
						{
							memoryStream.WriteByte(b);
							b = 0;
							num = 0;
						}
					}
				}
			}
			// Leftover bits are padded with ones up to the byte boundary. Continuing the example,
			// num is 3, so k runs from 3 to 7 and sets bits 4 down to 0, and the 11 bits become 2
			// bytes.
			if (num != 0)
			{
				for (int k = num; k < 8; k++)
				{
					b |= (byte)(1 << 7 - k);
				}
				memoryStream.WriteByte(b);
			}
			return memoryStream.ToArray();
		}

		/// <summary>
		/// Reads each byte from its most significant bit down, mirroring Encode; a null array
		/// throws when Length is read.
		/// </summary>
		public static string Decode(byte[] data)
		{
			TextBuilder2 text = new TextBuilder2();
			ByteBuilder bits = new ByteBuilder();
			for (int i = 0; i < data.Length; i++)
			{
				for (int j = 0; j < 8; j++)
				{
					// Shift binds tighter than AND and subtraction tighter than shift, so this
					// tests bit 7-j of the current byte, 0x80 when j is 0.
					if ((data[i] & 1 << 7 - j) > 0)
					{
						bits.AppendInt(1);
					}
					else
					{
						bits.AppendInt(0);
					}
					// The whole pending bit prefix is passed again after every new bit, as a new
					// array each time. The prefix keeps growing until the tree's Decode returns
					// true.
					if (HuffmanCodec.tree.Decode(bits.ToArray(), text))
					{
						// A new builder drops the consumed bits, so the next code is matched from
						// its first bit. After the last bit of data no further call is made, so a
						// prefix still pending then, such as Encode's padding ones, yields nothing
						// more here.
						bits = new ByteBuilder();
					}
				}
			}
			// Returns whatever the tree has added to the text builder; this method itself never
			// appends characters, it only passes the builder along.
			return text.ToText();
		}

		/// <summary>
		/// Code bit arrays, stored as objects and cast back by index; kept parallel to symbols.
		/// </summary>
		private static EntryList codes;

		/// <summary>
		/// Symbol characters, boxed as objects; index i names the character whose bits are at index
		/// i in codes.
		/// </summary>
		private static EntryList symbols;

		/// <summary>
		/// Built once in Initialize and used only by Decode; Encode works from the two lists alone.
		/// </summary>
		private static HuffmanTree tree;

		/// <summary>
		/// Declared after codes, symbols and tree, none of which has its own initializer, so
		/// nothing overwrites what Initialize assigns. Running it here builds the tables when the
		/// type is initialized, before any static field is read by the other methods.
		/// </summary>
		private static bool initialized = HuffmanCodec.Initialize();
	}
}

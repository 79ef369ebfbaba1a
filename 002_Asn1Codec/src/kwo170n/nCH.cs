/*
 * Builds a code string from a text argument: a start made from its character at index 0, then one
 * digit for each later letter the switch maps, then '0' padding. A null argument, or text that
 * ResultColumn.F leaves empty, gives "0000" at once.
 */
using System;

namespace kwo170n
{
	public class nCH : nvi
	{
		public nCH() : base("SOUNDEX", 16, 1, 1)
		{
		}

		public override object kF(params object[] args)
		{
			this.T(args);
			if (args[0] == null)
			{
				return "0000";
			}
			IComparable<string> text = nvi.b.w(args[0], null);
			text = ResultColumn.F<string>(text as string, 550, 'ț');
			if (((string)text).Length == 0)
			{
				return "0000";
			}
			object code = ConcatProxy.K<object, object>("", RBg.m<string>((string)text, 0, 'ˁ', 'ˍ'), '.', 'Q');
			for (int i = 1; i < ((string)text).Length; i++)
			{
				// The length check runs before each letter, so once aR.h reports 4 or more for
				// code no further letters are read.
				if (aR.h<string>((string)code, 'ˬ', 'ʉ') >= 4)
				{
					break;
				}
				char letter = RBg.m<string>((string)text, i, 'Ǒ', 'ǝ');
				// Letters outside the listed sets, such as A, E, H, W and Y, match no case and add
				// nothing; for O, B, E, R, T the switch picks nothing, '1', nothing, 6 and 3.
				switch (letter)
				{
				case 'B':
				case 'F':
				case 'P':
				case 'V':
					code = ConcatProxy.K<object, object>(code as string, '1', 'Έ', 'Ϸ');
					break;
				case 'C':
				case 'G':
				case 'J':
				case 'K':
				case 'Q':
				case 'S':
				case 'X':
				case 'Z':
					code = ConcatProxy.K<object, object>((string)code, '2', 'ɲ', 'ȍ');
					break;
				case 'D':
				case 'T':
					code = ConcatProxy.K<object, object>(code as string, 3, '\u0358', '\u0327');
					break;
				case 'L':
					code = ConcatProxy.K<object, object>(code as string, 4, 'ɭ', 'Ȓ');
					break;
				case 'M':
				case 'N':
					code = ConcatProxy.K<object, object>(code as string, 5, '\u0349', '\u0336');
					break;
				case 'R':
					code = ConcatProxy.K<object, object>(code as string, 6, '˭', 'ʒ');
					break;
				}
			}
			// The padding ensures each returned code has at least four characters.
			while (((string)code).Length < 4)
			{
				code = string.Concat(new object[]
				{
					code as string,
					'0'
				});
			}
			return (string)code;
		}
	}
}

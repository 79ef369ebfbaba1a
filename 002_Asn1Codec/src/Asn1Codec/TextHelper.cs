using System;
using System.Collections.Specialized;
using Microsoft.Win32;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed partial class TextHelper
	{
		/// <summary>
		/// The token is the hash with 6 passed as the round count argument.
		/// </summary>
		public static string ComputeToken(SessionBase c)
		{
			System.IComparable<string> d = ComputeHash(c, 6);
			return (object)d as string;
		}

		/// <summary>
		/// Mixes a value from ArrayCopier2.x with the session's hash code and a fresh object's hash
		/// code, so two calls for the same session normally differ. The ASCII text is then passed
		/// through BufferHelper.x twice, with d and then with 8, before BufferHelper.Uk.
		/// </summary>
		public static string ComputeHash(SessionBase c, int d)
		{
			long e = ArrayCopier2.x() + RdnSequenceElement.GetHashCodeOf<object>(c, 761, 677) + RdnSequenceElement.GetHashCodeOf<object>(new object(), 32, 124);
			System.Array f = BufferHelper.ToAsciiBytes(MessageFormatter2.r<object, object, object>("", (object)RdnSequenceElement.GetHashCodeOf<object>(c, 466, 398), (object)e, 'Ȳ', 'Ȼ'));
			return BufferHelper.Uk(BufferHelper.x(8, BufferHelper.x(d, (byte[])f)));
		}

		/// <summary>
		/// When d contains "&lt;", it is cut to the text inside the angle
		/// brackets. If c has no "@", the domain from d, or d itself with "@" in front, is added to
		/// c unless c already contains it.
		/// </summary>
		public static string NormalizeMailAddress(string c, string d)
		{
			int e = StringIndexer.N<string, string>(d, "<", 902, 1014) + 1;
			if (e > 0)
			{
				int f = XmlNamespaceDeclaration.E(d, ">", e, 745, 657);
				if (f > e)
				{
					d = BufferHelper.o(d, e, f);
				}
				else
				{
					d = BufferHelper.Substring2(d, e);
				}
			}
			if (StringIndexer.N<string, string>(c, "@", 601, 553) < 0)
			{
				int h = StringIndexer.N<string, string>(d, "@", 174, 222);
				if (h > 0)
				{
					d = BufferHelper.Substring2(d, h);
				}
				else
				{
					d = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("@", d, 264, 'ı');
				}
				if (StringIndexer.N<string, string>(c, d, 31, 111) < 0)
				{
					c += d;
				}
			}
			return c;
		}
		
		
		public TextHelper()
		{
		}
		
		internal static void SetRowValue<T0, T1, T2>(T2 c, T0 d, T1 e, char f, int h) where T0 : class where T2 : System.Data.DataRow
		{
			c[(string)(object)d] = e;
		}
	}
}

/*
 * Holds a name, kept in an EdY.SharedText, and a text value that can be replaced or grown piece by
 * piece.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using MelmeTro.AppOps;
using MelmeTro.OdataOps;
using System.Web;

namespace kwo170n
{
	internal sealed class RLj : Asn1Codec.KeyBase
	{
		private EdY.SharedText key;

		private string text;

		public RLj()
			: this("", "")
		{
		}

		public RLj(string name, string value)
		{
			key = new EdY.SharedText();
			key.F = "";
			text = "";
			key.F = name;
			text = value;
		}

		public void T(string name)
		{
			key.F = name;
		}

		public string T()
		{
			return (string)key.F;
		}

		public void f(string value)
		{
			text = value;
		}

		public string v()
		{
			return text;
		}

		/// <summary>
		/// Adds one space before value unless the text is still empty, so the first word gets no
		/// leading space.
		/// </summary>
		public void Q(string value)
		{
			if (text.Length > 0)
			{
				text = text + " ";
			}
			text += value;
		}

		/// <summary>
		/// Works like Q, except the space is added only when separate is true.
		/// </summary>
		public void r(string value, bool separate)
		{
			if (text.Length > 0 && separate)
			{
				text = text + " ";
			}
			text += value;
		}

		public bool w(string name)
		{
			return TextByteUtil.Be(name, (string)key.F);
		}
	}
}

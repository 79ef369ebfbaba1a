/*
 * Pulls the text content out of a markup fragment. v wraps the input in an xmlInput root, parses
 * it with this object as both callback and state, and joins every text piece that lk receives. If
 * parsing throws, v returns the input unchanged. buffer is cleared on each call so results do not
 * carry over.
 */
using System;
namespace kwo170n
{
	internal sealed class ngH : vM
	{
		public string v(string b)
		{
			this.buffer.F = "";
			try
			{
				vY parser = new vY(this, this);
				parser.aa("<xmlInput>" + b + "</xmlInput>");
			}
			catch (Exception)
			{
				this.buffer.F = b;
			}
			return this.buffer.F;
		}

		public void lk(string b)
		{
			this.buffer.F = this.buffer.F + b;
		}

		public void lt(string b)
		{
		}

		public void l(string b, string c, string e, bool f)
		{
		}

		public void lU(string b)
		{
		}

		public void R(int b, string c)
		{
		}

		public void Y(string b, string[] c)
		{
		}

		public void lW(string b)
		{
		}

		public void lp(string b)
		{
		}

		public void ln(string b)
		{
		}

		public void k(string b, string c)
		{
		}

		public void x(string b, string c, string e, bool f)
		{
		}

		public void t(string b, string c)
		{
		}

		public ngH()
		{
			this.buffer = new EdY.SharedText();
			this.buffer.F = "";
		}

		private EdY.SharedText buffer;
	}
}

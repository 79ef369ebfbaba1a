/*
 * Output sink over a Stream: the path constructor opens the file in append mode, creating it when
 * absent, and the other constructor takes a stream as given. Writes pass the stream to
 * PrivateKeyAlgorithmIdentifier.p, and Wk passes it to Fdn.i. The capability checks answer false
 * except Wc, reads and Wt return -1, and the positioning calls do nothing.
 */
using System.IO;
using EvdeFen;

namespace kwo170n
{
	internal class nYH : nja
	{
		private dbops.EVDEFENDriverDataAccess.T _output = new dbops.EVDEFENDriverDataAccess.T();
		public nYH(string b)
		{
			_output.eaw = new System.IO.FileStream(b, FileMode.Append);
		}

		public nYH(Stream b)
		{
			_output.eaw = b;
		}

		public bool Wx()
		{
			bool result = false;
			return result;
		}

		public bool We()
		{
			bool result = false;
			return result;
		}

		public bool Wc()
		{
			bool result = true;
			return result;
		}

		public bool WI()
		{
			bool result = false;
			return result;
		}

		public bool WR()
		{
			bool result = false;
			return result;
		}

		public void eb(long b, nBn c)
		{
// Nothing.
		}

		public int UW(byte[] b)
		{
			int result = -1;
			return result;
		}

		public int xe(byte[] b, int c, int e)
		{
			int result = -1;
			return result;
		}

		/// <summary>
		/// Writes the whole array by delegating to xc with offset 0.
		/// </summary>
		public void Up(byte[] b)
		{
			xc(b, 0, b.Length);
		}

		public void xc(byte[] b, int c, int e)
		{
			PrivateKeyAlgorithmIdentifier.p<Stream>(_output.eaw, b, c, e, 402, 394);
		}

		public void Un(long b)
		{
// Nothing.
		}

		public void Uo(long b)
		{
// Nothing.
		}

		public void Uq(int b)
		{
// Nothing.
		}

		public void WY()
		{
// Nothing.
		}

		public void Wk()
		{
			Fdn.i<Stream>(_output.eaw, 100, 101);
		}

		public long Wt()
		{
			long result = -1L;
			return result;
		}
	}
}

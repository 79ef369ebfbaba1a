/*
 * Wraps a Stream for reading and keeps its own position counter, which reads advance, relative
 * moves shift and seeks reset. The file-name and block-size constructors open the file with
 * FileMode.Open, and the block size is int.MaxValue when none is given. eb, Un, Uo and Uq each
 * change the counter along with the stream. Up and xc take a buffer and do nothing, and the four
 * flag methods return fixed values.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace kwo170n
{
	/// <summary>
	/// Summary description for StreamReader.
	/// </summary>
	internal class njQ : nja
	{
		protected internal System.IO.Stream oStream;  // Underlying stream object we're wrapping

		protected internal int blockSize;   // Block size

		protected internal long position = 0; // Current position in the stream

		public njQ(string FileName) 
		{
			Initialize(new System.IO.FileStream(FileName, System.IO.FileMode.Open), int.MaxValue);
		}
		public njQ(string FileName, int BlockSize) 
		{
			Initialize(new System.IO.FileStream(FileName, System.IO.FileMode.Open), BlockSize);
		}


		public njQ(System.IO.Stream _oStream) 
		{ 
			Initialize(_oStream, int.MaxValue); 
		}

		public njQ(System.IO.Stream _oStream, int _blockSize) 
		{ 
			Initialize(_oStream, _blockSize); 
		}

		private void Initialize(System.IO.Stream _oStream, int _blockSize) 
		{
			oStream = _oStream;

			this.blockSize = _blockSize;
		}

		public bool Wx() 
		{
			return RZS.T<System.IO.Stream>(oStream, 534, 'Ȥ');
		}

		public bool We() 
		{
			return true;
		}

		public bool Wc() 
		{
			return false;
		}

		public bool WI() 
		{
			return true;
		}

		public bool WR() 
		{
			return true;
		}

		/// <summary>
		/// Seeking is allowed only while Wx is true, otherwise IOException is thrown. nBn.p, nBn.i
		/// and nBn.Q map to Current, Begin and End, and position takes the absolute offset that
		/// Seek returns; any other mode changes nothing.
		/// </summary>
		public void eb(long offset, nBn mode) 
		{
			if (Wx()) 
			{
				switch (mode) 
				{
					case nBn.p:
						position = oStream.Seek(offset, System.IO.SeekOrigin.Current);
						break;
					case nBn.i:
						position = oStream.Seek(offset, System.IO.SeekOrigin.Begin);
						break;
					case nBn.Q:
						position = oStream.Seek(offset, System.IO.SeekOrigin.End);
						break;
				}
			}
			else 
			{
				throw new System.IO.IOException("Seek/reset is not supported.");
			}
		}


		public int UW(byte[] buffer) 
		{
			int retVal = M.y<System.IO.Stream>(oStream, buffer, buffer.Length, 0, 'ɚ', 535);
			// A -1 result adds nothing, so reading 512 bytes at position 100 moves it to 612.
			position += (retVal == -1 ? 0 : System.Convert.ToInt64(retVal));
			return retVal;
		}

		public int xe(byte[] buffer, int count, int offset)
		{
			int retVal = M.y<System.IO.Stream>(oStream, buffer, count, offset, 'Ù', 148);
			position += (retVal == -1 ? 0 : System.Convert.ToInt64(retVal));
			return retVal;
		}


		public void Up(byte[] buffer) 
		{
		}


		public void xc(byte[] buffer, int offset, int length) 
		{
		}

		/// <summary>
		/// position is changed first, and the new absolute value is what goes to the stream call.
		/// </summary>
		public void Un(long delta) 
		{
			position += delta;
			MC.b<System.IO.Stream>(oStream, position, 'ͥ', 'ͽ');
		}

		public void Uo(long delta) 
		{
			position -= delta;
			MC.b<System.IO.Stream>(oStream, position, 'ː', 'ˈ');
		}


		/// <summary>
		/// Reaches the absolute offset delta through a relative step: at position 40, Uq(100) calls
		/// Un(60); at 100, Uq(40) calls Uo(60); equal values call Uo(0).
		/// </summary>
		public void Uq(int delta) 
		{
			if (delta > position)
			{
				Un(delta - position);
			}
			else 
			{
				Uo(position - delta);
			}
		}

		public void WY() 
		{
			Uq(0);
		}

		public void Wk() 
		{ 
			Fdn.i<System.IO.Stream>(oStream, 786, 787);
		}

		public long Wt() 
		{
			// The result is a value taken from the stream minus the bytes already counted in
			// position.
			long retVal = AtomDocument.r<System.IO.Stream>(oStream, 'ß', 255) - position;

			return retVal;
		}

		/// <summary>
		/// Field holder with no logic; its fields stay null or zero until something sets them.
		/// </summary>
		internal sealed class ReadState
		{
			internal string errStr;
			internal int numBytesRead;
			internal int length;
			internal int numBytesNeeded;
			internal string cs;
			internal int itemsRead;
			internal SymmetricAlgorithm encAlg;
			internal byte[] newKeyIV;

			internal ReadState()
			{
			}
		}
	}
}

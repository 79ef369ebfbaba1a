/*
 * Opens an existing archive file for updating: the constructor opens it through FHv, wraps G.K()
 * in an FHi writer and runs zs(). It then passes that writer the Zip64 flag and the entries in E,
 * so the central directory it writes keeps them. Other methods forward to W.
 */
using System;

namespace kwo170n
{
	
	internal sealed class FHB : FHj, FHQ
	{
		internal Rja v = null;
		
		internal FHi W;
		public FHB(string path, Fva settings, string encoding, IArchiveEvents owner):base(owner)
		{
			j = path;
			entryNameEncoding = encoding;
			
			if (!new RMM(path).i())
			{
				throw new System.IO.IOException("File " + path + " does not exist or has been deleted.");
			}
			
			// open file for reading and writing
			G = new FHv(path, "rw");
			
			// On a setup failure G.u() is tried, its own failure is ignored, and the original
			// exception is rethrown.
			try
			{
				v = G.K();
				W = new FHi(v, settings, encoding);
				
				zs();
				
				W.zn(base.isZip64Archive);
				W.f(base.E);
			}
			catch (System.Exception ex)
			{
				try
				{
					G.u();
				}
				catch (System.Exception)
				{
				}
				throw ex;
			}
		}
		public void zn(bool enabled)
		{
			W.zn(enabled);
		}
		public void zq(bool value)
		{
			W.zq(value);
		}
		public override void bF()
		{
			W.bF();
			base.bF();
		}
		public void  zo(FHp entry)
		{
			// A nonzero centralDirectoryOffset marks where new entries start; the file is moved there and the restore
			// point reset once, before the first entry is written.
			if (centralDirectoryOffset != 0L)
			{
				// Passing the offset to G, v and W.zd makes new entries start there; W.Q then
				// marks the point that E() restores.
				G.S(centralDirectoryOffset);
				v.X(centralDirectoryOffset);
				W.zd(centralDirectoryOffset);
				W.Q();
				centralDirectoryOffset = 0L;
			}
			W.zo(entry);
		}
		public void E()
		{
			W.u();
		}
		public void ck(byte[] buffer, int offset, int count)
		{
			W.ck(buffer, offset, count);
		}
		public void jY(int value)
		{
			W.jY(value);
		}
		public void zp(int value)
		{
			W.zp(value);
		}
		public void zn()
		{
			W.zn();
		}
		public void  zo()
		{
			W.zo();
		}
		public void zG(string comment)
		{
			W.zG(comment);
		}
		public void zd(long offset)
		{
			W.zd(offset);
		}
	}
}

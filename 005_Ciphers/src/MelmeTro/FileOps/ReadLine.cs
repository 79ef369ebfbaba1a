/*
 * Reads a file one byte at a time and emits one record per line. Each time the collected bytes end
 * with the encoded separator, the part before it is decoded, set as data with its line number, and
 * pushed. Whatever remains at the end of the stream becomes a final record even when empty, so a
 * file ending in a separator yields a trailing empty line.
 */
using MelmeTro;
using System;
using System.Text;
using System.IO;

namespace MelmeTro.FileOps
{
	public class ReadLine : MIRORELOperation
	{
		public string Info()
		{
			const string tmp = "<mirorel:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file' default='\n' /><input name=encoding desc='The encoding of the file.' default='UTF-8' /><output name=line desc='The line number of the file.'/><output name=data desc='The file data.'/></mirorel:info>";
			return tmp;
		}

		public void Exec(MIRORELContext ctx)
		{
			Ciphers.IFileService fs = (Ciphers.FileServiceRouter)ctx.GetService("file.service");
			string file;
			try
			{
				file = Ciphers.FileHelper.NormalizeText(ctx.MapPath(ctx.GetInput("file")), "utf-8");
			}
			catch (System.Exception e)
			{
				throw new MIRORELException("file:readLine", Ciphers.FileHelper.GetErrorMessage(e));
			}
			string name;		
			string separator = "\n";
			Ciphers.StreamWrapper rs = null;
			string encoding = "";

			try
			{
				name = fs.GetFileName(file);
				
				rs = (Ciphers.StreamWrapper)fs.Open(file, "r", false);
				separator = ctx.GetInput("separator");
				// A missing separator input falls back to a newline.
				if (separator == null)
				{
					separator = "\n";
				}
				encoding = Ciphers.OtherPrimeInfoList.FormatText(ctx.GetInput("encoding"), 820, 849);

				int val;
				int count = 1;
				byte[] a = new byte[1];
				byte[] b = new byte[0];
				// Reading one byte at a time means only the tail of the buffer needs testing after
				// each byte.
				while ((val = rs.Read(a)) != -1)
				{

					b = ConcateByteArray(b, a);
					int idx = IndexOfSeparator(b, separator, encoding);
					if (idx != -1)
					{
						ctx.SetOutput("data", Ciphers.FileHelper.DecodeBytes(SubByteArray(b, idx), encoding));
						ctx.SetOutput("line", count.ToString());
						ctx.PushItem("File read." ,"File data for " + name);
						// The buffer is cleared after each record, so the separator bytes never
						// reach the next line.
						b = new byte[0];
						count++;
					}
				}

				// Emits the leftover bytes, which carry the line number after the last full line.
				ctx.SetOutput("data", Ciphers.FileHelper.DecodeBytes(b, encoding));
				ctx.SetOutput("line", count.ToString());
				ctx.PushItem("File read.", "File data for " + name);

				
			}
			catch (IOException e)
			{
				throw new MIRORELException("file:read", Ciphers.FileHelper.GetErrorMessage(e));
			}
			finally
			{
				// Errors from closing are swallowed so they cannot replace an exception thrown in
				// the try block.
				try
				{
					if (rs != null)
					{
						rs.Flush();
						rs.Finish();
					}
				}
				catch
				{ }
			}
		}

		/// <summary>
		/// Returns the index where the separator starts when data ends with the separator's bytes
		/// in the given encoding, and -1 otherwise. It compares backwards from both ends; 5 bytes
		/// of data ending in a 1-byte separator give 4. Data shorter than the separator gives -1.
		/// </summary>
		private int IndexOfSeparator(byte[] data, string separator, string encoding)
		{

			System.Text.Encoding enc = System.Text.Encoding.GetEncoding(encoding);
		
			byte[] s = enc.GetBytes(separator);

			int i = -1;
			int j = 0;

			i = s.Length - 1;
			j = data.Length - 1;

			while (i >= 0 && j >= 0)
			{
				if (s[i] != data[j])
				{
					return -1;
				}
				i--;
				j--;
			}

			if (i == -1)
			{
				return j + 1;
			}

			if (j == -1)
			{
				return -1;
			}

			return -1;
		}

		/// <summary>
		/// Returns b1 followed by all of b2 in a new array.
		/// </summary>
		private byte[] ConcateByteArray(byte[] b1, byte[] b2)
		{
			byte[] b = new byte[b1.Length + b2.Length];
			for (int i = 0; i < b1.Length; i++)
			{
				b[i] = b1[i];
			}

			for (int i = b1.Length, j = 0; i < b.Length; i++, j++)
			{
				b[i] = b2[j];
			}

			return b;
		}

		/// <summary>
		/// Returns the first index bytes of b1, which drops the separator and everything after it.
		/// </summary>
		private byte[] SubByteArray(byte[] b1, int index)
		{
			byte[] b = new byte[index];
			for (int i = 0; i < b.Length; i++)
			{
				b[i] = b1[i];
			}

			return b;
		}

	}
}

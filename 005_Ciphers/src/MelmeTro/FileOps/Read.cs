/*
 * Reads a whole file into memory and sets it as the data output, decoded with the requested
 * encoding. The path is mapped and normalized, and the file service opens the file for reading.
 * Chunks are gathered with ConcatByteArray, and the stream is always closed in the finally block.
 */
using MelmeTro;
using System;
using System.IO;

namespace MelmeTro.FileOps
{
	public class Read : MIRORELOperation
	{
		public string Info()
		{
			const string tmp = @"<mirorel:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=encoding desc='The encoding of the file.' default='UTF-8' /><output name=data desc='The file data.'/></mirorel:info>";
			return tmp;
		}

		public void Exec(MIRORELContext ctx)
		{
			MIRORELFileService fs = (Ciphers.FileServiceRouter)ctx.GetService("file.service");
			string file;
			try
			{
				file = Ciphers.FileHelper.NormalizeText(ctx.MapPath(ctx.GetInput("file")), "utf-8");
			}
			catch (System.Exception e)
			{
				throw new MIRORELException("file:read", Ciphers.FileHelper.GetErrorMessage(e));
			}
			string name;
			string res = "";
			string encoding = null;
			Ciphers.StreamWrapper rs = null;
			

			try
			{
				name = fs.GetFileName(file);
				encoding = Ciphers.OtherPrimeInfoList.FormatText(ctx.GetInput("encoding"), 170, 207);

				rs = (Ciphers.StreamWrapper)fs.Open(file, "r", false);
				int val;
				byte[] b = new byte[0];
				byte[] a = new byte[2046];
				// Each pass appends only the val bytes just read, so a short final chunk adds no
				// stale bytes from the 2046-byte buffer.
				while ((val = rs.Read(a)) > -1)
				{
					b = ConcatByteArray(b, a, val);
				}

				res = Ciphers.FileHelper.DecodeBytes(b, encoding);
				rs.Flush();
			}
			catch (IOException e)
			{
				throw new MIRORELException("file:read", Ciphers.FileHelper.GetErrorMessage(e));
			}
			finally
			{
				if (rs != null)
				{
					rs.Finish();
				}
			}

			ctx.SetOutput("data", res);
			ctx.PushItem("File read.", "File data for " + name);
		}

		/// <summary>
		/// Returns a new array holding origin followed by the first length bytes of offset; origin
		/// of 3 bytes with length 2 gives 5 bytes. Each call copies everything read so far.
		/// </summary>
		private byte[] ConcatByteArray(byte[] origin, byte[] offset, int length)
		{
			byte[] b = new byte[origin.Length + length];
             
			for (int i = 0; i < origin.Length; i++)
			{
				b[i] = origin[i];
			}

			for (int i = origin.Length, j=0; j < length; j++,i++)
			{
				b[i] = offset[j];
			}


			return b;
		}
	}
}

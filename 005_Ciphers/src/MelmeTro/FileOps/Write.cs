/*
 * Writes the data input to a file through the file service, building an open-mode string from the
 * mode and force inputs. The path is mapped and normalized, and its file name is checked. The data
 * is then encoded to bytes and the stream is written, flushed and always closed. The outputs and a
 * log item are set last.
 */
using MelmeTro;
using System;
using System.IO;
namespace MelmeTro.FileOps
{
	public class Write : MIRORELOperation
	{
		public string Info()
		{
			const string tmp = @"<mirorel:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></mirorel:info>";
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
				throw new MIRORELException("file:write", Ciphers.FileHelper.GetErrorMessage(e));
			}
			string name;
			try
			{
				name = fs.GetFileName(file);
			}
			catch (IOException e)
			{
				throw new MIRORELException("file:write", Ciphers.FileHelper.GetErrorMessage(e));
			}
			string m = ctx.GetInput("mode");
			m = (m == null) ? "" : m;

			bool overwrite = false;
			// Only an exact lowercase truncate sets overwrite, and only an exact append adds a
			// plus sign. Any other mode, including none, leaves both false and opens with w.
			if (m.Equals("truncate"))
			{
				overwrite = true;
			}

			bool append = m.Equals("append") ? true : false;

			bool v = Ciphers.LegacyBlockCipher.ParseBooleanArg(ctx.GetInput("force"), 83, 'd');

			string data = ctx.GetInput("data");
			string encoding = Ciphers.OtherPrimeInfoList.FormatText(ctx.GetInput("encoding"), 901, 992);

			// Mode append with force true gives w+f; mode truncate with force false gives w with
			// overwrite true.
			string mode = "w";
			if (append) mode += "+";
			if (v) mode += "f";

			// Null, empty and "." names are rejected before anything is opened.
			if (name == null || name.Equals("") || name.Equals("."))
			{
				Ciphers.FileHelper.ThrowError("The file name specified \"" + name + "\" is not a valid file name.");
			}
			

			try
			{
				byte[] bdata = Ciphers.CacheKeywordHandler.GetEncodedBytes(Ciphers.SecureRandom.GetEncodingByName(encoding, '\u01BE', 473), data, 982, 1014);

				Ciphers.StreamWrapper dos = (Ciphers.StreamWrapper)fs.OpenWrite(file, mode, overwrite);
				try
				{
					dos.Write(bdata);
					dos.Flush();
				}
				finally
				{
					dos.Finish();
				}
			}
			catch(IOException e)
			{
				Ciphers.FileHelper.RethrowAsMirorelError(e, "Unable to write data to \"" + file + "\". Error: " + Ciphers.FileHelper.GetErrorMessage(e)  +".");
			}

			ctx.SetOutput("file", file);
			// cdate is the time of this call and is not read back from the file.
			ctx.SetOutput("cdate", Ciphers.FileHelper.GetTimestamp());
			ctx.PushItem("File write.", "File \"" + file + "\" was created on " + Ciphers.FileHelper.GetTimestamp() + ".");
		}
	}
}

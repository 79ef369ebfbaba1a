/*
 * Writes uploaded content to a mapped path, taking it either straight from the current request
 * body or from the data input. The file is opened for writing before the source is chosen, so the
 * target is opened even when the data input later proves empty. The finally block flushes the
 * stream, ignores IOException from the flush, and always runs Finish.
 */
using MelmeTro;
using System;
using System.Text;
using System.IO;

namespace MelmeTro.FileOps
{
	public class Receive : MIRORELOperation
	{
		#region MIRORELOperation Members

		public string Info()
		{
			const string tmp = @"<mirorel:info desc='Receives a file from the request.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name='File' desc='The name of the file being received.' required='true' /><input name='Data' desc='The file contents.  This input must be the last field in the form.' /><input name='Encoding' desc='The transfer encoding of the data.' values='None,Base64' /><input name='ReadFromRequest' desc='When set to true, the file contents will be read directly from the body contents of the HTTP Post.' values='true,false' def='false'/><output name='File' desc='The full path of the file written.'/></mirorel:info>";
			return tmp;
		}

		public void Exec(MIRORELContext ctx)
		{
			MIRORELFileService fs = (Ciphers.FileServiceRouter)ctx.GetService("file.service");
			string file = ctx.MapPath(ctx.GetInput("File"));
			Ciphers.StreamWrapper rs = null;
			try
			{

				rs = (Ciphers.StreamWrapper)fs.OpenWrite(file, "w", true);

				Ciphers.IServiceHost host = Ciphers.ConfigurationStore.GetCurrent();
				Ciphers.RequestReader request = host.GetRequest();

				string b = ctx.GetInput("ReadFromRequest");

				// Only the text true, in any case, turns on request streaming; null or any other
				// value uses the data input.
				if (b != null && b.ToLower().Equals("true"))
				{
					Ciphers.StreamWrapper input = request.GetRequestStream();
					byte[] data = new byte[65536];
					int bytesRead;
					// Copies 64 KiB blocks until ReadBlock returns 0 or less, and each write uses
					// only the bytes read in that pass.
					while ((bytesRead = input.ReadBlock(data, 0, data.Length)) > 0)
						rs.WriteRange(data, 0, bytesRead);

				}
				else
				{

					string data = ctx.GetInput("data");
					// Null and empty data are both rejected.
					if (data == null || data.Length == 0)
					{
						throw new MIRORELException("file:Receive", "File contents must be specified.");
					}
					byte[] tmp = Ciphers.CacheKeywordHandler.GetEncodedBytes(Ciphers.ProtocolCodes.SelectEncoding('\u02F3', 721), data, 467, 499);

					string encoding = ctx.GetInput("encoding");
					// The text is first turned into bytes, and those bytes go through
					// StringUtil.DecodeBytes only when the encoding input is base64, in any case.
					if (encoding != null && encoding.ToLower().Equals("base64"))
					{
						tmp = Ciphers.StringUtil.DecodeBytes(tmp);
					}

					rs.WriteRange(tmp, 0, tmp.Length);

				}



				// Outputs are set only after the content has been written without error.
				ctx.SetOutput("file", file);
				ctx.PushItem("Receive file.", "File \"" + file + "\" was uploaded.");
			}
			catch (IOException e)
			{
				throw new MIRORELException("file:Receive", "Unable to write data to \"" + file + "\". Error: " + Ciphers.Cipher64Algorithm.GetExceptionMessage(e, '\u0293', 711) + ".");
			}
			finally
			{
				if (rs != null)
				{
					try
					{
						rs.Flush();
					}
					catch (IOException)
					{ }
					finally
					{
						rs.Finish();
					}
				}
			}
		}

		#endregion
	}
}

/*
 * Encodes the data input with the requested encoding, writes it to a file through the file
 * service, and reports the path and a timestamp to the context. The mode string passed to the
 * service is built from the inputs: "w", then "+" for append, then "f" for force.
 */
namespace SqlFunctions
{
	using System;

	internal class FileCreateOperation : Definition
	{
		private bool force = false;

		public string GetInfoXml()
		{
			string d = "<mirorel:info desc='Creates a text file, and optionally writes to it.'>" + "<ns prefix='file' name='http://ns.example/ns?FileOps/2.0'/>" + "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>" + "<input name=file desc='The name of the file to be created.' required=true/>" + "<input name=data desc='The data to be written in the file.' default=''/>" + "<input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/>" + "<input name=encoding desc='The encoding of the file.' default='UTF-8' />" + "<output name=file desc='The full path of the file created.'/>" + "<output name=cdate desc='The creation date of the file.'/>" + "</mirorel:info>";
			return d;
		}

		public void Execute(ElementFactory context)
		{
			string path;
			try
			{
				path = FileHelper.Transcode(context.pT(context.pN("file")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new NamedException("file:create", FileHelper.GetMessage(ex));
			}

			FileService service = (FileServiceRouter) context.pd("file.service");
			string fileName;
			try
			{
				fileName = service.GetFileName(path);
			}
			catch (System.IO.IOException ex)
			{
				throw new NamedException("file:create", FileHelper.GetMessage(ex));
			}

			this.force = ValueParser.B(context.pN("force"));

			// Only the name part is checked: a null, empty or "." name is rejected before anything
			// is opened.
			if (fileName == null || fileName.Equals("") || fileName.Equals("."))
			{
				FileHelper.ThrowError("The file name specified \"" + fileName + "\" is not a valid file name.");
			}

			string data = context.pN("data");
			string inp = context.pN("mode");
			// The encoding name is upper-cased and passed to Encoding.GetEncoding, which matches
			// names without regard to case.
			string encoding = context.pN("encoding").ToUpper();

			if (inp == null)
			{
				inp = "";
			}

			// Any mode other than "truncate" or "append", including a missing one, leaves both
			// flags false and gives plain "w" with the truncate flag off. For example, append with
			// force gives "w+f".
			bool truncate = false;
			if (inp.Equals("truncate"))
			{
				truncate = true;
			}
			bool append = inp.Equals("append");

			string mode = "w";
			if (append)
			{
				mode += "+";
			}
			if (this.force)
			{
				mode += "f";
			}

			/* write the data out */
			try
			{
				// The whole data string is encoded in memory and written in one call; only
				// IOExceptions become the unable-to-write error.
				byte[] sdataBytes = System.Text.Encoding.GetEncoding(encoding).GetBytes(data);
				StreamWrapper os = (StreamWrapper) service.OpenWriteStream(path, mode, truncate);

				os.Write(sdataBytes);
				os.Close();
			}
			catch (System.IO.IOException ex)
			{
				FileHelper.ThrowError("Unable to write data to \"" + path + "\". Error: " + FileHelper.GetMessage(ex) + ".");
			}
			context.HH("file", path);
			// The reported creation date is the time of this call, not a date read from the file.
			context.HH("cdate", FileHelper.GetTimestamp());
			context.Hr("File creation.", "File \"" + path + "\" was created on " + FileHelper.GetTimestamp() + ".");
		}
	}
}

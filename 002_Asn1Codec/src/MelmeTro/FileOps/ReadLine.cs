/*
 * Reads, receives and writes files for MIRORELOperation steps, each class pairing a fixed Info
 * descriptor with an Exec that works through the MIRORELContext. All three get a FileServiceRouter
 * from the context's "file.service" and cast it to a concrete file service to open streams.
 * ReadLine and Write build the target name by mapping the "file" input to a path and reading that
 * file's text as UTF-8. ReadLine then streams bytes and pushes one context item per
 * separator-delimited line. Receive copies either the raw request body or a form value into a
 * mapped path, and Write encodes one string into a named file.
 */
using System;
using MelmeTro;
using System.IO;
using System.Text;
using Asn1Codec;

namespace MelmeTro.FileOps
{
	#region ReadLine
    /// <summary>
    /// Splits a file into separator-delimited records, pushing one context item per record with its
    /// data and line number.
    /// </summary>
    public class ReadLine: MIRORELOperation{ 
		/// <summary>
		/// Returns a fixed descriptor of the inputs (file, separator, encoding) and the outputs
		/// (line, data) that Exec uses.
		/// </summary>
		public String Info(){
                 return "<mirorel:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file' default='\n' /><input name=encoding desc='The encoding of the file.' default='UTF-8' /><output name=line desc='The line number of the file.'/><output name=data desc='The file data.'/></mirorel:info>";
				 }
		 public void Exec(MIRORELContext context){	 
                // The routed service resolves the display name and opens the stream that is read
                // below.
                FileServiceRouter fs = (FileServiceRouter)context.GetService("file.service");
                String fname = null;        
                try {                
                            // The "file" input is mapped to a path and that file's contents are
                            // read as UTF-8, so the name opened below is this text, not the mapped
                            // path.
                            fname = FileHelper.ReadTextFile(context.MapPath(context.GetInput("file")), "utf-8");

                }                
                catch (Exception e ){                
                            // Any failure while mapping or reading is reported under file:readLine
                            // before any stream exists, so the finally below has nothing to close.
                            throw new MIRORELException("file:readLine", FileHelper.GetErrorMessage(e)) ;
                }

		   	// Declared outside the try so that the finally block can close it whatever happens
		   	// inside.
		   	OutputStream filestream = null;      
                try{                
                String file = ((FileService)fs).GetFileName(fname);
                String separator = "\n";
                filestream = (OutputStream)((FileService)fs).Open(fname, "r", false);
                // The separator in effect is the value of the separator input, and get_index
                // encodes it with the chosen encoding on every call.
                separator = context.GetInput("separator");
                String encoding = (String)unauth_rst.NormalizeName(context.GetInput("encoding"), 271, 345);
                // Numbering starts at 1 and rises after each emitted record, so the final item
                // carries the number of the last record.
                int linecount = 1; // Line count

                // Bytes are read one at a time into read and collected in bytes until they end
                // with the encoded separator.
                byte[] read = new byte[1];
                byte[] bytes = new byte[0];


                // A Read result of -1 ends the loop; each pass appends one byte and tests whether
                // the collected bytes now end with the separator.
                while (filestream.Read(read) != -1)
                {        
                    //Copy    
                    bytes = add_arrays (bytes, read) ;        
                            // get_index returns the number of bytes before a trailing separator,
                            // or -1 while the separator is not yet complete.
                            int index = get_index (bytes, separator, encoding);        
                            if (index != -1)        
                            {                    
                                // The record is decoded without its separator bytes; for "ab\n"
                                // with separator "\n", index is 2 and the data is "ab".
                                context.SetOutput("data",         
                                                                FileHelper.DecodeBytes(take_arrays (bytes,index), encoding));            
                                context.SetOutput("line", linecount.ToString ()); //linecount            
                                context.PushItem("File read.", "File data for " + file );            
                                // Resetting to an empty array drops the separator bytes, so the
                                // next record starts clean.
                                bytes = new byte[0];                        
                                linecount++;//Increment Count        
                }    
                }    
                // Whatever remains after end of stream is pushed as the last record, even when
                // empty, so a file ending in a separator yields a final item with empty data.
                context.SetOutput("data", FileHelper.DecodeBytes(bytes, encoding));    
                context.SetOutput("line", linecount.ToString ());    
                context.PushItem("File read.", "File data for " + file );
                }        
                catch (IOException e)        {                
                // Only IOException is converted here, under the code file:read; other exceptions
                // leave unchanged.
                throw new MIRORELException("file:read", FileHelper.GetErrorMessage (e));        
                    }        
                finally        {                
                    // Errors from Close are swallowed so they cannot replace an exception already
                    // thrown from the try block.
                    try{                
                            if (filestream != null)                    
                                    filestream.Close ();            
                        }                
                    catch (Exception){
                            //ignore it                  
                }        
                }    
                
		   }

                /// <summary>
                /// Compares the separator bytes with the tail of byte_array from the end backwards;
                /// for byte_array "ab\n" and separator "\n", i=0 and j=2 match, leaving i=-1, j=1,
                /// and it returns 2.
                /// </summary>
                int get_index (byte[] byte_array, string separator, String encoding)    
                {        
                    Encoding enc = Encoding.GetEncoding (encoding);        
                    byte[] sep = enc.GetBytes (separator);        
                    int i = -1; //index        
                    int j = 0;        
                    //check Till You Reach The End Of The sep        
                    i = sep.Length - 1;        
                    j = byte_array.Length - 1;        
                    while ((i >= 0) && (j >= 0))        
                    {                    
                            if (sep[i] != byte_array[j])                    
                                return -1;                
                            i--;                
                         j--;        
                    }        
                    // i reaching -1 means every separator byte matched, and j+1 is the count of
                    // bytes before it; an array shorter than the separator runs j out first and
                    // both other branches give -1.
                    if (i == -1)        
                    {                    
                        return (j + 1);        
                    }else        
                        if (j == -1)        
                        {                    
                            return -1;        
                        }        
                        else
                        {                    
                            return -1;        
                        }   
                }           
                

                
            /// <summary>
            /// Concatenates b1 then b2 into a new array; the second loop keeps using i from the
            /// first, so b2 lands directly after b1.
            /// </summary>
            private Byte[] add_arrays (Byte[] b1, byte[] b2)    
            {        
                Byte[] big_array = new byte[b1.Length + b2.Length];        
                int i;        
                for (i = 0; i < b1.Length; i++)        
                {                
                    big_array[i] = b1[i];        
                 }        
                for (int j =0 ; i < big_array.Length; j++)        
                {                
                big_array [i]=b2[j];                
                 i++;        
                }        
                return big_array;    
            }
                
            /// <summary>
            /// Copies the first eno bytes of b1; eno must lie between 0 and b1.Length or the copy
            /// throws IndexOutOfRangeException.
            /// </summary>
            private byte [] take_arrays (Byte[] b1, int eno)    

                {           

                Byte [] big_array1 = new byte[eno];      

                for (int i = 0; i < big_array1.Length; i++)        
                {                
                    big_array1[i] = b1[i];        
                }        
                return big_array1;    
                }

    }
		
		#endregion

		#region Receive
		/// <summary>
		/// Writes content from the current HTTP request into a file at a mapped path and reports
		/// that path as output.
		/// </summary>
		public class Receive : MIRORELOperation{
				public String Info(){
					return "<mirorel:info desc='Receives a file from the request.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name='File' desc='The name of the file being received.' required='true' /><input name='Data' desc='The file contents.  This input must be the last field in the form.' /><input name='Encoding' desc='The transfer encoding of the data.' values='None,Base64' /><input name='ReadFromRequest' desc='When set to true, the file contents will be read directly from the body contents of the HTTP Post.' values='true,false' def='false'/><output name='File' desc='The full path of the file written.'/></mirorel:info>";
				}

				public void Exec(MIRORELContext context){
					FileServiceRouter fs = (FileServiceRouter)context.GetService("file.service");
					OutputStream os = null;
					// The mapped path is used both to open the stream and as the "file" output.
					String fileOut = context.MapPath(context.GetInput("File"));
                     
                    try
                    {
                        // Open the outstream
                        os = (OutputStream)((MIRORELFileService)fs).OpenWrite(fileOut, "w", true);

                        // Get the current request
                        WebContext webContext = ContextHolder.GetCurrent();
                        HttpRequestWrapper request = webContext.GetRequest();

                        // Decode and write the contents
                        String readFromRequest = context.GetInput("ReadFromRequest");
                        // The raw body is used only when ReadFromRequest equals "true" by
                        // ByteConverter.EqualsOrdinalIgnoreCase; null or any other value takes the
                        // form-data branch.
                        if (readFromRequest != null && ByteConverter.EqualsOrdinalIgnoreCase(readFromRequest, "true"))
                        {
                            // The file is being uploaded and will be read directly from the request body.
                            OutputStream ins = request.GetRequestEncoding();
                            // Copies in 64 KiB chunks until Read returns zero or less, writing
                            // only the ReadBytes actually filled each pass.
                            byte[]TempBuffer = new byte[65536];

                            while (true)
                            {
                                int ReadBytes = ins.Read(TempBuffer, 0, TempBuffer.Length);
                                if (ReadBytes <= 0)
                                    break;

                                os.Write(TempBuffer, 0, ReadBytes);
                            }
                        }
                        else
                        {
                            // The file is in the request parameters, optionally base64 encoded.
                            Object data = context.GetInput("data");
                            // A null or empty data value is rejected before anything is written.
                            if (data == null || ((String)data).Length == 0)
                            {
                                throw new MIRORELException("file:Receive", "File contents must be specified.");
                            }

                            // The string is turned into UTF-8 bytes; when base64 is requested
                            // those bytes are replaced by the result of Utilities2.ToBytesValue,
                            // otherwise written as they are.
                            byte[] buf = System.Text.Encoding.UTF8.GetBytes((String)data);
                            Object encoding = context.GetInput("encoding");
                            // The comparison lowercases the input, so "Base64" matches; a
                            // non-string encoding input is ignored.
                            if (encoding is String && ((String)encoding).ToLower().Equals("base64"))
                            {
                                buf = Utilities2.ToBytesValue(buf);
                            }

                            os.Write(buf, 0, buf.Length);
                        }

                        // The "file" output holds the mapped path, not the raw input name.
                        context.SetOutput("file", fileOut);
                        context.PushItem("Receive file.", "File \"" + fileOut + "\" was uploaded.");
                    }
                    catch (System.IO.IOException e)
                    {
						// An IOException is rethrown with the path and its message under the code
						// file:Receive.
						throw new MIRORELException("file:Receive", "Unable to write data to \"" + fileOut + "\". Error: " + e.Message + ".");
                    }
                    finally
                    {
                        // The stream is closed on every path, and a failing Close is ignored.
                        if (os != null)
                        {
                            try
                            {
                                os.Close();
                            }
                            catch (IOException)
                            {
                            }
                        }
                    }
				}

    }
		#endregion

        #region "Write"
        /// <summary>
        /// Encodes one string input and writes it to the file named by the "file" input, creating
        /// directories when force is set.
        /// </summary>
        public class Write: MIRORELOperation
        {
            public String Info()
            {
                return "<mirorel:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></mirorel:info>";
            }

            public void Exec(MIRORELContext context)
            {
                FileServiceRouter fs = (FileServiceRouter)context.GetService("file.service");
                string fname = null;
                try
                {
                    // As in ReadLine, the name used for opening is the UTF-8 text of the mapped
                    // file, and any failure becomes file:write.
                    fname = FileHelper.ReadTextFile(context.MapPath(context.GetInput("file")), "utf-8");
                }
                catch (Exception e)
                {
                    throw new MIRORELException("file:write", FileHelper.GetErrorMessage(e));
                }

                string file;
                try
                {
					// The GetFileName result is used only by the name check below; opening and the
					// outputs use fname.
					file = ((MIRORELFileService)fs).GetFileName(fname);                    
                }
                catch (IOException e)
                {
                    throw new MIRORELException("file:write", FileHelper.GetErrorMessage(e));
                }

                // A mode input that is not a string counts as empty.
                Object mode2 = context.GetInput("mode");
                if (!(mode2 is string))
                    mode2 = "";

                bool truncate = false;
                // truncate is true only for exactly "truncate" and append only for "append"; a
                // missing or other mode leaves both false, giving plain "w" without truncation.
                if (mode2.ToString().Equals("truncate"))
                    truncate = true;

                bool append = mode2.ToString().Equals("append");

                // force is parsed by execmodel.SelectStatement.ParseBoolFlag from the force input.
                bool force = execmodel.SelectStatement.ParseBoolFlag(context.GetInput("force"), '˜', 744);

                Object data = context.GetInput("data");
                string encoding = (string)unauth_rst.NormalizeName(context.GetInput("encoding"), 618, 572);
                // The mode string grows by flags: append and force give "w+f", while truncate
                // without force stays "w" with the truncate argument true.
                string mode = "w";
                if (append)
                    mode = mode + "+";

                if (force)
                    mode = mode + "f";

                // A null, empty or "." name from GetFileName is rejected before any stream is
                // opened.
                if (file == null || file.Equals("") || file.Equals("."))
                {
                    FileHelper.ThrowError("The file name specified \"" + file + "\" is not a valid file name.");
                }

                try
                {
                    // Encoding happens before the open, so an unknown encoding name
                    // (ArgumentException) or a non-string or null data value fails first; none of
                    // these is an IOException, so they pass the catch below.
                    byte[] inbuf = Encoding.GetEncoding(encoding).GetBytes((string)data);
                    OutputStream fop = (OutputStream)((MIRORELFileService)fs).OpenWrite(fname, mode, truncate);
                    try
                    {
                        fop.Write(inbuf);
                    }
                    finally
                    {
                        // The inner finally closes the stream even when Write throws, before the
                        // outer catch sees the error.
                        fop.Close();
                    }
                }               
                catch (IOException e)
                {
                    // IOExceptions from opening or writing are passed to FileHelper.ThrowWrapped
                    // with the file name and message.
                    FileHelper.ThrowWrapped(e, "Unable to write data to \"" + fname + "\". Error: " + FileHelper.GetErrorMessage(e) + ".");
                }

                context.SetOutput("file", fname);
                // cdate is the timestamp taken when writing finishes, not a date read from the
                // file.
                context.SetOutput("cdate", FileHelper.CurrentTimestamp());
                context.PushItem("File write.", "File \"" + fname + "\" was created on " + FileHelper.CurrentTimestamp() + ".");
            }
        }
        #endregion
}

/*
 * Reads a whole file through the file service and emits its text as a single data output. Execute
 * decodes the path, opens a read stream and appends each chunk returned by ReadBuffer to a growing
 * byte array through Append. It then converts the collected bytes with the requested encoding
 * through FileHelper.X. A finally block closes the stream whether or not the read succeeds.
 */
using System;
using System.IO;

namespace SqlFunctions
{
    /// <summary>
    /// Reads a text file and pushes the data out.
    /// Inputs: file and encoding. Output: data.
    /// </summary>
    internal class FileRead : Definition
    {
        public string GetDescription()
        {
            string description = "<mirorel:info desc='Reads a text file and pushes the data out.'>" + "<ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/>" + "<input name=file desc='The name of the file to read.' required=true/>" + "<input name=encoding desc='The encoding of the file.' default='UTF-8' />" + "<output name=data desc='The file data.'/>" + "</mirorel:info>";
            return description;
        }

        public void Execute(ElementFactory request)
        {
            FileService fileService = (FileServiceRouter)request.pd("file.service");

            string path;
            try
            {
                path = FileHelper.y(request.pT(request.pN("file")), "utf-8");
            }
            catch (System.Exception ex)
            {
                throw new NamedException("file:read", FileHelper.u(ex));
            }

            string fileName;

            string data = "";
            string encoding = null;
            StreamWrapper stream = null;

            try
            {
                fileName = fileService.GetFileName(path);
                // The encoding name is upper-cased before it reaches FileHelper.X.
                encoding = request.pN("encoding").ToUpper();

                stream = (StreamWrapper)fileService.OpenRead(path, "r", false);
                byte[] buf = new byte[0];
                byte[] read = new byte[2046];
                int len;

                // Reading stops only when ReadBuffer returns a negative count; a return of zero
                // appends nothing and the loop goes on.
                while ((len = stream.ReadBuffer(read)) > -1)
                {
                    buf = Append(buf, read, len);
                }

                data = FileHelper.X(buf, encoding);
            }
            catch (IOException ex)
            {
                throw new NamedException("file:read", FileHelper.u(ex));
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
            request.HH("data", data);
            request.Hr("File read.", "File data for " + fileName);
        }

        /// <summary>
        /// Returns a new array holding buffer followed by the first count bytes of chunk, without
        /// changing either input. Example: a 3-byte buffer and count 2 give a 5-byte result, with
        /// chunk[0] and chunk[1] at positions 3 and 4. Each call copies everything read so far.
        /// </summary>
        private byte[] Append(byte[] buffer, byte[] chunk, int count)
        {
            byte[] result = new byte[buffer.Length + count];
            for (int index = 0; index < buffer.Length; index++)
                result[index] = buffer[index];
            for (int index = buffer.Length, c = 0; c < count; c++, index++)
                result[index] = chunk[c];
            byte[] ret = result;
            return ret;
        }
    }
}

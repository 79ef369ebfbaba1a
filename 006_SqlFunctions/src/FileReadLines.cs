/*
 * Splits a file into separator-delimited lines and emits one row for each line, numbered from 1.
 * Execute reads the file one byte at a time, appends each byte to the current line buffer and asks
 * FindSeparator whether the buffer now ends with the separator in the chosen encoding. On a match,
 * the text before the separator is emitted and the buffer starts over. Whatever remains at the end
 * of the stream is emitted as a final line, even when it is empty. Any exception raised while
 * closing the stream in finally is ignored.
 */
using System;
using System.IO;
using System.Text;

namespace SqlFunctions
{
    /// <summary>
    /// Reads a text file and pushes its data out one separated line at a time.
    /// Inputs: file, separator and encoding. Outputs: line and data.
    /// </summary>
    internal class FileReadLines : Definition
    {
        public string GetDescription()
        {
            string description = "<mirorel:info desc='Reads a text file and pushes the data out.'>" + "<ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/>" + "<input name=file desc='The name of the file to read.' required=true/>" + "<input name=separator desc='The separator of the file' default='\n' />" + "<input name=encoding desc='The encoding of the file.' default='UTF-8' />" + "<output name=line desc='The line number of the file.'/>" + "<output name=data desc='The file data.'/>" + "</mirorel:info>";
            return description;
        }

        public void Execute(ElementFactory request)
        {
            FileService2 fileService = (FileServiceRouter)request.pd("file.service");
            string path;
            try
            {
                path = FileHelper.y(request.pT(request.pN("file")), "utf-8");
            }
            catch (System.Exception ex)
            {
                throw new NamedException("file:readLine", FileHelper.u(ex));
            }
            string fileName;
            // The default "\n" is replaced by the separator input once the stream has been opened.
            string separator = "\n";
            StreamWrapper stream = null;
            string encoding = "";
            try
            {
                fileName = fileService.GetFileName(path);
                stream = (StreamWrapper)fileService.OpenRead(path, "r", false);
                separator = request.pN("separator");
                encoding = request.pN("encoding").ToUpper();
                int lineNumber = 1;
                int len;

                // With a one-byte buffer, the separator check runs after every byte, so a
                // multi-byte separator matches as soon as its last byte arrives.
                byte[] curByte = new byte[1];
                byte[] lineContent = new byte[0];
                while ((len = stream.ReadBuffer(curByte)) != -1)
                {
                    //collect bytes until the separator is found
                    lineContent = Concat(lineContent, curByte);
                    int separatorPosition = FindSeparator(lineContent, separator, encoding);
                    if (separatorPosition != -1)
                    {
                        // Truncate keeps only the bytes before the separator, so the separator
                        // itself never appears in data.
                        request.HH("data", FileHelper.X(Truncate(lineContent, separatorPosition), encoding));
                        request.HH("line", lineNumber.ToString());
                        request.Hr("File read.", "File data for " + fileName);
                        lineContent = new byte[0];
                        lineNumber++;
                    }
                }

                //push the remaining data as the last line
                request.HH("data", FileHelper.X(lineContent, encoding));
                // The last row uses the current lineNumber, so a file that ends with the separator
                // produces one extra row with empty data.
                request.HH("line", lineNumber.ToString());
                request.Hr("File read.", "File data for " + fileName);
            }
            catch (IOException ex)
            {
                throw new NamedException("file:read", FileHelper.u(ex));
            }
            finally
            {
                try
                {
                    if (stream != null)
                        stream.Close();
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// Compares the encoded separator with the end of content, walking both backwards. Returns
        /// the index where the separator starts when all its bytes match, and -1 on a mismatch or
        /// when content is shorter than the separator. Example: separator "\r\n" in a
        /// one-byte-per-character encoding against content "ab\r\n" matches at indexes 3 and 2,
        /// leaving contentIndex at 1, so 2 is returned. The encoding is looked up and the separator
        /// encoded again on every call.
        /// </summary>
        private int FindSeparator(byte[] content, string separator, string encoding)
        {
            System.Text.Encoding fileEncoding = System.Text.Encoding.GetEncoding(encoding);
            byte[] separatorBytes = fileEncoding.GetBytes(separator);
            int position;
            int separatorIndex = -1;
            int contentIndex = 0;

            for (separatorIndex = (separatorBytes.Length) - 1, contentIndex = content.Length - 1; separatorIndex >= 0 && contentIndex >= 0; separatorIndex--, contentIndex--)
            {
                if (separatorBytes[separatorIndex] != content[contentIndex])
                {
                    position = -1;
                    break;
                }
            }
            if (separatorIndex == -1)
                position = contentIndex + 1;
            else if (contentIndex == -1)
                position = -1;
            else
                position = -1;
            return position;
        }

        /// <summary>
        /// Returns a new array holding first followed by second; neither input is changed.
        /// </summary>
        private byte[] Concat(byte[] first, byte[] second)
        {
            byte[] result = new byte[first.Length + second.Length];
            int index;
            for (index = 0; index < first.Length; index++)
                result[index] = first[index];
            for (int secondIndex = 0; secondIndex < second.Length; secondIndex++, index++)
                result[index] = second[secondIndex];
            byte[] ret = result;
            return ret;
        }

        /// <summary>
        /// Copies the first length bytes of data into a new array. The length comes from
        /// FindSeparator, which never returns more than the size of data.
        /// </summary>
        private byte[] Truncate(byte[] data, int length)
        {
            byte[] result = new byte[length];
            int c;
            for (c = 0; c < length; c++)
            {
                result[c] = data[c];
            }
            byte[] ret = result;
            return ret;
        }
    }
}

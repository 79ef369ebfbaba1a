/*
 * Reads a whole file through the file service, publishes it decoded as a single "data" output, and
 * pushes one item naming the file. The path comes from the mapped input, read as a UTF-8 text
 * file. The file itself is read in chunks into a growing byte array. The bytes are decoded only
 * once all of them are in, using the encoding input.
 */
using Asn1Codec;
using MelmeTro;
using System;
using System.IO;
using System.Security.Cryptography;

namespace MelmeTro.FileOps
{
    public partial class Read : MIRORELOperation
    {
        #region MIRORELOperation Members

        public string Info()
        {
            return "<mirorel:info desc='Reads a text file and pushes the data out.'>" +
            "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
            "<input name=file desc='The name of the file to read.' required=true/>" +
            "<input name=encoding desc='The encoding of the file.' default='UTF-8' />" +
            "<output name=data desc='The file data.'/>" +
            "</mirorel:info>";
        }

        public void Exec(MIRORELContext context)
        {
            MIRORELFileService fileService = (FileServiceRouter)context.GetService("file.service");

            String file = null;
            try
            {
                file = FileHelper.ReadTextFile(context.MapPath(context.GetInput("file")), "utf-8");
            }
            catch(Exception e) 
            {
                throw new MIRORELException("file:read", FileHelper.GetErrorMessage(e));
            }

            String name = "";
            String data = "";
            OutputStream stream = null;
            try
            {
                name = fileService.GetFileName(file);
                String encoding = context.GetInput("encoding");
                // The file is opened for reading. Once the stream is assigned, the finally block
                // closes it on both success and failure.
                stream = (OutputStream)fileService.Open(file, "r", false);
                Byte[] bResultHolder = new Byte[0];
                Byte[] bData = new Byte[2046];

                Int32 readBytes;
                // Reading continues until Read returns -1; a zero-byte chunk adds nothing and the
                // loop goes on. Only the first readBytes bytes of the buffer are copied, because a
                // short final chunk leaves older bytes after them.
                while ((readBytes = stream.Read(bData)) > -1)
                {
                    bResultHolder = AddByteToArray(bResultHolder, bData, readBytes);
                }
                // Decoding the full array at once keeps intact any multi-byte character that spans
                // two chunks.
                data = FileHelper.DecodeBytes(bResultHolder, encoding);
            }
            catch (IOException e)
            {
                throw new MIRORELException("file:read", FileHelper.GetErrorMessage(e));
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            context.SetOutput("data", data);
            context.PushItem("File read.", "File data for " + name + "");
        }

        /// <summary>
        /// Returns a new array that holds all of bArray followed by the first cnt bytes of newByte.
        /// For a 3-byte array and cnt 2, the result has 5 bytes. Neither input is changed.
        /// </summary>
        private Byte[] AddByteToArray(Byte[] bArray, Byte[] newByte, Int32 cnt)
        {
            Byte[] newArray = new Byte[bArray.Length + cnt];
            for (Int32 i = 0; i < bArray.Length; ++i)
                newArray[i] = bArray[i];

            Int32 j = bArray.Length;
            for (Int32 i = 0; i < cnt; ++i)
                newArray[j++] = newByte[i];

            return newArray;
        }
        #endregion
    }
}

/*
 * Writes and deletes files under the base path Y given to the constructor, and turns any failure
 * into a MIRORELException tagged "publish". WriteFile derives a directory path and a file path
 * from Y through StringUtil calls, then writes the whole byte array through a FileAccessor used as
 * an OutputStream. Close does nothing, so there is no required order of calls.
 */
using System;
using System.IO;
using System.Security.Permissions;
using MelmeTro;
using MelmeTro.Formatters;


namespace Asn1Codec
{
    sealed partial class FileSystemWriter : IOutputPackage
    {
        //field
        private string Y = null;


        //Constructor
        public FileSystemWriter(string uri)
        {
            this.Y = uri;
        }

        public void EnsureDirectory()
        {
            if (StringUtil.aR(this.Y))
                throw new MIRORELException("publish", "The path for File System publish method should not be empty.");

            StringUtil.RR(this.Y);
        }

        public void Close()
        {
            //Do nothing
        }

        public void WriteFile(string relPath, string fileName, Byte[] data)
        {
            // Declared outside the try so the finally block can reach it; if anything throws
            // before the FileAccessor is created, it stays null and y is never called.
            object stream = null;
            try
            {
                string path = StringUtil.P(this.Y, relPath);
                StringUtil.RR(path);

                string filePath = StringUtil.P(path, fileName);
                StringUtil.RY(filePath);

                stream = new FileAccessor(filePath);
                (stream as OutputStream).A(data, 0, data.Length);
            }
            catch (Exception e)
            {
                // Every exception from the try is rewrapped here, with the original kept as the
                // inner exception.
                throw new MIRORELException("publish", "Error to write file to FileSystem: " + StringUtil.cP(e), e);
            }
            finally
            {
                if (stream as OutputStream != null)
                {
                    try
                    {
                        (stream as OutputStream).y();
                    }
                    catch (Exception) { }
                }
            }
        }

        public void DeleteFiles(string directory, string filePattern)
        {
            try
            {
                object folderPath = StringUtil.P(this.Y, directory);
                if (StringUtil.RB(folderPath as string))
                {
                    object subIndex = StringUtil.re(folderPath as string, filePattern);
                    // A null or empty result from re means nothing is deleted.
                    if (subIndex != null && ((subIndex as string[]).Length > 0))
                    {
                        foreach (var rel in (subIndex as string[]))
                        {
                            if (!StringUtil.aR(rel))
                            {
                                StringUtil.RY(rel);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new MIRORELException("publish", "Error to clean files in FileSystem: " + StringUtil.cP(ex), ex);
            }
        }
    }
}

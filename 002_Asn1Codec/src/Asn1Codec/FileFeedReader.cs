/*
 * Reads a feed file through the context's "file.service", decodes the whole content and passes it
 * to a FeedParser built on the same context. Parse errors and I/O failures are thrown as
 * MIRORELException. The explicit StoreBase members send Load to SetFileName and Execute to
 * ReadAndSend, so the path that is read is basePath followed by fileName.
 */
namespace Asn1Codec {
    using System;
    using System.IO;
    using MelmeTro;

    internal sealed class FileFeedReader : StoreBase {
        void StoreBase.Load(string name) { this.SetFileName(name); }
        void StoreBase.Execute(RequestContext c, bool is_default) { this.ReadAndSend(c, is_default); }
        private string fileName = "";
        private FeedParser parser = null;

        private string basePath = "";

        public FileFeedReader(string location) {
            basePath = location;
        }

        public FileFeedReader(string location, bool fileHasPrefix) {
            basePath = location;
        }

        public void SetFileName(string name) {
            fileName = name;
        }

        /// <summary>
        /// I/O failures are rethrown as mirorel:call with the full path. A parser error is thrown
        /// with the parser's own code and message. The file is closed in every case, and an
        /// IOException from closing is ignored.
        /// </summary>
        public void ReadAndSend(RequestContext c, bool is_default) {
            String location = basePath + fileName;
            Object file = null;

            try {
                byte[] tg = new byte[2048]; 
                int k = 0;
                object rfServ;

                rfServ = c.GetService("file.service");
                file = (OutputStream)((MIRORELFileService)rfServ).Open(location, "r", false);

                parser = new FeedParser(c);

                // The file is read in chunks of up to 2048 bytes. The chunks are collected, then the
                // whole content is decoded once and fed to the parser.
                MemoryStream collected = new MemoryStream();
                // Reading stops when j returns -1; each pass copies only the k bytes actually
                // read.
                while((k = ((OutputStream)file).j((byte[])tg)) != -1) {
                    collected.Write((byte[])tg, 0, k);
                }
                object co;

                co = PemEncodingHelper.DecodeRangeDefault(collected.ToArray(), 0, (int)collected.Length);
                parser.ParseText((string)co);
                // A non-null error code means the parse failed.
                if (parser.GetErrorCode() != null)
                    throw new MIRORELException(parser.GetErrorCode(), parser.GetErrorMessage());
            } catch (IOException fe) {
                throw new MIRORELException("mirorel:call", "The feed file " + location + " could not be read because of the following error. " + MimeCodecException.GetExceptionText(fe));
            } finally {
                try {
                    if (file as OutputStream != null)
                        ((OutputStream)file).Close();
                } catch (IOException fe) {
                }
            }

        }

        /// <summary>
        /// Always throws, whatever the context.
        /// </summary>
        public OperationInfo GetInfo(RequestContext c) {
            throw new MIRORELException("info_not_available", "Info is not available for file calls.");
        }
    }
}

/*
 * Collects everything written to it in memory and writes it out only on Close, through the
 * context's file service, at the address held in url. Both Write overloads go to the byte buffer
 * rather than the inherited stream, and the base class's Write(string) reaches the byte[]
 * overload. If url is null at Close, the collected bytes are discarded. A NamedException from the
 * file service becomes an IOException.
 */
using System.Linq;

namespace SqlFunctions
{
    internal sealed class FileCacheStream : StreamWrapper
    {
        private ByteBuffer buffer = null;
        private string fileName = null;
        private RequestContext context = null;
        private string url = null;

        public FileCacheStream(string url, RequestContext context)
        {
            this.buffer = new ByteBuffer();
            this.context = context;
            this.url = url;
        }

        public string GetUrl()
        {
            return url;
        }

        public string GetFileName()
        {
            return fileName;
        }

        /// <summary>
        /// url may be changed at any time before Close, which is where it is read.
        /// </summary>
        public void SetUrl(string value)
        {
            url = value;
        }

        public void SetFileName(string value)
        {
            fileName = value;
        }

        public override void Close()
        {
            byte[] data = this.buffer.ToArray();
            if (url != null)
            {
                FileService files = (FileService)context.CreateService("file.service");
                try
                {
                    StreamWrapper stream = (StreamWrapper)files.OpenFile(url, "wf", true);
                    stream.WriteRange(data, 0, data.Length);
                    stream.Close();
                }
                catch (NamedException ex)
                {
                    throw new System.IO.IOException(ex.GetMessage());
                }
            }
        }

        public override void Write(byte[] data)
        {
            this.buffer.WriteAll(data);
        }

        public override void Write(int value)
        {
            this.buffer.WriteInt32(value);
        }
    }
}

/*
 * Sends each write to two streams: the target, and a FileCacheStream that saves its copy only when
 * closed. With ignoreCacheErrors true, the default, a failed cache write is logged as a warning
 * through the context and the target still gets its data. With it false, the failure propagates
 * after the target has already been written. The base class's Write(string) reaches the byte[]
 * override, so strings go to both streams.
 */
using System;

namespace SqlFunctions
{
    internal sealed class TeeStream : StreamWrapper
    {
        private RequestContext context = null;
        public bool ignoreCacheErrors = true;
        private StreamWrapper target = null;
        private FileCacheStream cache = null;

        public TeeStream(StreamWrapper target, FileCacheStream cache, RequestContext context)
        {
            this.target = target;
            this.cache = cache;
            this.context = context;
        }

        /// <summary>
        /// Both streams are set to null after closing, so a second Close does nothing.
        /// </summary>
        public override void Close()
        {
            if (target != null)
            {
                target.Close();
                target = null;
            }
            if (cache != null)
            {
                cache.Close();
                cache = null;
            }
        }

        /// <summary>
        /// Closes only the cache, which makes it save its data; later writes then reach the target
        /// alone.
        /// </summary>
        public void CloseCache()
        {
            if (cache != null)
            {
                cache.Close();
                cache = null;
            }
        }

        public FileCacheStream GetCache()
        {
            return cache;
        }

        public override void Flush()
        {
            if (target != null)
            {
                target.Flush();
            }
            if (cache != null)
            {
                cache.Flush();
            }
        }

        public override void Write(byte[] data)
        {
            if (target != null)
            {
                target.Write(data);
            }
            if (cache != null)
            {
                if (!this.ignoreCacheErrors)
                {
                    cache.Write(data);
                }
                else
                {
                    try
                    {
                        cache.Write(data);
                    }
                    catch (System.Exception ex)
                    {
                        context.outputSettings.LogWarning("Could not write to cache stream.", ex);
                    }
                }
            }
        }

        public override void Write(int value)
        {
            if (target != null)
            {
                target.Write(value);
            }
            if (cache != null)
            {
                if (!this.ignoreCacheErrors)
                {
                    cache.Write(value);
                }
                else
                {
                    try
                    {
                        cache.Write(value);
                    }
                    catch (System.Exception ex)
                    {
                        context.outputSettings.LogWarning("Could not write to cache stream.", ex);
                    }
                }
            }
        }
    }
}

/*
 * Compresses or decompresses staged buffers in one of three framings chosen by Mode and hands each
 * result to an optional ICodecOutputListener, optionally also collecting it for GetOutput. Input
 * is staged with SetInput; FinishStream pushes it through a deflater writing into an in-memory
 * ContextState, while Process strips the framing header with a mode-specific parser, queues the
 * rest in a DoubleParser and drains an inflater over it. Writers, readers and parsers are created
 * lazily on first use and kept across calls, so Mode, Port and the close flag take effect only for
 * objects not yet created, and Reset5 clears them all.
 */
namespace Asn1Codec
{
    using System;
    
    
    internal sealed class CompressionStream : ExpectSession
    {
        /// <summary>
        /// Mode values: 0 selects InflaterStream and CompressedOutputStream, 1 the Zlib classes, 2
        /// GzipReader and GzipWriter; any other value makes both factories produce no codec.
        /// </summary>
        public static int ModeNone = 0;
        
        public static int ModeSingle = 1;
        
        public static int ModeDouble = 2;
        
        public int Mode = 0;
        
        private string headerFileName = "";
        
        /// <summary>
        /// Set only for the duration of AttachCurrentThread or GetThread, so GetOutput collects
        /// just the output of that one call.
        /// </summary>
        private bool capturing = false;
        
        private bool closeUnderlying = false;
        
        private SlidingBuffer2 headerParser;
        
        private LocalFileTransfer.ReadBuffers buffers;
        
        private DoubleParser inflateSource;
        
        public CompressionStream(object p, object ac) : base(ac) { 
            buffers = new LocalFileTransfer.ReadBuffers();
            buffers.parameters = new ByteBuffer6();
            Port = 4;
            closeUnderlying = false;
            // Any other kind of object leaves source null, so results are then seen only through
            // GetOutput while capturing.
            if (p is ICodecOutputListener)
                buffers.source = (ICodecOutputListener)p;
        }
        public int GetThreadUICulture() {
            return Port;
        }
        public void SetOption(int p) {
            Port = p;
        }
        public bool PopThread() {
            return closeUnderlying;
        }
        public void SetAbsoluteTimeout(bool p) {
            closeUnderlying = p;
        }
        public int GetTimeoutCounter() {
            return Mode;
        }
        public void SetMode(int p) {
            Mode = p;
        }
        private InflaterStream CreateInflater(System.IO.Stream p) {
            try {
                InflaterStream ad;
                if (Mode == ModeDouble)
                    ad = new GzipReader((OutputStream)p);
                else if (Mode == ModeSingle) {
                    ad = new ZlibInputStream((OutputStream)p, false);
                    // The ZlibInputStream is marked as already past its header; Process strips the
                    // header itself before inflating, and WrapStream reads it explicitly.
                    if (ad is InflaterStream) 
                        ((ZlibInputStream)ad).SetHeaderRead(true);
                }
                else if (Mode == ModeNone)
                    ad = new InflaterStream((OutputStream)p);
                else
                    ad = null;
                if (ad != null) 
                    ad.SetCloseUnderlying(closeUnderlying);
                return ad;
            }
            catch (System.IO.IOException ex) {
                throw new MimeCodecException(ex);
            }
        }
        public System.IO.Stream WrapStream(System.IO.Stream p) {
            OutputStream ac;
            ac = new OutputStream(p);
            InflaterStream ad = CreateInflater((System.IO.Stream)ac);
            // Header read failures are ignored, so a stream is returned even when the header
            // cannot be read.
            if (ad is GzipReader) {
                try {
                    ((GzipReader)ad).ReadHeader(headerFileName);
                }
                catch (System.IO.IOException) {
                }
            }
            else if (ad is ZlibInputStream) {
                try {
                    ((ZlibInputStream)ad).ReadZlibHeader();
                }
                catch (System.IO.IOException) {
                }
            }
            return new ReadOnlyStreamAdapter(ad);
        }
        private OutputStream CreateDeflater(System.IO.Stream p) {
            CompressedOutputStream ac = null;
            if (Mode == ModeDouble)
                ac = new GzipWriter((OutputStream)p);
            else if (Mode == ModeSingle)
                ac = new ZlibFormatStream((OutputStream)p);
            else if (Mode == ModeNone)
                ac = new CompressedOutputStream((OutputStream)p);
            if (ac != null) {
                ac.SetFinal(closeUnderlying);
                // Port defaults to 4 and goes to the filter's SetLevel; the close flag goes to
                // BufferedOutput.SetFlag.
                ac.SetParameter(Port);
            }
            return (OutputStream)(System.IO.Stream)(new WriteOnlyStreamAdapter(ac));
        }
        public System.IO.Stream OpenStream(System.IO.Stream p) {
            OutputStream ac = CreateDeflater(p);
            return (System.IO.Stream)ac;
        }
        public void FinishStream(bool p) {
            try {
                // The deflater and its ContextState target are created on the first call and
                // reused until a final call closes them, so non-final calls keep one compressed
                // stream running.
                if (buffers.connection == null) {
                    if (buffers.logger == null) {
                        buffers.logger = new ContextState();
                    }
                    buffers.connection = CreateDeflater((System.IO.Stream)buffers.logger);
                }
                if (buffers.buffer != null) {
                    if (buffers.buffer.Length > 0) {
                        buffers.connection.Write(buffers.buffer, 0, buffers.buffer.Length);
                        buffers.buffer = null;
                    }
                }
                // Closing before the bytes are collected puts whatever Flush and Close emit into
                // this delivery; dropping connection makes the next call start a new stream.
                if (p) {
                    buffers.connection.Flush();
                    buffers.connection.Close();
                    buffers.connection = null;
                }
                byte[] ac = buffers.logger.O();
                DeliverDeflated(ac);
                // After a final call the ContextState is discarded; otherwise it is kept for the
                // next call.
                if (p)
                    buffers.logger = null;
                else
                    buffers.logger.i();
            }
            catch (System.IO.IOException ex) {
                throw new MimeCodecException(ex);
            }
        }
        public void Process() {
            try {
                if (inflateSource == null) {
                    inflateSource = new DoubleParser();
                }
                if (headerParser == null) {
                    // The header parser matches Mode and is kept across calls, so a header split
                    // over several inputs is parsed piece by piece.
                    if (Mode == ModeDouble)
                        headerParser = new HeaderParser2();
                    else if (Mode == ModeSingle)
                        headerParser = new CountResetter();
                    else
                        headerParser = new SlidingBuffer2();
                }
                // While the parser is not empty the header is still incomplete; the input goes to
                // it and, if that completes the header, the bytes from offset ac on go to the
                // inflater input, otherwise the whole input belonged to the header and Process
                // returns.
                if (!headerParser.IsEmpty()) {
                    int ac = headerParser.Transfer(buffers.buffer, 0, buffers.buffer.Length);
                    if (headerParser.IsEmpty()) {
                        inflateSource.AppendRange(buffers.buffer, ac, buffers.buffer.Length);
                        buffers.buffer = null;
                    }
                    else {
                        buffers.buffer = null;
                        return;
                    }
                }
                if (buffers.buffer != null) {
                    if (buffers.buffer.Length > 0) {
                        inflateSource.AppendBytes(buffers.buffer);
                        buffers.buffer = null;
                    }
                }
                // The inflater is created once over the shared DoubleParser, so later inputs are
                // appended to the same queue it reads from.
                if (buffers.session == null) {
                    buffers.session = CreateInflater(inflateSource);
                    buffers.session.SetAllowEmpty(true);
                    buffers.session.MarkEndOfInput(true);
                }
                // Decompressed output is read in 1 MiB chunks while the inflater reports data
                // available, and consumed input is discarded afterwards.
                byte[] ad = new byte[1048576];
                while (buffers.session.Available() > 0) {
                    int ae = buffers.session.Read(ad, 0, ad.Length);
                    if (ae <= 0)
                        break;
                    DeliverInflated(ad, 0, ae);
                }
                inflateSource.DiscardConsumed();
            }
            catch (System.IO.IOException ex) {
                throw new MimeCodecException(ex);
            }
        }
        public void Reset5() {
            // Restores Mode 0, Port 4 and the close flag to their constructor values, then closes
            // every stream and ignores IOException from each, so one failing close does not stop
            // the rest.
            closeUnderlying = false;
            Port = 4;
            Mode = 0;
            if (buffers.connection != null) {
                try {
                    buffers.connection.Close();
                }
                catch (System.IO.IOException) {
                }
                buffers.connection = null;
            }
            if (buffers.logger != null) {
                try {
                    buffers.logger.Close();
                }
                catch (System.IO.IOException) {
                }
                buffers.logger = null;
            }
            if (buffers.session != null) {
                try {
                    buffers.session.Close();
                }
                catch (System.IO.IOException) {
                }
                buffers.session = null;
             }
             if (inflateSource != null) {
                 try {
                     Guard.l<System.IO.Stream>(inflateSource, 896, 922);
                 }
                 catch (System.IO.IOException) {
                 }
                 inflateSource = null;
             }
             buffers.buffer = null;
             headerParser = null;
             buffers.parameters.Clear();
             capturing = false;
        }
        public void SetInput(byte[] p) {
            buffers.buffer = p;
        }
        public byte[] GetAttempts() {
            return buffers.buffer;
        }
        private void DeliverDeflated(byte[] ac) {
            if (ac != null) {
                if (ac.Length > 0) {
                    if (capturing) {
                        buffers.parameters.AppendBytes(ac);
                    }
                    if (buffers.source != null) {
                        buffers.source.M(ac);
                    }
                }
            }
        }
        private void DeliverInflated(byte[] ab, int ac, int ad) {
            if (ab != null) {
                if (ab.Length > 0) {
                    if (ad > 0) {
                        // Copying gives each delivery its own array of exactly ad bytes, since the
                        // 1 MiB read buffer is overwritten by the next Read.
                        byte[] ae = new byte[ad];
                        Array.Copy(ab, ac, ae, 0, ad);
                        if (capturing) {
                            buffers.parameters.AppendBytes(ae);
                        }
                        if (buffers.source != null) {
                            buffers.source.U(ae);
                        }
                    }
                }
            }
        }
        public byte[] GetOutput() {
            return buffers.parameters.ToArray();
        }
        public void AttachCurrentThread() {
            try {
                // Capture is on only around a final FinishStream, and the finally block turns it
                // off even when that call throws; GetOutput then returns the complete compressed
                // result.
                capturing = true;
                buffers.parameters.Clear();
                FinishStream(true);
            }
            finally {
                capturing = false;
            }
        }
        public void GetThread() {
            try {
                // Same pattern for decompression: GetOutput afterwards returns just what this
                // Process call produced.
                capturing = true;
                buffers.parameters.Clear();
                Process();
            }
            finally {
                capturing = false;
            }
        }
    }
}

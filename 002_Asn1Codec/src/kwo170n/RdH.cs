using System;
using System.IO;
using System.Net.Sockets;

namespace kwo170n
{
    /// <summary>
    /// Implements higher-level command execution and data transferring capabilities. Should
    /// be used as a superclass by custom client implementation.
    /// </summary>
    internal class RdH:RdL
    {
        
        protected internal const int R = 0;
        protected internal const int giu = 1;
        
        /// <summary>
        /// Local response buffer.
        /// </summary>
        protected internal ByteArrayBuilder j;
        
        /// <summary>
        /// Single line read from stream.
        /// </summary>
        /// <remarks>A null value indicates that no line is available yet</remarks>
        protected internal string b;
        
        /// <summary>
        /// Local input file stream.
        /// </summary>
        protected internal StreamWrapperBase t;
        
        /// <summary>
        /// Name of the local file to read from.
        /// </summary>
        protected internal string giv;
        
        /// <summary>
        /// Name of the local file to write to.
        /// </summary>
        protected internal string localOutputFile;
        
        /// <summary>
        /// Error handling mode used when the local output file cannot be opened.
        /// </summary>
        protected internal int outputFileErrorMode;
        
        /// <summary>
        /// Local output stream.
        /// </summary>
        protected internal StreamWrapperBase localOutputStream;
        
        protected internal int A;
        
        /// <summary>
        /// Total bytes transferred.
        /// </summary>
        internal long totalBytesTransferred;
        
        protected internal RHQ[] gja;
        internal int k;
        private nkS.abw outputHolder = new nkS.abw();
        internal int Hq;
        internal long l;
        internal bool d;
        internal bool X;
        internal string gjc;
        internal bool q;
        internal bool m;
        internal bool n;
        internal string gjd;
        internal string Y;
        internal string s;
        internal string gje;
        internal string Z;
        internal string ll;
        internal string lE;
        internal string lR;
        internal bool gjf;
        internal bool gjg;
        internal bool U;
        internal string lh;
        internal string lp;
        internal bool V;
        internal RHi gjh;
        internal int Hr;
        internal int HU;
        internal string lv;
        internal string lu;
        internal string lQ;
        internal string lg;
        internal ByteArrayBuilder gji;
        internal int HW;
        internal byte[] gjj;
        internal bool gjk;
        internal bool gjl;
        internal int HA;
        internal string lY;
        internal bool gjm;
        internal bool gjn;
        internal int HL;
        internal bool gjo;
        internal int Wm;
        internal bool x;
        internal bool F;
        internal string gjp;
        internal StreamWrapperBase gjq;
        internal int WW;
        internal ObjectVector gjr;
        internal string G;
        internal string h;
        internal string e;
        internal int ym;
        internal int yz;
        internal string yk;
        internal string ys;
        internal string yP;
        internal int ky;
        internal int kk;
        internal int kF;
        internal string yt;
        internal int kP;
        internal string yW;
        internal string ya;
        internal int Pn;
        internal int Pa;
        internal string imapMessageFlags;
        internal int PR;
        internal string c;
        internal string M;
        internal string gjt;
        internal int PY;
        internal string fP;
        internal string fW;
        internal string fV;
        internal string fY;
        internal bool gju;
        internal string fo;
        internal string fb;
        internal int Pu;
        internal int nw;
        internal int nz;
        internal int pv;
        internal string gjv;
        internal int pn;
        internal int pp;
        internal int pO;
        internal int We;
        internal int vQ;
        internal int vi;
        internal int vl;
        internal int vf;
        internal int gjw;
        internal string I;
        internal int vg;
        internal string WS;
        internal string WY;
        internal string WF;
        internal int vA;
        internal string WB;
        internal string WD;
        internal string Wr;
        internal int vj;
        internal int vM;
        internal string WL;
        internal string Wo;
        internal string WQ;
        internal string WG;
        internal int vb;
        internal string WN;
        
        /// <summary>
        /// Instantiates client object.
        /// </summary>
        internal RdH(object context, object syncRoot):this(context, (Socket)null, syncRoot)
        {
        }
        
        internal RdH(object context, Socket socket, object syncRoot):base(context, socket, syncRoot)
        {
            // Starts with an empty response buffer, no pending line, no local files and two RHQ
            // slots.
            j = new ByteArrayBuilder();
            b = null;
            t = null;
            giv = "";
            localOutputFile = "";
            outputFileErrorMode = 0;
            localOutputStream = null;
            outputHolder.T = null;
            totalBytesTransferred = 0L;
            gja = new RHQ[]{new RHQ(), new RHQ()};
            this.k = 0;
            // de(60) and w(true) are applied during construction, before any command is sent.
            de(60);
            w(true);
        }
        
        internal static string C(string text, string encoding)
        {
            IConvertible result;
            result = TextByteUtil.T(text, encoding);
            return (string) (object) result;
        }
        
        /// <summary>
        /// Determines whether input data is available.
        /// </summary>
        internal override void bn()
        {
            hi = br();
            if(hi == 0)
            {
                // A zero result from br() is refined by comparing mK() with k. A match gives 2,
                // otherwise 1.
                hi = mK() == this.k ? 2 : 1;
            }
        }
        
        /// <summary>
        /// Returns number of transferred/received bytes
        /// </summary>
        /// <returns>bytes transmitted</returns>
        public int r()
        {
            int count = A;
            return count;
        }
        
        /// <summary>
        /// Sets total bytes transmitted or received
        /// </summary>
        /// <param name="count">total number of bytes</param>
        public virtual void db(int count)
        {
            A = count;
        }
        
        /// <summary>
        /// Returns a line previously read from response socket or input stream.
        /// </summary>
        /// <returns>line previously read from response socket or input stream;
        /// empty string if no data is available</returns>
        public string C()
        {
            object line;
            // A null line is returned as an empty string, so callers never get null.
            line = b != null?b:"";
            return line as string;
        }
        
        /// <summary>
        /// Returns name of the local file to write received data to.
        /// </summary>
        public string a()
        {
            object fileName;
            fileName = localOutputFile;
            return (String) fileName;
        }
        
        /// <summary>
        /// Sets name of the local file to write received data to.
        /// </summary>
        public void T(string fileName)
        {
            this.localOutputFile = TextByteUtil.H(fileName);
            // A nonempty file name drops any output stream set earlier, so the file and the stream
            // never compete as targets.
            if(aR.h<string>(localOutputFile, '\u03AF', '\u03CA') != 0)
            {
                localOutputStream = null;
            }
        }
        
        /// <summary>
        /// Returns the local stream receiving data.
        /// </summary>
        public StreamWrapperBase L()
        {
            object stream;
            stream = localOutputStream;
            return (StreamWrapperBase) stream;
        }
        
        /// <summary>
        /// Sets the local stream receiving data.
        /// </summary>
        public void B(StreamWrapperBase stream)
        {
            this.localOutputStream = stream;
        }
        
        /// <summary>
        /// Returns name of the local file to read data from.
        /// </summary>
        public string J()
        {
            object fileName;
            fileName = giv;
            return (String) fileName;
        }
        
        /// <summary>
        /// Sets name of the local file to read data from.
        /// </summary>
        public void L(string fileName)
        {
            this.giv = TextByteUtil.H(fileName);
            // A nonempty input file name likewise drops any previously set input stream.
            if(aR.h<string>(giv, '\u008D', '\u00E8') != 0)
            {
                t = null;
            }
        }
        
        /// <summary>
        /// Returns the local stream data is read from.
        /// </summary>
        public StreamWrapperBase H()
        {
            object stream;
            stream = t;
            return (StreamWrapperBase) stream;
        }
        
        /// <summary>
        /// Sets the local stream data is read from.
        /// </summary>
        public void u(StreamWrapperBase stream)
        {
            t = stream;
        }
        
        internal void u()
        {
            mq();
            hn = 1;
        }
        
        /// <summary>
        /// Sends a command to the server and waits for the response.
        /// </summary>
        /// <param name="command">data transfer command</param>
        internal void v(byte[] command)
        {
            Send(command, 1);
            bj();
        }
        
        /// <summary>
        /// Sends a data transfer command to the server and waits for the response.
        /// </summary>
        /// <param name="command">data transfer command</param>
        /// <param name="suffix">text appended to the command</param>
        internal void Q(string command, string suffix)
        {
            f(command, null, suffix);
        }
        
        /// <summary>
        /// Sends a data transfer command to the server and waits for the response.
        /// </summary>
        /// <param name="command">data transfer command</param>
        /// <param name="arguments">command arguments or null</param>
        /// <param name="suffix">text appended to the command</param>
        internal void f(string command, string arguments, string suffix)
        {
            bool hasCommand;
            hasCommand = command != null;
            if(hasCommand == true)
            {
                // Arguments are added after a single space only when they are non-null and
                // nonempty.
                bool hasArguments = (arguments != null) && (aR.h<string>(arguments, '\u0282', '\u02E7') > 0);
                if(hasArguments == true)
                {
                    command = RvB.J<string, string, string>(command, " ", arguments, '\u0105', 307);
                }
                // A null command sends nothing but still waits for a response, which reads a reply
                // the server sends on its own.
                J(TwoPartConcatProxy.B<string, string>(command, suffix, '\u0129', 313));
            }
            bj();
        }
        
        /// <summary>
        /// Sends a data string to the server.
        /// </summary>
        /// <param name="data">data to send</param>
        /// <param name="mode">transfer mode</param>
        internal void N(string data, int mode)
        {
            Send(gfz.S(data), mode);
        }
        
        /// <summary>
        /// Sends a data transfer command to the server.
        /// </summary>
        /// <param name="command">data transfer command</param>
        internal void J(string command)
        {
            i(command, null);
        }
        
        /// <summary>
        /// Sends a data transfer command to the server or writes it to the given stream.
        /// </summary>
        /// <param name="command">data transfer command</param>
        /// <param name="target">target stream or null</param>
        internal void i(string command, StreamWrapperBase target)
        {
            P(gfz.S(command), 1, target);
        }
        
        /// <summary>
        /// Sends an ASCII data to the server.
        /// </summary>
        /// <param name="data">byte array containing data</param>
        internal void N(byte[] data)
        {
            Send(data, 1);
        }
        
        /// <summary>
        /// Sends data to the server.
        /// </summary>
        /// <param name="data">byte array containing data</param>
        /// <param name="mode">transfer mode</param>
        private void Send(byte[] data, int mode)
        {
            y(data, 0, data.Length, mode, null);
        }
        
        /// <summary>
        /// Sends transfer data over data socket.
        /// </summary>
        /// <param name="data">data portion of transferred bytes</param>
        /// <param name="mode">transfer mode (ASCII or binary)</param>
        /// <param name="target">target stream or null</param>
        internal void P(byte[] data, int mode, StreamWrapperBase target)
        {
            y(data, 0, data.Length, mode, target);
        }
        
        /// <summary>
        /// Sends transfer data over data socket or writes it to the given stream.
        /// </summary>
        /// <param name="data">data portion of transferred bytes</param>
        /// <param name="offset">start position</param>
        /// <param name="count">number of bytes</param>
        /// <param name="mode">transfer mode (ASCII or binary)</param>
        /// <param name="target">target stream or null</param>
        internal void y(byte[] data, int offset, int count, int mode, StreamWrapperBase target)
        {
            if(target != null)
            {
                try
                {
                    target.ck(data, offset, count);
                    
                    // Progress is reported only for modes other than 1, so command text written to
                    // a target stream is not counted as transferred data.
                    if(mode != 1)
                    {
                        Yt(count, data);
                    }
                }
                catch(System.IO.IOException ex)
                {
                    // Target write failures are rethrown as CodedException code 304. Read failures in
                    // TransferBlocks use code 305.
                    throw new CodedException(304, EYR.T<System.Exception>(ex, 337, '\u0131'));
                }
            }
            else
            {
                D(data, offset, count, mode);
            }
        }
        
        internal void v()
        {
            // The shared lock object A guards buffer and state changes against concurrent reads.
            object syncRoot = ((ComponentCore) this).A;
            Yd.w<object>(syncRoot, 436, 387);
            try
            {
                // No reset happens while mI() reports activity.
                if(mI())
                {
                    return ;
                }
                
                Fh(false);
                // Leftover response bytes are discarded before waiting resumes.
                j.y();
                v(true, true);
            }
            finally
            {
                MonitorExitProxy.e<object>(syncRoot, 34, 'V');
            }
        }
        
        internal void O()
        {
            object syncRoot = ((ComponentCore) this).A;
            Yd.w<object>(syncRoot, 110, 89);
            try
            {
                Fh(true);
                
                // Pending data is drained until mI() reports false.
                do
                {
                    tK();
                }
                while(mI());
            }
            finally
            {
                MonitorExitProxy.e<object>(syncRoot, 751, '\u029B');
            }
        }
        
        /// <summary>
        /// Retrieves first line from response including all response lines.
        /// </summary>
        protected internal static string C(string response)
        {
            if(response == null || aR.h<string>(response, '\u0302', '\u0367') == 0)
            {
                return "";
            }
            
            // Input containing a carriage return gets "\n\r\n" appended, otherwise "\r\n\r\n".
            // This makes sure the blank-line marker searched for below is present. The result
            // keeps everything up to and including the CRLF before the first blank line.
            string text = FRC.F<string, string>(response, "\r", 312, 258) ? TwoPartConcatProxy.B<string, string>(response, "\n\r\n", '\u023B', 555) : TwoPartConcatProxy.B<string, string>(response, "\r\n\r\n", '\u01E1', 497);
            int end = text.IndexOf("\r\n\r\n");
            // end + 2 keeps the trailing CRLF of the last header line and drops the blank line
            // itself.
            object firstLine = TextByteUtil.Sk(text, 0, end + 2);
            return (string) firstLine;
        }
        
        internal byte[] D(byte[] data, string user, string secret)
        {
            Rpi request = new Rpi(null, ((ComponentCore) this).A);
            
            request.uA = 1;
            request.vX(false);
            request.X(data);
            request.g();
            System.Array hash = new HmacMd5Function(TextByteUtil.HP(secret)).T(request.u());
            byte[] hashBytes = (byte[]) (object) hash;
            string hex = "";
            for(int index = 0;index < hashBytes.Length;index++)
            {
                // Each byte is masked to 0..255 and turned into hex. One-digit results get a
                // leading zero, so 0x0A becomes "0a" and the hex string is always twice the hash
                // length.
                object digits = Http2ConnectionState.T<string>(TextByteUtil.HL(hashBytes[index] & 255), 923, '\u03BC');
                string text = (string) digits;
                hex = TwoPartConcatProxy.B<string, string>(hex, aR.h<string>(text, '\u014B', '\u012E') == 1 ? TwoPartConcatProxy.B<string, string>("0", text, '\u0170', 352) : text, '\u0307', 791);
            }
            
            // The signed message is the user name, a space, then the hex digest of the prepared
            // request computed with the secret as key.
            request.u(TextByteUtil.HP(RvB.J<string, string, string>(user, " ", hex, '\u016B', 349)));
            request.J();
            object result;
            result = request.P();
            return (byte[]) result;
        }
        
        /// <summary>
        /// Returns true when a local output stream or file is set.
        /// </summary>
        protected internal bool T()
        {
            bool inUse;
            // Output counts as in use when either a stream or a nonempty file name is set.
            inUse = (this.localOutputStream != null) || (aR.h<string>(this.localOutputFile, '2', 'W') != 0);
            return inUse;
        }
        
        /// <summary>
        /// Returns the size of the local input stream or file, or zero.
        /// </summary>
        protected internal long Q()
        {
            long size;
            if(this.t != null)
            {
                try
                {
                    try
                    {
                        System.IO.Stream stream = (System.IO.Stream) this.t.F;
                        // Size is the remaining length, meaning the stream length minus its
                        // current position. A stream already read 100 bytes into 1000 reports 900.
                        size = AtomDocument.r<System.IO.Stream>(stream, '\u01F8', 472) - StreamPositionProxy.A<System.IO.Stream>(stream, 693, 732);
                        return size;
                    }
                    catch(System.IO.IOException)
                    {
                    }
                    // When the length or position query raises an IOException, the size falls back
                    // to bh on the wrapper. Any other failure yields zero.
                    size = this.t.bh();
                }
                catch(System.Exception)
                {
                    size = 0L;
                }
            }
            else if(this.giv != null && aR.h<string>(this.giv, '\u039F', '\u03FA') > 0)
            {
                RMM file = new RMM(this.giv);
                
                // A named input file that does not exist is an error, whereas having neither a
                // stream nor a name returns zero.
                if(!file.i())
                {
                    throw new CodedException(ComponentCore.c, "Specified file does not exist.");
                }
                
                size = file.Y;
            }
            else
            {
                size = 0L;
            }
            return size;
        }
        
        /// <summary>
        /// Opens the local output file.
        /// </summary>
        /// <param name="offset">resume offset or zero (truncate)
        /// </param>
        protected internal virtual void O(long offset)
        {
            try
            {
                // A zero offset means a fresh download, so an existing file is removed before it
                // is reopened for writing.
                if(offset == 0L)
                {
                    RMM file = new RMM(localOutputFile);
                    if(file.i() == true)
                    {
                        file.X();
                    }
                }
                
                this.outputHolder.T = new Rja(this.localOutputFile, "w");
                
                // A nonzero offset resumes the download. The file is positioned at the offset so
                // new data follows the bytes already present.
                outputHolder.T.u(offset);
                
                if(offset > 0L)
                {
                    outputHolder.T.X(offset);
                }
            }
            catch(System.IO.IOException)
            {
                CodedException error = new CodedException(304, RvB.J<string, string, string>("Cannot open/write file \"", this.localOutputFile, "\".", '\u02D7', 737));
                // outputFileErrorMode selects the reaction to an open failure. Mode 0 throws, mode 1 passes the
                // error to B, and any other value ignores it, leaving no output open.
                switch(this.outputFileErrorMode)
                {
                    case 0:
                        throw error;
                    case 1:
                        B(error);
                        break;
                }
            }
        }
        
        /// <summary>
        /// Writes to the local output stream or file.
        /// </summary>
        /// <param name="data">byte array to write</param>
        /// <param name="delimiter">delimiter written after the data</param>
        /// <exception cref="CodedException">when I/O error occurs</exception>
        protected internal void u(byte[] data, byte[] delimiter)
        {
            E(data, 0, data.Length, delimiter);
        }
        
        /// <summary>
        /// Writes to the local output stream or file.
        /// </summary>
        /// <param name="data">byte array to write</param>
        /// <param name="offset">start position</param>
        /// <param name="count">number of bytes from start position</param>
        /// <param name="delimiter">delimiter written after the data</param>
        /// <exception cref="CodedException">when I/O error occurs</exception>
        protected internal void E(byte[] data, int offset, int count, byte[] delimiter)
        {
            if(this.localOutputStream != null)
            {
                try
                {
                    this.localOutputStream.ck(data, offset, count);
                    
                    // An empty delimiter writes nothing after the data. A null delimiter throws.
                    if(delimiter.Length > 0)
                    {
                        this.localOutputStream.jY(delimiter);
                    }
                }
                catch(System.IO.IOException)
                {
                    // Local output is closed before the error is thrown, so a failed write never
                    // leaves a half-written handle open.
                    w();
                    throw new CodedException(304, "Cannot write to local stream.");
                }
            }
            else if(outputHolder.T != null)
            {
                try
                {
                    outputHolder.T.S(data, offset, count);
                    
                    if(delimiter.Length > 0)
                    {
                        outputHolder.T.v(delimiter);
                    }
                }
                catch(System.IO.IOException)
                {
                    w();
                    throw new CodedException(304, RvB.J<string, string, string>("Cannot write file \"", localOutputFile, "\".", '\u01FD', 459));
                }
            }
        }
        
        /// <summary>
        /// Closes the local output stream and file.
        /// </summary>
        protected internal void w()
        {
            // A caller-supplied stream is closed only when bw() returns true. Otherwise the
            // reference stays and the stream remains usable.
            if(this.localOutputStream != null && bw())
            {
                try
                {
                    try
                    {
                        this.localOutputStream.bF();
                    }
                    catch(System.IO.IOException)
                    {
                    }
                }
                finally
                {
                    localOutputStream = null;
                }
            }
            
            // The internally opened file is always closed and released. Close errors are swallowed
            // so that cleanup cannot mask the original exception.
            if(this.outputHolder.T != null)
            {
                try
                {
                    try
                    {
                        this.outputHolder.T.r();
                    }
                    catch(System.IO.IOException)
                    {
                    }
                }
                finally
                {
                    this.outputHolder.T = null;
                }
            }
        }
        
        /// <summary>
        /// Transfers a file or the local input stream by blocks.
        /// </summary>
        /// <param name="fileName">file to transfer</param>
        /// <param name="mode">transfer mode</param>
        /// <param name="conversion">conversion mode</param>
        /// <param name="flag">transfer flag</param>
        protected internal void g(string fileName, int mode, int conversion, bool flag)
        {
            P(fileName, mode, conversion, flag, (StreamWrapperBase) null);
        }
        
        protected internal void P(string fileName, int mode, int conversion, bool flag, StreamWrapperBase target)
        {
            // A caller-set input stream takes precedence over the file name.
            if(this.t == null)
            {
                a(fileName, mode, conversion, flag, target);
            }
            else
            {
                L(this.t, mode, conversion, flag, target);
            }
        }
        
        protected internal void O(string fileName, int mode, int conversion, bool flag)
        {
            a(fileName, mode, conversion, flag, (StreamWrapperBase) null);
        }
        
        protected internal void a(string fileName, int mode, int conversion, bool flag, StreamWrapperBase target)
        {
            object source = null;
            try
            {
                try
                {
                    source = (StreamWrapperBase) (System.IO.Stream) new RCg(new RiX(fileName));
                    // Conversion mode 1 wraps the file in RjY before transfer.
                    if(conversion == 1)
                    {
                        source = new RjY((StreamWrapperBase) source);
                    }
                    
                    L((StreamWrapperBase) source, mode, conversion, flag, target);
                }
                catch(System.IO.IOException)
                {
                    throw new CodedException(ComponentCore.c, RvB.J<string, string, string>("Cannot open file \"", fileName, "\".", '\u01FE', 456));
                }
            }
            finally
            {
                // The opened file is closed even when the transfer fails. Close failures are
                // ignored.
                try
                {
                    ((StreamWrapperBase) source).bF();
                }
                catch(System.Exception)
                {
                }
            }
        }
        
        /// <summary>
        /// Transfers a stream by blocks.
        /// </summary>
        /// <param name="source">stream to transfer</param>
        /// <param name="mode">transfer mode</param>
        /// <param name="conversion">conversion mode</param>
        /// <param name="flag">transfer flag</param>
        protected internal void r(StreamWrapperBase source, int mode, int conversion, bool flag)
        {
            L(source, mode, conversion, flag, (StreamWrapperBase) null);
        }
        
        protected internal void L(StreamWrapperBase source, int mode, int conversion, bool flag, StreamWrapperBase target)
        {
            try
            {
                TransferBlocks(source, mode, target);
            }
            finally
            {
                // A caller-supplied input stream t stays open unless bw() is true. Streams opened
                // here are always closed.
                bool keepOpen = ((this.t != null) && !(bw()));
                if(!keepOpen)
                {
                    try
                    {
                        source.bF();
                    }
                    catch(System.Exception)
                    {
                    }
                }
            }
        }
        
        private void TransferBlocks(StreamWrapperBase source, int mode, StreamWrapperBase target)
        {
            // A zero value from gV() falls back to the default block size ComponentCore.b.
            byte[] buffer = new byte[(gV() == 0)?ComponentCore.b:gV()];
            while(true)
            {
                int read;
                try
                {
                    read = source.cY(buffer, 0, buffer.Length);
                }
                catch(System.IO.IOException ex)
                {
                    throw new CodedException(305, EYR.T<System.Exception>(ex, 889, '\u0319'));
                }
                
                // Reading stops only on -1, the end-of-stream marker. A zero-byte read loops
                // again.
                if(read == -1)
                {
                    break;
                }
                
                y(buffer, 0, read, mode, target);
            }
        }
        
        /// <summary>
        /// Takes a complete line from the response buffer, if one is available.
        /// </summary>
        /// <returns>true - if a line was available, false otherwise</returns>
        internal bool S()
        {
            bool found;
            found = K(true);
            return found;
        }
        
        /// <summary>
        /// Looks for a complete line in the response buffer.
        /// </summary>
        /// <param name="take">true to take the line out of the buffer; false to
        /// only check for it
        /// </param>
        /// <returns>true if a complete line is in the buffer, false otherwise
        /// </returns>
        internal bool K(bool take)
        {
            int end;
            int terminatorLength;
            end = -1;
            terminatorLength = 0;
            
            object terminator;
            terminator = mZ();
            // An empty terminator from mZ leaves end at -1, so no line is ever reported as
            // complete.
            if(((byte[]) terminator).Length > 0)
            {
                end = j.Z((byte[]) terminator);
                terminatorLength = ((byte[]) terminator).Length;
            }
            
            if((end != -1) && (take == true))
            {
                byte[] buffer = (byte[]) (object) j.C();
                b = ce(buffer, 0, end);
                // Removes the line together with its terminator. With a two-byte terminator found
                // at index 10, bytes 0 to 11 are dropped and the next line starts at the front of
                // the buffer.
                j.w(0, end + terminatorLength);
            }
            
            return end != -1;
        }
        
        /// <summary>
        /// Waits until after the response is available.
        /// </summary>
        /// <exception cref="CodedException">when the connection is closed</exception>
        internal virtual void bj()
        {
            B();
            // b is cleared so that the loop below can tell a freshly received line from the
            // previous response.
            b = null;
            
            // A complete line may already be waiting in the buffer from an earlier read. Taking it
            // here answers the command without another socket wait.
            if((this.j.X() > 0) && (S() == true))
            {
                return ;
            }
            
            Fh(true);
            
            dI(0);
            
            // The loop ends only when a callback sets b to a line. If the connection drops first,
            // the stored error gga is rethrown, or a "Connection closed." error with code xK is
            // thrown when none is stored.
            while(b == null)
            {
                if(!mI())
                {
                    throw (gga == null)?new CodedException(xK, "Connection closed."):gga;
                }
                
                tK();
            }
        }
        
        internal virtual void Cr()
        {
            object syncRoot = ((ComponentCore) this).A;
            Yd.w<object>(syncRoot, 3, 52);
            try
            {
                B();
                b = null;
                
                if((this.j.X() > 0) && (S() == true))
                {
                    return ;
                }
                
                Fh(true);
                
                // Unlike bj, this reads once and does not loop until a line arrives, so b may
                // still be null on return.
                tK();
                
                Fh(false);
            }
            finally
            {
                MonitorExitProxy.e<object>(syncRoot, 348, '\u0128');
            }
        }
        
        /// <summary>
        /// Extended to convert to ASCII, which is suitable for control communication,
        /// right away for faster execution of parsing commands.
        /// </summary>
        protected internal virtual string ce(byte[] data, int offset, int count)
        {
            object text;
            text = TextByteUtil.Sj(data, offset, count);
            return text as string;
        }
        
        public override void Yk(byte[] data, bool complete)
        {
            // A complete chunk that arrives while the buffer is empty becomes the line directly,
            // without passing through the buffer.
            if((j.X() == 0) && (complete == true))
            {
                b = ce(data, 0, data.Length);
            }
            else
            {
                j.N(data);
                
                if(complete == true)
                {
                    // The terminator from mZ is appended to a completed chunk so that S can find
                    // and split the line in the buffer.
                    j.g(TextByteUtil.Hi(mZ()));
                }
                
                // Waiting continues until a full line has been taken. Fh(false) is reached only
                // when b holds a new line.
                if(!S())
                {
                    return;
                }
            }
            
            Fh(false);
        }
        
        /// <summary>
        /// Adds transferred bytes to the total and reports the progress.
        /// </summary>
        /// <param name="count">transferred bytes since last transfer
        /// </param><param name="data">buffer containing bytes actually transferred</param>
        public override void Yt(int count, byte[] data)
        {
            if(gga == null)
            {
                // The running total only grows while no error is recorded in gga, so bytes moved
                // after a failure are neither counted nor reported.
                totalBytesTransferred += count;
                
                cc(0, totalBytesTransferred, data);
            }
        }
        
        /// <summary>
        /// Simple callculation of percents (integer division).
        /// </summary>
        /// <param name="part">first operand</param>
        /// <param name="total">second operand</param>
        /// <returns>percentage of two operands (multiplied by 100)</returns>
        internal static int O(long part, long total)
        {
            int percent;
            // Integer division truncates, so part 1 of total 3 gives 33 and part 999 of total 1000
            // gives 99. When part exceeds total the result is -1 instead of a percentage. A total
            // of zero with a part of zero still reaches the division and throws
            // DivideByZeroException.
            percent = (part <= total)?((int) ((part * 100 / total))):(-1);
            return percent;
        }
        
        /// <summary>
        /// Implemented by client to track string (ASCII) data reception.
        /// </summary>
        /// <param name="count">byte count
        /// </param><param name="text">string data received</param>
        public override void YI(int count, string text)
        {
        }
        
        /// <summary>
        /// Implemented by client to track string (ASCII) data transfer.
        /// </summary>
        /// <param name="count">byte count
        /// </param><param name="text">data</param>
        public virtual void YW(int count, string text)
        {
        }
        
        /// <summary>
        /// Implemented by client to track the start of a data transfer.
        /// </summary>
        public virtual void ds(int code)
        {
        }
        
        /// <summary>
        /// Implemented by client to track byte data transfer.
        /// </summary>
        /// <param name="code">status code
        /// </param><param name="total">actual number of transferred bytes
        /// </param><param name="data">buffer containing transferred data
        /// </param><param name="offset">offset in transferred data buffer
        /// </param><param name="count">number of bytes in transferred data buffer</param>
        public virtual void C(int code, long total, byte[] data, int offset, int count)
        {
            cc(code, total, TextByteUtil.S(data, offset, count));
        }
        
        /// <summary>
        /// Implemented by client to track transferred bytes.
        /// </summary>
        /// <param name="code">status code
        /// </param><param name="total">number of bytes transferred
        /// </param><param name="data">the transferred data</param>
        public virtual void cc(int code, long total, byte[] data)
        {
        }
        
        /// <summary>
        /// Implemented by client to track FTP client activity.
        /// </summary>
        /// <param name="code">activitiy code</param>
        public virtual void dh(int code)
        {
        }
        
        /// <summary>
        /// Byte array containing a whitespace delimiter.
        /// </summary>
        protected internal static byte[] o = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(" ");
        
        /// <summary>
        /// Byte array containing a hyphen delimiter.
        /// </summary>
        protected internal static byte[] W = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("-");
    }
}

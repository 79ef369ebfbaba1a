/*
 * Runs two kinds of jobs against an archive source. L() and P() run DoExtract, which streams the
 * source (the U stream, or the file named by state.Y) in FRk.izu-sized chunks through an FSd into
 * an output stream or a file at archiveFilePath. g(), f() and D() handle disks one at a time:
 * OpenArchive builds an FSv reader on e or archiveFilePath, and DoNextMultiDiskCore hands each
 * disk to K under a name from BuildDiskFilename. The status field w is 2 during DoExtract and 3
 * during a disk, and becomes 1 when a job ends; f() sets it to 0 when more disks remain.
 */
using kwo170n;
namespace WelviVel
{
    using System;
    using System.IO;

    internal sealed class FSL : FRk, FRE
    {
        // Instance fields
        private naR.G state = new naR.G();

        public FSL(object EventParameter, object EventSender) :
        base(EventSender)
        {
            this.state.E = 0;
            this.state.b = 9;
            this.jad = false;
            this.W = false;
            this.state.Y = "";
            this.state.p = "";
            this.state.U = null;
            this.state.g = null;
            // jae starts as ComponentCore.gfr and is replaced by L(byte[]) with the caller's
            // array.
            this.jae = ComponentCore.gfr;
            // Any other kind of EventParameter leaves archiveEvents unchanged.
            if (EventParameter is Fvg)
            {
                this.archiveEvents = ((Fvg) EventParameter);
            }
        }

        /// <summary>
        /// Gets or sets a named setting: when ApiParameter.a() is true the current value is
        /// returned as a string, otherwise the value is stored and an empty string is returned.
        /// Names not matched here fall through to the base class.
        /// </summary>
        protected internal override string dx(RTZ ApiParameter) {
            if (ApiParameter.y("writetoprogressevent"))
            {
                if (ApiParameter.a())
                {
                    return ConcatProxy.K<object, object>("", this.O(), '}', '\u0002');
                }
                this.m(ApiParameter.B());
                return "";
            }
            if (ApiParameter.y("BlockSize"))
            {
                if (ApiParameter.a())
                {
                    return ConcatProxy.K<object, object>("", this.state.b, '\u01D8', '\u01A7');
                }
                this.state.b = ApiParameter.yx();
                return "";
            }
            if (ApiParameter.y("MergeExtractedData"))
            {
                if (ApiParameter.a())
                {
                    return ConcatProxy.K<object, object>("", this.W, '\u039E', '\u03E1');
                }
                this.W = ApiParameter.B();
                return "";
            }
            return base.dx(ApiParameter);
        }

        public string v()
        {
            return this.state.Y;
        }

        public void y(string fileName)
        {
            // Only w == 2, a DoExtract in progress, blocks changing the archive name; the other
            // job entry points check base.T() instead.
            if (this.w == 2)
            {
                this.X(125, "Component is busy.");
            }
            this.state.Y = this.FJ(fileName);
        }

        public void P(StreamWrapperBase archiveStream)
        {
            this.state.U = archiveStream;
        }

        public override void zc(string fileName)
        {
            // Closing the reader after the base call means the next disk operation opens the
            // archive again.
            base.zc(fileName);
            this.Vp();
        }

        public void a(byte[] data)
        {
            if (base.T())
            {
                this.X(125, "Component is busy.");
            }
            this.J();
            // archiveFilePath is cleared after the base call, so DoExtract and OpenArchive then
            // see an empty path.
            base.a(data);
            this.archiveFilePath = "";
        }

        public void L(byte[] data)
        {
            if (base.T())
            {
                this.X(125, "Component is busy.");
            }
            this.J();
            // The array is wrapped in an RiB and used as the source stream, and is also kept in
            // jae so X() returns it.
            RiB reader = new RiB(data);
            this.jae = data;
            this.P(reader);
        }

        public byte[] X()
        {
            // X() never returns null and falls back to ComponentCore.gfr when jae is null.
            return ((this.jae == null) ? (ComponentCore.gfr) : (this.jae));
        }

        public void C(StreamWrapperBase stream)
        {
            this.e = stream;
            // Any reader built on the previous stream is closed so OpenArchive rebuilds it on the
            // new one.
            this.Vp();
        }

        public void m(StreamWrapperBase stream)
        {
            this.archiveOutputStream = stream;
        }

        public string T()
        {
            return this.state.p;
        }

        public void B(string directory)
        {
            this.state.p = this.FJ(directory);
            // A separator is appended only when the directory is not empty and does not already
            // end in '/' or '\\'. For example, "out" becomes "out" followed by FRk.localSeparator, while
            // "out/" stays as it is.
            if (!(StringEqualsProxy.Q<string, string>(directory, "", 288, 282) || FSL.EndsWithSeparator(directory)))
            {
                this.state.p = ConcatProxy.K<object, object>(this.state.p, FRk.localSeparator, '\u013C', '\u0143');
            }
        }

        public void L()
        {
            if (base.T())
            {
                this.X(125, "Component is busy.");
            }
            // F is cleared before each run; the DoExtract loop stops reading as soon as F becomes
            // true.
            this.F = false;
            this.DoExtract(false);
        }

        public void P()
        {
            if (base.T())
            {
                this.X(125, "Component is busy.");
            }
            this.F = false;
            // Same as L() except extractAll is true, which skips the K rename in CheckTarget and
            // is passed to the RiM output file.
            this.DoExtract(true);
        }

        public void D()
        {
            this.B();
            // OpenArchive sits between the two B() calls so the reader exists before the first i()
            // check.
            this.OpenArchive();
            this.B();
            this.F = false;
            while(this.i())
            {
                // Calling g() before f() runs reader.y() once per disk; the g() inside f() then
                // finds jad set and does nothing, and DoNextMultiDiskCore clears jad again.
                this.g();
                this.f();
                // f() sets w to 1 when no disk remains, which ends the loop.
                if (this.w == 1)
                {
                    break;
                }
            }
            // Closing the reader at the end ignores any failure.
            try
            {
                if (this.state.g != null)
                {
                    this.state.g.bF();
                }
            }
            catch (Exception)
            {
            }
        }

        public void f()
        {
            if (base.T())
            {
                this.X(125, "Component is busy.");
            }
            this.F = false;
            this.g();
            // After a disk is processed, w becomes 0 when more disks remain and 1 when none
            // remain. The reader is closed and dropped only on the last disk, so a later call
            // opens the archive again.
            this.DoNextMultiDiskCore();
            if (this.i())
            {
                this.w = 0;
                return;
            }
            this.w = 1;
            if (this.state.g != null)
            {
                this.state.g.bF();
                this.state.g = null;
            }
        }

        public void a()
        {
            // Resets every setting to its default, including the block size of 9 and the disk
            // counter; zc("") also closes any open reader through Vp.
            this.zc("");
            this.T(false);
            this.m(false);
            this.B("");
            this.u("");
            this.F = false;
            this.jad = false;
            this.state.E = 0;
            this.state.U = null;
            this.state.Y = "";
            this.state.b = 9;
            this.jae = ComponentCore.gfr;
        }

        /// <summary>
        /// A close failure is rethrown as a CodedException, but the finally block still clears
        /// state.g so the failed reader is not reused.
        /// </summary>
        protected internal override void Vp()
        {
            if (this.state.g != null)
            {
                try
                {
                    try
                    {
                        this.state.g.bF();
                    }
                    catch (Exception ex)
                    {
                        throw new CodedException(ex);
                    }
                }
                finally
                {
                    this.state.g = null;
                }
            }
        }

        public bool i()
        {
            try
            {
                this.OpenArchive();
            }
            catch (CodedException)
            {
            }
            // Returns false when the archive cannot be opened, because the CodedException thrown by
            // OpenArchive is swallowed here.
            return ((this.state.g == null) ? false : this.state.g.u());
        }

        public void g()
        {
            if (base.T())
            {
                this.X(125, "Component is busy.");
            }
            // Fails when neither a stream e nor a non-empty archiveFilePath is set.
            if (!(this.e != null || !StringEqualsProxy.Q<string, string>(this.archiveFilePath, "", 332, 374)))
            {
                this.X(119, "A valid archive filename must be specified.");
            }
            // jad marks that the reader was opened and y() was called; OpenArchive and
            // DoNextMultiDiskCore reset it.
            if (!this.jad)
            {
                try
                {
                    this.OpenArchive();
                    if (this.i())
                    {
                        this.state.g.y();
                    }
                    this.jad = true;
                }
                catch (CodedException ex)
                {
                    // On failure the reader is closed only when it was built on a file, leaving a
                    // caller's stream e open, but the reference is dropped either way before
                    // rethrowing.
                    if (this.state.g != null)
                    {
                        if (this.e == null)
                        {
                            this.state.g.bF();
                        }
                        this.state.g = null;
                    }
                    throw ex;
                }
            }
        }

        public void YI(byte[] data, int offset, int length)
        {
            // FSd calls this back when G is set; progress is reported through H with the running
            // byte count l.
            this.H(data, length, this.archiveFilePath, this.l);
        }

        private void DoExtract(bool extractAll)
        {
            // l counts source bytes consumed and is the progress value passed to H.
            this.l = 0L;
            StreamWrapperBase source = this.state.U;
            StreamWrapperBase output = this.archiveOutputStream;
            FSd decompressor = null;
            try
            {
                try
                {
                    bool[] cancel = new bool[1];
                    // A handler of v that sets cancel[0] ends the job before any stream is opened,
                    // and the finally block still sets w to 1.
                    this.v(0, cancel);
                    if (cancel[0])
                    {
                        return;
                    }
                    this.CheckTarget(extractAll);
                    if (source == null)
                    {
                        source = new RiX(this.state.Y);
                    }
                    this.x = source.bh();
                    this.w = 2;
                    // An empty archiveFilePath with no output stream leaves output null, and FSd
                    // receives that null.
                    if (output == null)
                    {
                        if (!StringEqualsProxy.Q<string, string>(this.archiveFilePath, "", 133, 191))
                        {
                            output = new RiM(this.archiveFilePath, extractAll);
                        }
                        else
                        {
                            output = null;
                        }
                    }
                    FSL listener;
                    // With G set, FSd reports progress back through YI; otherwise H is called once
                    // per chunk below.
                    if (!this.G)
                    {
                        listener = null;
                    }
                    else
                    {
                        listener = this;
                    }
                    decompressor = new FSd(output, this.state.b, listener);
                    byte[] buffer = new byte[FRk.izu];
                    int read;
                    while (true)
                    {
                        read = source.cY(buffer, 0, FRk.izu);
                        // Stops at end of input (a read of 0 or less) or when F turns true
                        // mid-stream.
                        if (!(read > 0 && !this.F))
                        {
                            break;
                        }
                        this.l = this.l + read;
                        if (!this.G)
                        {
                            this.H(null, 0, this.archiveFilePath, this.l);
                        }
                        decompressor.f(buffer, 0, read);
                        this.dI(0);
                    }
                    source.bF();
                    decompressor.y();
                    // A caller-supplied output stream is closed only when izr is set; a stream
                    // created here is always closed.
                    if (this.archiveOutputStream == null || this.izr)
                    {
                        if (output != null)
                        {
                            output.bF();
                        }
                    }
                    // On a cancelled run with izq set, X() is called on an RMM for the target path
                    // and F is cleared.
                    if (this.F && this.izq)
                    {
                        new RMM(this.archiveFilePath).X();
                        this.F = false;
                    }
                    this.Z(0);
                    this.dI(0);
                }
                catch (Exception ex)
                {
                    // Cleanup errors are ignored so X(ex) reports the original exception.
                    try
                    {
                        if (source != null)
                        {
                            source.bF();
                        }
                        if (output != null)
                        {
                            output.bF();
                        }
                        if (decompressor != null)
                        {
                            decompressor.y();
                        }
                    }
                    catch (Exception)
                    {
                    }
                    this.X(ex);
                }
            }
            finally
            {
                // w returns to 1 on success, cancel or failure.
                this.w = 1;
            }
        }

        private void DoNextMultiDiskCore()
        {
            if (!(this.e != null || !StringEqualsProxy.Q<string, string>(this.archiveFilePath, "", 584, 626)))
            {
                this.X(119, "A valid archive stream or filename must be specified.");
            }
            // state.Y temporarily holds the disk name so events see it; the finally block restores
            // the saved value.
            string savedName = this.state.Y;
            string diskName = this.BuildDiskFilename();
            this.state.Y = diskName;
            try
            {
                this.l = 0L;
                this.OpenArchive();
                this.x = this.state.g.N();
                if (this.i())
                {
                    this.state.g.a(false);
                }
                // w is 3 while a disk is processed.
                this.w = 3;
                bool[] skip = new bool[1];
                string nameBefore = this.state.Y;
                this.v(this.state.E, skip);
                // If the v handler changed state.Y, the disk name is rebuilt from the new value;
                // the change itself is undone in finally.
                if (!TextByteUtil.Be(this.state.Y, nameBefore))
                {
                    diskName = this.BuildDiskFilename();
                }
                bool skipped = skip[0];
                // A skipped disk, or one K declines by returning false, is drained byte by byte so
                // the reader moves past it.
                if (skipped)
                {
                    this.SkipRemainingData();
                }
                else
                {
                    DateTime timestamp = FYu.f(833, 810);
                    long time = RMX.O(nkw.T(ref timestamp, '\u0375', '\u031C'));
                    // The last flag to K is true only for disks after the first (E != 0) when W,
                    // the MergeExtractedData setting, is on.
                    if (!this.K(diskName, diskName, this.state.g, time, 0, ((this.state.E != 0) && this.W)))
                    {
                        this.SkipRemainingData();
                    }
                }
                // Completion events Z and dI fire only when the disk was neither cancelled nor
                // skipped, while E is incremented whenever no exception occurred.
                if (!this.F && !skipped)
                {
                    this.Z(this.state.E);
                    this.dI(0);
                }
                this.state.E = this.state.E + 1;
            }
            catch (Exception ex)
            {
                try
                {
                    if (this.state.g != null)
                    {
                        this.state.g.bF();
                    }
                    this.state.g = null;
                }
                catch (Exception)
                {
                }
                this.X(ex);
            }
            finally
            {
                // jad is cleared so the next g() calls reader.y() again.
                this.state.Y = savedName;
                this.w = 1;
                this.jad = false;
            }
        }

        private static bool EndsWithSeparator(string path)
        {
            // An empty path has no last character, so it counts as not ending in a separator.
            if (aR.h<string>(path, '\u0368', '\u030D') == 0)
            {
                return false;
            }
            char last = RBg.m<string>(path, aR.h<string>(path, '\u01AA', '\u01CF') - 1, '\u0089', '\u0085');
            return last == '/' || last == '\\';
        }

        private void CheckTarget(bool extractAll)
        {
            // Nothing is checked when no target path is set.
            if (!StringEqualsProxy.Q<string, string>(this.archiveFilePath, "", 134, 188))
            {
                if (!extractAll)
                {
                    // For a run with extractAll false, K may rewrite the target name through the
                    // one-element array before the comparison.
                    string[] names = new string[1];
                    names[0] = this.archiveFilePath;
                    this.K(names, 0, false);
                    this.archiveFilePath = names[0];
                }
                string target = new RMM(this.archiveFilePath).H();
                // With a source stream there is no archive path, so the target is compared against
                // an empty string.
                string archive = (this.state.U == null) ? new RMM(this.state.Y).H() : "";
                if (StringEqualsProxy.Q<string, string>(target, archive, 80, 106))
                {
                    this.X(112, "File cannot be compressed to itself.");
                }
            }
        }

        private void SkipRemainingData()
        {
            // Reads and discards single bytes until the reader returns -1 or is gone.
            while (this.state.g != null && this.state.g.bM() != -1)
            {
                continue;
            }
        }

        private void OpenArchive()
        {
            // Does nothing when a reader already exists; only creating a new reader resets the
            // disk counter E and jad.
            if (this.state.g == null)
            {
                try
                {
                    // A stream e takes priority over archiveFilePath; with neither, state.g stays
                    // null and i() then returns false.
                    if (this.e != null)
                    {
                        this.state.g = new FSv(this.e);
                        this.state.g.B(this.I);
                    }
                    else if (aR.h<string>(this.archiveFilePath, '\u00A1', '\u00C4') > 0)
                    {
                        RMM fileInfo = new RMM(this.archiveFilePath);
                        this.state.g = new FSv(new RiX(this.archiveFilePath), fileInfo.Y);
                    }
                }
                catch (IOException ex)
                {
                    try
                    {
                        if (this.state.g != null)
                        {
                            this.state.g.bF();
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // The partly built reader is closed, ignoring close errors, and the
                    // IOException is rethrown wrapped in a CodedException.
                    throw new CodedException(ex);
                }
                this.state.E = 0;
                this.jad = false;
            }
        }

        /// <summary>
        /// Returns "" when both state.p and state.Y are empty. Otherwise the name starts with
        /// state.p, followed by state.Y or by FX of a chosen name with a ".bz2" suffix cut off.
        /// After the first disk, with W off and archiveFilePath chosen, the disk index and an
        /// underscore come before it: with p "out/", E 2 and FX returning "logs.bz2", the result is
        /// "out/2_logs".
        /// </summary>
        private string BuildDiskFilename()
        {
            if (aR.h<string>(this.state.p, '\u02DF', '\u02BA') == 0 && aR.h<string>(this.state.Y, '\u0279', '\u021C') == 0)
            {
                return "";
            }
            string name = "";
            if (aR.h<string>(this.state.p, '\u02E3', '\u0286') > 0)
            {
                this.S(this.state.p);
                name = this.state.p;
            }
            string folder = this.FQ(this.state.Y);
            if (aR.h<string>(this.state.p, '\u0215', '\u0270') == 0 && aR.h<string>(this.state.Y, '\u021C', '\u0279') > 0)
            {
                // With no directory the source name is used unchanged as the disk name.
                name = TwoPartConcatProxy.B<string, string>(name, this.state.Y, '\u0247', 599);
            }
            else
            {
                // The source name state.Y is used instead of archiveFilePath only when FQ returns
                // an empty folder for it.
                bool useArchiveName = (aR.h<string>(folder, '\u03F9', '\u039C') == 0) && (aR.h<string>(this.state.Y, '\u0354', '\u0331') > 0);
                string fileName = this.FX(useArchiveName ? this.state.Y : this.archiveFilePath);
                if (FRC.F<string, string>(Http2ConnectionState.T<string>(fileName, 650, '\u02AD'), ".bz2", 701, 647))
                {
                    fileName = TextByteUtil.Sk(fileName, 0, aR.h<string>(fileName, '\u0266', '\u0203') - 4);
                }
                if ((this.state.E > 0) && (!useArchiveName && !this.W))
                {
                    name = name + "" + this.state.E + "_";
                }
                name = name + fileName;
            }
            // An empty result falls back to "noname".
            if (name.Length == 0)
            {
                name = "noname";
            }
            return name;
        }

        /// <summary>
        /// Opens the file at path with the given mode and access, or returns null without opening
        /// anything when the two key arguments fail the check.
        /// </summary>
        internal static FileStream R<T0>(T0 path, FileMode mode, FileAccess access, int key1, int key2) where T0 : class
        {
            if (((key2 ^ key1) - 72) != 0)
            {
                return null;
            }
            return File.Open((string)(object)path, mode, access);
        }
    }
}

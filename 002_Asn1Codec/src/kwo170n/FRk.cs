/*
 * Manages an archive component's busy state, its settings and error reporting, and copies
 * decompressed data to disk. Input is set by a() from a byte array, and the output path is set by
 * zc(). Vo() checks the output path, making folders and running the overwrite check in K(string[],
 * ...) before anything is written. K(string, string, StreamWrapperBase, ...) copies a stream in
 * 4096-byte chunks into a file, fires progress through H and xs, then checks length and CRC and
 * sets the file date. Errors go through P, which asks the archiveEvents handler whether to go on
 * and throws CodedException if not; settings by name go through dx.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
namespace kwo170n
{
	internal abstract class FRk : RdS
	{
        /// <summary>
        /// The numbers 0 to 3 for the state in w: J() sets w back to 0, and T() reports busy for 2
        /// and 3, the values of izo and U.
        /// </summary>
        protected internal const int t = 0;
        protected internal const int izn = 1;
        protected internal const int izo = 2;
        protected internal const int U = 3;
        /// <summary>
        /// Ends the current operation; J() swallows an IOException from it and GV() swallows any
        /// exception, so an override that fails still lets a reset or dispose finish.
        /// </summary>
        protected internal abstract void Vp();
        /// <summary>
        /// Size in bytes of the buffer each chunk is read into when K copies decompressed data.
        /// </summary>
        protected internal static int izu = 4096;
        /// <summary>
        /// Taken from RMM.T; FJ and Fv swap between this char and '/' (izp), and separatorIsSlash
        /// is true when the two are the same char.
        /// </summary>
        protected internal static char localSeparator = RMM.T;
        protected internal static bool separatorIsSlash = '/' == localSeparator;
        protected internal const char izp = '/';

// Misc Variables
       protected internal bool T()
       {
           // Busy means w is 2 or 3; a(), m(), zc() and Vo() raise error 125 while this is true,
           // so those settings can't change during a running operation.
           var ab = w == 2 || w == 3;
           return ab;
       }
       protected internal long A = 0;
       /// <summary>
       /// Operation state read by T(); J() is the only shown code that assigns it, always back to
       /// 0.
       /// </summary>
       protected internal int w = 0;
       /// <summary>
       /// Encoding name, read and written as the "encoding" setting in dx and stored by u(string).
       /// </summary>
       protected internal string d = "";
       /// <summary>
       /// Abort flag: Vn() sets it and Vo() clears it; while set, the copy loop in K keeps reading
       /// but skips counting, writing and progress, and the written file may then go to RMM.X()
       /// (see izq).
       /// </summary>
       protected internal bool F = false;
       protected internal bool izq = true;
       protected internal bool izr = true;
       protected internal bool I = true;
       protected internal bool izs = true;
       /// <summary>
       /// PreserveModifiedTime: when set, K stamps the written file with the date passed to it
       /// after the copy.
       /// </summary>
       protected internal bool n = true;
       /// <summary>
       /// Output stream that lets Vo() go ahead when no archive path is set.
       /// </summary>
       protected internal StreamWrapperBase archiveOutputStream = null;
       /// <summary>
       /// Input stream, set by a() from a byte array.
       /// </summary>
       protected internal StreamWrapperBase e = null;
       /// <summary>
       /// When set, K reads an expected byte count from the input before copying and raises error
       /// 156 if the total copied differs.
       /// </summary>
       protected internal bool b = false;
       /// <summary>
       /// fileHashAlgorithm setting, also exposed by L() and Q().
       /// </summary>
       protected internal string y = "";
       /// <summary>
       /// Receiver for all events; every event method does nothing while it is null, so P's
       /// continue flag keeps its starting value.
       /// </summary>
       internal IArchiveEvents archiveEvents = null;
       /// <summary>
       /// Starting answer passed to the overwrite event in K(string[], ...) when the target already
       /// exists.
       /// </summary>
       protected internal bool izy = true;
       /// <summary>
       /// Continue-on-error default: when true, P starts the handler's flag as true, so an error
       /// with no handler is reported to no one and not thrown.
       /// </summary>
       protected internal bool s = false;
       /// <summary>
       /// overwritereadonlyfiles: when true, K(string[], ...) clears the ReadOnly attribute of an
       /// existing target instead of refusing it with error 112.
       /// </summary>
       protected internal bool izz = false;
       /// <summary>
       /// Limited to 0 to 6 by N(int); starts at 4.
       /// </summary>
       protected internal int jaa = 4;
       /// <summary>
       /// Streaming mode: lets Vo() run with no archive path or stream, lets K run with an empty
       /// target name, and makes K pass each chunk's bytes to the progress event.
       /// </summary>
       protected internal bool G = false;
       /// <summary>
       /// Bytes processed so far, reset by Vo() and passed to the progress event; x is the total H
       /// divides by for the percentage, and with x at 0 K fires a final event at 100.
       /// </summary>
       protected internal long l = 0;
       protected internal long x = 0;
       /// <summary>
       /// Target archive path; when empty, Vo() needs archiveOutputStream or streaming, and K
       /// refuses to extract a file onto this path.
       /// </summary>
       protected internal string archiveFilePath = "";

        public FRk(object ab) : base(ab)
        {
            this.de(0);
        }
        
        // Properties

        internal bool j = false;
        internal bool R = false;
        internal byte[] jac = null;
        internal bool jad = false;
        internal bool W = false;
        internal byte[] jae = null;

        /// <summary>
        /// Both wrappers build the same attribute mask: K takes the flag for bit 16 from the
        /// caller, and J gets it from RMM.Wm().
        /// </summary>
        protected internal int K(RMM ab, bool ac)
        {
            var ae = f(ab, ac, true);
            return ae;
        }
        protected internal int J(RMM ab)
        {
            var ac = f(ab, false, false);
            return ac;
        }
        // Retrieve the file permissions for a specified file
        protected internal int f(RMM ab, bool ac, bool ae)
        {
            // Bits equal the FileAttributes values: ReadOnly 1, Hidden 2, System 4, Archive 32,
            // plus 16 (the Directory value) from ac; e.g. a hidden read-only file with ac false
            // gives 3.
            var af = 0;
            FileAttributes ah;
            int al;
            var am = ae;
            // When ae is false, the caller's ac is ignored and replaced by RMM.Wm().
            if (!am)
            {
                ac = ab.Wm();
            }
            am = !ac;
            if (!am)
            {
                af |= 16;
            }
            ah = uO.A<FileSystemInfo>(new FileInfo(ab.H()), 562, 516);
            am = !((ah & FileAttributes.Hidden) == FileAttributes.Hidden);
            if (!am)
            {
                af |= 2;
            }
            am = !((ah & FileAttributes.ReadOnly) == FileAttributes.ReadOnly);
            if (!am)
            {
                af |= 1;
            }
            am = !((ah & FileAttributes.Archive) == FileAttributes.Archive);
            if (!am)
            {
                af |= 32;
            }
            am = !((ah & FileAttributes.System) == FileAttributes.System);
            if (!am)
            {
                af |= 4;
            }
            al = af;
            return al;
        }
        // Set the file permissions for the specified file
        protected internal void u(RMM ab, int ac)
        {
            // The int is cast straight to FileAttributes, so a mask built by f can be passed back
            // with the same bit meanings.
            EFB.x<FileSystemInfo>(new FileInfo(ab.H()), (FileAttributes)ac, 'Ƀ', 'ɮ');
        }
        // Property for the WriteToFile setting
        public bool B()
        {
            var ab = this.izs;
            return ab;
        }
        public void v(bool ab)
        {
            this.izs = ab;
        }

        public string L()
        {
            var ab = this.y;
            return (string)ab;
        }
        public void Q(string ab)
        {
            this.y = ab;
        }
        // Methods

        // Sets the ArchiveException value including an error code and description
        protected internal void X(int ab, string ac)
        {
           // Always throws, so callers such as the busy checks never return normally from this
           // call.
           v();
           throw new CodedException(ab, ac);
        }
        // Version of XWriteArchiveException that uses defaults when code isn't supplied
        protected internal void u()
        {
          // Always throws, with code 0.
          v();
          throw new CodedException(0, "Unspecified error.");
        }
        // XMethod to raise an archive exception
        protected internal void X(Exception ab)
        {
          v();
          // An CodedException is thrown again as is, so its error code is kept. Any other exception is
          // wrapped in a new CodedException.
          var ac = !(((object)ab) is CodedException);
          if (!ac)
          {
              throw (CodedException)ab;
          }
          else
          {
              throw new CodedException(ab);
          }
        }
        protected internal void K(string ab, int ac, int ae, string af)
        {
            // Passes false as the starting continue flag, so the error throws unless s is set or
            // the handler sets the flag.
            P(ab, ac, ae, af, false);
        }
        protected internal void P(string ab, int ac, int ae, string af, bool ah)
        {
            // The error handler gets a flag that says whether to continue. It starts as true when
            // s is set, otherwise it starts as the caller's ah. If the handler leaves it false,
            // the error becomes an CodedException carrying code ac.
            var al = new bool[] { (!s ? ah : true) };
            // The handler gets the flag through the array and may change it; the flag is read back
            // from the array afterwards.
            u(ab, ac, ae, af, al);
            var am = al[0];
            if (!am)
            {
                throw new CodedException(ac, ab);
            }
        }
        private void v()
        {
        }
        // Open and prepare the archive files
        protected internal void a(byte[] ab)
        {
            // Refuses with error 125 while busy, then resets the state before the new input
            // replaces e.
            var ac = !this.T();
            if (!ac)
            {
                this.X(125, "Component is busy.");
            }
            J();
            e = new RiB(ab);
            // With the path cleared, a later Vo() needs archiveOutputStream or streaming.
            archiveFilePath = "";
        }
        // Reset the File Status
        protected internal void J()
        {
            // Vp() runs only when some state is set; an IOException from it is ignored so w still
            // returns to 0.
            var ac = w == 0;
            if (!ac)
            {
                try
                {
                    Vp();
                }
                catch (IOException)
                {
                }
            }
            this.w = 0;
        }
        // Method to clean up managed and unmanaged resources
        // In the FileBase class this just calls Close, which subclasses should override
        public override void GV(bool ab)
        {
            // Vp() runs only for an explicit dispose (ab true) while ggc is false; any exception
            // is dropped so base.GV always runs.
            var ae = !ab || this.ggc;
            if (!ae)
            {
                try
                {
                    Vp();
                }
                catch (Exception)
                {
                }
            }
            base.GV(ab);
        }
        public int N()
        {
            var ab = jaa;
            return ab;
        }
        public virtual void N(int ab)
        {

            jaa = ab;
            // Clamps to 0..6: e.g. 9 becomes 6 and -2 becomes 0.
            var ac = jaa >= 0;
            if (!ac)
            {
                jaa = 0;
            }
            ac = jaa <= 6;
            if (!ac)
            {
                jaa = 6;
            }
        }
        public bool C()
        {
            var ab = s;
            return ab;
        }
        public void T(bool ab)
        {
            s = ab;
        }
        public void m(bool ab)
        {
            // Streaming can't be changed while busy (error 125).
            var ac = !this.T();
            if (!ac)
            {
                this.X(125, "Component is busy.");
            }
            G = ab;
        }
        public bool O()
        {
            var ab = G;
            return ab;
        }
        protected internal void u(string ab)
        {
            d = ab;
        }
        public virtual void zc(string ab)
        {
            var ac = !this.T();
            if (!ac)
            {
                this.X(125, "Component is busy.");
            }
            archiveFilePath = ab;
        }
        public string K()
        {
            object ab = archiveFilePath;
            return ab as string;
        }
        // Abort the current operation
        public virtual void Vn()
        {
            // Only sets the flag; the copy loop in K checks it for each chunk, and Vo() clears it
            // at the next start.
            F = true;
        }
        // Confirm Overwrite
        // Prompt the user if the file exists.
        internal bool K(string[] ab, int ac, bool ae)
        {
            // Decides whether ab[0] may be written. A missing target is accepted; for an existing
            // one, the overwrite event may rename it or answer. Returns false if the answer is no,
            // if the target is read-only and izz is off, or if the test open fails.
            var af = false;
            // Original name, kept to see whether the event handler renamed the target.
            string ah = ab[0];
            var al = new RMM(ab[0]);
            bool[] am;
            FileInfo ao;
            RiM aq;
            var at = al.i();
            if (!at)
            {
                af = true;
            }
            else
            {
                am = new bool[] { izy };
                S(ab, am);
                // A changed name counts as permission: e.g. with izy false and the handler
                // renaming the target, af is still true.
                af = !StringEqualsProxy.Q<string, string>(ah, ab[0], 371, 329) || am[0];
            }
            // The name may have changed, so existence is checked again for the current target.
            al = new RMM(ab[0]);
            at = !al.i() || !af;
            if (!at)
            {
                ao = new FileInfo(ab[0]);
                at = !((EjX.x<FileSystemInfo>(ao, '˗', 'ʑ') & FileAttributes.ReadOnly) == FileAttributes.ReadOnly);
                if (!at)
                {
                    at = !izz;
                    if (!at)
                    {
                        // Only ReadOnly is cleared from the current attributes, keeping the
                        // others, before al.X() runs on the target.
                        EQa.x<FileSystemInfo>(ao, EjX.x<FileSystemInfo>(ao, '|', ':') & ~FileAttributes.ReadOnly, 'έ', 1017);
                        al.X();
                    }
                    else
                    {
                        // Reported as error 112; if the handler lets it go on, the method still
                        // returns false because af is now false.
                        af = false;
                        K(RvB.J<string, string, string>("File ", ab[0], " exists and is readonly.", '̷', 769), 112, ac, ab[0]);
                    }
                }
            }
            // The test open runs only for an accepted target when ae is false; it opens and closes
            // the file so write errors show up before any data is copied.
            at = !af ? true : ae;
            if (!at)
            {
                try
                {
                    aq = new RiM(ab[0]);
                    aq.bF();
                }
                catch (IOException ar)
                {
                    // Returns false here even when the handler lets the error pass.
                    K(TwoPartConcatProxy.B<string, string>("Unable to write file: ", CodedException.P(ar), '\u008E', 158), 112, ac, ab[0]);
                    return false;
                }
            }
            return af;
        }
        // XMethod to start the output stream.
        // This is virtual so that it can be overridden by the filter streams.
        protected internal virtual bool Vo()
        {
            string[] ab;
            bool ac;
            bool bd;
            var ah = !this.T();
            if (!ah)
            {
                this.X(125, "Component is busy.");
            }
            // The progress count and abort flag start fresh for each output run.
            l = 0;
            F = false;
            // With no archive name, output has to go to the archiveOutputStream stream or to streaming (G).
            // Otherwise nothing would be produced, and error 119 is raised.
            ah = !StringEqualsProxy.Q<string, string>(archiveFilePath, "", 590, 628);
            if (!ah)
            {
                ah = !(archiveOutputStream == null);
                if (!ah)
                {
                    ah = G;
                    if (!ah)
                    {
                        X(119, "No output would be produced. Specify an archive or enable streaming.");
                    }
                }
                // Stream or streamed output needs no file preparation, so the run goes ahead.
                bd = true;
            }
            else
            {
                try
                {
                    ab = new string[] { this.archiveFilePath };
                    // The folders are made first, so the test open in K finds them. The name is
                    // passed in an array so the overwrite handler can change it; the folders of a
                    // changed name are made below.
                    S(this.archiveFilePath);
                    ac = K(ab, 0, false);
                    // The overwrite handler may have renamed the target, so the current name
                    // becomes the archive path.
                    this.archiveFilePath = ab[0];
                    ah = !ac;
                    if (!ah)
                    {
                        S(this.archiveFilePath);
                    }
                    // false means the overwrite was declined or failed, and the caller should not
                    // write.
                    bd = ac;
                }
                catch (IOException al)
                {
                    this.X(al);
                    bd = false;
                }
            }
            return bd;
        }
        // Create necessary directories
        protected internal void S(string ab)
        {
            // FQ gives the folder part, e.g. "out/sub/a.zip" gives "out/sub", and a name with no
            // separator gives an empty folder part.
            var ac = this.FQ(ab);
            RMM ae;
            bool af;
            var ah = ac != null && aR.h<string>(ac, '˯', 'ʊ') != 0;
            if (ah)
            {
                ae = new RMM(ac);
                // Folders are made only when missing, and a failure raises error 113.
                ah = ae.i();
                if (!ah)
                {
                    af = this.E(ac);
                    ah = af;
                    if (!ah)
                    {
                        this.X(113, "Failed to create necessary directories.");
                    }
                }
            }
        }
        private bool E(string ab)
        {
            string ac;
            try
            {
                // Any exception, including one from resolving the path, turns into false so S can
                // raise its own error.
                ac = new RMM(ab).H();
                Fdg.L<string>(Http2ConnectionState.T<string>(ac, 144, '¹'), 'ɡ', 'ɋ');
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        // Common DeCompression for the Write() and Extract() methods
        internal bool K(string ab, string ac, StreamWrapperBase ae, long af, int ah, bool al)
        {
            // Copies from ae into file ab and returns true; returns false with no target name and
            // no streaming, or when the overwrite is declined. ac is the name given to progress
            // events, af the date for the file, ah the index given to error events, and al goes to
            // the overwrite check and the file open.
            StreamWrapperBase am;
            string[] ao;
            byte[] aq;
            int ar;
            int @as;
            int at;
            bool bd;
            // With an empty target name the data can only be streamed, so G is required.
            var bh = !StringEqualsProxy.Q<string, string>(ab, "", 67, 121) || G;
            if (!bh)
            {
                return false;
            }
            am = null;
            // A file is opened only for a non-empty name with WriteToFile on; otherwise am stays
            // null and the data only feeds the events.
            bh = StringEqualsProxy.Q<string, string>(ab, "", 431, 405) || !izs;
            if (!bh)
            {
                bh = StringEqualsProxy.Q<string, string>(archiveFilePath, "", 987, 993);
                if (!bh)
                {
                    // Both paths are resolved through RMM.H() before comparing, so an extracted
                    // file whose resolved path is the archive is refused.
                    bh = !StringEqualsProxy.Q<string, string>(new RMM(ab).H(), new RMM(archiveFilePath).H(), 569, 515);
                    if (!bh)
                    {
                        throw new IOException("Archive may not be overwritten when decompressing.");
                    }
                }
                ao = new string[] { ab };
                // When al is true, the overwrite check also skips its test open.
                bh = K(ao, ah, al);
                if (!bh)
                {
                    return false;
                }
                ab = ao[0];
                am = ((StreamWrapperBase)new RCd(new RiM(ab, al)));
            }
            try
            {
                aq = new byte[izu];
                @as = 0;
                at = 0;
                bh = !(b);
                if (!bh)
                {
                    // Expected byte count, compared with the total copied once the loop ends.
                    at = ae.bh();
                }
                while ((ar = ae.cY(aq, 0, aq.Length)) > 0)
                {
                    bh = !F;
                    if (!bh)
                    {
                        // After an abort, the input is still read to its end, but nothing is
                        // counted, written or reported.
                        continue;
                    }
                    // When the input is an FSS and Vq() is false, progress is the input's own
                    // position from zI(); otherwise bytes read are added, e.g. three full chunks
                    // give 12288.
                    bh = !(ae is FSS) || Vq();
                    if (!bh)
                    {
                        l = ((FSS)(ae)).zI();
                    }
                    else
                    {
                        l += ar;
                    }
                    // Only streaming passes the bytes to the progress event; otherwise the event
                    // gets null with length 0.
                    bh = !G;
                    if (!bh)
                    {
                        H(aq, ar, ac, l);
                    }
                    else
                    {
                        H(null, 0, ac, l);
                    }
                    @as += ar;
                    bh = am == null;
                    if (!bh)
                    {
                        am.ck(aq, 0, ar);
                    }
                    dI(0);
                }
                // With no known total, a final event at 100 percent is fired.
                bh = !(x == 0);
                if (!bh)
                {
                    xs(ComponentCore.gfr, ac, 0, 100);
                }
                // e.g. 1000 bytes expected but 900 read gives error 156; the handler's flag starts
                // false, so it is thrown unless the handler sets it.
                bh = !(b && @as != at && !F);
                if (!bh)
                {
                    var ax = new bool[] { false };
                    var ay = "Unexpected EOF in archive.";
                    u(ay, 156, ah, ab, ax);
                    bh = ax[0];
                    if (!bh)
                    {
                        X(156, ay);
                    }
                }
            }
            catch (Exception az)
            {
                // On any failure the output is closed, ignoring close errors, and the failure is
                // rethrown as a CodedException through X.
                try
                {
                    bh = am == null;
                    if (!bh)
                    {
                        am.bF();
                    }
                }
                catch (Exception)
                {
                }
                X(az);
            }
            try
            {
                // Inputs of type Fvi or FSv are left open; a CodedException from closing any other
                // input is handled below.
                bh = ae is Fvi || ae is FSv;
                if (!bh)
                {
                    ae.bF();
                }
            }
            catch (CodedException bb)
            {
                try
                {
                    bh = am == null;
                    if (!bh)
                    {
                        am.bF();
                    }
                }
                catch (Exception)
                {
                }
                // Only error 127 (bad CRC) is handled here, and it is not reported after an abort.
                // Every other CodedException is thrown again unchanged.
                bh = !(bb.T() == 127);
                if (!bh)
                {
                    bh = F;
                    if (!bh)
                    {
                        K("The CRC checksum is incorrect.", 127, ah, ab);
                    }
                }
                else
                {
                    throw;
                }
            }
            // Same condition as when the file was opened, so am is set here.
            bh = StringEqualsProxy.Q<string, string>(ab, "", 675, 665) || !izs;
            if (!bh)
            {
                am.bF();
                // After an abort with DeleteOnAbort set, the written file goes to RMM.X() with
                // errors ignored; otherwise its date may be set.
                bh = !(F && izq);
                if (!bh)
                {
                    try
                    {
                        new RMM(ab).X();
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    // With PreserveModifiedTime, af becomes the file date; a false result or an
                    // exception raises error 128, which throws unless s is set or the handler lets
                    // it go on.
                    bh = !n;
                    if (!bh)
                    {
                        try
                        {
                            bd = new RMM(ab).f(af);
                            bh = bd;
                            if (!bh)
                            {
                                K("Unable to set file date.", 128, ah, ab);
                            }
                        }
                        catch (Exception)
                        {
                            K("Unable to set file date.", 128, ah, ab);
                        }
                    }
                }
            }
            return true;
        }
        // Read and set component-specific property from command string
        protected internal override string dx(RTZ ab)
        {
            // Names are matched in turn. When ab.a() is true, the current value is returned as
            // text, such as "True" for a set flag; otherwise the value read from ab is stored and
            // an empty string returned. Unknown names go to base.dx.
            object ac;
            var ae = !ab.y("encoding");
            if (!ae)
            {
                ae = !ab.a();
                if (!ae)
                {
                    ac = this.d;
                }
                else
                {
                    // Stored through u(string), which writes d.
                    this.u(ab.C());
                    ac = "";
                }
            }
            else
            {
                ae = !ab.y("overwritereadonlyfiles");
                if (!ae)
                {
                    ae = !ab.a();
                    if (!ae)
                    {
                        ac = "" + izz;
                    }
                    else
                    {
                        this.izz = ab.B();
                        ac = "";
                    }
                }
                else
                {
                    ae = !ab.y("DeleteOnAbort");
                    if (!ae)
                    {
                        ae = !ab.a();
                        if (!ae)
                        {
                            ac = "" + izq;
                        }
                        else
                        {
                            this.izq = ab.B();
                            ac = "";
                        }
                    }
                    else
                    {
                        ae = !ab.y("CloseStreamAfterCompress");
                        if (!ae)
                        {
                            ae = !ab.a();
                            if (!ae)
                            {
                                ac = "" + izr;
                            }
                            else
                            {
                                this.izr = ab.B();
                                ac = "";
                            }
                        }
                        else
                        {
                            ae = !ab.y("CloseStreamAfterExtract");
                            if (!ae)
                            {
                                ae = !ab.a();
                                if (!ae)
                                {
                                    ac = "" + I;
                                }
                                else
                                {
                                    this.I = ab.B();
                                    ac = "";
                                }
                            }
                            else
                            {
                                ae = !ab.y("WriteToFile");
                                if (!ae)
                                {
                                    ae = !ab.a();
                                    if (!ae)
                                    {
                                        ac = "" + izs;
                                    }
                                    else
                                    {
                                        this.izs = ab.B();
                                        ac = "";
                                    }
                                }
                                else
                                {
                                    ae = !ab.y("PreserveModifiedTime");
                                    if (!ae)
                                    {
                                        ae = !ab.a();
                                        if (!ae)
                                        {
                                            ac = "" + n;
                                        }
                                        else
                                        {
                                            this.n = ab.B();
                                            ac = "";
                                        }
                                    }
                                    else
                                    {
                                        ae = !ab.y("fileHashAlgorithm");
                                        if (!ae)
                                        {
                                            ae = !ab.a();
                                            if (!ae)
                                            {
                                                ac = "" + y;
                                            }
                                            else
                                            {
                                                this.y = ab.m();
                                                ac = "";
                                            }
                                        }
                                        else
                                        {
                                            ac = base.dx(ab);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return (string)ac;
        }
        public void H(byte[] ab, int ac, string ae, long af)
        {
            // The percentage is af against x, e.g. af 500 of x 2000 gives 25; with x at 0 it stays
            // 0.
            var ah = 0L;
            byte[] al;
            var am = x == 0;
            if (!am)
            {
                ah = (100 * af / x);
            }
            // A partly filled buffer is copied to an array of exactly ac bytes so the event sees
            // only valid data; a length of 0 or a full buffer is passed as is, which also lets K
            // pass null with length 0.
            am = ac == 0 || !(ac < ab.Length);
            if (!am)
            {
                al = new byte[ac];
                RMO.y(ab, 0, al, 0, ac);
                xs(al, ae, af, (int)(ah));
            }
            else
            {
                xs(ab, ae, af, (int)(ah));
            }
        }
        // Fires an Overall Progress Event
        protected internal virtual void xs(byte[] ab, string ac, long ae, int af)
        {
            // Each event method here forwards only when archiveEvents is set and otherwise does
            // nothing, leaving any flag arrays unchanged.
            var ah = this.archiveEvents == null;
            if (!ah)
            {
                archiveEvents.xz(ab, ac, ae, af);
            }
        }
        // Fires an ArchiveConfirmOverwrite Event
        public void S(string[] ab, bool[] ac)
        {
            // K reads ab[0] and ac[0] back after this call to learn the final name and answer.
            var ae = (this.archiveEvents == null);
            if (!ae)
            {
                this.archiveEvents.nn(ab, ac);
            }
        }
        // Fires an Error Event
        public void u(string ab, int ac, int ae, string af, bool[] ah)
        {
            var al = (archiveEvents == null);
            if (!al)
            {
                this.archiveEvents.lM(ab, ac, ae, af, ah);
            }
        }
        // Fires a ArchiveDecompressionStart Event
        public void v(int ab, bool[] ac)
        {
            var ae = (this.archiveEvents == null);
            if (!ae)
            {
                this.archiveEvents.no(ab, ac);
            }
        }
        // Fires the ArchiveDecompressionEnd event
        public void Z(int ab)
        {

            var ac = this.archiveEvents == null;
            if (!ac)
            {
                this.archiveEvents.zU(ab);
            }
        }
        // Converts archive separators in the specified pathname to the local separator
        protected internal string FJ(string ab)
        {
            // e.g. "a/b" becomes "a\b" when localSeparator is a backslash.
            var ac = nLF.n<string>(ab, '/', localSeparator, 'ĕ', 'ŏ');
            return (string)ac;
        }
        // Removes the drive from the specified pathname and uses archive separators
        protected internal string Fv(string ab)
        {
            // Everything up to and including the colon found is dropped, then local separators
            // become '/', e.g. "C:\dir\f.txt" gives "/dir/f.txt" with a backslash separator.
            var ac = CharIndexOfProxy.o<string>(ab, ':', 953, 908);
            object ae;
            var af = ac == -1;
            if (!af)
            {
                ab = TextByteUtil.BI(ab, ac + 1);
            }
            ae = nLF.n<string>(ab, localSeparator, '/', 'ʄ', '˞');
            return (string)ae;
        }
        // Extracts the path from a complete archive path
        protected internal string FQ(string ab)
        {
            // A separator at index 0 keeps just the root, e.g. "/a.txt" gives "/"; no separator
            // gives ""; a separator right after a colon beyond index 1 is kept, e.g. "C:\a.txt"
            // gives "C:\"; otherwise the part before the separator is returned.
            var ac = this.Fa(ab);
            object ae;
            var af = !(ac == 0);
            if (!af)
            {
                ae = TextByteUtil.Sk(ab, 0, 1);
            }
            else
            {
                af = !(ac == -1);
                if (!af)
                {
                    ae = "";
                }
                else
                {
                    af = ac <= 1 || !(RBg.m<string>(ab, ac - 1, 'ć', 'ċ') == ':');
                    if (!af)
                    {
                        ae = TextByteUtil.Sk(ab, 0, ac + 1);
                    }
                    else
                    {
                        ae = TextByteUtil.Sk(ab, 0, ac);
                    }
                }
            }
            return (string)ae;
        }
        // Extracts the file name from a complete archive path
        protected internal string FX(string ab)
        {
            // e.g. "a/b/c.txt" gives "c.txt", and a name with no separator is returned whole.
            var ac = this.Fa(ab);
            object ae;
            var af = !(ac == -1);
            if (!af)
            {
                ae = ab;
            }
            else
            {
                ae = TextByteUtil.BI(ab, ac + 1);
            }
            return ae as string;
        }
        // Returns the last occurence of a path separator in the string.
        // Returns -1 if no separators occur in the string
        protected internal int Fa(string ab)
        {
            var ac = CharIndexOfProxy.o<string>(ab, '\\', 714, 767);
            var ae = CharIndexOfProxy.o<string>(ab, '/', 59, 14);
            int af;
            // The larger of the two indexes wins, so mixed separators work, e.g. "a\b/c" gives 3.
            var ah = ac <= ae;
            if (!ah)
            {
                ae = ac;
            }
            af = ae;
            return af;
        }
        // A stub routine for Filter components to override.
        protected internal virtual bool Vq()
        {
            // Returning false makes K take progress from an FSS input's own position; returning
            // true makes it count bytes read.
            var ab = false;
            return ab;
        }
	}
}

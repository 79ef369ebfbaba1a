/*
 * Drives a JSON writer and a JSON reader behind one component. Every write call goes through
 * WriteToken, which checks the state, opens the output on a document's first token, inserts
 * commas, formats text through JsonWriterState and then advances the state. Once the state reaches
 * 4, the output is finished and an owned stream is closed. tQ feeds the reader Rpg from text D,
 * from a file path cfw or from a supplied stream, reading in chunks. dx maps option names onto
 * reader settings and the two stream-closing flags, and the raisers forward events to an optional
 * sink.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace kwo170n
{
    /// <summary>
    /// Writes JSON token by token through a small state machine held in JsonWriterState, and reads JSON input
    /// through Rpg. States: 0 = nothing written yet, 1 = inside an object expecting a property
    /// name, 2 = after a property name expecting its value, 3 = inside an array, 4 = document
    /// complete.
    /// </summary>
    internal sealed class Rpk : RdS, RHZ
    {
        // Constructor
        public Rpk(object eventSink, object owner) : base(owner)
        {
            this.state = new aa.u();
            this.state.D           = "";
            this.state.A         = new StringBuilder();
            this.state.cfw     = "";
            this.state.X     = "";
            this.ownsInputStream = false;
            this.ownsOutputStream = false;
            this.inputStream = null;
            this.outputStream = null;
            // ggz backs CloseInputStreamAfterProcess and state.e backs
            // CloseOutputStreamAfterProcess. Both start true, and WB does not change them, so a
            // reset keeps them.
            this.ggz = true;
            bool closeOutput = true;
            this.state.e = closeOutput;
            this.E = "";
            this.validate = true;
            this.state.K = new JsonWriterState();

            // The sink is optional; when it is not an IJsonReaderEvents it stays null and every event raiser
            // below becomes a no-op.
            if (!(eventSink is IJsonReaderEvents))
            {
            }
            else
            {
                this.eventSink = (IJsonReaderEvents)eventSink;
            }

            // The reader is created after K and before WB below, because WB resets both of them.
            this.state.F = new Rpg(this, base.A);
            gfz.P("UTF-8");
            // An CodedException thrown during the initial reset is swallowed so construction always
            // completes.
            try
            {
                WB();
            }
            catch (CodedException)
            {
            }
        }

        // Methods
        public bool Q()
        {
            return this.state.F.C();
        }

        public void f(bool value)
        {
            this.state.F.y(value);
        }

        // Properties
        public String J()
        {
            return this.state.D;
        }

        /// <summary>
        /// D is the text tQ parses when neither an input stream nor an input path is set.
        /// </summary>
        public void w(String value)
        {
            this.state.D = value;
        }

        /// <summary>
        /// A is where WriteOutput sends each piece of text when no output stream is set.
        /// </summary>
        public String i()
        {
            return nXk.Y<object>(this.state.A, 238, '£') as string;
        }

        /// <summary>
        /// Replaces A with a new builder and passes value into it, so text collected earlier is
        /// dropped.
        /// </summary>
        public void C(String value)
        {
            this.state.A = new StringBuilder();
            EpY.j<StringBuilder, string>(this.state.A, value, 821, '̫');
        }

        public String v()
        {
            return this.state.cfw;
        }

        /// <summary>
        /// cfw is the input path. When it is set, tQ opens it in place of D or a supplied stream.
        /// </summary>
        public void J(String value)
        {
            this.state.cfw = value;
        }

        public String L()
        {
            return this.state.X;
        }

        /// <summary>
        /// X is the output path. When it is set, OpenOutput writes to a file there rather than to a
        /// supplied stream or to A.
        /// </summary>
        public void u(String value)
        {
            this.state.X = value;
        }

        public bool O()
        {
            return this.overwrite;
        }

        /// <summary>
        /// Read by OpenOutput: while false, an existing file at X stops the write with error 305.
        /// </summary>
        public void S(bool value)
        {
            this.overwrite = value;
        }

        public bool S()
        {
            return this.validate;
        }

        public void D(bool value)
        {
            this.validate = value;
        }

        public ObjectVector a()
        {
            return (ObjectVector)this.state.F.iJ();
        }

        public ObjectVector B()
        {
            return new ObjectVector();
        }

        public String WQ()
        {
            return this.state.F.ii();
        }

        public void O(String value)
        {
            if (!TextByteUtil.ca(value))
            {
                throw new CodedException(ComponentCore.r, "Not yet implemented.");
            }
        }

        public int WJ()
        {
            return this.state.F.Z();
        }

        public String Wi()
        {
            return this.E;
        }

        /// <summary>
        /// E is a path checked after each parse in tQ; WB clears it.
        /// </summary>
        public void L(String value)
        {
            this.E = value;
        }

        public String Wv()
        {
            return this.state.F.iP();
        }

        public String WL()
        {
            return this.state.F.iH();
        }

        public void m(String value)
        {
            this.state.F.yP(value);
        }

        public String WO()
        {
            return this.state.F.it();
        }

        public String WS()
        {
            return this.state.F.iE();
        }

        public void P(String value)
        {
            if (!TextByteUtil.ca(value))
            {
                throw new CodedException(ComponentCore.r, "Not yet implemented.");
            }
        }

        public int Wa()
        {
            return this.state.F.E();
        }

        public void K(int value)
        {
            this.state.F.L(value);
        }

        public void Q(bool value)
        {
            this.state.F.yF(value);
        }

        /// <summary>
        /// Restores every property to its default and empties both the reader and the writer stack,
        /// so a later write starts again at state 0. An owned output stream is closed and dropped;
        /// other stream references are left in place and the ownership flags are cleared.
        /// </summary>
        public void WB()
        {
            this.E = "";
            this.state.D = "";
            this.state.A = new StringBuilder();
            this.state.cfw = "";
            this.state.X = "";
            this.overwrite = false;
            this.validate = true;
            this.ownsInputStream = false;
            if (this.ownsOutputStream && this.outputStream != null)
            {
                try
                {
                    this.outputStream.bF();
                }
                catch (IOException)
                {
                }
                this.outputStream = null;
            }
            this.ownsOutputStream = false;
            this.state.F.i();
            this.state.K.a();
        }

        /// <summary>
        /// Parses the configured input. With no stream and no path cfw, D goes to the reader in one
        /// yt call, without first resetting the reader. Otherwise the reader is reset first and the
        /// input is picked. A file at cfw is opened and owned. Failing that, the supplied stream is
        /// used and owned only when ggz is true. The text then reaches yt in chunks of up to 131072
        /// characters.
        /// </summary>
        public void tQ()
        {
            if (this.inputStream == null && !(yx(this.state.cfw) > 0))
            {
                this.state.F.yt(this.state.D);
            }
            else
            {
                try
                {
                    this.state.F.i();
                    if (yx(this.state.cfw) > 0)
                    {
                        this.inputStream = new RiX(this.state.cfw);
                        this.ownsInputStream = true;
                    }
                    else
                    {
                        this.ownsInputStream = this.ggz;
                    }
                    TextReader reader = HashtableProxy.y(this.inputStream, gfz.E());
                    char[] buffer = new char[131072];
                    int count = 0;
                    while ((count = TextReaderReadProxy.e<TextReader>(reader, buffer, 0, buffer.Length, 'ɍ', 559)) > 0)
                    {
                        this.state.F.yt(new string(buffer, 0, count));
                    }
                }
                catch (IOException ex)
                {
                    // Read failures become CodedException 305 naming cfw, which is empty when a
                    // supplied stream was used.
                    throw new CodedException(305, "Can't read file \"" + this.state.cfw + "\": " + CodedException.P(ex));
                }
                finally
                {
                    // An owned input stream is closed and cleared even after a failure, and a
                    // close error is ignored. A stream that is not owned stays set for the caller.
                    if (this.ownsInputStream && this.inputStream != null)
                    {
                        try
                        {
                            this.inputStream.bF();
                        }
                        catch (IOException)
                        {
                        }
                        this.inputStream = null;
                    }
                }
            }
            // When a path is set in E after parsing and the reader finds it, the reader is moved
            // there and an CodedException with code 0 is thrown carrying the reader's result from iE.
            if (aR.h<string>(this.E, 'ˎ', 'ʫ') <= 0)
            {
            }
            else
            {
                if (this.state.F.ys(this.E))
                {
                    this.state.F.yP(this.E);
                    throw new CodedException(0, this.state.F.iE());
                }
                else
                {
                }
            }
        }

        /// <summary>
        /// Allowed only once the document is complete (state 4); before that it throws 10232. By
        /// then FinishOutput has already closed and cleared an owned stream, so only a caller's
        /// stream still reaches bV here, with IO errors reported as 304.
        /// </summary>
        public void tJ()
        {
            if (this.state.K.C() != 4)
            {
                throw new CodedException(10232, "Invalid Action: Flush operation is not permitted in the current state.");
            }
            else
            {
            }

            if (this.outputStream == null)
            {
            }
            else
            {
                try
                {
                    this.outputStream.bV();
                }
                catch (IOException ex)
                {
                    throw new CodedException(304, CodedException.P(ex));
                }
            }
        }

        public void ti()
        {
            throw new CodedException(ComponentCore.r, "Not yet implemented.");
        }

        /// <summary>
        /// Each of these writers passes a fixed token code to WriteToken: 0 and 1 for object start
        /// and end, 2 and 3 for array start and end, and 4 for a property name.
        /// </summary>
        public void tv()
        {
            this.WriteToken("{", 0);
        }

        public void tL()
        {
            this.WriteToken("}", 1);
        }

        public void tO()
        {
            this.WriteToken("[", 2);
        }

        public void tS()
        {
            this.WriteToken("]", 3);
        }

        public void Z(String name)
        {
            this.WriteToken(name, 4);
        }

        /// <summary>
        /// Maps a value kind onto a token code. Kinds 0, 1 and 6 write the text raw, 2 writes it as
        /// a quoted escaped string, 3 as a number prepared by JsonWriterState.T, and 4 as a bool.
        /// Kind 5 writes the literal null and ignores value. Any other kind keeps the starting code
        /// 9, raw.
        /// </summary>
        public void y(String value, int valueType)
        {
            int tokenType = 9; int kind = valueType;

            switch (kind)
            {
                case 0:
                {
                    tokenType = 9;
                    break;
                }
                case 1:
                {
                    tokenType = 9;
                    break;
                }
                case 2:
                {
                    tokenType = 5;
                    break;
                }
                case 3:
                {
                    tokenType = 6;
                    break;
                }
                case 4:
                {
                    tokenType = 7;
                    value = SE.V<string>(Http2ConnectionState.T<string>(value, 4, '#'), 330, 378);
                    break;
                }
                case 5:
                {
                    tokenType = 8;
                    break;
                }
                case 6:
                {
                    tokenType = 9;
                    break;
                }
            }
            this.WriteToken(value, tokenType);
        }

        /// <summary>
        /// Writes a name and its value as one pair, so the object's state goes 1, then 2, then back
        /// to 1.
        /// </summary>
        public void T(String name, String value, int valueType)
        {
            this.Z(name);
            this.y(value, valueType);
        }

        /// <summary>
        /// Raw output: the caller's text is written unquoted and unescaped, so it must already be
        /// valid JSON.
        /// </summary>
        public void fG(String value)
        {
            this.y(value, 6);
        }

        public void ff(String value)
        {
            throw new CodedException(ComponentCore.r, "Not yet implemented.");
        }

        public void ta()
        {
            throw new CodedException(ComponentCore.r, "Not yet implemented.");
        }

        public void fw(String value)
        {
            throw new CodedException(ComponentCore.r, "Not yet implemented.");
        }

        /// <summary>
        /// The stream is used by the next tQ and closed there only when ggz is true. A set cfw
        /// takes precedence and replaces this reference.
        /// </summary>
        public void fI(StreamWrapperBase stream)
        {
            this.inputStream = stream;
        }

        /// <summary>
        /// The stream is used for the next document and closed at its end only when state.e is
        /// true. A set X takes precedence and replaces this reference.
        /// </summary>
        public void fC(StreamWrapperBase stream)
        {
            this.outputStream = stream;
        }

        public bool fV(String path)
        {
            bool result;
            result = this.state.F.ys(path);
            return result;
        }

        public bool fb(String path)
        {
            bool result;
            result = this.state.F.yn(path);
            return result;
        }

        /// <summary>
        /// These three query the object returned by state.F.ig() on every call, without keeping it.
        /// </summary>
        public int fe(int index)
        {
            int result;
            result = this.state.F.ig().C(index);
            return result;
        }
        public String fJ(int index)
        {
            String result;
            result = this.state.F.ig().a(index);
            return result;
        }

        public int tB()
        {
            int result;
            result = this.state.F.ig().B();
            return result;
        }

        /// <summary>
        /// Handles named options. For a known name, when option.a() is true the current value is
        /// returned as text. Otherwise the value from option.B(), or option.yx() for the two
        /// integer options, is stored and the result is empty. Unknown names fall through to
        /// base.dx.
        /// </summary>
        protected internal override String dx(RTZ option)
        {
            String result;
            if (option.y("CacheContent"))
            {
                if (option.a())
                {
                    result = this.state.F.S()+"";
                }
                else
                {
                    this.state.F.P(option.B());
                    result = ""; 
                }
            }
            else
            {
                if (option.y("ReturnRawString"))
                {
                    if (option.a())
                    {
                        // ReturnRawString is the opposite of the reader's flag, so both the read
                        // and the write negate it.
                        result = (!this.state.F.H())+"";
                    }
                    else
                    {
                        this.state.F.a(!option.B());
                        result = "";
                    }
                }
                else
                {
                    if (option.y("IgnoreExtraChars"))
                    {
                        if (option.a())
                        {
                            result = this.state.F.X()+"";
                        }
                        else
                        {
                            this.state.F.m(option.B());
                            result = "";
                        }
                    }
                    else
                    {
                        if (option.y("FireEventsOnBrackets"))
                        {
                            if (option.a())
                            {
                                result = this.state.F.D()+"";
                            }
                            else
                            {
                                this.state.F.B(option.B());
                                result = "";
                            }
                        }
                        else
                        {
                            if (option.y("XPathZeroBased"))
                            {
                                if (option.a())
                                {
                                    result = this.state.F.u()+"";
                                }
                                else
                                {
                                    this.state.F.yy(option.B());
                                    result = "";
                                }
                            }
                            else
                            {
                                if (option.y("TrackNameStackIndexes"))
                                {
                                    if (option.a())
                                    {
                                        result = this.state.F.a()+"";
                                    }
                                    else
                                    {
                                        this.state.F.yx(option.B());
                                        result = "";
                                    }
                                }
                                else
                                {
                                    if (option.y("FireEndElementBeforeStackUpdate"))
                                    {
                                        if (option.a())
                                        {
                                            result = this.state.F.v()+"";
                                        }
                                        else
                                        {
                                            this.state.F.yk(option.B());
                                            result = "";
                                        }
                                    }
                                    else
                                    {
                                        if (option.y("StringProcessingOptions"))
                                        {
                                            if (option.a())
                                            {
                                                // StringProcessingOptions goes through Wa and K, the
                                                // same path as the public accessors.
                                                result = Wa()+"";
                                            }
                                            else
                                            {
                                                K(option.yx());
                                                result = "";
                                            }
                                        }
                                        else
                                        {
                                            if (option.y("XpathNotation"))
                                            {
                                                if (option.a())
                                                {
                                                    result = this.state.F.g()+"";
                                                }
                                                else
                                                {
                                                    this.state.F.C(option.yx());
                                                    result = "";
                                                }
                                            }
                                            else
                                            {
                                                if (option.y("CloseInputStreamAfterProcess"))
                                                {
                                                    if (option.a())
                                                    {
                                                        // The two stream-closing options are held in this
                                                        // class, not in the reader, and are read by tQ and
                                                        // OpenOutput.
                                                        result = this.ggz+"";
                                                    }
                                                    else
                                                    {
                                                        this.ggz = option.B();
                                                        result = "";
                                                    }
                                                }
                                                else
                                                {
                                                    if (option.y("CloseOutputStreamAfterProcess"))
                                                    {
                                                        if (option.a())
                                                        {
                                                            result = this.state.e+"";
                                                        }
                                                        else
                                                        {
                                                            this.state.e = option.B();
                                                            result = "";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (option.y("ShowXTextForComplexElement"))
                                                        {
                                                            if (option.a())
                                                            {
                                                                result = "" + this.state.F.m();
                                                            }
                                                            else
                                                            {
                                                                // This option is set with yF, the same setter
                                                                // Q(bool) uses, but read through F.m().
                                                                this.state.F.yF(option.B());
                                                                result = "";
                                                            }
                                                        }
                                                        else
                                                        {
                                                            result = (base.dx(option));
                                                        }
                                                    }
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Disposes the reader before the base class cleans up; no stream is closed here.
        /// </summary>
        public override void GV(bool disposing)
        {
            if (this.state.F == null)
            {
            }
            else
            {
                this.state.F.Dispose();
            }
            base.GV(disposing);
        }

        public override void YI(int code, String message)
        {
            if (this.eventSink == null)
            {
            }
            else
            {
                this.eventSink.Ij(code, message);
            }
        }

        public void jo(String text)
        {
            if (this.eventSink == null)
            {
            }
            else
            {
                this.eventSink.nG(text);
            }
        }

        public void sU(String text)
        {
            if (this.eventSink == null)
            {
            }
            else
            {
                this.eventSink.nd(text);
            }
        }

        public void jd(String text)
        {
            if (this.eventSink == null)
            {
            }
            else
            {
                this.eventSink.nj(text);
            }
        }

        public void sW(String text)
        {
            if (this.eventSink == null)
            {
            }
            else
            {
                this.eventSink.nb(text);
            }
        }

        /// <summary>
        /// WriteOutput raises this with every piece before it reaches the output, so a sink sees
        /// each comma and token separately.
        /// </summary>
        public void fu(String text)
        {
            if (this.eventSink == null)
            {
            }
            else
            {
                this.eventSink.ns(text);
            }
        }

        /// <summary>
        /// The central write step, where token codes 5 to 9 count as values. The order matters. The
        /// state is checked first, so a rejected token writes nothing. The output is opened only
        /// for a document's first token (state 0). The comma is decided from the item count before
        /// the count changes. The state advances only after the text is written.
        /// </summary>
        private void WriteToken(String text, int tokenType)
        {
            bool isValue = tokenType > 4 && tokenType < 10;
            int currentState = this.state.K.C();

            this.CheckState(currentState, tokenType);
            if (currentState != 0)
            {
            }
            else
            {
                this.OpenOutput();
            }

            // A comma goes before a property when its object already holds an item, and before a
            // value or nested container when its array already holds one. Object items are counted
            // per value, not per name, so after {"a":1 the count is 1 and the next name gets a
            // comma.
            if (currentState == 1 && tokenType == 4 && this.state.K.D() > 0 || currentState == 3 && (isValue || tokenType == 0 || tokenType == 2) && this.state.K.D() > 0)
            {
                this.WriteOutput(",");
            }
            else
            {
            }
            switch (tokenType)
            {
                // Starting a nested container counts as an item of its parent, so the parent's
                // count rises before the new frame is pushed. This is why [{},{}] gets its comma
                // before the second '{'.
                case 0:
                    if (!this.state.K.O())
                    {
                    }
                    else
                    {
                        this.state.K.w();
                    }
                    this.state.K.w(0);
                    this.state.K.P(1);
                    break;
                case 1:
                    // Ending a container pops its frame. When that frame was the outermost one,
                    // the state becomes 4.
                    this.state.K.i();
                    break;
                case 2:
                    if (!this.state.K.O())
                    {
                    }
                    else
                    {
                        this.state.K.w();
                    }
                    this.state.K.w(1);
                    break;
                case 3:
                    this.state.K.i();
                    break;
                case 4:
                    // Property names are escaped and quoted, and the colon is written in the same
                    // piece.
                    text = (("\"" + this.state.K.C(text) + "\":"));
                    break;
                case 5:
                    text = (("\"" + this.state.K.C(text) + "\""));
                    break;
                case 6:
                    text = this.state.K.T(text);
                    break;
                case 7:
                {
                    // Bools are written as given, but text other than "true" or "false" throws
                    // 10232.
                    if (StringEqualsProxy.Q<string, string>(text, "true", 812, 790) || StringEqualsProxy.Q<string, string>(text, "false", 14, 52))
                    {
                    }
                    else
                    {
                        throw new CodedException(10232, "Bool values must be either \'true\' or \'false\'.");
                    }
                    break;
                }
                case 8:
                    text = "null";
                    break;
                case 9:
                    break;
            }
            this.WriteOutput(text);
            // After a value or a closing bracket, the enclosing context moves on. At top level the
            // document becomes complete (4), inside an object waiting for a value (2) it returns
            // to expecting a name (1), and inside an array it stays 3. Example: tv, Z("a"),
            // y("1",3), tL pass through states 1, 2, 1 and then 4, writing {, "a":, 1 and }.
            if (!(!isValue && tokenType!=1 && tokenType != 3))
            {
                if (!this.state.K.O())
                {
                    this.state.K.P(4);
                }
                else
                {
                    if (this.state.K.C() != 2)
                    {
                    }
                    else
                    {
                        this.state.K.P(1);
                    }
                }
            }
            else
            {
            }

            if (tokenType != 4)
            {
            }
            else
            {
                // A property name moves its object to state 2, so only a value or a container
                // start may follow.
                this.state.K.P(2);
            }

            // Only values are counted here. Containers were counted when they started, so a
            // closing bracket does not count them twice.
            if (this.state.K.O() && isValue)
            {
                this.state.K.w();
            }
            else
            {
            }
            // Reaching state 4 finishes the output right after the last token, without a separate
            // call.
            if (this.state.K.C() != 4)
            {
            }
            else
            {
                this.FinishOutput();
            }
        }

        /// <summary>
        /// Allowed tokens per state are as follows. State 0 takes any start or value, 1 only a
        /// property or object end, and 2 a value or a start. State 3 takes a value, a start or an
        /// array end, and 4 takes nothing. Every refusal throws CodedException 10232.
        /// </summary>
        private void CheckState(int currentState, int tokenType)
        {
            switch (currentState)
            {
                case 0:
                    {
                        if (tokenType == 1 || tokenType == 3 || tokenType == 4)
                        {
                            throw new CodedException(10232, "Invalid Action: EndObject, EndArray and Property operations are not permitted in the current state.");
                        }
                        break;
                    }
                case 1:
                    {
                        if (tokenType != 4 && tokenType != 1)
                        {
                            throw new CodedException(10232, "Invalid Action: Only properties may be written in the current state.");
                        }
                        else
                        {
                        }
                        break;
                    }
                case 2:
                    {
                        if (tokenType == 1 || tokenType == 3 || tokenType == 4)
                        {
                            throw new CodedException(10232, "Invalid Action: EndObject, EndArray and Property operations are not allowed in the current state.");
                        }
                        break;
                    }
                case 3:
                    {
                        if (tokenType == 1 || tokenType == 4)
                        {
                            throw new CodedException(10232, "Invalid Action: EndObject and Property operations are not allowed in the current state.");
                        }
                        break;
                    }
                case 4:
                    {
                        throw new CodedException(10232, "Invalid Action: Data cannot be written in the current state.");

                    }
            }
        }

        /// <summary>
        /// Chooses the target for a new document. With no stream and no output path (yx(X) not
        /// positive), only A is touched, and output then collects there. A path takes precedence:
        /// the file is opened and owned, or refused when it exists and overwrite is false.
        /// Otherwise a supplied stream is owned only when state.e is true. Failures become
        /// CodedException 305.
        /// </summary>
        private void OpenOutput()
        {
            if (this.outputStream == null && !(yx(this.state.X) > 0))
            {
                MelmeTro.FeedOps.Join.t<StringBuilder>(this.state.A, 0, 979, 968);
            }
            else
            {
                try
                {
                    if (yx(this.state.X) > 0)
                    {
                        if (!this.overwrite && File.Exists(this.state.X))
                        {
                            throw new IOException("File already exists.");
                        }
                        this.outputStream = new RiM(this.state.X);
                        this.ownsOutputStream = true;
                    }
                    else
                    {
                        this.ownsOutputStream = this.state.e;
                    }
                }
                catch (IOException ex)
                {
                    throw new CodedException(305, "Cannot write file \"" + this.state.X + "\": " + CodedException.P(ex));
                }
            }

        }

        private void WriteOutput(String text)
        {
            this.fu(text);
            if (this.outputStream == null)
            {
                EpY.j<StringBuilder, string>(this.state.A, text, 490, 'Ǵ');
            }
            else
            {
                try
                {
                    // Each piece is converted to bytes by TextByteUtil.BK with gfz.r(). A write
                    // error reports path X, which is empty for a supplied stream.
                    this.outputStream.jY(TextByteUtil.BK(text, gfz.r()));
                }
                catch (IOException ex)
                {
                    throw new CodedException(305, "Cannot write file \"" + this.state.X + "\": " + CodedException.P(ex));
                }
            }
        }

        /// <summary>
        /// Runs once the document is complete. bV is called on any output stream, ignoring its
        /// IOException. An owned stream is then closed with bF and cleared, so the next document
        /// opens its output again, while a caller's stream stays set.
        /// </summary>
        private void FinishOutput()
        {
            if (this.outputStream == null)
            {
            }
            else
            {
                try
                {
                    this.outputStream.bV();
                }
                catch (IOException)
                {
                }
            }

            if (!this.ownsOutputStream)
            {
            }
            else
            {
                if (this.outputStream == null)
                {
                }
                else
                {
                    try
                    {
                        this.outputStream.bF();
                    }
                    catch (IOException)
                    {
                    }
                    this.outputStream = null;
                }
            }
        }

        private bool overwrite;
        /// <summary>
        /// Ownership flags mark streams this class must close. tQ closes an owned input stream, and
        /// FinishOutput and WB close an owned output stream.
        /// </summary>
        private bool ownsInputStream;
        private bool ownsOutputStream;
        private StreamWrapperBase inputStream;
        private StreamWrapperBase outputStream;
        private bool validate;
        private IJsonReaderEvents eventSink;
        /// <summary>
        /// state bundles input text D, output builder A, input path cfw, output path X, flag e,
        /// reader F and writer stack K.
        /// </summary>
        private aa.u state;
        /// <summary>
        /// Token codes given to WriteToken; codes 5 through 9 count as values.
        /// </summary>
        private const int TokenStartObject = 0;
        private const int TokenEndObject = 1;
        private const int TokenStartArray = 2;
        private const int TokenEndArray = 3;
        /// <summary>
        /// Public values 0 to 4, equal to the first five token codes.
        /// </summary>
        public const int q = 0;
        public const int N = 1;
        public const int hcl = 2;
        public const int M = 3;
        public const int p = 4;
        private const int TokenProperty = 4;
        private const int TokenString = 5;
        private const int TokenNumber = 6;
        private const int TokenBool = 7;
        private const int TokenNull = 8;
        private const int TokenRaw = 9;
        public const int I = 0;
        public const int e = 1;
        public const int W = 2;
        internal sealed class aih
        {
            internal String J;
            internal Object i;
        }

        internal sealed class aii
        {
            internal bool w;
        }
    }

    /// <summary>
    /// One frame of the writer stack: T is the kind it was made with, B the number of items written
    /// into it, and x its writer state.
    /// </summary>
    internal sealed class Rpn
    {
        public int T = 0;
        public int B = 0;
        public int x = 1;

        /// <summary>
        /// Kind 1 (array) starts in state 3, and any other kind keeps state 1, an object expecting
        /// a name.
        /// </summary>
        public Rpn(int kind)
        {
            this.T = kind;
            if (kind == 1)
                this.x = 3;
            else
            {
            }
        }

        internal static void R<T0>(T0 component, char key, short check) where T0 : MarshalByValueComponent
        {
            if ((check ^ key) - 95 == 0)
            {
                component.Dispose();
            }
        }

        [StructLayout(LayoutKind.Auto)]
        internal struct v
        {
            internal uint[] F;
            internal byte[] g;
        }
    }
}

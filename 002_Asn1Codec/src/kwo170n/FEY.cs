/*
 * Reads and writes PGP ASCII armor: a BEGIN line naming the block type, "Key: value" headers, a
 * blank line, the body, an "=" checksum line and a matching END line. For signed messages it also
 * handles a dash-escaped cleartext section followed by a signature block. E and u handle one whole
 * armored text held in a GrowableByteBuffer. r with SS/K reads from a StreamWrapperBase, and SD,
 * then m/a, then Vd writes to one, working in chunks of up to 1572864 bytes. Both directions share
 * ParseLine's state machine in parseState and a running 24-bit checksum kept in context.e.
 */
using System;

namespace kwo170n
{
    /// <summary>
    /// Header keys live in headerKeys and header values in context.f, as two parallel lists indexed
    /// together.
    /// </summary>
    internal sealed class FEY : RdE, FEj, FEw
    {
        public FEY() : base()
        {
            this.context = new Edu.R();
            headerKeys = new Fpv();
            this.context.f = new Fpv();
            armorData = new GrowableByteBuffer();
            hashValues = new GrowableByteBuffer();
            this.context.w = new GrowableByteBuffer();
            // context.V holds body bytes: decoded ones waiting to be handed out when reading, and
            // raw ones waiting to be encoded when writing. 1572864 is the fill limit checked
            // against it everywhere.
            this.context.V = new byte[1572864];
            base.D = new GrowableByteBuffer();
            // lineBuffer has two roles. When reading it holds raw input not yet split into lines,
            // and context.b counts its bytes. When writing it holds pending cleartext bytes, and
            // context.b counts those.
            lineBuffer = new byte[1572864];
            // ResetState empties the header lists, so the Version header must be added after it.
            // Any later E or r call calls ResetState again and drops that header.
            ResetState();
            string version = FgL.T();
            if (!TextByteUtil.ca(version))
            {
                headerKeys.C("Version");
                this.context.f.C(version);
            }

            readPosition = 0;
            bufferLength = 0;
            linePosition = 0;
            this.context.b = 0;
            this.context.e = 0;
            this.context.J = null;
            outputStream = null;
            this.context.u = null;
        }

        public int v()
        {
            var count = headerKeys.r();
            return count;
        }

        public void S(int count)
        {
            // Both lists are resized together, so key index i always pairs with value index i.
            headerKeys.u(count);
            this.context.f.u(count);
        }

        public string D(int index)
        {
            var key = headerKeys.w(index);
            return key;
        }

        public void f(int index, string key)
        {
            headerKeys.D(index, key);
        }

        public string v(int index)
        {
            return this.context.f.w(index);
        }

        public void P(int index, string value)
        {
            this.context.f.D(index, value);
        }

        /// <summary>
        /// Type codes are the constants near the end of the class. ArmorName turns them into block
        /// names.
        /// </summary>
        public int O() { var type = this.context.G; return type; }
        public void T(int type) { this.context.G = type; }
        /// <summary>
        /// The line length is 64 after ResetState. WriteHeader uses it as the header folding width,
        /// and FlushBuffers uses it as the number of encoded characters per body line.
        /// </summary>
        public int g() { var length = this.context.I; return length; }
        public void X(int length) { this.context.I = length; }
        /// <summary>
        /// This flag (base.q) turns header folding in WriteHeader on or off. ResetState sets it to
        /// true.
        /// </summary>
        public bool u() { var fold = base.q; return fold; }
        public void y(bool fold) { base.q = fold; }
        public string X() { return this.context.w.i(); }
        public void N(string text) { this.context.w.m(text); }
        /// <summary>
        /// Holds every Hash header value of a signed message, joined with commas by ParseLine.
        /// </summary>
        public string w() { var hash = hashValues.i(); return hash; }
        public void L(string hash) { hashValues.m(hash); }

        public byte[] Q()
        {
            var data = armorData.w();
            return data;
        }

        public int E() { var length = armorData.O(); return length; }

        public void D(byte[] data, int length)
        {
            armorData.g(data, length);
        }

        /// <summary>
        /// Always returns 0.
        /// </summary>
        public int Vt()
        {
            return 0;
        }

        /// <summary>
        /// Decodes a whole armored text. Each line goes through ParseLine, and its decoded bytes
        /// are routed by the state that results. With partial set, the consumed part is dropped
        /// from input so that a following call can parse the next block.
        /// </summary>
        public void E(GrowableByteBuffer input, bool partial)
        {
            // Empty input is rejected before any state is reset.
            if (input.O() <= 0)
            {
                throw new CodedException(101, FgL.pH(101));
            }

            ResetState();
            var line = new GrowableByteBuffer();
            var decoded = new GrowableByteBuffer();
            int end = 0, start = 0;
            var text = input.i();
            do
            {
                start = end;
                // The next "\n" at or after start is located. A negative result means there are no
                // more newlines, so the last line runs to the end of the input.
                end = EZn.y<string, string>(text, "\n", start, 159, 236);
                end = (end < 0) ? input.O() : end;
                line.m(TextByteUtil.Sk(text, start, end));
                FgL.pK(line);
                decoded.D();
                ParseLine(line, decoded);
                // The switch uses the state after parsing, so a line that changes state is routed
                // under its new state.
                switch (parseState)
                {
                    case StateSignedText:
                        this.context.w.u(decoded.w(), decoded.O());
                        break;
                    case StateData:
                        armorData.u(decoded.w(), decoded.O());
                        break;
                    case StateChecksum:
                        var checksum = new GrowableByteBuffer();
                        // f() is applied to the collected body in place, so the checksum is
                        // computed over its converted form and then compared with the four
                        // characters ParseLine stored.
                        armorData.f();
                        ComputeChecksum(armorData, checksum);
                        if (!checksum.Sc(decoded.i()))
                        {
                            throw new CodedException(103, FgL.pH(103));
                        }

                        break;
                }

                // Steps past the newline so the next line starts just after it. Once end exceeds
                // the input length the loop stops.
                end++;
            } while (end <= input.O() && parseState != StateDone);

            // A missing END line is an error. The one exception is a partial call that never met a
            // BEGIN line, for example input made only of blank lines, which leaves StateBegin.
            if (!(parseState == StateDone || partial && parseState == StateBegin))
            {
                throw new CodedException(101, FgL.pH(101));
            }

            if (partial)
            {
                input.Sz(end);
            }
        }

        /// <summary>
        /// Writes a complete armor block for the current type, taking the body from armorData. For
        /// a signed message it first writes the cleartext section and then continues as a signature
        /// block.
        /// </summary>
        public void u(GrowableByteBuffer output)
        {
            var checksum = new GrowableByteBuffer();
            int type = this.context.G;
            // For a signed message, each line of the stored text is dash-escaped and written after
            // the signed header.
            if (type == FEY.V)
            {
                WriteHeader(type, output, true);
                int end = 0, start = 0;
                do
                {
                    start = end;
                    end = this.context.w.O("\n", start);
                    end = (end < 0) ? this.context.w.O() : end;
                    var line = new GrowableByteBuffer();
                    line.P(this.context.w.Sb(start), end - start);
                    EscapeLine(line);
                    output.S(line.i());
                    end++;
                } while (end <= this.context.w.O());
                // Once the cleartext is out, the block continues as a signature. Its BEGIN, header
                // and END lines therefore use that type's name.
                type = FEY.b;
            }

            WriteHeader(type, output, false);
            output.ul(armorData.w(), armorData.O());
            // Ensures the checksum line starts on a line of its own, even when the body text lacks
            // a trailing newline.
            if (output.Sp(output.O() - 1) != '\n')
            {
                output.S(Rdn.h);
            }

            output.S(ChecksumPrefix);
            ComputeChecksum(armorData, checksum);
            output.S(checksum.i());
            output.S(Rdn.h);
            output.S(EndPrefix);
            output.S(ArmorName(type));
            output.S(Dashes);
            output.S(Rdn.h);
        }

        /// <summary>
        /// Returns the index of the first header whose key matches, or -1 when FgL.pa rejects the
        /// key or no key matches. The scan is linear over all headers.
        /// </summary>
        public int m(string key)
        {
            if (FgL.pa(key))
            {
                return -1;
            }

            for (var index = 0; index < this.v(); ++index)
            {
                if (StringEqualsProxy.Q<string, string>(key, this.D(index), 857, 867))
                {
                    return index;
                }
            }

            return -1;
        }

        /// <summary>
        /// The listener receives the byte count of every raw read, through ReportProgress.
        /// </summary>
        public void SR(FEM listener)
        {
            this.context.u = listener;
        }

        /// <summary>
        /// Starts streaming decode from input. It reads one byte to decide whether the stream is
        /// armored. If it is, header lines are consumed until the body begins, so the next SS/K
        /// call returns body bytes.
        /// </summary>
        public void r(StreamWrapperBase input, bool allowEmpty)
        {
            ResetState();
            this.context.J = input;
            // The running checksum begins at the seed value that ComputeChecksum also uses.
            this.context.e = 11994318;
            var first = new byte[1];
            try
            {
                int count = this.context.J.cY(first, 0, 1);
                // With allowEmpty false, a stream that yields no byte at all is an error. With
                // allowEmpty true, it falls through to pass-through mode.
                if (!allowEmpty && count < 1)
                {
                    throw new CodedException(141, FgL.pH(141));
                }

                ReportProgress(count);
                // When the first byte fails FgL.pu, the stream is read as-is (type ixf). That byte
                // is kept in context.V so the first SS call returns it.
                if (count < 1 || !FgL.pu((byte) (first[0] & 0xff)))
                {
                    if (count > 0)
                    {
                        this.context.V[bufferLength++] = (byte) (first[0] & 0xff);
                    }

                    this.context.G = FEY.ixf;
                    return;
                }
            }
            catch (System.IO.IOException ex)
            {
                throw new CodedException(115, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(ex), '\u029E', 654));
            }
            // push the byte already read back in front of the header line
            var line = new GrowableByteBuffer();
            line.g(first, 1);

            GrowableByteBuffer decoded = new GrowableByteBuffer();
            // Stops as soon as the state reaches any body or checksum state. Blank lines before
            // BEGIN are skipped by ParseLine.
            do
            {
                int result = 0;
                result = ReadLine(line);
                if (result < 0)
                {
                    throw new CodedException(101, FgL.pH(101));
                }

                ParseLine(line, decoded);
                line.D();
                decoded.D();
            } while (parseState != StateSignedText && parseState != StateData && parseState != StateChecksum);
        }

        public int ne(byte[] buffer, int length)
        {
            int count = K(buffer, length, false);
            return count;
        }

        /// <summary>
        /// Fills buffer with up to length body bytes and returns how many were stored, or -1 if not
        /// even one byte was available. The first byte always goes to buffer[0], so length must be
        /// at least 1.
        /// </summary>
        public int K(byte[] buffer, int length, bool signedText)
        {
            int count = this.SS(signedText);
            if (count == -1)
            {
                return count;
            }

            buffer[0] = (byte) count;
            count = 1;
            --length;
            int chunk = 0;
            while (length > 0)
            {
                // A refill that yields no bytes means the input is exhausted, so a short count is
                // returned.
                if (readPosition >= bufferLength)
                {
                    FillBuffer(signedText);
                    if (bufferLength == 0)
                    {
                        return count;
                    }
                }

                // The copy is limited by both the request and what is buffered. For example,
                // asking for 10 bytes with 4 buffered copies 4, refills, and then copies up to 6
                // more.
                chunk = length < bufferLength - readPosition ? length : bufferLength - readPosition;
                FgL.lV(this.context.V, readPosition, buffer, count, chunk);
                length -= chunk;
                readPosition += chunk;
                count += chunk;
            }

            return count;
        }

        public int VU() { var value = this.SS(false); return value; }

        /// <summary>
        /// Returns the next body byte as 0..255, or -1 once FillBuffer brings in nothing. The &amp;
        /// 0xff keeps bytes of 128 and above from turning negative.
        /// </summary>
        public int SS(bool signedText)
        {
            var value = -1;
            if (readPosition >= bufferLength)
            {
                FillBuffer(signedText);
                if (bufferLength == 0)
                {
                    return value;
                }
            }

            value = this.context.V[readPosition++] & 0xff;
            return value;
        }

        /// <summary>
        /// Begins streaming encode to output. Counters are cleared and the checksum is seeded.
        /// Unless in pass-through mode, the BEGIN line and headers are written at once, so the type
        /// and headers must be set before this call.
        /// </summary>
        public void SD(StreamWrapperBase output)
        {
            outputStream = output;
            base.D.D();
            readPosition = 0;
            bufferLength = 0;
            linePosition = 0;
            this.context.b = 0;
            this.context.e = 11994318;
            if (this.context.G == FEY.ixf)
            {
                return;
            }

            // A signed message starts in the cleartext state. FlushBuffers later switches it to
            // data when it writes the signature header.
            parseState = (this.context.G == FEY.V) ? StateSignedText : StateData;
            var header = new GrowableByteBuffer();
            WriteHeader(this.context.G, header, this.context.G == FEY.V);
            Write(header.w(), 0, header.O());
        }

        /// <summary>
        /// Ends a streamed encode: pending bytes are flushed, and the footer is written with the
        /// checksum of every body byte that was written. Pass-through mode writes no footer.
        /// </summary>
        public void Vd(bool finish)
        {
            if (this.context.G == FEY.ixf)
            {
                return;
            }

            FlushBuffers(false);
            // After FlushBuffers, base.D may still hold encoded characters that were fewer than
            // one full line. They go out here as the last body line.
            if (base.D.O() > 0)
            {
                base.D.S(Rdn.h);
                Write(base.D.w(), 0, base.D.O());
                base.D.D();
            }

            var footer = new GrowableByteBuffer();
            var checksum = new GrowableByteBuffer();
            footer.S(ChecksumPrefix);
            EncodeChecksum(this.context.e, checksum);
            footer.S(checksum.i());
            footer.S(Rdn.h);
            footer.S(EndPrefix);
            // A signed message ends with the signature block, so the END line names that type
            // rather than the signed-message type.
            footer.S(ArmorName(this.context.G == FEY.V ? FEY.b : this.context.G));
            footer.S(Dashes);
            footer.S(Rdn.h);
            Write(footer.w(), 0, footer.O());
            parseState = StateDone;
        }

        public void nc(byte[] data, int length)
        {
            m(data, length, false);
        }

        /// <summary>
        /// Appends data to lineBuffer (cleartext) or context.V (body), flushing whenever the chosen
        /// buffer reaches 1572864 bytes. In pass-through mode the bytes go straight to the output
        /// stream.
        /// </summary>
        public void m(byte[] data, int length, bool signedText)
        {
            if (this.context.G == FEY.ixf)
            {
                // just write data through
                Write(data, 0, length);
                return;
            }

            var offset = 0;
            while (length > 0)
            {
                if ((signedText ? this.context.b : bufferLength) >= 1572864)
                {
                    FlushBuffers(signedText);
                }

                // Each chunk fills at most the space left. For example, with 1572800 bytes
                // buffered, a 100-byte write copies 64 bytes, flushes, then copies 36.
                int chunk = FgL.WO(length, 1572864 - (signedText ? this.context.b : bufferLength));
                FgL.lV(data, offset, signedText ? lineBuffer : this.context.V, signedText ? this.context.b : bufferLength, chunk);
                if (signedText)
                {
                    this.context.b += chunk;
                }
                else
                {
                    bufferLength += chunk;
                }

                offset += chunk;
                length -= chunk;
            }
        }

        public void Vj(int value)
        {
            this.a(value, false);
        }

        /// <summary>
        /// Same as m for a single byte. The flush happens before the store, so the buffer index
        /// never reaches 1572864.
        /// </summary>
        public void a(int value, bool signedText)
        {
            if (this.context.G == FEY.ixf)
            {
                // just write through
                WriteByte(value);
                return;
            }

            if ((signedText ? this.context.b : bufferLength) >= 1572864)
            {
                FlushBuffers(signedText);
            }

            if (signedText)
            {
                lineBuffer[this.context.b++] = (byte) value;
            }
            else
            {
                this.context.V[bufferLength++] = (byte) value;
            }
        }

        /// <summary>
        /// Flushes a full body buffer, then calls bV on the output stream. An I/O failure is
        /// reported as code 116.
        /// </summary>
        public void VW()
        {
            if (bufferLength >= 1572864)
            {
                FlushBuffers(false);
            }
            try
            {
                outputStream.bV();
            }
            catch (System.IO.IOException ex)
            {
                var message = new GrowableByteBuffer();
                message.m("An I/O exception has occurred: ");
                message.S(CodedException.P(ex));
                throw new CodedException(ex, 116, message.i());
            }
        }

        /// <summary>
        /// Returns to the state before any parse: no headers, hash or body, the message type,
        /// StateBegin, line length 64, folding on, and empty buffers and counters.
        /// </summary>
        private void ResetState()
        {
            headerKeys.C();
            this.context.f.C();
            armorData.D();
            hashValues.D();
            this.context.w.D();
            this.context.G = FEY.ixd;
            parseState = StateBegin;
            this.context.I = 64;
            // context.C marks that no cleartext line has been emitted yet. ParseLine uses it to
            // place newlines between lines, and to tell later whether a signed section was seen.
            this.context.C = true;
            base.q = true;
            base.D.D();
            readPosition = 0;
            bufferLength = 0;
            linePosition = 0;
            this.context.b = 0;
            this.context.e = 0;
        }

        /// <summary>
        /// Refills context.V with body bytes for SS/K. In pass-through mode it reads at most 101
        /// raw bytes. Otherwise it first takes overflow left in base.D, then parses lines until the
        /// buffer is full or the armor ends.
        /// </summary>
        private void FillBuffer(bool signedText)
        {
            readPosition = 0;
            bufferLength = 0;
            if (this.context.G == FEY.ixf)
            {
                try
                {
                    bufferLength = this.context.J.cY(this.context.V, 0, 101);
                    if (bufferLength < 0)
                    {
                        bufferLength = 0;
                    }

                    ReportProgress(bufferLength);
                }
                catch (System.IO.IOException ex)
                {
                    throw new CodedException(115, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(ex), '\u021C', 524));
                }
            }
            else
            {
                if (this.context.J == null)
                {
                    throw new CodedException(101, FgL.pH(101));
                }

                // Overflow from an earlier line that did not fit comes first. Sz keeps only the
                // part beyond what was copied, leaving it for the next refill.
                if (base.D.O() >= 1572864)
                {
                    FgL.lV(base.D.w(), 0, this.context.V, bufferLength, 1572864);
                    bufferLength += 1572864;
                    base.D.Sz(bufferLength);
                }
                else if (base.D.O() > 0)
                {
                    FgL.lV(base.D.w(), 0, this.context.V, bufferLength, base.D.O());
                    bufferLength += base.D.O();
                    base.D.D();
                }

                var line = new GrowableByteBuffer();
                var decoded = new GrowableByteBuffer();
                var checksumText = new GrowableByteBuffer();

                // read in all lines
                while (parseState != StateDone && bufferLength < 1572864)
                {
                    // Stops when the parser is in the other body kind. A caller reading cleartext
                    // thus never receives signature data, and a caller reading data never receives
                    // cleartext.
                    if ((parseState == StateData || parseState == StateSignedText) && parseState != (signedText ? StateSignedText : StateData))
                    {
                        break;
                    }

                    line.D();
                    decoded.D();
                    int result = 0;
                    result = ReadLine(line);
                    // End of input is acceptable only after the END line. Anywhere earlier it is a
                    // truncated armor error.
                    if (result < 0)
                    {
                        if (parseState == StateDone)
                        {
                            break;
                        }
                        else
                        {
                            throw new CodedException(101, FgL.pH(101));
                        }
                    }

                    ParseLine(line, decoded);
                    if (parseState == StateData || parseState == StateSignedText)
                    {
                        // Decoded bytes that do not fit go to base.D. For example, with 10 bytes
                        // of room and 25 decoded, 10 are copied now and the other 15 wait.
                        var room = 1572864 - bufferLength;
                        if (decoded.O() > room)
                        {
                            base.D.g(decoded.Sm(room), decoded.O() - room);
                        }
                        else
                        {
                            room = decoded.O();
                        }

                        FgL.lV(decoded.w(), 0, this.context.V, bufferLength, room);
                        bufferLength += room;
                    }
                    else if (parseState == StateChecksum)
                    {
                        // The four checksum characters are collected here and checked after the
                        // body is processed.
                        checksumText.SN(decoded);
                    }
                }
                // The body bytes just gathered are converted by f(), the checksum is updated over
                // the result, and the converted bytes replace the buffer contents. Cleartext is
                // not checksummed.
                if (!signedText && bufferLength > 0)
                {
                    var data = new GrowableByteBuffer();
                    data.g(this.context.V, bufferLength);
                    data.f();
                    this.context.e = UpdateChecksum(data, this.context.e);
                    FgL.lV(data.w(), 0, this.context.V, 0, data.O());
                    bufferLength = data.O();
                }
                if (checksumText.O() > 0)
                {
                    var expected = new GrowableByteBuffer();
                    EncodeChecksum(this.context.e, expected);
                    if (!checksumText.Sc(expected.i()))
                    {
                        throw new CodedException(103, FgL.pH(103));
                    }
                }
            }
        }

        /// <summary>
        /// Appends the next line to line, refilling lineBuffer from context.J as needed. It returns
        /// the line length after FgL.pK, or -1 only when the input is exhausted and nothing was
        /// gathered. A final line without a newline is still returned.
        /// </summary>
        private int ReadLine(GrowableByteBuffer line)
        {
            int result = -1;
            while (true)
            {
                while (linePosition < this.context.b)
                {
                    line.SA(lineBuffer[linePosition]);
                    if (lineBuffer[linePosition] == 10)
                    {
                        break;
                    }

                    linePosition++;
                }

                // A newline byte (10) was found inside the buffer, so the line is complete.
                // linePosition moves past the newline for the next call.
                if (linePosition < this.context.b)
                {
                    linePosition++;
                    FgL.pK(line);
                    result = line.O();
                    return result;
                }

                // The buffer is used up, but line keeps its partial content while up to 1572864
                // new bytes are read.
                linePosition = 0;
                this.context.b = 1572864;
                try
                {
                    this.context.b = this.context.J.cY(lineBuffer, 0, this.context.b);
                    ReportProgress(this.context.b);
                }
                catch (System.IO.IOException ex)
                {
                    throw new CodedException(115, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(ex), '>', 46));
                }

                if (this.context.b <= 0)
                {
                    if (line.O() > 0)
                    {
                        // process incomplete line
                        result = line.O();
                    }

                    // no more data
                    return result;
                }
            }
        }

        private void ParseLine(GrowableByteBuffer line, GrowableByteBuffer decoded)
        {
            // Every state except cleartext passes the line through C() first. Cleartext lines stay
            // exactly as read.
            if (parseState != StateSignedText)
            {
                line.C();
            }

            switch (parseState)
            {
                case StateBegin:
                    // Blank lines before BEGIN are skipped. Any other text there is an error.
                    if (line.O() <= 0)
                    {
                        break;
                    }

                    if (!line.Sv(BeginPrefix))
                    {
                        throw new CodedException(101, FgL.pH(101));
                    }

                    line.Sk(FgL.pJ(BeginPrefix));
                    this.context.G = FEY.ixd;
                    while (this.context.G < FEY.e)
                    {
                        // "PGP MESSAGE" is a prefix of "PGP MESSAGE, PART ", so the plain message
                        // type is skipped when the line also matches type Y. Types are tried in
                        // ascending order up to e.
                        if (line.Sv(ArmorName(this.context.G)) && !(this.context.G == FEY.ixd && line.Sv(ArmorName(FEY.Y))))
                        {
                            if (this.context.G == FEY.Y || this.context.G == FEY.ixe)
                            {
                                // Both part types share one name. A "/" after it selects Y, and
                                // its absence selects ixe.
                                this.context.G = line.So("/") > 0 ? FEY.Y : FEY.ixe;
                            }

                            break;
                        }

                        this.context.G++;
                    }

                    // Reaching e means no known block name matched.
                    if (this.context.G >= FEY.e)
                    {
                        throw new CodedException(102, FgL.pH(102));
                    }

                    parseState = StateHeaders;
                    break;
                case StateHeaders:
                    // The blank line ends the headers and starts the body. It is cleartext for a
                    // signed message and encoded data otherwise.
                    if (line.O() <= 0)
                    {
                        parseState = this.context.G == FEY.V ? StateSignedText : StateData;
                    }
                    else
                    {
                        int separator = line.So(HeaderSeparator);
                        if (separator < 0)
                        {
                            throw new CodedException(101, FgL.pH(101));
                        }

                        var key = new GrowableByteBuffer();
                        var value = new GrowableByteBuffer();
                        // The key is the text before the first ": ", and the value is what follows
                        // those two characters. For "Comment: hi" the key is "Comment" and the
                        // value is "hi".
                        key.P(line.i(), separator);
                        value.m(line.Sb(separator + 2));

                        // A signed-message header section may hold only Hash headers. Their values
                        // are joined with commas.
                        if (this.context.G == FEY.V)
                        {
                            if (!key.Sc(HashHeader))
                            {
                                throw new CodedException(104, FgL.pH(104));
                            }

                            if (hashValues.O() > 0)
                            {
                                hashValues.S(",");
                            }

                            hashValues.S(value.i());
                        }
                        else
                        {
                            // A repeated key does not add a second entry. Its value is appended
                            // directly to the existing value, with no separator.
                            var index = this.m(key.i());
                            if (index >= 0)
                            {
                                // handle duplicate Header Key values
                                var combined = new GrowableByteBuffer();
                                combined.m(this.v(index));
                                combined.S(value.i());
                                value.m(combined.i());
                            }
                            else
                            {
                                // add new header key
                                index = this.v();
                                this.S(index + 1);
                            }

                            this.f(index, key.i());
                            this.P(index, value.i());
                        }
                    }

                    break;
                case StateSignedText:
                    if (this.context.G != FEY.V)
                    {
                        throw new CodedException(101, FgL.pH(101));
                    }

                    // A BEGIN line inside cleartext must start the signature block. Parsing then
                    // continues with that block's headers.
                    if (line.Sv(BeginPrefix))
                    {
                        line.Sk(FgL.pJ(BeginPrefix));
                        if (!line.Sv(ArmorName(FEY.b)))
                        {
                            throw new CodedException(104, FgL.pH(104));
                        }

                        this.context.G = FEY.b;
                        parseState = StateHeaders;
                    }
                    else
                    {
                        if (line.Sv(DashEscape))
                        {
                            line.Sk(FgL.pJ(DashEscape));
                        }

                        // A newline is placed before every cleartext line except the first, so the
                        // text carries no trailing newline.
                        if (this.context.C)
                        {
                            this.context.C = false;
                        }
                        else
                        {
                            decoded.S(Rdn.h);
                        }

                        decoded.u(line.w(), line.O());
                    }

                    break;
                case StateData:
                    // Only a line of exactly five characters starting with "=" is the checksum,
                    // for example "=abcd". Its last four characters are kept.
                    if (line.Sv(ChecksumPrefix) && line.O() == 5)
                    {
                        decoded.u(line.Sm(1), 4);
                        parseState = StateChecksum;
                    }
                    else
                    {
                        decoded.u(line.w(), line.O());
                    }
                    break;
                case StateChecksum:
                    // Blank lines between the checksum and END are skipped.
                    if (line.O() <= 0)
                    {
                        break;
                    }

                    if (!line.Sv(EndPrefix))
                    {
                        throw new CodedException(101, FgL.pH(101));
                    }

                    line.Sk(FgL.pJ(EndPrefix));
                    if (!line.Sv(ArmorName(this.context.G)))
                    {
                        throw new CodedException(101, FgL.pH(101));
                    }

                    parseState = StateDone;
                    // context.C is false only if cleartext was read. The type then reverts from
                    // signature to signed message, so callers see the whole block's type.
                    if (!this.context.C)
                    {
                        this.context.G = FEY.V;
                    }

                    break;
            }
        }

        /// <summary>
        /// Writes the BEGIN line, then either the Hash header (signed) or all stored headers, then
        /// the blank line that ends the header section.
        /// </summary>
        private void WriteHeader(int type, GrowableByteBuffer output, bool signed)
        {
            output.S(BeginPrefix);
            output.S(ArmorName(type));
            output.S(Dashes);
            output.S(Rdn.h);
            if (signed)
            {
                // add Hash header if present
                if (hashValues.O() > 0)
                {
                    output.S(HashHeader);
                    output.S(HeaderSeparator);
                    output.S(hashValues.i());
                    if (output.Sp(output.O() - 1) != '\n')
                    {
                        output.S(Rdn.h);
                    }
                }
            }
            else
            {
                var index = 0;
                // write headers
                while (index < this.v())
                {
                    var key = new GrowableByteBuffer();
                    var value = new GrowableByteBuffer();
                    key.m(D(index));
                    value.m(this.v(index));
                    // Long headers are folded while folding is on. With width 64, key "Comment"
                    // and a 100-character value, the first line carries 55 value characters. The
                    // remaining 45 plus 9 fit, so they form the last line.
                    while (base.q && value.O() + key.O() + FgL.pJ(HeaderSeparator) > this.context.I)
                    {
                        output.S(key.i());
                        output.S(HeaderSeparator);
                        output.y(value.i(), this.context.I - key.O() - FgL.pJ(HeaderSeparator));
                        if (output.Sp(output.O() - 1) != '\n')
                        {
                            output.S(Rdn.h);
                        }

                        // Drops the characters just written, so the loop test checks only the
                        // remainder.
                        value.Sk(this.context.I - key.O() - FgL.pJ(HeaderSeparator));
                    }

                    output.S(key.i());
                    output.S(HeaderSeparator);
                    output.S(value.i());
                    if (output.Sp(output.O() - 1) != '\n')
                    {
                        output.S(Rdn.h);
                    }

                    index++;
                }
            }

            // write blank line
            output.S(Rdn.h);
        }

        /// <summary>
        /// Every write error becomes a CodedException with code 116 that wraps the original
        /// exception.
        /// </summary>
        private void Write(byte[] data, int offset, int length)
        {
            try
            {
                outputStream.ck(data, offset, length);
            }
            catch (System.IO.IOException ex)
            {
                var message = new GrowableByteBuffer();
                message.m("An I/O exception has occurred: ");
                message.S(CodedException.P(ex));
                throw new CodedException(ex, 116, message.i());
            }
        }

        private void WriteByte(int value)
        {
            try
            {
                outputStream.jY(value);
            }
            catch (System.IO.IOException ex)
            {
                var message = new GrowableByteBuffer();
                message.m("An I/O exception has occurred: ");
                message.S(CodedException.P(ex));
                throw new CodedException(ex, 116, message.i());
            }
        }

        /// <summary>
        /// Writes pending output. Complete cleartext lines are escaped and written, and the body
        /// buffer is encoded and written in lines of the set length. The checksum is updated over
        /// the raw body bytes.
        /// </summary>
        private void FlushBuffers(bool signedText)
        {
            int offset = 0;
            if (this.context.b > 0)
            {
                var line = new GrowableByteBuffer();
                // A cleartext line left unfinished by an earlier flush is taken from base.D and
                // put in front of the new bytes.
                line.SN(base.D);
                base.D.D();
                while (offset < this.context.b)
                {
                    line.SA(lineBuffer[offset]);
                    if (lineBuffer[offset] == 10)
                    {
                        EscapeLine(line);
                        Write(line.w(), 0, line.O());
                        line.D();
                    }

                    offset++;
                }

                this.context.b = 0;
                // While still in cleartext, an unfinished last line is kept in base.D for later.
                // On the final flush it is written out.
                if (line.O() > 0)
                {
                    if (signedText)
                    {
                        base.D.SN(line);
                    }
                    else
                    {
                        EscapeLine(line);
                        Write(line.w(), 0, line.O());
                    }
                }
                else
                {
                    // write out CRLF
                    if (!signedText)
                    {
                        Write(Rdn.CrLfPair, 0, 2);
                    }
                }
            }

            // The first flush that is not for cleartext, after a signed section, writes the
            // signature block's BEGIN line before any encoded data.
            if (!signedText && parseState == StateSignedText)
            {
                var header = new GrowableByteBuffer();
                WriteHeader(FEY.b, header, false);
                Write(header.w(), 0, header.O());
                parseState = StateData;
            }

            // next flush out data packet
            if (bufferLength > 0)
            {
                this.context.e = UpdateChecksum(this.context.V, bufferLength, this.context.e);
                // base.D holds the encoded text of the body. Only full lines of the set length are
                // written here.
                base.D.D(TextByteUtil.r(this.context.V, 0, bufferLength, false));
                bufferLength = 0;
                offset = 0;
                int remaining = base.D.O();
                for (var encoded = base.D.w(); remaining >= this.context.I;)
                {
                    Write(encoded, offset, this.context.I);
                    Write(Rdn.CrLfPair, 0, 2);
                    offset += this.context.I;
                    remaining -= this.context.I;
                }

                // Characters short of a full line stay in base.D and are joined with the next
                // flush, or written by Vd.
                base.D.Sz(offset);
            }
        }

        /// <summary>
        /// Applies FgL.pK, prefixes "- " when the line starts with "-", then appends Rdn.h.
        /// </summary>
        private void EscapeLine(GrowableByteBuffer line)
        {
            FgL.pK(line);
            if (line.Sv(Dash))
            {
                var escaped = new GrowableByteBuffer();
                escaped.m(DashEscape);
                escaped.S(line.i());
                line.m(escaped.i());
            }

            line.S(Rdn.h);
        }

        private void ReportProgress(long count)
        {
            if (this.context.u != null)
            {
                this.context.u.Vz(count);
            }
        }

        /// <summary>
        /// Maps a type code to the name used in BEGIN and END lines. Unknown codes give an empty
        /// name.
        /// </summary>
        private static string ArmorName(int type)
        {
            switch (type)
            {
                case 0:
                    return "PGP MESSAGE";
                case 1:
                    return "PGP PUBLIC KEY BLOCK";
                case 2:
                    return "PGP PRIVATE KEY BLOCK";
                case 3:
                case 4:
                    return "PGP MESSAGE, PART ";
                case 5:
                    return "PGP SIGNATURE";
                case 6:
                    return "PGP SIGNED MESSAGE";
                default: return "";
            }
        }

        private static int UpdateChecksum(GrowableByteBuffer data, int crc)
        {
            var result = UpdateChecksum(data.w(), data.O(), crc);
            return result;
        }

        private static int UpdateChecksum(byte[] data, int length, int crc)
        {
            int result = crc;
            if (length > 0)
            {
                for (var index = 0; index < length;)
                {
                    // Table-driven update that handles one byte per step. Only bits 16 to 23 of
                    // the running value choose the table entry, so bits above 24 never affect the
                    // result. EncodeChecksum masks them off.
                    result = result << 8 ^ FgL.n[(result >> 16 ^ data[index++]) & 0xff];
                }
            }

            return result;
        }

        private static void EncodeChecksum(int crc, GrowableByteBuffer output)
        {
            crc &= 0xffffff;
            var encoded = new GrowableByteBuffer();
            FgL.i(encoded, crc, 3);
            // output is cleared first, so it ends up holding only this checksum.
            output.D();
            output.ul(encoded.w(), 3);
        }

        private static void ComputeChecksum(GrowableByteBuffer data, GrowableByteBuffer output)
        {
            // Every whole-buffer checksum starts from the same seed as the streaming one.
            EncodeChecksum(UpdateChecksum(data, 11994318), output);
        }

        /// <summary>
        /// One-shot encoder: builds a fresh instance (which carries the Version header if set),
        /// stores the body and type, and writes the full armor to output.
        /// </summary>
        public static void v(GrowableByteBuffer output, byte[] data, int length, int type)
        {
            var armor = new FEY();
            armor.D(data, length);
            armor.T(type);
            armor.u(output);
        }

        /// <summary>
        /// Type codes that ArmorName understands. Values from ixd up to e are tried when parsing
        /// BEGIN lines, e itself is the stop value, and ixf selects pass-through with no armor.
        /// </summary>
        public const int ixd = 0;
        public const int H = 1;
        public const int c = 2;
        public const int Y = 3;
        public const int ixe = 4;
        public const int b = 5;
        public const int V = 6;
        public const int e = 7;
        public const int ixf = 99;
        private const string Dash = "-";
        private const string Dashes = "-----";
        private const string BeginPrefix = "-----BEGIN ";
        private const string EndPrefix = "-----END ";
        private const string HeaderSeparator = ": ";
        private const string ChecksumPrefix = "=";
        private const string DashEscape = "- ";
        private const string HashHeader = "Hash";

        /// <summary>
        /// Parser states, in the order a normal armor passes through them. Cleartext occurs only
        /// for signed messages.
        /// </summary>
        private const int StateBegin = 0;

        private const int StateHeaders = 1;

        private const int StateSignedText = 2;

        private const int StateData = 3;

        private const int StateChecksum = 4;

        private const int StateDone = 5;

        private Fpv headerKeys;
        private GrowableByteBuffer armorData;
        private GrowableByteBuffer hashValues;
        private int parseState;
        private int readPosition;
        /// <summary>
        /// Bytes in use in context.V. While reading, readPosition marks the next byte to hand out
        /// from it.
        /// </summary>
        private int bufferLength;
        private byte[] lineBuffer;
        /// <summary>
        /// Read position in lineBuffer, valid up to context.b.
        /// </summary>
        private int linePosition;
        private StreamWrapperBase outputStream;
        private Edu.R context;
    }
}

/*
 * Exposes a stream taken from an nFZ.cK built over an nFZ.HZ handle as a Stream of its own. Every
 * member it overrides, other than Dispose, is answered by a single helper call that receives the
 * inner stream, the member's own arguments and a fixed pair of values. The three capability flags
 * all use RZS.T and differ only in that pair. Dispose hands the inner stream to Fdn.i, then calls
 * w() on the source, and finally drops its reference.
 */
namespace kwo170n {
    using System;
    using System.IO;

    internal sealed partial class nFZ : iF {
        #region Stream wrapper

        sealed class cH : Stream {
            private nFZ.cK source;
            private Stream inner;

            /// <summary>
            /// The source object is kept alongside its stream because Dispose calls w() on it after
            /// handling the stream.
            /// </summary>
            public cH(nFZ.HZ handle) {
                source = new nFZ.cK(handle);
                this.inner = source.S();
            }

            /// <summary>
            /// Work happens only on an explicit dispose while a stream is still held; inner is
            /// cleared afterwards, so a second Dispose, or a call with disposing false, does
            /// nothing.
            /// </summary>
            protected override void Dispose(bool disposing) {
                bool skip = !disposing || this.inner == null;

                if (!skip) {
                    Fdn.i<Stream>(this.inner, 315, 314);

                    source.w();
                    this.inner = null;
                }
            }

            public override int EndRead(System.IAsyncResult asyncResult) {
                int bytesRead = ImapTokenizer.f<System.IAsyncResult, Stream>(this.inner, asyncResult, 'ɬ', 'Ɏ');

                return bytesRead;
            }

            public override void EndWrite(System.IAsyncResult asyncResult) {
                RkB.W<System.IAsyncResult, Stream>(this.inner, asyncResult, 130, 181);
            }

            public override void Flush() {
                FYT.b<Stream>(this.inner, '[', 105);
            }

            /// <summary>
            /// Read returns whatever count the helper reports; no checks on buffer, offset or count
            /// happen here.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count) {
                int bytesRead = kwo170n.M.y<Stream>(this.inner, buffer, offset, count, 'î', 163);

                return bytesRead;
            }

            public override int ReadByte() {
                int value = EQ.q<Stream>(this.inner, 93, 79);

                return value;
            }

            public override long Seek(long offset, SeekOrigin origin) {
                long position = Oa.C<Stream>(this.inner, offset, origin, 172, 147);

                return position;
            }

            public override void SetLength(long value) {
                SY.k<Stream>(this.inner, value, 510, 433);
            }

            public override void Write(byte[] buffer, int offset, int count) {
                PrivateKeyAlgorithmIdentifier.p<Stream>(this.inner, buffer, offset, count, 70, 94);
            }

            public override void WriteByte(byte value) {
                Rwi.j<Stream>(this.inner, value, 587, 633);
            }

            public override bool CanRead {
                get {
                    bool result = RZS.T<Stream>(this.inner, 171, '\u0098');

                    return result;
                }
            }

            public override bool CanSeek {
                get {
                    bool result = RZS.T<Stream>(this.inner, 478, 'Ǭ');

                    return result;
                }
            }

            public override bool CanWrite {
                get {
                    bool result = RZS.T<Stream>(this.inner, 377, 'ō');

                    return result;
                }
            }

            public override long Length {
                get {
                    long length = AtomDocument.r<Stream>(this.inner, 'È', 232);

                    return length;
                }
            }

            public override long Position {
                get {
                    long position = StreamPositionProxy.A<Stream>(this.inner, 137, 224);

                    return position;
                }

                set {
                    MC.b<Stream>(this.inner, value, 'ģ', 'Ļ');
                }
            }
        }
        #endregion
    }
}

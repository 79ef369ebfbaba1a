/*
 * Holds one pending read for the replaying socket: the target buffer, its callback, and a cursor
 * Position that moves from Offset towards End.
 */
using kwo170n;

namespace kwo170n {
internal sealed class AsyncReadResult : RCv  {
internal System.AsyncCallback Callback;
internal byte[] Buffer;
internal int Offset;
internal int Position;
internal int End;
internal AsyncReadResult(object asyncState) : base(asyncState) {
}
internal AsyncReadResult(System.AsyncCallback callback, object asyncState, byte[] buffer, int offset, int size) : base(asyncState) {
this.Callback = callback;
Buffer = buffer;
this.Offset = this.Position = offset;
End = offset + size;
}
}
}

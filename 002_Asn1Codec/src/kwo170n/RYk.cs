/*
 * Wraps an RwO held in field i, forwarding byte-array calls to it, and keeps a counter and an int
 * in a shared state object beside a finished flag. The counter starts at zero, is handed out by m,
 * and goes back to zero when S() marks the wrapper finished. i must be set through E or g before
 * any byte-array method runs.
 */
using System.Reflection;
namespace kwo170n
{
internal sealed class RYk
{
    public RYk()
    {
        state = new npw.acf();
        finished = false;
        long num = 0L;
        state.f = num;
    }
    public void E(int value)
    {
        i = RwO.gv(value);
    }
    public void g(RwO source)
    {
        i = source.fs();
    }
    public int L()
    {
        return state.d;
    }
    public void S(int value)
    {
        state.d = value;
    }
    public void S()
    {
        finished = true;
        long num = 0L;
        state.f = num;
    }
    public bool X()
    {
        return finished;
    }
    /// <summary>
    /// Returns the current counter and then advances it, so three calls after construction yield 0,
    /// 1 and 2.
    /// </summary>
    public long m()
    {
        long f = state.f;
        state.f = f + 1L;
        return f;
    }
    public void v(byte[] data)
    {
        i.g(data);
    }
    public void v(byte[] first, byte[] second)
    {
        i.g(first, second);
    }
    public byte[] P()
    {
        // Yields null when i.ft() returns something other than a byte array, whereas v below
        // throws InvalidCastException in that case.
        byte[] array = i.ft() as byte[];
        return array;
    }
    public void L(byte[] data)
    {
        i.S(data);
    }
    public byte[] v()
    {
        byte[] array = (byte[])i.ff();
        return array;
    }
    public RwO i;
    private bool finished;
    private npw.acf state;
    internal sealed class j
    {
        internal long t;
        internal bool v;
        internal string P;
        internal string U;
        internal bool w;
        internal int Q;
        internal string d;
        internal string h;
        internal string N;
        internal string i;
        internal string l;
        internal string f;
        internal bool K;
        internal Http2ConnectionState Y;
        internal byte[] S;
        internal string G;
        internal string O;
        internal ByteArrayBuilder A;
        internal EwX r;
        internal int x;
        internal FLk m;
        internal int c;
        internal ByteArrayBuilder E;
        internal bool J;
        internal bool B;
        internal PropertyInfo Z;
    }
}
}

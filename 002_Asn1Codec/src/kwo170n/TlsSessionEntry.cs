/*
 * Pairs a byte key with a second byte array and a creation stamp from RMO.v(), and reports
 * validity, relative age and key equality. The text that v makes from the byte key is the cache's
 * lookup string, and the cache runs lookup keys through the same v so both sides match.
 */
namespace kwo170n
{
internal sealed class TlsSessionEntry
{
    public TlsSessionEntry(byte[] sPub, byte[] symKey)
    {
        state.T = sPub;
        state.N = symKey;
        long h2 = RMO.v();
        state.H = h2;
    }
    public byte[] T()
    {
        return state.T;
    }
    public byte[] f()
    {
        return state.N;
    }
    public void L(string str)
    {
        tag = str;
    }
    public bool E(string str)
    {
        bool result;
        if (str != null)
        {
            result = StringEqualsProxy.Q<string, string>(str, tag, 822, 780);
        }
        else
        {
            result = false;
        }
        return result;
    }
    public string Q()
    {
        return v(state.T);
    }
    public bool w()
    {
        bool result;
        // A missing or empty key makes the entry invalid regardless of age. Otherwise the entry
        // stays valid while the current stamp is below its creation stamp plus t, which is static
        // and shared by all entries.
        if (state.T == null || state.T.Length == 0)
        {
            result = false;
        }
        else
        {
            long num = RMO.v();
            result = (num < state.H + t);
        }
        return result;
    }
    public bool O(TlsSessionEntry other)
    {
        bool result;
        if (other == null)
        {
            // A null comparand counts as newer, so the cache's search for the oldest entry starts
            // by taking the first entry it sees.
            result = true;
        }
        else
        {
            result = (state.H < other.state.H);
        }
        return result;
    }
    public static string v(byte[] data)
    {
        return Asn1Codec.PemEncodingHelper.DecodeAsciiText(Asn1Codec.PemEncodingHelper.ProcessAll(data, true));
    }
    public bool T(byte[] key)
    {
        bool result;
        if (key.Length != state.T.Length)
        {
            result = false;
        }
        else
        {
            for (int i = 0; i < key.Length; i++)
            {
                if (key[i] != state.T[i])
                {
                    result = false;
                    return result;
                }
            }
            result = true;
        }
        return result;
    }
    private string tag;
    private nOi.Q state;
    public static long t = 36000000L;
}
}

namespace Asn1Codec {
/// <summary>
/// RC4-style keystream generator; output depends only on the seeded key, so equal keys yield equal
/// byte sequences.
/// </summary>
internal sealed class Rc4RandomGenerator : System.Security.Cryptography.RandomNumberGenerator {
    private NamedValue.MatchTable state;
    public Rc4RandomGenerator() {
        state.indexes = new int[256];
        state.offsets = new int[2];
        int[] offsets = state.offsets;
        int first = 0;
        state.offsets[1] = 0;
        offsets[first] = 0;
    }
    public void Seed(byte[] key) {
        // Counters reset first, so an empty or null key leaves the existing permutation but
        // restarts the stream position.
        state.offsets[0] = state.offsets[1] = 0;
        if (key == null || key.Length == 0)
            return;
        for (int i = 0; i < 256; i++)
            state.indexes[i] = i;
        int j = 0, swap = 0;
        for (int i = 0; i < 256; i++) {
            // Key bytes repeat cyclically; a 5-byte key feeds key[0] again at i=5. Masking with
            // 255 keeps j inside the table.
            j = j + state.indexes[i] + key[i % key.Length] & 255;
            swap = state.indexes[i];
            state.indexes[i] = state.indexes[j];
            state.indexes[j] = swap;
        }
    }
    public int[] GetState() {
        object indexes = state.indexes;
        return (int[])indexes;
    }

    public override void GetBytes(byte[] data) {
        AesEncryptStream.FillRandomBytes<System.Security.Cryptography.RandomNumberGenerator>(this, data, (char)242, 199);
        return;
    }

    public override void GetNonZeroBytes(byte[] data) {
        int x, y;
        if (data == null || data.Length <= 0)
            return;
        x = state.offsets[0];
        y = state.offsets[1];
        int swap = 0;
        // Each step swaps two entries, so the table always stays a permutation of 0..255.
        for (int i = 0; i < data.Length; ++i) {
            x = x + 1 & 0xFF;
            y = y + state.indexes[x] & 0xFF;
            swap = state.indexes[x];
            state.indexes[x] = state.indexes[y];
            state.indexes[y] = swap;
            data[i] = (byte)(state.indexes[state.indexes[x] + state.indexes[y] & 0xFF] & 0xFF);
        }
        // Counters are saved back so the next call continues the stream rather than repeating it.
        state.offsets[0] = x;
        state.offsets[1] = y;
    }

    internal sealed class Session {
        internal Session() {}
        internal BerCodec session;
    }
}
}

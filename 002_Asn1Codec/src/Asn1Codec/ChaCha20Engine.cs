using System;

namespace Asn1Codec {
/// <summary>
/// The key is 256 bits, and the block is 512 bits, which is one 64-byte keystream block.
/// </summary>
internal class ChaChaSymmetricAlgorithm : CipherAlgorithmBase {
    
    public ChaChaSymmetricAlgorithm() {
        CounterValue = 0L;
        object[] array = new System.Security.Cryptography.KeySizes[] {
            new System.Security.Cryptography.KeySizes(256, 256, 0)
        };
        LegalKeySizesValue = (System.Security.Cryptography.KeySizes[])array;
        System.Security.Cryptography.KeySizes[] legalBlockSizesValue = new System.Security.Cryptography.KeySizes[] {
            new System.Security.Cryptography.KeySizes(512, 512, 0)
        };
        LegalBlockSizesValue = legalBlockSizesValue;
        BlockSizeValue = 512;
        FeedbackSizeValue = 512;
        KeySizeValue = 256;
        ModeValue = System.Security.Cryptography.CipherMode.CBC;
        PaddingValue = System.Security.Cryptography.PaddingMode.None;
    }
    
    public void SetCounter(long c) {
        CounterValue = c;
    }
    
    public long GetCounter() {
        return CounterValue;
    }
    
    public override byte[] IV {
		get {
            return GetIV();
		}
		set {
			SetIV(value);
		}
	}
    
    public override void SetIV(byte[] rgbIV) {
        IVValue = (byte[])EncryptingStream.CloneValue<Array>(rgbIV, 321, 262);
    }
    
    public override byte[] GetIV() {
        return IVValue;
    }
    
    public override void GenerateKey() {
        // KeySizeValue >> 3 turns bits into bytes, so 256 gives a 32-byte key.
        this.SetKey(CryptoHelper3.GenerateRandomBytes(KeySizeValue >> 3));
    }
    
    public override void GenerateIV() {
        // The 12-byte nonce matches the 12-byte branch of ChaCha20Engine.InitState.
        this.SetIV(CryptoHelper3.GenerateRandomBytes(12));
    }
    
    public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) {
        // CounterValue is read when the transform is created, so a later SetCounter has no effect
        // on transforms that already exist.
        object result = new ChaChaDecryptor(rgbKey, rgbIV, ModeValue, PaddingValue, CounterValue);
        return (System.Security.Cryptography.ICryptoTransform)result;
    }
    
    public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) {
        // As with the decryptor, the current CounterValue is fixed into the encryptor at creation.
        IDisposable Disposable = new ChaChaEncryptor(rgbKey, rgbIV, ModeValue, PaddingValue, CounterValue);
        return Disposable as System.Security.Cryptography.ICryptoTransform;
    }
}

// Chacha20-Poly1305认证加密算法
internal partial class AesGcmAlgorithm : AeadAlgorithm {
    
    public AesGcmAlgorithm() {
        counterHolder = new global::MelmeTro.unauth_rst.TickHolder();
        counterHolder.Ticks = 0L;
        LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[] {
            new System.Security.Cryptography.KeySizes(128, 128, 0)
        };
        LegalKeySizesValue = new System.Security.Cryptography.KeySizes[] {
            new System.Security.Cryptography.KeySizes(256, 256, 0)
        };
        // The minimum and maximum are both 128, so 128 bits is the only legal tag size.
        LegalTagSizes = new System.Security.Cryptography.KeySizes[] {
            new System.Security.Cryptography.KeySizes(128, 128, 64)
        };
        KeySizeValue = 256;
        BlockSizeValue = 128;
        FeedbackSizeValue = 128;
        try {
            SetTagSize(128);
        } catch (System.Security.Cryptography.CryptographicException ex) {
        }
    }

    public override void GenerateKey() {
        this.SetKey(CryptoHelper3.GenerateRandomBytes(KeySizeValue >> 3));
    }

    public override void GenerateIV() {
        // The 12-byte nonce matches the 12-byte branch of ChaCha20Engine.InitState.
        this.SetIV(CryptoHelper3.GenerateRandomBytes(12));
    }

    public void SetCounter(long c) {
        counterHolder.Ticks = c;
    }

    public long GetCounter() {
        return counterHolder.Ticks;
    }

    public override IBlockTransform CreateEncryptorCore(byte[] key, byte[] iv, byte[] vAAD) {
        // The counter is read from counterHolder at creation, so a later SetCounter applies only
        // to transforms created afterwards.
        IDisposable Disposable = new AesGcmAlgorithm.AesGcmEncryptor(key, iv, vAAD, this.GetTagSize(), counterHolder.Ticks);
        return Disposable as IBlockTransform;
    }

    public override IBlockTransform CreateDecryptorCore(byte[] key, byte[] cipherText, byte[] tag, byte[] vAAD) {
        // The decryptor likewise takes the counter value current at creation.
        IDisposable Disposable = new AesGcmAlgorithm.AesGcmDecryptor(key, cipherText, tag, vAAD, counterHolder.Ticks);
        return (IBlockTransform)Disposable;
    }

    private global::MelmeTro.unauth_rst.TickHolder counterHolder;
}

internal sealed class AeadProcessor : AesGcmAlgorithm {
    
    internal static void Start(AeadState state) {
        try {
            // Enciphering 64 zero bytes makes the first counter block and leaves it in
            // KeyStreamBlock, which then keys the MAC. That uses up one counter value, so data
            // starts on the next block.
            ChaCha20Engine.EncryptBytes(state.KeyStreamBlock, state.ChaChaState, state.ChaChaInitialState, new byte[64], 0);
            state.Mac.SetKey(state.KeyStreamBlock);
            state.State = 0;
        } catch (System.Security.Cryptography.CryptographicException ex) {
        }
    }

    public static void ProcessAad(AeadState x, byte[] aad) {
        // Extra data is padded with zeros to a 16-byte boundary in the MAC. A 20-byte input gets
        // 12 zero bytes, and a 32-byte input gets none.
        int num = aad.Length % 16;
        x.Aad = aad;
        x.Mac.TransformBlock(aad, 0, aad.Length);
        if (num > 0) {
            byte[] datagram = new byte[16 - num];
            x.Mac.TransformBlock(datagram, 0, datagram.Length);
        }
        x.State = 1;
    }

    /// <summary>
    /// The state moves from 1 to 2 on the first data call, and later data calls stay in 2. On
    /// encrypt the data is enciphered first and then fed to the MAC. On decrypt it is fed to the
    /// MAC first and then deciphered. Either way the tag covers ciphertext.
    /// </summary>
    public static void ProcessData(AeadState x, byte[] data, bool encrypt) {
        if (x.State == 1) {
            x.State = 2;
        }
        if (x.State != 2) {
            throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
        }
        if (data == null) {
            data = new byte[0];
        }
        int offset = (int)(x.DataLength % 64UL);
        // This is the running byte count of all data calls, and FinishTag uses it for padding and
        // the length block.
        x.DataLength += (ulong)((long)data.Length);
        if (encrypt) {
            // Each call continues where the last one stopped in the keystream block, so chunks
            // give the same output as one call over the joined data.
            ChaCha20Engine.EncryptBytes(data, x.ChaChaState, x.ChaChaInitialState, x.KeyStreamBlock, offset);
            x.Mac.TransformBlock(data, 0, data.Length);
            return;
        }
        x.Mac.TransformBlock(data, 0, data.Length);
        ChaCha20Engine.EncryptBytes(data, x.ChaChaState, x.ChaChaInitialState, x.KeyStreamBlock, offset);
    }

    public static void FinishTag(AeadState x, byte[] tag, bool encrypt) {
        if (x.State != 2) {
            throw new System.Security.Cryptography.CryptographicException("Invalid arguments");
        }
        byte[] array = new byte[8];
        // Ciphertext is padded the same way, using the total length over all data calls. For 100
        // bytes, 100 % 16 = 4, so 12 zero bytes follow.
        int num = (int)(x.DataLength % 16UL);
        if (num > 0) {
            byte[] datagram = new byte[16 - num];
            x.Mac.TransformBlock(datagram, 0, datagram.Length);
        }
        // The MAC input ends with two 8-byte little-endian lengths, the extra-data length and then
        // the data length. The buffer is reused for both, and only the second goes to ComputeHash.
        AeadProcessor.WriteUInt64(array, (ulong)((long)x.Aad.Length));
        x.Mac.TransformBlock(array, 0, array.Length);
        AeadProcessor.WriteUInt64(array, x.DataLength);
        x.Mac.ComputeHash(array, 0, array.Length);
        if (encrypt) {
            // GetKeyBits() / 8 bytes are copied, so tag must be at least that long.
            Clock.Copy(x.Mac.GetTag(), 0, tag, 0, x.Mac.GetKeyBits() / 8);
        } else {
            if (tag == null || tag.Length == 0) {
                throw new System.Security.Cryptography.CryptographicException("tag not exists.");
            }
            // On decrypt the given tag is compared with the computed one, and a mismatch throws
            // MimeCodecException. The state is reset to 0 only when they match.
            if (!ChaCha20Poly1305Cipher.TagEquals(tag, x.Mac.GetTag())) {
                throw new MimeCodecException(ErrorCode, "Failed to decrypt: invalid cipher/tag.");
            }
        }
        x.State = 0;
    }
    

    /// <summary>
    /// Writes value little-endian. The low word goes to bytes 0..3 and value &gt;&gt; 32 goes to
    /// bytes 4..7. For 0x0102, the bytes are 02 01 00 00 00 00 00 00.
    /// </summary>
    private static void WriteUInt64(byte[] buffer, ulong value) {
        int num = (int)(value >> 32);
        if (buffer == null || buffer.Length < 8) {
            buffer = new byte[8];
        }
        for (int i = 0; i < 4; i++) {
            buffer[i] = (byte)(value >> 8 * i);
        }
        for (int j = 0; j < 4; j++) {
            buffer[4 + j] = (byte)(num >> 8 * j);
        }
    }

    public const int StateIdle = 0;

    public const int StateAad = 1;

    public const int StateData = 2;
}

internal sealed class AeadState {
    
	/// <summary>
	/// State holds 0 before any data, 1 after extra data and 2 during data, matching StateIdle,
	/// StateAad and StateData.
	/// </summary>
	public int State = 0;

	public byte[] Tag = null;

	public byte[] Aad = null;
	public uint[] ChaChaState = new uint[16];

	public uint[] ChaChaInitialState = new uint[16];

	public byte[] KeyStreamBlock = new byte[64];

	public ulong DataLength = 0UL;

	public Poly1305Mac Mac = new Poly1305Mac();
}

// chacha20内部加密部分
internal sealed class ChaCha20Engine : ChaChaSymmetricAlgorithm {

    public const int RoundCount = 20;
    public const int StateWordCount = 16;

    internal static void InitState(uint[] state, byte[] key, byte[] nonce, long counter) {
        for (int i = 0; i < 4; i++) {
            state[0 + i] = Sigma[i];
        }
        state[4] = ReadLeUInt32(key, 0);
        state[5] = ReadLeUInt32(key, 4);
        state[6] = ReadLeUInt32(key, 8);
        state[7] = ReadLeUInt32(key, 12);
        // StateWordCount (16) and RoundCount (20) serve here only as the byte offsets 16 and 20
        // into the 32-byte key.
        state[8] = ReadLeUInt32(key, ChaCha20Engine.StateWordCount);
        state[9] = ReadLeUInt32(key, RoundCount);
        state[10] = ReadLeUInt32(key, 24);
        state[11] = ReadLeUInt32(key, 28);
        // A 12-byte nonce puts the low 32 bits of counter in word 12 and the nonce in words 13-15.
        // An 8-byte nonce puts the counter's low half in word 12, its high half in word 13, and
        // the nonce in words 14-15. With any other length, words 12-15 are left as they were.
        bool flag = nonce.Length == 12;
        if (flag) {
            state[12] = (uint)counter;
            state[13] = ReadLeUInt32(nonce, 0);
            state[14] = ReadLeUInt32(nonce, 4);
            state[15] = ReadLeUInt32(nonce, 8);
        }
        else {
            bool flag2 = nonce.Length == 8;
            if (flag2) {
                state[12] = (uint)counter;
                state[13] = (uint)((ulong)counter >> 32);
                state[14] = ReadLeUInt32(nonce, 0);
                state[15] = ReadLeUInt32(nonce, 4);
            }
        }
    }

    internal static void EncryptBytes(byte[] data, uint[] state, uint[] working, byte[] keyStream, int offset) {
        for (int j = 0; j < data.Length; j++) {
            // The keystream position is (j + offset) % 64, so a fresh 64-byte block is made
            // whenever it wraps to 0. Word 12 is bumped only after the block is made. If it wraps
            // to 0 the call throws, and every byte before that point has already been XORed in
            // place.
            int num = (j + offset) % 64;
            if (num == 0) {
                // The block is always made with 20 rounds, whatever the value of RoundCount.
                ChaCha20Engine.ApplyRounds(20, state, working, keyStream);
                state[12] += 1U;
                if (state[12] == 0U) {
                    throw new System.Security.Cryptography.CryptographicException("The ChaCha counter overflow.");
                }
            }
            data[j] = (byte)(keyStream[num] ^ data[j]);
        }
    }

    protected static void ApplyRounds(int rounds, uint[] state, uint[] working, byte[] output) {
        for (int i = 0; i < ChaCha20Engine.StateWordCount; i++) {
            working[0 + i] = state[0 + i];
        }
        int num = rounds;
        int j;
        // Each pass does one column round and one diagonal round, so 20 rounds take 10 passes. An
        // odd count would run one extra round.
        while (num > 0) {
            // The ref locals update the array element in place, the same as working[0] +=
            // working[4].
            ref uint ptr = ref working[0];
            ptr += working[4];
            working[12] = ChaCha20Engine.RotateLeft(working[12] ^ working[0], ChaCha20Engine.StateWordCount);
            ref uint ptr2 = ref working[8];
            ptr2 += working[12];
            working[4] = ChaCha20Engine.RotateLeft(working[4] ^ working[8], 12);
            ref uint ptr3 = ref working[0];
            ptr3 += working[4];
            working[12] = ChaCha20Engine.RotateLeft(working[12] ^ working[0], 8);
            ref uint ptr4 = ref working[8];
            ptr4 += working[12];
            working[4] = ChaCha20Engine.RotateLeft(working[4] ^ working[8], 7);
            ref uint ptr5 = ref working[1];
            ptr5 += working[5];
            working[13] = ChaCha20Engine.RotateLeft(working[13] ^ working[1], ChaCha20Engine.StateWordCount);
            ref uint ptr6 = ref working[9];
            ptr6 += working[13];
            working[5] = ChaCha20Engine.RotateLeft(working[5] ^ working[9], 12);
            ref uint ptr7 = ref working[1];
            ptr7 += working[5];
            working[13] = ChaCha20Engine.RotateLeft(working[13] ^ working[1], 8);
            ref uint ptr8 = ref working[9];
            ptr8 += working[13];
            working[5] = ChaCha20Engine.RotateLeft(working[5] ^ working[9], 7);
            ref uint ptr9 = ref working[2];
            ptr9 += working[6];
            working[14] = ChaCha20Engine.RotateLeft(working[14] ^ working[2], ChaCha20Engine.StateWordCount);
            ref uint ptr10 = ref working[10];
            ptr10 += working[14];
            working[6] = ChaCha20Engine.RotateLeft(working[6] ^ working[10], 12);
            ref uint ptr11 = ref working[2];
            ptr11 += working[6];
            working[14] = ChaCha20Engine.RotateLeft(working[14] ^ working[2], 8);
            ref uint ptr12 = ref working[10];
            ptr12 += working[14];
            working[6] = ChaCha20Engine.RotateLeft(working[6] ^ working[10], 7);
            ref uint ptr13 = ref working[3];
            ptr13 += working[7];
            working[15] = ChaCha20Engine.RotateLeft(working[15] ^ working[3], ChaCha20Engine.StateWordCount);
            ref uint ptr14 = ref working[11];
            ptr14 += working[15];
            working[7] = ChaCha20Engine.RotateLeft(working[7] ^ working[11], 12);
            ref uint ptr15 = ref working[3];
            ptr15 += working[7];
            working[15] = ChaCha20Engine.RotateLeft(working[15] ^ working[3], 8);
            ref uint ptr16 = ref working[11];
            ptr16 += working[15];
            working[7] = ChaCha20Engine.RotateLeft(working[7] ^ working[11], 7);
            ref uint ptr17 = ref working[0];
            ptr17 += working[5];
            working[15] = ChaCha20Engine.RotateLeft(working[15] ^ working[0], ChaCha20Engine.StateWordCount);
            ref uint ptr18 = ref working[10];
            ptr18 += working[15];
            working[5] = ChaCha20Engine.RotateLeft(working[5] ^ working[10], 12);
            ref uint ptr19 = ref working[0];
            ptr19 += working[5];
            working[15] = ChaCha20Engine.RotateLeft(working[15] ^ working[0], 8);
            ref uint ptr20 = ref working[10];
            ptr20 += working[15];
            working[5] = ChaCha20Engine.RotateLeft(working[5] ^ working[10], 7);
            ref uint ptr21 = ref working[1];
            ptr21 += working[6];
            working[12] = ChaCha20Engine.RotateLeft(working[12] ^ working[1], ChaCha20Engine.StateWordCount);
            ref uint ptr22 = ref working[11];
            ptr22 += working[12];
            working[6] = ChaCha20Engine.RotateLeft(working[6] ^ working[11], 12);
            ref uint ptr23 = ref working[1];
            ptr23 += working[6];
            working[12] = ChaCha20Engine.RotateLeft(working[12] ^ working[1], 8);
            ref uint ptr24 = ref working[11];
            ptr24 += working[12];
            working[6] = ChaCha20Engine.RotateLeft(working[6] ^ working[11], 7);
            ref uint ptr25 = ref working[2];
            ptr25 += working[7];
            working[13] = ChaCha20Engine.RotateLeft(working[13] ^ working[2], ChaCha20Engine.StateWordCount);
            ref uint ptr26 = ref working[8];
            ptr26 += working[13];
            working[7] = ChaCha20Engine.RotateLeft(working[7] ^ working[8], 12);
            ref uint ptr27 = ref working[2];
            ptr27 += working[7];
            working[13] = ChaCha20Engine.RotateLeft(working[13] ^ working[2], 8);
            ref uint ptr28 = ref working[8];
            ptr28 += working[13];
            working[7] = ChaCha20Engine.RotateLeft(working[7] ^ working[8], 7);
            ref uint ptr29 = ref working[3];
            ptr29 += working[4];
            working[14] = ChaCha20Engine.RotateLeft(working[14] ^ working[3], ChaCha20Engine.StateWordCount);
            ref uint ptr30 = ref working[9];
            ptr30 += working[14];
            working[4] = ChaCha20Engine.RotateLeft(working[4] ^ working[9], 12);
            ref uint ptr31 = ref working[3];
            ptr31 += working[4];
            working[14] = ChaCha20Engine.RotateLeft(working[14] ^ working[3], 8);
            ref uint ptr32 = ref working[9];
            ptr32 += working[14];
            working[4] = ChaCha20Engine.RotateLeft(working[4] ^ working[9], 7);
            num -= 2;
        }
        // The input state is added word by word to the mixed words, then written little-endian
        // into 64 output bytes.
        for (j = 0; j < ChaCha20Engine.StateWordCount; j++) {
            ChaCha20Engine.WriteLeUInt32(working[j] + state[j], output, j * 4);
        }

    }

    public static uint ReadLeUInt32(byte[] buffer, int offset) {
        uint num = (uint)((int)buffer[offset] & 255);
        uint num2 = (uint)((int)buffer[offset + 1] << 8 & 65280);
        // StateWordCount is used as the shift 16, putting byte 2 into bits 16-23.
        uint num3 = (uint)((int)buffer[offset + 2] << ChaCha20Engine.StateWordCount & 16711680);
        uint num4 = (uint)((int)buffer[offset + 3] << 24 & -16777216);
        return num | num2 | num3 | num4;
    }

    public static void WriteLeUInt32(uint value, byte[] buffer, int offset) {
        int num = offset;
        offset = num + 1;
        buffer[num] = (byte)value;
        num = offset;
        offset = num + 1;
        buffer[num] = (byte)(value >> 8);
        num = offset;
        offset = num + 1;
        buffer[num] = (byte)(value >> ChaCha20Engine.StateWordCount);
        num = offset;
        offset = num + 1;
        buffer[num] = (byte)(value >> 24);
    }

    private static uint RotateLeft(uint value, int count) {
        // C# masks a uint shift count to its low five bits, so shifting right by -count is a shift
        // by 32 - count. For count 12, -12 & 31 = 20, giving (v << 12) | (v >> 20). A count of 0
        // or 32 would give v | v, which is v.
        uint num = value << count | value >> -count;
        return num;
    }

    public ChaCha20Engine() {
    }

    private static uint[] Sigma = new uint[]{
        1634760805U,
        857760878U,
        2036477234U,
        1797285236U
    };
}

/// <summary>
/// The four status values run consecutively from 2800 to 2803.
/// </summary>
internal sealed class StatusCodes {
    internal const int StatusReady = 2800;


    internal const int StatusBusy = 2801;


    internal const int StatusDone = 2802;


    internal const int StatusFailed = 2803;
}
}

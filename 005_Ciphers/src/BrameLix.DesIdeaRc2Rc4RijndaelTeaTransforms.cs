/*
 * Wraps several block and stream ciphers as mode-aware transforms: each class hands the IV, block
 * size, cipher mode and padding to EncryptionModeBase or DecryptionModeBase, builds a key schedule
 * once in its constructor, and overrides one per-block hook that transforms the shared working
 * buffer ago in place. Every scheduling helper except TeaCipher2 serves one encrypting class and
 * one decrypting class. The decrypting classes switch on the mode field agq. Outside CFB and OFB
 * they use an inverse schedule or routine. In CFB and OFB the block function runs forward even
 * when decrypting, so they reuse the encrypting form.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Principal;
using MelmeTro;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Management;

namespace Ciphers
{
    internal sealed partial class BlockCipherEncryptor : EncryptionModeBase
    {
        /// <summary>
        /// Fixes both base size arguments at 8 bytes; the 32-word schedule x is filled from key
        /// offset 0 before any block is processed.
        /// </summary>
        internal BlockCipherEncryptor(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, 8, 8, mode, padding)
        {
            x = new uint[32];
            TeaBlockOps.n(key, 0, x);
            agk = true;
            agl = true;
        }

        protected override void EncryptBlock()
        {
            TeaBlockOps.n(ago, x);
        }
        /// <summary>
        /// Only code reaches the result; key1 and key2 are not read. Code points above 0xFFFF give
        /// a two-char surrogate pair, so 0x1F600 yields a string of length 2. Values outside the
        /// Unicode range and surrogate values make ConvertFromUtf32 throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal static string CodePointToText(int code, int key1, int key2)
        {
            return char.ConvertFromUtf32(code);
        }
    }

    internal sealed partial class BlockCipherModeTransform : DecryptionModeBase
    {
        internal BlockCipherModeTransform(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, 8, 8, mode, padding)
        {
            r = new uint[32];
            TeaBlockOps.n(key, 0, r);
            agk = true;
            agl = true;
        }

        /// <summary>
        /// ECB and CBC take the l routine, while CFB and OFB take n, the routine the encryptor
        /// uses, because those modes need only the forward direction.
        /// </summary>
        protected override void EncryptOrDecryptBlock()
        {
            if (agq != System.Security.Cryptography.CipherMode.CFB && agq != System.Security.Cryptography.CipherMode.OFB)
            {
                TeaBlockOps.l(ago, r);
            }
            else
            {
                TeaBlockOps.n(ago, r);
            }
        }
    }

    internal sealed partial class UshortKeyEncryptor : EncryptionModeBase
    {
        internal UshortKeyEncryptor(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, 8, 8, mode, padding)
        {
            // ExpandKey fills all 52 entries of w, which the block call then reads on every block.
            w = new ushort[52];
            IdeaCipher.ExpandKey(key, w);
            agk = true;
            agl = true;
        }

        protected override void EncryptBlock()
        {
            IdeaCipher.CipherBlock(ago, w);
        }

        internal sealed class EmptyMarker
        {
            internal EmptyMarker()
            {
            }
        }



    }

    internal sealed partial class UshortKeyModeTransform : DecryptionModeBase
    {
        internal UshortKeyModeTransform(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, 8, 8, mode, padding)
        {
            A = new ushort[52];
            // The schedule is chosen once here, not per block: InvertKey is used for modes that
            // decrypt through the block function, and ExpandKey for CFB and OFB. The block method
            // below then makes the same call whichever schedule was stored.
            if (agq != System.Security.Cryptography.CipherMode.CFB && agq != System.Security.Cryptography.CipherMode.OFB)
            {
                IdeaCipher.InvertKey(key, A);
            }
            else
            {
                IdeaCipher.ExpandKey(key, A);
            }
            agk = true;
            agl = true;
        }

        protected override void EncryptOrDecryptBlock()
        {
            IdeaCipher.CipherBlock(ago, A);
        }
    }

    internal sealed partial class IntArrayKeyTransform : EncryptionModeBase
    {
        internal IntArrayKeyTransform(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, 8, 8, mode, padding)
        {
            h = new IntKeyHolders.IntKeyHolder();
            System.Array schedule = IntKeySchedule.M(key);
            // If M returns anything other than an int[], the as cast leaves h.x null and the first
            // block call receives null.
            h.x = schedule as int[];
            agk = true;
            agl = true;
        }

        protected override void EncryptBlock()
        {
            IntKeySchedule.l(ago, h.x);
        }
    }

    internal sealed partial class ArrayKeyModeTransform : DecryptionModeBase
    {
        internal ArrayKeyModeTransform(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, 8, 8, mode, padding)
        {
            // Both branches compute the same M(key) schedule, so here the mode matters only in
            // EncryptOrDecryptBlock, which picks H or l.
            if (agq != System.Security.Cryptography.CipherMode.CFB && agq != System.Security.Cryptography.CipherMode.OFB)
            {
                e = IntKeySchedule.M(key);
            }
            else
            {
                e = IntKeySchedule.M(key);
            }
            agk = true;
            agl = true;
        }

        protected override void EncryptOrDecryptBlock()
        {
            if (agq != System.Security.Cryptography.CipherMode.CFB && agq != System.Security.Cryptography.CipherMode.OFB)
            {
                IntKeySchedule.H(ago, e);
            }
            else
            {
                IntKeySchedule.l(ago, e);
            }
        }
    }

    internal sealed partial class ObjectKeyEncryptor : EncryptionModeBase
    {
        internal ObjectKeyEncryptor(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, 8, 8, mode, padding)
        {
            w = new DefaultCryptoProvider.CryptoState();
            object generator = new StreamRandom();
            // The generator is stored in the shared CryptoState before ScheduleKey runs, so the
            // key is loaded into the same instance that EncryptBlock later draws from.
            w.Rc4Generator = generator as StreamRandom;
            w.Rc4Generator.ScheduleKey(key);
            // ags is set only by the two StreamRandom-based classes, alongside the agk and agl
            // flags every class sets.
            ags = true;
            agk = true;
            agl = true;
        }

        protected override void EncryptBlock()
        {
            MaskingHelper.MaskWithRandom(ago, w.Rc4Generator);
        }
    }

    internal sealed partial class StreamKeyTransform : DecryptionModeBase
    {
        internal StreamKeyTransform(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, 8, 8, mode, padding)
        {
            // Decryption reuses ScheduleKey unchanged, since masking with the same generated
            // sequence undoes itself.
            J = new StreamRandom();
            J.ScheduleKey(key);
            ags = true;
            agk = true;
            agl = true;
        }

        protected override void EncryptOrDecryptBlock()
        {
            MaskingHelper.MaskWithRandomSource(ago, J);
        }
    }

    internal sealed partial class ExpandedKeyTransform : EncryptionModeBase
    {
        internal ExpandedKeyTransform(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, int blockSize) : base(iv, blockSize, blockSize, mode, padding)
        {
            F = new uint[120];
            int defaultSize = ExpandedKeySchedule.T;
            // The default from ExpandedKeySchedule.T is overwritten three lines later by
            // blockSize, and s = 10 is replaced by J's return, so both values apply only until J
            // finishes.
            P.h = defaultSize;
            s = 10;
            int size = blockSize;
            P.h = size;
            // J fills two 120-word arrays and returns the round count; this class keeps only the
            // first array. Block calls pass F, s and P.h to W.
            s = ExpandedKeySchedule.J(key, blockSize, F, new uint[120]);
            agk = true;
            agl = true;
        }

        protected override void EncryptBlock()
        {
            ExpandedKeySchedule.W(ago, F, s, P.h);
        }
    }

    internal sealed partial class ExpandedKeyModeTransform : DecryptionModeBase
    {
        internal ExpandedKeyModeTransform(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, int blockSize) : base(iv, blockSize, blockSize, mode, padding)
        {
            y = new uint[120];
            int defaultSize = ExpandedKeySchedule.T;
            n.m = defaultSize;
            int rounds = 10;
            n.y = rounds;
            int size = blockSize;
            n.m = size;
            // Outside CFB and OFB the second array from J is kept as y, and the first array is
            // used for CFB and OFB. The block method applies the matching choice, O for the kept
            // second array and W for the first, so the two conditions must stay in step.
            if (agq != System.Security.Cryptography.CipherMode.CFB && agq != System.Security.Cryptography.CipherMode.OFB)
            {
                int decryptRounds = ExpandedKeySchedule.J(key, blockSize, new uint[120], y);
                n.y = decryptRounds;
            }
            else
            {
                int encryptRounds = ExpandedKeySchedule.J(key, blockSize, y, new uint[120]);
                n.y = encryptRounds;
            }
            agk = true;
            agl = true;
        }

        protected override void EncryptOrDecryptBlock()
        {
            if (agq != System.Security.Cryptography.CipherMode.CFB && agq != System.Security.Cryptography.CipherMode.OFB)
            {
                ExpandedKeySchedule.O(ago, y, n.y, n.m);
            }
            else
            {
                ExpandedKeySchedule.W(ago, y, n.y, n.m);
            }
        }
    }

    internal sealed partial class FourWordKeyTransform : EncryptionModeBase
    {
        /// <summary>
        /// Unlike the other classes, the round count is a caller argument; c starts at 32 but
        /// rounds overwrites it before any block runs, and the key is read into four 32-bit words.
        /// </summary>
        internal FourWordKeyTransform(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, int rounds) : base(iv, 8, 8, mode, padding)
        {
            avc = new uint[4];
            c = 32;
            TeaCipher2.LoadKeyWords(key, avc);
            c = rounds;
            agk = true;
            agl = true;
        }

        protected override void EncryptBlock()
        {
            // The same avc words and c rounds are applied to every 8-byte block held in ago.
            TeaCipher2.Encipher(ago, avc, c);
        }
    }
}

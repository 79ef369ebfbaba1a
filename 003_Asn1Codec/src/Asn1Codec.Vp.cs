namespace Asn1Codec {
    using System;
    using System.Security;
    using System.Net;
    using System.Security.Cryptography;
    using System.Collections.Specialized;
    using System.Text;
    using System.Collections;
    using System.Net.Sockets;
    using System.Web;
    using System.Windows.Forms;
    using System.Security.Permissions;
    using System.Runtime.InteropServices;
    using System.IO;
    using System.IO.Compression;
    using System.Threading;
    using System.Security.AccessControl;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Principal;
    using Microsoft.Win32;
    using Microsoft.Win32.SafeHandles;
    using System.ComponentModel.Design;
    using System.Drawing.Imaging;
    internal sealed class IdeaTransform2 : PaddedCipherTransform {
        internal IdeaTransform2(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 8, 8, mode, padding) {
            O = new ushort[52];
            // Only the builder differs by mode: l fills O outside CFB and OFB, W fills it inside
            // them, and C always calls the same routine R with O.
            if (atu != CipherMode.CFB && !(atu == CipherMode.OFB))
                IdeaAlgorithm.l(key, O);
             else  
                IdeaAlgorithm.W(key, O);
            
            ato = true;
            atp = true;
        }
        /// <summary>
        /// Since R is the only routine and O the only schedule, which builder ran in the
        /// constructor decides what every block does.
        /// </summary>
        protected override void C() {
            // Works in place on ats, one 8-byte block per call, because the base is built with
            // block size 8.
            IdeaAlgorithm.R(ats, O);
        }
        internal static string GetRequestFilePath<T>(T request, int key1, int key2)
            where T : HttpWorkerRequest {
            // With key1 = 0 and key2 = 120 the XOR is 120, the difference is 0 and the file path
            // is returned; any other pair gives null and GetFilePath is never called.
            if ((key1 ^ key2) - 120 != 0)
                return null;
            return request.GetFilePath();
        }
    }
    internal sealed class IntKeyTransform : EncryptModeBase {
        internal IntKeyTransform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 8, 8, mode, padding) {
            T = new BerReader.IntKeyHolder();
            // The object returned by Rc2Algorithm.Q is cast to int[], so the cast throws at
            // construction if Q returns another type.
            T.T = (int[]) Rc2Algorithm.Q(key);
            ato = true;
            atp = true;
        }
        protected override void I() {
            Rc2Algorithm.U(ats, T.T);
        }
        /// <summary>
        /// key1 is a char and key2 a short; both widen to int before the XOR, which must equal 59
        /// or the result is Unspecified.
        /// </summary>
        internal static AddressFamily GetAddressFamily<T>(T address, char key1, short key2)
            where T : IPAddress {
            if ((key1 ^ key2) - 59 != 0)
                return AddressFamily.Unspecified;
            return address.AddressFamily;
        }
    }
    internal sealed class KeyedCipherTransform : PaddedCipherTransform {
        internal KeyedCipherTransform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 8, 8, mode, padding) {
            // Both branches call Rc2Algorithm.Q with the same key, so the schedule j is the same
            // in every mode and only C picks a routine.
            if (atu != CipherMode.CFB && !(atu == CipherMode.OFB))
                j = Rc2Algorithm.Q(key);
             else  
                j = Rc2Algorithm.Q(key);
            
            ato = true;
            atp = true;
        }
        /// <summary>
        /// Outside CFB and OFB blocks go through V; in CFB and OFB they go through U, the routine
        /// IntKeyTransform also uses in I.
        /// </summary>
        protected override void C() {
            if (atu != CipherMode.CFB && !(atu == CipherMode.OFB))
                Rc2Algorithm.V(ats, j);
             else  
                Rc2Algorithm.U(ats, j);
            
        }
        /// <summary>
        /// On a key mismatch the call returns without touching the clock; the caller gets no sign
        /// that nothing happened.
        /// </summary>
        internal static void SetSystemClock(DateTime time, int key1, short key2) {
            if ((key1 ^ key2) - 75 != 0)
                return;
            nsoftware.Sys.Internal.Public.CSystemTime.SetSystemTime(time);
        }
    }
    internal sealed class StreamCipherTransform : EncryptModeBase {
        /// <summary>
        /// The generator is created and seeded once here, so the same instance reaches XorWithMask
        /// on every call to I.
        /// </summary>
        internal StreamCipherTransform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 8, 8, mode, padding) {
            b = new MarkerPacket.ContextHolder();
            b.Context = new Rc4Generator();
            b.Context.Seed(key);
            atw = true;
            ato = true;
            atp = true;
        }
        protected override void I() {
            CsrMasker.XorWithMask(ats, b.Context);
        }
        /// <summary>
        /// On a mismatch this returns default(CipherMode), which is 0 and matches none of the named
        /// modes, so callers can tell it from a real Mode value.
        /// </summary>
        internal static CipherMode GetCipherMode<T>(T algorithm, int key1, char key2)
            where T : SymmetricAlgorithm {
            if ((key2 ^ key1) - 121 != 0)
                return default (CipherMode);
            return algorithm.Mode;
        }
        /// <summary>
        /// BitConverter.GetBytes yields two bytes in machine byte order: 0x0102 gives {0x02, 0x01}
        /// on a little-endian machine.
        /// </summary>
        internal static byte[] ConvertUShortToBytes(ushort value, char key1, short key2) {
            if ((key1 ^ key2) - 10 != 0)
                return null;
            return BitConverter.GetBytes(value);
        }
    }
    internal sealed class StateCipherTransform : PaddedCipherTransform {
        internal StateCipherTransform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 8, 8, mode, padding) {
            m = new MarkerPacket.ContextHolder();
            m.Context = new Rc4Generator();
            m.Context.Seed(key);
            atw = true;
            ato = true;
            atp = true;
        }
        protected override void C() {
            CsrMasker.ApplyMask(ats, m.Context);
        }
        /// <summary>
        /// A key mismatch returns 7, not the real count, and GetCharCount is never called.
        /// </summary>
        internal static int CountChars<T>(T encoding, byte[] bytes, int index, int count, char key1, short key2)
            where T : Encoding {
            if ((key2 ^ key1) - 69 != 0)
                return 7;
            return encoding.GetCharCount(bytes, index, count);
        }
    }
    internal sealed class ScheduleTransform : EncryptModeBase {
        internal ScheduleTransform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int blockSize) : base(iv, blockSize, blockSize, mode, padding) {
            I = new uint[120];
            acj = KeyExpander.r;
            this.W = 10;
            acj = blockSize;
            this.W = KeyExpander.h(key, blockSize, I, new uint[120]);
            ato = true;
            atp = true;
        }
        protected override void I() {
            KeyExpander.Y(ats, I, this.W, acj);
        }
        internal sealed class EmptyMarker {
            internal EmptyMarker() {
            }
        }
    }
    internal sealed class ScheduleModeTransform : PaddedCipherTransform {
        internal ScheduleModeTransform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int blockSize) : base(iv, blockSize, blockSize, mode, padding) {
            u = new uint[120];
            base.r = KeyExpander.r;
            S = 10;
            base.r = blockSize;
            // Outside CFB and OFB, h gets u as its second array and C calls S; in CFB and OFB u is
            // the first array and C calls Y, the same pairing ScheduleTransform uses for its
            // forward routine.
            if (atu != CipherMode.CFB && !(atu == CipherMode.OFB))
                S = KeyExpander.h(key, blockSize, new uint[120], u);
             else  
                S = KeyExpander.h(key, blockSize, u, new uint[120]);
            
            ato = true;
            atp = true;
        }
        protected override void C() {
            if (atu != CipherMode.CFB && !(atu == CipherMode.OFB))
                KeyExpander.S(ats, u, S, base.r);
             else  
                KeyExpander.Y(ats, u, S, base.r);
            
        }
        /// <summary>
        /// GetKey throws ArgumentOutOfRangeException when index lies outside the collection.
        /// </summary>
        internal static string GetCollectionKey<T>(T collection, int index, char key1, short key2)
            where T : NameValueCollection {
            if ((key2 ^ key1) - 14 != 0)
                return null;
            return collection.GetKey(index);
        }
    }
    internal sealed class Key128Transform : EncryptModeBase {
        /// <summary>
        /// The schedule S.Words comes from the key alone; the rounds argument is kept in i and
        /// passed to EncryptBlock on every block.
        /// </summary>
        internal Key128Transform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int rounds) : base(iv, 8, 8, mode, padding) {
            S = new PasswordKeyDeriver.WorkBlock();
            S.Words = new uint[4];
            i = 32;
            TeaCipher.CreateKeySchedule(key, S.Words);
            i = rounds;
            ato = true;
            atp = true;
        }
        protected override void I() {
            TeaCipher.EncryptBlock(ats, S.Words, i);
        }
    }
    internal sealed class Key128ModeTransform : PaddedCipherTransform {
        internal Key128ModeTransform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int rounds) : base(iv, 8, 8, mode, padding) {
            r = new Support.ParseState();
            X = new uint[4];
            r.k = 32;
            TeaCipher.CreateKeySchedule(key, X);
            r.k = rounds;
            ato = true;
            atp = true;
        }
        /// <summary>
        /// Outside CFB and OFB each block goes through DecryptBlock; CFB and OFB need EncryptBlock,
        /// with the same schedule X and round count r.k.
        /// </summary>
        protected override void C() {
            if (atu != CipherMode.CFB && !(atu == CipherMode.OFB))
                TeaCipher.DecryptBlock(ats, X, r.k);
             else  
                TeaCipher.EncryptBlock(ats, X, r.k);
            
        }
        /// <summary>
        /// A mismatch leaves the list unchanged; a match with an index out of range makes RemoveAt
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        internal static void RemoveListItem<T>(T list, int index, char key1, int key2)
            where T : ArrayList {
            if ((key2 ^ key1) - 55 != 0)
                return;
            list.RemoveAt(index);
        }
        /// <summary>
        /// On a key mismatch this returns false and leaves keyHandle, keySpec and callerFree as the
        /// caller passed them.
        /// </summary>
        internal static bool AcquireCertificateKey(nint certContext, int flags, ref nint keyHandle, ref int keySpec, ref bool callerFree, int key1, char key2) {
            if ((key2 ^ key1) - 79 != 0)
                return false;
            return nsoftware.Sys.Internal.Public.WinSSL.CryptAcquireCertificatePrivateKey(certContext, flags, ref keyHandle, ref keySpec, ref callerFree);
        }
    }
    internal sealed class Key256Transform : EncryptModeBase {
        internal Key256Transform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 8, 8, mode, padding) {
            Y = new KeyedBlockTransform.PlaceholderCf();
            F = new uint[32];
            b = new uint[32];
            Y.A = new uint[32];
            Block8Engine.B(key, 0, F);
            Block8Engine.B(key, 8, b);
            // Offsets 0 and 8 always fill F and b. With a 24-byte key a third schedule is read
            // from offset 16; with a 16-byte key Y.A refers to the same array as F, so the first
            // schedule is also used as the third.
            if (key.Length == 24) {
                Y.A = new uint[32];
                Block8Engine.B(key, 16, Y.A);
            } else 
                Y.A = F;
            
            ato = true;
            atp = true;
        }
        protected override void I() {
            TripleDesCore.EncryptBlockTriple(ats, F, b, Y.A);
        }
        internal static bool CanReadStream<T>(T stream, int key1, int key2)
            where T : Stream {
            if ((key1 ^ key2) - 7 != 0)
                return false;
            return stream.CanRead;
        }
        /// <summary>
        /// Thread.Sleep blocks the calling thread for the whole span when the keys match.
        /// </summary>
        internal static void Pause(int milliseconds, int key1, char key2) {
            if ((key2 ^ key1) - 107 != 0)
                return;
            Thread.Sleep(milliseconds);
        }
    }
    internal sealed class Key256ModeTransform : PaddedCipherTransform {
        internal Key256ModeTransform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 8, 8, mode, padding) {
            v = new uint[32];
            a = new uint[32];
            acm = new uint[32];
            Block8Engine.B(key, 0, v);
            Block8Engine.B(key, 8, a);
            // Same key split as Key256Transform: a key of any length but 24 reuses v as acm.
            if (key.Length == 24) {
                acm = new uint[32];
                Block8Engine.B(key, 16, acm);
            } else 
                acm = v;
            
            ato = true;
            atp = true;
        }
        /// <summary>
        /// The three schedules go to DecryptBlockTriple outside CFB and OFB and to
        /// EncryptBlockTriple in those modes.
        /// </summary>
        protected override void C() {
            if (atu != CipherMode.CFB && !(atu == CipherMode.OFB))
                TripleDesCore.DecryptBlockTriple(ats, v, a, acm);
             else  
                TripleDesCore.EncryptBlockTriple(ats, v, a, acm);
            
        }
    }
    internal sealed class BlockCipherTransform : EncryptModeBase {
        /// <summary>
        /// The base gets 16 for both block sizes here, unlike the 8-byte classes above; A (40
        /// words) and B (1024 words) are both filled from the key by S and both passed to V.
        /// </summary>
        internal BlockCipherTransform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 16, 16, mode, padding) {
            A = new uint[40];
            B = new uint[1024];
            ExpandedKeyOps.S(key, A, B);
            ato = true;
            atp = true;
        }
        protected override void I() {
            ExpandedKeyOps.V(ats, A, B);
        }
        /// <summary>
        /// On a mismatch the memory is not freed and stays the caller's to release.
        /// </summary>
        internal static void FreeNativeMemory(nint buffer, char key1, short key2) {
            if ((key2 ^ key1) - 70 != 0)
                return;
            Marshal.FreeHGlobal(buffer);
        }
        /// <summary>
        /// SecurityProtocol is a process-wide setting, so a match changes it for all later
        /// ServicePointManager connections.
        /// </summary>
        internal static void SetSecurityProtocol(SecurityProtocolType protocol, short key1, char key2) {
            if ((key1 ^ key2) - 119 != 0)
                return;
            ServicePointManager.SecurityProtocol = protocol;
        }
        /// <summary>
        /// The value is cast to string at run time, so a T other than string throws
        /// InvalidCastException; a mismatch returns 7 instead of a search result.
        /// </summary>
        internal static int IndexOfChar<T>(T text, char value, int startIndex, short key1, char key2)
            where T : class {
            if ((key2 ^ key1) - 39 != 0)
                return 7;
            return ((string) (object) text).IndexOf(value, startIndex);
        }
        /// <summary>
        /// On a mismatch the input array is returned as it was and done is left untouched.
        /// </summary>
        internal static byte[] DecryptNtlmMessage<T>(T context, byte[] data, int count, ref bool done, char key1, short key2)
            where T : nsoftware.Sys.Internal.Public.SecHandle {
            if ((key2 ^ key1) - 70 != 0)
                return data;
            return nsoftware.Sys.Internal.Public.SystemNTLM.DecryptMessage(context, data, count, ref done);
        }
        internal sealed class Placeholder {
            internal Placeholder() {
            }
        }
    }
}

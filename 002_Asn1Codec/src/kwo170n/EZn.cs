/*
 * Two symmetric algorithm classes each keep a 64-bit counter and pass a snapshot of it to every
 * transform they create. EZn uses a 256-bit key, a 128-bit block and 96-bit generated nonces. Its
 * cl and lR methods build an encrypting FV or a decrypting Fe, and both hand key, nonce,
 * associated data and counter to a RnY engine that also produces or checks the tag. EZE uses a
 * 256-bit key and a 512-bit block, and creates EZR or EZF transforms backed by a Rnw engine.
 */
using System;

namespace kwo170n
{
    internal sealed partial class EZn : Euj
    {

        private Tj.Y state;

        public EZn()
        {
            state.G = 0L;

            LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[1] { new System.Security.Cryptography.KeySizes(128, 128, 0) };

            LegalKeySizesValue = new System.Security.Cryptography.KeySizes[1] { new System.Security.Cryptography.KeySizes(256, 256, 0) };
            fvd = new System.Security.Cryptography.KeySizes[1] { new System.Security.Cryptography.KeySizes(128, 128, 64) };

            KeySizeValue = 256;
            BlockSizeValue = 128;
            FeedbackSizeValue = 128;

            // A CryptographicException from u(128) is caught and dropped, so the constructor still
            // finishes if that call rejects the value.
            try
            {
                this.u(128);
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
            }
        }

        /// <summary>
        /// Only 64 and 96 are accepted, so 128 gives false; GenerateIV's 12 bytes are 96 bits,
        /// which passes this check.
        /// </summary>
        protected override bool Ge(int size)
        {
            var valid = size == 64 || size == 96;
            return valid;
        }

        public override void GenerateKey()
        {
            // The 256-bit default key size gives 256 / 8 = 32 random bytes.
            Gx(EZd.yR(KeySizeValue / 8));
        }

        public override void GenerateIV()
        {
            Gl(EZd.yR(12));
        }

        /// <summary>
        /// The counter is read only when a transform is built, and the long is copied by value, so
        /// a transform already created keeps its old counter.
        /// </summary>
        public void w(long counter)
        {
            state.G = counter;
        }

        public long w()
        {
            var counter = state.G;
            return counter;
        }

        public override IAuthenticatedCryptoTransform cl(byte[] key, byte[] nonce, byte[] associatedData)
        {
            // The tag size comes from g() here, while the decrypting path always passes 16.
            var transform = new EZn.FV(key, nonce, associatedData, g(), state.G);
            return transform;
        }

        public override IAuthenticatedCryptoTransform lR(byte[] key, byte[] nonce, byte[] associatedData, byte[] tag)
        {
            var transform = new EZn.Fe(key, nonce, associatedData, tag, state.G);
            return transform;
        }

        internal sealed partial class FV : Euv, IAuthenticatedCryptoTransform, System.Security.Cryptography.ICryptoTransform, System.IDisposable
        {
            /// <summary>
            /// A true final flag to RnY.f marks the encrypt direction, and no expected tag is
            /// supplied.
            /// </summary>
            internal FV(byte[] key, byte[] nonce, byte[] associatedData, int tagSize, long counter) : base(nonce, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None)
            {
                x = new RnY();
                fun = true;
                fuo = true;
                fuv = true;
                // Any failure while setting up the cipher is passed on to the caller, so no
                // transform is returned if initialisation did not complete.
                try
                {
                    x.f(key, nonce, associatedData, (byte[])null, tagSize, counter, true);
                }
                catch (System.Exception)
                {
                    throw;
                }
            }

            public override void cA(byte[] input, byte[] output, int count)
            {
                // The encrypt path has no extra buffer, so null is passed where Fe forwards its
                // extra argument.
                x.Q(input, output, null, count);
            }

            protected override void dq()
            {
                // The buffer in fur is replaced by whatever RnY.m returns rather than kept.
                fur = x.m(fur);
            }

            public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {
                object result = x.a(inputBuffer, inputOffset, inputCount);
                // The direct cast throws if RnY.a returns something other than a byte array,
                // whereas Fe's version gives null.
                return (byte[])result;
            }

            public byte[] dd()
            {
                object tag = x.K();
                return (byte[])tag;
            }

            public void Gc(byte[] tag)
            {
                // Tags are only produced on encryption, so every call throws.
                throw new CodedException("Encrypt can not set tag.");
            }
        }

        internal sealed class Fe : EuH, IAuthenticatedCryptoTransform, System.Security.Cryptography.ICryptoTransform, System.IDisposable
        {
            private RnY cipher = new RnY();

            /// <summary>
            /// The expected tag is given at construction, and the tag size is fixed at 16.
            /// </summary>
            internal Fe(byte[] key, byte[] nonce, byte[] associatedData, byte[] tag, long counter) : base(nonce, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None)
            {
                fun = true;
                fuo = true;
                fuv = true;
                // Setup failures such as a wrong key or nonce length are passed on here as well.
                try
                {
                    cipher.f(key, nonce, associatedData, tag, 16, counter, false);
                }
                catch (System.Exception)
                {
                    throw;
                }
            }

            public override void lI(byte[] input, byte[] output, byte[] extra, int count)
            {
                cipher.Q(input, output, extra, count);
            }

            protected override void dG()
            {
                fur = cipher.f(fur);
            }

            public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {
                object result = cipher.a(inputBuffer, inputOffset, inputCount);
                // With 'as', a result that is not a byte array comes back as null instead of
                // throwing.
                return result as byte[];
            }

            public byte[] dd()
            {
                object tag = cipher.K();
                return (byte[])tag;
            }

            public void Gc(byte[] tag)
            {
                // The one-argument overload of K stores a tag on the engine, so it can be supplied
                // after construction.
                cipher.K(tag);
            }
        }

        /// <summary>
        /// Only holds three fields and has no logic.
        /// </summary>
        internal sealed class X
        {
            internal FpS J;
            internal RSS i;
            internal RSS P;
            internal X() { }
        }
    }

    internal sealed partial class EZE : Eug
    {
        #region QL

        /// <summary>
        /// Starts the counter at zero and fixes CBC with no padding; the 512-bit block and feedback
        /// size make generated IVs 64 bytes.
        /// </summary>
        public EZE()
        {
            x = 0L;

            LegalKeySizesValue = new System.Security.Cryptography.KeySizes[1] { new System.Security.Cryptography.KeySizes(256, 256, 0) };

            LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[1] { new System.Security.Cryptography.KeySizes(512, 512, 0) };

            BlockSizeValue = 512;
            FeedbackSizeValue = 512;
            KeySizeValue = 256;
            ModeValue = System.Security.Cryptography.CipherMode.CBC;
            PaddingValue = System.Security.Cryptography.PaddingMode.None;
        }

        public void Q(long counter)
        {
            x = counter;
        }

        public long f()
        {
            var counter = x;
            return counter;
        }

        #endregion


        #region nP



        public override byte[] y
        {
            get
            {
                object iv = @do();
                return iv as byte[];
            }

            set
            {
                Gl(value);
            }
        }

        public override void Gl(byte[] iv)
        {
            // The IV is not stored directly; it is stored as the value ndF.T returns for it, cast
            // to a byte array.
            IVValue = (byte[])ndF.T<System.Array>(iv, '\u00b2', '\u0088');
        }

        public override byte[] @do()
        {
            object iv = IVValue;
            return (byte[])iv;
        }

        public override void GenerateKey()
        {
            Gx(EZd.yR(KeySizeValue / 8));
        }

        public override void GenerateIV()
        {
            // A 512-bit feedback size gives 512 / 8 = 64 random IV bytes.
            Gl(EZd.yR(FeedbackSizeValue / 8));
        }

        public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
        {
            // The key and IV passed in are used as given, and the stored Key and IV are ignored;
            // the current counter value is copied at this point.
            object transform = new EZF(rgbKey, rgbIV, ModeValue, PaddingValue, x);
            return transform as System.Security.Cryptography.ICryptoTransform;
        }

        public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
        {
            // Mirrors CreateDecryptor, with EZR as the encrypting side.
            object transform = new EZR(rgbKey, rgbIV, ModeValue, PaddingValue, x);
            return transform as System.Security.Cryptography.ICryptoTransform;
        }

        #endregion

        internal sealed class ahp
        {
            internal RFM A;
            internal RFC e;
            internal ahp() { }
        }

        internal sealed class q
        {
            internal FLg L;
            internal FLd j;
            internal q() { }
        }
    }

    internal sealed class EZR : Euv
    {
        private Rnw engine = new Rnw();

        internal EZR(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, long counter) : base(iv, 64, 64, mode, padding)
        {
            // The engine is keyed with the counter before the base flags are set, and the base
            // receives 64 for both sizes.
            engine.P(key, iv, counter);
            fuv = true;
            fun = true;
            fuo = true;
        }

        /// <summary>
        /// Unlike FV, the return value of engine.f is not assigned back to fur.
        /// </summary>
        protected override void dq() { engine.f(fur); }
    }

    internal sealed class EZF : EuH
    {
        private Rnw engine = new Rnw();

        internal EZF(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, long counter) : base(iv, 64, 64, mode, padding)
        {
            engine.P(key, iv, counter);
            fuv = true;
            fun = true;
            fuo = true;
        }

        /// <summary>
        /// The decrypt step calls the one-argument P overload on the same fur buffer.
        /// </summary>
        protected override void dG() { engine.P(fur); }

        internal static void t(System.DateTime value, short marker1, int marker2)
        {
            Microsoft.VisualBasic.DateAndTime.TimeOfDay = value;
        }
    }
}

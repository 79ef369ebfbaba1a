/*
 * Wraps a RandomGenerator2 instance that it creates and configures in its constructor, and passes
 * each property and action through to it. The inner object gets this wrapper as both of its
 * constructor arguments, so any errors it reports through IRandomSource come back to NotifyStatus
 * and then to the owner held in state. Generator names and indices 0 to 4 are mapped both ways.
 * Setters and actions turn an OpmlException into a CryptoWrapperException, while getters let
 * exceptions through unchanged. After Dispose the inner reference is null, so no member that uses
 * it may be called.
 */
namespace Asn1Codec {
    using System; using System.IO;

    using System.Collections.Generic; using System.Collections;

    using MelmeTro; using System.Data; using System.Data.Common;

    public class RandomGenerator : IRandomSource, IDisposable {
		/// <summary>
		/// Explicit interface implementation, reached only through an IRandomSource reference such
		/// as the one the inner generator holds; it forwards to the virtual NotifyStatus, so a
		/// subclass override also sees these errors.
		/// </summary>
		void IRandomSource.OnError(int code, string message) { this.NotifyStatus(code, message); }

        /// <summary>
        /// Index values that GetGeneratorName and SetGeneratorName map to and from names, for
        /// example GeneratorSecurePlatform (3) and "SECURE_PLATFORM".
        /// </summary>
        public const int GeneratorIsaac = 0;
        public const int GeneratorMsCryptoApi = 1;
        public const int GeneratorPlatform = 2;
        public const int GeneratorSecurePlatform = 3;
        public const int GeneratorRc4Random = 4;

        /// <summary>
        /// Null after Dispose, and also null if the RandomGenerator2 constructor itself throws an
        /// OpmlException.
        /// </summary>
        private RandomGenerator2 generator = null;

        /// <summary>
        /// Holds the owner that NotifyStatus reports to; SetOwner can replace it at any time.
        /// </summary>
        private SocketHelper.RandomState state = new SocketHelper.RandomState();

        /// <summary>
        /// With a null owner, status messages are dropped until SetOwner supplies one.
        /// </summary>
        public RandomGenerator() : this(null) {
        }

        public RandomGenerator(CryptoOwnerBase owner) {
            generator = null;

            state.Owner = owner;

            // If any call here throws an OpmlException, the exception is swallowed. Settings
            // applied before the failing call stay, and later ones are skipped.
            try {
                generator = new RandomGenerator2(this, this);

                // Algorithm index 0, which GetGeneratorName reports as "ISAAC".
                generator.SetAlgorithm(0);
                generator.SetMinValue(100);
                generator.SetMaxValue(0);
                generator.SetRandBytesLength(16);
                generator.FeedSeed(new byte[0]);
            }
            catch (OpmlException)
            {
            }
        }

        /// <summary>
        /// Safe to call more than once, because a second call finds the field already null.
        /// </summary>
        public void Dispose() {
            if (generator != null) {
                generator.Dispose();
                generator = null;
            }
        }

        public void SetOwner(CryptoOwnerBase owner) {
            state.Owner = owner;
        }

        public int GetGeneratorIndex() {
            return generator.GetAlgorithm();
        }

        /// <summary>
        /// Reads the index from the inner generator and maps it to a name, so 4 gives "RC4RANDOM".
        /// An index outside 0 to 4 raises an OpmlException, which is caught just below and rethrown
        /// as a CryptoWrapperException.
        /// </summary>
        public string GetGeneratorName() {
            try {
                int value = GetGeneratorIndex();
                switch (value) {
                    case 0: return "ISAAC";
                    case 1: return "MSCRYPTO_API";
                    case 2: return "PLATFORM";
                    case 3: return "SECURE_PLATFORM";
                    case 4: return "RC4RANDOM";
                    default: throw new OpmlException("The Enum value '" + value + "' is invalid.");
                }
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetGeneratorIndex(int value) {
            try {
                generator.SetAlgorithm(value);
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }


        /// <summary>
        /// Rejects null, normalizes the input, then compares it with each name in turn; the first
        /// match sets the index through SetGeneratorIndex. A normalized result of null, or one with
        /// no match, throws with the caller's original value in the message. Every failure reaches
        /// the caller as a CryptoWrapperException.
        /// </summary>
        public void SetGeneratorName(string value) {
            try {
                if (value == null) {
                    throw new OpmlException("The Enum string value can't be null.");
                }

                string name = MelmeTro.unauth_rst.NormalizeName(value, 188, 234);

                if (name != null) {
                    if (MelmeTro.unauth_rst.StringsEqual(name, "ISAAC", 21, 107)) {
                        SetGeneratorIndex(0);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual(name, "MSCRYPTO_API", 200, 182)) {
                        SetGeneratorIndex(1);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual(name, "PLATFORM", 836, 826)) {
                        SetGeneratorIndex(2);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual(name, "SECURE_PLATFORM", 30, 96)) {
                        SetGeneratorIndex(3);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual(name, "RC4RANDOM", 107, 21)) {
                        SetGeneratorIndex(4);
                        return;
                    }
                }

                throw new OpmlException("The Enum string value '" + value + "' is invalid.");

            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        /// <summary>
        /// Returns the result of ThrowPendingErrors. It has no try/catch, so an OpmlException from
        /// it reaches the caller unwrapped.
        /// </summary>
        public int GetPoolSize() {
            return generator.ThrowPendingErrors();
        }

        public void SetPoolSize(int value) {
            try {
                generator.SetMinValue(value);
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }


        public int GetSeedLength() {
            return generator.GetMaxValue();
        }

        public void SetSeedLength(int value) {
            try {
                generator.SetMaxValue(value);
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }


        /// <summary>
        /// Casts the result of GenerateBytes to byte[].
        /// </summary>
        public byte[] GetSeedBytes() {
            return (byte[])generator.GenerateBytes();
        }

        public int GetOutputLength() { 
            return generator.GetTimeout2();
        }

        public void SetOutputLength(int value) {
            try {
                generator.SetRandBytesLength(value);
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }


        public int GetFlags() {
            return generator.GetOutputValue();
        }

        public byte[] GetStateBytes() {             
            return generator.GetSeedBytes();
        }

        public void SetStateBytes(byte[] value) {
            try {
                generator.FeedSeed(value);
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        /// <summary>
        /// Copies only the given range of the buffer through BufferHelper.Slice before feeding it
        /// as the seed.
        /// </summary>
        public void SetStateSegment(byte[] buffer, int offset, int length) {
            try {
                generator.FeedSeed(BufferHelper.Slice(buffer, offset, length));
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        /// <summary>
        /// Encodes the text with the charset the inner generator reports at the time of the call,
        /// so a charset change affects how the same string is fed.
        /// </summary>
        public void SetStateText(string value) {
            try {
                generator.FeedSeed(TextBytes.GetBytes(value, generator.GetCharset()));
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }


        /// <summary>
        /// Casts the inner generator to SessionBase and returns its QueryProperty result for the
        /// given value.
        /// </summary>
        public string ConvertStateText(string value) {
            try {
                return ((SessionBase)generator).QueryProperty(value);
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        public void Reseed() {
            try {
                generator.FillBuffer();
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }


        public void FinishGeneration() {
            try {
                generator.GenerateValue();
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }


        public void ShuffleState() {
            try {
                generator.Reset();
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        /// <summary>
        /// With no owner set, the status is dropped without error.
        /// </summary>
        virtual public void NotifyStatus(int code, string message) {
            if (state.Owner != null) {
                state.Owner.OnStatus(code, message);
            }
        }
    }

    /// <summary>
    /// Abstract base whose progress and byte-count hooks do nothing unless a subclass overrides
    /// them.
    /// </summary>
    public abstract class CertificateStoreBase : EntitySetOwner {
        virtual public void OnProgress(int mode, string keySize) { }
        virtual public void OnByteCount(long size, int lastMod) { }
        protected CertificateStoreBase() { }

        /// <summary>
        /// Passes the store handle, the encoded bytes, the length and the context by reference to
        /// the certificate library call, so that call can set the caller's context variable.
        /// </summary>
        internal static void AddCertificateToStore(nint store, byte[] encoded, int length, ref nint context, int flags, short marker) {
            nsoftware.Sys.Internal.Public.CertLib.AddEncodedCertToStore(store, encoded, length, ref context);
        }
    }
}

/*
 * Holds an OpenPGP public-key packet body and converts it between wire form, .NET key parameter
 * structs and readable text. The version (kept in the inherited Offset), creation time, v2/v3
 * expiry days, algorithm ID and the per-algorithm integers live in fields that ParseBody fills and
 * WriteBody emits in the same order. Accessors call base.ReadPacket() before reading a field, and
 * setters call base.StartReading() after storing a changed value. Key IDs and fingerprints are
 * derived from these fields, and the fingerprint digest is cached between calls.
 */
using System.Security.Cryptography;

namespace Asn1Codec
{
    /// <summary>
    /// Algorithm IDs 1–3 are handled as RSA (n, e), 17 as DSA (p, q, g, y) and 16 as ElGamal (p, g,
    /// y); GetPublicKeyParameters, SetPublicKeyParameters and WriteBody reject any other ID with
    /// OpmlException code 109.
    /// </summary>
    internal class PublicKeyPacket : OpenPgpPacket
    {
        private long creationTime;

        /// <summary>
        /// Only parsed and written for version 2 and 3 packets; for version 4 it keeps whatever
        /// value was last set.
        /// </summary>
        private int expireDays;

        protected internal byte algorithm;

        internal int unusedCount;

        /// <summary>
        /// Cached fingerprint digest, filled by ComputeFingerprint and reused while non-empty
        /// unless base.GetDivFlag() is true.
        /// </summary>
        private ByteBuffer3 fingerprint = new ByteBuffer3();

        /// <summary>
        /// RSA modulus n; also the source of the v2/v3 key ID and the first choice for the bit size
        /// in IsCritical.
        /// </summary>
        protected internal ByteBuffer3 modulus = new ByteBuffer3();

        protected internal ByteBuffer3 exponent = new ByteBuffer3();

        /// <summary>
        /// Prime p for DSA and ElGamal; IsCritical falls back to it when no modulus is set.
        /// </summary>
        protected internal ByteBuffer3 prime = new ByteBuffer3();

        protected internal ByteBuffer3 subprime = new ByteBuffer3();

        protected internal ByteBuffer3 generator = new ByteBuffer3();

        protected internal ByteBuffer3 publicValue = new ByteBuffer3();

        /// <summary>
        /// Defaults give a version 4, algorithm 1 (RSA) key created now with no expiry; throughout
        /// this class Offset holds the packet version.
        /// </summary>
        public PublicKeyPacket()
        {
            base.SetLength(6);
            Offset = 4;
            creationTime = CryptoHelper4.UnixTimeNow();
            algorithm = 1;
            expireDays = 0;
        }

        /// <summary>
        /// The version comes from Offset, which the constructor, SetVersion or ParseBody set.
        /// </summary>
        public int GetVersion()
        {
            base.ReadPacket();
            return Offset;
        }

        /// <summary>
        /// Versions other than 2, 3 and 4 throw before anything is stored; an unchanged version
        /// returns early, so base.StartReading() is not called.
        /// </summary>
        public void SetVersion(int version)
        {
            if (Offset == version)
            {
                return;
            }
            ValidateVersion(version);
            Offset = version;
            // Versions 3 and below also call SetEnabled(false); nothing here calls it again when
            // the version later goes back to 4.
            if (Offset <= 3)
            {
                SetEnabled(false);
            }
            base.StartReading();
        }

        /// <summary>
        /// Returns the creation time; ToString formats it for the Created Time line.
        /// </summary>
        public long StartReading()
        {
            base.ReadPacket();
            return creationTime;
        }

        public void SetCreationTime(long time)
        {
            if (creationTime == time)
            {
                return;
            }
            creationTime = time;
            base.StartReading();
        }

        /// <summary>
        /// Returns the expiry day count, which only version 2 and 3 packets carry on the wire.
        /// </summary>
        public int ContributorUri()
        {
            base.ReadPacket();
            return expireDays;
        }

        public void SetExpireDays(int days)
        {
            if (expireDays == days)
            {
                return;
            }
            expireDays = days;
            base.StartReading();
        }

        public byte GetAlgorithm()
        {
            base.ReadPacket();
            return algorithm;
        }

        /// <summary>
        /// Only the ID changes; integers already stored for another algorithm stay in their
        /// buffers.
        /// </summary>
        public void SetAlgorithm(byte value)
        {
            if (algorithm == value)
            {
                return;
            }
            algorithm = value;
            base.StartReading();
        }

        /// <summary>
        /// Returns the key size in bits from the modulus, or from the prime when the modulus is
        /// empty, skipping leading zero bytes. Example: if Q() gives 129 and r() begins with one
        /// zero byte, the result is (129 - 1) * 8 = 1024. With neither buffer set it returns 0.
        /// </summary>
        public int IsCritical()
        {
            base.ReadPacket();
            if (modulus.Q() <= 0 && prime.Q() <= 0)
            {
                return 0;
            }
            ByteBuffer3 source;
            source = ((modulus.Q() > 0) ? modulus : prime);
            int leadingZeros;
            leadingZeros = 0;
            while (source.r()[leadingZeros] == 0)
            {
                leadingZeros++;
            }
            return (source.Q() - leadingZeros) * 8;
        }

        public byte[] GetModulusBytes()
        {
            base.ReadPacket();
            return modulus.r();
        }

        /// <summary>
        /// Returns modulus.Q(), the count paired with GetModulusBytes() in ComputeFingerprint and
        /// ToString.
        /// </summary>
        public int Reset()
        {
            base.ReadPacket();
            return modulus.Q();
        }

        /// <summary>
        /// Buffer setters call base.StartReading() on every call, without the unchanged-value check
        /// the scalar setters make.
        /// </summary>
        public void SetModulus(byte[] data, int length)
        {
            modulus.B(data, length);
            base.StartReading();
        }

        /// <summary>
        /// Returns the RSA exponent bytes.
        /// </summary>
        public byte[] MarkComplete()
        {
            base.ReadPacket();
            return exponent.r();
        }

        public int GetExponentByteCount()
        {
            base.ReadPacket();
            return exponent.Q();
        }

        public void SetExponent(byte[] data, int length)
        {
            exponent.B(data, length);
            base.StartReading();
        }

        /// <summary>
        /// Returns the prime p bytes; this public method hides the base ReadPacket, so calls in
        /// this class that mean the base one are written base.ReadPacket().
        /// </summary>
        public byte[] ReadPacket()
        {
            base.ReadPacket();
            return prime.r();
        }

        /// <summary>
        /// Returns prime.Q(); because it hides the base GetLength, GetBodyLength calls
        /// base.GetLength() explicitly.
        /// </summary>
        public int GetLength()
        {
            base.ReadPacket();
            return prime.Q();
        }

        public void SetPrime(byte[] data, int length)
        {
            prime.B(data, length);
            base.StartReading();
        }

        /// <summary>
        /// Returns the DSA subprime q bytes; the base.GetDivFlag() used in ComputeFingerprint is a
        /// different member.
        /// </summary>
        public byte[] GetDivFlag()
        {
            base.ReadPacket();
            return subprime.r();
        }

        public int GetSubprimeByteCount()
        {
            base.ReadPacket();
            return subprime.Q();
        }

        public void SetSubprime(byte[] data, int length)
        {
            subprime.B(data, length);
            base.StartReading();
        }

        public byte[] GetGeneratorBytes()
        {
            base.ReadPacket();
            return generator.r();
        }

        public int GetGeneratorByteCount()
        {
            base.ReadPacket();
            return generator.Q();
        }

        public void SetGenerator(byte[] data, int length)
        {
            generator.B(data, length);
            base.StartReading();
        }

        public byte[] GetPublicValueBytes()
        {
            base.ReadPacket();
            return publicValue.r();
        }

        public int GetPublicValueByteCount()
        {
            base.ReadPacket();
            return publicValue.Q();
        }

        public void SetPublicValue(byte[] data, int length)
        {
            publicValue.B(data, length);
            base.StartReading();
        }

        /// <summary>
        /// Length of the body hashed into the v4 fingerprint; virtual, so a subclass can supply its
        /// own.
        /// </summary>
        public virtual int GetBodyLength()
        {
            return base.GetLength();
        }

        /// <summary>
        /// Checks the version, then builds a .NET parameter object from the stored integers: RSA
        /// IDs 1–3 all give RSAParameters with n and e, DSA gives only the public Y, P, G and Q,
        /// and ElGamal gives Prime, Generator and PublicValue.
        /// </summary>
        public object GetPublicKeyParameters()
        {
            ValidateVersion(GetVersion());
            switch (GetAlgorithm())
            {
                case 1:
                case 2:
                case 3:
                    {
                        return new RSAParameters
                        {
                            Modulus = GetModulusBytes(),
                            Exponent = MarkComplete()
                        };
                    }
                case 17:
                    {
                        return new DSAParameters
                        {
                            Y = GetPublicValueBytes(),
                            P = ReadPacket(),
                            G = GetGeneratorBytes(),
                            Q = GetDivFlag()
                        };
                    }
                case 16:
                    {
                        return new ElGamalParameters
                        {
                            Prime = ReadPacket(),
                            Generator = GetGeneratorBytes(),
                            PublicValue = GetPublicValueBytes()
                        };
                    }
                default:
                    {
                        ByteBuffer3 message = new ByteBuffer3();
                        message.x("Unsupport public-key algorithms: ");
                        message.l(CryptoHelper4.GetPublicKeyAlgorithmName(GetAlgorithm()));
                        throw new OpmlException(109, message.o());
                    }
            }
        }

        /// <summary>
        /// Stores the key integers from an RSAParameters, DSAParameters or ElGamalParameters and
        /// sets the algorithm to 1, 17 or 16, so RSA input always becomes ID 1. Any other object
        /// throws code 109, naming the algorithm that is already stored.
        /// </summary>
        public virtual void SetPublicKeyParameters(object parameters)
        {
            if (parameters is RSAParameters)
            {
                RSAParameters rsa = (RSAParameters)parameters;
                // Strips leading zero bytes one at a time, each pass copying into an array one
                // byte shorter; a 130-byte modulus starting 00 00 ends as 128 bytes. RSAParameters
                // is a struct, so only this local copy changes.
                while (rsa.Modulus[0] == 0)
                {
                    byte[] trimmed = new byte[rsa.Modulus.Length - 1];
                    DictionaryHelper.CopyBlock(rsa.Modulus, 1, trimmed, 0, trimmed.Length);
                    rsa.Modulus = trimmed;
                }
                SetModulus(rsa.Modulus, rsa.Modulus.Length);
                // The exponent is stored as given, without trimming.
                SetExponent(rsa.Exponent, rsa.Exponent.Length);
                SetAlgorithm(1);
                return;
            }
            if (parameters is DSAParameters)
            {
                DSAParameters dsa = (DSAParameters)parameters;
                SetPublicValue(dsa.Y, dsa.Y.Length);
                SetPrime(dsa.P, dsa.P.Length);
                SetGenerator(dsa.G, dsa.G.Length);
                SetSubprime(dsa.Q, dsa.Q.Length);
                SetAlgorithm(17);
                return;
            }
            if (parameters is ElGamalParameters)
            {
                ElGamalParameters elGamal;
                elGamal = (ElGamalParameters)parameters;
                SetPrime(elGamal.Prime, elGamal.Prime.Length);
                SetGenerator(elGamal.Generator, elGamal.Generator.Length);
                SetPublicValue(elGamal.PublicValue, elGamal.PublicValue.Length);
                SetAlgorithm(16);
                return;
            }
            ByteBuffer3 message;
            message = new ByteBuffer3();
            message.x("Unsupport public-key algorithms: ");
            message.l(CryptoHelper4.GetPublicKeyAlgorithmName(GetAlgorithm()));
            throw new OpmlException(109, message.o());
        }

        /// <summary>
        /// Writes an 8-byte key ID. Version 4 takes it from the fingerprint digest after
        /// digest.hw(digest.Q() - 8); versions 2 and 3 take it straight from modulus.hs(modulus.Q()
        /// - 8), so no hash is computed for them.
        /// </summary>
        public void WriteKeyId(ByteBuffer3 output)
        {
            ValidateVersion(GetVersion());
            ByteBuffer3 digest = new ByteBuffer3();
            if (GetVersion() == 4)
            {
                ComputeFingerprint(digest);
                digest.hw(digest.Q() - 8);
                output.S(digest.r(), 8);
            }
            else
            {
                base.ReadPacket();
                output.S(modulus.hs(modulus.Q() - 8), 8);
            }
        }

        /// <summary>
        /// Recomputes only when the cache is empty or base.GetDivFlag() is true, and in every case
        /// copies the cached digest into output.
        /// </summary>
        public void ComputeFingerprint(ByteBuffer3 output)
        {
            ValidateVersion(GetVersion());
            if (fingerprint.Q() <= 0 || base.GetDivFlag())
            {
                ByteBuffer3 data = new ByteBuffer3();
                if (GetVersion() == 4)
                {
                    // Version 4 hashes 0x99 and a two-byte body length ahead of the body bytes
                    // from GetRoot(); versions 2 and 3 hash only the modulus bytes followed by the
                    // exponent bytes.
                    data.P((byte)0x99);
                    OpenPgpPacket.WriteNumber(data, GetBodyLength(), 2);
                }
                HashAlgorithm hash = CryptoHelper4.CreateHashAlgorithm(GetVersion() == 4 ? 2 : 1);
                try
                {
                    if (GetVersion() == 4)
                    {
                        data.S(GetRoot(), GetBodyLength());
                    }
                    else if (GetVersion() == 2 || GetVersion() == 3)
                    {
                        data.S(GetModulusBytes(), Reset());
                        data.S(MarkComplete(), GetExponentByteCount());
                    }
                    CryptoHelper4.ApplyHashTransform(hash, data.r(), data.Q());
                    CryptoHelper4.WriteHashDigest(hash, fingerprint);
                }
                catch (CryptographicException ex)
                {
                    // Hashing failures are rethrown as OpmlException, the same type as the version
                    // and algorithm errors.
                    throw new OpmlException(ex);
                }
            }
            output.B(fingerprint.r(), fingerprint.Q());
        }

        /// <summary>
        /// Accepts only 2, 3 and 4; any other value throws OpmlException code 108 with the version
        /// in the message.
        /// </summary>
        private void ValidateVersion(int version)
        {
            if (version != 2 && version != 3 && version != 4)
            {
                ByteBuffer3 message;
                message = new ByteBuffer3();
                message.x("Do not support version ");
                message.d(version);
                message.l(" public key or public-subkey packet");
                throw new OpmlException(108, message.o());
            }
        }

        /// <summary>
        /// Writes the version byte, timestamp, optional expiry, algorithm byte, then each integer
        /// with WriteMpiWithBytes. The order is RSA n, e; DSA p, q, g, y; ElGamal p, g, y, and
        /// ParseBody must read it the same way, or written packets will not parse back.
        /// </summary>
        protected internal override void WriteBody(ByteBuffer3 output)
        {
            // Nothing is written for a version outside 2–4, even if Offset was set directly.
            ValidateVersion(Offset);
            OpenPgpPacket.WriteNumber(output, Offset, 1);
            OpenPgpPacket.WriteTimestamp(output, creationTime);
            // Versions 2 and 3 write the 2-byte expiry field on output, matching the fields that
            // parsing reads for those versions.
            if (Offset == 2 || Offset == 3)
            {
                OpenPgpPacket.WriteNumber(output, expireDays, 2);
            }
            OpenPgpPacket.WriteNumber(output, (int)algorithm, 1);
            switch (algorithm)
            {
                case 1:
                case 2:
                case 3:
                    {
                        OpenPgpPacket.WriteMpiWithBytes(output, modulus.r(), modulus.Q());
                        OpenPgpPacket.WriteMpiWithBytes(output, exponent.r(), exponent.Q());
                        return;
                    }
                case 17:
                    {
                        OpenPgpPacket.WriteMpiWithBytes(output, prime.r(), prime.Q());
                        OpenPgpPacket.WriteMpiWithBytes(output, subprime.r(), subprime.Q());
                        OpenPgpPacket.WriteMpiWithBytes(output, generator.r(), generator.Q());
                        OpenPgpPacket.WriteMpiWithBytes(output, publicValue.r(), publicValue.Q());
                        return;
                    }
                case 16:
                    {
                        OpenPgpPacket.WriteMpiWithBytes(output, prime.r(), prime.Q());
                        OpenPgpPacket.WriteMpiWithBytes(output, generator.r(), generator.Q());
                        OpenPgpPacket.WriteMpiWithBytes(output, publicValue.r(), publicValue.Q());
                        return;
                    }
                default:
                    {
                        // An unknown algorithm ID throws code 109 after the header fields have
                        // already gone to output.
                        ByteBuffer3 message = new ByteBuffer3();
                        message.l("Unsupport public-key algorithms: ");
                        message.l(CryptoHelper4.GetPublicKeyAlgorithmName(algorithm));
                        throw new OpmlException(109, message.o());
                    }
            }
        }

        /// <summary>
        /// Reads fields in the order WriteBody emits them, and validates the version right after
        /// its byte, so later fields are never parsed under an unsupported layout.
        /// </summary>
        protected internal override void ParseBody()
        {
            Offset = ReadOctets(1);
            ValidateVersion(Offset);
            creationTime = ReadTimestamp();
            if (Offset == 2 || Offset == 3)
            {
                expireDays = ReadOctets(2);
            }
            algorithm = (byte)ReadOctets(1);
            // For an ID outside 1–3, 16 and 17, no integers are read and the existing buffers are
            // left as they were.
            switch (algorithm)
            {
                case 1:
                case 2:
                case 3:
                    {
                        // Each target buffer gets l() before ReadMpiTrimmed fills it, in wire
                        // order.
                        modulus.l();
                        exponent.l();
                        ReadMpiTrimmed(modulus);
                        ReadMpiTrimmed(exponent);
                        break;
                    }
                case 17:
                    {
                        prime.l();
                        subprime.l();
                        generator.l();
                        publicValue.l();
                        ReadMpiTrimmed(prime);
                        ReadMpiTrimmed(subprime);
                        ReadMpiTrimmed(generator);
                        ReadMpiTrimmed(publicValue);
                        break;
                    }
                case 16:
                    {
                        prime.l();
                        generator.l();
                        publicValue.l();
                        ReadMpiTrimmed(prime);
                        ReadMpiTrimmed(generator);
                        ReadMpiTrimmed(publicValue);
                        break;
                    }
            }
        }

        /// <summary>
        /// Calls base.ToString() and discards its return value, then appends the key ID,
        /// fingerprint, version, creation time, v2/v3 expiry, algorithm name and integers to the
        /// inherited Builder and returns Builder.o(). WriteKeyId and ComputeFingerprint validate
        /// the version, so this throws for versions outside 2–4.
        /// </summary>
        public override string ToString()
        {
            base.ToString();
            Builder.l("\r\n\tKeyId: ");
            ByteBuffer3 buffer;
            buffer = new ByteBuffer3();
            WriteKeyId(buffer);
            CryptoHelper4.AppendEncodedData(buffer.r(), buffer.Q(), Builder);
            Builder.l("\r\n\tFingerPrint: ");
            // The same buffer is reused for the fingerprint after buffer.l().
            buffer.l();
            ComputeFingerprint(buffer);
            CryptoHelper4.AppendEncodedData(buffer.r(), buffer.Q(), Builder);
            Builder.l("\r\n\tVersion: ");
            Builder.d(GetVersion());
            Builder.l("\r\n\tCreated Time: ");
            CryptoHelper4.AppendFormattedDate(StartReading(), "dd-MMM-yyyy HH:mm:ss", Builder);
            if (GetVersion() == 2 || GetVersion() == 3)
            {
                Builder.l("\r\n\tExpire Days: ");
                Builder.d(ContributorUri());
            }
            Builder.l("\r\n\tAlgorithm: ");
            Builder.l(CryptoHelper4.GetPublicKeyAlgorithmName(GetAlgorithm()));
            switch (GetAlgorithm())
            {
                case 1:
                case 2:
                case 3:
                    {
                        Builder.l("\r\n\tn: ");
                        CryptoHelper4.AppendEncodedData(GetModulusBytes(), Reset(), Builder);
                        Builder.l("\r\n\te: ");
                        CryptoHelper4.AppendEncodedData(MarkComplete(), GetExponentByteCount(), Builder);
                        break;
                    }
                case 17:
                    {
                        Builder.l("\r\n\tp: ");
                        CryptoHelper4.AppendEncodedData(ReadPacket(), GetLength(), Builder);
                        Builder.l("\r\n\tq: ");
                        CryptoHelper4.AppendEncodedData(GetDivFlag(), GetSubprimeByteCount(), Builder);
                        Builder.l("\r\n\tg: ");
                        CryptoHelper4.AppendEncodedData(GetGeneratorBytes(), GetGeneratorByteCount(), Builder);
                        Builder.l("\r\n\ty: ");
                        CryptoHelper4.AppendEncodedData(GetPublicValueBytes(), GetPublicValueByteCount(), Builder);
                        break;
                    }
                case 16:
                    {
                        Builder.l("\r\n\tp: ");
                        CryptoHelper4.AppendEncodedData(ReadPacket(), GetLength(), Builder);
                        Builder.l("\r\n\tg: ");
                        CryptoHelper4.AppendEncodedData(GetGeneratorBytes(), GetGeneratorByteCount(), Builder);
                        Builder.l("\r\n\ty: ");
                        CryptoHelper4.AppendEncodedData(GetPublicValueBytes(), GetPublicValueByteCount(), Builder);
                        break;
                    }
                default:
                    {
                        // Unknown algorithms print a notice here instead of throwing, unlike the
                        // converters and WriteBody.
                        Builder.l("\r\n\tUnsupported public-key algorithm!!!");
                        break;
                    }
            }
            return Builder.o();
        }
    }

    /// <summary>
    /// Same fields and behaviour as PublicKeyPacket. The base constructor runs first and passes 6
    /// to SetLength, then this constructor passes 14.
    /// </summary>
    internal sealed class ElGamalEncryptPacket : PublicKeyPacket
    {
        public ElGamalEncryptPacket()
        {
            base.SetLength(14);
        }
    }
}

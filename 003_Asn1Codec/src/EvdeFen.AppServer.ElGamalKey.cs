/*
 * Holds the four byte components of an ElGamal key and moves them between byte arrays, an
 * ElGamalParameters object and PEM text. The first and second components sit in the components
 * pair, the public value in its own field and the third in the base class's FirstLink, and two
 * more buffers hold the last exported public and private PEM. Setters copy a range-checked slice
 * of the caller's array, and getters return the buffer's j() array. WritePem and ReadPem walk the
 * components in one fixed order (first, public value, second, then the third only for private
 * keys), so the two must stay in step.
 */
using System;

namespace Asn1Codec
{
    internal sealed class ElGamalKey : ConnectionBase
    {
        private ByteBuffer2 publicValue;
        private ByteBuffer2 publicPem;
        private ByteBuffer2 privatePem;
        private InflaterStream.StreamPair components;

        /// <summary>
        /// Every constructor creates all six buffers first, because ClearAll and the setters call
        /// methods on each of them and a null field would throw.
        /// </summary>
        public ElGamalKey()
        {
            object buffer = new ByteBuffer2();
            this.components.A = (ByteBuffer2)buffer;
            this.publicValue = new ByteBuffer2();
            object buffer2 = new ByteBuffer2();
            this.components.B = (buffer2 as ByteBuffer2);
            base.FirstLink = new ByteBuffer2();
            this.publicPem = new ByteBuffer2();
            this.privatePem = new ByteBuffer2();
        }

        public ElGamalKey(byte[] firstComponent, byte[] publicValueBytes, byte[] secondComponent)
        {
            object buffer = new ByteBuffer2();
            this.components.A = (buffer as ByteBuffer2);
            this.publicValue = new ByteBuffer2();
            object buffer2 = new ByteBuffer2();
            this.components.B = (buffer2 as ByteBuffer2);
            base.FirstLink = new ByteBuffer2();
            this.publicPem = new ByteBuffer2();
            this.privatePem = new ByteBuffer2();
            // ClearAll runs before the arrays are stored, so with three arrays the third component
            // keeps whatever state ClearAll left.
            this.ClearAll();
            this.components.A.u(firstComponent);
            this.publicValue.u(publicValueBytes);
            this.components.B.u(secondComponent);
        }

        /// <summary>
        /// Like the three-array constructor, but the fourth array goes into FirstLink as the third
        /// component.
        /// </summary>
        public ElGamalKey(byte[] firstComponent, byte[] publicValueBytes, byte[] secondComponent, byte[] thirdComponent)
        {
            object buffer = new ByteBuffer2();
            this.components.A = (buffer as ByteBuffer2);
            this.publicValue = new ByteBuffer2();
            object buffer2 = new ByteBuffer2();
            this.components.B = (ByteBuffer2)buffer2;
            base.FirstLink = new ByteBuffer2();
            this.publicPem = new ByteBuffer2();
            this.privatePem = new ByteBuffer2();
            this.ClearAll();
            this.components.A.u(firstComponent);
            this.publicValue.u(publicValueBytes);
            this.components.B.u(secondComponent);
            base.FirstLink.u(thirdComponent);
        }

        public byte[] GetPublicValue()
        {
            object result = this.ToBytes(this.publicValue);
            return (byte[])result;
        }

        public void SetPublicValue(byte[] value)
        {
            // A null array gives count 0, which sends SetComponent to its K() branch instead of
            // copying; every whole-array setter does this.
            this.SetComponent(this.publicValue, value, 0, (value == null) ? 0 : value.Length);
        }

        public void SetPublicValueRange(byte[] value, int offset, int count)
        {
            this.SetComponent(this.publicValue, value, offset, count);
        }

        public byte[] GetFirstComponent()
        {
            System.Array array = this.ToBytes(this.components.A);
            return (object)array as byte[];
        }

        public void SetFirstComponent(byte[] value)
        {
            this.SetComponent(this.components.A, value, 0, (value == null) ? 0 : value.Length);
        }

        public void SetFirstComponentRange(byte[] value, int offset, int count)
        {
            this.SetComponent(this.components.A, value, offset, count);
        }

        public byte[] GetThirdComponent()
        {
            System.Array array = this.ToBytes(base.FirstLink);
            return (byte[])array;
        }

        public void SetThirdComponent(byte[] value)
        {
            this.SetComponent(base.FirstLink, value, 0, (value == null) ? 0 : value.Length);
        }

        public void SetThirdComponentRange(byte[] value, int offset, int count)
        {
            this.SetComponent(base.FirstLink, value, offset, count);
        }

        /// <summary>
        /// Returns the second component's bytes, the same buffer that CopyToParameters stores as
        /// PublicKey.
        /// </summary>
        public byte[] GetNetVersion()
        {
            System.Array array = this.ToBytes(this.components.B);
            return (object)array as byte[];
        }

        public void SetSecondComponent(byte[] value)
        {
            this.SetComponent(this.components.B, value, 0, (value == null) ? 0 : value.Length);
        }

        public void SetSecondComponentRange(byte[] value, int offset, int count)
        {
            this.SetComponent(this.components.B, value, offset, count);
        }

        /// <summary>
        /// Returns an empty string when GetTag reports every component empty. Otherwise it rebuilds
        /// publicPem from the first component, public value and second component, then returns its
        /// Q() text. The third component is never written here.
        /// </summary>
        public string ExportPublicKeyPem()
        {
            object result;
            if (this.GetTag())
            {
                result = "";
            }
            else
            {
                this.publicPem.K();
                this.WritePem(false, this.publicPem);
                result = this.publicPem.Q();
            }
            return result as string;
        }

        public void ImportPublicKeyPem(string pem)
        {
            // Returns with no change on null input or when the J helper gives zero or less. The
            // header check runs before ReadPem, so text that fails it throws PgpException 122 and
            // no component is read.
            if (pem == null || StringLengthHelper.J<string>(pem, 47, 12) <= 0)
            {
                return;
            }
            this.ValidatePemHeader(pem, false);
            this.ReadPem(pem, false);
        }

        public string ExportPrivateKeyPem()
        {
            // Writes nothing unless both the key and its third component are non-empty. The
            // private PEM adds the third component after the three public ones.
            object result;
            if (this.HasNoThirdComponent())
            {
                result = "";
            }
            else
            {
                this.privatePem.K();
                this.WritePem(true, this.privatePem);
                result = this.privatePem.Q();
            }
            return (object)result as string;
        }

        public void ImportPrivateKeyPem(string pem)
        {
            if (pem == null || StringLengthHelper.J<string>(pem, 811, 776) <= 0)
            {
                return;
            }
            this.ValidatePemHeader(pem, true);
            this.ReadPem(pem, true);
        }

        /// <summary>
        /// Mapping: Modulus to the first component, Generator to the public value, PublicKey to the
        /// second and PrivateKey to the third. A null property leads the setter to its K() branch.
        /// </summary>
        public void CopyFromParameters(ElGamalParameters parameters)
        {
            this.SetFirstComponent(parameters.Modulus);
            this.SetPublicValue(parameters.Generator);
            this.SetSecondComponent(parameters.PublicKey);
            this.SetThirdComponent(parameters.PrivateKey);
        }

        /// <summary>
        /// Reverses the CopyFromParameters mapping and always returns 0.
        /// </summary>
        public int CopyToParameters(ElGamalParameters parameters)
        {
            parameters.Modulus = this.GetFirstComponent();
            parameters.Generator = this.GetPublicValue();
            parameters.PublicKey = this.GetNetVersion();
            parameters.PrivateKey = this.GetThirdComponent();
            int result = 0;
            return result;
        }

        public void ClearAll()
        {
            this.components.A.K();
            this.publicValue.K();
            this.components.B.K();
            base.FirstLink.K();
            this.publicPem.K();
            this.privatePem.K();
        }

        public bool GetTag()
        {
            bool result;
            // True only when all four key components report S() of zero or less; the two PEM
            // buffers are not checked.
            if (this.components.A.S() <= 0 && this.components.B.S() <= 0 && this.publicValue.S() <= 0 && base.FirstLink.S() <= 0)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        public bool HasNoThirdComponent()
        {
            bool result;
            // True when the whole key is empty or when only the third component is empty.
            if (this.GetTag() || base.FirstLink.S() <= 0)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Copies the first component, the public value and the second component by passing each
        /// source buffer's j() and S() to X. FirstLink, the third component, is not copied.
        /// </summary>
        public void CopyComponentsFrom(ElGamalKey other)
        {
            this.components.A.X(other.components.A.j(), other.components.A.S());
            this.publicValue.X(other.publicValue.j(), other.publicValue.S());
            this.components.B.X(other.components.B.j(), other.components.B.S());
        }

        public override object Clone()
        {
            // MemberwiseClone makes a shallow copy, so the clone refers to the same ByteBuffer2
            // objects and a change made through either key shows in both.
            object result = base.MemberwiseClone();
            return result;
        }

        private byte[] ToBytes(ByteBuffer2 buffer)
        {
            System.Array array = buffer.j();
            return (object)array as byte[];
        }

        private void SetComponent(ByteBuffer2 buffer, byte[] value, int offset, int count)
        {
            // A null array or a count of zero or less goes to K() with no range check. Otherwise
            // offset plus count must stay within the array: with 10 bytes, offset 4 and count 7
            // give 11 > 10 and throw PgpException 105, while count 6 copies bytes 4 to 9 through
            // CopySegment.
            if (value != null && count > 0)
            {
                if (offset + count > ((value != null) ? value.Length : 0))
                {
                    throw new PgpException(105, "ElGamal key parameters incorrect.");
                }
                buffer.u(TextCodec3.CopySegment(value, offset, count));
            }
            else
            {
                buffer.K();
            }
        }

        private void WritePem(bool isPrivate, ByteBuffer2 target)
        {
            // Collects the components into a scratch buffer with PemEncoder.j, adding FirstLink
            // only for private keys. It then calls K() on target and hands the scratch bytes,
            // their S() length and the matching label to PemEncoder.K.
            object obj = new ByteBuffer2();
            PemEncoder.j((ByteBuffer2)obj, this.components.A);
            PemEncoder.j((obj as ByteBuffer2), this.publicValue);
            PemEncoder.j((ByteBuffer2)obj, this.components.B);
            if (isPrivate)
            {
                PemEncoder.j((ByteBuffer2)obj, base.FirstLink);
            }
            target.K();
            PemEncoder.K((obj as ByteBuffer2).j(), (obj as ByteBuffer2).S(), isPrivate ? "ELGAMAL PRIVATE KEY" : "ELGAMAL PUBLIC KEY", target);
        }

        private void ReadPem(string pem, bool isPrivate)
        {
            // Reads with the same label and order that WritePem used. If PemEncoder.N leaves the
            // scratch buffer with S() of zero or less, no component is touched.
            object obj = new ByteBuffer2();
            PemEncoder.N(pem, isPrivate ? "ELGAMAL PRIVATE KEY" : "ELGAMAL PUBLIC KEY", (obj as ByteBuffer2));
            if ((obj as ByteBuffer2).S() > 0)
            {
                PemEncoder.K((obj as ByteBuffer2), this.components.A);
                PemEncoder.K((obj as ByteBuffer2), this.publicValue);
                PemEncoder.K((obj as ByteBuffer2), this.components.B);
                if (isPrivate)
                {
                    PemEncoder.K((obj as ByteBuffer2), base.FirstLink);
                }
            }
        }

        private void ValidatePemHeader(string pem, bool isPrivate)
        {
            // Loads the text into a buffer, calls Y() and tests it with jc against the BEGIN
            // string for the key kind; a false result throws PgpException 122.
            object obj = new ByteBuffer2();
            (obj as ByteBuffer2).i(pem);
            (obj as ByteBuffer2).Y();
            string header;
            if (isPrivate)
            {
                header = "-----BEGIN ELGAMAL PRIVATE";
            }
            else
            {
                header = "-----BEGIN ELGAMAL";
            }
            if (!(obj as ByteBuffer2).jc(header))
            {
                throw new PgpException(122, "The specified key is invalid.");
            }
        }
    }
}

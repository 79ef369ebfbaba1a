/*
 * Holds the parts of an elliptic-curve key in ByteBuffer3 instances and converts them to and from
 * PEM text. Constructors, ImportParams and the Set* methods fill publicPart, buffers.d and
 * buffers.F, and store a curve id in buffers.b; the setters all go through SetBuffer, which checks
 * ranges. ExportPublicPem and ExportPrivatePem call WritePem, which builds a BER structure from
 * the curve looked up by id plus the stored parts, then passes it to SignatureCryptoHelper with a
 * PEM label. ImportPublicPem and ImportPrivatePem first check the header with ValidatePem. ReadPem
 * then parses the same structure back, resolves the curve id and stores the point, plus buffers.F
 * for private text.
 */
using System;
using MelmeTro;
using System.Threading;
using IndexOutOfRangeException = System.IndexOutOfRangeException;
using FormatException = System.FormatException;
using OutOfMemoryException = System.OutOfMemoryException;
using UnauthorizedAccessException = System.UnauthorizedAccessException;
using ArgumentException = System.ArgumentException;
using Object = System.Object;
using Monitor = System.Threading.Monitor;
using Console = System.Console;
using String = System.String;
using Exception = System.Exception;
using Type = System.Type;
using Int32 = System.Int32;
using Int64 = System.Int64;
using EventArgs = System.EventArgs;



namespace Asn1Codec
{
    /// <summary>
    /// ECC key container class.
    /// </summary>
    internal sealed class EcKeyMaterial : KeyBase
    {
        #region Private Fields
        /// <summary>
        /// publicPart receives x from the two-array constructors and y from the three- and
        /// four-array ones; WritePem passes it as the first coordinate to EncodePoint.
        /// </summary>
        private ByteBuffer3 publicPart;
        /// <summary>
        /// buffers groups the remaining parts and the curve id b: H and x are used only as output
        /// buffers for the two PEM exports, F is the part written into private PEM, and d is the
        /// second point coordinate.
        /// </summary>
        private KeyBufferHolders.KeyBuffers buffers;

        #endregion

        #region Constructors
        /// <summary>
        /// Creates an empty ECC key container.
        /// </summary>
        public EcKeyMaterial()
        {
            // All five buffers are allocated before any method touches them; this constructor
            // stores no key parts.
            buffers = new KeyBufferHolders.KeyBuffers();
            buffers.F = new ByteBuffer3();

            publicPart = new ByteBuffer3();


            buffers.d = new ByteBuffer3();


            buffers.H = new ByteBuffer3();


            buffers.x = new ByteBuffer3();
            return;
        }

        /// <summary>
        /// Creates an ECC key container with the given key parts.
        /// </summary>
        public EcKeyMaterial(byte[] x, byte[] y)
        {
            buffers = new KeyBufferHolders.KeyBuffers();
            buffers.F = new ByteBuffer3();


            publicPart = new ByteBuffer3();


            buffers.d = new ByteBuffer3();


            buffers.H = new ByteBuffer3();


            buffers.x = new ByteBuffer3();

            // GetDivFlag calls l() on every buffer and sets b to 0, so it must run after the five
            // allocations above or it would dereference null; the arguments are stored only after
            // it.
            GetDivFlag();

            // With two arrays, x goes to publicPart and y to buffers.d, leaving buffers.F as
            // GetDivFlag left it.
            publicPart.F(x);
            buffers.d.F(y);
            return;
        }

        /// <summary>
        /// Creates an ECC key container with the given key parts and curve id.
        /// </summary>
        public EcKeyMaterial(byte[] x, byte[] y, int curveId)
        {
            buffers = new KeyBufferHolders.KeyBuffers();
            buffers.F = new ByteBuffer3();


            publicPart = new ByteBuffer3();


            buffers.d = new ByteBuffer3();


            buffers.H = new ByteBuffer3();


            buffers.x = new ByteBuffer3();

            GetDivFlag();

            publicPart.F(x);
            buffers.d.F(y);

            int b = curveId;
            // The curve id is stored directly, without the 0..2 range test that SetCurve applies.
            this.buffers.b = b;
            return;
        }

        /// <summary>
        /// Creates an ECC key container with the given key parts.
        /// </summary>
        public EcKeyMaterial(byte[] x, byte[] y, byte[] d)
        {
            buffers = new KeyBufferHolders.KeyBuffers();
            buffers.F = new ByteBuffer3();


            publicPart = new ByteBuffer3();


            buffers.d = new ByteBuffer3();


            buffers.H = new ByteBuffer3();


            buffers.x = new ByteBuffer3();

            GetDivFlag();

            // With three arrays the mapping shifts: x goes to buffers.F, y to publicPart and d to
            // buffers.d, matching ImportParams' use of PointX, PointY and PrivateScalar.
            this.buffers.F.F(x);
            publicPart.F(y);
            buffers.d.F(d);
            return;
        }

        /// <summary>
        /// Creates an ECC key container with the given key parts and curve id.
        /// </summary>
        public EcKeyMaterial(byte[] x, byte[] y, byte[] d, int curveId)
        {
            buffers = new KeyBufferHolders.KeyBuffers();
            buffers.F = new ByteBuffer3();


            publicPart = new ByteBuffer3();


            buffers.d = new ByteBuffer3();


            buffers.H = new ByteBuffer3();


            buffers.x = new ByteBuffer3();

            GetDivFlag();

            this.buffers.F.F(x);
            publicPart.F(y);
            buffers.d.F(d);

            int b = curveId;
            this.buffers.b = b;
            return;
        }
        #endregion

        #region Public properties
        public byte[] GetRoot()
        {
            System.Array b = GetBytes(this.buffers.F);
            return (byte[])b;
        }

        /// <summary>
        /// Null data or a count of zero or less calls l() on the target. Otherwise the range must
        /// fit: with a 32-byte array, offset 16 and count 20 give 36 &gt; 32 and raise code 105,
        /// while offset 16 and count 16 pass to BufferHelper.F.
        /// </summary>
        private void SetBuffer(ByteBuffer3 target, byte[] data, int offset, int count)
        {
            if (!(data == null || count <= 0))
            {
                if (offset + count > data.Length)
                {
                    throw new OpmlException(105, "ECC key parameters incorrect.");
                }
                target.F(BufferHelper.F(data, offset, count));
            }
            else
            {
                target.l();
            }
            return;

        }

        public void SetPrivateBytes(byte[] data)
        {
            // A null array becomes count 0, so passing null takes the l() branch instead of
            // throwing; the other whole-array setters behave the same way.
            SetBuffer(this.buffers.F, data, 0, data == null ? 0 : data.Length);
            return;
        }

        public void SetPrivateRange(byte[] data, int offset, int count)
        {
            SetBuffer(this.buffers.F, data, offset, count);
            return;
        }

        public byte[] ExportPublicBytes()
        {
            return GetBytes(publicPart);
        }

        public void SetPublicBytes(byte[] data)
        {
            SetBuffer(publicPart, data, 0, data == null ? 0 : data.Length);
            return;
        }

        public void SetPublicRange(byte[] data, int offset, int count)
        {
            SetBuffer(publicPart, data, offset, count);
            return;
        }

        public byte[] ExportEncodedBytes()
        {
            return GetBytes(this.buffers.d);
        }

        public void SetEncodedBytes(byte[] data)
        {
            SetBuffer(this.buffers.d, data, 0, data == null ? 0 : data.Length);
        }

        public void SetEncodedRange(byte[] data, int offset, int count)
        {
            SetBuffer(this.buffers.d, data, offset, count);
            return;
        }

        /// <summary>
        /// Gets the curve type.
        /// </summary>
        public int GetCurveSize()
        {
            // Returns buffers.b as stored; WritePem hands it to CryptoEngine.CurveFromId, and
            // ReadPem sets it from CryptoEngine.CurveId.
            return this.buffers.b;
        }

        /// <summary>
        /// Sets the curve type; values outside 0..2 are ignored.
        /// </summary>
        public void SetCurve(int curve)
        {
            // Only 0, 1 and 2 are stored; SetCurve(3) or SetCurve(-1) keeps the previous id, and
            // CopyFrom and ImportParams inherit this rule.
            if (!(curve < 0 || curve > 2))
            {
                int b = curve;

                this.buffers.b = b;
            }
            return;
        }

        /// <summary>
        /// Gets the key as PEM text without the private part.
        /// </summary>
        public string ExportPublicPem()
        {
            string text;
            // HasData returns true when no part is stored, so an empty container gives "".
            // Otherwise buffers.H is reset with l() and reused as the WritePem target, and its o()
            // result is returned.
            if (this.HasData())
            {
                text = "";
            }
            else
            {
                this.buffers.H.l();

                WritePem(false, this.buffers.H);
                text = this.buffers.H.o();
            }
            return text;
        }

        /// <summary>
        /// Reads the key from PEM text without the private part.
        /// </summary>
        public void ImportPublicPem(string text)
        {
            // Null text, or text for which MeasureStringLength gives zero or less, is ignored and
            // the key stays as it was; otherwise ValidatePem must pass before ReadPem changes any
            // field.
            if (text != null && ValueHelper.MeasureStringLength<string>(text, 256, 277) > 0)
            {
                ValidatePem(text, false);
                ReadPem(text, false);
            }
            return;
        }

        /// <summary>
        /// Gets the key as PEM text including the private part.
        /// </summary>
        public string ExportPrivatePem()
        {
            string text;
            // IsEmpty is false only when some part is stored and buffers.F's Q() is positive, so a
            // container holding only the public point yields "".
            if (this.IsEmpty())
            {
                text = "";
            }
            else
            {
                this.buffers.x.l();

                WritePem(true, this.buffers.x);
                text = this.buffers.x.o();
            }
            return text;
        }

        /// <summary>
        /// Reads the key from PEM text including the private part.
        /// </summary>
        public void ImportPrivatePem(string text)
        {
            // Same gate as ImportPublicPem, but ValidatePem accepts only the "-----BEGIN EC "
            // prefix and ReadPem also fills buffers.F.
            if (text != null && ValueHelper.MeasureStringLength<string>(text, 282, 271) > 0)
            {
                ValidatePem(text, true);
                ReadPem(text, true);
            }
            return;
        }

        #endregion

        #region Public Methods
        public void ImportParams(EccParameters parameters)
        {
            // PointY fills publicPart, PrivateScalar fills buffers.d and PointX fills buffers.F;
            // null arrays become l() calls, and an out-of-range CurveType leaves the old id.
            SetPublicBytes(parameters.PointY);
            this.SetEncodedBytes(parameters.PrivateScalar);
            SetPrivateBytes(parameters.PointX);
            SetCurve(parameters.CurveType);
            return;
        }

        /// <summary>
        /// Copies the key parts into the given parameters.
        /// </summary>
        public void ExportParams(ref EccParameters parameters)
        {
            // Each array is written only when its buffer's Q() is positive, so fields for parts
            // this key lacks keep their previous values in the passed parameters; CurveType is
            // always overwritten.
            if (this.buffers.F.Q() > 0)
            {
                parameters.PointX = this.GetRoot();
            }
            if (publicPart.Q() > 0)
            {
                parameters.PointY = ExportPublicBytes();
            }
            if (this.buffers.d.Q() > 0)
            {
                parameters.PrivateScalar = ExportEncodedBytes();
            }
            parameters.CurveType = this.buffers.b;
            return;
        }

        /// <summary>
        /// Clears ECC key container.
        /// </summary>
        public void GetDivFlag()
        {
            this.buffers.F.l();


            publicPart.l();


            this.buffers.d.l();


            this.buffers.H.l();


            this.buffers.x.l();

            // The curve id returns to 0, a value SetCurve also accepts, so a cleared key refers to
            // curve 0.
            EcKeyMaterial c = this;
            int z = 0;
            c.buffers.b = z;

            return;
        }

        /// <summary>
        /// Returns true if the container holds no key parts.
        /// </summary>
        public bool HasData()
        {
            bool c;
            // True only when publicPart, buffers.d and buffers.F all have Q() of zero or less;
            // buffers.H, buffers.x and the curve id are not considered.
            if (!(publicPart.Q() > 0 || this.buffers.d.Q() > 0 || this.buffers.F.Q() > 0))
            {
                c = true;
            }
            else
            {
                c = false;
            }
            return c;
        }

        /// <summary>
        /// Returns false only if the container holds a private part.
        /// </summary>
        public bool IsEmpty()
        {
            bool c;
            // Combines HasData with buffers.F: the result is false only when HasData is false and
            // F's Q() is positive, which is the condition ExportPrivatePem requires.
            if (!(!this.HasData() && this.buffers.F.Q() > 0))
            {
                c = true;
            }
            else
            {
                c = false;
            }
            return c;
        }

        /// <summary>
        /// Copies the public part and curve from the given key.
        /// </summary>
        public void CopyFrom(EcKeyMaterial other)
        {
            // buffers.F is not copied here, so the target keeps its own F; CopyAll adds that step
            // through hB.
            publicPart.B(other.publicPart.r(), other.publicPart.Q());


            this.buffers.d.B(other.buffers.d.r(), other.buffers.d.Q());

            SetCurve(other.buffers.b);

            return;

        }

        /// <summary>
        /// Copies all key parts from the given key.
        /// </summary>
        public void CopyAll(EcKeyMaterial other)
        {
            this.CopyFrom(other);

            this.buffers.F.hB(other.buffers.F);
            return;
        }

        public override object Clone()
        {
            object copy = MemberwiseClone();
            return copy;
        }
        #endregion

        private byte[] GetBytes(ByteBuffer3 buffer)
        {
            return buffer.r();
        }

        private void WritePem(bool isPrivate, ByteBuffer3 output)
        {
            ByteBuffer3 point = new ByteBuffer3();
            BerCodec algorithmId = new BerCodec();
            BerCodec field = new BerCodec();
            BerCodec parameters = new BerCodec();
            BerCodec key = new BerCodec();
            // The curve comes from the stored id, so b must hold a value CurveFromId accepts
            // before export; everything up to the key block is built from curve fields, not key
            // parts.
            EcCurve3 curve = CryptoEngine.CurveFromId(this.buffers.b);

            // algorithmId gets the fixed OID string and the curve's EncodedPoint with tag 2, then
            // BeginSequence; field gets CoefficientA and CoefficientB with tag 4, then
            // BeginSequence.
            algorithmId.WriteObjectId("1.2.840.10045.1.1");
            algorithmId.WriteBitStringTagged(curve.EncodedPoint, 2);
            algorithmId.BeginSequence();
            field.WriteTaggedRaw(curve.CoefficientA, 4);
            field.WriteTaggedRaw(curve.CoefficientB, 4);
            field.BeginSequence();
            // parameters is assembled as integer 1, algorithmId, field, the generator from
            // EncodePoint(false, ...) with tag 4, Order with tag 2, and integer 1; ReadPem reads
            // it back in exactly this order, so reordering breaks import.
            parameters.WriteInt(1);
            parameters.AppendReader(algorithmId);
            parameters.AppendReader(field);
            point.l();
            point.F(CryptoEngine.EncodePoint(false, curve.GeneratorX, curve.GeneratorY));
            parameters.WriteTaggedRaw(point.r(), 4);
            parameters.WriteBitStringTagged(curve.Order, 2);
            parameters.WriteInt(1);
            parameters.BeginSequence();
            output.l();
            // For private output the parameters block is written to output first under "EC
            // PARAMETERS", and the key block follows it.
            if (isPrivate)
            {
                SignatureCryptoHelper.AppendEncodedBytes(parameters.ToBytes(), parameters.ToBytes().Length, "EC PARAMETERS", output);
            }
            // algorithmId is reset and reused: privately it wraps parameters under identifier 160
            // after key gets integer 1 and buffers.F with tag 4; publicly it holds EcPublicKeyOid
            // and parameters as a sequence.
            algorithmId.Reset();
            if (isPrivate)
            {
                algorithmId.AppendReader(parameters);
                key.WriteInt(1);
                key.WriteTaggedRaw(this.buffers.F.r(), 4);
                algorithmId.SetIdentifier(160);
            }
            else
            {
                algorithmId.WriteObjectId(CryptoEngine.EcPublicKeyOid);
                algorithmId.AppendReader(parameters);
                algorithmId.BeginSequence();
            }
            key.AppendReader(algorithmId);
            algorithmId.Reset();
            // The point is built from publicPart and buffers.d with EncodePoint(false, ...), after
            // one 0 byte passed to h, and written with tag 3; in the private case it also gets
            // identifier 161.
            point.l();
            point.h(new byte[] { 0 });
            point.F(CryptoEngine.EncodePoint(false, publicPart.r(), this.buffers.d.r()));
            algorithmId.WriteTaggedOctets(point.r(), 3);
            if (isPrivate)
            {
                algorithmId.SetIdentifier(161);
            }
            key.AppendReader(algorithmId);
            key.BeginSequence();
            // The label chosen here must match the one ReadPem passes to AppendHashOfString for
            // the same isPrivate value.
            SignatureCryptoHelper.AppendEncodedBytes(key.ToBytes(), key.ToBytes().Length, isPrivate ? "EC PRIVATE KEY" : "PUBLIC KEY", output);
        }

        private void ReadPem(string text, bool isPrivate)
        {
            ByteBuffer3 data = new ByteBuffer3();
            // If data's Q() is not positive after AppendHashOfString, the method returns without
            // changing the key.
            SignatureCryptoHelper.AppendHashOfString(text, isPrivate ? "EC PRIVATE KEY" : "PUBLIC KEY", data);
            if (data.Q() > 0)
            {
                ByteBuffer3 point = new ByteBuffer3();
                ByteBuffer3 basePoint = new ByteBuffer3();
                ByteBuffer3 privatePart = new ByteBuffer3();
                ByteBuffer3 algorithmName = new ByteBuffer3();
                BerCodec reader = new BerCodec(data.r());
                BerCodec parameters;
                BerCodec item;
                EcCurve3 curve;
                try
                {
                    reader.TrimToContent();
                    // Private text holds the private bytes before the parameters block, so they
                    // are read first; public text holds parameters ahead of the bit-string point,
                    // and the algorithm OID is read from the cloned parameters reader.
                    if (isPrivate)
                    {
                        privatePart.F(reader.ReadTaggedBytes(1));
                        parameters = reader.CloneReader();
                    }
                    else
                    {
                        parameters = reader.CloneReader();
                        point.F(reader.ReadBitString());
                        algorithmName.x(parameters.ReadTaggedOidString());
                    }
                    curve = new EcCurve3();
                    parameters.TrimToContent();
                    parameters.ReadIntValue();
                    item = parameters.CloneReader();
                    item.ReadTaggedOidString();
                    ByteBuffer3 prime = new ByteBuffer3();
                    prime.F(item.ReadContent());
                    // When hx(0) yields '\0', hw(1) runs before the prime is stored; the order
                    // value below gets the same treatment.
                    if (prime.hx(0) == '\0')
                    {
                        prime.hw(1);
                    }
                    curve.EncodedPoint = prime.r();
                    item = parameters.CloneReader();
                    curve.CoefficientA = item.ReadContent();
                    curve.CoefficientB = item.ReadContent();
                    basePoint.F(parameters.ReadContent());
                    // Both generator arrays get (Q() - 1) / 2 bytes; a Q() of 65 gives 32 each
                    // before DecodePoint fills them by ref.
                    curve.GeneratorX = new byte[(basePoint.Q() - 1) / 2];
                    curve.GeneratorY = new byte[(basePoint.Q() - 1) / 2];
                    CryptoEngine.DecodePoint(basePoint.r(), ref curve.GeneratorX, ref curve.GeneratorY);
                    ByteBuffer3 order = new ByteBuffer3();
                    order.F(parameters.ReadContent());
                    if (order.hx(0) == '\0')
                    {
                        order.hw(1);
                    }
                    curve.Order = order.r();
                }
                catch (OpmlException)
                {
                    // Any OpmlException raised while parsing is replaced by code 105 with a fixed
                    // message; other exception types pass through unchanged.
                    throw new OpmlException(105, "Cannot decode the key.");
                }
                // Public text must name EcPublicKeyOid; private text skips this check.
                if (!(isPrivate || algorithmName.J(CryptoEngine.EcPublicKeyOid)))
                {
                    throw new OpmlException(105, "Cannot find EC public key.");
                }
                // A negative id rejects the key before any field is written, so every failed
                // import here leaves the previous parts in place.
                int curveId = CryptoEngine.CurveId(curve);
                if (curveId < 0)
                {
                    throw new OpmlException(105, "Unsupported Ellipse curve.");
                }
                this.buffers.b = curveId;
                if (isPrivate)
                {
                    // For private text the public point is read from a fresh clone of reader,
                    // after the parameters block.
                    parameters = reader.CloneReader();
                    point.F(parameters.ReadBitString());
                }
                // Sized like the generator: a Q() of 65 gives 32-byte halves, the first stored in
                // publicPart and the second in buffers.d.
                byte[] first = new byte[(point.Q() - 1) / 2];
                byte[] second = new byte[(point.Q() - 1) / 2];
                CryptoEngine.DecodePoint(point.r(), ref first, ref second);
                publicPart.F(first);
                this.buffers.d.F(second);
                if (isPrivate)
                {
                    // buffers.F is written last, and only for private text.
                    this.buffers.F.B(privatePart.r(), privatePart.Q());
                }
            }
        }

        private void ValidatePem(string text, bool isPrivate)
        {
            ByteBuffer3 buffer = new ByteBuffer3();
            // The text passes through x() and e() before hl tests the prefix; public import also
            // accepts the "-----BEGIN PUBLIC KEY-----" header, and a failed test raises code 122.
            buffer.x(text);
            buffer.e();
            bool valid = buffer.hl("-----BEGIN EC ");
            if (!isPrivate)
            {
                valid = valid || buffer.hl("-----BEGIN PUBLIC KEY-----");
            }
            if (!valid)
            {
                throw new OpmlException(122, "The specified key is invalid.");
            }
        }

    }
}

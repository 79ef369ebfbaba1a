/*
 * Holds an elliptic-curve key as three byte buffers (a scalar in rawKey and two coordinate
 * buffers, keyState.label and publicPoint) plus a curve index, and converts the key to and from
 * PEM-wrapped DER. Setters copy slices through SetBuffer, getters return buffer contents, and
 * CertificateInfo2 moves all four values at once. WritePem builds explicit curve parameters from
 * EcMath's table for the stored index and nests them in either a public-key structure or an EC
 * private-key structure. ReadPem parses the same layout back, matches the curve through EcMath.S
 * and splits the encoded point into the coordinate buffers.
 */
using System.Security.Cryptography;
	
namespace Asn1Codec
{
	internal sealed class EcKeyPair : ConnectionBase
	{
		/// <summary>
		/// Scalar written as the OCTET STRING of private-key structures; ReadPem fills it from
		/// element 1 of the private sequence.
		/// </summary>
		private ByteBuffer2 rawKey;

		private ByteBuffer2 publicPoint;

		private ByteBuffer2 pemBuffer;

		/// <summary>
		/// label holds the first point coordinate, payload is scratch space for exported PEM text,
		/// and index is the curve number.
		/// </summary>
		private DigestChain.DigestState keyState;

		public EcKeyPair()
		{
			keyState = new DigestChain.DigestState();
			rawKey = new ByteBuffer2();
			keyState.label = new ByteBuffer2();
			publicPoint = new ByteBuffer2();
			keyState.payload = new ByteBuffer2();
			pemBuffer = new ByteBuffer2();
		}
		
		public EcKeyPair(byte[] x, byte[] y)
		{
			keyState = new DigestChain.DigestState();
			rawKey = new ByteBuffer2();
			keyState.label = new ByteBuffer2();
			publicPoint = new ByteBuffer2();
			keyState.payload = new ByteBuffer2();
			pemBuffer = new ByteBuffer2();
			// Reset clears every buffer and sets the curve index to 0 before the arguments are
			// stored, so constructors without a curve argument leave curve 0.
			Reset();
			keyState.label.u(x);
			publicPoint.u(y);
		}
		
		public EcKeyPair(byte[] x, byte[] y, int curve)
		{
			keyState = new DigestChain.DigestState();
			rawKey = new ByteBuffer2();
			keyState.label = new ByteBuffer2();
			publicPoint = new ByteBuffer2();
			keyState.payload = new ByteBuffer2();
			pemBuffer = new ByteBuffer2();
			Reset();
			keyState.label.u(x);
			publicPoint.u(y);
			int num = curve;
			keyState.index = num;
		}
		
		public EcKeyPair(byte[] key, byte[] x, byte[] y)
		{
			keyState = new DigestChain.DigestState();
			rawKey = new ByteBuffer2();
			keyState.label = new ByteBuffer2();
			publicPoint = new ByteBuffer2();
			keyState.payload = new ByteBuffer2();
			pemBuffer = new ByteBuffer2();
			Reset();
			rawKey.u(key);
			keyState.label.u(x);
			publicPoint.u(y);
		}
		
		public EcKeyPair(byte[] key, byte[] x, byte[] y, int curve)
		{
			keyState = new DigestChain.DigestState();
			rawKey = new ByteBuffer2();
			keyState.label = new ByteBuffer2();
			publicPoint = new ByteBuffer2();
			keyState.payload = new ByteBuffer2();
			pemBuffer = new ByteBuffer2();
			Reset();
			rawKey.u(key);
			keyState.label.u(x);
			publicPoint.u(y);
			int num = curve;
			keyState.index = num;
		}
		
		public byte[] GetOsMajor()
		{
			byte[] result = ToBytes(rawKey);
			return result;
		}
		
		public void SetRawKey(byte[] value)
		{
			// A null value gives length 0, which SetBuffer treats as clearing the buffer.
			SetBuffer(rawKey, value, 0, (value != null) ? value.Length : 0);
		}
		
		public void SetRawKeyRange(byte[] value, int offset, int length)
		{
			SetBuffer(rawKey, value, offset, length);
		}
		
		public byte[] GetPrivateKey()
		{
			byte[] result = ToBytes(keyState.label);
			return result;
		}
		
		public void SetPrivateKey(byte[] value)
		{
			SetBuffer(keyState.label, value, 0, (value != null) ? value.Length : 0);
		}
		
		public void SetPrivateKeyRange(byte[] value, int offset, int length)
		{
			SetBuffer(keyState.label, value, offset, length);
		}
		
		public byte[] GetPublicPoint()
		{
			byte[] result = ToBytes(publicPoint);
			return result;
		}
		
		public void SetPublicPoint(byte[] value)
		{
			SetBuffer(publicPoint, value, 0, (value != null) ? value.Length : 0);
		}
		
		public void SetPublicPointRange(byte[] value, int offset, int length)
		{
			SetBuffer(publicPoint, value, offset, length);
		}
		
		public int GetCurve()
		{
			int curve = keyState.index;
			return curve;
		}
		
		public void SetCurve(int curve)
		{
			// Values outside 0..2 are ignored and the previous index is kept; SetParameters and
			// CopyKeyFrom also go through this check.
			if (curve >= 0 && curve <= 2)
			{
				keyState.index = curve;
			}
		}
		
		public string ExportPrivateKeyPem()
		{
			string result;
			// HasPrivateKey is true only when all three buffers are empty, so a blank object
			// yields "" and any stored value leads to WritePem(false), which emits a "PUBLIC KEY"
			// block.
			if (HasPrivateKey())
			{
				result = "";
			}
			else
			{
				keyState.payload.K();
				WritePem(false, keyState.payload);
				result = keyState.payload.Q();
			}
			return result;
		}
		
		public void ImportPublicKeyPem(string pem)
		{
			if (pem == null || pem.Length <= 0)
			{
				return;
			}
			// CheckPemHeader throws code 122 when no accepted BEGIN line is found; ReadPem then
			// replaces the curve index and coordinates.
			CheckPemHeader(pem, false);
			ReadPem(pem, false);
		}
		
		public string GetDnTag()
		{
			string result;
			// IsPublicOnly is false only when rawKey is non-empty; in that case the result holds
			// an "EC PARAMETERS" block followed by an "EC PRIVATE KEY" block.
			if (IsPublicOnly())
			{
				result = "";
			}
			else
			{
				pemBuffer.K();
				WritePem(true, pemBuffer);
				result = pemBuffer.Q();
			}
			return result;
		}
		
		public void ImportPrivateKeyPem(string pem)
		{
			if (pem == null || pem.Length <= 0)
			{
				return;
			}
			CheckPemHeader(pem, true);
			ReadPem(pem, true);
		}
		
		public void SetParameters(CertificateInfo2 parameters)
		{
			// Each field passes through its setter, so null fields clear their buffer and an
			// out-of-range curve keeps the current one.
			SetPrivateKey(parameters.W);
			SetPublicPoint(parameters.i);
			SetRawKey(parameters.j);
			SetCurve(parameters.S);
		}
		
		public void GetParameters(ref CertificateInfo2 parameters)
		{
			// Empty buffers leave the matching fields of parameters untouched, while the curve
			// index is always written.
			if (rawKey.S() > 0)
			{
				parameters.j = GetOsMajor();
			}
			if (keyState.label.S() > 0)
			{
				parameters.W = GetPrivateKey();
			}
			if (publicPoint.S() > 0)
			{
				parameters.i = GetPublicPoint();
			}
			parameters.S = keyState.index;
		}
		
		public void Reset()
		{
			rawKey.K();
			keyState.label.K();
			publicPoint.K();
			keyState.payload.K();
			pemBuffer.K();
			keyState.index = 0;
		}
		
		public bool HasPrivateKey()
		{
			bool result;
			if (keyState.label.S() > 0 || publicPoint.S() > 0 || rawKey.S() > 0)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}
		
		public bool IsPublicOnly()
		{
			bool result;
			if (!HasPrivateKey() && rawKey.S() > 0)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}
		
		public void CopyKeyFrom(EcKeyPair other)
		{
			// Copies the coordinates and the curve but not rawKey; CopyKeyAndRawFrom adds rawKey.
			keyState.label.X(other.keyState.label.j(), other.keyState.label.S());
			publicPoint.X(other.publicPoint.j(), other.publicPoint.S());
			SetCurve(other.keyState.index);
		}
		
		public void CopyKeyAndRawFrom(EcKeyPair other)
		{
			CopyKeyFrom(other);
			rawKey.jX(other.rawKey);
		}
		
		private byte[] ToBytes(ByteBuffer2 source)
		{
			byte[] result = source.j();
			return result;
		}
		
		private void SetBuffer(ByteBuffer2 target, byte[] value, int offset, int length)
		{
			if (value == null || length <= 0)
			{
				target.K();
			}
			else
			{
				// Example: offset 4 and length 8 on a 10-byte array give 12 > 10, which throws
				// code 105.
				if (offset + length > value.Length)
				{
					throw new PgpException(105, "ECC key parameters incorrect.");
				}
				target.u(TextCodec3.CopySegment(value, offset, length));
			}
		}
		
		private void WritePem(bool isPrivate, ByteBuffer2 output)
		{
			ByteBuffer2 point = new ByteBuffer2();
			BerCodec algorithm = new BerCodec();
			BerCodec curveValues = new BerCodec();
			BerCodec parameters = new BerCodec();
			BerCodec keyData = new BerCodec();
			// The curve record supplies the prime afu, the coefficients Y and afv, the base-point
			// coordinates afw and afx, and the order L for the stored index.
			EcCurveData curve = EcMath.Y(keyState.index);
			// Field-ID SEQUENCE: the OID, then the prime as an INTEGER (tag 2); BeginSequence
			// wraps everything written so far.
			algorithm.WriteObjectIdentifier("1.2.840.10045.1.1");
			algorithm.WriteIntegerBytes(curve.afu, 2);
			algorithm.BeginSequence();
			// The two coefficients go in as OCTET STRINGs (tag 4) inside their own SEQUENCE.
			curveValues.WriteContent(curve.Y, 4);
			curveValues.WriteContent(curve.afv, 4);
			curveValues.BeginSequence();
			// Explicit parameters in order: version 1, field ID, curve, base point as an OCTET
			// STRING, order, cofactor 1, all wrapped in a SEQUENCE. ReadPem reads them back in
			// this same order.
			parameters.WriteInteger(1);
			parameters.WriteDecoderContent(algorithm);
			parameters.WriteDecoderContent(curveValues);
			point.K();
			point.u(EcMath.a(false, curve.afw, curve.afx));
			parameters.WriteContent(point.j(), 4);
			parameters.WriteIntegerBytes(curve.L, 2);
			parameters.WriteInteger(1);
			parameters.BeginSequence();
			output.K();
			// Only the private form emits the separate EC PARAMETERS block; output was cleared
			// just before, so that block comes first.
			if (isPrivate)
			{
				PemEncoder.K(parameters.GetEncodedBytes(), parameters.GetEncodedBytes().Length, "EC PARAMETERS", output);
			}
			algorithm.Reset();
			// Private form: version 1 and the rawKey OCTET STRING, then the parameters under
			// context tag [0] (160). Public form: an AlgorithmIdentifier SEQUENCE holding the
			// EcMath.aee OID and the parameters.
			if (isPrivate)
			{
				algorithm.WriteDecoderContent(parameters);
				keyData.WriteInteger(1);
				keyData.WriteContent(rawKey.j(), 4);
				algorithm.SetTag(160);
			}
			else
			{
				algorithm.WriteObjectIdentifier(EcMath.aee);
				algorithm.WriteDecoderContent(parameters);
				algorithm.BeginSequence();
			}
			keyData.WriteDecoderContent(algorithm);
			algorithm.Reset();
			point.K();
			// The leading zero byte is the unused-bits count of the BIT STRING (tag 3) that
			// carries the point.
			byte[] array = new byte[1];
			array[0] = 0;
			point.j(array);
			point.u(EcMath.a(false, keyState.label.j(), publicPoint.j()));
			algorithm.WriteBytesWithTag(point.j(), 3);
			// In the private form the point's BIT STRING is wrapped in context tag [1] (161).
			if (isPrivate)
			{
				algorithm.SetTag(161);
			}
			keyData.WriteDecoderContent(algorithm);
			keyData.BeginSequence();
			PemEncoder.K(keyData.GetEncodedBytes(), keyData.GetEncodedBytes().Length, isPrivate ? "EC PRIVATE KEY" : "PUBLIC KEY", output);
		}
		
		private void ReadPem(string pem, bool isPrivate)
		{
			ByteBuffer2 der = new ByteBuffer2();
			// Only the block with the matching label is decoded into der; an empty result leaves
			// the key unchanged.
			PemEncoder.N(pem, isPrivate ? "EC PRIVATE KEY" : "PUBLIC KEY", der);
			if (der.S() > 0)
			{
				ByteBuffer2 pointData = new ByteBuffer2();
				ByteBuffer2 basePoint = new ByteBuffer2();
				ByteBuffer2 privateData = new ByteBuffer2();
				ByteBuffer2 algorithmId = new ByteBuffer2();
				BerCodec reader = new BerCodec(der.j());
				BerCodec parameters;
				EcCurveData curve;
				try
				{
					reader.ExtractContent();
					if (isPrivate)
					{
						privateData.u(reader.ReadContentAt(1));
						parameters = reader.OpenSub();
					}
					else
					{
						parameters = reader.OpenSub();
						pointData.u(reader.ReadBitString());
						algorithmId.i(parameters.ReadObjectIdString());
					}
					curve = new EcCurveData();
					parameters.ExtractContent();
					parameters.ReadInteger();
					BerCodec field = parameters.OpenSub();
					field.ReadObjectIdString();
					ByteBuffer2 prime = new ByteBuffer2();
					prime.u(field.ReadContent());
					// A leading zero byte, which DER adds to keep the INTEGER positive, is dropped
					// before the prime is stored.
					if (prime.jL(0) == '\0')
					{
						prime.jT(1);
					}
					curve.afu = prime.j();
					field = parameters.OpenSub();
					curve.Y = field.ReadContent();
					curve.afv = field.ReadContent();
					basePoint.u(parameters.ReadContent());
					// The point is one prefix byte followed by two equal halves; for example, 65
					// bytes give two 32-byte coordinates.
					curve.afw = new byte[(basePoint.S() - 1) / 2];
					curve.afx = new byte[(basePoint.S() - 1) / 2];
					EcMath.N(basePoint.j(), ref curve.afw, ref curve.afx);
					ByteBuffer2 order = new ByteBuffer2();
					order.u(parameters.ReadContent());
					if (order.jL(0) == '\0')
					{
						order.jT(1);
					}
					curve.L = order.j();
				}
				catch (PgpException)
				{
					// Any decode failure inside the block is reported uniformly as code 105.
					throw new PgpException(105, "Cannot decode the key.");
				}
				if (!isPrivate && !algorithmId.jF(EcMath.aee))
				{
					throw new PgpException(105, "Cannot find EC public key.");
				}
				// EcMath.S maps the parsed parameters back to a curve index; a negative result
				// means no supported curve matched.
				int num = EcMath.S(curve);
				if (num < 0)
				{
					throw new PgpException(105, "Unsupported Ellipse curve.");
				}
				keyState.index = num;
				if (isPrivate)
				{
					// In the private form the point element is read only after the curve has been
					// accepted.
					parameters = reader.OpenSub();
					pointData.u(parameters.ReadBitString());
				}
				byte[] array = new byte[(pointData.S() - 1) / 2];
				byte[] array2 = new byte[(pointData.S() - 1) / 2];
				EcMath.N(pointData.j(), ref array, ref array2);
				keyState.label.u(array);
				publicPoint.u(array2);
				if (isPrivate)
				{
					// rawKey is replaced only for private input; a public import keeps whatever
					// rawKey already held.
					rawKey.X(privateData.j(), privateData.S());
				}
			}
		}
		
		private void CheckPemHeader(string pem, bool isPrivate)
		{
			bool flag = false;
			ByteBuffer2 text = new ByteBuffer2();
			text.i(pem);
			text.Y();
			// Private import accepts only the "-----BEGIN EC " prefix, while public import also
			// accepts the generic PUBLIC KEY header.
			string prefix = "-----BEGIN EC ";
			flag = text.jc(prefix);
			if (!isPrivate)
			{
				string value = "-----BEGIN PUBLIC KEY-----";
				flag = (flag || text.jc(value));
			}
			if (!flag)
			{
				throw new PgpException(122, "The specified key is invalid.");
			}
		}
		
		public override object Clone()
		{
			// MemberwiseClone makes the clone share the ByteBuffer2 objects referenced by rawKey,
			// publicPoint and pemBuffer instead of copying them.
			object result = MemberwiseClone();
			return result;
		}
	}
}

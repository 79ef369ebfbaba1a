/*
 * Holds the parts of an RSA key in separate ByteBuffer3 fields: modulus, public exponent, private
 * exponent, P, Q, DP, DQ and InverseQ. It converts them to and from RSAParameters and text.
 * Setters take whole arrays or slices and treat null or empty input as clearing the part.
 * ImportParametersWithMode and ExportParametersWithMode are the hub that every text import and
 * export runs through. Text import first checks for expected markers, then takes the PEM route or
 * the parameter parser, while export picks one of three CertificateKeyExtractor formatters from
 * buffers.b. IsEmpty and IsPublicOnly decide when an export returns an empty string.
 */
using System;
using System.Reflection.Emit;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Web.UI.WebControls;
using System.Web;
using System.Management;
using System.Security.Cryptography;
using MelmeTro;
using System.Runtime.CompilerServices;


namespace Asn1Codec
{
	internal sealed class RsaKeyContainer : KeyBase
	{
		private ByteBuffer3 primeP;

		private ByteBuffer3 primeQ;

		/// <summary>The CRT exponent DP, d mod (p - 1).</summary>
		private ByteBuffer3 L;

		private ByteBuffer3 inverseQ;

		private ByteBuffer3 privateExponent;

		private ByteBuffer3 exportBuffer;

		/// <summary>
		/// F holds the public exponent, d the modulus, H the DQ value, x the output of
		/// ExportPublicXml, and b the export format exposed by KeySize and SetKeySize.
		/// </summary>
		private KeyBufferHolders.KeyBuffers buffers;

		/// <summary>
		/// ClearAll has to run after every buffer exists because it touches all of them; b is set
		/// to 0 last.
		/// </summary>
		public RsaKeyContainer()
		{
			this.buffers = new KeyBufferHolders.KeyBuffers();
			object exponentBuffer = new ByteBuffer3();
			this.buffers.F = (ByteBuffer3)exponentBuffer;
			object modulusBuffer = new ByteBuffer3();
			this.buffers.d = modulusBuffer as ByteBuffer3;
			this.primeP = new ByteBuffer3();
			this.primeQ = new ByteBuffer3();
			this.L = new ByteBuffer3();
			object dqBuffer = new ByteBuffer3();
			this.buffers.H = (ByteBuffer3)dqBuffer;
			this.inverseQ = new ByteBuffer3();
			this.privateExponent = new ByteBuffer3();
			this.exportBuffer = new ByteBuffer3();
			object privateExportBuffer = new ByteBuffer3();
			this.buffers.x = privateExportBuffer as ByteBuffer3;
			this.ClearAll();
			int value = 0;
			this.buffers.b = value;
		}

		/// <summary>
		/// These constructors store arrays by calling F on each buffer rather than through
		/// AssignBytes, so they skip its null handling and range check.
		/// </summary>
		public RsaKeyContainer(byte[] modulus, byte[] exponent) : this()
		{
			this.buffers.d.F(modulus);
			this.buffers.F.F(exponent);
		}

		/// <summary>
		/// No public exponent or InverseQ is taken here; those buffers stay as ClearAll left them.
		/// </summary>
		public RsaKeyContainer(byte[] modulus, byte[] privateD, byte[] p, byte[] q, byte[] dp, byte[] dq) : this()
		{
			this.buffers.d.F(modulus);
			this.privateExponent.F(privateD);
			this.primeP.F(p);
			this.primeQ.F(q);
			this.L.F(dp);
			this.buffers.H.F(dq);
		}

		/// <summary>
		/// Returns the public exponent bytes from buffers.F, the buffer SetExponent writes and
		/// ExportParametersWithMode reads as Exponent.
		/// </summary>
		public byte[] ContributorUri()
		{
			return this.ReadBytes(this.buffers.F);
		}

		/// <summary>
		/// The whole-array overloads turn null into a count of 0, which AssignBytes handles by
		/// calling l() on the buffer, as ClearAll does.
		/// </summary>
		public void SetExponent(byte[] data)
		{
			this.AssignBytes(this.buffers.F, data, 0, (data == null) ? 0 : data.Length);
		}

		public void SetExponent(byte[] data, int offset, int count)
		{
			this.AssignBytes(this.buffers.F, data, offset, count);
		}

		public byte[] GetModulus()
		{
			return this.ReadBytes(this.buffers.d);
		}

		public void SetModulus(byte[] data)
		{
			this.AssignBytes(this.buffers.d, data, 0, (data == null) ? 0 : data.Length);
		}

		public void SetModulus(byte[] data, int offset, int count)
		{
			this.AssignBytes(this.buffers.d, data, offset, count);
		}

		public byte[] GetPrimeQ()
		{
			return this.ReadBytes(this.primeQ);
		}

		public void SetPrimeQ(byte[] data)
		{
			this.AssignBytes(this.primeQ, data, 0, (data == null) ? 0 : data.Length);
		}

		public void SetPrimeQ(byte[] data, int offset, int count)
		{
			this.AssignBytes(this.primeQ, data, offset, count);
		}

		public byte[] GetPrimeP()
		{
			return this.ReadBytes(this.primeP);
		}

		public void SetPrimeP(byte[] data)
		{
			this.AssignBytes(this.primeP, data, 0, (data == null) ? 0 : data.Length);
		}

		public void SetPrimeP(byte[] data, int offset, int count)
		{
			this.AssignBytes(this.primeP, data, offset, count);
		}

		public byte[] GetDp()
		{
			return this.ReadBytes(this.L);
		}

		public void SetDp(byte[] data)
		{
			this.AssignBytes(this.L, data, 0, (data == null) ? 0 : data.Length);
		}

		public void SetDp(byte[] data, int offset, int count)
		{
			this.AssignBytes(this.L, data, offset, count);
		}

		public byte[] GetDq()
		{
			return this.ReadBytes(this.buffers.H);
		}

		public void SetDq(byte[] data)
		{
			this.AssignBytes(this.buffers.H, data, 0, (data == null) ? 0 : data.Length);
		}

		public void SetDq(byte[] data, int offset, int count)
		{
			this.AssignBytes(this.buffers.H, data, offset, count);
		}

		public byte[] GetInverseQ()
		{
			return this.ReadBytes(this.inverseQ);
		}

		public void SetInverseQ(byte[] data)
		{
			this.AssignBytes(this.inverseQ, data, 0, (data == null) ? 0 : data.Length);
		}

		public void SetInverseQ(byte[] data, int offset, int count)
		{
			this.AssignBytes(this.inverseQ, data, offset, count);
		}

		public byte[] GetPrivateD()
		{
			return this.ReadBytes(this.privateExponent);
		}

		public void SetPrivateD(byte[] data)
		{
			this.AssignBytes(this.privateExponent, data, 0, (data == null) ? 0 : data.Length);
		}

		public void SetPrivateD(byte[] data, int offset, int count)
		{
			this.AssignBytes(this.privateExponent, data, offset, count);
		}

		/// <summary>
		/// Inside this class, the value is read only by the export methods, which branch on it: 0
		/// picks ExportStandard, 2 ExportAlternate, and any other value ExportXmlBuffer.
		/// </summary>
		public int KeySize()
		{
			return this.buffers.b;
		}

		public void SetKeySize(int value)
		{
			this.buffers.b = value;
		}

		/// <summary>
		/// Returns an empty string when IsEmpty holds. Otherwise exportBuffer gets l() and is
		/// filled by the formatter buffers.b selects.
		/// </summary>
		public string ExportPrivateXml()
		{
			IComparable result;
			if (this.IsEmpty())
			{
				result = "";
			}
			else
			{
				this.exportBuffer.l();
				if (this.buffers.b == 0)
				{
					this.ExportStandard(false, this.exportBuffer);
				}
				else
				{
					if (this.buffers.b == 2)
					{
						this.ExportAlternate(false, this.exportBuffer);
					}
					else
					{
						this.ExportXmlBuffer(false, this.exportBuffer);
					}
				}
				result = this.exportBuffer.o();
			}
			return result as string;
		}

		/// <summary>
		/// Null or zero-length text is ignored. Other text first goes through ValidateKeyText,
		/// which throws on unrecognised input. It is then imported by ImportXmlString when
		/// SignatureCryptoHelper.IsPemEncoded accepts it, and by ImportParsed otherwise.
		/// </summary>
		public void ImportPrivateXml(string value)
		{
			if (value == null || ValueHelper.MeasureStringLength<string>(value, 969, 988) <= 0)
			{
				return;
			}
			this.ValidateKeyText(value, false);
			if (SignatureCryptoHelper.IsPemEncoded(value))
			{
				this.ImportXmlString(value, false);
			}
			else
			{
				this.ImportParsed(value, false);
			}
		}

		/// <summary>
		/// Returns an empty string whenever IsPublicOnly is true; otherwise the output is built in
		/// buffers.x with the same format choice as ExportPrivateXml.
		/// </summary>
		public string ExportPublicXml()
		{
			IEquatable<string> result;
			if (this.IsPublicOnly())
			{
				result = "";
			}
			else
			{
				this.buffers.x.l();
				if (this.buffers.b == 0)
				{
					this.ExportStandard(true, this.buffers.x);
				}
				else
				{
					if (this.buffers.b == 2)
					{
						this.ExportAlternate(true, this.buffers.x);
					}
					else
					{
						this.ExportXmlBuffer(true, this.buffers.x);
					}
				}
				result = this.buffers.x.o();
			}
			return result as string;
		}

		/// <summary>
		/// Same flow as ImportPrivateXml, with the opposite flag value passed to validation and
		/// import.
		/// </summary>
		public void ImportPublicXml(string value)
		{
			if (value == null || ValueHelper.MeasureStringLength<string>(value, 382, 363) <= 0)
			{
				return;
			}
			this.ValidateKeyText(value, true);
			if (SignatureCryptoHelper.IsPemEncoded(value))
			{
				this.ImportXmlString(value, true);
			}
			else
			{
				this.ImportParsed(value, true);
			}
		}

		public void ImportParameters(RSAParameters parameters)
		{
			this.ImportParametersWithMode(parameters, true);
		}

		/// <summary>
		/// Exponent and modulus are always written, so a null field in parameters empties the
		/// matching buffer. The six private fields are written only when includePrivate is true and
		/// otherwise keep their earlier content.
		/// </summary>
		public void ImportParametersWithMode(RSAParameters parameters, bool includePrivate)
		{
			this.SetExponent(parameters.Exponent);
			this.SetModulus(parameters.Modulus);
			if (includePrivate)
			{
				this.SetPrivateD(parameters.D);
				this.SetPrimeP(parameters.P);
				this.SetPrimeQ(parameters.Q);
				this.SetDp(parameters.DP);
				this.SetDq(parameters.DQ);
				this.SetInverseQ(parameters.InverseQ);
			}
		}

		public void ExportParameters(ref RSAParameters parameters)
		{
			this.ExportParametersWithMode(ref parameters, true);
		}

		/// <summary>
		/// A field is set only when its buffer passes the Q() check, so the other fields keep
		/// whatever the caller's struct already held. CertificateKeyExtractor.g receives the struct
		/// after every field is set.
		/// </summary>
		public void ExportParametersWithMode(ref RSAParameters parameters, bool includePrivate)
		{
			if (this.buffers.F.Q() > 0)
			{
				parameters.Exponent = this.ContributorUri();
			}
			if (this.buffers.d.Q() > 0)
			{
				parameters.Modulus = this.GetModulus();
			}
			if (includePrivate)
			{
				if (this.privateExponent.Q() > 0)
				{
					parameters.D = this.GetPrivateD();
				}
				if (this.primeP.Q() > 0)
				{
					parameters.P = this.GetPrimeP();
				}
				if (this.primeQ.Q() > 0)
				{
					parameters.Q = this.GetPrimeQ();
				}
				if (this.L.Q() > 0)
				{
					parameters.DP = this.GetDp();
				}
				if (this.buffers.H.Q() > 0)
				{
					parameters.DQ = this.GetDq();
				}
				if (this.inverseQ.Q() > 0)
				{
					parameters.InverseQ = this.GetInverseQ();
				}
			}
			CertificateKeyExtractor.g(ref parameters);
		}

		public void ClearAll()
		{
			this.buffers.F.l();
			this.buffers.d.l();
			this.primeP.l();
			this.primeQ.l();
			this.L.l();
			this.buffers.H.l();
			this.inverseQ.l();
			this.privateExponent.l();
			this.exportBuffer.l();
			this.buffers.x.l();
		}

		/// <summary>
		/// Only the eight key buffers count; exportBuffer and buffers.x are ignored.
		/// </summary>
		public bool IsEmpty()
		{
			bool result;
			if (this.buffers.d.Q() > 0 || this.buffers.F.Q() > 0 || this.primeP.Q() > 0 || this.primeQ.Q() > 0 || this.L.Q() > 0 || this.buffers.H.Q() > 0 || this.inverseQ.Q() > 0 || this.privateExponent.Q() > 0)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// True for an empty key, or when D is missing and at least one of P, Q, DP and DQ is
		/// missing too; InverseQ plays no part. Example: modulus, exponent, P, Q, DP and DQ without
		/// D gives false, and the same set without DQ gives true.
		/// </summary>
		public bool IsPublicOnly()
		{
			bool result;
			if (this.IsEmpty() || (this.privateExponent.Q() <= 0 && (this.primeP.Q() <= 0 || this.primeQ.Q() <= 0 || this.L.Q() <= 0 || this.buffers.H.Q() <= 0)))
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
		/// Copies only the modulus and exponent, passing r() and Q() of each source buffer to B.
		/// </summary>
		public void CopyPublicPart(RsaKeyContainer source)
		{
			this.buffers.d.B(source.buffers.d.r(), source.buffers.d.Q());
			this.buffers.F.B(source.buffers.F.r(), source.buffers.F.Q());
		}

		/// <summary>
		/// Copies the six private parts with hB, then the public pair; exportBuffer, buffers.x and
		/// buffers.b are not touched.
		/// </summary>
		public void CopyFrom(RsaKeyContainer source)
		{
			this.privateExponent.hB(source.privateExponent);
			this.primeP.hB(source.primeP);
			this.primeQ.hB(source.primeQ);
			this.L.hB(source.L);
			this.buffers.H.hB(source.buffers.H);
			this.inverseQ.hB(source.inverseQ);
			this.CopyPublicPart(source);
		}

		private byte[] ReadBytes(ByteBuffer3 buffer)
		{
			return buffer.r();
		}

		/// <summary>
		/// Null data or a count of 0 or less calls l() on the buffer instead of failing. Otherwise
		/// offset + count must not exceed data.Length. For a 4-byte array, offset 2 with count 3
		/// gives 5 and throws OpmlException 105 before the buffer changes.
		/// </summary>
		private void AssignBytes(ByteBuffer3 buffer, byte[] data, int offset, int count)
		{
			if (data == null || count <= 0)
			{
				buffer.l();
				return;
			}
			if (offset + count > data.Length)
			{
				throw new OpmlException(105, "RSA key parameters incorrect.");
			}
			buffer.F(BufferHelper.F(data, offset, count));
		}

		/// <summary>
		/// Format 0: fills a fresh RSAParameters and writes it through WriteParameters.
		/// </summary>
		private void ExportStandard(bool includePrivate, ByteBuffer3 output)
		{
			RSAParameters parameters = default(RSAParameters);
			this.ExportParametersWithMode(ref parameters, includePrivate);
			RsaKeyContainer.WriteParameters(parameters, output);
		}

		private void ImportParsed(string text, bool includePrivate)
		{
			object buffer = new ByteBuffer3();
			((ByteBuffer3)buffer).x(text);
			if (((ByteBuffer3)buffer).Q() <= 0)
			{
				return;
			}
			RSAParameters parameters = RsaKeyContainer.ParseXmlParameters(text);
			this.ImportParametersWithMode(parameters, includePrivate);
		}

		/// <summary>
		/// Only this formatter throws OpmlException 102 on an empty key. Neither export method
		/// reaches that case, because IsEmpty, and IsPublicOnly, which includes it, are checked
		/// first.
		/// </summary>
		public void ExportXmlBuffer(bool includePrivate, ByteBuffer3 output)
		{
			if (this.IsEmpty())
			{
				throw new OpmlException(102, "No Key specified.");
			}
			RSAParameters parameters = default(RSAParameters);
			this.ExportParametersWithMode(ref parameters, includePrivate);
			output.x(CertificateKeyExtractor.Y(parameters, includePrivate));
		}

		/// <summary>
		/// Builds a CertificateHolder with 17 and the text, then imports what
		/// CertificateKeyExtractor.S returns; it does no marker check of its own.
		/// </summary>
		public void ImportXmlString(string text, bool includePrivate)
		{
			RSAParameters parameters = (RSAParameters)CertificateKeyExtractor.S(new CertificateHolder(17, text, "", "*"));
			this.ImportParametersWithMode(parameters, includePrivate);
		}

		private void ExportAlternate(bool includePrivate, ByteBuffer3 output)
		{
			RSAParameters parameters = default(RSAParameters);
			this.ExportParametersWithMode(ref parameters, includePrivate);
			output.x(CertificateKeyExtractor.hU(parameters));
		}

		/// <summary>
		/// With isPrivate true, it accepts the two private PEM markers, or an &lt;RSAKeyValue&gt;
		/// text in which hi finds &lt;D&gt; or &lt;d&gt; past position 0. With false, it accepts
		/// the RSA or PUBLIC PEM markers or &lt;RSAKeyValue&gt;. Any other text throws
		/// OpmlException 122 before anything is imported.
		/// </summary>
		private void ValidateKeyText(string text, bool isPrivate)
		{
			bool valid = false;
			object buffer = new ByteBuffer3();
			((ByteBuffer3)buffer).x(text);
			((ByteBuffer3)buffer).e();
			if (isPrivate)
			{
				valid = (((ByteBuffer3)buffer).hl("-----BEGIN RSA PRIVATE") || ((ByteBuffer3)buffer).hl("-----BEGIN PRIVATE"));
				if (!valid && (buffer as ByteBuffer3).hl("<RSAKeyValue>"))
				{
					valid = (((ByteBuffer3)buffer).hi("<D>") > 0 || ((ByteBuffer3)buffer).hi("<d>") > 0);
				}
			}
			else
			{
				valid = (((ByteBuffer3)buffer).hl("-----BEGIN RSA") || ((ByteBuffer3)buffer).hl("-----BEGIN PUBLIC") || (buffer as ByteBuffer3).hl("<RSAKeyValue>"));
			}
			if (!valid)
			{
				throw new OpmlException(122, "The specified key is invalid.");
			}
		}

		public static void WriteParameters(RSAParameters parameters, ByteBuffer3 output)
		{
			output.l(CertificateKeyExtractor.hS(parameters));
		}

		/// <summary>
		/// Same CertificateKeyExtractor.S route as ImportXmlString, with 7 in the holder instead of
		/// 17.
		/// </summary>
		public static RSAParameters ParseXmlParameters(string text)
		{
			object holder = new CertificateHolder(7, text, "", "*");
			return (RSAParameters)CertificateKeyExtractor.S((CertificateHolder)holder);
		}

		/// <summary>
		/// buffers.b is carried over, while exportBuffer and buffers.x get fresh buffers that
		/// CopyFrom does not fill.
		/// </summary>
		public override object Clone()
		{
			// MemberwiseClone is shallow, so the clone gets its own buffers below, and the key
			// parts are then copied into them.
			RsaKeyContainer copy = (RsaKeyContainer)this.MemberwiseClone();
			copy.buffers = new KeyBufferHolders.KeyBuffers();
			copy.buffers.F = new ByteBuffer3();
			copy.buffers.d = new ByteBuffer3();
			copy.buffers.H = new ByteBuffer3();
			copy.buffers.x = new ByteBuffer3();
			copy.buffers.b = this.buffers.b;
			copy.primeP = new ByteBuffer3();
			copy.primeQ = new ByteBuffer3();
			copy.L = new ByteBuffer3();
			copy.inverseQ = new ByteBuffer3();
			copy.privateExponent = new ByteBuffer3();
			copy.exportBuffer = new ByteBuffer3();
			copy.CopyFrom(this);
			return copy;
		}

		/// <summary>
		/// Nested holder with a single ObjectHashtable field, Payload, and an empty constructor.
		/// </summary>
		internal sealed class KeyHolder
		{
			internal ObjectHashtable Payload;

			internal KeyHolder()
			{
			}
		}
	}
}

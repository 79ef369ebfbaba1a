/*
 * Builds RSA and DSA key objects from several input forms: BER structures read with BerCodec,
 * values read in sequence from a ByteBuffer, and .NET RSAParameters. Each concrete constructor
 * only fills the big-number fields of RsaKeyBase or DsaKeyBase, then calls that base's BuildKey or
 * ValidateDsaKey. Those methods check which fields are present, fill in derivable ones, and ask a
 * CharConverter provider for the public object (KeyObject) and, when private data exists, the
 * private handle (KeyHandle). Decoding and provider failures are rethrown as OpmlException with
 * code 280, so callers see one error type.
 */
using System;

namespace Asn1Codec
{
	/// <summary>
	/// Shared state for one algorithm's key: subclass constructors fill KeyHandle, KeyObject and
	/// AlgorithmId, and the getters below only cast and return them, so they yield null until a
	/// build step has set them.
	/// </summary>
	internal abstract class KeyBase
	{
		public abstract int KeySize();

		/// <summary>
		/// Null for public-only keys, because both build methods assign KeyHandle only when private
		/// data was supplied.
		/// </summary>
		public KeyInfo GetKeyHandle()
		{
			return this.KeyHandle as KeyInfo;
		}

		/// <summary>
		/// Set whenever a public value is present; for DSA, a missing public value is filled before
		/// this is assigned.
		/// </summary>
		public KeyData2 GetKeyObject()
		{
			return this.KeyObject as KeyData2;
		}

		/// <summary>
		/// 1 for RSA and 2 for DSA, as set by the base constructors; 0 if neither ran.
		/// </summary>
		public int GetAlgorithmId()
		{
			return this.AlgorithmId;
		}

		/// <summary>
		/// A null or empty provider name falls back to the single-argument lookup, so "" and null
		/// behave the same.
		/// </summary>
		protected internal static CharConverter CreateProvider(string algorithm, string provider)
		{
			object obj;
			if (provider != null && provider.Length > 0)
			{
				obj = CharConverter.s(algorithm, provider);
			}
			else
			{
				obj = CharConverter.K(algorithm);
			}
			return obj as CharConverter;
		}

		/// <summary>
		/// Hands back the same array reference it was given, after the helper call over its full
		/// length.
		/// </summary>
		protected static byte[] ProcessBytes(byte[] data)
		{
			ArrayHelper.s<Array>(data, 0, ((Array)data).Length, 340, 338);
			return data as byte[];
		}

		protected internal KeyInfo KeyHandle = null;

		protected internal KeyData2 KeyObject = null;

		protected internal int AlgorithmId = 0;
	}
	internal abstract class RsaKeyBase : KeyBase
	{
		/// <summary>
		/// Requires a modulus and at least one exponent, and throws before any provider is created
		/// otherwise. The private handle takes the full parameter form only when the public
		/// exponent and both primes are present; otherwise it is built from modulus and private
		/// exponent alone.
		/// </summary>
		protected internal void BuildKey(string provider)
		{
			if (this.Modulus == null)
			{
				throw new OpmlException(280, "RSA key data contained no modulus.");
			}
			if (this.PublicExponent == null && this.PrivateExponent == null)
			{
				throw new OpmlException(280, "RSA key data contained no public or private values.");
			}
			try
			{
				object obj = KeyBase.CreateProvider("RSA", provider);
				if (this.PublicExponent != null)
				{
					this.KeyObject = (obj as CharConverter).M(new RsaPublicParams(this.Modulus, this.PublicExponent));
				}
				if (this.PrivateExponent != null)
				{
					// Sources such as RsaKeyFromSequence and RsaKeyFromComponents supply no
					// Exponent1 or Exponent2, yet still reach this branch because the missing
					// values are derived below.
					if (this.PublicExponent != null && this.Prime1 != null && this.Prime2 != null)
					{
						// Each derived value is computed only when absent, so values parsed from
						// input are kept as given.
						if (this.Exponent1 == null)
						{
							this.Exponent1 = this.PrivateExponent.O(this.Prime1.N(BigNumber2.amp));
						}
						if (this.Exponent2 == null)
						{
							this.Exponent2 = this.PrivateExponent.O(this.Prime2.N(BigNumber2.amp));
						}
						if (this.Coefficient == null)
						{
							this.Coefficient = this.Prime2.u(this.Prime1);
						}
						this.KeyHandle = (obj as CharConverter).B(new RsaFullParams(this.Modulus, this.PublicExponent, this.PrivateExponent, this.Prime1, this.Prime2, this.Exponent1, this.Exponent2, this.Coefficient));
					}
					else
					{
						this.KeyHandle = (obj as CharConverter).B(new RsaPrivateParams(this.Modulus, this.PrivateExponent));
					}
				}
			}
			catch (Exception)
			{
				// Any failure inside the provider or the derivation steps becomes this one
				// message; the original exception is not kept.
				throw new OpmlException(280, "Could not validate RSA key data.");
			}
		}

		public override int KeySize()
		{
			// A key with no modulus reports size 0 rather than throwing.
			return (this.Modulus != null) ? this.Modulus.O() : 0;
		}

		protected internal BigNumber2 Modulus = null;

		protected internal BigNumber2 PublicExponent = null;

		protected internal BigNumber2 PrivateExponent = null;

		protected internal BigNumber2 Prime1 = null;

		protected internal BigNumber2 Prime2 = null;

		protected internal BigNumber2 Exponent1 = null;

		protected internal BigNumber2 Exponent2 = null;

		protected internal BigNumber2 Coefficient = null;

		protected internal RsaKeyBase()
		{
			this.AlgorithmId = 1;
		}

		internal sealed class RsaKeyState
		{
			internal ModulusPart PrimaryPart;

			internal ExponentPart SecondaryPart;
		}
	}
	internal sealed class EncryptedRsaKey : RsaKeyBase
	{
		/// <summary>
		/// Reads a full private RSA key, either directly after the outer wrapper or after an
		/// algorithm block whose following element holds the key integers as a nested structure.
		/// </summary>
		public EncryptedRsaKey(byte[] data, string provider)
		{
			BerCodec codec = new BerCodec(data);
			try
			{
				// The outer wrapper and a leading integer are consumed; the integer's value is not
				// kept.
				codec.ExtractContent();
				codec.ReadInteger();
			}
			catch (Exception)
			{
				throw new OpmlException(280, "Error decoding key: password was incorrect.");
			}
			object obj = codec.ReadContent();
			// Identifier bit 16 marks an algorithm block: its object id and null are read but not
			// compared, and the next element is read instead.
			if ((codec.GetIdentifier() & 16) == 16)
			{
				BerCodec algorithm = new BerCodec(obj as byte[]);
				algorithm.ReadObjectIdString();
				algorithm.ReadNull();
				obj = codec.ReadContent();
				// Bit 4 means the key integers sit inside this element's bytes, so a new codec is
				// opened on them and its own wrapper and leading integer are skipped, as at the
				// top.
				if ((codec.GetIdentifier() & 4) == 4)
				{
					codec = new BerCodec((byte[])obj);
					codec.ExtractContent();
					codec.ReadInteger();
					obj = codec.ReadContent();
				}
			}
			// Whichever path was taken, obj must now carry identifier bit 2 before it is used as
			// the modulus.
			if ((codec.GetIdentifier() & 2) != 2)
			{
				throw new OpmlException(280, "Unknown ASN.1 format for RSA key.");
			}
			try
			{
				// Eight values are read in fixed order: modulus, public exponent, private
				// exponent, both primes, both prime exponents, coefficient; a failure in any read
				// becomes the decode error.
				this.Modulus = new BigNumber2(1, (byte[])obj);
				this.PublicExponent = new BigNumber2(1, codec.ReadContent());
				this.PrivateExponent = new BigNumber2(1, codec.ReadContent());
				this.Prime1 = new BigNumber2(1, codec.ReadContent());
				this.Prime2 = new BigNumber2(1, codec.ReadContent());
				this.Exponent1 = new BigNumber2(1, codec.ReadContent());
				this.Exponent2 = new BigNumber2(1, codec.ReadContent());
				this.Coefficient = new BigNumber2(1, codec.ReadContent());
			}
			catch (Exception)
			{
				throw new OpmlException(280, "Error decoding key: password was incorrect.");
			}
			this.BuildKey(provider);
		}
	}
	internal sealed class RsaKeyAsn1 : RsaKeyBase
	{
		/// <summary>
		/// Reads a public RSA key: modulus and public exponent, either directly or after an
		/// algorithm block and a nested element.
		/// </summary>
		public RsaKeyAsn1(byte[] data, string provider)
		{
			BerCodec codec = new BerCodec(data);
			object obj = null;
			try
			{
				codec.ExtractContent();
				obj = codec.ReadContent();
			}
			catch (Exception)
			{
				throw new OpmlException(280, "Error decoding key: password was incorrect.");
			}
			if ((codec.GetIdentifier() & 16) == 16)
			{
				BerCodec algorithm = new BerCodec(obj as byte[]);
				algorithm.ReadObjectIdString();
				algorithm.ReadNull();
				obj = codec.ReadContent();
			}
			// When identifier bits 1 and 2 are both set, the first content byte is set aside and
			// the rest is parsed as a new structure; a 141-byte element yields a 140-byte nested
			// input.
			if ((codec.GetIdentifier() & 3) == 3)
			{
				byte unusedBits = (obj as byte[])[0];
				codec = new BerCodec(PemEncodingHelper.CopySegment(obj as byte[], 1, ((byte[])obj).Length - 1));
				codec.ExtractContent();
				obj = codec.ReadContent();
			}
			if ((codec.GetIdentifier() & 2) != 2)
			{
				throw new OpmlException(280, "Unknown ASN.1 format for RSA key.");
			}
			try
			{
				// Only modulus and public exponent are set, so BuildKey produces KeyObject and
				// leaves KeyHandle null.
				this.Modulus = new BigNumber2(1, (byte[])obj);
				this.PublicExponent = new BigNumber2(1, codec.ReadContent());
			}
			catch (Exception)
			{
				throw new OpmlException(280, "Error decoding key: password was incorrect.");
			}
			this.BuildKey(provider);
		}
	}
	internal sealed class RsaKeyFromSequence : RsaKeyBase
	{
		public RsaKeyFromSequence(byte[] data, string provider)
		{
			// Six values are read in the order public exponent, private exponent, modulus,
			// coefficient, second prime, first prime; this order differs from the BER layouts, so
			// the assignments must not be reordered.
			try
			{
				ByteBuffer buffer = new ByteBuffer(data);
				buffer.BB();
				this.PublicExponent = new BigNumber2(1, buffer.By());
				this.PrivateExponent = new BigNumber2(1, buffer.By());
				this.Modulus = new BigNumber2(1, buffer.By());
				this.Coefficient = new BigNumber2(1, buffer.By());
				this.Prime2 = new BigNumber2(1, buffer.By());
				this.Prime1 = new BigNumber2(1, buffer.By());
			}
			catch (Exception)
			{
				throw new OpmlException(280, "Error decoding key: password was incorrect.");
			}
			this.BuildKey(provider);
		}
	}
	internal sealed class RsaPublicKey : RsaKeyBase
	{
		public RsaPublicKey(ByteBuffer publicData, string provider)
		{
			try
			{
				// Exponent comes before modulus here; with no private values, BuildKey sets only
				// KeyObject.
				this.PublicExponent = new BigNumber2(1, publicData.ReadPayload());
				this.Modulus = new BigNumber2(1, publicData.ReadPayload());
			}
			catch (Exception)
			{
				throw new OpmlException(280, "Error decoding key: password was incorrect.");
			}
			this.BuildKey(provider);
		}
	}
	internal sealed class RsaKeyFromComponents : RsaKeyBase
	{
		public RsaKeyFromComponents(ByteBuffer publicData, ByteBuffer privateData, string provider)
		{
			try
			{
				// The public buffer supplies exponent and modulus, the private buffer supplies
				// private exponent, both primes and coefficient, leaving Exponent1 and Exponent2
				// for BuildKey to derive.
				this.PublicExponent = new BigNumber2(1, publicData.ReadPayload());
				this.Modulus = new BigNumber2(1, publicData.ReadPayload());
				this.PrivateExponent = new BigNumber2(1, privateData.ReadPayload());
				this.Prime1 = new BigNumber2(1, privateData.ReadPayload());
				this.Prime2 = new BigNumber2(1, privateData.ReadPayload());
				this.Coefficient = new BigNumber2(1, privateData.ReadPayload());
			}
			catch (Exception)
			{
				throw new OpmlException(280, "Error decoding key: password was incorrect.");
			}
			this.BuildKey(provider);
		}
	}
	internal sealed class RsaKeyFromParameters : RsaKeyBase
	{
		/// <summary>
		/// Each field is copied only when non-null and non-empty, so an RSAParameters holding only
		/// Exponent and Modulus yields only KeyObject. DP and DQ are not read, so Exponent1 and
		/// Exponent2 are derived when D, P, Q and Exponent are all present.
		/// </summary>
		public RsaKeyFromParameters(System.Security.Cryptography.RSAParameters parameters, string provider)
		{
			try
			{
				if (parameters.Exponent != null && parameters.Exponent.Length > 0)
				{
					this.PublicExponent = new BigNumber2(1, parameters.Exponent);
				}
				// A missing modulus stays null here and is reported by BuildKey's check, not by
				// this try block.
				if (parameters.Modulus != null && parameters.Modulus.Length > 0)
				{
					this.Modulus = new BigNumber2(1, parameters.Modulus);
				}
				if (parameters.D != null && parameters.D.Length > 0)
				{
					this.PrivateExponent = new BigNumber2(1, parameters.D);
				}
				if (parameters.P != null && parameters.P.Length > 0)
				{
					this.Prime1 = new BigNumber2(1, parameters.P);
				}
				if (parameters.Q != null && parameters.Q.Length > 0)
				{
					this.Prime2 = new BigNumber2(1, parameters.Q);
				}
				if (parameters.InverseQ != null && parameters.InverseQ.Length > 0)
				{
					this.Coefficient = new BigNumber2(1, parameters.InverseQ);
				}
			}
			catch (Exception)
			{
				throw new OpmlException(280, "Error decoding key: password was incorrect.");
			}
			this.BuildKey(provider);
		}

		internal sealed class KeyComponents
		{
			internal ByteBuffer2 Exponent;

			internal ByteBuffer2 Modulus;

			internal ByteBuffer2 PrivateExponentPart;

			internal ByteBuffer2 PrimeP;

			internal ByteBuffer2 PrimeQ;

			internal ByteBuffer2 InverseQ;
		}
	}
	internal abstract class DsaKeyBase : KeyBase
	{
		/// <summary>
		/// Needs prime, subprime and generator plus at least one of the public or private values.
		/// When only the private value is given, the public value is computed from generator,
		/// private value and prime first, so KeyObject is built too; KeyHandle is built only from a
		/// supplied private value.
		/// </summary>
		protected internal void ValidateDsaKey(string provider)
		{
			if (this.Prime == null || this.SubPrime == null || this.Generator == null)
			{
				throw new OpmlException(280, "DSA key data is missing one or more parameters.");
			}
			if (this.PublicValue == null && this.PrivateValue == null)
			{
				throw new OpmlException(280, "DSA key data contained no public or private values.");
			}
			if (this.PublicValue == null)
			{
				this.PublicValue = this.Generator.K(this.PrivateValue, this.Prime);
			}
			try
			{
				object obj = KeyBase.CreateProvider("DSA", provider);
				if (this.PublicValue != null)
				{
					this.KeyObject = (obj as CharConverter).M(new DsaPublicKeySpec(this.PublicValue, this.Prime, this.SubPrime, this.Generator));
				}
				if (this.PrivateValue != null)
				{
					this.KeyHandle = (obj as CharConverter).B(new DsaPrivateKeySpec(this.PrivateValue, this.Prime, this.SubPrime, this.Generator));
				}
			}
			catch (Exception)
			{
				throw new OpmlException(280, "Could not validate DSA key data.");
			}
		}

		public override int KeySize()
		{
			// Zero when the prime is not set.
			return (this.Prime != null) ? this.Prime.O() : 0;
		}

		protected internal BigNumber2 Prime = null;

		protected internal BigNumber2 SubPrime = null;

		protected internal BigNumber2 Generator = null;

		protected internal BigNumber2 PublicValue = null;

		protected internal BigNumber2 PrivateValue = null;

		protected internal DsaKeyBase()
		{
			this.AlgorithmId = 2;
		}
	}
	internal sealed class DsaKeyAsn1 : DsaKeyBase
	{
		/// <summary>
		/// Two readers share the input: paramsReader may be redirected into an algorithm block for
		/// the domain parameters, while keyReader stays on the outer structure for the key values
		/// that follow.
		/// </summary>
		internal DsaKeyAsn1(byte[] data, string provider)
		{
			try
			{
				BerCodec paramsReader = new BerCodec(data);
				// Both names start as the same object, so without an algorithm block the
				// parameters and key values are read in one continuous pass.
				BerCodec keyReader = paramsReader;
				try
				{
					paramsReader.ExtractContent();
					paramsReader.ReadInteger();
				}
				catch (Exception)
				{
					throw new OpmlException(280, "Error decoding key: password was incorrect.");
				}
				object obj = paramsReader.ReadContent();
				// With bit 16 set, the object id is consumed and the element after it becomes a
				// new reader for prime, subprime and generator.
				if ((paramsReader.GetIdentifier() & 16) == 16)
				{
					BerCodec algorithmReader = new BerCodec(obj as byte[]);
					algorithmReader.ReadObjectIdString();
					paramsReader = new BerCodec(algorithmReader.ReadContent());
					obj = paramsReader.ReadContent();
				}
				if ((paramsReader.GetIdentifier() & 2) != 2)
				{
					throw new OpmlException(280, "Unknown ASN.1 format for DSA key.");
				}
				this.Prime = new BigNumber2(1, (byte[])obj);
				this.SubPrime = new BigNumber2(1, paramsReader.ReadContent());
				this.Generator = new BigNumber2(1, paramsReader.ReadContent());
				obj = keyReader.ReadContent();
				// If the next outer element has bit 4, its bytes are parsed as a nested run of key
				// values.
				if ((keyReader.GetIdentifier() & 4) == 4)
				{
					keyReader = new BerCodec(obj as byte[]);
					obj = keyReader.ReadContent();
				}
				if ((keyReader.GetIdentifier() & 2) != 2)
				{
					throw new OpmlException(280, "Unknown ASN.1 format for DSA key.");
				}
				// When another element follows, the current value is the public value and the next
				// is the private value; with only one, it is taken as the private value and
				// ValidateDsaKey computes the public one.
				if (keyReader.HasMoreElements())
				{
					this.PublicValue = new BigNumber2(1, obj as byte[]);
					obj = keyReader.ReadContent();
					if ((keyReader.GetIdentifier() & 2) != 2)
					{
						throw new OpmlException(280, "Unknown ASN.1 format for DSA key.");
					}
				}
				this.PrivateValue = new BigNumber2(1, obj as byte[]);
			}
			catch (Exception)
			{
				// This catch also wraps the OpmlExceptions thrown above, so every failure here
				// reports the same decode message.
				throw new OpmlException(280, "Error decoding key: password was incorrect.");
			}
			this.ValidateDsaKey(provider);
		}

		internal sealed class DsaKeyData
		{
			internal byte[] KeyBytes;

			internal string Label;
		}
	}
	internal sealed class DsaPrivateKeyAsn1 : DsaKeyBase
	{
		/// <summary>
		/// Reads domain parameters, optionally inside an algorithm block, then only a public value,
		/// so the result has KeyObject and no KeyHandle.
		/// </summary>
		internal DsaPrivateKeyAsn1(byte[] data, string provider)
		{
			try
			{
				BerCodec paramsReader = new BerCodec(data);
				BerCodec keyReader = paramsReader;
				object obj = null;
				try
				{
					paramsReader.ExtractContent();
					obj = paramsReader.ReadContent();
				}
				catch (Exception)
				{
					throw new OpmlException(280, "Error decoding key: password was incorrect.");
				}
				if ((paramsReader.GetIdentifier() & 16) == 16)
				{
					BerCodec algorithmReader = new BerCodec((byte[])obj);
					algorithmReader.ReadObjectIdString();
					paramsReader = new BerCodec(algorithmReader.ReadContent());
					obj = paramsReader.ReadContent();
				}
				if ((paramsReader.GetIdentifier() & 2) != 2)
				{
					throw new OpmlException(280, "Unknown ASN.1 format for DSA key.");
				}
				this.Prime = new BigNumber2(1, obj as byte[]);
				this.SubPrime = new BigNumber2(1, paramsReader.ReadContent());
				this.Generator = new BigNumber2(1, paramsReader.ReadContent());
				obj = keyReader.ReadContent();
				// As in RsaKeyAsn1, the first content byte is set aside and the rest is parsed as
				// the value's own structure.
				if ((keyReader.GetIdentifier() & 3) == 3)
				{
					byte unusedBits = (obj as byte[])[0];
					keyReader = new BerCodec(PemEncodingHelper.CopySegment(obj as byte[], 1, ((byte[])obj).Length - 1));
					obj = keyReader.ReadContent();
				}
				if ((keyReader.GetIdentifier() & 2) != 2)
				{
					throw new OpmlException(280, "Unknown ASN.1 format for DSA key.");
				}
				this.PublicValue = new BigNumber2(1, obj as byte[]);
			}
			catch (Exception)
			{
				throw new OpmlException(280, "Error decoding key: password was incorrect.");
			}
			this.ValidateDsaKey(provider);
		}
	}
	internal sealed partial class DsaKeyFromSequence : DsaKeyBase
	{
		public DsaKeyFromSequence(byte[] data, string provider)
		{
			// The buffer is created outside the try, so an exception from its constructor is not
			// rewrapped as OpmlException.
			ByteBuffer buffer = new ByteBuffer(data);
			try
			{
				buffer.BB();
				buffer.BB();
				// Generator is read before subprime here, unlike the other DSA layouts; the
				// remaining order is prime, public value, private value.
				this.Prime = new BigNumber2(1, buffer.By());
				this.Generator = new BigNumber2(1, buffer.By());
				this.SubPrime = new BigNumber2(1, buffer.By());
				this.PublicValue = new BigNumber2(1, buffer.By());
				this.PrivateValue = new BigNumber2(1, buffer.By());
			}
			catch (Exception)
			{
				throw new OpmlException(280, "Error decoding key: password was incorrect.");
			}
			this.ValidateDsaKey(provider);
		}
	}
	internal sealed class DsaKeyFromParts : DsaKeyBase
	{
		public DsaKeyFromParts(ByteBuffer publicData, string provider)
		{
			try
			{
				// Reads prime, subprime, generator and public value in that order; with no private
				// value, only KeyObject is built.
				this.Prime = new BigNumber2(1, publicData.ReadPayload());
				this.SubPrime = new BigNumber2(1, publicData.ReadPayload());
				this.Generator = new BigNumber2(1, publicData.ReadPayload());
				this.PublicValue = new BigNumber2(1, publicData.ReadPayload());
			}
			catch (Exception)
			{
				throw new OpmlException(280, "Error decoding key: password was incorrect.");
			}
			this.ValidateDsaKey(provider);
		}
	}
}

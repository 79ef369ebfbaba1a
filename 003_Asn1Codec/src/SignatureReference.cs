/*
 * Holds the settings of one reference: URI, id, digest method, digest value, transforms and
 * inclusive prefixes. It also owns the DigestChain that turns document text into its digest value.
 * WriteCanonical must run first to reset the chain and configure it from the transforms.
 * AppendTextNode is then called with each piece of text and finally with the end flag, which
 * stores the result as the digest value. The digest method, digest value and skip flag sit in the
 * dse object rather than in fields of their own.
 */
using System;

namespace Asn1Codec
{
	/// <summary>
	/// A reference to an object that is digested and signed.
	/// </summary>
	internal sealed partial class SignatureReference : global::System.ICloneable
	{
		/// <summary>
		/// Sets up the digest and its transforms for this reference.
		/// </summary>
		/// <param name="a"> The crypto context. </param>
		/// <param name="f"> Whether an enveloped signature transform removes the signature element. </param>
		/// <param name="g"> Whether whitespace is preserved. </param>
		/// <param name="h"> Whether line endings are normalized. </param>
		public void WriteCanonical(IScalarStore a, bool f, bool g, bool h)
		{
			// Two parallel lists are filled from the comma-separated transforms and prefixes by
			// the calls below, and the same index num is used for both.
			FormVariableList transformList = new FormVariableList();
			FormVariableList prefixList = new FormVariableList();
			// The chain is rebuilt on every call, and the byte count is zeroed so that
			// AppendTextNode can tell whether this pass hashed anything.
			this.digest.Reset();
			this.digest.SetCryptoContext(a);
			this.digest.SetBytesHashed(0L);
			this.digest.SetHashAlgorithm(this.GetDigestMethod());
			this.digest.WriteWrappedBase64(this.GetCanonicalizationMethod(), ",", transformList);
			this.digest.WriteBase64Blocks(this.GetInclusivePrefixes(), ",", prefixList);
			bool flag = false;
			int num = 0;
			while (num < transformList.r())
			{
				// An ENVELOPED entry adds the Signature processor only when f is true and
				// otherwise contributes nothing; it never sets flag.
				bool flag2 = PipeBase.MatchesToken("ENVELOPED", transformList.a(num));
				if (flag2)
				{
					if (f)
					{
						this.digest.AddProcessor("Signature", 1);
					}
				}
				else
				{
					flag = true;
					// Any other transform is configured with this reference's URI and with the
					// prefixes at the same position.
					this.digest.AddConfiguredProcessor(transformList.a(num), this.GetUri(), g, h, prefixList.a(num));
				}
				num++;
			}
			// A C14N step with an empty URI always ends the chain, after every listed transform.
			// With the default transforms "C14N", the chain holds a C14N step bound to the URI
			// followed by this one.
			this.digest.AddConfiguredProcessor("C14N", "", g, h, "");
			bool flag3 = !flag;
			// When no transform other than ENVELOPED was listed, nothing is bound to the URI yet,
			// so a processor for the URI is added last. For the transforms "ENVELOPED" with f
			// true, the chain is Signature, then C14N, then the URI processor.
			if (flag3)
			{
				this.digest.AddProcessor(this.GetUri(), 0);
			}
		}

		/// <summary>
		/// Creates a reference with the given settings.
		/// </summary>
		/// <param name="a"> The URI of the referenced object. </param>
		/// <param name="f"> The id of the reference. </param>
		/// <param name="g"> The digest method. </param>
		/// <param name="h"> The digest value. </param>
		/// <param name="j"> The transforms. </param>
		public SignatureReference(string a, string f, string g, string h, string j)
		{
			// Every buffer and the chain are created before ResetDefaults, which writes into them.
			// The given values then overwrite the defaults, while the inclusive prefixes and the
			// skip flag keep their defaults.
			this.dse = new GeneralSettings.KeyOptions();
			this.uri = new ByteBuffer2();
			this.id = new ByteBuffer2();
			this.dse.L = new ByteBuffer2();
			this.dse.V = new ByteBuffer2();
			this.transforms = new ByteBuffer2();
			this.inclusivePrefixes = new ByteBuffer2();
			this.digest = new DigestChain();
			this.ResetDefaults();
			this.uri.i(a);
			this.id.i(f);
			this.dse.L.i(g);
			this.dse.V.i(h);
			this.transforms.i(j);
		}

		/// <summary>
		/// Creates a reference with default settings.
		/// </summary>
		public SignatureReference()
		{
			this.dse = new GeneralSettings.KeyOptions();
			this.uri = new ByteBuffer2();
			this.id = new ByteBuffer2();
			this.dse.L = new ByteBuffer2();
			this.dse.V = new ByteBuffer2();
			this.transforms = new ByteBuffer2();
			this.inclusivePrefixes = new ByteBuffer2();
			this.digest = new DigestChain();
			this.ResetDefaults();
		}

		/// <summary>
		/// Resets the reference to its defaults.
		/// </summary>
		public void ResetDefaults()
		{
			// The defaults are URI "/", digest method "SHA1", transforms "C14N" and the skip flag
			// set to false.
			this.uri.i("/");
			this.id.K();
			this.dse.L.i("SHA1");
			this.dse.V.K();
			this.transforms.i("C14N");
			this.inclusivePrefixes.K();
			this.dse.s = false;
		}

		/// <summary>
		/// Passes document text to the digest; at the end the digest value is stored.
		/// </summary>
		/// <param name="a"> The text. </param>
		/// <param name="f"> Whether this is the end of the document. </param>
		public void AppendTextNode(string a, bool f)
		{
			// Every piece of text passes through the chain, but only the call with the end flag
			// can set the digest value.
			this.digest.ProcessFirst(a, f);
			bool flag = f;
			if (flag)
			{
				// The value is stored only when at least one byte was hashed since WriteCanonical
				// zeroed the count; otherwise the earlier value stays, which the digest callers
				// clear before the walk.
				flag = (this.digest.GetBytesHashed() > 0L);
				if (flag)
				{
					this.SetDigestValue(this.digest.GetResult());
				}
			}
		}

		/// <summary>
		/// Returns the URI of the referenced object.
		/// </summary>
		public string GetUri()
		{
			return this.uri.Q();
		}

		/// <summary>
		/// Returns the id of the reference.
		/// </summary>
		public string GetId()
		{
			return this.id.Q();
		}

		/// <summary>
		/// Returns the digest method.
		/// </summary>
		public string GetDigestMethod()
		{
			return this.dse.L.Q();
		}

		/// <summary>
		/// Returns the digest value.
		/// </summary>
		public string GetDigestValue()
		{
			return this.dse.V.Q();
		}

		/// <summary>
		/// Returns the comma-separated transforms.
		/// </summary>
		public string GetCanonicalizationMethod()
		{
			return this.transforms.Q();
		}

		/// <summary>
		/// Returns the comma-separated inclusive namespace prefixes of the transforms.
		/// </summary>
		public string GetInclusivePrefixes()
		{
			return this.inclusivePrefixes.Q();
		}

		/// <summary>
		/// Returns whether the reference is skipped when digesting.
		/// </summary>
		public bool IsProcessed()
		{
			// When true, every loop in ReferenceDigestVerifier passes over this reference, so it
			// gets no text, no end call and no comparison.
			return this.dse.s;
		}

		/// <summary>
		/// Sets the URI of the referenced object.
		/// </summary>
		public void SetUri(string w)
		{
			this.uri.i(w);
		}

		/// <summary>
		/// Sets the id of the reference.
		/// </summary>
		public void SetId(string w)
		{
			this.id.i(w);
		}

		/// <summary>
		/// Sets the digest method.
		/// </summary>
		public void SetDigestMethod(string w)
		{
			this.dse.L.i(w);
		}

		/// <summary>
		/// Sets the digest value.
		/// </summary>
		public void SetDigestValue(string w)
		{
			this.dse.V.i(w);
		}

		/// <summary>
		/// Sets the comma-separated transforms.
		/// </summary>
		public void SetCanonicalizationMethod(string w)
		{
			this.transforms.i(w);
		}

		/// <summary>
		/// Sets the comma-separated inclusive namespace prefixes of the transforms.
		/// </summary>
		public void SetInclusivePrefixes(string w)
		{
			this.inclusivePrefixes.i(w);
		}

		/// <summary>
		/// Sets whether the reference is skipped when digesting.
		/// </summary>
		public void SetProcessed(bool w)
		{
			this.dse.s = w;
		}

		/// <summary>
		/// Creates a copy of this reference.
		/// </summary>
		public object Clone()
		{
			// The copy gets its own DigestChain and starts with the skip flag false, since only
			// the text settings and the prefixes are carried over.
			SignatureReference copy = new SignatureReference(this.uri.Q(), this.id.Q(), this.dse.L.Q(), this.dse.V.Q(), this.transforms.Q());
			copy.SetInclusivePrefixes(this.GetInclusivePrefixes());
			return copy;
		}

		/// <summary>
		/// Sets the value of a key in the collection.
		/// </summary>
		/// <param name="w"> The collection. </param>
		/// <param name="ac"> The key. </param>
		/// <param name="ad"> The value. </param>
		internal static void SetCollectionItem<T0, T1, T2>(T2 w, T1 ac, T0 ad, char ae, char ag) where T0 : class where T1 : class where T2 : System.Collections.Specialized.NameValueCollection
		{
			// Setting a key through the NameValueCollection indexer replaces every value already
			// held for it; ae and ag are not read.
			w[(string)(object)ac] = (string)(object)ad;
		}

		/// <summary>
		/// Signs and encodes a certificate.
		/// </summary>
		/// <param name="w"> The provider handle. </param>
		/// <param name="ac"> The key specification. </param>
		/// <param name="ad"> The encoding type. </param>
		/// <param name="ae"> The certificate request information. </param>
		/// <param name="ag"> The signature algorithm. </param>
		/// <param name="g"> The auxiliary hash information. </param>
		/// <param name="h"> The buffer receiving the encoded certificate. </param>
		/// <param name="j"> The size of the buffer on input, the number of bytes written on output. </param>
		internal static void SignAndEncodeCertificate(nint w, int ac, byte[] ad, nsoftware.Sys.Internal.Public.CERT_REQUEST_INFO ae, byte[] ag, byte[] g, byte[] h, ref int j, char k, char n)
		{
			// CryptSignAndEncodeCertificate takes j as the buffer size and returns the written
			// length through it; k and n are not read.
			nsoftware.Sys.Internal.Public.CertMgrLib.CryptSignAndEncodeCertificate(w, ac, ad, ae, ag, g, h, ref j);
		}

		/// <summary>
		/// Defaults to "/" in ResetDefaults, and WriteCanonical binds the transforms to it.
		/// </summary>
		private ByteBuffer2 uri;

		private ByteBuffer2 id;

		/// <summary>
		/// Comma-separated transform names, default "C14N", which WriteCanonical expands into the
		/// chain.
		/// </summary>
		private ByteBuffer2 transforms;

		/// <summary>
		/// Comma-separated prefixes matched by position to the transforms.
		/// </summary>
		private ByteBuffer2 inclusivePrefixes;

		/// <summary>
		/// Belongs to this reference alone and is reset and reconfigured by each WriteCanonical
		/// call.
		/// </summary>
		private DigestChain digest;
	}
}

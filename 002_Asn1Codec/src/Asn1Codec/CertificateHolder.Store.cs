using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;

namespace Asn1Codec
{
	/// <summary>The holder's values under the names the certificate manager and its stores call.</summary>
	internal partial class CertificateHolder
	{
		/// <summary>The certificate a store reports (its encoding in the info's data).</summary>
		public CertificateHolder(TableInfo2 info) : this(info.GetData())
		{
		}

		/// <summary>Whether the certificate was made here (the flag it was created with).</summary>
		public bool TF()
		{
			return flag;
		}

		/// <summary>The certificate's extensions (OID, value, critical).</summary>
		public EntryList WK()
		{
			EntryList list = new EntryList();
			X509Extensions extensions = HasCertificate ? certificate.CertificateStructure.TbsCertificate.Extensions : null;
			if (extensions == null) return list;
			foreach (DerObjectIdentifier oid in extensions.ExtensionOids)
			{
				X509Extension extension = extensions.GetExtension(oid);
				list.Add(new Attachment(oid.Id, extension.Value.GetOctets(), extension.IsCritical));
			}
			return list;
		}

		/// <summary>The public key as the key factories make it (RSA or DSA).</summary>
		public object Tx()
		{
			SubjectPublicKeyInfoCodec info = new SubjectPublicKeyInfoCodec();
			info.ReadComplete(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(publicKey).GetDerEncoded());
			return CertificateKeyExtractor.CreatePublicKey(info);
		}

		/// <summary>The certificate's details as a store reports them.</summary>
		public TableInfo2 J()
		{
			TableInfo2 info = new TableInfo2();
			byte[] encoded = WQ();
			info.SetData(encoded);
			info.SetColumns(WK());
			info.SetSchemaName(WP());
			info.SetCatalog(TB());
			info.SetRemarks(Ta());
			info.SetComment(Tc());
			info.SetDefault(Wx());
			info.SetDescription(CertificateKeyExtractor.ComputeThumbprint("MD5", encoded));
			info.SetCategory(CertificateKeyExtractor.ComputeThumbprint("SHA1", encoded));
			info.SetKind(CertificateKeyExtractor.ComputeThumbprint("SHA256", encoded));
			info.SetNullable(Wz());
			return info;
		}

		/// <summary>The private key as PEM (PKCS#8 "PRIVATE KEY"); empty when it is absent.</summary>
		public string TT()
		{
			string key = TQ();
			return key.Length == 0 ? "" : "-----BEGIN PRIVATE KEY-----\r\n" + key + "\r\n-----END PRIVATE KEY-----\r\n";
		}

		/// <summary>The store the certificate comes from, opened on its type, store and password, with the certificate selected.</summary>
		public object B()
		{
			IConnectionHost host;
			if (storeType == 11 || storeType == 12) host = new Pkcs7Store();
			else if (storeType == 2 || storeType == 3) host = new PfxCertificateStore();
			else if (storeType >= 6) host = new CertificateStore();
			else host = new CertificateStoreManager();
			host.SendBytes(storeType, store, storePassword);
			if (HasCertificate) host.GetCredential("", WQ());
			return host;
		}
	}
}

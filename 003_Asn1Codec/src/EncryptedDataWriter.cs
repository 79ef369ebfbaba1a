/*
 * Encrypts selected XML elements as the document streams through the writer. WriteEncryptedData
 * stores the element paths, key, certificate and output lists, then starts processing, and
 * DispatchNode checks each node against those paths. When a matching element opens,
 * StartEncryptedData chooses or generates the symmetric key, wraps it with RSA if a certificate is
 * set, writes the EncryptedData start tag and calls KeyResolver.Begin. Matched node texts then go
 * to WriteToEncryptor instead of the base writer. Once all the entry's names have closed,
 * EndEncryptedData writes the end tag, and FinishDocument throws if any requested path was never
 * encrypted.
 */
using System;
using System.Runtime.InteropServices;

namespace Asn1Codec
{
	/// <summary>
	/// DOM based EncryptedData encryptor.
	/// This class can be used to encrypt XML elements using DOM XML model.
	/// </summary>
	internal sealed class EncryptedDataWriter : KeyInfoHandler
	{
		/// <summary>
		/// When symmetricKey.P() is zero, StartEncryptedData generates a key if Writer is set, and
		/// throws error 612 if Writer is not set.
		/// </summary>
		private ExtensionChecks symmetricKey;
		/// <summary>
		/// Set by SetCipherValue and read by PeekElement; when non-empty it selects the RSA hash
		/// type and the EncryptedKey DigestAlgorithm, and SHA1 is used otherwise.
		/// </summary>
		private ByteBuffer2 digestAlgorithm;
		/// <summary>
		/// Set by SetKeyName and read by FlushPending; when non-empty it is passed to the RSA
		/// transform and converted into the EncryptedKey OaepParams.
		/// </summary>
		private ByteBuffer2 oaepParameters;
		/// <summary>
		/// Per-run state: Subject is the handler, Serial the index of the entry being encrypted (-1
		/// for none), IsCritical whether encryption is open, VersionNumber that entry's position,
		/// PublicKey the closed element names, and Extensions one flag per entry.
		/// </summary>
		private CertificateBody.CertificateFields fields;

		internal sealed class KeyContext
		{
			internal MarkupParser keyBlob;
			internal IPathWriter keyInfo;
		}

		[StructLayout(LayoutKind.Auto)]
		internal struct MatchState
		{
			internal System.Text.RegularExpressions.Match match;
			internal string value;
			internal int offset, length, index, count;
			internal bool matched;
		}
		/// <summary>Generates an EncryptedData element based on the information provided.</summary>
		/// <param name="handler">Handler that holds the encryption settings.</param>
		/// <param name="paths">XML elements to encrypt.</param>
		/// <param name="key">Symmetric key; generated when empty and a recipient certificate is set.</param>
		/// <param name="certificate">Recipient certificate used to encrypt the symmetric key, if any.</param>
		/// <param name="encryptedKeys">Receives the generated EncryptedKey elements.</param>
		/// <param name="keyReferences">Receives the references to the generated EncryptedKey elements.</param>
		public void WriteEncryptedData(KeyInfoHandler handler, NamespaceList paths, ExtensionChecks key, ByteSource certificate, FormVariableList encryptedKeys, FormVariableList keyReferences)
		{
			base.r("Starting to generate EncryptedData content.");
			base.r(jH("Output file path: {0}.", Q()));
			int count;
			object pathList;
			fields.Subject = handler as KeyInfoHandler;
			base.XmlSource = paths;
			this.symmetricKey = key;
			Writer = certificate;
			Keys = keyReferences;
			fields.Validity = encryptedKeys;
			// Reset the matching state so that no encryption from an earlier run stays open.
			fields.Serial = -1;
			fields.IsCritical = false;
			fields.VersionNumber = -1;

			count = base.XmlSource.ItemCount();
			fields.Extensions.K();
			keyReferences.K();
			encryptedKeys.K();
			fields.Extensions.m(count);
			fields.PublicKey.K();
			base.Algorithm.K();
			// Every entry starts at 0 and DispatchNode sets it to 1 once that entry is complete;
			// FinishDocument rejects any entry still at 0.
			for (int i = 0; i < fields.Extensions.r(); i++)
				fields.Extensions.m(i, 0);

			pathList = new ByteBuffer2();

			// Join all root paths with commas; for example, entries "/a/b" and "/c" give
			// "/a/b,/c".
			for (int i = 0; i < base.XmlSource.ItemCount(); i++)
			{
				XPathEntry entry = (XPathEntry)base.XmlSource.GetItemAt(i);
				if ((pathList as ByteBuffer2).S() > 0)
					(pathList as ByteBuffer2).O(",");
				(pathList as ByteBuffer2).O(entry.GetRootPath());
			}

			// With no entries, the list is "/" alone.
			if (base.XmlSource.ItemCount() == 0)
			{
				((ByteBuffer2)pathList).O("/");
			}

			this.P((pathList as ByteBuffer2).Q());
			Q(2);
			jW(0, 0);
			((XmlDocumentWriter)this).FlushPending();

			jW(100, 0);
			base.r("EncryptedData content generated.");
			this.LogXml();
		}
		private void LogXml()
		{
			((PipeBase)this).W("EncryptedData XML:");
			((PipeBase)this).W(base.Algorithm.Q());
			base.Algorithm.K();
		}
		/// <summary>
		/// Returns the first entry whose comma-separated root path list holds a name for which
		/// P(...) returns 0 against elementName, or -1 if none does; for example, entries "/a,/b"
		/// and "/c" with "/c" give 1.
		/// </summary>
		private int FindPathIndex(string elementName)
		{
			for (int index = 0; index < base.XmlSource.ItemCount(); index++)
			{
				XPathEntry entry = (XPathEntry)base.XmlSource.GetItemAt(index);

				FormVariableList entryPaths = new FormVariableList();
				this.W(entry.GetRootPath(), ",", entryPaths);

				for (int i = 0; i < entryPaths.r(); i++)
				{
					if (P(entryPaths.a(i), elementName) == 0)
						return index;
				}
			}
			return -1;
		}
		/// <summary>
		/// nodeType 1 is handled as an element start and 2 as its end. Each node goes exactly once,
		/// either to the encryptor or to the base writer.
		/// </summary>
		protected internal override void DispatchNode(int nodeType, string text, string prefix, string name, string namespaceUri)
		{
			this.jA(TextCodec3.EncodeUtf8Bytes(text).Length, 0);
			object element = base.PeekElement();
			int pathIndex = -1;
			int position = 0;
			string elementName = null;
			// Paths are looked up only when an active KeyIndex is on top of the element stack.
			bool isMatch = element is KeyIndex && ((KeyIndex)element).GetIsActive();
			if (isMatch)
			{
				elementName = r();
				pathIndex = FindPathIndex(elementName);
			}

			if (pathIndex != -1)
			{
				XPathEntry entry = (XPathEntry)base.XmlSource.GetItemAt(pathIndex);
				position = entry.GetPosition();
			}

			bool passedToBase = false;
			if (nodeType == 1)
			{
				if (isMatch)
				{
					// The first matching start opens encryption and fixes the entry; later matches
					// must belong to the same entry.
					if (!fields.IsCritical)
					{
						fields.IsCritical = true;
						fields.Serial = pathIndex;
						fields.VersionNumber = position;
						// Position 1 keeps the element's own tags plain, so the EncryptedData sits
						// inside the element. Position 0 encrypts the element, tags included.
						if (fields.VersionNumber == 1)
						{
							// Dispatched before StartEncryptedData so that the element's start tag
							// comes before the EncryptedData start tag.
							base.DispatchNode(nodeType, text, prefix, name, namespaceUri);
							passedToBase = true;
						}

						base.r(jH("Current XML element matches encrypted data, XML element: {0}.", elementName));
						this.StartEncryptedData();
					}
					else
					{
						if (fields.Serial != pathIndex)
							throw new PgpException(o, "Invalid encrypted data.");
					}
				}
			}

			bool encrypted = false;
			if (fields.IsCritical)
			{
				if (fields.VersionNumber == 0)
				{
					encrypted = true;
				}
				else if (fields.VersionNumber == 1)
				{
					// For position 1, only the matched start and end nodes stay plain, and any
					// other node, such as nested text, is encrypted.
					encrypted = !isMatch || (nodeType != 1 && nodeType != 2);
				}

				if (encrypted)
					WriteToEncryptor(text);
			}

			if (nodeType == 2)
			{
				if (isMatch)
				{
					if (fields.PublicKey.S() > 0)
						fields.PublicKey.O(",");
					fields.PublicKey.O(elementName);

					// Encryption closes only when every name in the entry's path list has been
					// closed.
					if (AllPathsMatched())
					{
						fields.PublicKey.K();
						// Mark the entry done for FinishDocument, then reset Serial and IsCritical
						// so a later match can open a new EncryptedData.
						if (fields.Serial != -1)
							fields.Extensions.m(fields.Serial, 1);
						this.EndEncryptedData();
						base.r(jH("XML element \"{0}\" encrypted data generated.", elementName));
						fields.Serial = -1;
						fields.IsCritical = false;
					}
				}
			}

			if (!(encrypted || passedToBase))
				base.DispatchNode(nodeType, text, prefix, name, namespaceUri);
		}
		/// <summary>
		/// Key size in bits is 128 for KX or KW, 64 for Kt, 192 for KS and 256 otherwise, then
		/// divided by 8; for example, KS gives 24 bytes, which PemEncoder.Q puts into randomBytes
		/// before they are copied into key.
		/// </summary>
		private void GenerateSymmetricKey(string algorithm, ExtensionChecks key)
		{
			int size = 0;
			if (PipeBase.jO(algorithm, KX) || PipeBase.jO(algorithm, KW))
				size = 128;
			else if (PipeBase.jO(algorithm, Kt))
				size = 64;
			else if (PipeBase.jO(algorithm, KS))
				size = 192;
			else
				size = 256;

			size = size / 8;

			object randomBytes = new ByteBuffer2();
			key.b();
			PemEncoder.Q((ByteBuffer2)randomBytes, size);
			key.V(((ByteBuffer2)randomBytes).j(), ((ByteBuffer2)randomBytes).S());
		}
		/// <summary>
		/// Fills the EncryptedData header from the current entry (Id and MimeType) and picks the
		/// key: the supplied key first, else a generated key when a certificate is set.
		/// KeyResolver.Begin runs last, and WriteToEncryptor and EndEncryptedData rely on it having
		/// run.
		/// </summary>
		private void StartEncryptedData()
		{
			object entry = null;
			fields.Subject.SetEncoding("");
			if (fields.Serial != -1)
				entry = (XPathEntry)base.XmlSource.GetItemAt(fields.Serial);
			object algorithm = fields.Subject.GetName();
			object encryptedKeyXml = new ByteBuffer2();
			fields.SignatureValue.Reset();

			if (fields.Serial == -1)
				fields.SignatureValue.Id.i("");
			else
			{
				fields.SignatureValue.Id.i(((XPathEntry)entry).GetName());
				fields.SignatureValue.MimeType.i(((XPathEntry)entry).GetValue());
			}
			object key = null;
			object generatedKey = new ExtensionChecks();

			if (symmetricKey.P() > 0)
			{
				key = symmetricKey;
			}
			else if (Writer != null)
			{
				base.r("SymmetricKey is empty, generating SymmetricKey using random bytes.");
				GenerateSymmetricKey((string)algorithm, generatedKey as ExtensionChecks);
				key = (ExtensionChecks)generatedKey;
			}

			if (Writer != null)
			{
				base.r("Starting to encrypt SymmetricKey using RecipientCert.");
				base.r(jH("Algorithm: RSA. Using OAEP: ", fields.Subject.HasDigest() ? "True" : "False"));

				object cipherValue = new ByteBuffer2();
				object rsa = new RsaTransform(null, new object());
				(rsa as RsaTransform).SetRecipientCertificate(Writer);
				((RsaTransform)rsa).SetUseOaep(fields.Subject.HasDigest());
				((RsaTransform)rsa).SetInputData((key as ExtensionChecks).t());
				// Both the hash algorithm name and the hash type default to SHA1 when their
				// settings are empty.
				if (fields.AlgorithmName.S() > 0)
					((RsaTransform)rsa).SetHashAlgorithmName(fields.AlgorithmName.Q());
				else
					((RsaTransform)rsa).SetHashAlgorithmName("SHA1");

				if (digestAlgorithm.S() > 0)
					((RsaTransform)rsa).SetHashType(((PipeBase)this).P(digestAlgorithm.Q()));
				else
					(rsa as RsaTransform).SetHashType(((PipeBase)this).P("SHA1"));

				if (oaepParameters.S() > 0)
					(rsa as RsaTransform).SetOaepParams(oaepParameters.Q());

				(rsa as RsaTransform).DecryptStream();
				object encryptedKey = new ExtensionChecks();
				(encryptedKey as ExtensionChecks).C((rsa as RsaTransform).GetOaepLabel());
				string encoded = TextCodec3.DecodeAsciiOrLatin1(Asn1Codec.TextCodec3.ConvertBytesWithFlag(((ExtensionChecks)encryptedKey).t(), false));
				(cipherValue as ByteBuffer2).i(encoded);
				base.r("SymmetricKey encrypted.");
				((PipeBase)this).W(jH("Cipher value: ", (cipherValue as ByteBuffer2).Q()));

				object item = new EncryptedItem();
				((EncryptedItem)item).IsEncryptedKey = true;

				if (((BufferDefaults)this).SetInputString(fields.Subject.GetEncoding()) > 0)
					((EncryptedItem)item).KeyInfo.a.i(fields.Subject.GetEncoding());

				if (fields.Serial != -1 && ((BufferDefaults)this).SetInputString(((XPathEntry)entry).GetName()) > 0)
					((EncryptedItem)item).ReferenceUris.j(((XPathEntry)entry).GetName());

				((EncryptedItem)item).EncryptionAlgorithm.i(fields.Subject.HasDigest() ? Ki : KY);

				if (digestAlgorithm.S() > 0)
				{
					object digestName = new ByteBuffer2();
					N(digestAlgorithm.Q(), (ByteBuffer2)digestName);
					((EncryptedItem)item).DigestAlgorithm.i((digestName as ByteBuffer2).Q());
				}

				if (fields.AlgorithmName.S() > 0)
				{
					object mgfName = new ByteBuffer2();
					PipeBase.d(fields.AlgorithmName.Q(), mgfName as ByteBuffer2);
					((EncryptedItem)item).MgfAlgorithm.i((mgfName as ByteBuffer2).Q());
				}

				if (oaepParameters.S() > 0)
				{
					object oaepBytes = new ByteBuffer2();
					PemEncoder.S(oaepParameters.Q(), oaepBytes as ByteBuffer2);
					((EncryptedItem)item).OaepParams.K();
					((EncryptedItem)item).OaepParams.fB((oaepBytes as ByteBuffer2).j(), (oaepBytes as ByteBuffer2).S());
				}

				((EncryptedItem)item).CipherValue.i((cipherValue as ByteBuffer2).Q());
				((EncryptedItem)item).WriteTo((ByteBuffer2)encryptedKeyXml);

				base.r("EncryptedKey element generated.");
				((PipeBase)this).W(jH("EncryptedKey element: ", ((ByteBuffer2)encryptedKeyXml).Q()));
				// With an empty handler cipher value, the EncryptedKey XML is embedded in this
				// EncryptedData's KeyInfo. Otherwise it is added to encryptedKeys, and the cipher
				// value is added to keyReferences.
				if (((BufferDefaults)this).SetInputString(fields.Subject.GetCipherValue()) == 0)
				{
					fields.SignatureValue.KeyInfo.Q.i((encryptedKeyXml as ByteBuffer2).Q());
				}
				else
				{
					fields.Validity.j(((ByteBuffer2)encryptedKeyXml).Q());
					Keys.j(fields.Subject.GetCipherValue());
				}
			}
			else
			{
				// With no certificate, only a caller-supplied key can be used.
				if (symmetricKey.P() == 0)
					throw new PgpException(612, "SymmetricKey or RecipientCert must be set.");
				key = symmetricKey;

				if (((BufferDefaults)this).SetInputString(fields.Subject.GetEncoding()) > 0)
					fields.SignatureValue.KeyInfo.a.i(fields.Subject.GetEncoding());
			}

			this.P(algorithm as string, fields.SignatureValue.EncryptionAlgorithm);
			b(fields.VersionNumber, fields.SignatureValue.Type);
			fields.SignatureValue.IsEncryptedKey = false;
			object startTag = new ByteBuffer2();
			fields.SignatureValue.WriteStartTag(startTag as ByteBuffer2);
			WriteRawText(0, (startTag as ByteBuffer2).Q());
			base.KeyResolver.Begin(this, (ExtensionChecks)key, (string)algorithm);
		}
		private void WriteToEncryptor(string text)
		{
			base.KeyResolver.WriteText(text);
		}
		private void EndEncryptedData()
		{
			object endTag = new ByteBuffer2();
			base.KeyResolver.Finish();
			fields.SignatureValue.WriteEndTag((ByteBuffer2)endTag);
			WriteRawText(0, (endTag as ByteBuffer2).Q());
		}
		/// <summary>
		/// Compares the closed names with the chosen entry's root path list: both must have the
		/// same count, and every expected name must be found among the closed ones. For example,
		/// expected "/a,/b" with closed "/b,/a" gives true, and closed "/a" gives false. It returns
		/// true without comparing when fields.PublicKey.jj("/") holds or no entry is chosen.
		/// </summary>
		private bool AllPathsMatched()
		{
			if (!fields.PublicKey.jj("/") && fields.Serial != -1)
			{
				object closedPaths = new FormVariableList();
				object expectedPaths, found;

				expectedPaths = new FormVariableList();
				found = new FormVariableList();
				this.W(fields.PublicKey.Q(), ",", closedPaths as FormVariableList);
				this.W(((XPathEntry)base.XmlSource.GetItemAt(fields.Serial)).GetRootPath(), ",", (FormVariableList)expectedPaths);
				if (((FormVariableList)expectedPaths).r() != (closedPaths as FormVariableList).r())
					return false;

				(found as FormVariableList).m((expectedPaths as FormVariableList).r());
				for (int i = 0; i < ((FormVariableList)found).r(); i++)
					(found as FormVariableList).m(i, 0);

				for (int j = 0; j < ((FormVariableList)closedPaths).r(); j++)
				{
					int index = ((FormVariableList)expectedPaths).V((closedPaths as FormVariableList).a(j));
					if (index != -1)
						((FormVariableList)found).m(index, 1);
				}

				for (int i = 0; i < (found as FormVariableList).r(); i++)
					if ((found as FormVariableList).Q(i) == 0)
						return false;
				return true;
			}
			return true;
		}

		/// <summary>
		/// The first entry whose flag is still 0 raises an error naming its root path, before the
		/// base class finishes.
		/// </summary>
		protected internal override void FinishDocument()
		{
			for (int i = 0; i < fields.Extensions.r(); i++)
			{
				if (fields.Extensions.Q(i) == 0)
					throw new PgpException(o, jH("Failed to encrypt data: Cannot find XMLElement: \"{0}\".", ((XPathEntry)base.XmlSource.GetItemAt(i)).GetRootPath()));
			}
			base.FinishDocument();
		}
		/// <summary>
		/// At log level 3, each raw text is also gathered in base.Algorithm for LogXml.
		/// </summary>
		protected internal override void WriteRawText(int kind, string text)
		{
			if (((PipeBase)this).a() != null && ((PipeBase)this).a().GetLogLevel() == 3)
				base.Algorithm.O(text);

			base.WriteRawText(kind, text);
		}
		/// <summary>
		/// These pairs hold the digest algorithm (SetCipherValue/PeekElement), the hash and MGF
		/// name (SetEncryptionMethod/GetEncryptionMethod) and the OAEP parameters
		/// (SetKeyName/FlushPending) used by StartEncryptedData.
		/// </summary>
		public void SetCipherValue(string value)
		{
			digestAlgorithm.i(value);
		}
		public string PeekElement()
		{
			return digestAlgorithm.Q();
		}
		public string GetEncryptionMethod()
		{
			return fields.AlgorithmName.Q();
		}
		public void SetEncryptionMethod(string value)
		{
			fields.AlgorithmName.i(value);
		}
		public string FlushPending()
		{
			return oaepParameters.Q();
		}
		public void SetKeyName(string value)
		{
			oaepParameters.i(value);
		}
	}
}

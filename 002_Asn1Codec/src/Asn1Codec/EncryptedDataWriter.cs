/*
 * Wraps selected XML elements, or the whole document, in EncryptedData markup while the document
 * streams through this writer. GenerateContent records the targets and key material, pushes the
 * target paths as a comma list and starts the output. Each event then reaches DispatchEvent: the
 * first matching event opens an EncryptedData start tag, events inside the region go to the
 * EncryptionWriter held in Owner, and the end tag is written once every path of the entry has
 * closed. The key is used as supplied or, when a recipient certificate is given, wrapped into an
 * EncryptedKey that is embedded or queued with its target path for a later insertion pass.
 * CloseOutput fails if any entry was never completed.
 */
namespace Asn1Codec
{
    using System;

	/// <summary>
    /// EncryptedData.
    /// </summary>
    internal sealed class EncryptedDataWriter : XmlSecurityHandler
	{
        /// <summary>
        /// Key supplied by the caller. It is used directly when non-empty; otherwise GenerateKey
        /// produces one, but only when a recipient certificate exists.
        /// </summary>
        private ByteBuffer4 symmetricKey;
        /// <summary>
        /// When set, the symmetric key is wrapped with RSA into an EncryptedKey element. When null,
        /// a non-empty symmetricKey is required or AppendEncryptedData throws 612.
        /// </summary>
        private CertificateHolder recipientCertificate;
        /// <summary>
        /// Caller's list, cleared in GenerateContent, that receives the target path of each queued
        /// EncryptedKey at the same position as its XML in keyState.keyStream.
        /// </summary>
        private StringList encryptedKeyPaths;
        /// <summary>
        /// Index into base.Output of the entry whose EncryptedData region is open. It is -1 when no
        /// region is open or when the whole document is the target.
        /// </summary>
        private int elementIndex;
        private EncryptedElement encryptedElement;
        /// <summary>
        /// Digest name for the RSA key wrap. SHA1 is used when it is empty.
        /// </summary>
        private ByteBuffer3 digestAlgorithm;
        /// <summary>
        /// OAEP parameter text, passed to the key wrap and written into the EncryptedKey only when
        /// non-empty.
        /// </summary>
        private ByteBuffer3 oaepParams;
        /// <summary>
        /// counter holds one 0/1 completion flag per entry, keyStream holds the queued EncryptedKey
        /// XML, and plainText holds the MGF digest name.
        /// </summary>
        private ProtocolSettings.CipherState keyState;

        public EncryptedDataWriter()
        {
            // Every buffer is created here because GenerateContent and the event handlers only
            // reset or fill them. Owner is the EncryptionWriter that receives the protected text.
            this.keyState = new ProtocolSettings.CipherState();
            this.keyState.counter = new StringList();
            this.keyState.plainText = new ByteBuffer3();
            this.encryptedElement = new EncryptedElement();
            this.digestAlgorithm = new ByteBuffer3();
            this.oaepParams = new ByteBuffer3();
            base.Label = new ByteBuffer3();
            base.Tag = new ByteBuffer3();
            base.Owner = new EncryptionWriter();
        }

        /// <summary>
        /// Generates secure XML content for EncryptedData construct.
        /// </summary>
        public void GenerateContent(XmlSecurityHandler generator, EntryList xmlElements, ByteBuffer4 keyBuffer, CertificateHolder recipientX509Cert, StringList encryptedKeys, StringList keyPaths)
        {
            this.ReportWarning("Starting to generate EncryptedData content.");
            this.ReportWarning(this.FormatWithOne("Output file path: {0}.", this.ThrowPendingErrors()));
          
            // These references are kept for the whole run because DispatchEvent and
            // AppendEncryptedData read them event by event. Both lists belong to the caller and
            // are filled in place.
            this.Parent = generator;
            base.Output = xmlElements;
            this.symmetricKey = keyBuffer;
            this.recipientCertificate = recipientX509Cert;
            this.encryptedKeyPaths = keyPaths;
            this.keyState.keyStream = encryptedKeys;
            // elementIndex -1 with IsFinal false means no region is open. Depth3 -1 matches
            // neither the 0 nor the 1 case in DispatchEvent.
            this.elementIndex = -1;
            this.IsFinal = false;
            this.Depth3 = -1;
            
            // One completion flag per entry, all set to 0 below. DispatchEvent sets a flag to 1
            // when its element closes, and CloseOutput rejects any flag still at 0.
            int index = base.Output.GetCount();
            this.keyState.counter.Clear();
            keyPaths.Clear();
            encryptedKeys.Clear();
            this.keyState.counter.Resize(index);
            this.Label.Reset();
            this.Tag.Reset();
            
            for (index = 0; index < this.keyState.counter.Count(); index++)
            {
                this.keyState.counter.Assign(index, 0);
            }
            
            // Entry paths are joined with commas so all targets are matched in one pass; for
            // example "/a" and "/b" give "/a,/b".
            ByteBuffer3 xPaths = new ByteBuffer3();
            
            for (index = 0; index < base.Output.GetCount(); index++)
            {
                EncryptionEntry entry = (EncryptionEntry)base.Output.PeekItem(index);
                
                if (xPaths.Length() > 0)
                {
                    xPaths.Append(",");
                }

                xPaths.Append(entry.GetPath());
            }
            
            // With no entries, the single path "/" targets the whole document. elementIndex then
            // stays -1 and the EncryptedData gets an empty Id.
            if (base.Output.GetCount() == 0)
            {
                xPaths.Append("/");
            }
            
            // The paths are pushed before the output calls below so that DispatchEvent can match
            // events against them.
            this.PushNamespaces(xPaths.GetString());
            ((NamespaceXmlWriter)this).SetMode(2);
            this.WriteSpan(0, 0);
            ((XmlOutputWriter)this).Flush2();
            this.WriteSpan(100, 0);
            
            this.ReportWarning("EncryptedData content generated.");
            this.TraceXMLContent();
		}

	    /// <summary>
        /// Trace XML content.
        /// </summary>
        private void TraceXMLContent()
        {
            // Tag holds only the raw text that WriteRaw collected at log level 3. It is reset
            // after printing so the next run starts empty.
            this.ReportError("EncryptedData XML:");
            this.ReportError(this.Tag.GetString());
            this.Tag.Reset();
        }

	    /// <summary>
        /// Find XML element index.
        /// </summary>
        private int FindXMLElementIndex(string element)
        {
            // An entry's path may itself be a comma list. The first entry that lists the name,
            // with CompareStrings returning 0, wins, so a name shared by two entries always maps
            // to the lower index. Returns -1 when no entry lists the name.
            for (int index = 0; index < base.Output.GetCount(); index++)
            {
                EncryptionEntry entry = (EncryptionEntry)base.Output.PeekItem(index);
                StringList XPaths = new StringList();

                this.ReadNodesFromXml(entry.GetPath(), ",", XPaths);
                
                for (int index2 = 0; index2 < XPaths.Count(); index2++)
                {
                    if (this.CompareStrings(XPaths.Get(index2), element) == 0)
                    {
                        return index;
                    }
                }
            }
            
            return -1;
        }

		/// <summary>
        /// Process event.
        /// </summary>
        protected internal override void DispatchEvent(int eventType, string currentXMLPath, string xmlPath, string attributeName, string text)
		{
			this.WriteLong(BufferHelper.GetUtf8Bytes(currentXMLPath).Length, 0);
			object xpathObject = this.GetWriter();
			
            int currentXMLElementIndex = -1;
			int xmlElementChildCount = 0;
			string currentXMLElement = null;
            // An event counts as matched only when the current writer is a NameMatchSet whose
            // GetIgnoreCase returns true. Only then is the entry looked up.
            bool matched = xpathObject is NameMatchSet && ((NameMatchSet)xpathObject).GetIgnoreCase();
            
			if (matched)
			{
				currentXMLElement = this.GetCurrentName2();
				
                currentXMLElementIndex = this.FindXMLElementIndex(currentXMLElement);
			}
			
			if (currentXMLElementIndex != -1)
			{
				EncryptionEntry XMLElement = (EncryptionEntry)base.Output.PeekItem(currentXMLElementIndex);
				// The entry's GetPosition value becomes Depth3. With 0, the matched element is
				// encrypted together with its own tags; with 1, its tags stay in plain text and
				// only what lies between them is encrypted.
				xmlElementChildCount = XMLElement.GetPosition();
			}
			
			bool resetForwardBuffer = false;
			
			// A type 1 event on a match opens a region. A further match while a region is open is
			// accepted only for the same entry, so regions of different entries cannot overlap or
			// nest.
			if (eventType == 1)
			{
				if (matched)
				{
					if (!this.IsFinal)
					{
						this.IsFinal = true;
						this.elementIndex = currentXMLElementIndex;
						this.Depth3 = xmlElementChildCount;
						
						// For Depth3 1, the element's own start event is forwarded first, so the
						// EncryptedData start tag written by AppendEncryptedData lands inside it.
						// resetForwardBuffer stops the same event from being forwarded again at
						// the end.
						if (this.Depth3 == 1)
						{
							base.DispatchEvent(eventType, currentXMLPath, xmlPath, attributeName, text);
							resetForwardBuffer = true;
						}

						this.ReportWarning(this.FormatWithOne("Current XML element matches encrypted data, XML element: {0}.", currentXMLElement));
						this.AppendEncryptedData();
					}
					else
					{
						if (this.elementIndex != currentXMLElementIndex)
						{
							throw new OpmlException(XmlAlgorithmMapper.ResultCode610, "Invalid encrypted data.");
						}
					}
				}
			}
			
			bool encryptText = false;
			
			// Inside a region with Depth3 0, every event is encrypted. With Depth3 1, only the
			// matched element's own type 1 and 2 events are left out. An encrypted event is not
			// forwarded; its currentXMLPath string is what goes to the cipher.
			if (this.IsFinal)
			{
				if (this.Depth3 == 0)
				{
					encryptText = true;
				}
				else if (this.Depth3 == 1)
				{
					encryptText = !matched || eventType != 1 && eventType != 2;
				}
				
				if (encryptText)
				{
					this.EncryptText(currentXMLPath);
				}
			}

			// Each matched type 2 event appends the element name to Label. Once
			// IsTextEncryptionResolved sees every path of the entry closed, the entry's flag is
			// set, the end tag is written and the region closes. For Depth3 1 this happens before
			// the element's own end event is forwarded below, which keeps the end tag inside the
			// element.
			if (eventType == 2)
			{
				if (matched)
				{
					if (this.Label.Length() > 0)
					{
						this.Label.Append(",");
					}

					this.Label.Append(currentXMLElement);
					
					if (this.IsTextEncryptionResolved())
					{
						this.Label.Reset();

						if (this.elementIndex != -1)
						{
							this.keyState.counter.Assign(this.elementIndex, 1);
						}

						this.FinishEncryptedElement();
						this.ReportWarning(this.FormatWithOne("XML element \"{0}\" encrypted data generated.", currentXMLElement));
						
						this.elementIndex = -1;
						this.IsFinal = false;
					}
				}
			}
			
			// Events not consumed above, including everything outside a region, pass through
			// unchanged.
			if (!resetForwardBuffer && !encryptText)
			{
				base.DispatchEvent(eventType, currentXMLPath, xmlPath, attributeName, text);
			}
		}

	    /// <summary>
        /// Generate Key.
        /// </summary>
        private void GenerateKey(string algorithm, ByteBuffer4 keyBuffer)
		{
			// The key size in bits is chosen by name prefix, first match wins, and any other name
			// gets 256. The size is then converted to bytes; for example, Aes192Name gives 192 / 8
			// = 24. That count is appended through SignatureCryptoHelper.AppendInt into keyBuffer
			// after the buffer is cleared.
			int keySize = 0;

			if (XmlAlgorithmMapper.StartsWithText(algorithm, TripleDesName))
			{
				keySize = 192;
			}
			else if (XmlAlgorithmMapper.StartsWithText(algorithm, Aes128Name))
			{
				keySize = 128;
			}
			else if (XmlAlgorithmMapper.StartsWithText(algorithm, DesName))
			{
				keySize = 64;
			}
			else if (XmlAlgorithmMapper.StartsWithText(algorithm, Aes192Name))
			{
				keySize = 192;
			}
			else 
			{
				keySize = 256;
			}
			
			keySize /= 8;
			
			ByteBuffer3 buffer = new ByteBuffer3();
			keyBuffer.Reset();
			SignatureCryptoHelper.AppendInt(buffer, keySize);
			keyBuffer.Append(buffer.GetBytes(), buffer.Length());
		}

		/// <summary>
        /// Append encrypted data.
        /// </summary>
        private void AppendEncryptedData()
        {
            EncryptionEntry currentXMLElement = null; 
            
            // The key XPath is read and then cleared, so it is not used again for a later element.
            string keyXPath = this.Parent.GetPath();
            this.Parent.SetPath("");
            
            // currentXMLElement stays null in the whole-document case, so every later use of it is
            // guarded by elementIndex.
            if (this.elementIndex != -1)
            {
                currentXMLElement = (EncryptionEntry)base.Output.PeekItem(this.elementIndex);
            }
            
            // The algorithm name comes from the generator. It selects the generated key size, the
            // algorithm URI and the cipher used in Owner.
            string algorithm = this.Parent.GetName();
            ByteBuffer3 encryptedKeyContent = new ByteBuffer3();
            // The shared encryptedElement is reset so that fields from an earlier region do not
            // carry into this one.
            this.encryptedElement.ResetDocument();

            if (this.elementIndex == -1)
            {
                this.encryptedElement.ElementId.Assign("");
            }
            else
            {
                this.encryptedElement.ElementId.Assign(currentXMLElement.GetName());
                this.encryptedElement.MimeType.Assign(currentXMLElement.GetNamespace());
            }

            ByteBuffer4 summetricKey = null;
            ByteBuffer4 generatedKey = new ByteBuffer4();
            
            // A supplied key always wins. A key is generated only when none was supplied and a
            // certificate exists; with neither, the else branch below throws 612.
            if (this.symmetricKey.GetLength() > 0)
            {
                summetricKey = this.symmetricKey;
            }
            else if (this.recipientCertificate != null)
            {
                this.ReportWarning("SymmetricKey is empty, generating SymmetricKey using random bytes.");
                this.GenerateKey(algorithm, generatedKey);
                summetricKey = generatedKey;
            }

			if (this.recipientCertificate != null)
			{
                this.ReportWarning("Starting to encrypt SymmetricKey using RecipientCert.");
                this.ReportWarning(this.FormatWithOne("Algorithm: RSA. Using OAEP: ", this.Parent.GetFlag() ? "True" : "False"));
                
                ByteBuffer3 cipherValue = new ByteBuffer3();
                CmsProcessor encryptor = new CmsProcessor(null, new object());
                
                encryptor.SetRecipientCertificate(this.recipientCertificate);
                encryptor.SetUseOaep(this.Parent.GetFlag());
                encryptor.SetContent(summetricKey.GetBytes());
                
				// The MGF digest name in keyState.plainText goes to SetHashAlgorithm. The
				// digestAlgorithm name goes through GetDigestKind to SetEncoding. Both default to
				// SHA1 when empty.
				if (this.keyState.plainText.Length() > 0)
				{
				    encryptor.SetHashAlgorithm(this.keyState.plainText.GetString());
				}
				else
				{
				    encryptor.SetHashAlgorithm("SHA1");
				}
				
				if (this.digestAlgorithm.Length() > 0)
				{
				    encryptor.SetEncoding(this.GetDigestKind(this.digestAlgorithm.GetString()));
				}
				else
				{
				    encryptor.SetEncoding(this.GetDigestKind("SHA1"));
				}
				
				if (this.oaepParams.Length() > 0)
				{
				    encryptor.SetOaepParams(this.oaepParams.GetString());
				}
				
				encryptor.Decrypt();
                
                ByteBuffer4 encoder = new ByteBuffer4();
				encoder.Append(encryptor.GetError());
				// The wrapped key bytes are Base64-encoded to become the EncryptedKey's
				// CipherValue text.
				cipherValue.Assign(BufferHelper.GetString(BufferHelper.Base64Encode(encoder.GetBytes(), false)));
				
				this.ReportWarning("SymmetricKey encrypted.");
                this.ReportError(this.FormatWithOne("Cipher value: ", cipherValue.GetString()));
				
                // A separate EncryptedElement builds the EncryptedKey. The generator flag selects
                // the RSA-OAEP-MGF1P or RSA PKCS#1 URI, and the element gets an optional KeyName
                // and a DataReference to the entry name.
                EncryptedElement writer = new EncryptedElement();
				
                writer.IsEncryptedData = true;
                
				if (CountChars(this.Parent.GetMimeType()) > 0)
				{
					writer.KeyInfo.KeyName.Assign(this.Parent.GetMimeType());
				}
				
				if (this.elementIndex != -1 && CountChars(currentXMLElement.GetName()) > 0)
				{
					writer.DataReferences.Add(currentXMLElement.GetName());
				}
				
				writer.EncryptionAlgorithm.Assign(this.Parent.GetFlag() ? RsaOaepMgf1pUri : RsaPkcs1Uri);
				
				// Digest, MGF and OAEP parameter elements are written only when their settings
				// were given, even though the wrap itself falls back to SHA1.
				if (this.digestAlgorithm.Length() > 0)
				{
					ByteBuffer3 digestBuffer = new ByteBuffer3();
					this.MapDigestNameToUri(this.digestAlgorithm.GetString(), digestBuffer);
					writer.DigestAlgorithm.Assign(digestBuffer.GetString());
				}
				
				if (this.keyState.plainText.Length() > 0)
				{
					ByteBuffer3 mgfBuffer = new ByteBuffer3();
					XmlAlgorithmMapper.MapDigestNameToMgf1Uri(this.keyState.plainText.GetString(), mgfBuffer);
					writer.MaskGenerationFunction.Assign(mgfBuffer.GetString());
				}

				if (this.oaepParams.Length() > 0)
				{
					ByteBuffer3 oaepBuffer = new ByteBuffer3();
					SignatureCryptoHelper.AppendEncodedString(this.oaepParams.GetString(), oaepBuffer);
					writer.OaepParams.Reset();
					writer.OaepParams.AppendBytes(oaepBuffer.GetBytes(), oaepBuffer.Length());
				}
				
				writer.CipherValue.Assign(cipherValue.GetString());
				
                writer.WriteTo(encryptedKeyContent);
                
                this.ReportWarning("EncryptedKey element generated.");
                this.ReportError(this.FormatWithOne("EncryptedKey element: ", encryptedKeyContent.GetString()));
				
				// Without a key path, the EncryptedKey goes into this EncryptedData's KeyInfo.
				// With a key path, the XML and the path are queued at the same position in the two
				// lists for the later insertion pass.
				if (CountChars(keyXPath) == 0)
				{
					this.encryptedElement.KeyInfo.ExtraXml.Assign(encryptedKeyContent.GetString());
				}
				else
				{
					this.keyState.keyStream.Add(encryptedKeyContent.GetString());
					this.encryptedKeyPaths.Add(keyXPath);
				}
		    }
		    else
		    {
                // Without a certificate, the supplied key is used as is, and only its name, if
                // there is one, goes into KeyInfo.
                if (this.symmetricKey.GetLength() == 0)
                {
                    throw new OpmlException(612, "SymmetricKey or RecipientCert must be set.");
                }
                
                summetricKey = this.symmetricKey;
				
				if (CountChars(this.Parent.GetMimeType()) > 0)
				{
					this.encryptedElement.KeyInfo.KeyName.Assign(this.Parent.GetMimeType());
				}
			}
			
			// The Type URI is chosen from Depth3. The start tag is written before Owner is
			// initialized, so the cipher's first output follows the opening markup.
			this.MapEncryptionNameToUri(algorithm, this.encryptedElement.EncryptionAlgorithm);
			this.WriteElementKindUri(this.Depth3, this.encryptedElement.ElementType);
            
            this.encryptedElement.IsEncryptedData = false;
            ByteBuffer3 buffer = new ByteBuffer3();
            this.encryptedElement.WriteStartTag(buffer);
            this.WriteRaw(0, buffer.GetString());
            
            // From here on, Owner holds the cipher state that EncryptText feeds and
            // FinishEncryptedElement flushes.
            this.Owner.Initialize(this, summetricKey, algorithm);
		}

		/// <summary>
        /// Encrypt text event.
        /// </summary>
        private void EncryptText(string data)
        {
            // Each event string goes to the owner as a non-final chunk. Output appears only as
            // whole Base64 groups, as described in EncryptionWriter.Encrypt.
            this.Owner.TryCleanupFile(data);
        }

	    /// <summary>
        /// Finishes encryption and writes the closing tag.
        /// </summary>
        private void FinishEncryptedElement()
        {
            ByteBuffer3 buffer = new ByteBuffer3();
            // The owner's finishing call flushes the last cipher output and any pending bytes
            // before the end tag is written, so no cipher text follows the closing markup.
            this.Owner.IsPreserveWhitespace();
            
            this.encryptedElement.WriteEndTag(buffer);
            this.WriteRaw(0, buffer.GetString());
		}

		/// <summary>
        /// Is text encryption resolved. Returns true if encryption is resolved.
        /// </summary>
        private bool IsTextEncryptionResolved()
        {
            // A region for the whole document, or one with no tracked entry, closes on its first
            // matched end event.
            if (this.Label.c("/") || this.elementIndex == -1)
            {
                return true;
            }
            
            StringList encryptTextChildIndex = new StringList();
            StringList encryptedDataChildIndex = new StringList();
            StringList whitespaceCharIndex = new StringList();
            
            EncryptionEntry XMLElement = (EncryptionEntry)base.Output.PeekItem(this.elementIndex);
            
            this.ReadNodesFromXml(this.Label.GetString(), ",", encryptTextChildIndex);
            this.ReadNodesFromXml(XMLElement.GetPath(), ",", encryptedDataChildIndex);
            
            // Entry path and Label are compared as sets of names: the counts must be equal and
            // every entry path must occur in Label. For example, with entry "/a,/b", after "/a"
            // closes Label has one name against two and the result is false; after "/b" closes,
            // both are marked and the result is true.
            if (encryptedDataChildIndex.Count() != encryptTextChildIndex.Count())
            {
                return false;
            }

            // whitespaceCharIndex holds one 0/1 mark per entry path, set to 1 when Label contains
            // that path.
            whitespaceCharIndex.Resize(encryptedDataChildIndex.Count());

            int j = 0;
            
            for (j = 0; j < whitespaceCharIndex.Count(); j++)
            {
                whitespaceCharIndex.Assign(j, 0);
            }
            
            for (j = 0; j < encryptTextChildIndex.Count(); j++)
            {
                int index = encryptedDataChildIndex.Find(encryptTextChildIndex.Get(j));

                if (index != -1)
                {
                    whitespaceCharIndex.Assign(index, 1);
                }
            }
            
            for (j = 0; j < whitespaceCharIndex.Count(); j++)
            {
                if (whitespaceCharIndex.GetInt(j) == 0)
                {
                    return false;
                }
            }
            
            return true;
        }

		/// <summary>
        /// Verify that all XML elements are matched.
        /// </summary>
        protected internal override void CloseOutput()
		{
			// A flag still at 0 means the entry's element never appeared or never finished. The
			// whole operation then fails with 610, naming the entry's path, before the base output
			// is closed.
			for (int i = 0; i < this.keyState.counter.Count(); i++)
			{
				if (this.keyState.counter.GetInt(i) == 0)
				{
					EncryptionEntry XMLElement = (EncryptionEntry)base.Output.PeekItem(i);
					throw new OpmlException(XmlAlgorithmMapper.ResultCode610, this.FormatWithOne("Failed to encrypt data: Cannot find XMLElement: \"{0}\".", XMLElement.GetPath()));
				}
			}

			base.CloseOutput();
		}

		/// <summary>
        /// Send forward data to forward processor.
        /// </summary>
        protected internal override void WriteRaw(int pos, string prefix)
		{
			// At log level 3, a copy of every raw string is kept in Tag for TraceXMLContent. The
			// text is always forwarded either way.
			if (((XmlAlgorithmMapper)this).GetWriter() != null && ((XmlAlgorithmMapper)this).GetWriter().GetLogLevel() == 3)
			{
				this.Tag.Append(prefix);
			}
			
            base.WriteRaw(pos, prefix);
		}

        /// <summary>
        /// Set digest algorithm.
        /// </summary>
        public void SetDigestAlgorithm(string digestAlgorithm)
        {
            // Read by AppendEncryptedData during GenerateContent, so it must be set before that
            // call to take effect.
            this.digestAlgorithm.Assign(digestAlgorithm);
        }
        
        /// <summary>
        /// Get digest algorithm.
        /// </summary>
        public new string GetIndentLevel()
        {
            return this.digestAlgorithm.GetString();
        }
        
        /// <summary>
        /// Get MGF digest algorithm.
        /// </summary>
        public new string GetNameSegment()
        {
            // The MGF digest name is stored in keyState.plainText, not in a field of its own.
            return this.keyState.plainText.GetString();
        }
        
        /// <summary>
        /// Set MGF digest algorithm.
        /// </summary>
        public new void SetNamespaceUri(string mgfAlgorithm)
        {
            this.keyState.plainText.Assign(mgfAlgorithm);
        }
        
        /// <summary>
        /// Get OAEP params.
        /// </summary>
        public new string GetTimeout2()
        {
            return this.oaepParams.GetString();
        }
        
        /// <summary>
        /// Set OAEP params.
        /// </summary>
        public new void ParseNumber(string oaep)
        {
            // OAEP parameter text, used only when non-empty.
            this.oaepParams.Assign(oaep);
        }
	}
}

/*
 * Runs a second pass over output to place the queued EncryptedKey elements at their target paths.
 * InsertEncryptedKeys joins and pushes those paths, then starts the output. DispatchEvent forwards
 * each event and then, at a matching type 2 event, writes the EncryptedKey whose position in the
 * key list equals the position of its path. All raw text goes to the generator's WriteRaw, and
 * closing this writer also closes the generator.
 */
namespace Asn1Codec
{
    using System;

	/// <summary>
	/// Writer class that supports inserting EncryptedKey element.
	/// </summary>
	internal sealed partial class EncryptedKeyInserter : NamespaceXmlWriter
	{
        private XmlSecurityHandler m_Generator;
        private StringList m_EncryptedKeys;
        private StringList m_EncryptedKeyXPaths;
        /// <summary>
        /// Collects raw output at log level 3 for tracing. It is reset at the start of each run and
        /// after printing.
        /// </summary>
        private ByteBuffer3 m_EncryptedKeyContent = new ByteBuffer3();

        /// <summary>
        /// Constructor.
        /// </summary>
        public EncryptedKeyInserter() : base(null, new object())
        {
        }
        
        /// <summary>
        /// Insert EncryptedKeys.
        /// </summary>
        public void InsertEncryptedKeys(XmlSecurityHandler generator, StringList encryptedKeys, StringList encryptedKeyXPaths)
        {
            this.m_Generator = generator;
            this.m_EncryptedKeys = encryptedKeys;
            this.m_EncryptedKeyXPaths = encryptedKeyXPaths;
            
            ByteBuffer3 xPaths = new ByteBuffer3();
            
            // Paths are joined with commas; for example "/a" and "/b" give "/a,/b".
            for (int index = 0; index < this.m_EncryptedKeyXPaths.Count(); index++)
            {
                if (xPaths.Length() > 0)
                {
                    xPaths.Append(",");
                }

                xPaths.Append(this.m_EncryptedKeyXPaths.Get(index));
            }

            PushNamespaces(xPaths.GetString());
            SetMode(2);

            m_EncryptedKeyContent.Reset();
            
            this.ReportWarning(this.FormatWithOne("Starting to insert EncryptedKeys. XPaths: {0}.", xPaths.GetString()));
            
            this.WriteSpan(0, 0);
            ((XmlOutputWriter)this).Flush2();
            this.WriteSpan(100, 0);
            
            this.ReportWarning("EncryptedData generated.");
            
            TraceXMLContent();
        }       
        
        /// <summary>
        /// Trace XML content.
        /// </summary>
        private void TraceXMLContent()
        {
            this.ReportError("Encrypted XML with encrypted keys:");
            this.ReportError(m_EncryptedKeyContent.GetString());
            m_EncryptedKeyContent.Reset();
        }
        
        /// <summary>
        /// Process event.
        /// </summary>
        protected internal override void DispatchEvent(int eventType, string currentXMLPath, string xmlPath, string attributeName, string text)
        {
            this.WriteLong(BufferHelper.GetUtf8Bytes(currentXMLPath).Length, 0);
            // The event is forwarded first, so an inserted key always follows the event's own
            // output.
            base.DispatchEvent(eventType, currentXMLPath, xmlPath, attributeName, text);
           
            // A "/" target takes precedence over all others. Keys are then written only at type 2
            // events where GetPosition returns 1, and no other targets are inserted.
            if (this.m_EncryptedKeyXPaths.Find("/") != -1)
            {
                if (eventType == 2 && this.GetPosition() == 1)
                {
                    string encryptedKey = this.m_EncryptedKeys.Get(this.m_EncryptedKeyXPaths.Find("/"));
                    this.ReportWarning(this.FormatWithOne("Inserting EncryptedKey at XPath \"/\", content: {0}.", encryptedKey));
                    
                    this.WriteRaw(0, encryptedKey);
                }
            }
            else
            {
                if (eventType == 2)
                {
                    object xpathObject = base.GetWriter();

                    // A key is written only when the current writer reports a match. The key is
                    // looked up by the position of the current name in the path list.
                    if ((xpathObject as NameMatchSet).GetIgnoreCase())
                    {
                        string encryptedKey = this.m_EncryptedKeys.Get(this.m_EncryptedKeyXPaths.Find(this.GetCurrentName2()));
                        this.ReportWarning(this.FormatWithTwo("Inserting EncryptedKey at XPath \"{0}\", content: {1}.", this.GetCurrentName2(), encryptedKey));
                        
                        this.WriteRaw(0, encryptedKey);
                    }
                }
            }
        }

        /// <summary>
        /// Closes the output of this writer and of the generator.
        /// </summary>
        protected internal override void CloseOutput()
        {
            base.CloseOutput();
            // The generator receives the inserted output, so it is closed after this writer.
            this.m_Generator.CloseOutput();
        }

        /// <summary>
        /// Send forward data to forward processor.
        /// </summary>
        protected internal override void WriteRaw(int pos, string prefix)
        {
            if (((XmlAlgorithmMapper)this).GetWriter() != null && ((XmlAlgorithmMapper)this).GetWriter().GetLogLevel() == 3)
            {
                this.m_EncryptedKeyContent.Append(prefix);
            }
            
            // Raw text bypasses this writer's own output and goes straight to the generator.
            this.m_Generator.WriteRaw(pos, prefix);
        }
	}
}

/*
 * Reads a KeyInfo element from XML into text fields, can load the certificate it carries, and
 * writes the fields back out as a KeyInfo element. parse loads the XML into the given navigator
 * and fills the buffers using paths built from element_path, and writeXml builds its output from
 * those same buffers. writeXml emits keyinfo_raw verbatim when it is set and builds the element
 * from the other buffers only when it is empty. Reset empties the parsed fields and clears
 * m_parse_success, which parse sets true only after a certificate decodes.
 */
using System;
using System.Text;

namespace WelviVel.XmlToolkit
{
	internal sealed class XmlKeyInfoParser : XmlComponentBase
	{
		/// <summary>
		/// Set true only when parse is given a certificate object and decoding into it succeeds; no
		/// other path sets it true.
		/// </summary>
		public bool m_parse_success;
		public TextBuffer m_keyinfo_iD = new TextBuffer();
		public TextBuffer keyinfo_keyname = new TextBuffer();
		public TextBuffer keyinfo_keyvalue = new TextBuffer();
		public TextBuffer m_keyinfo_x509data = new TextBuffer();
		public TextBuffer m_keyinfo_retrieval_type = new TextBuffer();
		public TextBuffer m_keyinfo_retrieval_uri = new TextBuffer();
		/// <summary>
		/// Comma-joined transform names, each passed through MapTransform; writeXml splits this
		/// text on commas again.
		/// </summary>
		public TextBuffer m_keyinfo_retrieval_transform = new TextBuffer();
		/// <summary>
		/// When non-empty, writeXml emits this text verbatim and ignores every other field.
		/// </summary>
		public TextBuffer keyinfo_raw = new TextBuffer();
		/// <summary>
		/// parse never fills this; writeXml appends it verbatim after the X509Data content.
		/// </summary>
		public TextBuffer m_keyinfo_xData = new TextBuffer();
		public StringList m_keyinfo_certificates = new StringList();

		public XmlKeyInfoParser()
		{
			Reset();
		}

		public override void Reset()
		{
			m_keyinfo_iD.Clear();
			keyinfo_keyname.Clear();
			keyinfo_keyvalue.Clear();
			m_keyinfo_x509data.Clear();
			m_keyinfo_retrieval_type.Clear();
			m_keyinfo_retrieval_uri.Clear();
			m_keyinfo_retrieval_transform.Clear();
			keyinfo_raw.Clear();
			m_keyinfo_certificates.Clear();
			m_parse_success = false;
		}

		public void parse(XmlTransform validator, XmlNavigator nav, String keyinfo_xml, String element_path, CertificateInfo cert, bool cert_required)
	   {
			WriteLog("Parsing KeyInfo element:");
			WriteLog(keyinfo_xml);
			nav.SetRelaxedPaths(true);
			nav.Load(keyinfo_xml);
			String keyinfo_xData_path;
			int i;
			int keyinfo_retrieval_transform_count;
			// PGPData is rejected with error 602 before any field is read, so the buffers keep
			// their earlier values.
			if(nav.Exists(Format("{0}{1}", element_path, "/KeyInfo/PGPData")))
			throw new XmlToolkitException(602, "PGPData format is not supported.");

			ReadAttribute(nav, Format("{0}{1}", element_path, "/KeyInfo"), "id", m_keyinfo_iD);
			ReadText(nav, Format("{0}{1}", element_path, "/KeyInfo/KeyName"), keyinfo_keyname);
			ReadAttribute(nav, Format("{0}{1}", element_path, "/KeyInfo/RetrievalMethod"), "URI", m_keyinfo_retrieval_uri);
			ReadAttribute(nav, Format("{0}{1}", element_path, "/KeyInfo/RetrievalMethod"), "Type", m_keyinfo_retrieval_type);
			ReadXml(nav, Format("{0}{1}", element_path, "/KeyInfo/X509Data"), m_keyinfo_x509data);
			ReadXml(nav, Format("{0}{1}", element_path, "/KeyInfo/KeyValue"), keyinfo_keyvalue);
			// The content read from X509Data is wrapped in an X509Data element, so that whole
			// element is what gets stored, decoded and written back.
			if(m_keyinfo_x509data.Length() > 0)
			m_keyinfo_x509data.Set(Format("<X509Data>{0}</X509Data>", m_keyinfo_x509data.GetString()));
			m_keyinfo_certificates.Clear();
			keyinfo_xData_path = Format("{0}{1}", element_path, "/KeyInfo/X509Data/X509Certificate");
			// Certificates are read by 1-based index until the first missing one: with two
			// X509Certificate nodes, [1] and [2] are added and the lookup of [3] ends the loop.
			if(nav.Exists(keyinfo_xData_path))
			{
				i = 1;
				keyinfo_xData_path = Format("{0}{1}[{2}]", element_path, "/KeyInfo/X509Data/X509Certificate", i);
				while(nav.Exists(keyinfo_xData_path))
				{
					nav.Select(keyinfo_xData_path);
					m_keyinfo_certificates.Add(nav.GetNodeText());
					i++;
					keyinfo_xData_path = Format("{0}{1}[{2}]", element_path, "/KeyInfo/X509Data/X509Certificate", i);
				}
			}
			// Stays -1 when there is no Transforms element, so the loop below doesn't run; a
			// Transforms element with no children gives 0 with the same effect.
			keyinfo_retrieval_transform_count = -1;
			if(nav.Exists(Format("{0}{1}", element_path, "/KeyInfo/RetrievalMethod/Transforms")))
			{
				nav.Select(Format("{0}{1}", element_path, "/KeyInfo/RetrievalMethod/Transforms"));
				keyinfo_retrieval_transform_count = nav.GetChildCount();
			}

			TextBuffer transform_path = new TextBuffer();
			transform_path.Set(Format("{0}{1}", element_path, "/KeyInfo/RetrievalMethod/Transforms"));
			int transform_path_length = transform_path.Length();
			int count = 0;
			while(count < keyinfo_retrieval_transform_count) 
			{
				// The path is cut back to the Transforms base each time before the 1-based child
				// step is appended, giving ".../Transforms/[1]", then ".../Transforms/[2]".
				transform_path.SetLength(transform_path_length);
				transform_path.Append(Format("/[{0}]", count + 1));
				nav.Select(transform_path.GetString());
				
				String transformname = nav.GetAttribute("Algorithm");
				TextBuffer transformST = new TextBuffer();
				MapTransform(transformname, transformST);
				
				// A comma goes before every name except the first, and names are appended to
				// whatever the buffer already holds.
				if (m_keyinfo_retrieval_transform.Length() > 0)
				m_keyinfo_retrieval_transform.Append(",");
				
				m_keyinfo_retrieval_transform.Append(transformST.GetString());
				
				count++;
			}

			// Certificate loading runs only when a certificate object is passed; otherwise
			// m_parse_success keeps its current value.
			if(cert != null)
			{
				if(m_keyinfo_x509data.Length() > 0 || keyinfo_keyvalue.Length() > 0) 
				{
					TextBuffer certStr = new TextBuffer();

					// X509Data takes precedence over KeyValue when both are present.
					if(m_keyinfo_x509data.Length() > 0)
					certStr.Append(m_keyinfo_x509data.GetString());
				
					else certStr.Append(keyinfo_keyvalue.GetString());
					try 
					{
						cert.SetEncoded(EncodingUtil.Decode(certStr.GetString()));
						cert.SetStoreType(17);
						cert.SetSubject("*");
					} catch (Exception e) 
					{
						if(validator != null)
						validator.ReportError(611, "Failed to parse certificate: " + XmlToolkitException.GetMessage(e));
						m_parse_success = false;
						return;
					}
					m_parse_success = true;
				} else 
				{
					// Having neither X509Data nor KeyValue counts as a failure only when a
					// certificate is required; otherwise the flag is left unchanged.
					if(cert_required) 
					{
						if(validator != null)
						validator.ReportError(611, "Failed to parse certificate: KeyInfo does not contain X509Data or KeyValue.");
						m_parse_success = false;
					}
				}
			}
		}

		public void writeXml(TextBuffer doc, bool clear_flag)
	   {
			TextBuffer strrs_sbuf2;
			TextBuffer strrs_sbuf1;
			TextBuffer strrs_sbuf0;
			int i;
			TextBuffer strarr_transform;
			// When raw text is set, clear_flag decides whether it is dropped after being written,
			// so that a later call builds from the fields.
			if(keyinfo_raw.Length() > 0)
			{
				doc.AppendBuffer(keyinfo_raw);
				if(clear_flag == true)
				keyinfo_raw.Clear();
			} else {
				strrs_sbuf2 = new TextBuffer();
				strrs_sbuf1 = new TextBuffer();
				strrs_sbuf0 = new TextBuffer();
				// With an Id, the opening tag goes into the body buffer; without one, it goes into
				// a separate prefix buffer. The element is appended only when the body is
				// non-empty, so a KeyInfo with neither Id nor children writes nothing.
				if(m_keyinfo_iD.Length() > 0)
					strrs_sbuf0.Append(Format("<KeyInfo xmlns=\"{0}\" Id=\"{1}\">", "http://www.w3.org/2000/09/xmldsig#", m_keyinfo_iD.GetString()));
				else
					strrs_sbuf2.Append(Format("<KeyInfo xmlns=\"{0}\">", "http://www.w3.org/2000/09/xmldsig#"));
				if(keyinfo_keyname.Length() > 0)
					strrs_sbuf0.Append(Format("<KeyName>{0}</KeyName>", keyinfo_keyname.GetString()));
				if(keyinfo_keyvalue.Length() > 0)
					strrs_sbuf0.Append(Format("<KeyValue>{0}</KeyValue>", keyinfo_keyvalue.GetString()));
				// RetrievalMethod is emitted when any of its three parts is set. It gets a
				// Transforms child only when transform names are stored, and is self-closed
				// otherwise.
				if(m_keyinfo_retrieval_uri.Length() > 0 || m_keyinfo_retrieval_type.Length() > 0 || m_keyinfo_retrieval_transform.Length() > 0)
				{
					strrs_sbuf0.Append("<RetrievalMethod");
					if(m_keyinfo_retrieval_uri.Length() > 0)
						strrs_sbuf0.Append(Format(" URI=\"{0}\"", m_keyinfo_retrieval_uri.GetString()));
					if(m_keyinfo_retrieval_type.Length() > 0)
						strrs_sbuf0.Append(Format(" Type=\"{0}\"", m_keyinfo_retrieval_type.GetString()));
					if(m_keyinfo_retrieval_transform.Length() > 0)
					{
						strrs_sbuf0.Append(">");
						StringList transformArray2 = new StringList();
						Tokenize(m_keyinfo_retrieval_transform.GetString(), ",", transformArray2);
						if(transformArray2.Size() > 0)
						{
							strrs_sbuf0.Append("<Transforms>");
							for(i = 0;i < transformArray2.Size();i++)
							{
								strarr_transform = new TextBuffer();
								// Each stored name is passed through MapTransform again before
								// being written as an Algorithm attribute.
								MapTransform(transformArray2.Get(i), strarr_transform);
								strrs_sbuf0.Append(Format("<Transform Algorithm=\"{0}\"></Transform>", strarr_transform.GetString()));
							}
							strrs_sbuf0.Append("</Transforms>");
						}
						strrs_sbuf0.Append("</RetrievalMethod>");
					} else {
						strrs_sbuf0.Append("/>");
					}
				}
				if(m_keyinfo_x509data.Length() > 0)
					strrs_sbuf0.Append(m_keyinfo_x509data.GetString());
				if(m_keyinfo_xData.Length() > 0)
					strrs_sbuf0.Append(m_keyinfo_xData.GetString());
				strrs_sbuf1.Append("</KeyInfo>");
				if(strrs_sbuf0.Length() > 0)
				{
					doc.Append(strrs_sbuf2.GetString());
					doc.Append(strrs_sbuf0.GetString());
					doc.Append(strrs_sbuf1.GetString());
				}
			}
		}
	}
}

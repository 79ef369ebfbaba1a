/*
 * Holds the parts of an XML-DSig KeyInfo element as text buffers and converts between them and
 * XML. ParseKeyInfo loads the parser with the KeyInfo XML and fills the buffers through XPath
 * queries under a caller-given prefix. When it is given a certificate holder, it also loads the
 * key data into that holder and records the result in IsParsed. BuildKeyInfo writes the buffers
 * back out as a KeyInfo element, unless PendingXml holds ready-made XML, which it writes instead.
 * ResetDocument empties every buffer and sets IsParsed to false.
 */
namespace Asn1Codec
{
	internal sealed partial class KeyInfoBuilder : XmlAlgorithmMapper
	{
		//true if the certificate of the key_info could be loaded
		public bool IsParsed;
		//id of the key_info
		public ByteBuffer3 KeyInfoId = new ByteBuffer3();
		//the name of the key of this key_info
		public ByteBuffer3 KeyName = new ByteBuffer3();
		//the KeyValue data
		public ByteBuffer3 KeyValueXml = new ByteBuffer3();
		//the X509Data data
		public ByteBuffer3 X509Data = new ByteBuffer3();
		//the type of the retrieval method
		public ByteBuffer3 RetrievalType = new ByteBuffer3();
		//the URI of the retrieval method
		public ByteBuffer3 RetrievalUri = new ByteBuffer3();
		//the transforms
		public ByteBuffer3 TransformAlgorithms = new ByteBuffer3();
		//the key_info string
		public ByteBuffer3 PendingXml = new ByteBuffer3();
		//the extra data
		public ByteBuffer3 ExtraXml = new ByteBuffer3();
		//the certificates of this key info
		public StringList CertificateList = new StringList();
		public KeyInfoBuilder ()
		{
			this.ResetDocument();
		}
		
		public override void ResetDocument()
		{
			//initialize all the members
			this.KeyInfoId.Clear();
			KeyName.Clear();
			KeyValueXml.Clear();
			X509Data.Clear();
			RetrievalType.Clear();
			this.RetrievalUri.Clear();
			TransformAlgorithms.Clear();
			this.PendingXml.Clear();
			this.ExtraXml.Clear();
			CertificateList.Clear();
			IsParsed = false;
		}
		
		/// <summary>
		/// ac receives error reports and may be null; ad is the parser; af is the KeyInfo XML; aj
		/// is the XPath prefix put before every path; an is the holder that gets the certificate,
		/// and null skips that step; ap decides whether missing key data counts as a failure.
		/// </summary>
		public void ParseKeyInfo (XmlTransform ac, XmlParser ad, string af, string aj, CertificateHolder an, bool ap)
		{
			//get attributes from the XML data
			this.ReportWarning("Parsing KeyInfo element:");
			this.ReportWarning(af);
			ad.SetBuildDom(true);
			ad.WriteText(af);
			System.IComparable @as;
			int at, av;
			System.Object aw;
			int ax;
			System.IEquatable<string> az;
			System.Object bc, bd;
			// A PGPData child makes the whole parse fail with code 602 before any field is filled.
			if (ad.HasXPathMatch(FormatWithTwo("{0}{1}", aj, "/KeyInfo/PGPData"))) 
			{
				throw new OpmlException(602, "PGPData format is not supported.");
			}
			this.CopyOptionalString(ad, FormatWithTwo("{0}{1}", aj, "/KeyInfo"), "id", this.KeyInfoId);
			CopyOptionalText(ad, FormatWithTwo("{0}{1}", aj, "/KeyInfo/KeyName"), this.KeyName);
			this.CopyOptionalString(ad, FormatWithTwo("{0}{1}", aj, "/KeyInfo/RetrievalMethod"), "URI", this.RetrievalUri);
			this.CopyOptionalString(ad, FormatWithTwo("{0}{1}", aj, "/KeyInfo/RetrievalMethod"), "Type", this.RetrievalType);
			this.CopyOptionalMark(ad, FormatWithTwo("{0}{1}", aj, "/KeyInfo/X509Data"), this.X509Data);
			this.CopyOptionalMark(ad, FormatWithTwo("{0}{1}", aj, "/KeyInfo/KeyValue"), this.KeyValueXml);
			// The copied X509Data content is wrapped in its own element, so BuildKeyInfo and the
			// certificate load below can use it as a complete element.
			if (X509Data.Size() > 0) 
			{
				X509Data.Set(this.FormatWithOne("<X509Data>{0}</X509Data>", X509Data.GetValue()));
			}
			
			// The list is emptied so a second parse does not add to old certificates.
			// TransformAlgorithms is only appended to, so ResetDocument is needed between parses.
			this.CertificateList.Clear();
			@as = FormatWithTwo("{0}{1}", aj, "/KeyInfo/X509Data/X509Certificate");
			if (ad.HasXPathMatch((string) @as)) 
			{
				// XPath positions start at 1, and the loop stops at the first missing index; with
				// two certificates it reads [1] and [2] and stops at [3].
				at = 1;
				@as = this.FormatWithThree("{0}{1}[{2}]", aj, "/KeyInfo/X509Data/X509Certificate", at);
				while (ad.HasXPathMatch((string) @as)) 
				{
					ad.CheckXPath((string) @as);
					CertificateList.Add(ad.GetNodeNamespace());
					at ++;
					@as = FormatWithThree("{0}{1}[{2}]", aj, "/KeyInfo/X509Data/X509Certificate", at);
				}
			}
			
			//get the transform-related information
			av = - 1;
			if (ad.HasXPathMatch(FormatWithTwo("{0}{1}", aj, "/KeyInfo/RetrievalMethod/Transforms"))) 
			{
				ad.CheckXPath(FormatWithTwo("{0}{1}", aj, "/KeyInfo/RetrievalMethod/Transforms"));
				av = ad.GetNodeCount();
			}
			
			aw = new ByteBuffer3();
			((ByteBuffer3) aw).Set(FormatWithTwo("{0}{1}", aj, "/KeyInfo/RetrievalMethod/Transforms"));
			// ax is the length of the base path; each pass cuts the buffer back to it and adds
			// "/[n]", so the paths run P/KeyInfo/RetrievalMethod/Transforms/[1], then /[2], and so
			// on.
			ax = ((ByteBuffer3) aw).Size();
			for (at = 0; at < av; at ++) 
			{
				((ByteBuffer3) aw).Truncate(ax);
				((ByteBuffer3) aw).Append(this.FormatWithIndex("/[{0}]", at + 1));
				ad.CheckXPath(((ByteBuffer3) aw).GetValue());
				az = ad.FindAttribute("Algorithm");
				bc = new ByteBuffer3();
				// Each Algorithm attribute is mapped to its canonical URI before it is stored.
				this.MapNameToCanonicalUri((string) az, (ByteBuffer3) bc);
				//save it
				if (TransformAlgorithms.Size() > 0) 
				{
					// Entries are joined with commas; BuildKeyInfo splits on the same comma.
					TransformAlgorithms.Append(",");
				}
				
				TransformAlgorithms.Append(((ByteBuffer3) bc).GetValue());
			}
			
			//test signature verification certificate on request
			if (an != null) 
			{
				//the certificate resides in the X509Data
				//the certificate resides in the KeyValue
				if (X509Data.Size() > 0 || KeyValueXml.Size() > 0) 
				{
					bd = new ByteBuffer3();
					// When both are present, X509Data is used and KeyValue is ignored.
					if (X509Data.Size() > 0) 
					{
						((ByteBuffer3) bd).Append(X509Data.GetValue());
					}
					else 
					{
						((ByteBuffer3) bd).Append(KeyValueXml.GetValue());
					}
					//try to load the certificate and test its usage
					try 
					{
						an.SetEncoded(BufferHelper.FromString(((ByteBuffer3) bd).GetValue()));
						an.SetStoreType(17);
						an.SetSubject("*");
					}
					catch (System.Exception bf)
					{
						// A load failure is reported with code 611 when an error sink exists,
						// IsParsed becomes false and parsing stops.
						if (ac != null) 
						{
							ac.OnError(611, "Failed to parse certificate: " + OpmlException.GetErrorText(bf));
						}
						IsParsed = false;
						return ;
					}
					//pass test
					IsParsed = true;
				}
				else 
				{
					// If neither X509Data nor KeyValue is present, a failure is recorded only when
					// ap is true; otherwise IsParsed keeps its earlier value.
					if (ap) 
					{
						if (ac != null) 
						{
							ac.OnError(611, "Failed to parse certificate: KeyInfo does not contain X509Data or KeyValue.");
						}
						
						IsParsed = false;
					}
				}
			}
		}
		
		
		/// <summary>
		/// ac receives the XML. ad clears PendingXml after it is written, so the next call builds
		/// the element from the fields.
		/// </summary>
		public void BuildKeyInfo (ByteBuffer3 ac, bool ad)
		{
			//write the KeyInfo element
			object af, aj, an, ap;
			int @as;
			System.Object at;
			// Pre-built XML in PendingXml takes priority, and the individual fields are not used
			// at all in that case.
			if (PendingXml.Size() > 0) 
			{
				ac.AppendBuffer(this.PendingXml);
				if (ad) 
				{
					//clear the content after appending the data
					PendingXml.Clear();
				}
			}
			else 
			{
				// af holds the opening tag, an the body and aj the closing tag. With an Id, the
				// opening tag goes into an instead, and af stays empty.
				af = new ByteBuffer3();
				aj = new ByteBuffer3();
				an = new ByteBuffer3();
				//construct the self element
				if (KeyInfoId.Size() > 0) 
				{
					((ByteBuffer3) an).Append(FormatWithTwo("<KeyInfo xmlns=\"{0}\" Id=\"{1}\">", "http://www.w3.org/2000/09/xmldsig#", KeyInfoId.GetValue()));
				}
				else 
				{
					((ByteBuffer3) af).Append(this.FormatWithOne("<KeyInfo xmlns=\"{0}\">", "http://www.w3.org/2000/09/xmldsig#"));
				}
				
				if (KeyName.Size() > 0) 
				{
					((ByteBuffer3) an).Append(this.FormatWithOne("<KeyName>{0}</KeyName>", KeyName.GetValue()));
				}
				
				if (KeyValueXml.Size() > 0) 
				{
					((ByteBuffer3) an).Append(this.FormatWithOne("<KeyValue>{0}</KeyValue>", KeyValueXml.GetValue()));
				}
				
				// A RetrievalMethod element is written if any one of its URI, Type or transform
				// list is set.
				if (this.RetrievalUri.Size() > 0 || RetrievalType.Size() > 0 || TransformAlgorithms.Size() > 0) 
				{
					((ByteBuffer3) an).Append("<RetrievalMethod");
					if (this.RetrievalUri.Size() > 0) 
					{
						((ByteBuffer3) an).Append(this.FormatWithOne(" URI=\"{0}\"", this.RetrievalUri.GetValue()));
					}
					
					if (RetrievalType.Size() > 0) 
					{
						((ByteBuffer3) an).Append(this.FormatWithOne(" Type=\"{0}\"", RetrievalType.GetValue()));
					}
					
					// Stored transforms are split at commas and mapped again to URIs. If the split
					// yields nothing, RetrievalMethod is still closed but has no Transforms child.
					if (TransformAlgorithms.Size() > 0) 
					{
						((ByteBuffer3) an).Append(">");
						ap = new StringList();
						ReadNodesFromXml(TransformAlgorithms.GetValue(), ",", (StringList) ap);
						if (((StringList) ap).GetCount() > 0) 
						{
							((ByteBuffer3) an).Append("<Transforms>");
							for (@as = 0; @as < ((StringList) ap).GetCount(); @as ++) 
							{
								at = new ByteBuffer3();
								this.MapNameToCanonicalUri(((StringList) ap).GetAt(@as), (ByteBuffer3) at);
								((ByteBuffer3) an).Append(this.FormatWithOne("<Transform Algorithm=\"{0}\"></Transform>", ((ByteBuffer3) at).GetValue()));
							}
							
							((ByteBuffer3) an).Append("</Transforms>");
						}
						
						((ByteBuffer3) an).Append("</RetrievalMethod>");
					}
					else 
					{
						((ByteBuffer3) an).Append("/>");
					}
				}
				
				// X509Data is written as stored, which after ParseKeyInfo already includes its
				// enclosing element.
				if (X509Data.Size() > 0) 
				{
					((ByteBuffer3) an).Append(X509Data.GetValue());
				}
				
				// ExtraXml is added as raw XML without checks or escaping.
				if (this.ExtraXml.Size() > 0) 
				{
					((ByteBuffer3) an).Append(this.ExtraXml.GetValue());
				}
				
				((ByteBuffer3) aj).Append("</KeyInfo>");
				// The element is written only when the body is non-empty. With an Id, the body
				// already holds the opening tag, so a KeyInfo with only an Id is still written;
				// with no Id and no children, nothing is written.
				if (((ByteBuffer3) an).Size() > 0) 
				{
					ac.Append(((ByteBuffer3) af).GetValue());
					ac.Append(((ByteBuffer3) an).GetValue());
					ac.Append(((ByteBuffer3) aj).GetValue());
				}
			}
		}
	}
}

using System;
using System.Collections;

namespace kwo170n
{
	/// <summary>
	/// Internal result holder of sigature element (&lt;Signature&gt; &lt;/Signature&gt;)
	/// </summary>
	internal sealed class Fng : FkS
	{
		/// <summary>
		/// Scratch buffer used when building query paths and element names
		/// </summary>
		private GrowableByteBuffer buffer = new GrowableByteBuffer();
		/// <summary>
		/// Internal result holder for "Id" attribute of &lt;Signature&gt; element
		/// </summary>
		public GrowableByteBuffer a = new GrowableByteBuffer();
		/// <summary>
		/// Internal result holder for "Algorithm" attribute of &lt;CanonicalizationMethod&gt; element
		/// </summary>
		public GrowableByteBuffer L = new GrowableByteBuffer();
		/// <summary>
		/// Internal result holder for "Algorithm" attribute of &lt;SignatureMethod&gt; element
		/// </summary>
		public GrowableByteBuffer h = new GrowableByteBuffer();
		/// <summary>
		/// Internal result holder for text value of &lt;SignatureValue&gt; element
		/// </summary>
		public GrowableByteBuffer i = new GrowableByteBuffer();
		/// <summary>
		/// Signature Xml String
		/// </summary>
		public GrowableByteBuffer W = new GrowableByteBuffer();
		/// <summary>
		/// Prefix list of the inclusive namespaces of the canonicalization method. See
		/// Exclusive XML Canonicalization.(http://www.w3.org/TR/xml-exc-c14n/) 
		/// </summary>
		public GrowableByteBuffer ivn = new GrowableByteBuffer();

		/// <summary>
		/// A list of detailed information for each reference element in the signature element.
		/// </summary>
		public ObjectVector R = new ObjectVector();
		/// <summary>
		/// Cert
		/// </summary>
		public Fka e = new Fka();

		/// <summary>
		/// Constructor.
		/// </summary>
		public Fng()
		{
			// Starts in the cleared state, so canonicalization and signature methods hold their
			// default identifiers rather than being empty.
			Fe();
		}


        /// <summary>
        /// Clear internal structures.
        /// </summary>
        public override void Fe()
		{
			T(false);
		}

        /// <summary>
        /// Clear internal structures.
        /// </summary>
        /// <param name="bKeepCertificate">true if Certificate data is to be kept, otherwise false.</param>
        public void T(bool bKeepCertificate)
		{
			a.D();
			L.m(FkS.Hg);
			h.m(FkS.HO);
			i.D();
			W.D();

			RXH.a<System.Collections.ArrayList>(R, 30, 98);

			ivn.D();

			if (!bKeepCertificate)
			{
				e.Fe();
			}
		}

        /// <summary>
        /// Parse signature element.
        /// </summary>
        /// <param name="ProcessToggle">the reader of the signed document.</param>
        /// <param name="signatureLocationCharacter">key information used when reading the certificate data</param>
        public void P(FkY ProcessToggle, RSS signatureLocationCharacter)
		{
			RYQ reader = new RYQ(null, new object());

            VF("Parsing signature element:");
			VF(W.i());

			// The reader is loaded from the stored signature XML, so that text must be set before
			// parsing.
			reader.DK(true);
			reader.DD(W.i());

			N(reader, "/Signature", "Id", a);
			N(reader, "/Signature/SignedInfo/CanonicalizationMethod", "Algorithm", L);
			N(reader, "/Signature/SignedInfo/CanonicalizationMethod/InclusiveNamespaces", "PrefixList", ivn);
			N(reader, "/Signature/SignedInfo/SignatureMethod", "Algorithm", h);
			m(reader, "/Signature/SignatureValue", i);
			ParseReferenceElement(reader);

			// Read algorithm identifiers are normalised in place after reading, so trace output
			// and later comparisons see the normalised form.
			O(L.i(), L);
			base.a(h.i(), h);

            VF("Finished parsing signature element:");
            VF(wU("SignatureId            =", a.i()));
            VF(wU("CanonicalizationMethod =", L.i()));
            VF(wU("SignatureMethod        =", h.i()));
            VF(wU("SignatureValue         =", i.i()));

			// Trace output of every reference happens after references are read.
			B();

			// The certificate reader gets a flag that is true when the signature method is not the
			// one the signer treats as RSA.
			e.v(ProcessToggle, reader, W.i(), "/Signature", signatureLocationCharacter, !FkS.wi(h.i(), He));
        }

		/// <summary>
		/// Compose signature.
		/// </summary>
		public void T()
		{
			GrowableByteBuffer buf = new GrowableByteBuffer();
			GrowableByteBuffer idStr = new GrowableByteBuffer();
			GrowableByteBuffer outType = new GrowableByteBuffer();
			GrowableByteBuffer outMask = new GrowableByteBuffer();
			GrowableByteBuffer certNode = new GrowableByteBuffer();

            if (a.O() > 0)
			{
				idStr.m(wD("Id=\"{0}\" ", a.i()));
			}

			X(L.i(), outType);
			H(h.i(), outMask);

            e.K(certNode, i.O() > 0);

            buf.S(v("<ds:Signature {0}xmlns:ds=\"{1}\">", idStr.i(), "http://www.w3.org/2000/09/xmldsig#"));
			buf.S("<ds:SignedInfo>");
			buf.S(wD("<ds:CanonicalizationMethod Algorithm=\"{0}\"></ds:CanonicalizationMethod>", outType.i()));
			buf.S(wD("<ds:SignatureMethod Algorithm=\"{0}\"></ds:SignatureMethod>", outMask.i()));

			// Each reference is written in list order; its transforms and prefix lists are
			// comma-separated strings split here, so both lists line up by position.
			for (int Index = 0; Index < R.v(); Index++)
			{
				FnH reference = (FnH)R.r(Index);
				Fpv transforms = new Fpv();
                Fpv prefixLists = new Fpv();
				GrowableByteBuffer digestMethod = new GrowableByteBuffer();

				base.L(reference.S(), ",", transforms);
				base.i(reference.i(), ",", prefixLists);
				for (int LinkNameIndex = 0; LinkNameIndex < transforms.r(); LinkNameIndex++)
				{
					GrowableByteBuffer Collect = new GrowableByteBuffer();

					C(transforms.w(LinkNameIndex), Collect);
					transforms.D(LinkNameIndex, Collect.i());
				}

				T(reference.O(), digestMethod);

				// A URI taken verbatim keeps its text; otherwise "#" is prepended. An empty URI
				// produces URI="" which refers to the whole document.
				if (yx(reference.w()) > 0)
				{
					if (reference.N())
					{
						buf.S(wD("<ds:Reference URI=\"{0}\">", reference.w()));
					}
					else
					{
						buf.S(wD("<ds:Reference URI=\"#{0}\">", reference.w()));
					}
				}
				else
				{
					buf.S("<ds:Reference URI=\"\">");

				}

				buf.S("<ds:Transforms>");
				// The enveloped-signature transform is always written first, and skipped below if
				// it also appears in the list, so it is never duplicated.
				buf.S(wD("<ds:Transform Algorithm=\"{0}\"></ds:Transform>", "http://www.w3.org/2000/09/xmldsig#enveloped-signature"));

				for (int n = 0; n < transforms.r(); n++)
				{
					if (FkS.wi(transforms.w(n), "http://www.w3.org/2000/09/xmldsig#enveloped-signature"))
					{
						continue;
					}

					buf.S(wD("<ds:Transform Algorithm=\"{0}\">", transforms.w(n)));
					// Prefix lists are only emitted when the counts match, since a mismatch would
					// pair a list with the wrong transform.
					if (transforms.r() == prefixLists.r())
					{
						GrowableByteBuffer prefixList = new GrowableByteBuffer();
						prefixList.m(prefixLists.w(n));
						prefixList.C();
						// An InclusiveNamespaces element is written only for a non-empty trimmed
						// prefix list.
						if (prefixList.O() > 0)
						{
                            buf.S(wD("<ec:InclusiveNamespaces xmlns:ec=\"http://www.w3.org/2001/10/xml-exc-c14n#\" PrefixList=\"{0}\"/>", prefixLists.w(n)));
						}
					}
					buf.S("</ds:Transform>");
				}

				buf.S("</ds:Transforms>");

                buf.S(wD("<ds:DigestMethod Algorithm=\"{0}\"></ds:DigestMethod>", digestMethod.i()));
				buf.S(wD("<ds:DigestValue>{0}</ds:DigestValue>", reference.f()));

				buf.S("</ds:Reference>");
			}

			buf.S("</ds:SignedInfo>");
			buf.S(wD("<ds:SignatureValue>{0}</ds:SignatureValue>", i.i()));
			buf.S(certNode.i());
			buf.S("</ds:Signature>");

			W.m(buf.i());
		}

        /// <summary>
        /// Trace method.
        /// </summary>
		public void B()
		{
            VF(wb("{0} references in the signature:", R.v()));

			for (int index = 0; index < R.v(); index++)
			{
				FnH data = (FnH)R.r(index);

                VF(wb("Reference {0}:", index));
				VF(wU("XMLElement      =", data.B()));
				VF(wU("URI             =", data.w()));
				VF(wU("DigestAlgorithm =", data.O()));
				VF(wU("DigestValue     =", data.f()));
				VF(wU("Transforms      =", data.S()));
			}
		}

		/// <summary>
		/// Reads each Reference under SignedInfo and appends one entry per reference. Child nodes
		/// that are not Reference elements are skipped, but their positions still count in the
		/// 1-based path index.
		/// </summary>
		private void ParseReferenceElement(RYQ reader)
		{
			string nodePath = "/Signature/SignedInfo";
			if (reader.Xy(nodePath))
			{
				reader.XX(nodePath);

				int refCount = reader.pX();

				for (int index = 0; index < refCount; index++)
				{
					// The reader is repositioned on each pass because the queries below move it.
					reader.XX(nodePath);

					if (!FkS.wi(GetLocalName(reader, index), "Reference"))
					{
						continue;
					}
					FnH results = new FnH();

					GrowableByteBuffer baseElement = new GrowableByteBuffer();
					GrowableByteBuffer uri = new GrowableByteBuffer();

					GrowableByteBuffer digestAlgorithm = new GrowableByteBuffer();
					GrowableByteBuffer digestValue = new GrowableByteBuffer();

					GrowableByteBuffer queryTrans = new GrowableByteBuffer();
					GrowableByteBuffer CanNamespaces = new GrowableByteBuffer();

					GrowableByteBuffer transId = new GrowableByteBuffer();
					GrowableByteBuffer OneCanNamespace = new GrowableByteBuffer();

					baseElement.m(GetIndexedPath(nodePath, "/", index));

					N(reader, baseElement.i(), "URI", uri);
					N(reader, wU(baseElement.i(), "/DigestMethod"), "Algorithm", digestAlgorithm);
					m(reader, wU(baseElement.i(), "/DigestValue"), digestValue);

					w(digestAlgorithm.i(), digestAlgorithm);

					// Transforms
					string transformsPath = wU(baseElement.i(), "/Transforms");
					if (reader.Xy(transformsPath))
					{
						reader.XX(transformsPath);

						int transCount = reader.pX();
						int transAdded = 0;
						for (int j = 0; j < transCount; j++)
						{
							reader.XX(wU(baseElement.i(), "/Transforms"));

							if (!FkS.wi(GetLocalName(reader, j), "Transform"))
							{
								continue;
							}
							GrowableByteBuffer queryTransformNode = new GrowableByteBuffer();

							queryTransformNode.m(GetIndexedPath(baseElement.i(), "/Transforms/", j));
							reader.XX(queryTransformNode.i());

							N(reader, queryTransformNode.i(), "Algorithm", transId);
							base.i(transId.i(), transId);

							// Separators go in only after the first transform, so transform and prefix
							// lists stay aligned by position, with an empty prefix entry for
							// transforms lacking one.
							if (transAdded++ > 0)
							{
								queryTrans.S(",");
								CanNamespaces.S(",");
							}
							queryTrans.S(transId.i());

							queryTransformNode.S("/InclusiveNamespaces");
							OneCanNamespace.D();
							N(reader, queryTransformNode.i(), "PrefixList", OneCanNamespace);
							CanNamespaces.S(OneCanNamespace.i());
						}
					}

					results.B(uri.i());
					results.w(digestAlgorithm.i());

					results.O(digestValue.i());
					results.f(queryTrans.i());

					results.S(CanNamespaces.i());

					ListAddProxy.R<object, System.Collections.ArrayList>(R, results, 1006, 909);
				}
			}
		}

		/// <summary>
		/// Returns the node name with any prefix removed, for example "ds:Reference" gives
		/// "Reference". Uses the shared buffer, so the result must be consumed before the next
		/// buffer call.
		/// </summary>
		private string GetLocalName(RYQ reader, int index)
		{
			RaF node = (RaF)reader.bJ().r(index);
			buffer.m(node.J());
			int iIndex = buffer.So(":");
			if (iIndex >= 0)
			{
				buffer.Sk(iIndex + 1);
			}
			return buffer.i();
		}

		/// <summary>
		/// Get query path string.
		/// </summary>
		/// <param name="queryPath"></param>
		/// <param name="separator"></param>
		/// <param name="nodeIndex"></param>
		/// <returns></returns>
		private string GetIndexedPath(string queryPath, string separator, int nodeIndex)
		{
			buffer.m(queryPath);
			buffer.S(separator);
			buffer.S("[");
			buffer.T(nodeIndex + 1);
			buffer.S("]");
			return buffer.i();
		}

	}
}

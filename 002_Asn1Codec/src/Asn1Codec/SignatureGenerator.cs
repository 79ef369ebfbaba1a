/*
 * Holds the parts of one XML signature and converts between them and ds:Signature markup.
 * GenerateSignature parses SignatureXml into the id, canonicalization, signature method and value.
 * It also builds a list of SignatureInfoBuilder references, then hands key info to
 * SignatureOutput. BuildSignedInfoXml goes the other way and writes SignatureXml from those
 * fields. Algorithm URIs become short names when parsing and URIs again when building. For each
 * reference, transforms and prefix lists are kept as two comma-joined strings whose entries line
 * up by position.
 */
namespace Asn1Codec {
    internal sealed class SignatureGenerator : XmlAlgorithmMapper {
        /// <summary>
        /// Shared by GetLocalNodeName and BuildIndexedPath; each rewrites it and returns its text
        /// through o().
        /// </summary>
        private ByteBuffer3 pathBuffer = new ByteBuffer3();
        public ByteBuffer3 SignatureIdText = new ByteBuffer3();
        public ByteBuffer3 CanonicalizationText = new ByteBuffer3();
        public ByteBuffer3 SignatureMethodText = new ByteBuffer3();
        public ByteBuffer3 SignatureValueText = new ByteBuffer3();
        public ByteBuffer3 SignatureXml = new ByteBuffer3();
        public ByteBuffer3 InclusiveNamespacesText = new ByteBuffer3();
        /// <summary>
        /// Holds SignatureInfoBuilder objects; DigestProcessor and SignatureAppender walk them by
        /// index with PeekItem.
        /// </summary>
        public EntryList References = new EntryList();
        public KeyInfoBuilder SignatureOutput = new KeyInfoBuilder();

        public SignatureGenerator() {
            // Runs the reset so a new generator starts with the default canonicalization and
            // signature method.
            ResetDocument();
        }

        public override void ResetDocument() {
            ResetState(false);
        }

        /// <summary>
        /// CanonicalizationText and SignatureMethodText receive C14NName and RsaSha1Name, and
        /// References goes through ClearList. keepOutput true leaves SignatureOutput untouched.
        /// </summary>
        public void ResetState(bool keepOutput) {

            SignatureIdText.l();
            CanonicalizationText.x(C14NName);
            SignatureMethodText.x(RsaSha1Name);
            SignatureValueText.l();
            SignatureXml.l();
            TableInfoCollection.ClearList<System.Collections.ArrayList>(References, 138, 173);
            InclusiveNamespacesText.l();
            if (!keepOutput)
                SignatureOutput.ResetDocument();
        }
        /// <summary>
        /// Expects SignatureXml to hold the signature markup already; the paths used assume an
        /// unprefixed /Signature root.
        /// </summary>
        public void GenerateSignature(XmlTransform transform, CertificateHolder certificate) {
            XmlParser parser = new XmlParser(null, new object());

            this.ReportWarning("Parsing signature element:");
            this.ReportWarning(SignatureXml.o());
            // A DOM is requested because ParseReferences and GetLocalNodeName walk
            // parser.GetChildNodes.
            parser.SetBuildDom(true);
            parser.WriteText(SignatureXml.o());
            CopyOptionalString(parser, "/Signature", "Id", SignatureIdText);
            CopyOptionalString(parser, "/Signature/SignedInfo/CanonicalizationMethod", "Algorithm", CanonicalizationText);
            CopyOptionalString(parser, "/Signature/SignedInfo/CanonicalizationMethod/InclusiveNamespaces", "PrefixList", InclusiveNamespacesText);
            CopyOptionalString(parser, "/Signature/SignedInfo/SignatureMethod", "Algorithm", SignatureMethodText);
            CopyOptionalText(parser, "/Signature/SignatureValue", SignatureValueText);
            // References are read before the two mappings below turn the canonicalization and
            // signature method URIs into short names.
            ParseReferences(parser);
            this.MapCanonicalUriToShortName(CanonicalizationText.o(), CanonicalizationText);
            MapSignatureUriToName(SignatureMethodText.o(), SignatureMethodText);
            this.ReportWarning("Finished parsing signature element:");
            this.ReportWarning(FormatWithSingleArg("SignatureId            =", SignatureIdText.o()));
            this.ReportWarning(FormatWithSingleArg("CanonicalizationMethod =", CanonicalizationText.o()));
            this.ReportWarning(FormatWithSingleArg("SignatureMethod        =", SignatureMethodText.o()));
            this.ReportWarning(FormatWithSingleArg("SignatureValue         =", SignatureValueText.o()));
            LogReferences();
            // The last argument is false when the signature method starts with HmacSha1Name, so
            // HMAC signatures parse key info with that flag off.
            SignatureOutput.ParseKeyInfo(transform, parser, SignatureXml.o(), "/Signature", certificate, !StartsWithText(SignatureMethodText.o(), HmacSha1Name));
        }

        /// <summary>
        /// Writes a full ds:Signature, not only SignedInfo, into SignatureXml. It reads the same
        /// fields GenerateSignature fills, so parsing and then building round-trips the names
        /// through URIs.
        /// </summary>
        public void BuildSignedInfoXml() {
            ByteBuffer3 signatureXml = new ByteBuffer3();
            ByteBuffer3 idAttribute = new ByteBuffer3();
            ByteBuffer3 canonicalUri = new ByteBuffer3();
            ByteBuffer3 signatureUri = new ByteBuffer3();
            ByteBuffer3 keyInfo = new ByteBuffer3();
            int referenceIndex;
            SignatureInfoBuilder reference;
            StringList transforms, prefixLists;
            ByteBuffer3 digestUri;
            int nameIndex;
            ByteBuffer3 transformUri;
            int transformIndex;
            ByteBuffer3 prefixList;


            if (SignatureIdText.Q() > 0)
                idAttribute.x("Id=\"" + SignatureIdText.o() + "\" ");
            MapCanonicalNameToUri(CanonicalizationText.o(), canonicalUri);
            MapSignatureNameToUri(SignatureMethodText.o(), signatureUri);
            // Key info is prepared first and appended after SignatureValue; its flag comes from
            // the SignatureValueText test.
            SignatureOutput.BuildKeyInfo(keyInfo, SignatureValueText.Q() > 0);

            signatureXml.l("<ds:Signature " + idAttribute.o() + "xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\">");
            signatureXml.l("<ds:SignedInfo>");
            signatureXml.l("<ds:CanonicalizationMethod Algorithm=\"" + canonicalUri.o() + "\"></ds:CanonicalizationMethod>");
            signatureXml.l("<ds:SignatureMethod Algorithm=\"" + signatureUri.o() + "\"></ds:SignatureMethod>");

            for (referenceIndex = 0; referenceIndex < References.GetCount(); referenceIndex++) {
                reference = (SignatureInfoBuilder)References.PeekItem(referenceIndex);
                transforms = new StringList();
                prefixLists = new StringList();
                digestUri = new ByteBuffer3();

                // Reads the comma-joined strings ParseReferences stored, then maps each transform
                // name back to a URI in place.
                ReadNodesFromXml(reference.GetCanonicalizationMethod(), ",", transforms);
                ReadNodeValues(reference.GetInclusiveNamespaces(), ",", prefixLists);
                for (nameIndex = 0; nameIndex < transforms.v(); nameIndex++) {
                    transformUri = new ByteBuffer3();
                    this.MapNameToCanonicalUri(transforms.J(nameIndex), transformUri);
                    transforms.B(nameIndex, transformUri.o());
                }
                MapDigestNameToUri(reference.GetDigestAlgorithm(), digestUri);

                // An id "data1" gives URI="#data1", or URI="data1" when IsSignatureIncluded is
                // true; an empty id gives URI="".
                if (CountChars(reference.GetReferenceId()) > 0) {
                    if (reference.IsSignatureIncluded())
                        signatureXml.l("<ds:Reference URI=\"" + reference.GetReferenceId() + "\">");
                    else
                        signatureXml.l("<ds:Reference URI=\"#" + reference.GetReferenceId() + "\">");
                }

                else
                    signatureXml.l("<ds:Reference URI=\"\">");

                signatureXml.l("<ds:Transforms>");
                // The enveloped-signature transform always comes first. The loop below skips any
                // listed transform with that URI, so it appears once.
                signatureXml.l("<ds:Transform Algorithm=\"http://www.w3.org/2000/09/xmldsig#enveloped-signature\"></ds:Transform>");

                for (transformIndex = 0; transformIndex < transforms.v(); transformIndex++) {
                    if (StartsWithText(transforms.J(transformIndex), "http://www.w3.org/2000/09/xmldsig#enveloped-signature"))
                        continue;
                    signatureXml.l("<ds:Transform Algorithm=\"" + transforms.J(transformIndex) + "\">");
                    // Prefix lists are used only when both lists have the same count, since entry
                    // n must belong to transform n. Two transforms with one prefix list write no
                    // InclusiveNamespaces element at all.
                    if (transforms.v() == prefixLists.v()) {
                        prefixList = new ByteBuffer3();
                        prefixList.x(prefixLists.J(transformIndex));
                        prefixList.e();
                        if (prefixList.Q() > 0)
                            signatureXml.l("<ec:InclusiveNamespaces xmlns:ec=\"http://www.w3.org/2001/10/xml-exc-c14n#\" PrefixList=\"" + prefixLists.J(transformIndex) + "\"/>");
                    }
                    signatureXml.l("</ds:Transform>");
                }

                signatureXml.l("</ds:Transforms>");
                signatureXml.l("<ds:DigestMethod Algorithm=\"" + digestUri.o() + "\"></ds:DigestMethod>");
                // The digest value is the reference's signature header, which DigestProcessor
                // fills.
                signatureXml.l("<ds:DigestValue>" + reference.GetSignatureHeader() + "</ds:DigestValue>");
                signatureXml.l("</ds:Reference>");
            }
            signatureXml.l("</ds:SignedInfo>");
            signatureXml.l("<ds:SignatureValue>" + SignatureValueText.o() + "</ds:SignatureValue>");
            signatureXml.l(keyInfo.o());
            signatureXml.l("</ds:Signature>");

            SignatureXml.x(signatureXml.o());
        }

        /// <summary>
        /// Logs each reference's fields at warning level, in list order, after the count.
        /// </summary>
        public void LogReferences() {
            int referenceIndex;

            this.ReportWarning(this.FormatWithIndex("{0} references in the signature:", References.GetCount()));
            for (referenceIndex = 0; referenceIndex < References.GetCount(); referenceIndex++) {
                SignatureInfoBuilder reference = (SignatureInfoBuilder)References.PeekItem(referenceIndex);
                this.ReportWarning(this.FormatWithIndex("Reference {0}:", referenceIndex));
                this.ReportWarning(FormatWithSingleArg("XMLElement      =", reference.GetBasePath()));
                this.ReportWarning(FormatWithSingleArg("URI             =", reference.GetReferenceId()));
                this.ReportWarning(FormatWithSingleArg("DigestAlgorithm =", reference.GetDigestAlgorithm()));
                this.ReportWarning(FormatWithSingleArg("DigestValue     =", reference.GetSignatureHeader()));
                this.ReportWarning(FormatWithSingleArg("Transforms      =", reference.GetCanonicalizationMethod()));
            }
        }

        /// <summary>
        /// Builds one SignatureInfoBuilder for each Reference child of SignedInfo, in document
        /// order, and adds it to References. Children with other local names are skipped, but their
        /// index still counts in the path.
        /// </summary>
        void ParseReferences(XmlParser parser) {
            string signedInfoPath = "/Signature/SignedInfo";
            int nodeCount, nodeIndex;
            SignatureInfoBuilder reference;
            ByteBuffer3 referencePath, uri, digestMethod, digestValue, transformList, prefixLists, algorithm, prefixList;
            string transformsPath;
            int transformCount, transformIndex;
            ByteBuffer3 transformPath;

            if (parser.HasXPathMatch(signedInfoPath)) {
                parser.CheckXPath(signedInfoPath);
                nodeCount = parser.GetNodeCount();
                for (nodeIndex = 0; nodeIndex < nodeCount; nodeIndex++) {
                    // SignedInfo is selected again on every pass, so the index given to
                    // GetLocalNodeName refers to its children even after the calls below select
                    // other paths.
                    parser.CheckXPath(signedInfoPath);
                    if (!StartsWithText(GetLocalNodeName(parser, nodeIndex), "Reference"))
                        continue;
                    reference = new SignatureInfoBuilder();
                    // Buffers are created anew for each reference so one Reference's values cannot
                    // carry into the next.
                    referencePath = new ByteBuffer3();
                    uri = new ByteBuffer3();
                    digestMethod = new ByteBuffer3();
                    digestValue = new ByteBuffer3();
                    transformList = new ByteBuffer3();
                    prefixLists = new ByteBuffer3();
                    algorithm = new ByteBuffer3();
                    prefixList = new ByteBuffer3();
                    referencePath.x(BuildIndexedPath(signedInfoPath, "/", nodeIndex));
                    CopyOptionalString(parser, referencePath.o(), "URI", uri);
                    CopyOptionalString(parser, FormatWithSingleArg(referencePath.o(), "/DigestMethod"), "Algorithm", digestMethod);
                    CopyOptionalText(parser, FormatWithSingleArg(referencePath.o(), "/DigestValue"), digestValue);
                    // The digest algorithm is stored as a short name, matching how
                    // BuildSignedInfoXml maps it back.
                    MapDigestUriToName(digestMethod.o(), digestMethod);
                    transformsPath = FormatWithSingleArg(referencePath.o(), "/Transforms");
                    if (parser.HasXPathMatch(transformsPath)) {
                        parser.CheckXPath(transformsPath);
                        transformCount = parser.GetNodeCount();
                        // Counts only Transform children, so the comma goes before every transform
                        // after the first actual one.
                        int transformsAdded = 0;
                        for (transformIndex = 0; transformIndex < transformCount; transformIndex++) {
                            parser.CheckXPath(FormatWithSingleArg(referencePath.o(), "/Transforms"));
                            if (!StartsWithText(GetLocalNodeName(parser, transformIndex), "Transform"))
                                continue;
                            transformPath = new ByteBuffer3();
                            transformPath.x(BuildIndexedPath(referencePath.o(), "/Transforms/", transformIndex));
                            parser.CheckXPath(transformPath.o());
                            CopyOptionalString(parser, transformPath.o(), "Algorithm", algorithm);
                            MapCanonicalUriToName(algorithm.o(), algorithm);
                            // Both lists get a separator together, after the first transform, so
                            // transform n and prefix list n stay at the same position.
                            if (transformsAdded++ > 0) {
                                transformList.l(",");
                                prefixLists.l(",");
                            }
                            transformList.l(algorithm.o());
                            // The PrefixList attribute is looked up on the InclusiveNamespaces
                            // child of this transform.
                            transformPath.l("/InclusiveNamespaces");
                            prefixList.l();
                            CopyOptionalString(parser, transformPath.o(), "PrefixList", prefixList);
                            prefixLists.l(prefixList.o());
                        }
                    }
                    reference.SetReferenceId(uri.o());
                    reference.SetDigestAlgorithm(digestMethod.o());
                    reference.SetSignatureHeader(digestValue.o());
                    reference.SetCanonicalizationMethod(transformList.o());
                    reference.SetInclusiveNamespaces(prefixLists.o());
                    EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(References, reference, 1017, 'ϯ');
                }
            }
        }

        string GetLocalNodeName(XmlParser parser, int index) {
            // Drops everything up to the first colon, so ds:Reference and Reference are matched
            // alike.
            PathNode2 node = (PathNode2)parser.GetChildNodes().GetAt(index);
            pathBuffer.x(node.GetDotNetVersionLabel());
            int colon = pathBuffer.hi(":");
            if (colon >= 0)
                pathBuffer.Q(colon + 1);
            return pathBuffer.o();
        }

        /// <summary>
        /// The index is zero-based here but written inside brackets as index + 1. Index 0 under
        /// "/Transforms/" gives a path ending in "/Transforms/[1]".
        /// </summary>
        string BuildIndexedPath(string basePath, string separator, int index) {
            pathBuffer.x(basePath);
            pathBuffer.l(separator);
            pathBuffer.l("[");
            pathBuffer.d(index + 1);
            pathBuffer.l("]");
            return pathBuffer.o();
        }
    }
}

/*
 * Translates between the W3C XML Signature and XML Encryption algorithm identifiers and short
 * upper-case names or small integer kinds, and also offers formatting, node-reading and
 * progress-reporting helpers. Each translator compares its input with MatchesToken in a fixed
 * order, and the first match decides what goes to the result buffer. Inputs that match nothing
 * lead either to no write, to a pass-through, or to a default, and this differs from method to
 * method. The Format and Lookup helpers share one scratch ByteBuffer2 held in I.T, which the
 * constructor creates. Reporting and progress calls go to an optional IScalarStore; while it is
 * null they do nothing and the getters return 0.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec {
    /// <summary>
    /// Extends MarkupParser. The node helpers further down take a MarkupParser as a parameter and
    /// read from that object rather than from this one.
    /// </summary>
    internal class PipeBase : MarkupParser {
        /// <summary>
        /// These state codes run from StateInitial to StateStopped with no gaps, each one greater
        /// than the last.
        /// </summary>
        protected internal const int StateInitial = 0x258;
        protected internal const int StateReading = 0x259;
        protected internal const int StateWriting = 0x25a;
        protected internal const int StateClosing = 0x25b;
        protected internal const int StateError = 0x25c;

        protected internal const int StateDone2 = 0x25d;
        protected internal const int StateCanceled = 0x25e;
        protected internal const int StateSuspended = 0x25f;
        protected internal const int StateReset = 0x260;
        protected internal const int StateSeeking = 0x261;
        protected internal const int StateWaiting = 0x262;
        protected internal const int StateBusy = 0x263;
        protected internal const int StateIdle = 0x264;
        protected internal const int StateFaulted = 0x265;
        protected internal const int StateStopped = 0x266;
        /// <summary>
        /// The mode, extract and open codes each start again at 0x0, so values from different
        /// groups can be equal and cannot tell the groups apart.
        /// </summary>
        protected internal const int ModeDefault = 0x0;
        protected internal const int ModeStrict = 0x1;
        protected internal const int ModeLenient = 0x2;
        protected internal const int ExtractNone = 0x0;
        protected internal const int ExtractLeaf = 0x1;
        protected internal const int ExtractBranch = 0x2;
        protected internal const int ExtractNested = 0x3;
        protected internal const int ExtractFull = 0x4;
        protected internal const int ExtractRaw = 0x5;
        protected internal const int OpenNone = 0x0;
        protected internal const int OpenRead = 0x1;
        protected internal const int OpenWrite = 0x2;
        protected internal const int OpenAppend = 0x3;
        protected internal const int OpenCreate = 0x4;
        protected internal const int OpenTruncate = 0x5;
        protected internal const int OpenExclusive = 0x6;
        protected internal const int OpenShared = 0x7;
        /// <summary>
        /// W3C namespace identifiers for XML Signature, XML Encryption and XML Encryption 1.1.
        /// </summary>
        protected internal const string XmlDsigNamespace = "http://www.w3.org/2000/09/xmldsig#";
        protected internal const string XmlEncNamespace = "http://www.w3.org/2001/04/xmlenc#";
        protected internal const string XmlEnc11Namespace = "http://www.w3.org/2009/xmlenc11#";
        /// <summary>
        /// Signature method identifiers. Of these, TranslateSignatureUri and ClearSignatureUri only
        /// deal with the RSA-SHA1, RSA-SHA256, DSA-SHA1 and HMAC-SHA1 forms, through the short
        /// names below.
        /// </summary>
        protected internal const string RsaMd5Uri = "http://www.w3.org/2001/04/xmldsig-more#rsa-md5";
        protected internal const string RsaSha512Uri = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512";
        protected internal const string RsaSha384Uri = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384";
        protected internal const string RsaSha224Uri = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha224";
        protected internal const string RsaSha256Uri = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
        protected internal const string RsaSha1Uri = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
        protected internal const string HmacSha1Uri = "http://www.w3.org/2000/09/xmldsig#hmac-sha1";
        protected internal const string DsaSha1Uri = "http://www.w3.org/2000/09/xmldsig#dsa-sha1";
        protected internal const string EnvelopedSignatureUri = "http://www.w3.org/2000/09/xmldsig#enveloped-signature";
        protected internal const string Base64Uri = "http://www.w3.org/2000/09/xmldsig#base64";
        /// <summary>
        /// Canonicalization identifiers for exclusive, inclusive 1.0 and inclusive 1.1
        /// canonicalization, each with and without comments. C14n11WithCommentsUri is the one that
        /// the translators in this class compare against or write directly.
        /// </summary>
        protected internal const string ExcC14nUri = "http://www.w3.org/2001/10/xml-exc-c14n#";
        protected internal const string ExcC14nWithCommentsUri = "http://www.w3.org/2001/10/xml-exc-c14n#WithComments";
        protected internal const string C14nUri = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315";
        protected internal const string C14nWithCommentsUri = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments";
        protected internal const string C14n11Uri = "http://www.w3.org/2006/12/xml-c14n11";
        protected internal const string C14n11WithCommentsUri = "http://www.w3.org/2006/12/xml-c14n11#WithComments";
        /// <summary>
        /// MGF1 mask-generation identifiers from XML Encryption 1.1.
        /// </summary>
        protected internal const string Mgf1Sha1Uri = "http://www.w3.org/2009/xmlenc11#mgf1sha1";
        protected internal const string Mgf1Sha224Uri = "http://www.w3.org/2009/xmlenc11#mgf1sha224";
        protected internal const string Mgf1Sha256Uri = "http://www.w3.org/2009/xmlenc11#mgf1sha256";
        protected internal const string Mgf1Sha384Uri = "http://www.w3.org/2009/xmlenc11#mgf1sha384";
        protected internal const string Mgf1Sha512Uri = "http://www.w3.org/2009/xmlenc11#mgf1sha512";
        /// <summary>
        /// Digest identifiers are public, unlike the signature and canonicalization ones.
        /// ConvertDigestUriToName and TranslateDigestUriToName use them to move between URI and
        /// short-name form.
        /// </summary>
        public const string Sha512Uri = "http://www.w3.org/2001/04/xmlenc#sha512";
        public const string Sha384Uri = "http://www.w3.org/2001/04/xmldsig-more#sha384";
        public const string Sha256Uri = "http://www.w3.org/2001/04/xmlenc#sha256";
        public const string Sha224Uri = "http://www.w3.org/2001/04/xmldsig-more#sha224";
        public const string Sha1Uri = "http://www.w3.org/2000/09/xmldsig#sha1";
        public const string Md5Uri = "http://www.w3.org/2001/04/xmldsig-more#md5";
        /// <summary>
        /// Short names that the canonicalization and signature translators write out or expect as
        /// input.
        /// </summary>
        protected internal const string RsaSha1Name = "RSA-SHA1";
        protected internal const string RsaSha256Name = "RSA-SHA256";
        protected internal const string DsaSha1Name = "DSA-SHA1";
        protected internal const string HmacSha1Name = "HMAC-SHA1";
        protected internal const string C14nName = "C14N";
        protected internal const string C14nCommentsName = "C14N_COMMENTS";
        protected internal const string C14n11Name = "C14N11";
        protected internal const string C14n11CommentsName = "C14N11_COMMENTS";
        protected internal const string ExcC14nName = "EXC_C14N";
        protected internal const string ExcC14nCommentsName = "EXC_C14N_COMMENTS";
        protected internal const string EnvelopedName = "ENVELOPED";
        protected internal const string Base64Name = "BASE64";
        /// <summary>
        /// DigestSha1Name has the same value as Sha1Name, so a comparison with either one behaves
        /// the same.
        /// </summary>
        public const string Sha1Name = "SHA1";
        public const string Sha224Name = "SHA224";
        public const string Sha384Name = "SHA384";
        public const string Sha256Name = "SHA256";
        public const string Sha512Name = "SHA512";
        public const string Md5Name = "MD5";
        public const string DigestSha1Name = "SHA1";

        /// <summary>
        /// These kind numbers are the values GetCanonicalizationKind returns and
        /// WriteCanonicalizationUri accepts. For example, ExcC14nName gives 0x4, and 0x4 writes
        /// ExcC14nName back.
        /// </summary>
        public const int KindC14n = 0x0;
        public const int KindC14nComments = 0x1;
        public const int KindC14n11 = 0x2;
        public const int KindC14n11Comments = 0x3;
        public const int KindExcC14n = 0x4;
        public const int KindExcC14nComments = 0x5;
        /// <summary>
        /// Block cipher identifiers that GetCipherAlgorithmName and LoadNodeValue convert to and
        /// from the short names at the end of this group.
        /// </summary>
        public const string Aes256CbcUri = "http://www.w3.org/2001/04/xmlenc#aes256-cbc";
        public const string Aes128CbcUri = "http://www.w3.org/2001/04/xmlenc#aes128-cbc";
        public const string Aes128GcmUri = "http://www.w3.org/2009/xmlenc11#aes128-gcm";
        public const string Aes192GcmUri = "http://www.w3.org/2009/xmlenc11#aes192-gcm";
        public const string Aes256GcmUri = "http://www.w3.org/2009/xmlenc11#aes256-gcm";
        public const string Aes192CbcUri = "http://www.w3.org/2001/04/xmlenc#aes192-cbc";
        public const string TripleDesCbcUri = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
        public const string DesCbcUri = "http://www.w3.org/2001/04/xmlenc#des-cbc";
        /// <summary>
        /// Key-transport identifiers. IsRsaOaepAlgorithm accepts both OAEP forms and rejects the
        /// PKCS#1 v1.5 one.
        /// </summary>
        public const string RsaOaepMgf1pUri = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
        public const string RsaOaepUri = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
        public const string RsaPkcs1Uri = "http://www.w3.org/2001/04/xmlenc#rsa-1_5";
        public const string TripleDesName = "3DES";
        public const string Aes128Name = "AES128";
        public const string Aes192Name = "AES192";
        public const string Aes256Name = "AES256";
        public const string DesName = "DES";
        public const string Aes128GcmName = "AES128GCM";
        public const string Aes192GcmName = "AES192GCM";
        public const string Aes256GcmName = "AES256GCM";

        /// <summary>
        /// GetContentKind returns these kinds and WriteContentUri maps them back to ElementTypeUri
        /// and ContentTypeUri.
        /// </summary>
        public const int KindElementNode = 0x0;
        public const int KindContentNode = 0x1;
        public const string ElementTypeUri = "http://www.w3.org/2001/04/xmlenc#Element";
        public const string ContentTypeUri = "http://www.w3.org/2001/04/xmlenc#Content";
        /// <summary>
        /// A public constant; nothing in this class uses it. WriteSeparatedList takes its separator
        /// from the caller.
        /// </summary>
        public const string ListSeparator = ",";

        public const int PriorityLow = 0x0;
        public const int PriorityHigh = 0x1;

        public const int RoleOwner = 0x0;
        public const int RoleReader = 0x1;
        public const int RoleWriter = 0x2;
        public const int RoleAdmin = 0x3;

        public const int LevelZero = 0x0;
        public const int LevelOne = 0x1;
        public const int LevelTwo = 0x2;

        public const int DefaultLimit = 0x0;

        /// <summary>
        /// MaxLimit and ScoreFull have the same value.
        /// </summary>
        public const int MaxLimit = 0x64;
        public const int MinimumLimit = 0x5;
        /// <summary>
        /// Several of the score constants below repeat a value. ScoreFair, ScoreBelowFair and
        /// ScoreMedium are equal, for instance, and so are ScoreExcellent, ScoreTopTier,
        /// ScoreOutstanding and ScoreCeiling. A comparison against one of them cannot tell it from
        /// the others.
        /// </summary>
        public const int ScoreFair = 0x2d;

        public const int ScoreMedian = 0x32;
        public const int ScoreGood = 0x46;
        public const int ScoreVeryGood = 0x4b;
        public const int ScoreExcellent = 0x5f;

        public const int ScoreNone = 0x0;
        public const int ScoreFull = 0x64;
        public const int ScoreBorderline = 0x28;
        public const int ScoreStrong = 0x50;
        public const int ScoreWeak = 0x5;
        public const int ScoreBelowFair = 0x2d;
        public const int ScoreBaseline = 0x32;
        public const int ScoreTopTier = 0x5f;
        public const int ScorePoor = 0xa;
        public const int ScoreLow = 0x1e;
        public const int ScoreModerate = 0x23;
        public const int ScoreAbove = 0x41;
        public const int ScoreHighMark = 0x46;
        public const int ScoreSuperior = 0x5a;
        public const int ScoreFloor = 0x5;
        public const int ScoreQualified = 0x46;
        public const int ScoreAdvanced = 0x4b;
        public const int ScoreOutstanding = 0x5f;
        public const int ScoreMinimal = 0x5;
        public const int ScoreSmall = 0x14;
        public const int ScoreMinor = 0x19;
        public const int ScoreModest = 0x28;
        public const int ScoreMedium = 0x2d;
        public const int ScoreAverage = 0x37;
        public const int ScoreAboveAverage = 0x3c;
        public const int ScoreCeiling = 0x5f;

        /// <summary>
        /// The constructor gives both buffers fresh instances. Nothing else in this class reads or
        /// replaces them.
        /// </summary>
        protected internal ByteBuffer2 InputBuffer;
        protected internal ByteBuffer2 OutputBuffer;
        /// <summary>
        /// Stays null until SetCryptoContext is called. Every reporting and progress method checks
        /// it for null before using it.
        /// </summary>
        protected internal IScalarStore CryptoContext;
        /// <summary>
        /// Never assigned in this class, so it keeps the default of 0 here.
        /// </summary>
        internal long ByteCount;


        public PipeBase(object owner, object settings) : base(owner, settings) {
            I = new Block16CipherTransform.PlaceholderI();
            ByteBuffer2 buffer = new ByteBuffer2();
            I.T = buffer;
            InputBuffer = new ByteBuffer2();
            OutputBuffer = new ByteBuffer2();
            CryptoContext = null;
        }

        /// <summary>
        /// Turns a transform or canonicalization URI into its short name through result.i. The
        /// branches are tested in order and the first match wins. Any value that matches no branch
        /// goes to result.i unchanged, so the caller always gets some output.
        /// </summary>
        public void TranslateCanonicalizationUri(string value, ByteBuffer2 result) {
            if (MatchesToken(value, "")) {
                result.i(EnvelopedName);
            } else if (MatchesToken(value, "")) {
                result.i(PipeBase.Base64Name);
            } else if (MatchesToken(value, "")) {
                result.i(PipeBase.C14nName);
            } else if (MatchesToken(value, "")) {
                result.i(PipeBase.C14nCommentsName);
            } else {
                // This nested block carries on the same chain: its tests only run when none of the
                // four earlier branches matched.
                if (MatchesToken(value, "")) {
                    result.i(PipeBase.C14n11Name);
                } else if (MatchesToken(value, C14n11WithCommentsUri)) {
                    result.i(PipeBase.C14n11CommentsName);
                } else if (MatchesToken(value, "")) {
                    result.i(PipeBase.ExcC14nName);
                } else if (MatchesToken(value, "")) {
                    result.i(ExcC14nCommentsName);
                } else {
                    result.i(value);
                }
            }
        }

        /// <summary>
        /// Turns a digest URI into its short name. For example, Sha256Uri gives Sha256Name. A value
        /// that matches no branch makes no call to result.i, so the caller's buffer is left as it
        /// was.
        /// </summary>
        public void ConvertDigestUriToName(string value, ByteBuffer2 result) {
            if (MatchesToken(value, Sha1Uri)) {
                result.i("");
            } else if (MatchesToken(value, PipeBase.Sha224Uri)) {
                result.i(Sha224Name);
            } else if (MatchesToken(value, PipeBase.Sha256Uri)) {
                result.i(Sha256Name);
            } else if (MatchesToken(value, "")) {
                result.i(PipeBase.Sha384Name);
            } else if (MatchesToken(value, Sha512Uri)) {
                result.i(Sha512Name);
            }
        }
        /// <summary>
        /// Written the same way as ConvertDigestUriToName. If nothing matches, result.i is not
        /// called.
        /// </summary>
        public void ConvertDigestNameToUri(string value, ByteBuffer2 result) {
           if (MatchesToken(value, "")) {
                result.i("");
            } else if (MatchesToken(value, "")) {
                result.i(Sha224Name);
            } else if (MatchesToken(value, "")) {
                result.i(Sha256Name);
            } else if (MatchesToken(value, "")) {
                result.i(PipeBase.Sha384Name);
            } else if (MatchesToken(value, "")) {
                result.i(Sha512Name);
            }
        }

        /// <summary>
        /// Follows the canonicalization branches of TranslateCanonicalizationUri but leaves out the
        /// ENVELOPED and BASE64 cases and has no pass-through. An unmatched value therefore leaves
        /// result alone.
        /// </summary>
        public void TranslateCanonicalizationName(string value, ByteBuffer2 result) {
            if (MatchesToken(value, "")) {
                result.i(PipeBase.C14nName);
            } else if (MatchesToken(value, "")) {
                result.i(PipeBase.C14nCommentsName);
            } else {
                if (MatchesToken(value, "")) {
                    result.i(PipeBase.C14n11Name);
                } else if (MatchesToken(value, C14n11WithCommentsUri)) {
                    result.i(PipeBase.C14n11CommentsName);
                } else if (MatchesToken(value, "")) {
                    result.i(PipeBase.ExcC14nName);
                } else if (MatchesToken(value, "")) {
                    result.i(ExcC14nCommentsName);
                }
            }
        }

        /// <summary>
        /// Turns a signature method value into one of four short names. If nothing matches,
        /// result.i is not called.
        /// </summary>
        public void TranslateSignatureUri(string value, ByteBuffer2 result) {
            if (MatchesToken(value, "")) {
                result.i(PipeBase.RsaSha1Name);
            } else if (MatchesToken(value, "")) {
                result.i(PipeBase.RsaSha256Name);
            } else if (MatchesToken(value, "")) {
                result.i(DsaSha1Name);
            } else if (MatchesToken(value, "")) {
                result.i(HmacSha1Name);
            }
        }

        /// <summary>
        /// Works in the opposite direction to TranslateCanonicalizationUri: it compares against the
        /// short names. The C14N11_COMMENTS branch writes C14n11WithCommentsUri. As in the forward
        /// method, an unmatched value is written through unchanged.
        /// </summary>
        public void NormalizeCanonicalizationUri(string value, ByteBuffer2 result) {
            if (MatchesToken(value, EnvelopedName)) {
                result.i("");
            } else if (MatchesToken(value, PipeBase.Base64Name)) {
                result.i("");
            } else if (MatchesToken(value, PipeBase.C14nName)) {
                result.i("");
            } else if (MatchesToken(value, PipeBase.C14nCommentsName)) {
                result.i("");
            } else {
                if (MatchesToken(value, PipeBase.C14n11Name)) {
                    result.i("");
                } else if (MatchesToken(value, PipeBase.C14n11CommentsName)) {
                    result.i(C14n11WithCommentsUri);
                } else if (MatchesToken(value, PipeBase.ExcC14nName)) {
                    result.i("");
                } else if (MatchesToken(value, ExcC14nCommentsName)) {
                    result.i("");
                } else {
                    result.i(value);
                }
            }
        }
        /// <summary>
        /// Goes by its comparisons rather than its name: the input is a short digest name and the
        /// output is a URI. For example, Sha224Name gives Sha224Uri and Md5Name gives Md5Uri. An
        /// unmatched value makes no call.
        /// </summary>
        public void TranslateDigestUriToName(string value, ByteBuffer2 result) {
            if (MatchesToken(value, "")) {
                result.i(Sha1Uri);
            } else if (MatchesToken(value, Sha224Name)) {
                result.i(PipeBase.Sha224Uri);
            } else if (MatchesToken(value, Sha256Name)) {
                result.i(PipeBase.Sha256Uri);
            } else if (MatchesToken(value, PipeBase.Sha384Name)) {
                result.i("");
            } else if (MatchesToken(value, Sha512Name)) {
                result.i(Sha512Uri);
            } else if (MatchesToken(value, PipeBase.Md5Name)) {
                result.i(PipeBase.Md5Uri);
            }
        }

        /// <summary>
        /// Checks short digest names, MD5 included, and passes the literal from the matching branch
        /// to result.i. Unrecognized names make no call.
        /// </summary>
        public void ClearDigestMethodUri(string value, ByteBuffer2 result) {
            if (MatchesToken(value, "")) {
                result.i("");
            } else if (MatchesToken(value, Sha224Name)) {
                result.i("");
            } else if (MatchesToken(value, Sha256Name)) {
                result.i("");
            } else if (MatchesToken(value, PipeBase.Sha384Name)) {
                result.i("");
            } else if (MatchesToken(value, Sha512Name)) {
                result.i("");
            } else if (MatchesToken(value, PipeBase.Md5Name)) {
                result.i("");
            }
        }

        /// <summary>
        /// Recognizes the six canonicalization short names. C14N11_COMMENTS is the only branch that
        /// writes a visible URI. An unknown name makes no call.
        /// </summary>
        public void ClearCanonicalizationUri(string value, ByteBuffer2 result) {
            if (MatchesToken(value, PipeBase.C14nName)) {
                result.i("");
            } else if (MatchesToken(value, PipeBase.C14nCommentsName)) {
                result.i("");
            } else {
                if (MatchesToken(value, PipeBase.C14n11Name)) {
                    result.i("");
                } else if (MatchesToken(value, PipeBase.C14n11CommentsName)) {
                    result.i(C14n11WithCommentsUri);
                } else if (MatchesToken(value, PipeBase.ExcC14nName)) {
                    result.i("");
                } else if (MatchesToken(value, ExcC14nCommentsName)) {
                    result.i("");
                }
            }
        }

        /// <summary>
        /// Checks the four signature short names. An unknown name makes no call to result.i.
        /// </summary>
        public void ClearSignatureUri(string value, ByteBuffer2 result) {
            if (MatchesToken(value, PipeBase.RsaSha1Name)) {
                result.i("");
            } else if (MatchesToken(value, PipeBase.RsaSha256Name)) {
                result.i("");
            } else if (MatchesToken(value, DsaSha1Name)) {
                result.i("");
            } else if (MatchesToken(value, HmacSha1Name)) {
                result.i("");
            }
        }

        /// <summary>
        /// Maps a canonicalization short name to its Kind value from 0x0 to 0x5. A name that is not
        /// recognized also returns 0x0, the same as C14N, so a zero result does not show whether
        /// the input matched.
        /// </summary>
        public int GetCanonicalizationKind(string value) {
            if (MatchesToken(value, PipeBase.C14nName)) {
                return 0x0;
            }
            if (MatchesToken(value, PipeBase.C14nCommentsName)) {
                return 0x1;
            }
            if (MatchesToken(value, PipeBase.C14n11Name)) {
                return 0x2;
            }
            if (MatchesToken(value, PipeBase.C14n11CommentsName)) {
                return 0x3;
            }
            if (MatchesToken(value, PipeBase.ExcC14nName)) {
                return 0x4;
            }

            return MatchesToken(value, ExcC14nCommentsName) ? 0x5 : 0x0;
        }

        /// <summary>
        /// Works in the opposite direction to GetCanonicalizationKind. Any kind outside 0x0 to 0x5
        /// falls back to C14nName. For example, kind 0x3 writes C14N11_COMMENTS, and kind 9 writes
        /// C14N.
        /// </summary>
        public void WriteCanonicalizationUri(int kind, ByteBuffer2 result) {
            if (kind == 0x0) {
                result.i(PipeBase.C14nName);
            } else if (kind == 0x1) {
                result.i(PipeBase.C14nCommentsName);
            } else if (kind == 0x2) {
                result.i(PipeBase.C14n11Name);
            } else if (kind == 0x3) {
                result.i(PipeBase.C14n11CommentsName);
            } else if (kind == 0x4) {
                result.i(PipeBase.ExcC14nName);
            } else if (kind == 0x5) {
                result.i(ExcC14nCommentsName);
            } else {
                result.i(PipeBase.C14nName);
            }
        }

        /// <summary>
        /// Static, since it uses only the static MatchesToken and no instance state. Unlike the
        /// other Clear methods, its final else also calls result.i, so every input produces a
        /// write.
        /// </summary>
        public static void ClearDigestUri(string value, ByteBuffer2 result) {
            if (MatchesToken(value, Sha224Name)) {
                result.i("");
            } else if (MatchesToken(value, Sha256Name)) {
                result.i("");
            } else if (MatchesToken(value, PipeBase.Sha384Name)) {
                result.i("");
            } else if (MatchesToken(value, Sha512Name)) {
                result.i("");
            } else {
                result.i("");
            }
        }
        /// <summary>
        /// Maps a block cipher URI to its short name, such as Aes192CbcUri to AES192. A URI that is
        /// not recognized returns TripleDesName, so "3DES" also stands for no match.
        /// </summary>
        public string GetCipherAlgorithmName(string value) {
            if (MatchesToken(value, TripleDesCbcUri)) {
                return TripleDesName;
            }
            if (MatchesToken(value, Aes128CbcUri)) {
                return Aes128Name;
            }
            if (MatchesToken(value, Aes192CbcUri)) {
                return Aes192Name;
            }
            if (MatchesToken(value, Aes256CbcUri)) {
                return Aes256Name;
            }
            if (MatchesToken(value, DesCbcUri)) {
                return DesName;
            }
            if (MatchesToken(value, Aes128GcmUri)) {
                return Aes128GcmName;
            }
            if (MatchesToken(value, Aes192GcmUri)) {
                return Aes192GcmName;
            }
            return MatchesToken(value, Aes256GcmUri) ? Aes256GcmName : TripleDesName;
        }

        /// <summary>
        /// Works in the opposite direction to GetCipherAlgorithmName. DES comes last in the order
        /// but still maps to DesCbcUri. An unknown name makes no call to result.i.
        /// </summary>
        public void LoadNodeValue(string value, ByteBuffer2 result) {
            if (MatchesToken(value, TripleDesName)) {
                result.i(TripleDesCbcUri);
            } else if (MatchesToken(value, Aes128Name)) {
                result.i(Aes128CbcUri);
            } else if (MatchesToken(value, Aes192Name)) {
                result.i(Aes192CbcUri);
            } else if (MatchesToken(value, Aes256Name)) {
                result.i(Aes256CbcUri);
            } else if (MatchesToken(value, Aes128GcmName)) {
                result.i(Aes128GcmUri);
            } else if (MatchesToken(value, Aes192GcmName)) {
                result.i(Aes192GcmUri);
            } else if (MatchesToken(value, Aes256GcmName)) {
                result.i(Aes256GcmUri);
            } else if (MatchesToken(value, DesName)) {
                result.i(DesCbcUri);
            }
        }

        /// <summary>
        /// ElementTypeUri gives 0x0 and ContentTypeUri gives 0x1. Any other value also gives 0x0,
        /// so unknown input counts as the element kind.
        /// </summary>
        public int GetContentKind(string value) {
            if (MatchesToken(value, ElementTypeUri)) {
                return 0x0;
            }
            return MatchesToken(value, ContentTypeUri) ? 0x1 : 0x0;
        }

        /// <summary>
        /// Only kinds 0x0 and 0x1 write anything. Any other kind leaves result untouched.
        /// </summary>
        public void WriteContentUri(int kind, ByteBuffer2 result) {
            if (kind == 0x0) {
                result.i(ElementTypeUri);
            } else if (kind == 0x1) {
                result.i(ContentTypeUri);
            }
        }

        /// <summary>
        /// Gives a digest kind number. SHA384 is tested before SHA256 but returns 0x3, while SHA256
        /// returns 0x2, so the order of the tests does not follow the numbers. MD5 returns 0x7.
        /// Unmatched input returns 0x0, the same as the first branch.
        /// </summary>
        public int GetDigestKind(string value) {
            if (MatchesToken(value, "")) {
                return 0x0;
            }
            if (MatchesToken(value, Sha224Name)) {
                return 0x1;
            }
            if (MatchesToken(value, PipeBase.Sha384Name)) {
                return 0x3;
            }
            if (MatchesToken(value, Sha256Name)) {
                return 0x2;
            }
            if (MatchesToken(value, Sha512Name)) {
                return 0x4;
            }
            return MatchesToken(value, PipeBase.Md5Name) ? 0x7 : 0x0;
        }

        /// <summary>
        /// Both buffers first get the whole name. The position that localName.jS returns for ":"
        /// then picks one of three branches. A value greater than 0 passes colonIndex + 1 to
        /// localName.jO and the range (0, colonIndex) to prefix.N. A value of exactly 0 is handled
        /// on its own with jO(1). A negative value only calls prefix.K.
        /// </summary>
        public void SplitQualifiedName(string name, ByteBuffer2 prefix, ByteBuffer2 localName) {
            localName.i(name);
            prefix.i(name);
            int colonIndex = localName.jS(":");
            if (colonIndex > 0) {
                localName.jO(colonIndex + 1);
                prefix.N(0x0, colonIndex);
            } else if (colonIndex == 0) {
                localName.jO(0x1);
                prefix.K();
            } else {
                prefix.K();
            }
        }

        /// <summary>
        /// Calls lines.K before the loop, then hands text and separator to reader.f and loops while
        /// reader.Q() is true. Each piece from reader.b() goes through one reused buffer. A piece
        /// is added to lines only when buffer.S() is above 0 after buffer.Y.
        /// </summary>
        public void WriteWrappedBase64(string text, string separator, FormVariableList lines) {
            ByteBuffer2 buffer = new ByteBuffer2();
            QueryStringReader reader = new QueryStringReader();
            lines.K();
            reader.f(text, separator);
            while (reader.Q()) {
                buffer.i(reader.b());
                buffer.Y();
                if (buffer.S() > 0) {
                    lines.j(buffer.Q());
                }
            }
        }

        /// <summary>
        /// Has the same loop as WriteWrappedBase64 with two differences: it calls reader.j(false)
        /// before the loop, and it adds every piece to lines with no size check.
        /// </summary>
        public void WriteBase64Blocks(string text, string separator, FormVariableList lines) {
            ByteBuffer2 buffer = new ByteBuffer2();
            QueryStringReader reader = new QueryStringReader();
            lines.K();
            reader.f(text, separator);
            reader.j(false);
            while (reader.Q()) {
                buffer.i(reader.b());
                buffer.Y();
                lines.j(buffer.Q());
            }
        }

        /// <summary>
        /// Calls result.K first, then passes each item to result.O. The separator goes in before
        /// every item except index 0, so three items get two separators and an empty list gets
        /// none.
        /// </summary>
        public void WriteSeparatedList(FormVariableList items, string separator, ByteBuffer2 result) {
            result.K();
            for (var i = 0x0; i < items.r(); i++) {
                if (i > 0x0) {
                    result.O(separator);
                }
                result.O(items.a(i));
            }
        }

        /// <summary>
        /// Static and builds a new ByteBuffer2 on each call, so it shares no state with I.T. Nearly
        /// every translator above depends on it.
        /// </summary>
        public static bool MatchesToken(string value, string token) {
            ByteBuffer2 buffer = new ByteBuffer2();
            buffer.i(value);
            return buffer.jF(token);
        }

        /// <summary>
        /// Uses a fresh buffer like MatchesToken, but tests with jj where MatchesToken uses jF.
        /// </summary>
        public bool ContainsToken(string value, string token) {
            ByteBuffer2 buffer = new ByteBuffer2();
            buffer.i(value);
            return buffer.jj(token);
        }

        /// <summary>
        /// Unlike MatchesToken and ContainsToken, this works on the shared I.T buffer, so it
        /// overwrites whatever an earlier Format call put there.
        /// </summary>
        public bool MatchesTokenPattern(string value, string pattern) {
            I.T.i(value);
            return I.T.jc(pattern);
        }

        /// <summary>
        /// Loads format into the shared I.T and passes the "{0}" placeholder and the value to
        /// I.T.fG. The returned string comes from I.T.Q(), so a later call on this instance reuses
        /// the same buffer.
        /// </summary>
        public string FormatOne(string format, string value) {
            I.T.i(format);
            I.T.fG("{0}", value);
            return I.T.Q();
        }

        /// <summary>
        /// Works like FormatOne, with "{0}" and "{1}" passed to fG in that order.
        /// </summary>
        public string FormatTwo(string format, string first, string second) {
            I.T.i(format);
            I.T.fG("{0}", first);
            I.T.fG("{1}", second);
            return I.T.Q();
        }

        /// <summary>
        /// The number is converted in its own local ByteBuffer2, so building it does not touch I.T
        /// while the format is loaded there. Its string then fills "{2}".
        /// </summary>
        public string FormatTwoWithInt(string format, string first, string second, int number) {
            ByteBuffer2 buffer = new ByteBuffer2();
            buffer.S(number);
            I.T.i(format);
            I.T.fG("{0}", first);
            I.T.fG("{1}", second);
            I.T.fG("{2}", buffer.Q());
            return I.T.Q();
        }

        /// <summary>
        /// Same as FormatTwo, with a third value passed for "{2}".
        /// </summary>
        public string FormatThree(string format, string first, string second, string third) {
            I.T.i(format);
            I.T.fG("{0}", first);
            I.T.fG("{1}", second);
            I.T.fG("{2}", third);
            return I.T.Q();
        }

        /// <summary>
        /// Loads text into I.T and passes value to I.T.O. No placeholders are involved.
        /// </summary>
        public string FormatWithValue(string text, string value) {
            I.T.i(text);
            I.T.O(value);
            return I.T.Q();
        }

        /// <summary>
        /// Checks index against I.T.S() after loading text. If index is that value or larger,
        /// I.T.K() is called rather than jO, so jO never receives an index at or past that limit.
        /// </summary>
        public string FormatIndexed(string text, int index) {
            I.T.i(text);
            if (index >= I.T.S()) {
                I.T.K();
                return I.T.Q();
            }
            I.T.jO(index);
            return I.T.Q();
        }

        /// <summary>
        /// Passes start and length to I.T.N directly. This method adds no range checks of its own.
        /// </summary>
        public string FormatRange(string text, int start, int length) {
            I.T.i(text);
            I.T.N(start, length);
            return I.T.Q();
        }

        /// <summary>
        /// Converts value in a separate buffer first, then hands the string to FormatOne, which
        /// alone uses I.T.
        /// </summary>
        public string FormatInt(string format, int value) {
            ByteBuffer2 buffer = new ByteBuffer2();
            buffer.S(value);
            return FormatOne(format, buffer.Q());
        }

        /// <summary>
        /// Loads text into I.T and passes key and defaultValue to I.T.z. The result is whatever z
        /// returns.
        /// </summary>
        public int LookupInt(string text, string key, int defaultValue) {
            I.T.i(text);
            return I.T.z(key, defaultValue);
        }

        /// <summary>
        /// True for either RSA-OAEP identifier, the mgf1p form or the XML Encryption 1.1 form.
        /// False for any other value, including RsaPkcs1Uri.
        /// </summary>
        public static bool IsRsaOaepAlgorithm(string value) {
            return MatchesToken(value, RsaOaepMgf1pUri) || MatchesToken(value, RsaOaepUri);
        }

        public IScalarStore GetCryptoContext() {
            return CryptoContext;
        }

        /// <summary>
        /// Passing null turns off all of the reporting and progress methods below.
        /// </summary>
        public void SetCryptoContext(IScalarStore context) {
            CryptoContext = context;
        }
        /// <summary>
        /// The message goes only to CryptoContext.ReportMessage. With no context set, it is dropped
        /// and nothing is thrown.
        /// </summary>
        public void ReportEvent(string message, int level) {
            if (CryptoContext != null) {
                CryptoContext.ReportMessage(message, level);
            }
        }

        /// <summary>
        /// Info, warning and error use levels 0x1, 0x2 and 0x3.
        /// </summary>
        public void ReportInfo(string message) {
            ReportEvent(message, 0x1);
        }

        public void ReportWarning(string message) {
            ReportEvent(message, 0x2);
        }

        public void ReportError(string message) {
            ReportEvent(message, 0x3);
        }

        /// <summary>
        /// Goes by the calls rather than the names: ReportPercent sets the progress minimum and
        /// ReportStep sets the progress maximum.
        /// </summary>
        public void ReportPercent(int value) {
            if (CryptoContext != null) {
                CryptoContext.SetProgressMin(value);
            }
        }

        public void ReportStep(int value) {
            if (CryptoContext != null) {
                CryptoContext.SetProgressMax(value);
            }
        }

        /// <summary>
        /// Returns the context's progress minimum, or 0 when there is no context. GetCurrentRound
        /// does the same with the maximum.
        /// </summary>
        public int GetCompressionId() {
            if (CryptoContext != null) {
                return CryptoContext.GetProgressMin();
            }
            return 0x0;
        }

        public int GetCurrentRound() {
            if (CryptoContext != null) {
                return CryptoContext.GetProgressMax();
            }
            return 0x0;
        }

        /// <summary>
        /// Passes all three arguments straight to CryptoContext.UpdateValue. The flags array is the
        /// caller's own.
        /// </summary>
        public void ApplyRoundState(int value, int step, bool[] flags) {
            if (CryptoContext != null) {
                CryptoContext.UpdateValue(value, step, flags);
            }
        }

        /// <summary>
        /// Reads the current position, minimum and maximum back from the context and passes them
        /// unchanged, so only first and second change. Both flags entries are false when passed.
        /// </summary>
        public void StartRound(int first, int second) {
            if (CryptoContext != null) {
                bool[] flags = new bool[0x2];
                flags[0x0] = false;
                CryptoContext.SetProgress(CryptoContext.GetProgressPosition(), CryptoContext.GetProgressMin(), CryptoContext.GetProgressMax(), first, second, flags);
            }
        }

        /// <summary>
        /// Like StartRound, except min and max come from the caller. The position is still read
        /// from the context.
        /// </summary>
        public void SetRoundState(int min, int max, int first, int second) {
            if (CryptoContext != null) {
                bool[] flags = new bool[0x2];
                flags[0x0] = false;
                CryptoContext.SetProgress(CryptoContext.GetProgressPosition(), min, max, first, second, flags);
            }
        }

        /// <summary>
        /// Adds delta to the stored position. For example, a position of 100 and a delta of 20 give
        /// SetProgressPosition(120). The position passed to UpdatePosition is read again afterwards
        /// rather than computed here.
        /// </summary>
        public void AdvanceOffset(long delta, int step) {
            if (CryptoContext != null) {
                bool[] flags = new bool[0x2];
                flags[0x0] = false;
                CryptoContext.SetProgressPosition(CryptoContext.GetProgressPosition() + delta);
                CryptoContext.UpdatePosition(CryptoContext.GetProgressPosition(), step, flags);
            }
        }

        /// <summary>
        /// Only acts when parser.HasXPathNode(xpath) is true; otherwise result is left untouched.
        /// ValidateXPath is called on the same parser before the attribute is read, and true is
        /// passed as the second argument to FindAttributeValue.
        /// </summary>
        public void WriteNodeOnce(MarkupParser parser, string xpath, string attributeName, ByteBuffer2 result) {
            if (parser.HasXPathNode(xpath)) {
                parser.ValidateXPath(xpath);
                result.i(parser.FindAttributeValue(attributeName, true));
            }
        }

        /// <summary>
        /// Uses the same guard and order as WriteNodeOnce but writes parser.GetNodeAttributes(),
        /// whatever the method name suggests.
        /// </summary>
        public void WriteNodeText(MarkupParser parser, string xpath, ByteBuffer2 result) {
            if (parser.HasXPathNode(xpath)) {
                parser.ValidateXPath(xpath);
                result.i(parser.GetNodeAttributes());
            }
        }

        /// <summary>
        /// Uses the same guard and order, but writes parser.GetNodeValue().
        /// </summary>
        public void WriteNodeValue(MarkupParser parser, string xpath, ByteBuffer2 result) {
            if (parser.HasXPathNode(xpath)) {
                parser.ValidateXPath(xpath);
                result.i(parser.GetNodeValue());
            }
        }

        /// <summary>
        /// Compares target.P() with value. If they are equal it calls target.b(), and otherwise it
        /// passes value to target.S.
        /// </summary>
        public void SetOrClearFlag(ExtensionChecks target, int value) {
            if (target.P() == value) {
                target.b();
            } else {
                target.S(value);
            }
        }

        /// <summary>
        /// True if any one of the three arrays has a non-zero length. Because || short-circuits, qM
        /// is only called when the first two arrays are empty.
        /// </summary>
        public bool HasContent(ByteSource source) {
            return source.qV().Length > 0 || source.G().Length > 0 || source.qM().Length > 0;
        }
        /// <summary>
        /// Reads the string from xU before calling V on the same object, then hands that captured
        /// string to result.i.
        /// </summary>
        public void ReadProcessOutput(ByteBuffer2 result) {
            var tempFile = ByteEncoder.m("ipw", "tmp");
            string text = tempFile.xU();
            tempFile.V();
            result.i(text);
        }

        /// <summary>
        /// A null or empty path returns before any ByteEncoder is created. Any exception from the
        /// constructor or from V is caught and discarded, so the caller returns normally either
        /// way.
        /// </summary>
        public void RunProcess(string path) {
            if (path == null || path.Length == 0)
                return;
            try {
                new ByteEncoder(path).V();
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Follows WriteNodeText but sends the attributes to writer.X rather than to a ByteBuffer2.
        /// </summary>
        public void WriteNodeToWriter(MarkupParser parser, string xpath, ExtensionChecks writer) {
            if (parser.HasXPathNode(xpath)) {
                parser.ValidateXPath(xpath);
                writer.X(parser.GetNodeAttributes());
            }
        }

        /// <summary>
        /// Follows WriteNodeValue but sends the value to writer.X.
        /// </summary>
        public void WriteNodeValueToWriter(MarkupParser parser, string xpath, ExtensionChecks writer) {
            if (parser.HasXPathNode(xpath)) {
                parser.ValidateXPath(xpath);
                writer.X(parser.GetNodeValue());
            }
        }

        /// <summary>
        /// The constructor does not assign Generator, so it stays null until code outside this
        /// class sets it.
        /// </summary>
        internal sealed class RandomSource {
            internal System.Security.Cryptography.RandomNumberGenerator Generator;

            internal RandomSource() {
            }
        }

    }

}

/*
 * Builds the value of an HTTP Digest Authorization header. Credentials and the request method, URI
 * and body are set first. ParseChallenge then pulls realm, nonce, opaque, algorithm and qop out of
 * the challenge text with GetParameter, and derives a client nonce when a qop is chosen.
 * BuildAuthorizationHeader advances the nonce count and then calls ComputeResponse, so the nc
 * field and the count hashed into the response agree. Reset drops only challenge state, while
 * ResetState also clears credentials and the request target.
 */
using System.Net.Sockets;
using System.Web;
using nsoftware.core;
using nsoftware;

namespace Asn1Codec {
    internal sealed class DigestAuthenticator {
        private string realm;
        private string qop;
        private string nonce;
        private string opaque;
        private string algorithm;
        /// <summary>
        /// Starts at 0 after each challenge and is raised once per built header, so the first
        /// header after ParseChallenge sends 1.
        /// </summary>
        private int nonceCount;
        private string userName;
        private string password;
        private string uri;
        private EncodedText.Envelope request;

        /// <summary>
        /// Keeps credentials and the request target, but the client nonce in request.Label and the
        /// count go with the challenge.
        /// </summary>
        public void Reset() {
            realm = "";
            qop = "";
            nonce = "";
            opaque = "";
            algorithm = "MD5";
            request.Label = "";
            nonceCount = 0;
        }

        public void ResetState() {
            Reset();
            userName = "";
            password = "";
            uri = "";
            request.Source = "";
            request.Payload = new byte[0];
        }

        /// <summary>
        /// ResetState runs last and, through Reset, turns the empty algorithm set here into MD5.
        /// </summary>
        public DigestAuthenticator() {
            realm = "";
            qop = "";
            nonce = "";
            opaque = "";
            algorithm = "";
            request.Label = "";
            nonceCount = 0;
            userName = "";
            password = "";
            uri = "";
            request.Source = "";
            request.Payload = new byte[0];
            ResetState();

        }

        public void SetCredentials(string user, string pass) {
            userName = user;
            password = pass;
        }

        public void SetRequestTarget(string method, string requestUri, byte[] body) {
            request.Source = method;
            uri = requestUri;
            request.Payload = body;

            // A null body becomes an empty array so the auth-int branch of ComputeResponse has
            // bytes to decode.
            if (request.Payload == null)
                request.Payload = new byte[0];
        }

        public void ParseChallenge(string challenge) {
            // Clearing first keeps an earlier challenge's client nonce and count from carrying
            // over.
            Reset();

            this.qop = GetParameter(challenge, "qop");
            algorithm = GetParameter(challenge, "algorithm");

            if (StringLengthHelper.J<string>(algorithm, 182, 149) == 0)
                algorithm = "MD5";

            realm = GetParameter(challenge, "realm");
            nonce = GetParameter(challenge, "nonce");
            opaque = GetParameter(challenge, "opaque");

            var options = default(string[]);
            // An offered list such as "auth-int,auth" narrows to the first listed option equal to
            // auth or auth-int, here auth-int; with no match qop stays empty and the response
            // omits nc, cnonce and qop.
            if (StringLengthHelper.J<string>(this.qop, 234, 201) > 0) {
                options = TextCodec3.V(this.qop, ",", true);
                this.qop = "";

                for (int index = 0; index < options.Length; index++) {
                    if (XmlName.AreEqual<string, string>(options[index], "auth", 200, 191) || XmlName.AreEqual<string, string>(options[index], "auth-int", 461, 442)) {
                        this.qop = options[index];
                        break;
                    }
                }
            }

            // With a qop chosen, the challenge values and ArrayCopier.P() are joined and passed
            // through HashHex to form the client nonce, and counting restarts.
            if (StringLengthHelper.J<string>(this.qop, 77, 110) > 0 && !TripleDesHelper.MatchStrings<string, string>(request.Label, "*", 108, 95)) {
                request.Label = TextValue2.JoinStrings(new object[]
                                {
                                             this.qop,
                                             algorithm,
                                             realm,
                                             nonce,
                                             opaque,
                                             ArrayCopier.P()
                                         }, 696, 'ʩ') as string;
                request.Label = HashHex(6, request.Label);
                nonceCount = 0;
            }

        }

        /// <summary>
        /// Follows the Digest scheme: HA1 from user:realm:password, HA2 from method:uri, then a
        /// final hash over the hashed HA1 and the nonce, qop fields and hashed HA2. nonceCount is
        /// read here but not raised, so the caller must advance it first.
        /// </summary>
        public string ComputeResponse() {
            int hashMode = -1;
            string clientNonce = request.Label;

            if (TripleDesHelper.MatchStrings<string, string>(clientNonce, "*", 311, 260))
                clientNonce = TextCodec3.SubstringFrom(clientNonce, 1);

            string ha1 = "";

            if (TripleDesHelper.MatchStrings<string, string>(algorithm, "MD5", 951, 900)) {
                hashMode = 6;

                ha1 = NamespaceXmlWriter.JoinStrings(new string[]
                               {
                                            userName,
                                            ":",
                                            realm,
                                            ":",
                                            password
                                        }, 789, '͇') as string;

                // MD5-sess replaces HA1 with hash(user:realm:password):nonce:cnonce.
                if (XmlName.AreEqual<string, string>(algorithm, "MD5-sess", 146, 229))
                    ha1 = NamespaceXmlWriter.JoinStrings(new string[]
                                   {
                                                HashHex(hashMode, ha1),
                                                ":",
                                                nonce,
                                                ":",
                                                clientNonce
                                            }, 150, 'Ä') as string;
            }

            var ha2 = MessageBuilder.M<string, string, string>(this.request.Source, ":", uri, 61, '\\');

            // auth-int appends the hash of the body, decoded to text, to method:uri.
            if (TextCodec3.EqualsIgnoreCase(this.qop, "auth-int"))
                ha2 = MessageBuilder.M<string, string, string>(ha2, ":", HashHex(hashMode, TextCodec3.DecodeDefaultText(this.request.Payload)), 1018, 'Λ');

            // With nonce "n1", qop "auth" and cnonce "c1" this becomes "n1:" + count text +
            // ":c1:auth:" + hash(HA2); without a qop it is "n1:" + hash(HA2).
            string response = AtomFeed.ConcatValues<string, string>(nonce, ":", 735, 742);

            if (StringLengthHelper.J<string>(qop, 719, 748) > 0) {
                // nonceCount as 4 big-endian bytes, put through the same last conversion as
                // HashHex, which is the text the header's nc field carries.
                var count = TextCodec3.DecodeDefaultText(TextCodec3.P(8, TextCodec3.IntToBigEndianBytes(this.nonceCount, 4)));

                response = string.Concat(new string[]
                               {
                                            response,
                                            count,
                                            ":",
                                            clientNonce,
                                            ":",
                                            this.qop,
                                            ":"
                                        });
            }

            response = response + HashHex(hashMode, ha2);
            // HashPair puts ':' between its arguments, giving hash(hash(HA1) + ':' + response).
            response = HashPair(hashMode, HashHex(hashMode, ha1), response);

            return response;
        }

        /// <summary>
        /// Gives an empty string unless the guard on userName and nonce passes. Otherwise the
        /// fields go out in a fixed order, with qop only when one was chosen and opaque only when
        /// it is non-empty.
        /// </summary>
        public string BuildAuthorizationHeader() {
            if (StringLengthHelper.J<string>(this.userName, 809, 778) == 0 || StringLengthHelper.J<string>(nonce, 94, 125) == 0)
                return "";

            TextBuilder header = new TextBuilder(MessageBuilder.M<string, string, string>("Digest username=\"", userName, "\"", 372, 'ĕ'));

            header.Append(MessageBuilder.M<string, string, string>(", realm=\"", this.realm, "\"", 570, 'ɛ'));

            if (StringLengthHelper.J<string>(qop, 167, 132) > 0) {
                header.Append(MessageBuilder.M<string, string, string>(", qop=\"", qop, "\"", 40, 'I'));
            }

            header.Append(MessageBuilder.M<string, string, string>(", algorithm=\"", algorithm, "\"", 924, 'Ͻ'));
            header.Append(MessageBuilder.M<string, string, string>(", uri=\"", this.uri, "\"", 553, 'Ɉ'));
            header.Append(MessageBuilder.M<string, string, string>(", nonce=\"", this.nonce, "\"", 56, 'Y'));

            // Raised before ComputeResponse runs so the header and the response use the same
            // count.
            var countBytes = TextCodec3.P(8, TextCodec3.IntToBigEndianBytes(this.nonceCount = this.nonceCount + 1, 4));
            header.Append(AtomFeed.ConcatValues<string, string>(", nc=", TextCodec3.DecodeDefaultText(countBytes), 824, 769));

            // A label passing the "*" check loses its first character here just as in
            // ComputeResponse, so cnonce matches the hashed value.
            var clientNonce = this.request.Label;

            if (TripleDesHelper.MatchStrings<string, string>(clientNonce, "*", 180, 135))
                clientNonce = TextCodec3.SubstringFrom(clientNonce, 1);

            header.Append(MessageBuilder.M<string, string, string>(", cnonce=\"", clientNonce, "\"", 56, 'Y'));

            header.Append(", response=\"" + ComputeResponse() + "\"");

            if (opaque.Length > 0) {
                header.Append(", opaque=\"" + opaque + "\"");
            }

            return header.ToText();
        }

        /// <summary>
        /// Returns the text after the first name= in the challenge, or "" if absent. An opening
        /// quote sets the quote count to 1 and is skipped; later quotes lower it, and a comma ends
        /// the value only at count 0. For realm="a,b", nonce="x" the inner comma is ignored, the
        /// closing quote brings the count to 0, the next comma sets end, and end steps back over
        /// the quote, giving a,b.
        /// </summary>
        private static string GetParameter(string text, string name) {
            int start = 0;
            int end = -1;
            int quotes = 0;

            start = CHTTPContextWrapper.IndexOfString<string, string>(text, AtomFeed.ConcatValues<string, string>(name, "=", 933, 924), 89, 'r');

            if (start == -1)
                return "";

            start += StringLengthHelper.J<string>(name, 63, 28) + 1;

            if (CryptoHelpers.GetCharAt<string>(text, start, 141, 166) == '"')
                start += quotes += 1;

            for (int index = start; index < StringLengthHelper.J<string>(text, 572, 543) && end == -1; index++) {
                switch (CryptoHelpers.GetCharAt<string>(text, index, 87, 124)) {
                    case ',':
                        if (quotes == 0)
                            end = index;

                        if (end > 0 && CryptoHelpers.GetCharAt<string>(text, end - 1, 664, 691) == '"')
                            end--;

                        break;
                    case '"':
                        quotes--;
                        break;
                }
            }

            // With no ending comma the value runs to the end of the text, and a closing quote at
            // the end is dropped.
            if (end == -1) {
                end = text.Length;
                if (end > start && text[end - 1] == '"')
                    end--;
            }

            return (string)TextCodec3.SubstringRange(text, start, end);
        }

        /// <summary>
        /// Encodes the text, applies TextCodec3.P with the given mode and then with 8, and decodes
        /// the result back to a string.
        /// </summary>
        private static string HashHex(int mode, string text) {
            byte[] data = TextCodec3.EncodeDefault(text);
            data = TextCodec3.P(mode, data);
            data = TextCodec3.P(8, data);
            var result = TextCodec3.DecodeDefaultText(data);

            return result;
        }

        private static string HashPair(int mode, string first, string second) {
            var result = HashHex(mode, MessageBuilder.M<string, string, string>(first, ":", second, 758, 'ʗ'));

            return result;
        }
    }

}

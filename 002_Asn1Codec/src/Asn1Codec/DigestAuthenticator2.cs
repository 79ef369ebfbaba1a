/*
 * Builds HTTP Digest Authorization header values. Credentials and the request method, URI and body
 * are stored first. ParseChallenge reads a server challenge and chooses a qop and a client nonce.
 * BuildAuthorizationHeader advances the nonce count and embeds the response that ComputeResponse
 * derives from the same shared state. GetDirective pulls single directives out of the challenge
 * text, and Hash chains two byte transforms to turn each input into text.
 */
using System;

namespace Asn1Codec
{
    internal sealed partial class DigestAuthenticator2
    {
        private string realm;
        private string algorithm;
        private string user;
        private string password;
        /// <summary>
        /// Holds challenge and request values under reused field names: fileName is the chosen qop,
        /// directory the nonce, title the opaque value, path the client nonce, order the nonce
        /// count, version the method, encoding the URI and data the body.
        /// </summary>
        private IncludeCTag.IncludedFile state;

        /// <summary>
        /// Clears only what a challenge sets, keeping credentials and request details, and sets
        /// algorithm back to MD5 so a challenge with no algorithm directive still yields a
        /// response.
        /// </summary>
        public void ResetState()
        {
            realm = "";
            state.fileName = "";
            state.directory = "";
            state.title = "";
            algorithm = "MD5";
            state.path = "";
            state.order = 0;
        }

        /// <summary>
        /// Also clears credentials and request details, leaving the body as an empty array rather
        /// than null.
        /// </summary>
        public void ResetAll()
        {
            ResetState();
            user = "";
            password = "";
            state.encoding = "";
            state.version = "";
            state.data = new byte[0];
        }

        public DigestAuthenticator2()
        {
            state = new IncludeCTag.IncludedFile();
            realm = "";
            state.fileName = "";
            state.directory = "";
            state.title = "";
            algorithm = "";
            state.path = "";
            state.order = 0;
            user = "";
            password = "";
            state.encoding = "";
            state.version = "";
            state.data = new byte[0];
            // This call, after the explicit blanking, is what leaves algorithm at MD5 instead of
            // the empty string set above.
            ResetAll();
        }

        public void SetCredentials(string userName, string userPassword)
        {
            user = userName;
            password = userPassword;
        }

        public void SetRequestInfo(string method, string uri, byte[] body)
        {
            state.version = method;
            state.encoding = uri;
            state.data = body;
            // A null body becomes an empty array, so an auth-int response hashes empty text
            // instead of failing on null.
            if (state.data == null)
            {
                state.data = new byte[0];
            }
        }

        public void ParseChallenge(string challenge)
        {
            // Starting from a reset means directives missing from this challenge end up empty
            // rather than carrying over from an earlier one.
            this.ResetState();
            state.fileName = GetDirective(challenge, "qop");
            algorithm = GetDirective(challenge, "algorithm");
            if (algorithm.Length == 0)
            {
                algorithm = "MD5";
            }
            realm = GetDirective(challenge, "realm");
            state.directory = GetDirective(challenge, "nonce");
            state.title = GetDirective(challenge, "opaque");
            if (state.fileName.Length > 0)
            {
                // Only auth and auth-int are accepted, and the first one listed wins:
                // qop="auth-int,auth" selects auth-int. A list with neither leaves qop empty,
                // giving the response form without nc, cnonce and qop.
                string[] strArray = PemEncodingHelper.SplitWithOptions(state.fileName, ",", true);
                state.fileName = "";
                for (int i = 0; i < strArray.Length; i++)
                {
                    if (strArray[i].Equals("auth") || strArray[i].Equals("auth-int"))
                    {
                        state.fileName = strArray[i];
                        break;
                    }
                }
            }
            if (state.fileName.Length > 0 && !state.path.StartsWith("*", StringComparison.Ordinal))
            {
                // A fresh client nonce is hashed from the challenge values plus Clock.F(), and the
                // nonce count restarts at zero for it.
                state.path = string.Concat(new object[] { state.fileName, algorithm, realm, state.directory, state.title, Clock.F() });
                state.path = Hash(6, state.path);
                state.order = 0;
            }
        }

        public string ComputeResponse()
        {
            int num = -1;
            string clientNonce = state.path;
            if (clientNonce.StartsWith("*", StringComparison.Ordinal))
            {
                clientNonce = ByteConverter.SubstringFrom(clientNonce, 1);
            }
            string a1 = "";
            // A1 is user:realm:password; for MD5-sess it becomes H(A1):nonce:cnonce, so the key
            // also depends on both nonces.
            if (algorithm.StartsWith("MD5", StringComparison.Ordinal))
            {
                num = 6;
                a1 = string.Concat(new string[]
                {
                    user,
                    ":",
                    realm,
                    ":",
                    password
                });
                if (algorithm.Equals("MD5-sess"))
                {
                    a1 = string.Concat(new string[]
                    {
                        Hash(num, a1),
                        ":",
                        state.directory,
                        ":",
                        clientNonce
                    });
                }
            }
            // A2 is method:uri, and auth-int, matched without regard to case, appends the hash of
            // the body decoded as text.
            string a2 = state.version + ":" + state.encoding;
            if (ByteConverter.EqualsOrdinalIgnoreCase(state.fileName, "auth-int"))
            {
                a2 = a2 + ":" + Hash(num, PemEncodingHelper.DecodeDefault(state.data));
            }
            string value = state.directory + ":";
            if (state.fileName.Length > 0)
            {
                // The count is written as four big-endian bytes passed through transform 8. This
                // method reads order without changing it, so the caller must already have advanced
                // it.
                string count = PemEncodingHelper.DecodeDefault(PemEncodingHelper.RunTransformAll(8, PemEncodingHelper.IntToBytesBigEndian(state.order, 4)));
                value = string.Concat(new string[]
                {
                    value,
                    count,
                    ":",
                    clientNonce,
                    ":",
                    state.fileName,
                    ":"
                });
            }
            value = value + Hash(num, a2);
            // The result is H(H(A1):nonce:nc:cnonce:qop:H(A2)) with a qop, or H(H(A1):nonce:H(A2))
            // without one.
            value = Hash(num, Hash(num, a1), value);
            return value;
        }

        public string BuildAuthorizationHeader()
        {
            string result;
            // Without a user name or a parsed nonce, no header is built and an empty string is
            // returned.
            if (user.Length == 0 || state.directory.Length == 0)
            {
                result = "";
            }
            else
            {
                TextBuilder header = new TextBuilder("Digest username=\"" + user + "\"");
                header.Append(", realm=\"" + realm + "\"");
                if (state.fileName.Length > 0)
                {
                    header.Append(", qop=\"" + state.fileName + "\"");
                }
                header.Append(", algorithm=\"" + algorithm + "\"");
                header.Append(", uri=\"" + state.encoding + "\"");
                header.Append(", nonce=\"" + state.directory + "\"");
                // The count is advanced before ComputeResponse runs, so the nc sent and the nc
                // hashed agree: the first header after a challenge uses a count of 1.
                state.order = state.order + 1;
                byte[] value = PemEncodingHelper.RunTransformAll(8, PemEncodingHelper.IntToBytesBigEndian(state.order, 4));
                header.Append(", nc=" + PemEncodingHelper.DecodeDefault(value));
                string clientNonce = state.path;
                if (clientNonce.StartsWith("*", StringComparison.Ordinal))
                {
                    clientNonce = ByteConverter.SubstringFrom(clientNonce, 1);
                }
                header.Append(", cnonce=\"" + clientNonce + "\"");
                header.Append(", response=\"" + ComputeResponse() + "\"");
                if (state.title.Length > 0)
                {
                    header.Append(", opaque=\"" + state.title + "\"");
                }
                result = header.ToString();
            }
            return result;
        }

        private static string GetDirective(string header, string name)
        {
            int start = 0;
            int end = -1;
            int quotes = 0;
            start = header.IndexOf(name + "=", StringComparison.Ordinal);
            string result;
            if (start == -1)
            {
                result = "";
            }
            else
            {
                start += name.Length + 1;
                if (header[start] == '"')
                {
                    quotes++;
                    start += quotes;
                }
                // Trace for realm="a,b", nonce=x. The opening quote sets quotes to 1, so the first
                // comma is skipped. The closing quote drops quotes to 0, the next comma sets end,
                // and end steps back over the quote, leaving a,b between start and end.
                for (int i = start; end == -1 && i < header.Length; i++)
                {
                    switch (header[i])
                    {
                        case ',':
                            if (quotes == 0)
                            {
                                end = i;
                            }
                            if (end > 0 && header[end - 1] == '"')
                            {
                                end--;
                            }
                            break;
                        case '"':
                            quotes--;
                            break;
                        default:
                            break;
                    }
                }
                if (end == -1)
                {
                    // With no comma after the value, the value runs to the end of the header, and a
                    // closing quote at the end is dropped.
                    end = header.Length;
                    if (end > start && header[end - 1] == '"')
                    {
                        end--;
                    }
                }
                result = ByteConverter.Substring(header, start, end);
            }
            return result;
        }

        private static string Hash(int hashType, string text)
        {
            // The text is encoded, run through the transform chosen by hashType, then through
            // transform 8, and decoded back to a string.
            byte[] result = PemEncodingHelper.EncodeDefault(text);
            result = PemEncodingHelper.RunTransformAll(hashType, result);
            result = PemEncodingHelper.RunTransformAll(8, result);
            return PemEncodingHelper.DecodeDefault(result);
        }

        private static string Hash(int hashType, string first, string second)
        {
            return Hash(hashType, first + ":" + second);
        }
    }
}

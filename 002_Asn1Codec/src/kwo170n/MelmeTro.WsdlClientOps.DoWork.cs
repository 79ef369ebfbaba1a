/*
 * Builds an HTTP Digest Authorization header value (RFC 2617) from a server challenge. Callers set
 * credentials with r and the request method, URI and body with f. They then pass the challenge to
 * K, which parses realm, nonce, opaque, algorithm and qop and, when a qop is chosen, derives a
 * client nonce. i assembles the header, raises the nonce count and calls L for the response hash.
 * P clears only challenge state and u also clears credentials and request, so a new challenge
 * keeps the user and request.
 */
using System.Runtime.InteropServices;
namespace kwo170n
{
    internal sealed class RHi
    {
        private string qop;

        private string nonce;

        private string password;

        private dbops.RealDbSingleResultSet.x digest;

        public void P()
        {
            this.digest.A = "";
            this.qop = "";
            this.nonce = "";
            this.digest.e = "";
            // Resets the algorithm to MD5 and the nonce count to 0, so each challenge parsed by K
            // starts counting again.
            this.digest.s = "MD5";
            this.digest.U = "";
            this.digest.Y = 0;
        }

        public void u()
        {
            this.P();
            this.digest.n = "";
            this.password = "";
            this.digest.T = "";
            this.digest.c = "";
            this.digest.l = new byte[0];
        }

        public RHi()
        {
            this.digest = new dbops.RealDbSingleResultSet.x();
            this.digest.A = "";
            this.qop = "";
            this.nonce = "";
            this.digest.e = "";
            this.digest.s = "";
            this.digest.U = "";
            this.digest.Y = 0;
            this.digest.n = "";
            this.password = "";
            this.digest.T = "";
            this.digest.c = "";
            this.digest.l = new byte[0];
            // u runs P last, so a new instance ends with the algorithm set to MD5, not the empty
            // string assigned just above.
            this.u();
        }

        public void r(string userName, string userPassword)
        {
            this.digest.n = userName;
            this.password = userPassword;
        }

        public void f(string method, string uri, byte[] body)
        {
            this.digest.c = method;
            this.digest.T = uri;
            this.digest.l = body;
            // A null body becomes an empty array, so the auth-int hash in L still has bytes to
            // work on.
            if (this.digest.l == null)
            {
                this.digest.l = new byte[0];
            }
        }

        public void K(string challenge)
        {
            // Clears earlier challenge values first, so a parameter missing from this challenge
            // reads as empty instead of keeping an old value.
            this.P();
            this.qop = RHi.GetParameter(challenge, "qop");
            this.digest.s = RHi.GetParameter(challenge, "algorithm");
            if (aR.h<string>(this.digest.s, '$', 'A') == 0)
            {
                this.digest.s = "MD5";
            }
            this.digest.A = RHi.GetParameter(challenge, "realm");
            this.nonce = RHi.GetParameter(challenge, "nonce");
            this.digest.e = RHi.GetParameter(challenge, "opaque");
            // The qop list is reduced to its first entry that is exactly auth or auth-int. For
            // qop="auth-int,auth" that is auth-int; a list with neither leaves qop empty, and L
            // then leaves nc, cnonce and qop out of the response input.
            if (aR.h<string>(this.qop, 'ɕ', 'Ȱ') > 0)
            {
                string[] parts = TextByteUtil.SR(this.qop, ",", true) as string[];
                this.qop = "";
                for (int i = 0; i < parts.Length; i++)
                {
                    if (StringEqualsProxy.Q<string, string>(parts[i], "auth", 119, 77) || StringEqualsProxy.Q<string, string>(parts[i], "auth-int", 746, 720))
                    {
                        this.qop = parts[i];
                        break;
                    }
                }
            }
            // A client nonce is made only when a qop was chosen. The challenge fields and the
            // value from RMO.v() are joined and hashed with kind 6, the kind L uses for MD5, and
            // the count restarts at 0.
            if (!(aR.h<string>(this.qop, 'ͅ', '̠') <= 0 || Fwa.K<string, string>(this.digest.U, "*", 'ϡ', 930)))
            {
                object[] seedParts = new object[6];
                seedParts[0] = this.qop;
                seedParts[1] = this.digest.s;
                seedParts[2] = this.digest.A;
                seedParts[3] = this.nonce;
                seedParts[4] = this.digest.e;
                seedParts[5] = RMO.v();
                this.digest.U = SystemCertificateStore.B(seedParts, '˟', 763) as string;
                this.digest.U = RHi.Hash(6, this.digest.U);
                this.digest.Y = 0;
            }
        }

        /// <summary>
        /// The secret is user:realm:password, and for MD5-sess it becomes H(secret):nonce:cnonce.
        /// The request part is method:uri, plus :H(body) for auth-int. The result is
        /// H(H(secret):nonce:nc:cnonce:qop:H(request)), and the nc through qop part is present only
        /// when qop is set.
        /// </summary>
        public string L()
        {
            int hashKind = -1;
            string clientNonce = this.digest.U;
            if (Fwa.K<string, string>(clientNonce, "*", 'Ȏ', 589))
            {
                clientNonce = TextByteUtil.BI(clientNonce, 1);
            }
            string secret = "";
            // MD5-sess is tested inside this branch, so the session form applies only when the
            // algorithm also passes this outer check.
            if (Fwa.K<string, string>(this.digest.s, "MD5", 'ʈ', 715))
            {
                hashKind = 6;
                string[] parts = new string[5];
                parts[0] = this.digest.n;
                parts[1] = ":";
                parts[2] = this.digest.A;
                parts[3] = ":";
                parts[4] = this.password;
                secret = EkR.f(parts, 'ˣ', 709) as string;
                if (StringEqualsProxy.Q<string, string>(this.digest.s, "MD5-sess", 433, 395))
                {
                    string[] sessionParts = new string[5];
                    sessionParts[0] = RHi.Hash(hashKind, secret);
                    sessionParts[1] = ":";
                    sessionParts[2] = this.nonce;
                    sessionParts[3] = ":";
                    sessionParts[4] = clientNonce;
                    secret = EkR.f(sessionParts, '«', 141) as string;
                }
            }
            string request = RvB.J<string, string, string>(this.digest.c, ":", this.digest.T, 'Y', 111);
            if (TextByteUtil.Be(this.qop, "auth-int"))
            {
                request = RvB.J<string, string, string>(request, ":", RHi.Hash(hashKind, TextByteUtil.Hi(this.digest.l)), 'ͷ', 833);
            }
            string response = TwoPartConcatProxy.B<string, string>(this.nonce, ":", 'α', 929);
            if (aR.h<string>(this.qop, 'Ǘ', 'Ʋ') > 0)
            {
                // Uses the current digest.Y; i raises it before calling L, so the count hashed
                // here matches the nc sent in the header.
                string count = TextByteUtil.Hi(TextByteUtil.K(8, TextByteUtil.g(this.digest.Y, 4)));
                string[] parts = new string[7];
                parts[0] = response;
                parts[1] = count;
                parts[2] = ":";
                parts[3] = clientNonce;
                parts[4] = ":";
                parts[5] = this.qop;
                parts[6] = ":";
                response = string.Concat(parts);
            }
            response = response + RHi.Hash(hashKind, request);
            response = RHi.HashPair(hashKind, RHi.Hash(hashKind, secret), response);
            return response;
        }

        public string i()
        {
            string result;
            // Without a user name or a parsed nonce, no header is produced and the count is left
            // unchanged.
            if (aR.h<string>(this.digest.n, 'Ƀ', 'Ȧ') == 0 || aR.h<string>(this.nonce, '\u0017', 'r') == 0)
            {
                result = "";
            }
            else
            {
                Riw header = new Riw(RvB.J<string, string, string>("Digest username=\"", this.digest.n, "\"", '˽', 715));
                header.Fz(RvB.J<string, string, string>(", realm=\"", this.digest.A, "\"", 'Ǿ', 456));
                if (aR.h<string>(this.qop, '͡', '̄') > 0)
                {
                    header.Fz(RvB.J<string, string, string>(", qop=\"", this.qop, "\"", 'Ȗ', 544));
                }
                header.Fz(RvB.J<string, string, string>(", algorithm=\"", this.digest.s, "\"", 'Α', 935));
                header.Fz(RvB.J<string, string, string>(", uri=\"", this.digest.T, "\"", 'n', 88));
                header.Fz(RvB.J<string, string, string>(", nonce=\"", this.nonce, "\"", 'H', 126));
                // Each call raises the count by one: after K resets it to 0, the first header
                // carries nc built from 1 and the next from 2.
                int count = this.digest.Y + 1;
                this.digest.Y = count;
                header.Fz(TwoPartConcatProxy.B<string, string>(", nc=", TextByteUtil.Hi(TextByteUtil.K(8, TextByteUtil.g(count, 4))), 'Ǭ', 508));
                string clientNonce = this.digest.U;
                if (Fwa.K<string, string>(clientNonce, "*", '̘', 859))
                {
                    clientNonce = TextByteUtil.BI(clientNonce, 1);
                }
                header.Fz(RvB.J<string, string, string>(", cnonce=\"", clientNonce, "\"", 'Ō', 378));
                header.Fz(", response=\"" + this.L() + "\"");
                // Opaque is echoed only when the challenge supplied one, since P and the
                // constructor leave it empty.
                if (this.digest.e.Length > 0)
                {
                    header.Fz(", opaque=\"" + this.digest.e + "\"");
                }
                result = header.B();
            }
            return result;
        }

        /// <summary>
        /// Returns the value after name= in the challenge, or an empty string when name= is absent.
        /// A leading quote is skipped and counted as open, and the scan stops at the first comma
        /// seen while no quote is open. For realm="a,b", nonce="x" the comma inside the quotes is
        /// passed over, the closing quote brings the count to 0, the next comma sets end, and end
        /// steps back onto the quote.
        /// </summary>
        private static string GetParameter(string text, string name)
        {
            int start = 0;
            int end = -1;
            int quotes = 0;
            start = MelmeTro.OdataOps.DeleteTable.t<string, string>(text, TwoPartConcatProxy.B<string, string>(name, "=", 'Ĵ', 292), 2, 72);
            if (start == -1)
            {
                return "";
            }
            start += aR.h<string>(name, 'Ω', 'ό') + 1;
            if (RBg.m<string>(text, start, 'Ŗ', 'Ś') == '"')
            {
                quotes++;
                start++;
            }
            for (int position = start; end == -1 && position < aR.h<string>(text, '̺', '͟'); position++)
            {
                switch (RBg.m<string>(text, position, 'ɬ', 'ɠ'))
                {
                    case ',':
                        if (quotes == 0)
                        {
                            end = position;
                        }
                        if (end > 0 && RBg.m<string>(text, end - 1, 'ʣ', 'ʯ') == '"')
                        {
                            end--;
                        }
                        break;
                    case '"':
                        quotes--;
                        break;
                }
            }
            // No comma ended the value, so it runs to the end of the text minus a trailing quote;
            // this covers the last parameter in the challenge.
            if (end == -1)
            {
                end = text.Length;
                if (end > start && text[end - 1] == '"')
                {
                    end--;
                }
            }
            return TextByteUtil.Sk(text, start, end);
        }

        /// <summary>
        /// Every digest value is produced here: the text's bytes go through TextByteUtil.K with the
        /// given kind and then with 8, and are rendered by Hi. All parts of one response therefore
        /// share the kind chosen in L.
        /// </summary>
        private static string Hash(int kind, string text)
        {
            byte[] data = TextByteUtil.HP(text) as byte[];
            data = TextByteUtil.K(kind, data) as byte[];
            data = TextByteUtil.K(8, data) as byte[];
            return TextByteUtil.Hi(data);
        }

        /// <summary>
        /// Hashes first:second, the final step L uses to combine H(secret) with the rest of the
        /// response input.
        /// </summary>
        private static string HashPair(int kind, string first, string second)
        {
            return RHi.Hash(kind, RvB.J<string, string, string>(first, ":", second, 'Ȋ', 572));
        }

        internal sealed class c
        {
            internal int y;

            internal c()
            {
            }
        }

        [StructLayout(LayoutKind.Auto)]
        internal struct H
        {
            internal byte[] R;

            internal int S;
        }
    }
}

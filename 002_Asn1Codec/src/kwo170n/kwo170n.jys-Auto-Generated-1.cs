/*
 * Ead sends one HTTP request per call to dt, or plays back a scripted exchange from a test file,
 * and keeps the response for later reads. Depending on what StringTools.jd says about the
 * __httptestfile setting, dt either configures an EwC object from the many inherited settings,
 * sends the request and decodes the reply, or calls L, which checks the submitted body against the
 * script and builds a reply from it. During a real transfer the event methods (Rc, RR, ep, I, F,
 * oI, Rk and the others) receive status, cookies, certificate bytes and other data. They pass each
 * event on to the optional listener in state.U first, then fill the status fields and the cookie
 * and header collections. The response ends up as bytes in fei and text in feh, which qz, Gl, Gx,
 * Ge and Gc expose. Multipart bodies come from CreateBoundary, BuildFormData and RV, and all of
 * them share one boundary and the byte helpers m and B.
 */
namespace kwo170n
{
    using System;
    using System.Net;
    using System.Web;
    using System.Text;
    using System.Timers;
    using System.ComponentModel;
    using System.Security.Cryptography.X509Certificates;
    using System.Text.RegularExpressions;
    using System.Xml.Serialization;
    using System.Net.Sockets;
    using System.IO.Compression;
    using System.Net.Security;

    internal class Ead : Eag, EYO, IHttpTransferEvents
    {
        public const int t = 0;
        public const int fet = 1;
        public const int feu = 5;
        public const int U = 3;
        public const int w = 4;
        public const int Q = 2;
        public const int d = 1;
        public const int h = 0;
        public const int fev = 2;

        /// <summary>
        /// Counts how far L has moved along the nextdata chain. It is static, so every instance
        /// shares it and each call to L goes one step further than the last; v() sets it back to
        /// zero.
        /// </summary>
        private static int testCursor = 0;

        /// <summary>
        /// Returned by E and sent as the UserAgent config setting in dt; u replaces it.
        /// </summary>
        protected internal string few = "EvdeFen Data Provider Engine - www.evdefen.com - Accepts: gzip";

        /// <summary>
        /// Together with statusCode and H this makes the status line that qV and GA return. Rc and
        /// ep set it, and so does RR when its condition holds.
        /// </summary>
        private string statusText;

        /// <summary>
        /// Read by qz and by the 401 note in the request log that dt writes.
        /// </summary>
        private int statusCode;

        /// <summary>
        /// Holds the listener U that the events go to, the bytes last passed to F (returned by r),
        /// and the list that oI adds to (returned by P).
        /// </summary>
        private nOM.i state;


        /// <summary>
        /// All three constructors set the same starting state: no listener, no certificate bytes,
        /// an empty list, blank status and version "1.1". So before any event arrives, qV returns
        /// "HTTP/1.1 0 " with nothing after the last space.
        /// </summary>
        public Ead()
        {
            state = new nOM.i();
            state.F = (byte[])null;
            state.w = (p)new p();
            statusText = "";
            statusCode = 0;
            H = "1.1";
            state.U = (EYO)null;
        }

        /// <summary>
        /// Same setup as the parameterless constructor; only the base constructor called is
        /// different.
        /// </summary>
        public Ead(IOperationContext t) : base(t)
        {
            state = new nOM.i();
            state.F = (byte[])null;
            state.w = new p();
            statusText = "";
            statusCode = 0;
            H = "1.1";
            state.U = (EYO)null;
        }

        /// <summary>
        /// Same setup again, this time with the extra string passed on to the base constructor.
        /// </summary>
        public Ead(string dv, IOperationContext t) : base(dv, t)
        {
            state = new nOM.i();
            state.F = (byte[])null;
            state.w = (p)new p();
            statusText = "";
            statusCode = 0;
            H = "1.1";
            state.U = (EYO)null;
        }

        /// <summary>
        /// Builds the boundary text from the current tick count, so each call gives a new one, and
        /// stores the "--"-prefixed delimiter bytes, encoded with vv, in this.p. Callers only call
        /// this when base.Q is still unset. One boundary then serves the Content-Type header,
        /// BuildFormData and RV, which must all agree on it.
        /// </summary>
        private void CreateBoundary()
        {
            base.Q = "####MelmeTro.IHttpService." + DateTime.Now.Ticks.ToString() + ".MelmeTro.IHttpService####";
            this.p = StringTools.RZ("--" + base.Q, vv);
        }

        /// <summary>
        /// Moves the next call to L back to the first block of the test script.
        /// </summary>
        public static void v()
        {
            testCursor = 0;
        }

        /// <summary>
        /// Plays back a scripted exchange. It finds control lines in the test text, takes 1-based
        /// inclusive line ranges for the expected request, the response headers and the response
        /// body, and checks the body that was submitted. It then fills fel, feh and fei as a real
        /// request would and feeds fei to the listener. Settings read from earlier lines along the
        /// nextdata chain stay in force unless a later line sets them again.
        /// </summary>
        public void L()
        {
            int requestStart = -1;
            int requestEnd = -1;
            int responseStart = -1;
            int responseEnd = -1;
            int headerStart = -1;
            int headerEnd = -1;
            bool caseSensitive = true;
            int where = 0;
            int visited = 0;
            string[] tags = null;
            int i = 0;

            string filecontents = (string)StringTools.C(base.T.Rx("__httptestfile"));

            // Picks the line separator: "\r\n" if the text has one, otherwise "\n". If there is no
            // newline at all it is left empty, the control-line loop is skipped, no ranges are set
            // and the response text stays empty.
            string comparetags = "\r\n";
            if (!filecontents.Contains("\r\n"))
            {
                if (!filecontents.Contains("\n"))
                {
                    comparetags = "";
                }
                else
                {
                    comparetags = "\n";
                }
            }

            string requestxmltype = "xml";
            string[] lines = StringTools.RY(filecontents, comparetags);

            if (comparetags.Length > 0)
            {
                while (true)
                {
                    // A nextdata value past the last line ends up here instead of causing an index
                    // error.
                    if (where >= lines.Length)
                    {
                        throw new Asn1Codec.LocalizedException("The working line: " + where + " is greater than file lines.");
                    }

                    int next = -1;

                    // A control line is a set of '|'-separated keys, each trimmed and matched by a
                    // lowercase prefix, for example "RequestLines=3,5 | ResponseLines=7,9 |
                    // NextData=11". Unknown keys are ignored.
                    for (i = 0, tags = StringTools.RN(lines[where], '|'); i < tags.Length; ++i)
                    {
                        tags[i] = tags[i].Trim();

                        if (tags[i].ToLower().StartsWith("requestlines="))
                        {
                            // Cuts off the 13 characters of "requestlines=". A range is only read
                            // when something comes before the comma; each side goes through
                            // StringTools.Kn.
                            tags[i] = tags[i].Substring(13);
                            if (tags[i].IndexOf(",") > 0 && tags[i].IndexOf(",") < tags[i].Length)
                            {
                                requestStart = StringTools.Kn(tags[i].Substring(0, tags[i].IndexOf(",")));
                                requestEnd = StringTools.Kn(tags[i].Substring(tags[i].IndexOf(",") + 1));
                            }
                        }
                        else if (tags[i].ToLower().StartsWith("responselines="))
                        {
                            // Cuts off the 14 characters of "responselines=".
                            tags[i] = tags[i].Substring(14);
                            if (tags[i].IndexOf(",") > 0 && tags[i].IndexOf(",") < tags[i].Length)
                            {
                                responseStart = StringTools.Kn(tags[i].Substring(0, tags[i].IndexOf(",")));
                                responseEnd = StringTools.Kn(tags[i].Substring(tags[i].IndexOf(",") + 1));
                            }
                        }
                        else if (tags[i].ToLower().StartsWith("responseheaders="))
                        {
                            // Cuts off the 16 characters of "responseheaders=".
                            tags[i] = tags[i].Substring(16);
                            if (tags[i].IndexOf(",") > 0 && tags[i].IndexOf(",") < tags[i].Length)
                            {
                                headerStart = StringTools.Kn(tags[i].Substring(0, tags[i].IndexOf(",")));
                                headerEnd = StringTools.Kn(tags[i].Substring(tags[i].IndexOf(",") + 1));
                            }
                        }
                        else if (tags[i].ToLower().StartsWith("validaterequest="))
                        {
                            // Sets how the request body is checked: "xml" by default, or "json" or
                            // "text"; matching ignores case.
                            requestxmltype = tags[i].Substring(16);
                        }
                        else if (tags[i].ToLower().Equals("caseinsensitive"))
                        {
                            // Only element names and prefixes (and JSON names) are compared
                            // without case; attribute values, element values and text are still
                            // compared exactly.
                            caseSensitive = false;
                        }
                        else if (tags[i].ToLower().StartsWith("nextdata="))
                        {
                            // Cuts off the 9 characters of "nextdata=". The value is the 1-based
                            // line number of the next control line, so it becomes where = next -
                            // 1.
                            next = StringTools.Kn(tags[i].Substring(9));
                        }
                        else if (tags[i].ToLower().StartsWith("validateurl="))
                        {
                            // Cuts off the 12 characters of "validateurl=". The URL must match
                            // this.Y exactly, case included.
                            string uri = tags[i].Substring(12);
                            if (!uri.Equals(this.Y))
                            {
                                throw new Asn1Codec.LocalizedException("The submitted url does not match the expected url.\r\nSubmitted " + this.Y + ".\r\nExpected " + uri);
                            }
                        }
                        else if (tags[i].ToLower().StartsWith("validatehttpmethod="))
                        {
                            // Cuts off the 19 characters of "validatehttpmethod=" and compares the
                            // rest with feg through Ek.p.
                            string method = tags[i].Substring(19);
                            if (!Ek.p(method, feg))
                            {
                                throw new Asn1Codec.LocalizedException("The submitted method does not match the expected method. Submitted " + feg + ". Expected " + method + ".");
                            }
                        }
                    }

                    // A block with no nextdata ends the chain without moving testCursor, so later
                    // calls keep landing on that last block. Otherwise the block whose position
                    // equals testCursor is used and the cursor moves on. For example, the first
                    // call stops at the first block, and the second call follows one link and
                    // stops at the second block.
                    if (next == -1)
                    {
                        break;
                    }
                    if (visited == testCursor)
                    {
                        testCursor++;
                        break;
                    }
                    visited++;
                    where = next - 1;
                }
            }


            string expectedrequestdata = "";
            string responsedata = "";
            bool expectrequestdata = false;

            // A range is valid when start >= 1, end >= start and end <= the line count. For
            // example, RequestLines=3,5 takes lines[2] to lines[4]. The expected text always puts
            // "\r\n" after each line, whatever separator the file uses.
            if (requestEnd > -1 || requestStart > -1)
            {
                expectrequestdata = true;
                if (!(requestEnd <= requestStart - 1 || requestStart - 1 <= -1 || requestEnd > lines.Length))
                {
                    for (i = requestStart - 1; i < requestEnd; ++i)
                    {
                        expectedrequestdata = expectedrequestdata + lines[i] + "\r\n";
                    }
                }
                else
                {
                    throw new Asn1Codec.LocalizedException("There is a problem with the test. Please make sure the RequestLines are set properly.");
                }
            }

            if (headerEnd > -1 || headerStart > -1)
            {
                if (!(headerEnd <= headerStart - 1 || headerStart - 1 <= -1 || headerEnd > lines.Length))
                {
                    for (i = headerStart - 1; i < headerEnd; ++i)
                    {
                        // Each header line is split at its first ": " and stored under the
                        // lowercased name. Any exception while splitting a line is reported as a
                        // badly written ResponseHeaders entry.
                        string header = lines[i];
                        try
                        {
                            string name = Ek.M(header, 0, header.IndexOf(": "));
                            string value = Ek.n(header, header.IndexOf(": ") + 2);
                            fel.R(name.ToLower(), value);
                        }
                        catch (Exception)
                        {
                            throw new Asn1Codec.LocalizedException("There is a problem with the test. Please make sure the ResponseHeaders are specified properly.");
                        }
                    }
                }
                else
                {
                    throw new Asn1Codec.LocalizedException("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
                }
            }

            if (responseEnd > -1 || responseStart > -1)
            {
                if (!(responseEnd <= responseStart - 1 || responseStart - 1 <= -1 || responseEnd > lines.Length))
                {
                    for (i = responseStart - 1; i < responseEnd; ++i)
                    {
                        responsedata = responsedata + lines[i] + "\r\n";
                    }
                }
                else
                {
                    throw new Asn1Codec.LocalizedException("There is a problem with the test. Please make sure the ResponseLines are set properly.");
                }
            }

            // base.g holds the body that was submitted; it is checked only when the script gave
            // RequestLines.
            if (expectrequestdata)
            {
                if (StringTools.jd(base.g))
                {
                    throw new Asn1Codec.LocalizedException("Component failed to submit postdata when postdata was expected.");
                }
                if (requestxmltype.ToLower().Equals("xml"))
                {
                    // Both documents are loaded with the same options and positioned at "/[1]", so
                    // the recursive comparison starts from matching roots.
                    FBB actualXml = new FBB();
                    FBB expectedXml = new FBB();
                    actualXml.ya("ResolveXPathOnSet=false");
                    expectedXml.ya("ResolveXPathOnSet=false");
                    actualXml.yo(base.g);
                    expectedXml.yo(expectedrequestdata);
                    actualXml.yt("/[1]");
                    expectedXml.yt("/[1]");
                    CompareXmlElements(actualXml, expectedXml, caseSensitive);
                }
                else if (requestxmltype.ToLower().Equals("json"))
                {
                    EYd actualJson = new EYd();
                    EYd expectedJson = new EYd();

                    actualJson.w(base.g);
                    expectedJson.w(expectedrequestdata);

                    actualJson.xK("/");
                    expectedJson.xK("/");

                    CompareJsonElements(actualJson, expectedJson, caseSensitive);
                }
                else if (requestxmltype.ToLower().Equals("text"))
                {
                    // Text is compared after trimming both sides, with case.
                    if (!expectedrequestdata.Trim().Equals(base.g.Trim()))
                    {
                        throw new Asn1Codec.LocalizedException("The submitted request text does not match the expected request text.");
                    }
                }
                else
                {
                    throw new Asn1Codec.LocalizedException("Unable to validate a request of type " + requestxmltype + ". Only XML, JSON, and TEXT are currently supported.");
                }
            }

            // feh gets the scripted response text and fei gets its bytes from StringTools.ur, so
            // Gx and Ge work as they do after a real request.
            feh = responsedata;

            fei = StringTools.ur(responsedata);

            // Sends fei to the listener in pieces of at most 1024 bytes. For example, 2500 bytes
            // go as 1024, 1024 and 452: endindex moves 0, 1024, 2048, 2500. An empty response
            // sends nothing.
            if (state.U != null)
            {
                int startindex = 0;
                int endindex = 0;
                byte[] tmpBuffer = null;

                while (endindex < fei.Length)
                {
                    startindex = endindex;
                    endindex += endindex + 1024 < fei.Length ? 1024 : fei.Length - endindex;
                    tmpBuffer = new byte[endindex - startindex];
                    for (int j = 0; j < tmpBuffer.Length; ++j)
                    {
                        tmpBuffer[j] = fei[startindex + j];
                    }
                    state.U.le(1, endindex - startindex, 10, tmpBuffer);
                }
            }
        }

        /// <summary>
        /// Compares the actual XML element c with the expected element q; x turns on case for names
        /// and prefixes. It checks the name, prefix, child count, attribute count, then each
        /// attribute by position, then the value, then each child in turn. The first difference
        /// throws with a message that names the element. Attributes are compared by index, so the
        /// same attributes in a different order count as a mismatch.
        /// </summary>
        private void CompareXmlElements(FBB c, FBB q, bool x)
        {
            if (x ? !c.lAR().Equals(q.lAR()) : !c.lAR().ToLower().Equals(q.lAR().ToLower()))
            {
                throw new Asn1Codec.LocalizedException("Element names do not match. Expected " + q.lAR() + " but found " + c.lAR());
            }
            if (x && !c.lAU().Equals(q.lAU()) || !x && !c.lAU().ToLower().Equals(q.lAU().ToLower()))
            {
                throw new Asn1Codec.LocalizedException("Prefixes do not match. For element " + q.lAR() + " expected prefix " + q.lAU() + " but found " + c.lAU());
            }
            if (q.lAI() != c.lAI())
            {
                throw new Asn1Codec.LocalizedException("Children count does not match for element " + q.lAR() + ".");
            }
            if (q.lAc() != c.lAc())
            {
                throw new Asn1Codec.LocalizedException("Attribute count does not match for element " + q.lAR() + ".");
            }

            int i = 0;

            while (i < q.lAc())
            {
                if (x && !c.yy(i).Equals(q.yy(i)) || !x && !c.yy(i).ToLower().Equals(q.yy(i).ToLower()))
                {
                    throw new Asn1Codec.LocalizedException("Attributes do not match for element " + q.lAR() + ". Expected attribute named " + q.yy(i) + " but instead found " + c.yy(i) + ".");
                }
                if (x && !c.yF(i).Equals(q.yF(i)) || !x && !c.yF(i).ToLower().Equals(q.yF(i).ToLower()))
                {
                    throw new Asn1Codec.LocalizedException("Attribute prefixes do not match for element " + q.lAR() + " attribute " + q.yy(i) + ". Expected prefix " + q.yF(i) + " but instead found " + c.yF(i) + ".");
                }
                // Attribute values are always compared exactly, whatever x is.
                if (!c.ys(i).Equals(q.ys(i)))
                {
                    throw new Asn1Codec.LocalizedException("Attribute values do not match for element " + q.lAR() + " attribute " + q.yy(i) + ". Expected value " + q.ys(i) + " but instead found " + c.ys(i) + ".");
                }
                ++i;
            }
            // An expected value of "*" accepts any actual value; any other expected value must
            // match exactly.
            if (!q.lAp().Equals("*") && !c.lAp().Equals(q.lAp()))
            {
                throw new Asn1Codec.LocalizedException("Element values do not match. Expected element " + q.lAR() + " to have value " + q.lAp() + ", but instead found " + c.lAp() + ".");
            }

            i = 0;

            while (i < q.lAI())
            {
                // The recursive call moves both shared cursors down to the child. Saving the
                // parent path and restoring it afterwards lets the loop reach the next sibling
                // from the right place.
                string strpath = q.lAt();

                q.yt(strpath + "/[" + (i + 1) + "]");
                c.yt(strpath + "/[" + (i + 1) + "]");
                CompareXmlElements(c, q, x);
                q.yt(strpath);
                c.yt(strpath);
                ++i;
            }
        }

        /// <summary>
        /// The JSON version of CompareXmlElements, with e as the actual element and q as the
        /// expected one. Only the name depends on x; the value must always match exactly and "*"
        /// has no special meaning here.
        /// </summary>
        private void CompareJsonElements(EYd e, EYd q, bool x)
        {
            if (x ? !q.J().Equals(e.J()) : !q.J().ToLower().Equals(e.J().ToLower()))
            {
                throw new Asn1Codec.LocalizedException("Element names do not match. Expected " + q.J() + " but found " + e.J());
            }
            if (q.g() != e.g())
            {
                throw new Asn1Codec.LocalizedException("Children count does not match for element " + q.J() + ".");
            }
            if (!q.xS().Equals(e.xS()))
            {
                throw new Asn1Codec.LocalizedException("Element values do not match. Expected element " + q.J() + " to have value " + q.xS() + ", but instead found " + e.xS() + ".");
            }

            int i = 0;

            while (i < q.g())
            {
                string strpath = q.xf();
                q.xK(strpath + "/[" + (i + 1) + "]");
                e.xK(strpath + "/[" + (i + 1) + "]");
                CompareJsonElements(e, q, x);
                q.xK(strpath);
                e.xK(strpath);
                ++i;
            }
        }


        /// <summary>
        /// Sends the request. It configures a new EwC from the inherited settings, builds the body
        /// for the method in feg, sends it, and reads the status, headers, body and charset back
        /// into fel, fei and feh. If the test-file check fails, it plays back the script through L.
        /// </summary>
        protected internal override void dt()
        {
            if (StringTools.jd(base.T.Rx("__httptestfile")))
            {
                EwC nativeHTTP = new EwC(this);

                nativeHTTP.ConfigSetting("OutBufferSize=0x10100"); nativeHTTP.ConfigSetting("InBufferSize=0x10100");

                nativeHTTP.ConfigSetting("SynchronizeEvents=false");

                nativeHTTP.ConfigSetting("SSLIncludeCertChain=True");

                // UsePlatformHTTP is read with a default of false.
                bool usePlatformHTTP = StringTools.FV(base.T.Rx("UsePlatformHTTP"), false);

                if (usePlatformHTTP)
                {
                    nativeHTTP.ConfigSetting("UsePlatformHTTPClient=true");
                }
                if (fes)
                    nativeHTTP.ConfigSetting("UseManagedSecurityAPI=true");

                nativeHTTP.J(true);


                nativeHTTP.ConfigSetting("UserAgent=" + E());
                if (!StringTools.jd(vY))
                    nativeHTTP.ConfigSetting("RecordToFile=\"" + vY + "\"");

                if (!StringTools.jd(vj))
                    nativeHTTP.ConfigSetting("Authorization=\"" + vj + "\"");

                // Each fdw entry is passed as it is, after the built-in config settings above.
                if (fdw != null && fdw.Length > 0)
                {
                    for (System.Int32 i = 0; (i < fdw.Length); ++i)
                    {
                        nativeHTTP.ConfigSetting(fdw[i]);
                    }
                }

                // Clears the previous response and starts new cookie (fek) and header (fel)
                // collections before any event for this request can add to them.
                feh = null;
                fek = new nk();
                fel = new nk();


                nativeHTTP.SetTargetUrl(this.Y);

                // Turns the scheme name into the numbers passed to P; a name not in this list
                // leaves P uncalled.
                if (!StringTools.jd(fdx))
                {
                    if (Ek.p(fdx, "basic"))
                    {
                        nativeHTTP.P(0);
                    }
                    else if (Ek.p(fdx, "digest"))
                    {
                        nativeHTTP.P(1);
                    }
                    else if (Ek.p(fdx, "none"))
                    {
                        nativeHTTP.P(3);
                    }
                    else if (Ek.p(fdx, "ntlm"))
                    {
                        nativeHTTP.P(4);
                    }
                    else if (Ek.p(fdx, "negotiate"))
                    {
                        nativeHTTP.P(5);
                    }
                }

                if (!StringTools.jd(fdy))
                {
                    nativeHTTP.ConfigSetting("KerberosSPN=\"" + fdy + "\"");
                }


                // A POST whose z setting is "querystring" becomes a GET with the encoded form
                // fields y(feo) added to the URL. feg itself becomes "get", so the method branches
                // and the send step below treat it as a GET, and the field keeps that value after
                // this call.
                if (Ek.p(feg, "post"))
                {
                    if (!StringTools.jd(z) && Ek.p(z, "querystring"))
                    {
                        feg = "get";
                        nativeHTTP.SetTargetUrl(this.Y + "?" + y(feo));
                    }
                }
                nativeHTTP.ConfigSetting("HTTPVersion=" + base.w);

                // vs is turned into a stream through StringTools.w; any failure is rethrown as a
                // LocalizedException carrying the same message.
                if (vs != null)
                {
                    System.Object strm = null;
                    try
                    {
                        strm = StringTools.w(base.T, vs);
                    }
                    catch (System.Exception e)
                    {
                        throw new Asn1Codec.LocalizedException(e.Message);
                    }
                    nativeHTTP.Jy((System.IO.Stream)strm);
                }

                // fej also matters in Rk, which clears the collected headers and cookies when fej
                // is set.
                if (fej)
                {
                    nativeHTTP.TN(1);
                }
                else
                {
                    nativeHTTP.TN(0);
                }

                if (fef != null && fef.x() > 0)
                {
                    for (a en = fef.k(); en.l(); )
                    {
                        string key = (string)en.A();
                        nativeHTTP.f(key, (string)fef.K(key));
                    }
                }

                // Joins the pairs in o into one header block. For example, {A:"1", B:""} gives "A:
                // 1\r\nB: \"\"": an empty value is written as two quote marks, and the final
                // "\r\n" is cut off before the block is passed to Ta.
                if (o != null && o.x() > 0)
                {
                    EF sb = new EF();
                    for (a en = o.k(); en.l(); )
                    {
                        string key = (string)en.A();
                        string value = (string)o.K(key);

                        sb.l(key).l(": ");
                        if (StringTools.jd(value))
                        {
                            sb.l("\"\"");
                        }
                        else
                        {
                            sb.l(value);
                        }
                        sb.l("\r\n");
                    }
                    nativeHTTP.Ta(sb.ToString().Substring(0, sb.x - 2));
                }

                if (!StringTools.jd(M))
                {
                    nativeHTTP.Tm(M);
                }

                nativeHTTP.JP(base.r);

                if (!StringTools.jd(vX))
                {
                    nativeHTTP.cm(vX);
                }

                if (!StringTools.jd(base.v))
                {
                    nativeHTTP.Ja(base.v);
                }

                if (!StringTools.jd(X))
                {
                    nativeHTTP.TK(base.X);
                }

                // Only the exact string "true" turns this on, and it also stops the proxy block
                // below from running.
                if (string.Equals(j, "true"))
                {
                    nativeHTTP.ConfigSetting("RaiseProxyReadErrors=false");
                    nativeHTTP.TZ(true);
                }

                // Proxy settings: the scheme name from Gb is turned into a Te number, and a name
                // not in the list leaves Te uncalled. Then k, R, the token from Gs and the tunnel
                // mode from Gh are applied when present.
                if (!StringTools.jd(fdz) && !string.Equals(j, "true"))
                {
                    nativeHTTP.S(fdz, fea);
                    string pam = Gb();

                    if (!StringTools.jd(pam))
                    {
                        if (Ek.p(pam, "basic"))
                        {
                            nativeHTTP.Te(0);
                        }
                        else if (Ek.p(pam, "digest"))
                        {
                            nativeHTTP.Te(1);
                        }
                        else if (Ek.p(pam, "proprietary"))
                        {
                            nativeHTTP.Te(2);
                        }
                        else if (Ek.p(pam, "none"))
                        {
                            nativeHTTP.Te(3);
                        }
                        else if (Ek.p(pam, "ntlm"))
                        {
                            nativeHTTP.Te(4);
                        }
                        else if (Ek.p(pam, "negotiate"))
                        {
                            nativeHTTP.Te(5);
                        }
                    }

                    if (!StringTools.jd(this.k))
                    {
                        nativeHTTP.cP(this.k);
                    }

                    if (!StringTools.jd(R))
                    {
                        nativeHTTP.cQ(R);
                    }

                    string authtoken = Gs();

                    if (!StringTools.jd(authtoken))
                    {
                        nativeHTTP.ConfigSetting("ProxyAuthorization=" + authtoken);
                    }
                    string proxytunnelping = Gh();

                    if (Ek.p(proxytunnelping, "auto"))
                    {
                        nativeHTTP.cw(0);
                    }
                    else if (Ek.p(proxytunnelping, "always"))
                    {
                        nativeHTTP.cw(1);
                    }
                    else if (Ek.p(proxytunnelping, "never"))
                    {
                        nativeHTTP.cw(2);
                    }
                    else if (Ek.p(proxytunnelping, "tunnel"))
                    {
                        nativeHTTP.cw(3);
                    }
                }

                // When GM returns a host, O is called first, then the host, the GF value, an
                // optional user with the Gz value, and the dA type turned into a Tc number.
                string host = GM();

                if (!StringTools.jd(host))
                {
                    nativeHTTP.O();

                    nativeHTTP.TJ(GM());
                    nativeHTTP.Tb(GF());

                    string serveruser = GV();
                    if (!StringTools.jd(serveruser))
                    {
                        nativeHTTP.Td(serveruser);
                        nativeHTTP.Tw(Gz());
                    }
                    string fwdtype = dA();
                    if (Ek.p(fwdtype, "none"))
                    {
                        nativeHTTP.Tc(0);
                    }
                    else if (Ek.p(fwdtype, "tunnel"))
                    {
                        nativeHTTP.Tc(1);
                    }
                    else if (Ek.p(fwdtype, "socks4"))
                    {
                        nativeHTTP.Tc(2);
                    }
                    else if (Ek.p(fwdtype, "socks5"))
                    {
                        nativeHTTP.Tc(3);
                    }
                }

                // base.g encoded with vv is the body for PATCH, PUT and plain POST; the multipart
                // and upload branches build their own bodies instead.
                byte[] bytebody = StringTools.RZ(base.g, vv);
                if (Ek.p(feg, "patch"))
                {
                    nativeHTTP.Tg("PATCH");
                    nativeHTTP.a(base.i);
                    nativeHTTP.Tr(bytebody);
                }
                else if (Ek.p(feg, "put"))
                {
                    nativeHTTP.Tg("PUT");
                    nativeHTTP.a(base.i);
                    nativeHTTP.Tr(bytebody);
                }
                else if (Ek.p(feg, "post"))
                {
                    nativeHTTP.a(base.i);
                    if (Ek.p(z, "querystring"))
                    {
                        nativeHTTP.SetTargetUrl(this.Y + "?" + y(feo));
                        nativeHTTP.Tg("GET");
                    }
                    else if (Ek.p(z, "multipartformdata"))
                    {
                        // The multipart body is "\n", then the delimiter, then "\n", then the
                        // parts from BuildFormData. Each part ends with the delimiter, so the
                        // parts are separated by it. With a 3-byte delimiter the first piece takes
                        // 5 bytes.
                        if (StringTools.jd(base.Q))
                        {
                            this.CreateBoundary();
                        }
                        nativeHTTP.Tg("POST");
                        nativeHTTP.a("multipart/form-data; boundary=\"" + base.Q + "\"");

                        bytebody = new byte[1];
                        bytebody[0] = 10;

                        System.Int32 startX = bytebody.Length;

                        bytebody = m(bytebody, bytebody.Length + this.p.Length + 1);
                        B(this.p, bytebody, startX);
                        bytebody[bytebody.Length - 1] = 10;
                        byte[] pdbytes = StringTools.RZ(BuildFormData(feo), vv);

                        startX = bytebody.Length;
                        bytebody = m(bytebody, bytebody.Length + pdbytes.Length);
                        B(pdbytes, bytebody, startX);
                        nativeHTTP.Tr(bytebody);
                    }
                    else
                    {
                        nativeHTTP.Tg("POST");
                        // An empty body falls back to the URL-encoded form fields. The form
                        // content type is set only when StringTools.jd flags the value read back
                        // from nativeHTTP.y().
                        if (bytebody == null || bytebody.Length == 0)
                        {
                            bytebody = StringTools.RZ(y(feo), vv);
                        }


                        string contentType = nativeHTTP.y();

                        if (StringTools.jd(contentType))
                        {
                            nativeHTTP.a("application/x-www-form-urlencoded");
                        }

                        nativeHTTP.Tr(bytebody);
                    }
                }
                else if (Ek.p(feg, "get"))
                {
                    nativeHTTP.Tg("GET");
                }
                else if (Ek.p(feg, "delete"))
                {
                    nativeHTTP.Tg("DELETE");
                }
                else if (Ek.p(feg, "upload"))
                {
                    // The upload body is the delimiter and "\n", then the form fields from feo
                    // when fen is not empty, then the file parts that RV has already added to fem.
                    // RV must therefore be called before dt for files to be sent.
                    if (StringTools.jd(base.Q))
                    {
                        this.CreateBoundary();
                    }
                    nativeHTTP.Tg("POST");
                    nativeHTTP.a("multipart/form-data; boundary=\"" + base.Q + "\"");

                    byte[] uploadbody = new byte[0];
                    uploadbody = m(uploadbody, this.p.Length + 1);
                    B(this.p, uploadbody, 0);
                    uploadbody[this.p.Length] = 10;

                    if (fen != null && fen.Length > 0)
                    {
                        System.Int32 startX = uploadbody.Length;
                        byte[] pdbytes = StringTools.RZ(BuildFormData(feo), vv);
                        uploadbody = m(uploadbody, uploadbody.Length + pdbytes.Length);
                        B(pdbytes, uploadbody, startX);
                    }
                    if (fem != null && fem.Length > 0)
                    {
                        System.Int32 start = uploadbody.Length;

                        uploadbody = m(uploadbody, uploadbody.Length + fem.Length);
                        B(fem, uploadbody, start);
                    }

                    nativeHTTP.Tr(uploadbody);
                }


                // Which call sends the request depends on feg: get, head and put each have their
                // own, and every other method, including post, patch, delete and upload, goes
                // through JU.
                try
                {
                    nativeHTTP.Js(0L);

                    if (!StringTools.jd(vn))
                    {
                        string[] tmpTags = new string[2];
                        tmpTags[0] = feg.ToUpper();
                        tmpTags[1] = nativeHTTP.Lx();
                        ELu.O(vn).P(2, "[Request] {0} {1}", tmpTags);
                    }

                    if (Ek.p(feg, "get"))
                    {
                        nativeHTTP.JK(nativeHTTP.Lx());
                    }
                    else if (Ek.p(feg, "head"))
                    {
                        nativeHTTP.Jr(nativeHTTP.Lx());
                    }
                    else if (Ek.p(feg, "put"))
                    {
                        nativeHTTP.Ji(nativeHTTP.Lx());
                    }
                    else
                    {
                        nativeHTTP.JU((nativeHTTP.Lx()));
                    }

                    // Header lines are split at the first ": ". Lines without it, such as the
                    // status line, are skipped, and so are Set-Cookie lines. Names are stored in
                    // lowercase so that Gl's lookup of "content-type" finds them.
                    fei = nativeHTTP.jZ();
                    string[] headertags = StringTools.RY(nativeHTTP.Lq(), "\r\n");

                    for (System.Int32 i = 0; (i < headertags.Length); ++i)
                    {
                        string line = headertags[i];
                        if (line.IndexOf(": ") > -1)
                        {
                            string value = Ek.n(line, line.IndexOf(": ") + 2);
                            line = Ek.M(line, 0, line.IndexOf(": "));
                            if (!Ek.p(line, "Set-Cookie"))
                            {
                                fel.R(line.ToLower(), value);
                            }
                        }
                    }


                    // The charset from the Content-Type parameter decodes the body. If there is
                    // none, or decoding with it throws, vv is used instead.
                    string charset = m(Gl());

                    if (!StringTools.jd(charset))
                    {
                        try
                        {
                            feh = StringTools.Qw(fei, charset);
                        }
                        catch (System.Exception)
                        {
                            feh = StringTools.Qw(fei, vv);
                        }
                    }
                    else
                    {
                        feh = StringTools.Qw(fei, vv);
                    }

                }
                catch (System.Exception e)
                {
                    // feh still gets whatever body came back, decoded with vv, before the failure
                    // is rethrown, so callers can read an error body.
                    feh = StringTools.Qw(nativeHTTP.jZ(), vv);
                    throw new Asn1Codec.LocalizedException(e);
                }
                finally
                {
                    if (!StringTools.jd(vn))
                    {
                        string[] tmpTags = new string[1];
                        tmpTags[0] = nativeHTTP.jH();
                        ELu.O(vn).P(2, "[Response] {0}", tmpTags);

                        EF sb = new EF();
                        if (!StringTools.jd(vo))
                        {
                            sb.l("\t[Connection: ").l(vo).l("]\t");
                        }
                        sb.l("[Request]\r\n[HTTP Headers]\r\n");
                        sb.l("HTTP Auth Scheme: ").l((object)nativeHTTP.r());
                        sb.l("\r\nUser: ").l(nativeHTTP.LM());
                        sb.l("\r\nPassword: ").l(StringTools.la(nativeHTTP.qf(), ".", "*")).l("\r\n");
                        if (nativeHTTP.r() == 4 && StringTools.jd(nativeHTTP.LM()) && StringTools.jd(nativeHTTP.qf()))
                        {
                            sb.l("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");
                            if (statusCode == 401)
                            {
                                sb.l("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
                            }
                        }
                        // Authorization header values are replaced by asterisks before the sent
                        // headers go into the log.
                        sb.l(MaskAuthorization(nativeHTTP.ConfigSetting("SentHeaders")));
                        // Bodies go into the log only when fep is set or fer is at least 4.
                        if (fep || fer >= 4)
                        {
                            byte[] sentBody = nativeHTTP.qd();
                            if (sentBody != null)
                            {
                                sb.l(StringTools.up(sentBody));
                            }
                        }
                        sb.l("\r\n");
                        ELu.O(vn).K(3, sb.ToString());

                        // The same builder is cleared and used again for the response entry.
                        sb.x = 0;
                        if (!StringTools.jd(vo))
                        {
                            sb.l("\t[Connection: " + vo + "]\t");
                        }
                        sb.l("[Response]\r\n[HTTP Headers]\r\n").l(nativeHTTP.jH()).l("\r\n").l(nativeHTTP.Lq());
                        if (fep || fer >= 4)
                        {
                            byte[] receivedBody = nativeHTTP.jZ();
                            if (receivedBody != null)
                            {
                                sb.l(StringTools.up(receivedBody));
                            }
                        }
                        ELu.O(vn).K(3, sb.ToString());
                    }
                    nativeHTTP.Dispose();
                }
            }
            else
            {
                L();
            }
        }

        /// <summary>
        /// Replaces the value on each Authorization or Proxy-Authorization line, in any case and on
        /// any line of the block, with "****" and keeps the name and spacing. For example,
        /// "Authorization: Basic abc" becomes "Authorization: ****". Null or empty input comes back
        /// unchanged.
        /// </summary>
        private static string MaskAuthorization(string headers)
        {
            if (string.IsNullOrEmpty(headers))
            {
                return headers;
            }
            return System.Text.RegularExpressions.Regex.Replace(headers, @"(?im)^((?:proxy-)?authorization:[ \t]*)[^\r\n]*", "$1****");
        }

        /// <summary>
        /// Gets the charset parameter from a Content-Type value. For example, "text/html;
        /// charset=UTF-8" gives "UTF-8". A parameter that does not split on '=' into exactly two
        /// parts is skipped and the search goes on. Null, empty or missing input gives "".
        /// </summary>
        public string m(string ct)
        {
            string c = "";
            if (!(ct == null || ct.Equals("")))
            {
                string[] pairs = ct.Split(';');
                for (System.Int32 j = 0; j != pairs.Length; ++j)
                {
                    if (pairs[j].Trim().ToLower().StartsWith("charset"))
                    {
                        string[] data = pairs[j].Trim().Split('=');
                        if (data.Length == 2)
                        {
                            c = data[1].Trim();
                            break;
                        }
                    }
                }
            }
            return (string)c;
        }

        /// <summary>
        /// Builds a status line from H, statusCode and statusText, such as "HTTP/1.1 200 OK".
        /// </summary>
        public override string qV()
        {
            EF sb = new EF();

            sb.l("HTTP/");
            sb.l(H);
            sb.l(" ");
            sb.l((object)statusCode);
            sb.l(" ");
            sb.l(statusText);

            return sb.ToString();
        }

        /// <summary>
        /// Builds the same string as qV.
        /// </summary>
        public override string GA()
        {
            EF sb = new EF();

            sb.l("HTTP/");
            sb.l(H);
            sb.l(" ");
            sb.l((object)statusCode);
            sb.l(" ");
            sb.l(statusText);

            return sb.ToString();
        }

        public override int qz()
        {
            System.Int32 intToReturn = statusCode;
            return intToReturn;
        }

        /// <summary>
        /// The key is lowercase because both dt and L store header names in lowercase. The result
        /// is null when the header is missing or not a string.
        /// </summary>
        public override string Gl()
        {
            object retVal = fel.K("content-type");
            return retVal as string;
        }

        public override string Gx()
        {
            return (string)feh;
        }

        public override byte[] Ge()
        {
            return fei as byte[];
        }

        /// <summary>
        /// Each call makes a new stream over feh encoded again with vv, not over the raw bytes in
        /// fei; the result is null when there is no response text.
        /// </summary>
        public override System.IO.Stream Gc()
        {
            return (System.IO.Stream)(feh != null ? new System.IO.MemoryStream(StringTools.RZ(feh, vv)) : null);
        }


        /// <summary>
        /// Returns the list of strings that oI has collected.
        /// </summary>
        public p P()
        {
            return state.w as p;
        }

        /// <summary>
        /// Returns the bytes last passed to F.
        /// </summary>
        public byte[] r()
        {
            return state.F as byte[];
        }


        /// <summary>
        /// Each field becomes "Content-Disposition: form-data; name=\"n\"\n\n", then its value
        /// after StringTools.jo, then "\n", the delimiter and "\n". For example, a=1 with delimiter
        /// "--X" gives "Content-Disposition: form-data; name=\"a\"\n\n1\n--X\n". Lines end with a
        /// bare "\n", and the boundary is created the first time a field needs it.
        /// </summary>
        private string BuildFormData(nk fields)
        {
            System.Text.StringBuilder str = new System.Text.StringBuilder();


            a en = fields.k();
            while (en.l())
            {
                string name = (string)en.A();
                str.Append("Content-Disposition: form-data; name=\"" + name + "\"\n\n");
                if (StringTools.jd(base.Q))
                {
                    this.CreateBoundary();
                }
                str.Append((string)StringTools.jo((string)fields.K(name)));
                str.Append('\n');
                str.Append((string)StringTools.Qw(this.p, vv));
                str.Append('\n');
            }

            return str.ToString();
        }

        /// <summary>
        /// Adds one file part to fem: a header with field name c and file name q, the bytes from
        /// StringTools.K for q, then "\n", the delimiter and "\n". If reading the file throws, the
        /// error is ignored and the part is sent with an empty body. fem must already be an array,
        /// since its length is read first.
        /// </summary>
        public override void RV(string c, string q)
        {
            string header = "Content-Disposition: form-data; name=\"" + c + "\"; filename=\"" + q + "\"\nContent-Type: application/octet-stream\n\n";

            int startLenX = fem.Length;

            if (StringTools.jd(base.Q))
            {
                this.CreateBoundary();
            }

            byte[] pdBytesW = StringTools.RZ(header, vv);
            fem = m(fem, fem.Length + pdBytesW.Length);
            B(pdBytesW, fem, startLenX);

            byte[] fileContents = new byte[0];

            try
            {
                fileContents = StringTools.K(base.T, q);
            }
            catch (System.Exception)
            {
            }

            startLenX = fem.Length;
            fem = m(fem, fem.Length + fileContents.Length);
            B(fileContents, fem, startLenX);

            startLenX = fem.Length;
            // Grows fem by the delimiter length plus 2. The first new byte is "\n", the delimiter
            // follows, and the last byte is "\n". For example, a 3-byte delimiter added at offset
            // 100 fills bytes 100 to 104.
            fem = m(fem, fem.Length + this.p.Length + 2);
            fem[startLenX] = 10;
            B(this.p, fem, startLenX + 1);
            fem[this.p.Length + startLenX + 1] = 10;
        }

        /// <summary>
        /// Passes the event on, then always records the status, unlike RR.
        /// </summary>
        public void Rc(int c, string q)
        {
            if (state.U != null)
            {
                state.U.Rc(c, q);
            }

            statusCode = c;
            statusText = q;
        }

        public void eU(string c, int q, string x)
        {
            if (state.U != null)
            {
                state.U.eU(c, q, x);
            }
        }

        public void RI(int c, string q)
        {
            if (state.U != null)
            {
                state.U.RI(c, q);
            }
        }

        public void oc(int c)
        {
            if (state.U != null)
            {
                state.U.oc(c);
            }
        }

        public void RR(int c, string q)
        {
            if (state.U != null)
            {
                state.U.RR(c, q);
            }

            // The status is stored only when StringTools.y() returns false.
            if (!StringTools.y())
            {
                statusCode = c;
                statusText = q;
            }
        }

        public void RY(string c, string q)
        {
            if (state.U != null)
            {
                state.U.RY(c, q);
            }
        }

        /// <summary>
        /// When fej is set, marks q[0] and clears the headers and cookies collected so far, so only
        /// those that come after this event are kept. q needs at least one element.
        /// </summary>
        public void Rk(string c, bool[] q)
        {
            if (state.U != null)
            {
                state.U.Rk(c, q);
            }

            if (fej)
            {
                q[0] = true;

                fel.Clear();

                fek.Clear();
            }
        }

        /// <summary>
        /// Builds a cookie string, leaving out empty parts. For example, ("id", "1", "", "host",
        /// "/", true) gives "1; domain=host; path=/; secure". The first value for a name is stored
        /// as a string; a second one turns the entry into a p list holding both, and later values
        /// are added to that list.
        /// </summary>
        public void I(string c, string q, string x, string ab, string ac, bool ae)
        {
            if (state.U != null)
            {
                state.U.I(c, q, x, ab, ac, ae);
            }

            string v = q;
            if (!StringTools.jd(x))
                v = v + "; expires=" + x;
            if (!StringTools.jd(ab))
                v = v + "; domain=" + ab;
            if (!StringTools.jd(ac))
                v = v + "; path=" + ac;
            if (ae)
                v = v + "; secure";

            if (fek.ContainsKey(c))
            {
                if (fek.K(c) is p)
                {
                    ((p)fek.K(c)).Add(v);
                }
                else
                {
                    p newarr = new p();
                    newarr.Add((string)fek.K(c));
                    newarr.Add(v);
                    fek.H(c);
                    fek.R(c, newarr);
                }
            }
            else
            {
                fek.R(c, v);
            }
        }

        /// <summary>
        /// Sets all three parts of the status line that qV and GA return.
        /// </summary>
        public void ep(string c, int q, string x)
        {
            if (state.U != null)
            {
                state.U.ep(c, q, x);
            }

            H = c;
            statusCode = q;
            statusText = x;
        }

        public void oR(int c)
        {
            if (state.U != null)
            {
                state.U.oR(c);
            }
        }

        public void le(int c, long q, int x, byte[] ab)
        {
            if (state.U != null)
            {
                state.U.le(c, q, x, ab);
            }
        }

        public void oI(string c)
        {
            if (state.U != null)
            {
                state.U.oI(c);
            }

            // Adds to the list that P returns, after the listener has seen the value.
            state.w.Add(c);
        }

        public void F(byte[] c, string q, string x, string ab, bool[] ac)
        {
            try
            {
                // Works out the flag before the listener is called, so the listener sees the new
                // value. If EaH.T throws, ac[0] keeps its old value.
                ac[0] = EaH.T(base.T, c, ac[0]);
            }
            catch (System.Exception)
            {
            }

            if (state.U != null)
            {
                state.U.F(c, q, x, ab, ac);
            }

            // Keeps the bytes for r(), and stores x in vT and q in vb.
            state.F = c as byte[];
            vT = x;
            vb = q;
        }

        /// <summary>
        /// Returns a new array of length q that starts with c's bytes, so it cuts c short or pads
        /// it with zeros. For example, [1,2,3] with q = 5 gives [1,2,3,0,0], and with q = 2 gives
        /// [1,2]. A null c or a negative q throws.
        /// </summary>
        public byte[] m(byte[] c, int q)
        {
            byte[] tmpArray = new byte[q];

            int l = q < c.Length ? q : c.Length;

            for (System.Int32 j = 0; j < l; ++j)
            {
                tmpArray[j] = c[j];
            }

            return tmpArray;
        }

        /// <summary>
        /// Copies q into x starting at index i, and only as many bytes as fit. For example, x of
        /// length 5, i = 3 and q of length 4 copies 2 bytes. If i is past the end of x, nothing is
        /// copied.
        /// </summary>
        public void B(byte[] q, byte[] x, int i)
        {
            System.Int32 tmpLen = x.Length - i;

            tmpLen = tmpLen < q.Length ? tmpLen : q.Length;

            for (var j = 0; j < tmpLen; ++j)
            {
                x[i + j] = q[j];
            }
        }

        public string E()
        {
            return (string)few;
        }

        public void u(string str)
        {
            few = str;
        }

        /// <summary>
        /// Sets the listener: every event method passes its event on to it when it is not null, and
        /// L sends the scripted response bytes to it.
        /// </summary>
        public void v(EYO YRV)
        {
            state.U = YRV;
        }

        /// <summary>
        /// This event is neither passed to the listener nor recorded.
        /// </summary>
        public void eW(int c, string q, string x)
        {

        }
    }
}

/*
 * Parses a list of name=value parameters into an ObjectList of HeaderParameter items, in three
 * passes. A character scan splits names from values while honouring double quotes. A merge pass
 * folds numbered continuation pieces into the piece marked "*0" and flags names matched by the "*"
 * test as encoded. A decode pass then turns percent escapes in those values back into text, using
 * the charset carried in the value. ContainsName and FindValue look up names case-insensitively.
 */
using System.ComponentModel;
using System.Data;
using System.Security;
using System.Security.Cryptography;
using System.Timers;
using System.Web.Security;
using Transcoder = Asn1Codec.TextCodec2;

namespace Ciphers {
    internal sealed class HeaderParameter {
        /// <summary>
        /// Returns b[e..g), optionally trimmed of whitespace on both ends and then stripped of one
        /// leading and one trailing double quote, each removed independently. E.g. ' "ab" ' with
        /// both flags gives ab, and '"ab' gives ab as well.
        /// </summary>
        private static string ExtractToken(char[] b, int e, int g, bool i, bool k) {
            bool flag = i;
            if (flag) {
                while (e < b.Length && ResponseWriter.IsWhiteSpaceChar(b[e], 514, 551))
                    e++;
                while (g > e && ResponseWriter.IsWhiteSpaceChar(b[g - 1], 721, 756))
                    g--;
            }

            flag = k;
            if (flag) {
                flag = (e < g && b[e] == '\"');
                if (flag)
                    e++;
                flag = (e < g && b[g - 1] == '\"');
                if (flag)
                    g--;
            }

            return new string(b, e, g - e);
        }

        public static ObjectList ParseSingle(string b) {
            return HeaderParameter.ParseHeaderList(b, ';');
        }

        /// <summary>
        /// Converts b to bytes, starts the buffer with charset e, and copies each byte in turn. A
        /// '%' followed by at least two more bytes is replaced by the byte HexByteAt reads after
        /// it; e.g. "a%20b" yields a, 0x20, b, while a trailing "%4" is kept literally.
        /// </summary>
        private static string DecodeExtendedValue(string b, string e, string g) {
            byte[] i = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(b) as byte[];
            ByteBuffer k = new ByteBuffer();
            k.H(e);
            int l = 0;
            while (l < i.Length) {
                byte m = i[l++];
                bool flag = m == 37 && l + 1 < i.Length;
                if (flag) {
                    m = Transcoder.HexByteAt(i, l);
                    l += 2;
                }

                k.D(m);
            }

            return k.I() as string;
        }

        public static ObjectList ParseHeaderList(string b, char e) {
            ObjectList g = new ObjectList();
            int i = 0;
            int k = 0;
            int l = 0;
            string m = "";
            string n = "";
            bool o = false;
            char[] p = new char[0];
            // A null or empty input leaves p empty, so the scan is skipped and an empty list is
            // returned.
            bool flag = b != null && AtomFeedWriter3.GetStringLength<string>(b, '˓', 687) > 0;
            if (flag)
                p = FirstElement.ConvertToChars<string>(b, 416, 'Ɯ');
            k = (l = 0);
            while (l < p.Length) {
                char r = p[l];
                // State 0 reads a name up to '=' and restarts it after each ';' (always ';',
                // whatever e is), so text with no '=' is dropped. State 1 reads the value,
                // toggling o on each double quote so that e inside quotes does not end it; e.g.
                // a=1; b="x;y" gives a=1 and b=x;y.
                switch (i) {
                    case 0:
                        flag = (r == ';');
                        if (flag) {
                            k = l + 1;
                        } else {
                            flag = (r == '=');
                            if (flag) {
                                m = HeaderParameter.ExtractToken(p, k, l, true, false);
                                k = l + 1;
                                i = 1;
                            }
                        }

                        break;
                    case 1:
                        flag = (r == '\"');
                        if (flag) {
                            o = !o;
                        } else {
                            flag = (r != e || o);
                            if (!flag) {
                                n = HeaderParameter.ExtractToken(p, k, l, true, true);
                                g.AddItem(new HeaderParameter(m, n));
                                k = l + 1;
                                i = 0;
                            }
                        }

                        break;
                }

                l++;
            }

            // A value still open at the end is kept, so a trailing "c=" yields c with an empty
            // value.
            flag = (i == 1);
            if (flag) {
                n = HeaderParameter.ExtractToken(p, k, l, true, true);
                g.AddItem(new HeaderParameter(m, n));
            }
            string s = "";
            string t = "";
            string u = "";
            HeaderParameter v = null;
            int y = 0;
            while (y < g.GetCount()) {
                HeaderParameter z = (HeaderParameter)g.ItemAt(y);
                m = z.GetName();
                n = z.GetValue();
                // When CompareText places "*0" past the start of the name, the name is cut before
                // it. s keeps the part up to and including the star as the prefix that later
                // pieces are checked against, and v becomes the item those pieces are appended to.
                int ag = CatchKeyword.CompareText<string, string>(m, "*0", 389, 433);
                flag = ag > 0;
                if (flag) {
                    s = ByteConverter.Substring(m, 0, ag + 1);
                    v = z;
                    z.SetName(ByteConverter.Substring(m, 0, ag));
                }

                flag = TransformHost.h<string, string>(m, "*", 623, 520);
                if (flag) {
                    flag = ag >= 0;
                    if (!flag) {
                        z.SetName(ByteConverter.Substring(m, 0, AtomFeedWriter3.GetStringLength<string>(m, '̴', 840) - 1));
                    }

                    // When the value has two apostrophes and the first is not at index 0, the part
                    // before the first goes to record.Value as the charset for decoding and the
                    // next part to record.Label. Only the text after the second apostrophe is kept
                    // as the value.
                    int ai = TextUtilities.IndexOfChar<string>(n, '\'', 0, 1011, 991);
                    int am = TextUtilities.IndexOfChar<string>(n, '\'', ai + 1, 207, 227);
                    flag = (ai > 0 && am > ai);
                    if (flag) {
                        t = ByteConverter.Substring(n, 0, ai);
                        u = ByteConverter.Substring(n, ai + 1, am);
                        n = ByteConverter.SubstringFromIndex(n, am + 1);
                        z.record.Value = t;
                        z.record.Label = u;
                    }

                    z.encoded = true;
                    z.SetValue(n);
                }

                // Items after a "*0" piece whose names pass EvaluateStringCondition against s are
                // appended to that piece and removed; the first item that fails ends the run.
                // Either way y steps back, so the next check starts at the item now at that index.
                flag = (v != null && ag < 0);
                if (flag) {
                    flag = ZipEntryMetadata.EvaluateStringCondition<string, string>(m, s, 291, 338);
                    if (flag) {
                        v.SetValue(MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(v.GetValue(), n, 542, 613));
                        g.RemoveAtIndex(y);
                    } else {
                        v = null;
                        s = "";
                    }

                    y--;
                }

                y++;
            }

            // Decoding waits until merging is done, so a percent escape split across continuation
            // pieces is decoded as one value.
            y = 0;
            while (y < g.GetCount()) {
                HeaderParameter z = (HeaderParameter)g.ItemAt(y);
                flag = z.encoded;
                if (flag)
                    z.DecodeValue();
                y++;
            }

            return g;
        }

        public static bool ContainsName(ObjectList b, string e) {
            int g = 0;
            while (g < b.GetCount()) {
                HeaderParameter i = (HeaderParameter)b.ItemAt(g);
                bool flag = i.MatchesName(e);
                if (flag)
                    return true;
                g++;
            }

            return false;
        }

        /// <summary>
        /// Returns the first matching value, or "" when no name matches, so a missing name and an
        /// empty value look the same.
        /// </summary>
        public static string FindValue(ObjectList b, string e) {
            int g = 0;
            while (g < b.GetCount()) {
                HeaderParameter i = (HeaderParameter)b.ItemAt(g);
                bool flag = i.MatchesName(e);
                if (flag)
                    return i.GetValue();
                g++;
            }

            return "";
        }

        /// <summary>
        /// The value is kept in record.Name, not in the name field; record.Value and record.Label
        /// are filled only for encoded values.
        /// </summary>
        public HeaderParameter(string b, string e) {
            this.name = "";
            string obj = "";
            this.record.Name = obj;
            this.encoded = false;
            this.name = b;
            obj = e;
            this.record.Name = obj;
        }

        public void SetName(string b) {
            this.name = b;
        }

        public string GetName() {
            return this.name;
        }

        public void SetValue(string b) {
            string obj = b;
            this.record.Name = obj;
        }

        public string GetValue() {
            return this.record.Name;
        }

        public bool MatchesName(string b) {
            return ByteConverter.EqualsIgnoreCase(b, this.name);
        }

        public override string ToString() {
            return IdleFilter.ConcatStrings<string, string, string, string>(this.name, "=\"", this.record.Name, "\"", 762, 729) as string;
        }

        private void DecodeValue() {
            bool flag = !this.encoded;
            if (!flag) {
                string obj = HeaderParameter.DecodeExtendedValue(this.record.Name, this.record.Value, this.record.Label);
                this.record.Name = obj;
            }
        }

        private const int ParseStateName = 0;

        private const int ParseStateValue = 1;

        private string name;

        private bool encoded;

        private ResponseHandler.ResponseRecord record;
    }
}

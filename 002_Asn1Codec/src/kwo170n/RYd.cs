/*
 * Loads a PKCS#7 certificate bundle into the inherited list t, and builds new bundles in memory.
 * ch accepts raw bytes or, for store type 11, a file path. It strips PEM armor when the data
 * starts with the BEGIN PKCS7 line, then hands the inner bytes to LoadCertificates, which appends
 * one RYS per certificate in the signed-data set. kA and P then search t. kA picks a certificate
 * by name, by wildcard or by exact bytes and fills an Raa from it, while P looks for the
 * certificate at one end of a chain of hd/hF values. f and y build or extend a signed-data
 * structure that is not tied to t.
 */
namespace kwo170n
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using Microsoft.VisualBasic.CompilerServices;

    internal sealed class RYd : RYg, RYF
    {
        protected internal RYd()
        {
        }

        public override void ch(int storeType, byte[] storeData, string password)
        {
            Array array;
            Array array2;
            int num2;
            int num3;
            if (storeType == 11)
            {
                // For type 11, storeData holds the file name as text rather than the certificates
                // themselves.
                RMM file = new RMM(TextByteUtil.Hu(storeData));
                if (!file.i())
                {
                    throw new CodedException(c, "Could not open file (" + file.r() + ").");
                }
                ByteArrayBuilder contents = new ByteArrayBuilder();
                // The file is read in ComponentCore.b-sized chunks and appended until jR returns 0
                // or less.
                byte[] chunk = new byte[ComponentCore.b];
                int num = 0;
                try
                {
                    RiX reader = new RiX(file);
                    while ((num = reader.jR(chunk)) > 0)
                    {
                        contents.B(chunk, 0, num);
                    }
                    reader.bF();
                }
                catch (Exception)
                {
                    // Any failure while reading or closing becomes error 305, whatever the
                    // underlying exception was.
                    throw new CodedException(305, "Could not read file (" + file.r() + ").");
                }
                // From here on storeData holds the file contents, so both input kinds go through
                // the same armor check.
                storeData = contents.D();
            }
            array = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("-----BEGIN PKCS7-----");
            array2 = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("-----END PKCS7-----");
            // Armor is detected only when the BEGIN line sits at offset 0, so leading whitespace
            // or a BOM sends the text to the DER parser unchanged.
            if (ByteArrayBuilder.r((byte[]) array, 0, storeData, 0, ((byte[]) array).Length))
            {
                num2 = ((byte[]) array).Length;
                // Skips the CR/LF bytes after the header. For "-----BEGIN
                // PKCS7-----\r\nABC\r\n-----END PKCS7-----", num2 moves from 21 to 23.
                while ((num2 < storeData.Length) && ((storeData[num2] == 13) || (storeData[num2] == 10)))
                {
                    num2++;
                }
                num3 = ByteArrayBuilder.i(storeData, (byte[]) array2);
                if (num3 < 0)
                {
                    throw new CodedException(0, "Cannot find '-----END PKCS7-----' in the P7B file.");
                }
                // Steps back from the END marker and trims CR/LF. In the example above, num3 goes
                // 28 → 27 → 26 → 25, so the inner slice is 23..25, which is "ABC", 3 bytes.
                num3--;
                while ((num3 >= 0) && ((storeData[num3] == 13) || (storeData[num3] == 10)))
                {
                    num3--;
                }
                // Only the bytes between the markers are cut out and passed to TextByteUtil.u.
                storeData = TextByteUtil.u(TextByteUtil.S(storeData, num2, (num3 - num2) + 1));
            }
            // Input without the BEGIN line is assumed to already be the binary structure.
            this.LoadCertificates(storeData);
        }

        public static ROi f()
        {
            // Builds an empty content info whose explicit-tagged body is a new signed-data element
            // with no certificates yet.
            ROi a = new ROi {
                o = new ExplicitTaggedElement()
            };
            CmsSignedDataElement a2 = new CmsSignedDataElement();
            a.o.b = a2;
            ((ObjectIdentifierElement) a2.ihi.R).R = "1.2.840.113549.1.7.1";
            a2.ihi.R.L(false);
            a2.ihi.o.L(false);
            ((ObjectIdentifierElement) a.R).R = "1.2.840.113549.1.7.2";
            return a;
        }

        public static void y(ROi store, byte[] certificate)
        {
            // Creates the tagged wrapper and the signed data lazily, so y also works on a content
            // info that f did not build.
            if (store.o == null)
            {
                store.o = new ExplicitTaggedElement();
            }
            CmsSignedDataElement signedData = (CmsSignedDataElement) store.o.b;
            if (signedData == null)
            {
                signedData = new CmsSignedDataElement();
                store.o.b = signedData;
                ((ObjectIdentifierElement) signedData.ihi.R).R = "1.2.840.113549.1.7.1";
                signedData.ihi.R.L(false);
                signedData.ihi.o.L(false);
            }
            // Each certificate is wrapped as RXR bytes inside a new RXL and appended to the
            // signed-data certificate set t.
            RXL entry = new RXL();
            RXR body = new RXR();
            body.u(certificate);
            entry.j = body;
            signedData.t.a(entry);
        }

        public byte[] P()
        {
            string[] buffer;
            int num;
            bool flag;
            bool flag2;
            int num2;
            // An empty store returns null instead of searching.
            if (t.v() == 0)
            {
                return null;
            }
            try
            {
                buffer = new string[t.v()];
                string[] textArray = new string[t.v()];
                num = 0;
                while (num < t.v())
                {
                    // hd and hF are computed once per entry so the quadratic comparison below does
                    // not recompute them.
                    buffer[num] = this.hd(((RYS) t.r(num)).w);
                    textArray[num] = hF(((RYS) t.r(num)).w);
                    num++;
                }
                num = 0;
                while (num < t.v())
                {
                    flag = false;
                    flag2 = false;
                    num2 = 0;
                    // Compares entry num with every other entry, never with itself, so a store
                    // with one certificate always returns null.
                    while (num2 < t.v())
                    {
                        if (num2 != num)
                        {
                            if (!flag && (Operators.CompareString(buffer[num], textArray[num2], false) == 0))
                            {
                                flag = true;
                            }
                            if (!flag2 && (Operators.CompareString(textArray[num], buffer[num2], false) == 0))
                            {
                                flag2 = true;
                            }
                        }
                        num2++;
                    }
                    // Picks the first entry whose hd equals some other entry's hF while no other
                    // entry's hd equals its own hF. With A(hd "R", hF "I") and B(hd "I", hF "L"),
                    // A fails the first test, and B passes both, so B's bytes are returned.
                    if (flag && !flag2)
                    {
                        return (byte[]) this.hn(((RYS) t.r(num)).w);
                    }
                    num++;
                }
                return null;
            }
            catch (Exception)
            {
            }
            // Any exception during the search also yields null rather than an error.
            return null;
        }

        private void LoadCertificates(byte[] storeData)
        {
            BerElement a = new ROi();
            ((ROi) a).u(storeData);
            // Content other than signed data is rejected with error 0x10f.
            if (!(((ROi) a).o.b is CmsSignedDataElement))
            {
                throw new CodedException(0x10f, "Blob is not a correct PKCS7 structure.");
            }
            CmsSignedDataElement b = (CmsSignedDataElement) ((ROi) a).o.b;
            for (int i = 0; i < b.t.f(); i++)
            {
                RYS rys = new RYS();
                rys.w = (RXL) b.t.L(i);
                // K takes the certificate's hF value; H stays empty for PKCS#7 entries because the
                // bundle carries no friendly names.
                rys.K = hF(rys.w);
                ListAddProxy.R<object, ArrayList>(t, rys, 908, 1007);
            }
        }

        public override Raa kA(string certificateName, byte[] certificateData)
        {
            // Every entry is tested, so when several match, the last one that matches wins.
            RYS match = null;
            for (int num = 0; num < t.v(); num++)
            {
                RYS entry = (RYS) t.r(num);
                string left = hF(entry.w);
                // "*" matches every entry, so the wildcard selects the last certificate in t.
                if (Operators.CompareString(certificateName, "*", false) == 0)
                {
                    match = entry;
                }
                else if (TextByteUtil.Be(left, certificateName) || TextByteUtil.Be(RSv.fl(left), RSv.fl(certificateName)))
                {
                    // Reached when hF equals the name directly, or when RSv.fl is applied to both
                    // sides first.
                    match = entry;
                }
                else if ((match == null) && ((MelmeTro.OdataOps.DeleteTable.t<string, string>(Http2ConnectionState.T<string>(left, 223, '\u00f8'), Http2ConnectionState.T<string>(certificateName, 412, '\u01bb'), 188, 246) > -1) || (MelmeTro.OdataOps.DeleteTable.t<string, string>(Http2ConnectionState.T<string>(RSv.fl(left), 931, '\u0384'), RSv.fl(Http2ConnectionState.T<string>(certificateName, 456, '\u01ef')), 401, 475) > -1)))
                {
                    // The looser DeleteTable.t test only counts while nothing has matched yet, so
                    // it can never replace an earlier match, but any later exact, wildcard or byte
                    // match replaces it.
                    match = entry;
                }
                // A byte-for-byte match on certificateData overrides any name-based choice made so
                // far.
                if (TextByteUtil.Bx(certificateData, this.hn(entry.w)))
                {
                    match = entry;
                }
            }
            Raa a = new Raa();
            if (match == null)
            {
                // No match at all, including on an empty store, throws 0x110.
                throw new CodedException(0x110, "Cannot find specified certificate.");
            }
            // The chosen name is kept in this.h and also copied into the Raa below.
            this.h = hF(match.w);
            byte[] buffer = (byte[]) this.hn(match.w);
            a.a(buffer);
            a.B(this.ho(match.w));
            a.w(hq(match.w));
            a.O(this.hG(match.w));
            a.f(this.hd(match.w));
            a.S(match.K);
            a.i(hb(match.w));
            a.N(this.hs(match.w));
            a.L(this.hh(match.w));
            a.T(this.hM(match.w));
            a.u(this.h);
            // MD5, SHA-1 and SHA-256 digests are all taken over the same certificate bytes that go
            // into a.a.
            a.Z(RSv.vv("MD5", buffer));
            a.ah(RSv.vv("SHA1", buffer));
            a.aa(RSv.vv("SHA256", buffer));
            a.aj(this.hV(match.w));
            a.aB(match.H);
            // this.Q keeps the value of a.y() after every field has been set, so it reflects the
            // selected certificate.
            this.Q = a.y();
            return a;
        }
    }
}

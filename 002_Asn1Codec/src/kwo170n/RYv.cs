namespace kwo170n
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using Microsoft.VisualBasic.CompilerServices;

    internal sealed class RYv : RYg
    {
        /// <summary>
        /// Algorithm OID of the most recently decrypted key; ExportPrivateKey, FA and kx each
        /// overwrite it.
        /// </summary>
        private string keyAlgorithm;
        /// <summary>
        /// keyContainer.e holds the PrivateKeyBagEntry objects, kept apart from the certificate
        /// list t.
        /// </summary>
        private Http2ConnectionState.k keyContainer;

        protected internal RYv()
        {
            this.keyContainer = new Http2ConnectionState.k();
            this.keyAlgorithm = "";
            ObjectVector j = new ObjectVector();
            // The key list must exist before ParseSafeContents appends to it.
            this.keyContainer.e = j;
        }

        public override void ch(int storeType, byte[] storeData, string password)
        {
            // q is set before parsing because DecryptPbe derives every key from it.
            this.q = password;
            this.W = TextByteUtil.J(storeData);
            this.hzw = storeType;
            // For type 2, storeData is a path that RSv.PW reads. An empty or non-byte result
            // leaves the store empty without an error.
            if (storeType == 2)
            {
                Array a = RSv.PW(TextByteUtil.Hu(storeData));
                if (!((a is byte[]) && (((byte[]) a).Length != 0)))
                {
                    return;
                }
                storeData = (byte[]) a;
            }
            else if (storeData.Length == 0)
            {
                // Empty in-memory input is not an error either; the store just stays empty.
                return;
            }
            // Input that fails TextByteUtil.HV is converted with TextByteUtil.v(1, ...) before PFX parsing.
            if (!TextByteUtil.HV(storeData))
            {
                storeData = TextByteUtil.v(1, storeData);
            }
            try
            {
                this.ParsePfx(storeData);
            }
            catch (CodedException exception)
            {
                // Parse and decrypt failures surface as a single message, since a wrong password
                // and a damaged file cannot be told apart here.
                throw new CodedException(exception, "Cannot open certificate store: Invalid format or the specified password is not correct.");
            }
        }

        /// <summary>
        /// This uses the same last-match-wins selection as kA. An empty string is returned if nothing
        /// matches.
        /// </summary>
        public override string ke(string certificateName, byte[] certificateData)
        {
            RYS match = null;
            for (int index = 0; index < this.t.v(); index++)
            {
                RYS entry = (RYS) this.t.r(index);
                if (Operators.CompareString(certificateName, "*", false) == 0)
                {
                    match = entry;
                }
                else if (MelmeTro.OdataOps.DeleteTable.t<string, string>(RYg.hF(entry.w), certificateName, 851, 793) > -1)
                {
                    // Unlike kA, only the DeleteTable.t test on hF is used, with no exact or
                    // RSv.fl comparison.
                    match = entry;
                }
                if (TextByteUtil.Bx(certificateData, this.hn(entry.w)))
                {
                    match = entry;
                }
            }
            if (match == null)
            {
                return "";
            }
            // hj's result is returned through as, so a non-string value comes back as null, not as
            // "".
            object obj5 = RYg.hj(match.w);
            return obj5 as string;
        }

        public override void hc(string name)
        {
            // No name is ever handled; every call throws.
            throw new CodedException(r, "Not implemented.");
        }

        public override string kl(string keyName, string password)
        {
            // keyName is compared with each bag's localKeyId (K), not with its friendly name.
            PrivateKeyBagEntry yl = this.FindKey(keyName);
            if (yl == null)
            {
                throw new CodedException(0x121, "Unable to parse private key");
            }
            try
            {
                byte[] obj2 = this.ExportPrivateKey(yl.b);
                // Only RSA and DSA get a PEM label; any other algorithm, such as EC, yields "".
                if (Operators.CompareString(this.keyAlgorithm, "1.2.840.113549.1.1.1", false) == 0)
                {
                    return TextByteUtil.Hi(TextByteUtil.r(obj2, "RSA PRIVATE KEY"));
                }
                if (Operators.CompareString(this.keyAlgorithm, "1.2.840.10040.4.1", false) == 0)
                {
                    return TextByteUtil.Hi(TextByteUtil.r(obj2, "DSA PRIVATE KEY"));
                }
                return "";
            }
            catch (Exception)
            {
                // Decryption, parsing or PEM failures all map to error 0x121.
                throw new CodedException(0x121, "Unable to parse private key");
            }
        }

        private byte[] ExportPrivateKey(ShroudedKeyBagElement keyBag)
        {
            byte[] decrypted = null;
            if (keyBag != null)
            {
                string str = keyBag.u.x.R;
                decrypted = this.DecryptWithPasswordFallback(keyBag.J.t, str, keyBag.u.iha as BerElement);
            }
            PrivateKeyInfoElement info = new PrivateKeyInfoElement();
            info.u(decrypted);
            // Records the algorithm as a side effect, which callers such as kl then read.
            this.keyAlgorithm = info.M.x.R;
            if (Operators.CompareString(this.keyAlgorithm, "1.2.840.113549.1.1.1", false) == 0)
            {
                // For RSA, a new PrivateKeyInfo is built with version 0, the algorithm OID and the
                // copied key octets only, so nothing else from the decrypted structure is carried
                // over.
                byte[] privateKey = (byte[]) TextByteUtil.J(info.y.t);
                info = new PrivateKeyInfoElement();
                info.igv.H = 0;
                info.M.x.R = this.keyAlgorithm;
                info.y.t = privateKey;
                return (byte[]) TextByteUtil.J(info.u());
            }
            if (Operators.CompareString(this.keyAlgorithm, "1.2.840.10040.4.1", false) == 0)
            {
                // DSA returns a copy of the decrypted structure unchanged.
                return (byte[]) TextByteUtil.J(decrypted);
            }
            // Any other algorithm gives null.
            return null;
        }

        public override bool hY(string keyName)
        {
            // True when some key bag's localKeyId equals keyName exactly.
            return (this.FindKey(keyName) != null);
        }

        public override string hk(string keyName)
        {
            PrivateKeyBagEntry yl = this.FindKey(keyName);
            // Returns the bag's friendly name, or "" when no bag has that localKeyId.
            return (yl != null) ? yl.x : "";
        }

        public override int FA()
        {
            // Only the first key bag is examined, whatever else the store holds. 1 means RSA, 2
            // means DSA, and -1 means another algorithm or no keys.
            if (this.keyContainer.e.v() > 0)
            {
                ShroudedKeyBagElement y = ((PrivateKeyBagEntry) this.keyContainer.e.r(0)).b;
                string str = y.u.x.R;
                byte[] obj3 = this.DecryptWithPasswordFallback(y.J.t, str, (BerElement) y.u.iha);
                PrivateKeyInfoElement r = new PrivateKeyInfoElement();
                r.u(obj3);
                this.keyAlgorithm = r.M.x.R;
                if (Operators.CompareString(this.keyAlgorithm, "1.2.840.113549.1.1.1", false) == 0)
                {
                    return 1;
                }
                if (Operators.CompareString(this.keyAlgorithm, "1.2.840.10040.4.1", false) == 0)
                {
                    return 2;
                }
            }
            return -1;
        }

        public override RFk kx(string keyName, string password)
        {
            byte[] y;
            string str;
            PrivateKeyBagEntry yl = this.FindKey(keyName);
            if (yl == null)
            {
                throw new CodedException(0x121, "Unable to parse private key");
            }
            try
            {
                y = null;
                if (yl.b != null)
                {
                    str = yl.b.u.x.R;
                    y = this.DecryptWithPasswordFallback(yl.b.J.t, str, yl.b.u.iha as BerElement);
                }
                PrivateKeyInfoElement a = new PrivateKeyInfoElement();
                a.u(y);
                // The algorithm OID decides how the private-key octets are read.
                this.keyAlgorithm = a.M.x.R;
                if (Operators.CompareString(this.keyAlgorithm, "1.2.840.113549.1.1.1", false) == 0)
                {
                    // The RSA key octets are decoded by RMd, and its eight integer fields are
                    // passed to RFL in the order shown.
                    RMd rmd = new RMd();
                    rmd.u(a.y.t);
                    return RFE.y("RSA").GM(new RFL(new Asn1Codec.BigNumber(1, rmd.l.t), new Asn1Codec.BigNumber(1, rmd.p.t), new Asn1Codec.BigNumber(1, rmd.Y.t), new Asn1Codec.BigNumber(1, rmd.d.t), new Asn1Codec.BigNumber(1, rmd.e.t), new Asn1Codec.BigNumber(1, rmd.o.t), new Asn1Codec.BigNumber(1, rmd.x.t), new Asn1Codec.BigNumber(1, rmd.b.t))) as RFk;
                }
                if (Operators.CompareString(this.keyAlgorithm, "1.2.840.10040.4.1", false) == 0)
                {
                    // DSA domain parameters come from the algorithm identifier's parameters, while
                    // the private value comes from the key octets.
                    RMp p = new RMp();
                    p.u(a.M.iha.u());
                    RML rml = new RML();
                    rml.u(a.y.t);
                    return RFE.y("DSA").GM(new DsaPrivateKeyValues(new Asn1Codec.BigNumber(1, rml.t), new Asn1Codec.BigNumber(1, p.F.t), new Asn1Codec.BigNumber(1, p.w.t), new Asn1Codec.BigNumber(1, p.U.t))) as RFk;
                }
                if (Operators.CompareString(this.keyAlgorithm, "1.2.840.10045.2.1", false) == 0)
                {
                    // EC (…10045.2.1) passes the whole decrypted PrivateKeyInfo to Rvk rather than
                    // just the key octets.
                    return new Rvk(y, null).f() as RFk;
                }
                // Unrecognised algorithms return null rather than throwing.
                return null;
            }
            catch (Exception)
            {
                throw new CodedException(0x121, "Unable to parse private key");
            }
        }

        public override void he(RCL target)
        {
            for (int index = 0; index < this.t.v(); index++)
            {
                RXL certificate = ((RYS) this.t.r(index)).w;
                // Each certificate is exported as a PEM "CERTIFICATE" block. The last argument
                // reports whether a key bag shares the certificate's localKeyId, which is how
                // certificates and keys are paired.
                target.P(TextByteUtil.r(this.hn(certificate), "CERTIFICATE"), RYg.hF(certificate), this.hd(certificate), this.hh(certificate), this.hY(((RYS) this.t.r(index)).K));
            }
        }

        private PrivateKeyBagEntry FindKey(string keyName)
        {
            for (int index = 0; index < this.keyContainer.e.v(); index++)
            {
                PrivateKeyBagEntry yl = (PrivateKeyBagEntry) this.keyContainer.e.r(index);
                // CompareString with false compares ordinally, so matching is case-sensitive, and
                // the first matching bag wins.
                if (Operators.CompareString(yl.K, keyName, false) == 0)
                {
                    return yl;
                }
            }
            return null;
        }

        public override RRZ kc(string certificateName, byte[] certificateData)
        {
            RYS r = null;
            for (int num = 0; num < this.t.v(); num++)
            {
                RYS entry = (RYS) this.t.r(num);
                if (Operators.CompareString(certificateName, "*", false) == 0)
                {
                    r = entry;
                }
                else if (MelmeTro.OdataOps.DeleteTable.t<string, string>(RYg.hF(entry.w), certificateName, 938, 992) > -1)
                {
                    // Same last-match-wins rules as ke, with the certificateData match applied
                    // last.
                    r = entry;
                }
                if (TextByteUtil.Bx(certificateData, this.hn(entry.w)))
                {
                    r = entry;
                }
            }
            // No match returns null instead of throwing.
            return ((r == null) ? null : (RRZ) this.hz(r.w));
        }

        public override void I(string subject, int keySize, int validFrom, int validTo, RSS keyOptions, Raa issuer, ObjectVector extensions, string friendlyName, int serialNumber, string signatureAlgorithm)
        {
            try
            {
                // The new certificate is protected with the store's saved password q.
                Array created = RSv.c(subject, keySize, this.q, validFrom, validTo, keyOptions, issuer, extensions, serialNumber, signatureAlgorithm);
                if (this.hzw == 2)
                {
                    // A store opened from a file has the new certificate written back to that
                    // file. In-memory stores replace W instead.
                    RiM writer = new RiM(TextByteUtil.Hu(this.W));
                    writer.jY((byte[]) created);
                    writer.bF();
                }
                else
                {
                    this.W = TextByteUtil.J(created as byte[]);
                }
            }
            catch (Exception exception)
            {
                // Any failure is rewrapped as error 291 with the message from CodedException.P.
                throw new CodedException(291, CodedException.P(exception));
            }
        }

        /// <summary>
        /// Certificate bags of type x509Certificate (…9.22.1) become RYS entries, and shrouded key
        /// bags become PrivateKeyBagEntry entries. Both carry localKeyId (…9.21) and friendlyName (…9.20).
        /// </summary>
        private void ParseSafeContents(byte[] contents)
        {
            CollectionElement iihd = new SafeContentsElement();
            ((SafeContentsElement) iihd).u(contents);
            for (int index = 0; index < ((SafeContentsElement) iihd).f(); index++)
            {
                SafeBagElement rU = (SafeBagElement) ((SafeContentsElement) iihd).L(index);
                if (rU.R.b is CertBagElement)
                {
                    CertBagElement ibm = (CertBagElement) rU.R.b;
                    // Certificate bags of other types are skipped without error.
                    if (Operators.CompareString(ibm.y.R, "1.2.840.113549.1.9.22.1", false) == 0)
                    {
                        RXL iha = new RXL();
                        // The certificate is parsed from the bag's value octets into an RXL.
                        iha.u(((CertificateValueElement) ibm.W.b).t);
                        RYS rys2 = new RYS {
                            K = this.GetAttributeValue(rU.G.K, "1.2.840.113549.1.9.21"),
                            H = this.GetAttributeValue(rU.G.K, "1.2.840.113549.1.9.20"),
                            w = iha
                        };
                        ListAddProxy.R<object, ArrayList>(this.t, rys2, 697, 730);
                    }
                }
                else if (rU.R.b is ShroudedKeyBagElement)
                {
                    // Bags that are neither certificate bags nor shrouded key bags are ignored.
                    PrivateKeyBagEntry yl = new PrivateKeyBagEntry {
                        K = this.GetAttributeValue(rU.G.K, "1.2.840.113549.1.9.21"),
                        x = this.GetAttributeValue(rU.G.K, "1.2.840.113549.1.9.20"),
                        b = (ShroudedKeyBagElement) rU.R.b
                    };
                    // Keys are stored still encrypted; they are decrypted only when a key method
                    // asks for them.
                    ListAddProxy.R<object, ArrayList>(this.keyContainer.e, yl, 281, 378);
                }
            }
        }

        /// <summary>
        /// An empty password and a single NUL password are both tried. PKCS#12 tools disagree on
        /// how an empty password is encoded, so if the first try throws or its result fails the
        /// BerEncodingBuffer.HP check, the other form is tried. q is always restored.
        /// </summary>
        private byte[] DecryptWithPasswordFallback(byte[] data, string algorithm, BerElement parameters)
        {
            byte[] obj2 = null;
            Exception firstError = null;
            try
            {
                // The first attempt uses the password exactly as given.
                obj2 = this.DecryptPbe(data, algorithm, parameters);
            }
            catch (Exception ex)
            {
                // The first error is kept so it can be rethrown if the fallback does not succeed
                // either.
                firstError = ex;
            }
            // The fallback runs only for an empty or single-NUL password, and only when the first
            // attempt produced nothing that passes HP.
            if (((Operators.CompareString(this.q, "", false) == 0) || (Operators.CompareString(this.q, "\0", false) == 0)) && (obj2 == null || !BerEncodingBuffer.HP(obj2)))
            {
                string q = this.q;
                try
                {
                    // Swaps "" for "\0" or "\0" for "", because DecryptPbe reads the password from
                    // q rather than from a parameter.
                    this.q = (Operators.CompareString(this.q, "", false) == 0) ? "\0" : "";
                    byte[] obj3 = this.DecryptPbe(data, algorithm, parameters);
                    // A fallback result is accepted only if it passes HP, so a random decryption
                    // cannot replace the first result.
                    if (BerEncodingBuffer.HP(obj3))
                    {
                        obj2 = obj3;
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // q is restored even when the fallback throws, so later decryptions use the
                    // caller's password.
                    this.q = q;
                }
            }
            if (obj2 == null && firstError != null)
            {
                // When neither attempt yields bytes, the original error is rethrown rather than
                // the fallback's error.
                throw firstError;
            }
            return obj2;
        }

        private byte[] DecryptPbe(byte[] data, string algorithm, BerElement parameters)
        {
            byte[] rgb;
            int num = 0;
            if (Operators.CompareString(algorithm, "1.2.840.113549.1.12.1.1", false) == 0)
            {
                num = 0x80;
            }
            else if (Operators.CompareString(algorithm, "1.2.840.113549.1.12.1.2", false) == 0)
            {
                num = 40;
            }
            else if (Operators.CompareString(algorithm, "1.2.840.113549.1.12.1.3", false) == 0)
            {
                num = 0xc0;
            }
            else if (Operators.CompareString(algorithm, "1.2.840.113549.1.12.1.4", false) == 0)
            {
                num = 0x80;
            }
            else if (Operators.CompareString(algorithm, "1.2.840.113549.1.12.1.5", false) == 0)
            {
                num = 0x80;
            }
            else if (Operators.CompareString(algorithm, "1.2.840.113549.1.12.1.6", false) == 0)
            {
                num = 40;
            }
            // The parameters are re-encoded and decoded as PBE parameters: the salt from Q and the
            // iteration count from r.H.
            byte[] r = parameters.u();
            PbeParametersElement rbx = new PbeParametersElement();
            rbx.u(r);
            // RnB derives both key and IV from the salt, SHA-1 and the current q.
            RnB iihfb = new RnB();
            iihfb.u(rbx.Q.t);
            iihfb.g("SHA1");
            iihfb.H(this.q);
            try
            {
                byte[] rgbKey = (byte[]) iihfb.L(rbx.r.H, num / 8);
                // An 8-byte IV is derived for every algorithm, although the RC4 branch does not
                // use it.
                byte[] rgbIV = (byte[]) iihfb.E(rbx.r.H, 8);
                ICryptoTransform obj3 = null;
                // OIDs …12.1.1 and …12.1.2 take the stream branch at the end; the rest use block
                // ciphers in CBC mode with PKCS7 padding.
                if ((Operators.CompareString(algorithm, "1.2.840.113549.1.12.1.1", false) != 0) && (Operators.CompareString(algorithm, "1.2.840.113549.1.12.1.2", false) != 0))
                {
                    if ((Operators.CompareString(algorithm, "1.2.840.113549.1.12.1.3", false) == 0) || (Operators.CompareString(algorithm, "1.2.840.113549.1.12.1.4", false) == 0))
                    {
                        SymmetricAlgorithm emF = (SymmetricAlgorithm) EZd.yU("3des");
                        EZd.L(emF, PaddingMode.PKCS7);
                        EZd.a(emF, CipherMode.CBC);
                        obj3 = (ICryptoTransform) ColumnDescription.I<SymmetricAlgorithm>(emF, rgbKey, rgbIV, 376, 339);
                        return obj3.TransformFinalBlock(data, 0, data.Length);
                    }
                    if ((Operators.CompareString(algorithm, "1.2.840.113549.1.12.1.5", false) == 0) || (Operators.CompareString(algorithm, "1.2.840.113549.1.12.1.6", false) == 0))
                    {
                        SymmetricAlgorithm keyAlgorithm = (SymmetricAlgorithm) EZd.yU("rc2");
                        EZd.L(keyAlgorithm, PaddingMode.PKCS7);
                        EZd.a(keyAlgorithm, CipherMode.CBC);
                        // RC2's effective key size is set to the same bit count used for the
                        // derived key.
                        EZd.B(keyAlgorithm, num);
                        obj3 = keyAlgorithm.CreateDecryptor(rgbKey, rgbIV);
                        return obj3.TransformFinalBlock(data, 0, data.Length);
                    }
                    // An OID outside 1 to 6 skips decryption and returns ComponentCore.gfr.
                    rgb = ComponentCore.gfr as byte[];
                }
                else
                {
                    if (ComponentCore.K)
                    {
                        // This exception is caught below and rewrapped, so in FIPS mode it also
                        // surfaces as the wrong-password error.
                        throw new CryptographicException("Error decrypting. RC4 is not supported in FIPS compliance mode.");
                    }
                    // The stream branch decrypts with RBg.P using only the key.
                    rgb = RBg.P(data, rgbKey);
                }
            }
            catch (Exception exception)
            {
                // Every decryption failure, padding errors included, is reported as a wrong
                // password with error 0x10f.
                throw new CodedException(exception, 0x10f, "Cannot open certificate store: The specified password is not correct.");
            }
            return rgb;
        }

        private string GetAttributeValue(ObjectVector attributes, string oid)
        {
            for (int num = 0; num < attributes.v(); num++)
            {
                Pkcs12AttributeElement rU = (Pkcs12AttributeElement) attributes.r(num);
                // Only the first value of the first attribute with a matching OID is used. If that
                // value's tag does not fit, the search continues with later attributes.
                if (Operators.CompareString(rU.n.R, oid, false) == 0)
                {
                    BerElement value = (BerElement) rU.i.L(0);
                    Array bytes = value.t;
                    if ((Operators.CompareString(oid, "1.2.840.113549.1.9.21", false) == 0) && (value.x == 4))
                    {
                        // A localKeyId held as an OCTET STRING (tag 4) is converted to a string
                        // with TextByteUtil.N, and that string is what FindKey compares.
                        return "" + TextByteUtil.N((byte[]) bytes, 0, ((byte[]) bytes).Length);
                    }
                    if ((Operators.CompareString(oid, "1.2.840.113549.1.9.20", false) == 0) && (value.x == 30))
                    {
                        // A friendlyName held as a BMPString (tag 30) is decoded as UTF-16BE.
                        string SkmData = TextByteUtil.BO((byte[]) bytes, "UTF-16BE");
                        // Keeps dropping the last character while the string is non-empty and the
                        // RBg.m test on its final character returns 0.
                        while ((aR.h<string>(SkmData, '\u0333', '\u0356') > 0) && (RBg.m<string>(SkmData, aR.h<string>(SkmData, '\u019c', '\u01f9') - 1, '\u0226', '\u022a') == 0))
                        {
                            SkmData = TextByteUtil.Sk(SkmData, 0, aR.h<string>(SkmData, '\u02ed', '\u0288') - 1);
                        }
                        return SkmData;
                    }
                }
            }
            // A missing attribute, or one with an unexpected tag, gives "".
            return "";
        }

        private void ParsePfx(byte[] storeData)
        {
            BerElement iihd = new PfxElement();
            ((PfxElement) iihd).u(storeData);
            CollectionElement iihe = new AuthenticatedSafeElement();
            // Only an authenticated safe carried as plain data is read. Otherwise the safe stays
            // empty and the store loads nothing, without an error.
            if (((PfxElement) iihd).S.o.b is ROC)
            {
                ((AuthenticatedSafeElement) iihe).u(((ROC) ((PfxElement) iihd).S.o.b).t);
            }
            int index = 0;
            while (index < ((AuthenticatedSafeElement) iihe).f())
            {
                ROi rY = (ROi) ((AuthenticatedSafeElement) iihe).L(index);
                if (rY.o.b is ROC)
                {
                    // Unencrypted SafeContents are parsed directly.
                    this.ParseSafeContents(((ROC) rY.o.b).t);
                }
                else if (rY.o.b is CmsEncryptedDataElement)
                {
                    CmsEncryptedDataElement ixm = (CmsEncryptedDataElement) rY.o.b;
                    object x = ixm.A.K.x.R;
                    object iha = ixm.A.K.iha;
                    // Encrypted SafeContents are decrypted with the algorithm and parameters named
                    // in their own encrypted content info, and any other content type is skipped.
                    byte[] obj4 = this.DecryptWithPasswordFallback(ixm.A.ihb.t, (string) x, (BerElement) iha);
                    this.ParseSafeContents(obj4);
                }
                index++;
            }
        }
    }
}

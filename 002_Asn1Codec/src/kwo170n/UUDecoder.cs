using System;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;

namespace kwo170n
{
    /**
     * Holds the items found while decoding UUencoded data.
    */
    internal class EQL
    {
        /**
         * A collection of items representing the UUDecoded files.
        */
        private EQp[] _results;

        /**
         * A collection of items representing the UUDecoded files.
        */
        public EQp[] m()
        {
            return _results;
        }

        /**
         * A collection of items representing the UUDecoded files.
        */
        public void f(EQp[] value)
        {
            _results = value;
        }

        private EdY.SharedText _status = new EdY.SharedText();

        public string r()
        {
            return _status.F;
        }

        public void g(string value)
        {
            _status.F = value;
        }

        /// <summary>
        /// Returns the certificate's raw encoded bytes; the key and salt arguments are not read.
        /// </summary>
        internal static byte[] n<T0>(T0 certificate, int key, short salt) where T0 : X509Certificate2
        {
            return certificate.RawData;
        }

        /// <summary>
        /// Parses the text as an unsigned 32-bit value with the given styles and provider; the key
        /// and salt arguments are not read. T0 must actually be a string at run time, or the cast
        /// throws.
        /// </summary>
        internal static uint u<T0, T1>(T0 text, NumberStyles styles, T1 provider, short key, int salt) where T0 : class where T1 : IFormatProvider
        {
            return uint.Parse((string)(object)text, styles, provider);
        }
    }

    /**
     * Holds the result of combining UUDecoded items into one file.
    */
    internal class EQH
    {
        private string _text;

        private EFC.e _data;

        public byte[] C()
        {
            return _data.f;
        }

        public void y(byte[] value)
        {
            _data.f = value;
        }

        public string Q()
        {
            return _text;
        }

        public void u(string value)
        {
            _text = value;
        }
    }

    /**
     * A single item found in UUencoded data.
    */
    internal class EQp
    {
        /// <summary>
        /// Values 0 through 4 are available as named constants for callers; this class itself never
        /// reads them.
        /// </summary>
        public const int j = 0;
        public const int t = 1;
        public const int M = 2;
        public const int x = 3;
        public const int fkm = 4;

        private string _label;
        private byte[] _data;
        private int _size;
        private string _text;
        private string _extra;
        private EZg.p _details = new EZg.p();

        public string y()
        {
            return _details.b;
        }

        public void y(string value)
        {
            _details.b = value;
        }

        public string P()
        {
            return _details.a;
        }

        public void P(string value)
        {
            _details.a = value;
        }

        public string a()
        {
            return _details.L;
        }

        public void a(string value)
        {
            _details.L = value;
        }

        public string L()
        {
            return _label;
        }

        public void L(string value)
        {
            _label = value;
        }

        public string C()
        {
            return _details.h;
        }

        public void C(string value)
        {
            _details.h = value;
        }

        public int m()
        {
            return _details.i;
        }

        public void m(int value)
        {
            _details.i = value;
        }

        public string B()
        {
            return _details.W;
        }

        public void B(string value)
        {
            _details.W = value;
        }

        /**
         * The decoded data. If it was not set but a file path is set and the file exists,
         * the data is read from that file.
        */
        public byte[] yx()
        {
            // The file is read only on the first call that finds no data and an existing,
            // non-empty path; a later successful read is kept in _data and returned directly.
            if (_data == null && !StringTools.jd(_details.W) && StringTools.Kj(_details.W))
            {
                // Any failure while reading leaves _data null, so the caller gets null rather than
                // an exception and the next call tries the file again.
                try
                {
                    object file = new Ep(_details.W);
                    _data = StringTools.w(file as Eg);
                }
                catch (Exception)
                {
                }
            }
            return _data;
        }

        public void yx(byte[] value)
        {
            _data = value;
        }

        public int yy()
        {
            return _size;
        }

        public void yy(int value)
        {
            _size = value;
        }

        public string yk()
        {
            return _text;
        }

        public void yk(string value)
        {
            _text = value;
        }

        public string yF()
        {
            return _extra;
        }

        public void yF(string value)
        {
            _extra = value;
        }
    }

    /**
    * Convenience methods for decoding UUencoded data.
    * <p>The UUDecoder can decode many UUencoded strings automatically, and will
    * realize when there are multiple UUencoded files in the same stream of data
    * and decode them all appropriately.</p>
   */
    internal partial class EQv
    {
        /// <summary>
        /// Coding type numbers passed to the decode methods. Zero is rejected after decoding, and
        /// only S (10) enables the HMAC key and algorithm settings.
        /// </summary>
        public const int e = 0;
        public const int K = 1;
        public const int j = 2;
        public const int fkk = 3;
        public const int F = 4;
        public const int d = 5;
        public const int o = 6;
        public const int Y = 7;
        public const int M = 8;
        public const int fkl = 9;
        public const int S = 10;
        public const int h = 11;

        public static byte[] O(byte[] encoded, int codingType)
        {
            object result = G(encoded, codingType, null, null, null, null);
            return result as byte[];
        }
        /**
        * Performs a one-time decode of an encoded byte array.
        * @param encoded The encoded array.
       * @param codingType One of uuCodingTypes
       * @return The decoded array.
       */
        public static byte[] G(byte[] encoded, int codingType, string hmacKey, string hmacAlgorithm, string hmacHash, string options)
        {
            // A null input is returned as null without creating a decoder.
            if (encoded == null)
                return encoded;
            object decoder = new Faj();
            (decoder as Faj).J("GUIAvailable=false");


            // The HMAC settings are applied only for coding type S; for every other type the key,
            // algorithm and hash are ignored.
            if (codingType == S)
            {
                if ((hmacKey != null) && (!StringTools.jd(hmacKey)))
                {
                    (decoder as Faj).J("HMACKey=" + hmacKey);
                }


                if ((hmacAlgorithm != null) && (!StringTools.jd(hmacAlgorithm)))
                {
                    // The hash is appended to the algorithm with a dash, so algorithm "A" and hash
                    // "B" become "HMACAlgorithm=A-B"; without a hash only the algorithm is sent.
                    if ((hmacHash != null) && (!StringTools.jd(hmacHash)))
                    {
                        (decoder as Faj).J("HMACAlgorithm=" + hmacAlgorithm + "-" + hmacHash);
                    }
                    else
                    {
                        (decoder as Faj).J("HMACAlgorithm=" + hmacAlgorithm);
                    }
                }
            }


            // Options are applied only when present, and then the extra switch is turned on as
            // well.
            if ((options != null) && (!StringTools.jd(options)))
            {
                (decoder as Faj).f(options);
                (decoder as Faj).m(true);
            }

            (decoder as Faj).P(encoded);
            (decoder as Faj).S(codingType);
            (decoder as Faj).lC();
            // This check runs after the decoder has already processed the input, so a coding type
            // of zero throws only after that work is done.
            if (codingType == 0)
            {
                throw (new ua("UUdecode", "The UUencoding is not supported."));
            }

            return (decoder as Faj).N() as byte[];
        }

        /**
        * Performs a one-time convenience decode of an encoded byte array.
        * @param encoded The byte array of encoded data. If null, 'null'
        * will be returned.
       * @param codingType One of uuCodingTypes
       * @return The decoded byte array. If the input 'encoded' is passed as 'null', 
       * 'null' will be returned.
       */
        public static byte[] C(byte[] bana, int intCodingType)
        {
            // A null input is returned as null, as the comment above promises.
            if (bana == null)
                return bana;

            Faj dec = new Faj();
            dec.J("GUIAvailable=false");
            dec.m(true);

            dec.N(bana);
            (dec as Faj).S(intCodingType);
            (dec as Faj).li();

            // As in G, type zero is rejected only after the decode call.
            if (intCodingType == 0)
            {
                throw (new ua("UUdecode", "The UUencoding is not supported."));
            }

            byte[] returnValue = (byte[])(object)dec.i();
            return returnValue;

        }

        /**
         * Performs a one-time convenience decode of a list of UUObjects into one file
         * @param in An array of UUObjects to decode.
        */
        public static EQH Q(EQp[] items)
        {
            object result = J(items, false, null, null);
            return result as EQH;
        }

        /**
        * Performs a one-time convenience decode of a list of UUObjects into one file
        * @param in An array of EQp to decode.
        @param charSet Encoding of file names and text fields.
        */
        public static EQH L(EQp[] items, string charSet)
        {
            object result = J(items, false, charSet, null);
            return result as EQH;
        }


        /**
        * Performs a one-time convenience decode of a list of UUObjects into one file
        * @param in An array of EQp to decode.
        * @param quickDecode include header and filenames.
        @param charSet Encoding of file names and text fields.
        @param temp temp file path.
        */
        public static EQH J(EQp[] items, bool includeHeaders, string charSet, string tempPath)
        {
            // Combines the items in array order, so each item's index in the array becomes its
            // slot index in the combiner.
            object result = new EQH();
            object faf = new FaF();
            (faf as FaF).vY("GUIAvailable=false");


            // Headers and file names are included in the output only when requested; the one- and
            // two-argument overloads pass false.
            if (includeHeaders)
            {
                (faf as FaF).vY("IncludeHeaders=true");
            }


            if ((tempPath != null) && (!StringTools.jd(tempPath)))
            {
                (faf as FaF).P(tempPath);
            }


            if ((charSet != null) && (!StringTools.jd(charSet)))
            {
                (faf as FaF).w(charSet);
            }


            // Items must not be null, and items must not be null itself, or this loop throws. Only
            // the numeric field is always set for an item; each text field and the data are passed
            // on only when they are non-null and non-empty.
            for (int index = 0; index < items.Length; index++)
            {
                (faf as FaF).g();
                Object reci = items[index];
                (faf as FaF).Z(index, (reci as EQp).m());
                // yx may read the data from the item's file path when no bytes were set, so this
                // call can touch the file system.
                if ((reci as EQp).yx() != null)
                {
                    (faf as FaF).r(index, (reci as EQp).yx());
                }
                if ((reci as EQp).B() != null && !StringTools.jd((reci as EQp).B()))
                {
                    (faf as FaF).P(index, (reci as EQp).B());
                }
                if ((reci as EQp).C() != null && !StringTools.jd((reci as EQp).C()))
                {
                    (faf as FaF).D(index, (reci as EQp).C());
                }
                if ((reci as EQp).yk() != null && !StringTools.jd((reci as EQp).yk()))
                {
                    (faf as FaF).u(index, (reci as EQp).yk());
                }
                if ((reci as EQp).P() != null && !StringTools.jd((reci as EQp).P()))
                {
                    (faf as FaF).Hc(index, (reci as EQp).P());
                }
                if ((reci as EQp).a() != null && !StringTools.jd((reci as EQp).a()))
                {
                    (faf as FaF).HK(index, (reci as EQp).a());
                }
                if ((reci as EQp).L() != null && !StringTools.jd((reci as EQp).L()))
                {
                    (faf as FaF).J(index, (reci as EQp).L());
                }
                if ((reci as EQp).y() != null && !StringTools.jd((reci as EQp).y()))
                {
                    (faf as FaF).i(index, (reci as EQp).y());
                }
                if ((reci as EQp).yF() != null && !StringTools.jd((reci as EQp).yF()))
                {
                    (faf as FaF).HH(index, (reci as EQp).yF());
                }
            }

            (faf as FaF).fD();
            (result as EQH).y((faf as FaF).E());
            (result as EQH).u((faf as FaF).u());
            return (EQH)result;
        }

        /**
             * Performs a one-time convenience decode of a byte array.
             * @param encoded The byte array of encoded data.
 */
        public static EQL f(byte[] bana)
        {
            object result = B(bana, null);
            return (EQL)result;
        }

        /**
         * Performs a one-time convenience decode of a byte array.
         * @param encoded The byte array of encoded data.
        * @param option Decoder option.
        */
        public static EQL B(byte[] bana, string option)
        {
            object result = u(bana, option, null);
            return result as EQL;
        }

        /**
        * Performs a one-time convenience decode of a byte array.
        * @param encoded The byte array of encoded data.
       * @param option Decoder option.
       * @param charSet How the UUObjects file names and comments will be encoded.
       */
        public static EQL u(byte[] bana, string option, string charSet)
        {
            object result = v(bana, option, charSet, null);
            return (EQL)result;
        }

        public static EQL v(byte[] bana, string option, string charSet, string tempPath)
        {
            object result = X(new EL(bana), option, charSet, tempPath);
            return result as EQL;
        }

        /**
         * Performs a one-time convenience decode of a string.
         * @param encoded The string of encoded data.
        * @param option Decoder option.
        * @param charSet How the UUObjects file names and comments will be encoded.
        */
        public static EQL E(string source, string option, string charSet)
        {
            object result = Q(source, option, charSet, null);

            return (EQL)result;
        }

        /**
            * Performs a one-time convenience decode of a string.
            * @param encoded The string of encoded data.
           * @param option Decoder option.
           * @param charSet How the UUObjects file names and comments will be encoded.
           * @param temp Temp file path.
           */
        public static EQL Q(string source, string option, string charSet, string tempPath)
        {
            // The source string is wrapped in an input that is always closed afterwards, even when
            // decoding throws; an error raised while closing is swallowed, so the decode error, if
            // any, is the one the caller sees.
            object input = new Ep(source);

            object result;
            try
            {
                result = X(input as Eg, option, charSet, tempPath);
            }
            finally
            {
                try
                {
                    (input as Eg).I();
                }
                catch (System.Exception closeError)
                {
                    object exc = closeError;
                }
            }


            return (EQL)result;
        }

        /// <summary>
        /// Runs the decoder over the input and copies every decoded entry into a new EQp, one per
        /// entry in decoder order, plus the overall status text.
        /// </summary>
        private static EQL X(Eg input, string option, string charSet, string tempPath)
        {
            object result = new EQL();
            object r_faf = new FaF();

            (r_faf as FaF).vY("GUIAvailable=false");


            if ((option != null) && (!StringTools.jd(option)))
            {
                (r_faf as FaF).O(option);
            }


            if ((charSet != null) && (!StringTools.jd(charSet)))
            {
                (r_faf as FaF).vY("CharSet=" + charSet);
            }

            if ((tempPath != null) && (!StringTools.jd(tempPath)))
            {
                (r_faf as FaF).vY("TempFilePath=" + tempPath);
            }

            (r_faf as FaF).vS(input);

            // The array is sized from the entry count read once here. The loop reads the count
            // again on every pass, so both must agree.
            object m_eqpResults = new EQp[(r_faf as FaF).ft()];

            for (int i = 0; i < (r_faf as FaF).ft(); i++)
            {
                EQp item = new EQp();
                ((EQp[])m_eqpResults)[i] = item;
                item.y((r_faf as FaF).vt(i));
                item.yy((r_faf as FaF).vK(i));
                item.C((r_faf as FaF).vv(i));
                item.yk((r_faf as FaF).vP(i));
                item.m((r_faf as FaF).vd(i));
                item.P((r_faf as FaF).vi(i));
                item.a((r_faf as FaF).vh(i));
                item.L((r_faf as FaF).B(i));
                item.yF((r_faf as FaF).vN(i));

                // With a temp path the decoded data stays on disk and only the file path is
                // stored; yx later reads it from there on demand. Without one, the bytes are
                // stored directly.
                if ((tempPath != null) && (!StringTools.jd(tempPath)))
                {
                    item.B((r_faf as FaF).vU(i));
                }
                else
                {
                    item.yx((r_faf as FaF).vw(i));
                }
            }
            (result as EQL).f(m_eqpResults as EQp[]);
            (result as EQL).g((r_faf as FaF).f());
            return (EQL)result;
        }
    }
}

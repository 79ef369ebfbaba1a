/*
 * Keeps a JOSE header's signing algorithm as one integer id and converts between that id and the
 * standard "alg" names: HS, RS, ES and PS at 256/384/512, plus "none". Setting the algorithm by
 * name runs ParseAlgorithm. Reading the name, or writing the header, runs GetAlgorithmNameById.
 * The family tests compare the stored id against fixed id groups. The constructor resets the
 * inherited state and defaults to HS256, and AddHeaderFields writes the current name under "alg".
 */
namespace Asn1Codec
{
    internal sealed class SigningAlgorithm : JoseHeaderBase
    {

        /// <summary>
        /// The ids run from 0 to 12 in blocks of three per family, with PS placed after ES.
        /// ParseAlgorithm and GetAlgorithmNameById use these numbers as literals, so renumbering a
        /// constant means editing both methods as well.
        /// </summary>
        public const int InvalidId = -1;
        public const int HS256Id = 0;
        public const int HS384Id = 1;
        public const int HS512Id = 2;

        public const int RS256Id = 3;
        public const int RS384Id = 4;
        public const int RS512Id = 5;

        public const int ES256Id = 6;
        public const int ES384Id = 7;
        public const int ES512Id = 8;

        public const int PS256Id = 9;
        public const int PS384Id = 10;
        public const int PS512Id = 11;

        public const int NoneId = 12;

        /// <summary>
        /// These are the exact strings that ParseAlgorithm tests and GetAlgorithmNameById returns.
        /// "none" is lowercase, unlike the other names.
        /// </summary>
        public const string HS256Name = "HS256";
        public const string HS384Name = "HS384";
        public const string HS512Name = "HS512";

        public const string RS256Name = "RS256";
        public const string RS384Name = "RS384";
        public const string RS512Name = "RS512";

        public const string ES256Name = "ES256";
        public const string ES384Name = "ES384";
        public const string ES512Name = "ES512";

        public const string PS256Name = "PS256";
        public const string PS384Name = "PS384";
        public const string PS512Name = "PS512";

        public const string NoneName = "none";

        /// <summary>
        /// This is the only state the class adds to its base. The constructor sets it to 0 (HS256),
        /// and it holds -1 after a name fails to parse.
        /// </summary>
        private int algorithmId;

        public SigningAlgorithm()
        {
            // The constructor depends on this call to clear the inherited state and to select
            // HS256 as the default.
            this.GetJwkSetUrl();
        }

        public int GetAlgorithmId()
        {
            return this.algorithmId;
        }

        /// <summary>
        /// Any integer is stored as is. For example, 13 gives an empty name from GetAlgorithmName
        /// and makes all five family tests return false.
        /// </summary>
        public void SetAlgorithmId(int A4)
        {
            this.algorithmId = A4;
        }

        public string GetAlgorithmName()
        {
            // An id outside 0 to 12 comes back as the empty string, not null.
            object z = SigningAlgorithm.GetAlgorithmNameById(this.algorithmId);
            return (string)z;
        }

        public void SetAlgorithmName(string V)
        {
            // "RS384" parses to 4, and GetAlgorithmName then returns "RS384". A name that matches
            // nothing stores -1, which GetContentType then reports.
            this.algorithmId = SigningAlgorithm.ParseAlgorithm(V);
        }

        public void GetJwkSetUrl()
        {
            // Reset clears the inherited header state first, and then the id is set to 0 (HS256).
            // Calling this method later therefore also drops any algorithm chosen before.
            this.Reset();
            this.algorithmId = 0;
        }

        /// <summary>
        /// Returns true only for ids 0, 1 and 2, the HS names.
        /// </summary>
        public bool IsHmac()
        {
            int num = this.algorithmId;
            bool result = num == HS256Id;
            if (!result)
            {
                result = num == HS384Id;
                if (!result)
                {
                    result = num == HS512Id;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true for both RSA-based families: RS (ids 3 to 5) and PS (ids 9 to 11). The PS
        /// ids do not sit next to the RS ids, so each of the six is checked on its own.
        /// </summary>
        public bool GetTag3()
        {
            int num = this.algorithmId;
            bool result = num == RS256Id;
            if (!result)
            {
                result = num == RS384Id;
                if (!result)
                {
                    result = num == RS512Id;
                    if (!result)
                    {
                        result = num == PS256Id;
                        if (!result)
                        {
                            result = num == PS384Id;
                            if (!result)
                            {
                                result = num == SigningAlgorithm.PS512Id;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true only for ids 6, 7 and 8, the ES names.
        /// </summary>
        public bool GetIv()
        {
            int num = this.algorithmId;
            bool result = num == ES256Id;
            if (!result)
            {
                result = num == ES384Id;
                if (!result)
                {
                    result = num == ES512Id;
                }
            }
            return result;
        }

        public bool GetDnTag()
        {
            int num = this.algorithmId;
            // Returns true only for id 12, which is the "none" algorithm.
            return num == SigningAlgorithm.NoneId;
        }

        public bool GetContentType()
        {
            int num = this.algorithmId;
            // Returns true only for -1, the value ParseAlgorithm gives an unrecognised name. Other
            // out-of-range ids stored through SetAlgorithmId do not count, so 13 returns false
            // here.
            return num == InvalidId;
        }

        protected internal override void AddHeaderFields(EntryList p1)
        {
            // Writes the current algorithm name under the "alg" key. When the id is unknown, the
            // value passed is the empty string.
            JoseHeaderBase.AddHeaderParameter(p1, "alg", this.GetAlgorithmName(), 2);
        }

        public override object Clone()
        {
            // The memberwise copy includes algorithmId as a plain int, so changing the clone's
            // algorithm leaves the original unchanged.
            return this.MemberwiseClone();
        }

        private static int ParseAlgorithm(string V)
        {
            // The input is loaded into the buffer once. Each candidate name is then tested in the
            // fixed order below, and the first match decides the id.
            ByteBuffer3 buffer = new ByteBuffer3();
            buffer.x(V);
            bool flag = buffer.c("HS256");
            int result;
            if (flag)
            {
                result = 0;
            }
            else
            {
                flag = buffer.c("HS384");
                if (flag)
                {
                    result = 1;
                }
                else
                {
                    flag = buffer.c("HS512");
                    if (flag)
                    {
                        result = 2;
                    }
                    else
                    {
                        flag = buffer.c("RS256");
                        if (flag)
                        {
                            result = 3;
                        }
                        else
                        {
                            flag = buffer.c("RS384");
                            if (flag)
                            {
                                result = 4;
                            }
                            else
                            {
                                flag = buffer.c("RS512");
                                if (flag)
                                {
                                    result = 5;
                                }
                                else
                                {
                                    flag = buffer.c("ES256");
                                    if (flag)
                                    {
                                        result = 6;
                                    }
                                    else
                                    {
                                        flag = buffer.c("ES384");
                                        if (flag)
                                        {
                                            result = 7;
                                        }
                                        else
                                        {
                                            flag = buffer.c("ES512");
                                            if (flag)
                                            {
                                                result = 8;
                                            }
                                            else
                                            {
                                                flag = buffer.c("PS256");
                                                if (flag)
                                                {
                                                    result = 9;
                                                }
                                                else
                                                {
                                                    flag = buffer.c("PS384");
                                                    if (flag)
                                                    {
                                                        result = 10;
                                                    }
                                                    else
                                                    {
                                                        flag = buffer.c("PS512");
                                                        if (flag)
                                                        {
                                                            // PS512 and none return through their constants
                                                            // here, while the earlier branches use literals with
                                                            // the same values.
                                                            result = SigningAlgorithm.PS512Id;
                                                        }
                                                        else
                                                        {
                                                            // "none" is tested last. A string that matches none
                                                            // of the thirteen names falls through to -1.
                                                            flag = buffer.c("none");
                                                            if (flag)
                                                            {
                                                                result = SigningAlgorithm.NoneId;
                                                            }
                                                            else
                                                            {
                                                                // -1 equals InvalidId, so GetContentType reports
                                                                // true for this result.
                                                                result = -1;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reverses ParseAlgorithm for ids 0 to 12. The default branch covers -1 and every other
        /// value, returning the empty string so callers never get null.
        /// </summary>
        private static string GetAlgorithmNameById(int En)
        {
            string result;
            switch (En)
            {
                case 0:
                    result = "HS256";
                    break;
                case 1:
                    result = "HS384";
                    break;
                case 2:
                    result = "HS512";
                    break;
                case 3:
                    result = "RS256";
                    break;
                case 4:
                    result = "RS384";
                    break;
                case 5:
                    result = "RS512";
                    break;
                case 6:
                    result = "ES256";
                    break;
                case 7:
                    result = "ES384";
                    break;
                case 8:
                    result = "ES512";
                    break;
                case 9:
                    result = "PS256";
                    break;
                case 10:
                    result = "PS384";
                    break;
                case 11:
                    result = "PS512";
                    break;
                case 12:
                    result = "none";
                    break;
                default:
                    result = "";
                    break;
            }
            return result;
        }
    }
}

/*
 * Wraps a provider object obtained from a name and exposes its algorithm lists and algorithm
 * factories by calling methods on it through reflection. Every public member goes through
 * InvokeMethod, which rewrites the first letter of the requested method name, looks the method up
 * by the runtime types of the arguments, and invokes it. CreateInstance adds a single string
 * argument and a descriptive error. The two TLS members fall back to their plain hash counterparts
 * when the provider call fails, and the provider is fixed once in the constructor.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Collections;
using System.Reflection;
using System.Management;
using System.Resources;
using Microsoft.VisualBasic;
using System.Data.SqlClient;
using System.Timers;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data.Common;

namespace kwo170n
{
    internal sealed class EZH : EZS
    {

        private string name = "";

        /// <summary>
        /// Set once from the name through EZS.K, then used as the target of every reflective call
        /// below.
        /// </summary>
        private object provider = null;

        public EZH(string name)
        {
            this.provider = EZS.K(FSQ.t<string>(name, '̓', 883));
            this.name = name;
        }

        public override string dj()
        {
            return this.name;
        }

        public override IList db()
        {
            return (IList)EZH.InvokeMethod(this.provider, "getAsymmetricAlgorithms", null);
        }

        public override IList ds()
        {
            return (IList)EZH.InvokeMethod(this.provider, "getHashAlgorithms", null);
        }

        /// <summary>
        /// InvokeMethod turns any failure into CryptographicException, so a missing or throwing TLS
        /// list yields the ds hash list instead; a result that is not an IList still throws
        /// InvalidCastException, which this catch does not handle.
        /// </summary>
        public override IList dh()
        {
            ICollection result;
            try {
                result = (IList)EZH.InvokeMethod(this.provider, "getTLSHashAlgorithms", null);
            } catch (CryptographicException) {
                result = this.ds();
            }
            return (IList)((ICollection)result);
        }

        public override IList dM()
        {
            return (IList)EZH.InvokeMethod(this.provider, "getKeyedHashAlgorithms", null);
        }

        public override IList dF()
        {
            return (IList)EZH.InvokeMethod(this.provider, "getRandomNumberGenerators", null);
        }

        public override IList dV()
        {
            return (IList)EZH.InvokeMethod(this.provider, "getSymmetricAlgorithms", null);
        }

        /// <summary>
        /// The cast happens outside CreateInstance, so a provider returning the wrong type raises
        /// InvalidCastException rather than CryptographicException.
        /// </summary>
        public override AsymmetricAlgorithm GI(string algorithm)
        {
            return (AsymmetricAlgorithm)EZH.CreateInstance(this.provider, "getAsymmetricAlgorithm", algorithm, "asymmetric algorithm");
        }

        public override HashAlgorithm GR(string algorithm)
        {
            return (HashAlgorithm)EZH.CreateInstance(this.provider, "getHashAlgorithm", algorithm, "hash algorithm");
        }

        /// <summary>
        /// Same fallback as dh: any failure to create the TLS variant returns GR's plain hash
        /// algorithm for the same name.
        /// </summary>
        public override HashAlgorithm GY(string algorithm)
        {
            HashAlgorithm result;
            try {
                result = (HashAlgorithm)EZH.CreateInstance(this.provider, "getTLSHashAlgorithm", algorithm, "tls hash algorithm");
            } catch (CryptographicException) {
                result = this.GR(algorithm);
            }
            return result;
        }

        public override KeyedHashAlgorithm Gk(string algorithm)
        {
            return (KeyedHashAlgorithm)EZH.CreateInstance(this.provider, "getKeyedHashAlgorithm", algorithm, "keyed hash algorithm");
        }

        public override RandomNumberGenerator Gt(string algorithm)
        {
            return (RandomNumberGenerator)EZH.CreateInstance(this.provider, "getRandomNumberGenerator", algorithm, "random number generator");
        }

        public override SymmetricAlgorithm GU(string algorithm)
        {
            return (SymmetricAlgorithm)EZH.CreateInstance(this.provider, "getSymmetricAlgorithm", algorithm, "symmetric algorithm");
        }

        /// <summary>
        /// The first character comes from RBg.m; when EQO.x reports false it is replaced by RMw.H's
        /// value for it and joined with the rest of the name from index 1, otherwise the name is
        /// returned unchanged.
        /// </summary>
        private static string NormalizeMethodName(string methodName)
        {
            char first = RBg.m<string>(methodName, 0, '~', 'r');
            bool unchanged = EQO.x(first, 303, 'Ş');
            if (!unchanged) {
                methodName = string.Concat(RMw.H(first, 729, 676), methodName.Substring(1));
            }
            return methodName;
        }

        private static object InvokeMethod(object target, string methodName, object[] args)
        {
            object result;
            try {
                methodName = EZH.NormalizeMethodName(methodName);
                // With null args the empty array is passed to the lookup; otherwise types gets one
                // entry per argument, in order, from njY.T.
                Type[] types = new Type[0];
                if (args != null) {
                    types = new Type[args.Length];
                    for (int i = 0; i < args.Length; i++) {
                        types[i] = njY.T<object>(args[i], 372, 344);
                    }
                }
                Type type = njY.T<object>(target, 262, 298);
                MethodBase method = FSn.j<string, Type>(type, methodName, types, 815, 817);
                result = gX.R<object, MethodBase>((MethodInfo)method, target, args, 821, 843);
            } catch (Exception) {
                throw new CryptographicException("Could not call method \"" + methodName + "\": method does not exist.");
            }
            return result;
        }

        /// <summary>
        /// Any failure, including InvokeMethod's own CryptographicException, is rewrapped with kind
        /// and algorithm in the message and CodedException.P's text for the inner exception.
        /// </summary>
        private static object CreateInstance(object target, string methodName, string algorithm, string kind)
        {
            object result;
            try {
                result = EZH.InvokeMethod(target, methodName, new object[]
                {
                    algorithm
                });
            } catch (Exception ex) {
                throw new CryptographicException(EkR.f(new string[]
                {
                    "Could not create instance of ",
                    kind,
                    " \"",
                    algorithm,
                    "\": ",
                    CodedException.P(ex)
                }, 'ȏ', 553));
            }
            return result;
        }
    }
}

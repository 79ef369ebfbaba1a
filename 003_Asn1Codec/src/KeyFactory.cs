/*
 * Chooses a concrete key factory from an algorithm name and declares the two creation methods
 * every factory supplies: one turns a key spec into a public key and one into a private key.
 * CreateFromPrivateKey compares the name against "RSA", "DSA" and "EC" in that order and builds
 * the first match. It stores its second argument in the Algorithm field, not the algorithm name.
 * The remaining static members each read one property from a framework object.
 */
using System;

namespace Asn1Codec
{
    internal abstract class KeyFactory
    {
        protected string Algorithm = null;
        protected KeyFactory(string algorithm)
        {
            this.Algorithm = algorithm;
        }

        public abstract KeyData2 CreatePublicKey(KeySpecBase spec);

        public abstract KeyInfo CreatePrivateKey(KeySpecBase spec);
        /// <summary>
        /// Passes a null name, so the factory returned here has a null Algorithm field.
        /// </summary>
        public static KeyFactory CreateFromAlgorithm(string algorithm)
        {
            return KeyFactory.CreateFromPrivateKey(algorithm, null);
        }
        public static KeyFactory CreateFromPrivateKey(string algorithm, string name)
        {
            if (XmlName.AreEqual(algorithm, "RSA", 513, 630))
            {
                return new RsaKeyFactory(name);
            }
            if (XmlName.AreEqual(algorithm, "DSA", 827, 844))
            {
                return new DsaKeyFactory(name);
            }
            if (XmlName.AreEqual(algorithm, "EC", 317, 330))
            {
                return new EcKeyFactory(name);
            }
            // A name that matches none of the three is reported with a plain Exception that
            // carries the name.
            throw new Exception(string.Concat("Unknown private key algorithm: ", algorithm));
        }
        internal static char ToUpperChar(char value, short key1, int key2)
        {
            return char.ToUpper(value);
        }
        internal static string GetControlText<T0>(T0 control, char key1, char key2) where T0 : System.Windows.Forms.Control
        {
            string text;
            if (control.Text == null)
            {
                text = null;
            }
            else
            {
                text = control.Text;
            }
            return text;
        }
        internal static int GetCodePage<T0>(T0 encoding, char key1, char key2) where T0 : System.Text.Encoding
        {
            return encoding.CodePage;
        }
        internal static DateTime GetLastWriteTime<T0>(T0 info, int key1, int key2) where T0 : System.IO.FileSystemInfo
        {
            return info.LastWriteTime;
        }
    }
}

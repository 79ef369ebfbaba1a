/*
 * Holds the state shared by the RSA, DSA and EC key classes: an engine and key parameters that
 * subclasses obtain from an AsymmetricFactory, plus a type code that each subclass constructor
 * sets. CreateAlgorithm picks that factory.
 */
namespace SqlFunctions {
    /// <summary>
    /// Base class for all keys.
    /// </summary>
    abstract class AsymmetricKeyBase
    {
        protected internal AsymmetricEngine Engine = null;
        protected internal AsymmetricKey KeyParameters = null;
        protected internal int KeyType = 0;

        public AsymmetricKey GetKeyParameters()
        {
            AsymmetricKey ret = KeyParameters;
            return ret;
        }

        public AsymmetricEngine GetEngine()
        {
            AsymmetricEngine ret = Engine;
            return ret;
        }

        public int GetKeyType()
        {
            int ret = KeyType;
            return ret;
        }

        public abstract int KeySize();
        
        protected internal static AsymmetricFactory CreateAlgorithm(string type, string keyspec)
        {
            AsymmetricFactory f;

            // A null or empty keyspec falls through to the single-argument GetInstance.
            if (keyspec != null && keyspec.Length > 0) f = AsymmetricFactory.GetInstance(type, keyspec);
            else f = AsymmetricFactory.GetInstance(type);

            return f;
        }
    }
}

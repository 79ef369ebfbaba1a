namespace Asn1Codec
{
    public partial class JsonDocumentWriter
    {
        /// <summary>Call proxy: adds a property to a configuration property collection.</summary>
        internal static void B<T0, T1>(T0 collection, T1 property, int key1, int key2) where T0 : System.Configuration.ConfigurationPropertyCollection where T1 : class {
            collection.Add((System.Configuration.ConfigurationProperty)(object)property);
        }

        /// <summary>
        /// Both arguments are ignored.
        /// </summary>
        internal static System.Reflection.Assembly GetCallerAssembly(short seed, short salt)
        {
            return System.Reflection.Assembly.GetExecutingAssembly();
        }
    }
}

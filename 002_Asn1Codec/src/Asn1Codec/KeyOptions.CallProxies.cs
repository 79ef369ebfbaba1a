namespace Asn1Codec
{
    internal abstract partial class KeyOptions
    {
        internal static void SetupKeyFile<T0, T1>(T0 document, T1 fileName, char key1, int key2) where T0 : System.Xml.XmlDocument where T1 : class
        {
            document.Load(fileName as string);
        }
    }
}

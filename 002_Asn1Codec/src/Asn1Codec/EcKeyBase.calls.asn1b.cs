using System;

namespace Asn1Codec
{
    internal partial class EcKeyBase
    {
        /// <summary>Call proxy: the path of a system special folder.</summary>
        internal static object GetSpecialFolderPath(Environment.SpecialFolder folder, char key1, int key2) {
            return Environment.GetFolderPath(folder);
        }
    }
}

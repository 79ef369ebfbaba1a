/*
 * Holds eight static string-to-int dictionaries with no initializer, so each stays null until some
 * code assigns it. Any lookup made before that throws NullReferenceException.
 */
namespace Asn1Codec
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    internal sealed class KeywordTables
    {
        internal static Dictionary<string, int> nameIndexExo;
        internal static Dictionary<string, int> nameIndexFbb;
        internal static Dictionary<string, int> nameIndexFbf;
        internal static Dictionary<string, int> nameIndexFbp;
        internal static Dictionary<string, int> nameIndexFbq;
        internal static Dictionary<string, int> nameIndexFca;
        internal static Dictionary<string, int> nameIndexFcb;
        internal static Dictionary<string, int> nameIndexFcc;
    }
}

using System.Security.Cryptography;
using EvdeFen.Sql;

namespace Asn1Codec
{
	internal sealed partial class QueryJoinAnalyzer
	{
    internal sealed class CipherState
    {
        internal ICryptoTransform Transform;
        internal string Text;
        internal bool IsReady;
        internal bool IsDone;
        internal object Value;
        internal bool IsActive;
        internal TextBuilder Settings;

        internal CipherState()
        {
        }
    }
	}
}

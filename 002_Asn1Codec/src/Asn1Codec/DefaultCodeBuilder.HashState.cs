namespace Asn1Codec
{
    internal sealed partial class DefaultCodeBuilder
    {
        /// <summary>
        /// The state of HashTransform: the hash or HMAC in use (hasher), its phase (Depth: 0 idle,
        /// 1 running, 3 to restart, 4 finished), the hash value (Context), whether it is given as
        /// hex or base64 (IsClosed), the algorithm (Position), the bytes read (Length) and IsReady.
        /// </summary>
        internal sealed class HashState
        {
            internal System.Security.Cryptography.KeyedHashAlgorithm hasher;
            internal int Depth;
            internal ByteBuffer3 Context;
            internal bool IsClosed;
            internal int Position;
            internal long Length;
            internal bool IsReady;
        }
    }
}

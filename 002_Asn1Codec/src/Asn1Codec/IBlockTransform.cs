namespace Asn1Codec {
    /// <summary>
    /// Has the same members as IBlockCipher, including the ICryptoTransform and IDisposable bases.
    /// Callers must dispose it.
    /// </summary>
    internal interface IBlockTransform : System.Security.Cryptography.ICryptoTransform, System.IDisposable {
        byte[] GetBlock();
        void SetBlock(byte[] p0);
    }
}

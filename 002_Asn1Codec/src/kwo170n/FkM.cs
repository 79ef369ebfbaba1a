namespace kwo170n
{
  /// <summary>
  /// This class provides decryption support for EncryptedData and EncryptedKey elements,
  /// using helper classes for decrypting data with a specified algorithm using a specified
  /// symmetric key using a specified certificate.
  /// </summary>
  internal class FkM : FkS
  {
    protected internal GrowableByteBuffer Algorithm = new GrowableByteBuffer();
    internal RuC KeyWrapCipher;
    internal RuB AesCipher;
    internal Fkk Cipher;
    internal int IvLength;
    internal FpS InputBuffer;
    internal int State;
    internal GrowableByteBuffer DecryptedText;

    public FkM(object owner, object context)
      : base(owner, context)
    {
    }

    protected internal bool f()
    {
      return FkS.wi(this.Algorithm.i(), cJ)
             || FkS.wi(this.Algorithm.i(), ca)
             ||
             (FkS.wi(this.Algorithm.i(), cx)
              || this.P());
    }

    protected internal bool P()
    {
      return FkS.wi(this.Algorithm.i(), cn)
             ||
             (FkS.wi(this.Algorithm.i(), cq)
              || FkS.wi(this.Algorithm.i(), ci));
    }
  }
}

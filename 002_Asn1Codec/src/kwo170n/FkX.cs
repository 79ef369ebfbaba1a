/*
 * Base for objects that receive decryption results and settings. Each callback here is an empty
 * virtual method or returns a fixed value (cg, false or an empty string), so subclasses override
 * only what they use. Fki calls RF, Vp and Vo before each EncryptedData is decrypted.
 */
namespace kwo170n
{
  /// <summary>
  /// Define interface to give the decrypt result to outside object.
  /// </summary>
  internal class FkX : kwo170n.FkY, FkO
  {
    internal Fpv name;
    internal FpS Symm;
    internal GrowableByteBuffer svector;
    internal GrowableByteBuffer sname;
    internal GrowableByteBuffer svalue;
    internal bool Flag;
    internal RSS bCertStore_rss;
    internal ObjectVector EncryptedDataList;
    internal ObjectVector EncryptedKeyList;
    internal Fnn pk;
    internal FkX SEL;
    internal GrowableByteBuffer EncryptionMethod;
    internal FkQ KeyInfo;
    internal GrowableByteBuffer sCertName;
    internal GrowableByteBuffer sCertSubjectStr;

    public FkX(object owner, object context)
      : base(owner, context)
    {
    }

    /// <summary>
    /// Decrypt result event
    /// </summary>
    public virtual void RF(string uri, int length, string strContentType)
    {
    }

    /// <summary>
    /// Fki passes the value it derives from the data's EncryptionMethod algorithm.
    /// </summary>
    public virtual void Vp(string value)
    {
    }

    public virtual string VI()
    {
      return cg;
    }

    public virtual void Vn(bool value)
    {
    }

    public virtual bool VR()
    {
      return false;
    }

    /// <summary>
    /// Fki passes the B text of the EncryptedKey's key information here, or the data's own B text
    /// when no key is found and that text is not empty.
    /// </summary>
    public virtual void Vo(string value)
    {
    }

    public virtual string VY()
    {
      return (string) "";
    }

    public virtual void Vq(string value)
    {
    }

    public virtual string Vk()
    {
      return (string) "";
    }
  }
}

/*
 * Decrypts EncryptedData elements while a document is parsed. lh drops every event inside
 * EncryptedData or EncryptedKey and passes all other events to base.lh. At each EncryptedData
 * start tag, StartDecryption finds the matching FkQ entries and gets the symmetric key. That key
 * is either the given key or one RSA-decrypted from the EncryptedKey with the certificate store,
 * and it is used to set up FkC. CipherValue text goes to FkC.L, and the end tag calls FkC.v.
 * Decrypted text returns through pY to the handler a. Q stores its inputs, resets the counters and
 * runs Z().
 */
using System;

namespace kwo170n
{
  /// <summary>
  /// This class provides decrypt functionality for EncryptedData.
  /// </summary>
  internal sealed class Fki : FkL
  {
    /// <summary>
    /// Index of the last EncryptedKey handed out by position, for data that has no Id.
    /// </summary>
    private int keyIndex;
    private bool inEncryptedKey;
    private bool inEncryptedData;
    private FkC decryptor;
    private MelmeTro.OdataOps.RateLimiterException.o state;

    public void Q(FkX handler, ObjectVector encryptedData, ObjectVector encryptedKeys, FpS key, RSS certStore_rss)
    {
      this.a = handler;
      this.S = encryptedData;
      this.W = encryptedKeys;
      this.iup = key;
      this.iuq = certStore_rss;
      // Both counters start at -1, so the first lookup by position returns entry 0.
      this.r = -1;
      this.keyIndex = -1;
      this.inEncryptedKey = false;
      this.inEncryptedData = false;
      this.state.e = false;
      this.state.K.D();
      this.VF("Starting to decrypt EncryptedData content.");
      this.Z();
      this.VF("EncryptedData content decrypted.");
      this.LogDecrypted();
    }

    /// <summary>
    /// Logs out the decrypted xml.
    /// </summary>
    private void LogDecrypted()
    {
      this.state.K.D();
      this.VV("Decrypted XML:");
      this.VV(this.state.K.i());
    }

    /// <summary>
    /// Handles parser events: decrypts EncryptedData content and passes other content on.
    /// </summary>
    protected internal override void lh(int eventType, string entityName, string tagName, string local, string data)
    {
      bool flag = false;
      if (eventType == 1)
      {
        if (this.O(local, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#"))
          this.inEncryptedKey = true;
        if (this.O(local, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#"))
        {
          this.inEncryptedData = true;
          this.VF("Found EncryptedData element start tag, starting to decrypt.");
          this.StartDecryption();
        }
        // Only text in the data's own CipherValue, and not in a nested key's, reaches the
        // decryptor.
        if (this.O(local, "CipherValue", "http://www.w3.org/2001/04/xmlenc#") && this.inEncryptedData && !this.inEncryptedKey)
          this.state.e = true;
      }
      if (eventType == 0 && this.state.e)
        this.DecryptText(entityName);
      // Set after start tags are handled and before end tags are, so the start and end tags of
      // both elements are dropped along with everything between them.
      if (this.inEncryptedKey || this.inEncryptedData)
        flag = true;
      if (eventType == 2)
      {
        if (this.O(local, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#"))
          this.inEncryptedKey = false;
        if (this.O(local, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#"))
        {
          this.inEncryptedData = false;
          this.FinishDecryption();
          this.VF("Found EncryptedData element end tag, decrypt succeeded.");
        }
        if (this.O(local, "CipherValue", "http://www.w3.org/2001/04/xmlenc#") && this.inEncryptedData && !this.inEncryptedKey)
          this.state.e = false;
      }
      if (flag)
        return;
      base.lh(eventType, entityName, tagName, local, data);
    }

    /// <summary>
    /// Performs the operations necessary to decryption.
    /// Represents the decryption operation (1) determining the type of
    /// encryption, (2) obtaining the symmetric key and (3) decrypting the
    /// encrypted value.
    /// </summary>
    private void StartDecryption()
    {
      object id = (object) new GrowableByteBuffer();
      (id as GrowableByteBuffer).m(this.Z("Id"));
      // The data entry is chosen by the element's Id attribute. The key entry is the one whose
      // DataReference list holds that entry's Id.
      System.ICloneable dataInfo = (ICloneable) this.FindEncryptedData((id as GrowableByteBuffer).i());
      System.ICloneable keyInfo = (ICloneable) this.FindEncryptedKey(((FkQ) dataInfo).l.i());
      System.ICloneable algorithm = (ICloneable) this.Vd(((FkQ) dataInfo).Y.i());
      object digestMethod = (object) new GrowableByteBuffer();
      if (keyInfo as FkQ != null)
        this.w(((FkQ) keyInfo).p.i(), digestMethod as GrowableByteBuffer);
      this.VF("Algorithm: " + (string) (algorithm as string));
      this.VF("DigestMethod Algorithm: " + ((GrowableByteBuffer) digestMethod).i());
      this.a.Vp((string) (algorithm as string));
      if (keyInfo != null)
        this.a.Vo(((FkQ) keyInfo).n.B.i());
      else if (((FkQ) dataInfo).n.B.O() > 0)
        this.a.Vo(((FkQ) dataInfo).n.B.i());
      // The handler receives the data's Id, the value Vj derives from its Type, and its MimeType.
      this.a.RF((dataInfo as FkQ).l.i(), this.Vj(((dataInfo as FkQ).d.i())), ((FkQ) dataInfo).o.i());
      // With no EncryptedKey, the key given to Q is used directly as the symmetric key.
      if (keyInfo == null)
      {
        this.decryptor.a(this, this.iup, (string) (algorithm as string));
      }
      else
      {
        object symmetricKey = (object) new FpS();
        object cipherValue = (object) new FpS();
        bool useOaep = false;
        (cipherValue as FpS).vR(((FkQ) keyInfo).e.i());
        (cipherValue as FpS).Q();
        // OAEP is used when the key's algorithm matches cb or cV; T returns 0 on a match.
        if (this.T(cb, ((FkQ) keyInfo).Y.i()) == 0 || this.T(cV, ((FkQ) keyInfo).Y.i()) == 0)
        {
          this.VF("Using OAEP.");
          useOaep = true;
        }
        ComponentCore rsa = new RZC(null, new object());
        this.VF("Starting to decrypt SymmetricKey using input Cert. Algorithm: RSA.");
        (rsa as RZC).Q(useOaep);
        if (useOaep)
        {
          object mgf = (object) new GrowableByteBuffer();
          this.D(((FkQ) keyInfo).x.i(), (GrowableByteBuffer) mgf);
          // Without an MGF on the key, the MGF1 SHA-1 identifier is used.
          if ((mgf as GrowableByteBuffer).O() == 0)
            this.D("http://www.w3.org/2009/xmlenc11#mgf1sha1", mgf as GrowableByteBuffer);
          (rsa as RZC).r((mgf as GrowableByteBuffer).i());
          if (((FkQ) keyInfo).b.O() > 0)
          {
            object encodedParams = (object) new GrowableByteBuffer();
            object decodedParams = (object) new GrowableByteBuffer();
            (encodedParams as GrowableByteBuffer).S(((FkQ) keyInfo).b.i());
            (encodedParams as GrowableByteBuffer).f();
            // OAEPparams text is decoded with Fnp.X before it is passed to RZC.
            Fnp.X(((GrowableByteBuffer) encodedParams).w(), ((GrowableByteBuffer) encodedParams).O(), (GrowableByteBuffer) decodedParams);
            (rsa as RZC).m((decodedParams as GrowableByteBuffer).i());
          }
        }
        (rsa as RZC).i((cipherValue as FpS).u());
        // Without a DigestMethod on the key, SHA1 is used.
        if (((GrowableByteBuffer) digestMethod).O() > 0)
          (rsa as RZC).w(this.Vb((digestMethod as GrowableByteBuffer).i()));
        else
          (rsa as RZC).w(this.Vb("SHA1"));
        (rsa as RZC).E(this.iuq);
        (rsa as RZC).vM();
        (symmetricKey as FpS).vv((rsa as RZC).Q());
        this.VF("SymmetricKey decrypted.");
        // The RSA output becomes the symmetric key, and FkC then uses the algorithm of the
        // EncryptedData.
        this.decryptor.a(this, symmetricKey as FpS, (string) (algorithm as string));
      }
    }

    private void FinishDecryption()
    {
      this.decryptor.v();
    }

    private void DecryptText(string text)
    {
      this.decryptor.L(text);
    }

    /// <summary>
    /// Get the EncryptedData element according to the Id property.
    /// </summary>
    /// <returns></returns>
    private FkQ FindEncryptedData(string dd)
    {
      // Matches by Id only when the Id is not empty. A match sets r, so later lookups by position
      // continue after it.
      for (int index = 0; index < this.S.v(); ++index)
      {
        object obj = (object) (FkQ) this.S.r(index);
        if (this.yx(dd) > 0 && this.T(dd, ((FkQ) obj).l.i()) == 0)
        {
          this.r = index;
          return (FkQ) obj;
        }
      }
      // Without a match, the next entry after r is returned. With three entries and no Ids, calls
      // return entries 0, 1 and 2, then null.
      if (this.r + 1 >= this.S.v())
        return (FkQ) null;
      ++this.r;
      return (FkQ) this.S.r(this.r);
    }

    /// <summary>
    /// Get the EncryptedKey element according to the reference list.
    /// </summary>
    /// <param name="Ref"></param>
    /// <returns></returns>
    private FkQ FindEncryptedKey(string Ref)
    {
      // An empty reference takes the next key by position; past the end of the list it returns
      // null.
      if (this.yx(Ref) == 0)
      {
        if (this.keyIndex + 1 >= this.W.v())
          return (FkQ) null;
        ++this.keyIndex;
        return (FkQ) this.W.r(this.keyIndex);
      }
      for (int index = 0; index < this.W.v(); ++index)
      {
        object obj = (object) (FkQ) this.W.r(index);
        // R.D returns -1 when the reference is absent, so the first key that lists it wins.
        if (((FkQ) obj).R.D(Ref) != -1)
          return (FkQ) obj;
      }
      return (FkQ) null;
    }

    /// <summary>
    /// Finishing the decryption of EncryptedKey and EncryptedData, if necessary.
    /// </summary>
    protected internal override void Fs()
    {
      base.Fs();
      // The handler's Fs runs after this object's own.
      this.a.Fs();
    }

    /// <summary>
    /// Collects the decrypted text for logging and passes it on to the handler.
    /// </summary>
    protected internal override void pY(int eventType, string bx)
    {
      // Text is kept for the log only when y().FM() returns 3; it is forwarded to the handler in
      // every case.
      if (this.y() != null && this.y().FM() == 3)
        this.state.K.S(bx);
      this.a.pY(eventType, bx);
    }
  }
}

/*
 * Gathers the markup of every xmlenc EncryptedData and EncryptedKey element in a parsed document
 * as strings. P clears all state and calls Z(), during which lh receives parser events and appends
 * each event's text to one of two buffers in state. After that, P copies the collected strings
 * into the caller's two lists and logs them. An EncryptedKey nested inside EncryptedData is
 * captured on its own and also as part of the enclosing data's text.
 */
namespace kwo170n
{
  /// <summary>
  /// Finds all EncryptedData and EncryptedKey elements in a document.
  /// </summary>
  internal sealed class FkB : FkL
  {
    private Fpv encryptedData;
    private Fpv encryptedKeys;
    /// <summary>
    /// True between an EncryptedKey start tag and end tag; while set, the text of other events is
    /// also appended to state.f.
    /// </summary>
    private bool inEncryptedKey;
    private Bp.R state;

    public void P(Fpv dataList, Fpv keyList)
    {
      this.VF("Finding all <EncryptedData> and <EncryptedKey> elements.");
      this.state.t.D();
      this.state.f.D();
      this.encryptedData.C();
      this.encryptedKeys.C();
      this.state.P = false;
      this.inEncryptedKey = false;
      this.state.W = false;
      // The caller's lists are emptied first, so they hold only the results of this run.
      dataList.C();
      keyList.C();
      this.wC(0, 0);
      this.Z();
      this.wC(100, 0);
      this.VF("Found " + (object) this.encryptedData.r() + " <EncryptedData> elements.");
      for (int index = 0; index < this.encryptedData.r(); ++index)
      {
        dataList.C(this.encryptedData.w(index));
        this.VF("Encrypted Data " + (object) index + ":");
        this.VF(this.encryptedData.w(index));
      }
      this.VF("Found " + (object) this.encryptedKeys.r() + " <EncryptedKey> elements.");
      for (int index = 0; index < this.encryptedKeys.r(); ++index)
      {
        keyList.C(this.encryptedKeys.w(index));
        this.VF("Encrypted Key " + (object) index + ":");
        this.VF(this.encryptedKeys.w(index));
      }
      this.VF("Finished finding all <EncryptedData> and <EncryptedKey> elements.");
    }

    protected internal override void lh(int eventType, string entityName, string tagName, string local, string data)
    {
      this.wM(TextByteUtil.HW(entityName).Length, 0);
      if (eventType == 2)
      {
        // End tag of EncryptedData: the close tag is appended before the string is stored, then
        // the buffer is emptied for the next element.
        if (this.O(local, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#"))
        {
          this.state.P = false;
          this.state.t.S(entityName);
          this.encryptedData.C(this.state.t.i());
          this.state.t.D();
          return;
        }
        if (this.O(local, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#"))
        {
          this.inEncryptedKey = false;
          this.state.f.S(entityName);
          this.encryptedKeys.C(this.state.f.i());
          this.state.f.D();
          // A key that closes inside an EncryptedData also keeps its end tag in the data's text.
          if (!this.state.P)
            return;
          this.state.t.S(entityName);
          return;
        }
      }
      if (eventType == 1)
      {
        bool flag1 = this.O(local, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#");
        bool flag2 = this.O(local, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#");
        if (flag1)
        {
          this.state.P = true;
          this.state.t.S(entityName);
        }
        if (flag2)
        {
          this.inEncryptedKey = true;
          this.state.f.S(entityName);
          if (this.state.P)
            this.state.t.S(entityName);
        }
        if (flag1 || flag2)
          return;
      }
      // Name of the enclosing element, or an empty string when Q() returns null.
      string str = this.Q() == null ? "" : (this.Q() as FkE).P();
      // Text directly inside the data's own CipherValue, and not inside a nested key's
      // CipherValue, is left out of the EncryptedData string. The text of a key's CipherValue
      // still goes into state.f.
      bool isCipherValue = this.state.P && !this.inEncryptedKey && eventType == 0 && this.O(str, "CipherValue", "http://www.w3.org/2001/04/xmlenc#");
      if (this.state.P && !isCipherValue)
        this.state.t.S(entityName);
      if (!this.inEncryptedKey)
        return;
      this.state.f.S(entityName);
    }

    internal sealed class akj
    {
      internal string x;
      internal string y;
      internal string k;
      internal EFL F;
      internal StatementTable s;

      internal akj()
      {
      }
    }
  }
}

/*
 * Parses comma-separated mode names into an int bitmask with three 8-bit groups: read modes in
 * bits 16-23, update modes in bits 8-15 and insert modes in bits 0-7. a and L fill each group the
 * input leaves empty with an EMPTY or a NULL default. f throws when a group gets more than one
 * mode. C, S and v turn a group back into its name through det.
 */
using System.Collections;

namespace kwo170n {
  internal sealed class npF {
    public const string t = "READASNULL";
    public const string j = "READASEMPTY";
    public const string h = "UPDATETONULL";
    public const string O = "UPDATETOEMPTY";
    public const string d = "IGNOREINUPDATE";
    public const string U = "INSERTASNULL";
    public const string des = "INSERTASEMPTY";
    public const string M = "IGNOREININSERT";
    /// <summary>
    /// E maps names to bits and det is its exact inverse; both are filled in the static
    /// constructor.
    /// </summary>
    private static nn<string, int> E = new nn<string, int>();
    private static nn<int, string> det = new nn<int, string>();
    internal int y;
    /// <summary>
    /// 65793 is 65536|256|1, the three NULL modes; deu's 131586 is 131072|512|2, the three EMPTY
    /// modes.
    /// </summary>
    public static npF u = new npF(65793);
    public static npF deu = new npF(131586);

    static npF() {
      npF.E.t("READASNULL", 65536);
      npF.E.t("READASEMPTY", 131072);
      npF.E.t("UPDATETONULL", 256);
      npF.E.t("UPDATETOEMPTY", 512);
      npF.E.t("IGNOREINUPDATE", 1024);
      npF.E.t("INSERTASNULL", 1);
      npF.E.t("INSERTASEMPTY", 2);
      npF.E.t("IGNOREININSERT", 4);
      npF.det.t(65536, "READASNULL");
      npF.det.t(131072, "READASEMPTY");
      npF.det.t(256, "UPDATETONULL");
      npF.det.t(512, "UPDATETOEMPTY");
      npF.det.t(1024, "IGNOREINUPDATE");
      npF.det.t(1, "INSERTASNULL");
      npF.det.t(2, "INSERTASEMPTY");
      npF.det.t(4, "IGNOREININSERT");
    }

    private npF(int b) {
      this.y = b;
    }

    public static npF a(string b) {
      if (b == null || aR.h<string>(b, '˞', 'ʻ') <= 0)
        return npF.deu;
      return npF.f(b, new int[3] { npF.E.e("READASEMPTY"), npF.E.e("UPDATETOEMPTY"), npF.E.e("INSERTASEMPTY") });
    }

    public static npF L(string b) {
      if (b == null || aR.h<string>(b, '\u0002', 'g') <= 0)
        return npF.u;
      return npF.f(b, new int[3] { npF.E.e("READASNULL"), npF.E.e("UPDATETONULL"), npF.E.e("INSERTASNULL") });
    }

    /// <summary>
    /// Example with the EMPTY defaults: 'READASNULL' leaves update and insert empty, so the result
    /// is 65536|512|2 = 66050; 'READASNULL,READASEMPTY' puts two bits in the read group and throws.
    /// </summary>
    private static npF f(string b, int[] c) {
      npF e = new npF(0);
      e.f(b);
      int q1 = e.K();
      if (q1 == 0) {
        e.y |= c[0];
      }
      else {
        if (npF.i(q1) > 1)
          throw ProviderMessages.T("ConnectionException", "Only one value can be specified. Possible values are ReadAsNull and ReadAsEmpty.", new object[0]);
      }
      int q2 = e.m();
      if (q2 == 0) {
        e.y |= c[1];
      }
      else {
        if (npF.i(q2) > 1)
          throw ProviderMessages.T("ConnectionException", "Only one value can be specified. Possible values are UpdateToNull, UpdateToEmpty, and IgnoreInUpdate.", new object[0]);
      }
      int q3 = e.f();
      if (q3 == 0) {
        e.y |= c[2];
      }
      else {
        if (npF.i(q3) > 1)
          throw ProviderMessages.T("ConnectionException", "Only one value can be specified. Possible values are InsertAsNull, InsertAsEmpty, and IgnoreInInsert.", new object[0]);
      }
      return e;
    }

    /// <summary>
    /// Clears the lowest set bit on each pass; 6 (binary 110) takes two passes and returns 2.
    /// </summary>
    private static int i(int b) {
      int num = 0;
      while (b != 0) {
        ++num;
        b &= b - 1;
      }
      return num;
    }

    /// <summary>
    /// Bits are ORed into y and never cleared, so repeated calls accumulate modes.
    /// </summary>
    public void f(string b) {
      string[] array = Asn1Codec.StringUtil.SplitTrimmed(b, true, ',');
      for (int index = 0; index < ((string[])array).Length; ++index) {
        object obj = array[index];
        this.v(obj as string);
      }
    }

    /// <summary>
    /// The lookup uses the name after ResultColumn.F, while the error message shows the text as
    /// given.
    /// </summary>
    private void v(string b) {
      object c = (object)ResultColumn.F<string>(b, 116, 'I');
      if (!OrdinalKeyList.b<object, System.Collections.Hashtable>(npF.E, c as string, 196, 'À'))
        throw ProviderMessages.T("ConnectionException", "Unknown mode encountered: [{0}]", new object[1] { (object)b });
      this.y |= npF.E.e(c as string);
    }

    private int K() {
      return this.y >> 16 & (int)byte.MaxValue;
    }

    private int m() {
      return this.y >> 8 & (int)byte.MaxValue;
    }

    private int f() {
      return this.y & (int)byte.MaxValue;
    }

    public string C() {
      // Only a group holding exactly one mode matches a det key such as 65536.
      return npF.det.e(this.y & 16711680) as string;
    }

    public string S() {
      return npF.det.e(this.y & 65280) as string;
    }

    public string v() {
      return npF.det.e(this.y & (int)byte.MaxValue) as string;
    }
  }
}

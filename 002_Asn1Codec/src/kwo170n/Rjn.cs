/*
 * Converts header text to and from MIME encoded words and applies the chosen charsets when
 * converting between bytes and text. v(int) sets a mode that fills the charsets list and two
 * fields: decodeCharset, for bytes to text, and the inherited hmw, for text to bytes. H splits
 * text into words, groups runs of characters by whether they fit in 7 bits, and hands each group
 * to WriteWord, which writes it plain or as base64 encoded words, with Fold breaking long lines. f
 * reverses this: it decodes each "=?charset?encoding?text?=" section and then the ISO-2022-JP
 * escape runs in the result. r doubles dots at line starts.
 */
using System;

namespace kwo170n {
/// <summary>
/// Encodes and decodes MIME header text and converts text using the configured charsets.
/// </summary>
internal sealed class Rjn : TextByteUtil {
  private static ObjectVector defaultCharsets;

  private int mode;
  private string decodeCharset;

  private Http2ConnectionState.k charsets;

  static Rjn() {
    defaultCharsets = new ObjectVector();
    defaultCharsets.u("");
    defaultCharsets.u(l);
  }

  /// <summary>
  /// With detect false, no mode is applied, so the charsets list stays empty and both charset
  /// fields keep their values until v or P() runs. With detect true, mode 1 is chosen only when the
  /// value read from the default encoding is 932.
  /// </summary>
  public Rjn(bool detect) {
    charsets = new Http2ConnectionState.k();

    charsets.e = new ObjectVector();

    if (!detect) {
      return;
    }

    if (dbops.OracleDataAccess.R<System.Text.Encoding>(TextByteUtil.u(), 'ό', 921) == 932) {
      v(1);
    } else {
      v(0);
    }
  }

  public Rjn() : this(true) {
  }


  //==============================
  // General properties
  //==============================


  internal void v(int value) {
    // Values outside 0..1 fall back to mode 0; for example, v(5) gives mode 0. The list is rebuilt
    // on every call, so entries added earlier are lost.
    mode = value < 0 || value >= 2 ? 0 : value;
    charsets.e = new ObjectVector();
    switch (mode) {
    case 0:
      // Mode 0 clears both charsets, so S, K and B fall back to their default conversions.
      hmw = decodeCharset = null;
      charsets.e.u("");
      charsets.e.u(l);
      break;
    case 1:
      hmw = "ISO-2022-JP";
      decodeCharset = "";
      charsets.e.u("");
      charsets.e.u(l);
      charsets.e.u("ISO-2022-JP");
      break;
    }
  }

  internal int f() {
    return mode;
  }

  /// <summary>
  /// Re-applies the current mode, which restores its default charsets and list.
  /// </summary>
  internal void P() {
    v(mode);
  }

  /// <summary>
  /// Joins the two charsets as "decode/encode" only when the encode charset is non-empty and
  /// different. For example, "UTF-8" and "ISO-2022-JP" give "UTF-8/ISO-2022-JP", while a null
  /// decode charset with encode "X" gives "X".
  /// </summary>
  internal string D() {
    string name = (decodeCharset == null) ? "" : decodeCharset;
    if (hmw != null && aR.h<string>(hmw, 'Ē', 'ŷ') > 0 && !StringEqualsProxy.Q<string, string>(name, hmw, 648, 690)) {
      if (aR.h<string>(name, '\u0382', 'ϧ') > 0) {
        name = TwoPartConcatProxy.B<string, string>(name, "/", '\u009F', 143);
      }
      name = name + hmw;
    }

    return name;
  }

  internal void P(string value) {
    int slash;
    if (value == null) {
      value = "";
    }

    // The text before the first "/" becomes the decode charset and the rest becomes the encode
    // charset, so "A/B" gives "A" and "B". Without a slash, both get the whole value.
    slash = MelmeTro.OdataOps.DeleteTable.t<string, string>(value, "/", 40, 98);
    decodeCharset = (slash == -1) ? value : TextByteUtil.Sk(value, 0, slash);
    hmw = (slash == -1) ? value : TextByteUtil.BI(value, slash + 1);
  }

  internal string E() {
    return (decodeCharset == null) ? "" : decodeCharset;
  }

  internal void w(string value) {
    decodeCharset = value;
  }

  internal void Q(string value) {
    hmw = value == null ? "" : value;
  }

  internal string r() {
    return (hmw == null) ? "" : hmw;
  }

  private static string CharsetOf(char ch) {
    // The mask keeps bits from 128 upward. So 'A' (65) maps to "", while 'é' (233) masks to 128
    // and maps to V.
    return ((ch & 65408) != 0) ? V : "";
  }

  internal string v(string text, int lineLength) {
    return H("", text, lineLength, "");
  }

  internal string T(string prefix, string text, int lineLength) {
    return H(prefix, text, lineLength, (hmw == null) ? "" : hmw);
  }

  /// <summary>
  /// Appends data and advances column. Once column passes maxLength, the bytes after the smaller of
  /// the positions TQ gives for Rdn.X and Rdn.q move to a new line after a CRLF, and column becomes
  /// their length.
  /// </summary>
  private static int Fold(ByteArrayBuilder output, byte[] data, int column, int maxLength) {
    output.m(data);
    column += data.Length;

    if (column > maxLength) {
      int lineStart = MathMinProxy.j(output.TQ(Rdn.X), output.TQ(Rdn.q), 501, 390);
      // Scans back from the break point over spaces and tabs. Reaching CR or LF means the break
      // already starts a line, so nothing is moved and no fold happens.
      for (int y = lineStart - 1; y > 0; y--) {
        byte b = output.TT(y);
        if (b == 10 || b == 13) {
          return column;
        } else if (b != 9 && b != 32) {
          break;
        }
      }

      byte[] fold = output.Tc(lineStart);

      output.i(lineStart).m(Rdn.CrLfPair).m(fold);
      column = fold.Length;
    }

    return column;
  }

  private static void WriteWord(ByteArrayBuilder output, string text, string charset, string previous, int maxLength) {
    // TQ yields -1 when there is no CRLF, which gives 1 here; resetting that to 0 makes the column
    // count from the start of output.
    int lineStart = output.TQ(Rdn.CrLfPair) + 2;
    if (lineStart == 1) {
      lineStart = 0;
    }

    int column = output.X() - lineStart;
    // Plain text is cut before each whitespace character, so each piece starts with its separator
    // and Fold can only break before whitespace.
    if (StringEqualsProxy.Q<string, string>(charset, "", 481, 475) || StringEqualsProxy.Q<string, string>(charset, l, 154, 160)) {
      Riw b = new Riw();

      for (int k = 0; k < aR.h<string>(text, 'Ʊ', 'ǔ'); k++) {
        char v = RBg.m<string>(text, k, 'ŵ', 'Ź');
        if (v == ' ' || v == '\t' || v == '\r' || v == '\n') {
          column = Fold(output, Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(b.B()), column, maxLength);
          b = new Riw(ConcatProxy.K<object, object>((object)v, "", '¸', 'Ç'));
        } else {
          b.Fz(v);
        }
      }

      Fold(output, Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(b.B()), column, maxLength);

    } else {
      ByteArrayBuilder d = new ByteArrayBuilder();
      Rpi encoder = new Rpi(null, new object());

      encoder.vp(1);
      encoder.vX(false);

      int start = 0;

      // When no word precedes, a leading space or tab is written plain so that it stays outside
      // the encoded word.
      if (StringEqualsProxy.Q<string, string>(previous, "", 520, 562)) {
        char first = RBg.m<string>(text, start, '́', '̍');
        if (first == ' ' || first == '\t') {
          start++;
          column = Fold(output, new byte[] { (byte)first }, column, maxLength);
        }
      } else {
        d.J(Rdn.X);
      }

      byte[] head = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(RvB.J<string, string, string>("=?", charset, "?B?", 'ź', 332));
      byte[] tail = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("?=");
      int tailLen = head.Length + tail.Length;
      // Turns the line limit into a budget of source bytes: subtract 4 and the wrapper bytes, then
      // scale by 3/4 for base64 growth. For charset "UTF-8" the wrapper is 10 + 2 bytes, so a
      // limit of 76 gives (76 - 4 - 12) * 3 / 4 = 45.
      maxLength = (maxLength - 4 - tailLen) * 3 / 4;

      while (start < text.Length) {
        try {

          // This is the room left on the line. When it is under 16, it is measured from the
          // position TQ gives for Rdn.X or Rdn.q instead; if still under 16, a nearly full line is
          // assumed.
          int chunkRound = maxLength - column;
          if (chunkRound < 16) {
            int columnPos = MathMinProxy.j(output.TQ(Rdn.X), output.TQ(Rdn.q), 898, 1009);
            chunkRound = maxLength - (output.X() - columnPos);
          }
          if (chunkRound < 16) {
            chunkRound = maxLength - 1;
          }

          // Characters per chunk: with 45 of room, 45 * 3 / 4 / 2 = 16, giving start + 16, less 2.
          // If start + 16 passes the end of the text, the rest of the text is taken instead.
          int chunkSize = start + chunkRound * 3 / 4 / 2;
          if (chunkSize > aR.h<string>(text, '̔', 'ͱ')) {
            chunkSize = aR.h<string>(text, '$', 'A');
          } else {
            chunkSize -= 2;
          }

          // Each chunk is converted to bytes in the target charset and encoded separately, so
          // every encoded word decodes on its own.
          encoder.u(TextByteUtil.BK(TextByteUtil.Sk(text, start, chunkSize), charset));

          encoder.J();

          byte[] base64 = encoder.P();

          d.B(head, 0, head.Length);
          d.B(base64, 0, base64.Length);
          d.B(tail, 0, tail.Length);

          // A CRLF separates chunks; the last chunk gets none.
          if (chunkSize < aR.h<string>(text, 'Ɠ', 'Ƕ')) {
            d.B(Rdn.CrLfPair, 0, Rdn.CrLfPair.Length);
          }

          column = Fold(output, d.D(), column, maxLength);

          start = chunkSize;

          d.J(Rdn.X);
        } catch (Exception) {
          throw;
        }
      }
    }
  }

  public static string H(string prefix, string text, int lineLength, string charset) {
    ByteArrayBuilder d = new ByteArrayBuilder();
    d.g(prefix);

    // In the loop below, prev is the class of the current character run, prevPrev is the charset
    // of the word being collected in buf, and state is the charset of the last word written, which
    // is passed to WriteWord as previous.
    string buf = "";
    string next = "";
    string prev = "";
    string prevPrev = "";
    string state = "";
    // Process one human readable character at a time:
    for (int i = 0; i < text.Length; i++) {
      char v = RBg.m<string>(text, i, 'ȕ', 'ș');
      // CR and LF become spaces so that the output stays one logical header line.
      if (v == '\r' || v == '\n') {
        v = ' '; // replace newlines with a space
      }

      if (v == ' ' || v == '\t') {
        // Whitespace (do RFC2047 fold for long lines)
        buf = TwoPartConcatProxy.B<string, string>(buf, next, 't', 100);
        next = ConcatProxy.K<object, object>((object)v, "", '̳', '͌');
        prev = "";
      } else if (v == '"') {
        if (!FRC.F<string, string>(nXk.Y<object>(next, 2, 'O'), "\\", 735, 741)) {
          // Unescaped quote: flush and write it unencoded.
          buf = TwoPartConcatProxy.B<string, string>(buf, next, 'ƹ', 425);
          if (aR.h<string>(buf, 'Ƌ', 'Ǯ') > 0) {
            WriteWord(d, nXk.Y<object>(buf, 440, 'ǵ'), prevPrev, state, lineLength);
          }

          buf = "";

          // An unescaped quote is written on its own as a plain word, and all charset tracking
          // starts over after it.
          WriteWord(d, "\"", "", prevPrev, lineLength);

          String st = "";
          state = st;
          prevPrev = st;
          prev = st;
          next = "";
        } else {
          // Escaped quote.
          next = ConcatProxy.K<object, object>(next, (object)v, 'ˇ', 'ʸ');
        }
      } else {
        string c2 = CharsetOf(v);
        if (!StringEqualsProxy.Q<string, string>(c2, prev, 881, 843)) {
          if (StringEqualsProxy.Q<string, string>(c2, prevPrev, 315, 257)) {
            prev = c2;
          } else if (!StringEqualsProxy.Q<string, string>(prevPrev, charset, 784, 810) && aR.h<string>(charset, 'ˎ', 'ʫ') > 0) {
            if (aR.h<string>(buf, 'Ź', 'Ĝ') > 0) {
              // Flush unencoded buffer
              WriteWord(d, nXk.Y<object>(buf, 981, 'Θ'), prevPrev, state, lineLength);
            }
            buf = "";

            state = prevPrev;
            prevPrev = charset;
            prev = charset;
          } else if (!StringEqualsProxy.Q<string, string>(c2, "", 769, 827) && aR.h<string>(charset, '\u007F', '\u001A') == 0) {
            if (aR.h<string>(buf, 'ʮ', 'ˋ') > 0) { // Flush unencoded buffer
              WriteWord(d, buf.ToString(), prevPrev, state, lineLength);
            }
            buf = "";

            state = prevPrev;
            prevPrev = c2;
            prev = c2;
          }
        }

        next = string.Concat((object)next, (object)v);
      }
    }

    buf = buf + next; // must flush this
    WriteWord(d, buf.ToString(), prevPrev, state, lineLength);

    return Asn1Codec.PemEncodingHelper.DecodeAsciiText(d.D());
  }

  internal string i(string text) {
    string decoded = f(text);
    return decoded;
  }

  /// <summary>
  /// For example, "=?cs?B?xx?= tail" sets i just after "=?", reads charset "cs", encoding "B" and
  /// encoded "xx", then moves s past "?=" and the single following space, so "tail" is appended as
  /// plain text.
  /// </summary>
  public static string f(string c) {
    string d = "";

    int i, j, k;

    int s = 0; // Unencoded text since previous encoded section


    Rpi decoder = new Rpi(null, new object());
    while (true) {
      i = EZn.y<string, string>(c, "=?", s, 9, 122);
      if (i == -1) {
        // No more encoded words here.
        break;
      }

      i = i + 2;
      int close = EZn.y<string, string>(c, "?=", i, 369, 258);
      if (close == -1) {
        // Illegal input; there's not another "?=" after this "=?"
        break;
      }

      // Plain text between encoded words goes through SE.V once d has content; the first plain
      // part is kept as is.
      string plain = TextByteUtil.Sk(c, s, i - 2);
      d = TwoPartConcatProxy.B<string, string>(d, aR.h<string>(d, 'ɷ', 'Ȓ') > 0 ? SE.V<string>(plain, 447, 399) : plain, 'm', 125);

      j = EZn.y<string, string>(c, "?", i, 896, 1011);
      if (j == -1) {
        // Illegal input; there's not another "?" after this "=?charset"
        break;
      }

      string charset = TextByteUtil.Sk(c, i, j);
      j = j + 1;

      k = EZn.y<string, string>(c, "?", j, 842, 825);
      if (k == -1) {
        // Illegal input; there's not another "?" after this "=?charset?"
        break;
      }

      string encoding = TextByteUtil.Sk(c, j, k);
      k = k + 1;

      s = EZn.y<string, string>(c, "?=", k, 271, 380);
      if (s == -1) {
        // Illegal input; there's not another "?=" after this "=?charset?encoding?"
        s = i - 2;
        break;
      }

      string encoded = TextByteUtil.Sk(c, k, s);
      try { // to decode the text
        // Are we using base64 or quoted-printable?
        int d0 = TextByteUtil.Be(encoding, "b") ? 1 : 2;
        if (d0 == 2) {
          encoded = nLF.n<string>(encoded, '_', ' ', 'ĝ', 'Ň');
        }

        decoder.X(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(encoded));

        decoder.vp(d0);
        decoder.vu(1);

        d = TwoPartConcatProxy.B<string, string>(d, TextByteUtil.BO(decoder.u(), charset), 'è', 248);
      } catch (Exception) {
      }

      s = s + 2;
      if (EZn.y<string, string>(c, " ", s, 102, 21) == s) {
        s = s + 1;
      }
    }

    // The remainder is just unencoded text after the last encoded word:
    d = TwoPartConcatProxy.B<string, string>(d, TextByteUtil.BI(c, s), 'Χ', 951);
    string n = "";

    s = 0;
    while (true) {
      // Looks for ESC $ @, and for ESC $ B only when the first is absent. The run up to and
      // including the closing ESC ( B or ESC ( J is decoded as ISO-2022-JP.
      i = EZn.y<string, string>(d, "\u001B$@", s, 395, 504);
      if (i == -1)
        i = EZn.y<string, string>(d, "\u001B$B", s, 713, 698);
      if (i == -1)
        break;

      n = n + TextByteUtil.Sk(d, s, i);
      s = EZn.y<string, string>(d, "\u001B(B", i, 398, 509);
      if (s == -1) {
        s = EZn.y<string, string>(d, "\u001B(J", i, 850, 801);
      }
      // With no closing escape, s goes back to the opening escape and the rest is appended
      // unchanged.
      if (s == -1) {
        s = i;
        break;
      }

      s = s + 3;
      try {
        n = n + TextByteUtil.BO(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(TextByteUtil.Sk(d, i, s)), "ISO-2022-JP");
      } catch (Exception) {
      }
    }

    if (s >= 0 && s < d.Length) {
      n = n + TextByteUtil.BI(d, s);
    }

    return n.Trim();
  }

  internal string B(byte[] c, int offset, int count) {
    // A non-empty decode charset takes precedence; a null or empty one uses the default
    // conversion.
    IComparable s = ((decodeCharset != null) && aR.h<string>(decodeCharset, 'Ξ', 'ϻ') > 0) ? TextByteUtil.S(c, offset, count, decodeCharset) : TextByteUtil.Sc(c, offset, count);
    return (string)s;
  }

  internal string K(byte[] c) {
    string b = (decodeCharset != null && aR.h<string>(decodeCharset, '͞', '̻') > 0) ? TextByteUtil.BO(c, decodeCharset) : TextByteUtil.Hi(c);
    return b;
  }

  internal byte[] S(string c) {
    return ((hmw != null) && aR.h<string>(hmw, '\0', 'e') > 0) ? TextByteUtil.BK(c, hmw) : TextByteUtil.HP(c);
  }

  internal void O(string c) {
    if (decodeCharset != null) {

      // Finds "charset", then "=", and takes the value up to ";" or the end of the text. This runs
      // only while decodeCharset is non-null, as after mode 1 or a call to w.
      int i = MelmeTro.OdataOps.DeleteTable.t<string, string>(Http2ConnectionState.T<string>(c, 256, 'ħ'), "charset", 1000, 930);
      if (i == -1) {
        return;
      }
      i = EZn.y<string, string>(c, "=", i, 573, 590);
      if (i == -1) {
        return;
      }

      int j = i + 1;
      i = EZn.y<string, string>(c, ";", j, 673, 722);

      decodeCharset = (i == -1) ? TextByteUtil.BI(c, j) : TextByteUtil.Sk(c, j, i);
      decodeCharset = SE.V<string>(decodeCharset, 605, 621);
      // One leading and one trailing quote, single or double, are removed, so "\"UTF-8\"" becomes
      // UTF-8 before the final conversion.
      if (Fwa.K<string, string>(decodeCharset, "\"", '˼', 703) || Fwa.K<string, string>(decodeCharset, "'", 'Ȭ', 623)) {
        // Remove quotes.
        decodeCharset = TextByteUtil.BI(decodeCharset, 1);
      }
      if (FRC.F<string, string>(decodeCharset, "\"", 869, 863) || FRC.F<string, string>(decodeCharset, "'", 607, 613)) {
        // Remove quotes.
        decodeCharset = TextByteUtil.Sk(decodeCharset, 0, decodeCharset.Length - 1);
      }

      decodeCharset = TextByteUtil.Hq(decodeCharset);
    }
  }

  /// <summary>
  /// A leading "." and each "." after "\n" are doubled, so ".a\n.b" becomes "..a\n..b": the start
  /// writes "..", s moves to 1, the "\n." at index 2 copies "a" and then "\n..", and "b" follows.
  /// </summary>
  internal static ByteArrayBuilder r(ByteArrayBuilder c) {

    int s = 0;
    int o;
    byte[] dot = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(".");
    byte[] newlineDot = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("\n.");
    ByteArrayBuilder l = new ByteArrayBuilder();

    if (c.Z(dot) == 0) {
      l.m(dot).m(dot);
      s = 1;
    }

    while ((o = c.O(newlineDot, s)) > 0) {
      l.m(c.f(s, o)).m(newlineDot).m(dot);
      s = o + 2;
    }

    ByteArrayBuilder exp = l.m(c.f(s, c.X()));

    return exp;
  }
}
}

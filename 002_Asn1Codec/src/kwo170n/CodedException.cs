using System;

namespace kwo170n {
internal class CodedException : Exception {
  public const int x = 699;

  public const int hnc = 700;

  /// <summary>
  /// Code 700 is what CodeOf returns for any exception that is neither CodedException nor a socket error.
  /// </summary>
  public const int hna = -1;
  public const int hnb = 0;

  private JsonWriterState.q code;


  /// <summary>
  /// Returns the message of the given exception.
  /// </summary>
  /// <param name="error">
  /// A <see cref="Exception"/>
  /// </param>
  public static string P(Exception error) {
    return EYR.T<Exception>(error, 214, '¶');
  }

  /// <summary>
  /// Returns the message, optionally with leading/trailing whitespace removed.
  /// </summary>
  /// <param name="error">
  /// A <see cref="Exception"/>
  /// </param>
  /// <param name="trim">
  /// A <see cref="System.Boolean"/>
  /// </param>
  public static string T(Exception error, bool trim) {
    string e = P(error);
    if (e != null && trim) {
      int i = 0;
      int j = aR.h<string>(e, 'ß', 'º') - 1;
      for (; i <= j && (RBg.m<string>(e, i, 'm', 'a') == ' ' || RBg.m<string>(e, i, 'ǧ', 'ǫ') == '\t' || RBg.m<string>(e, i, 'Ō', 'ŀ') == '\r' || RBg.m<string>(e, i, '¸', '´') == '\n');
        i++) {
      }
      for (; j >= i && (RBg.m<string>(e, j, '\u00AD', '¡') == ' ' || RBg.m<string>(e, j, 'Ä', 'È') == '\t' || RBg.m<string>(e, j, '\u009D', '\u0091') == '\r' || RBg.m<string>(e, j, '˄', 'ˈ') == '\n');
        j--) {
      }

      if (i > j) {
        e = "";
      } else {
        e = TextByteUtil.Sk(e, i, j + 1);
      }
    }

    return e;
  }

  public static int u(Exception error) {
    return CodeOf(error);
  }

  private static int CodeOf(Exception error) {
    if (error is CodedException) {
      return ((CodedException)error).T();
    } else if (error is System.Net.Sockets.SocketException) {
      // Socket errors keep their own error code instead of a generic one.
      return ExternalErrorCodeProxy.J<System.Runtime.InteropServices.ExternalException>((System.Net.Sockets.SocketException)error, '´', 232);
    }
    return 700;
  }

  public virtual int T() {
    return code.A;
  }

  /// <summary>
  /// Returns the message of this exception.
  /// </summary>
  public virtual string B() {
    return EYR.T<Exception>(this, 524, 'ɬ');
  }

  private static string MessageOf(Exception error) {
    if (error is CodedException) {
      return ((CodedException)error).B();
    }

    return TwoPartConcatProxy.B<string, string>("System error: ", P(error), '͗', 839);
  }

  public CodedException(Exception inner, int errorCode, string message) : base(message, inner) {
    code = new JsonWriterState.q();

    // The code field always ends as errorCode; 0 is just the initial value.
    code.A = 0;
    code.A = errorCode;
  }

  public CodedException(int errorCode, string message) : this((Exception)null, errorCode, message) {
  }

  /// <summary>
  /// The message-only form carries code 0.
  /// </summary>
  public CodedException(string message) : this(0, message) {
  }

  /// <summary>
  /// The code is taken from inner, so wrapping an CodedException keeps its code and a socket error keeps its
  /// socket code.
  /// </summary>
  public CodedException(Exception inner, string message) : this(inner, CodeOf(inner), message) {
  }

  /// <summary>
  /// Non-CodedException messages are prefixed with "System error: ".
  /// </summary>
  public CodedException(Exception inner) : this(inner, MessageOf(inner)) {
  }
}
}

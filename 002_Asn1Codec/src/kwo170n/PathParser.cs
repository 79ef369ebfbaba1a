/*
 * Splits a path string into tokens and hands them out one by one: Parse stores the token list and
 * rewinds the cursor, then HasNext and Next walk it. IsPath is a separate static test of whether a
 * string should be treated as such a path. Until Parse runs the token list is null, so Next
 * returns null and HasNext returns false.
 */
namespace kwo170n
{
  using System.Collections;

  sealed class PathParser
  {
    int position;
    Http2ConnectionState.k state;

    public void Reset()
    {
      RXH.a<ArrayList>(this.state.e, 939, 983);
      this.position = 0;
    }

    public void Parse(string path)
    {
      PathParser parser = this;
      ArrayList c = Split(path);
      parser.state.e = c as ObjectVector;
      position = 0;
    }

    public string Next()
    {
      object returnValue = default(string);

      if (this.state.e == null || !HasNext())
      {
        returnValue = null;
      }
      else
      {
        returnValue = (string)this.state.e.r(position++);
      }

      return (string)returnValue;
    }

    public bool HasNext()
    {
      return this.state.e != null && this.position < this.state.e.v();
    }

    public static bool IsPath(string path)
    {
      if (TextByteUtil.ca(path))
        return false;

      // The checks are ordered and the first to decide wins: '$' accepts, '/' rejects, finding
      // both "['" and "']" accepts, and only then does the dot test run.
      if (RBg.m<string>(path, 0, 'ͭ', '͡') == '$')
        return true;

      if (RBg.m<string>(path, 0, 'ˮ', 'ˢ') == '/')
        return false;

      if (MelmeTro.OdataOps.DeleteTable.t<string, string>(path, "['", 476, 406) >= 0 && MelmeTro.OdataOps.DeleteTable.t<string, string>(path, "']", 321, 267) > 0)
        return true;

      int dot = StringIndexOfProxy.V<string>(path, '.', '/', 98);
      // The dot must lie past position 0, the character at path[dot + 1] must not be '/', and the
      // other two tests on the text after the dot must also pass.
      if (dot <= 0 || aR.h<string>(path, 'Ł', 'Ĥ') <= dot + 1 || RBg.m<string>(path, dot + 1, '͒', '͞') == '.' || path[dot + 1] == '/')
        return false;

      return true;
    }

    /// <summary>
    /// This method splits the path at dots and keeps bracketed segments as single tokens.
    /// </summary>
    /// <param name="path">Path to be split.</param>
    static ObjectVector Split(string path)
    {
      ObjectVector tokens = new ObjectVector();
      int lastTokenEnd = 0;
      int end = aR.h<string>(path, '!', 'D');
      // Starting with '0' keeps a leading '.' from counting as a second dot in a row.
      char lastChar = '0';

      if (end > 0)
      {
        // lastTokenEnd marks where the pending token starts; '.' closes it, '[' closes it and
        // starts a bracket token at the '[' itself, and ']' closes the bracket token.
        for (int i = 0; i < end; i++)
        {
          char z = RBg.m<string>(path, i, ';', 'Ͳ');
          switch (z)
          {
            case '.':
              if (lastChar == '.')
                ListAddProxy.R<object, ArrayList>(tokens, "..", 91, 56);
              else if (i - lastTokenEnd > 0)
                ListAddProxy.R<object, ArrayList>(tokens, TextByteUtil.Sk(path, lastTokenEnd, i), 725, 694);

              lastTokenEnd = i + 1;
              break;

            case '[':
              if (i - lastTokenEnd > 0)
                ListAddProxy.R<object, ArrayList>(tokens, TextByteUtil.Sk(path, lastTokenEnd, i), 761, 666);

              lastTokenEnd = i;
              break;

            case ']':
              // After a quote the bounds sit two past the '[' and one before the ']', inside the
              // "['" and "'" marks; otherwise they span the brackets themselves.
              if (lastChar == '\'')
                ListAddProxy.R<object, ArrayList>(tokens, TextByteUtil.Sk(path, lastTokenEnd + 2, i - 1), 858, 825);
              else
                ListAddProxy.R<object, ArrayList>(tokens, TextByteUtil.Sk(path, lastTokenEnd, i + 1), 246, 149);

              lastTokenEnd = i + 1;
              break;
          }
          lastChar = z;
        }

        if (lastTokenEnd < end)  // flush remaining token
        {
          tokens.Add((object)TextByteUtil.BI(path, lastTokenEnd));
        }
      }

      return tokens;
    }

    public PathParser()
    {
      state = new Http2ConnectionState.k();
      state.e = null;
      position = 0;
    }
  }
}

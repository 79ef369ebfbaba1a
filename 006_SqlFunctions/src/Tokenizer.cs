/*
 * Splits expression text into tokens on demand. Each NextToken call resumes at the stored
 * position, reads one token and records its kind, which ParseWithFlags reads through GetTokenKind
 * right afterwards. Kinds are 1 for operators and parentheses, 2 for numbers, @pN references and
 * words, and 3 for quoted strings. Quoted strings are recognised only when flag bit 1 is set. An
 * empty return marks the end of the text.
 */
using System;
using System.Data.OleDb;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using System.Resources;

namespace SqlFunctions {
  internal sealed class Tokenizer {
    private string text;
    private int position;
    /// <summary>
    /// Stays -1 until the first significant character of the current token decides its kind.
    /// </summary>
    private int tokenKind;
    private int flags = 0;
    public Tokenizer(string text, int flags) {
      this.text = text;
      position = 0;
      this.tokenKind = -1;
      this.flags = flags;
    }
    public string NextToken() {
      // Null or empty input is returned as is, so the parser loop ends at once.
      if ((Utilities.IsNullOrEmpty(text))) {
        return text;
      }
      tokenKind = -1;
      TextBuilder builder = new TextBuilder();
      // 0 outside quotes, 1 or 2 inside single or double quotes, and 3 or 4 just after a backslash
      // inside them.
      int quoteState = 0;

      while (position < text.Length) {
        char ch = text[position];

        if ((((flags &1) != 0))) {
          if ((quoteState == 0)) {
            if ((ch == '\'')) {
              quoteState = 1;
            }
            else if ((ch == '"')) {
              quoteState = 2;
            }
            if ((quoteState != 0)) {
              position++;
              continue;
            }
          }
          else {
            // A backslash escapes the next character, so \' inside single quotes does not close
            // the string.
            if ((ch == '\\' && quoteState != 3 && quoteState != 4))  {
              quoteState = (quoteState == 1) ? 3 : 4;
            }
            else if ((((quoteState == 1 && ch == '\'') || (quoteState == 2 && ch == '"')) )) {
              position++;
              if ((tokenKind == -1)) {
                tokenKind = 3;
              }
              quoteState = 0;
              return builder.ToString();
            }
            else {
              if ((quoteState == 3)) {
                quoteState = 1;
              }
              else if ((quoteState == 4)) {
                quoteState = 2;
              }
              builder.TO(ch);
            }
            position++;
            continue;
          }
        }
        
        // Whitespace is skipped without ending the current token.
        if ((Char.IsWhiteSpace(ch))) {
          position++;
          continue;
        }
        else if (((char.IsDigit(ch) ||ch == '.' || ch == '@') )) {
          if ((tokenKind == -1)) {
            tokenKind = 2;
          }
          if ((tokenKind == 2)) {
            if ((ch == '.' && builder.GetLength() == 0)) {
              builder.TO('0');
            }
            builder.TO(ch);
          }
          else if ((tokenKind == 1)) {
            return builder.ToString();
          }
        }
        else if ((char.IsLetter(ch))) {
          if ((tokenKind == -1)) {
            tokenKind = 2;
          }
          // Letters continue a token already started, so @p1 and 2e5 each stay one token.
          if ((builder.GetLength() > 0)) {
            builder.TO(ch);
          }
          else if (MatchKeyword("true")) {
            return "1";
          }
          else if (MatchKeyword("false")) {
            return "0";
          }
          else {
            builder.TO(ch);
          }
        }
        else {
          // Any other character is an operator. If an operand is being built, the operand ends
          // here and the character is read again on the next call.
          if ((tokenKind == -1)) {
            tokenKind = 1;
          }
          if ((tokenKind == 1)) {
            builder.TO(ch);
            switch (ch) {
              case '*':  AppendIfNext(builder, '*');
                break;
              case '<':  AppendIfNext(builder, '=');
                break;
              case '>':  AppendIfNext(builder, '=');
                break;
              // A single = is an error; only ==, =~ and =# are accepted.
              case '=':  if ((!AppendIfNext(builder, '='))&&(!AppendIfNext(builder, '~'))&&(!AppendIfNext(builder, '#')) ) {
                  throw new ExpressionException(position + 1, "Unknown operator.");
                }
                break;
              case '!':  AppendIfNext(builder, '=');
                break;
              case '&':  AppendIfNext(builder, '&');
                break;
              case '|':  AppendIfNext(builder, '|');
                break;
            }
            
            // Steps past the operator's last character; AppendIfNext has already stepped over any
            // second one.
            position++;
            return builder.ToString();
          } 
          else if ((tokenKind == 2)) {
            return builder.ToString();
          }
        }
        // Steps past a character that became part of an operand token.
        position++;
      }

      // At the end of the text this returns the last operand, or an empty string once everything
      // has been consumed.
      return builder.ToString();
    }
    public int GetPosition() {
      return position;
    }
    public int GetTokenKind() {
      return tokenKind;
    }
    private bool MatchKeyword(string keyword) {
      int length = keyword.Length;
      // Compares the keyword with the text at the current position, ignoring case, and consumes it
      // only on a match.
      if ((text.Length >= position + length)) {
        if ((StringUtil.h(text, position, position + length).ToLower().Equals(keyword.ToLower()))) {
          position += length;
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Looks one character ahead. On a match the pair forms a two-character operator such as &lt;=
    /// or &amp;&amp;, and position moves onto the second character.
    /// </summary>
    private bool AppendIfNext(TextBuilder builder, char expected) {
      if ((position + 1 < text.Length && text[position+1] == expected))
      {
        builder.TO(expected);
        position++;
        return true;
      }
      return false;
    }
  }
}

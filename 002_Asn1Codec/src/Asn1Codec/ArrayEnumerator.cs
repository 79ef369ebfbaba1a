using System.Collections;

namespace Asn1Codec {
  internal class ArrayEnumerator {
    private Skein384.ScanState state = new Skein384.ScanState();

    internal int Length;

    internal string Source;

    internal string Delimiters;

    internal bool ResetPending;

    internal int Counter;

    internal string Note;

    internal bool IsDone;

    internal ArrayEnumerator() {
      this.state.Count = 0;
      this.state.Items = null;
    }

    internal ArrayEnumerator(ArrayList items) {
      this.state.Count = 0;
      this.state.Items = items;
    }

    public virtual object NextElement() {
      bool exhausted = state.Items == null || state.Count > ColumnVisitor.CountItems<ArrayList>(state.Items, 'Ʀ', 'ǉ');
      if (exhausted == true) {
        throw new NoMoreElementsException();
      }

      return FileAttachment.GetListItem<ArrayList>(state.Items, state.Count++, 'ϓ', 950);
    }

    public virtual bool HasMoreElements() {
      bool hasMore;
      if (state.Items == null || state.Count >= ColumnVisitor.CountItems<ArrayList>(state.Items, 'Γ', 'ϼ')) {
        hasMore = false;
      }
      else {
        hasMore = true;
      }

      return hasMore;
    }
  }

  internal sealed partial class StringTokenizer : ArrayEnumerator {
    private int currentPosition;

    private int newPosition;

    private bool returnDelimiters;

    private char maxDelimiter;

    private void SetMaxDelimiter() {
      if (this.Delimiters == null) {
        maxDelimiter = '\0';
      }
      else {
        char max = '\0';
        for (int index = 0; index < ValueHelper.MeasureStringLength<string>(this.Delimiters, 311, 290); index++) {
          char c = ColumnVisitor.ReadCharAt<string>(this.Delimiters, index, 'ļ', 'œ');
          if (max < c) {
            max = c;
          }
        }

        maxDelimiter = max;
      }
    }

    internal StringTokenizer(string text, string delimiters, bool returnDelims) {
      currentPosition = 0;
      newPosition = -1;
      ResetPending = false;
      if (text == null) {
        text = "";
      }

      this.Source = text;
      Length = ValueHelper.MeasureStringLength<string>(text, 389, 400);
      this.Delimiters = delimiters;
      returnDelimiters = returnDelims;
      this.SetMaxDelimiter();
    }

    internal StringTokenizer(string text, string delimiters)
      : this(text, delimiters, false) {
    }

    internal StringTokenizer(string text)
      : this(text, " \t\n\r\f", false) {
    }

    private int SkipDelimiters(int start) {
      if (this.Delimiters == null) {
        throw new System.NullReferenceException();
      }

      int position;
      for (position = start; !returnDelimiters && position < Length; position++) {
        char c = ColumnVisitor.ReadCharAt<string>(this.Source, position, 'ī', 'ń');
        if (c > maxDelimiter || ResponseState.FindCharIndex<string>(this.Delimiters, c, 't', 'H') < 0) {
          break;
        }
      }

      return position;
    }

    private int ScanToken(int start) {
      int position;
      for (position = start; position < Length; position++) {
        char c = ColumnVisitor.ReadCharAt<string>(this.Source, position, '\u0082', 'í');
        if (c <= maxDelimiter && ResponseState.FindCharIndex<string>(this.Delimiters, c, '˯', '˓') >= 0) {
          break;
        }
      }

      if (returnDelimiters && start == position) {
        char c = ColumnVisitor.ReadCharAt<string>(this.Source, position, 'ɾ', 'ȑ');
        if (c <= maxDelimiter && ResponseState.FindCharIndex<string>(this.Delimiters, c, 'ϝ', 'ϡ') >= 0) {
          position++;
        }
      }

      return position;
    }

    internal bool HasMoreTokens() {
      newPosition = this.SkipDelimiters(currentPosition);
      return newPosition < Length;
    }

    internal string NextToken() {
      currentPosition = newPosition >= 0 && !ResetPending ? newPosition : this.SkipDelimiters(currentPosition);
      ResetPending = false;
      newPosition = -1;
      if (currentPosition >= Length) {
        throw new System.Exception();
      }

      int start = currentPosition;
      currentPosition = this.ScanToken(currentPosition);
      return Annotation.SliceText<string>(this.Source, start, currentPosition - start, 772, '͞');
    }

    internal string NextTokenWithDelimiters(string delimiters) {
      this.Delimiters = delimiters;
      ResetPending = true;
      this.SetMaxDelimiter();
      return NextToken();
    }

    public override bool HasMoreElements() {
      return HasMoreTokens();
    }

    public override object NextElement() {
      return NextToken();
    }

    internal int CountTokens() {
      int count = 0;
      int position = currentPosition;
      while (position < Length) {
        position = this.SkipDelimiters(position);
        if (position >= Length) {
          break;
        }

        position = this.ScanToken(position);
        count++;
      }

      return count;
    }
  }
}

/*
 * Splits a raw header block into name/value entries and looks entries up by name. ParseLines
 * clears the given list, reads the text one CRLF-ended line at a time, and joins continuation
 * lines that begin with a space or tab. It then splits each logical line at its first colon
 * outside double quotes and stores a HeaderLine. ParseName and ParseValue apply simpler colon
 * rules to a single line, and FindHeader searches the filled list.
 */
namespace SqlFunctions {
internal sealed class HeaderParser {
    /// <summary>
    /// Only space and tab count here, because CR and LF are handled as line ends.
    /// </summary>
    private static bool IsWhitespace(char c) {
        return c == ' ' || c == '\t';
    }

    private string name = "";
    private NodeList lines = new NodeList();

    internal HeaderParser() {}

    internal static string ParseName(string line) {
        // A line starting with whitespace is a continuation, so it has no name.
        if ((line == null) || (line.Length == 0) || IsWhitespace(line[0]))
        return "";
        int p = line.IndexOf(':');

        // Without a colon, the whole line is used as the name.
        if (p == -1)
        p = line.Length;

        return ByteUtils.B(line, 0, p);
    }

    internal static string ParseValue(string line) {
        if ((line == null) || (line.Length == 0) || IsWhitespace(line[0]))
        return line == null ? "" : ByteUtils.V(line, 0);

        // A space after the first ':' is dropped, so "a: b" yields "b" and "a:b: c" yields "b: c".
        int p = line.IndexOf(':');

        if (p != -1 && p + 1 < line.Length && line[p + 1] == ' ')
        return ByteUtils.V(line, p + 2);

        p = line.IndexOf(':');
        if (p == -1)
        return "";

        return ByteUtils.V(line, p + 1);
    }

    /// <summary>
    /// Passing no error slot means invalid lines are dropped without any message.
    /// </summary>
    public static void Parse(NodeList lines, string header) {ParseLines(lines, header, null);}

    /// <summary>
    /// When a is non-null it needs at least one element, and each invalid line overwrites a[0], so
    /// only the last message remains.
    /// </summary>
    public static void ParseLines(NodeList lines, string header, string[] a) {
        lines.Clear();

        if ((header == null) || (header.Length == 0))
        return;

        int p;
        int i = 0;
        string line;

        while (i < header.Length) {
        line = "";

        // Read one line.
        while (i < header.Length) {
            // Example: for "A: 1\r\n 2\r\nB: 3", the space after the first CRLF keeps reading,
            // giving "A: 1\r\n 2", and "B" then starts a new entry.
            p = header.IndexOf("\r\n", i);
            if (p == -1) {
            int n = i;
            i = header.Length;
            line = line + ByteUtils.V(header, n);
            break;
            }

            line = line + ByteUtils.B(header, i, p);
            i = p + 2;
            if ((i == header.Length) || !IsWhitespace(header[i]))
            break;		// End of header found.

            line = line + "\r\n";
        }

        // Blank lines, such as from "\r\n\r\n", add no entry and no error.
        if (line.Length == 0)
            continue;		// Skip empty line.

        // Separate name from value.
        p = 0;
        bool quoted = false;

        // In "x:y": z the split falls at the colon after the closing quote.
        while (p < line.Length) {
            char c = line[p];
            if (c == '"')
            quoted = !quoted;

            if ((c == ':') && !quoted)
            break;

            p++;
        }

        if (p == line.Length) {
            if (a != null)
            a[0] = "Invalid header line '" + line + "'.";
        } else {

            string nn = ByteUtils.B(line, 0, p++).Trim();

            while ((p < line.Length) && IsWhitespace(line[p]))
            p++;

            string v = ByteUtils.V(line, p).Trim();

            // An empty name (line starting with ':') appends its value to the previous entry; with
            // no earlier entry it is added as its own entry.
            if (nn.Length == 0 && lines.C() > 0) {
            ((HeaderLine)lines.q()).AppendValue(v);
            } else {
            lines.S(new HeaderLine(nn, v));
            }
        }
        }
    }

    /// <summary>
    /// Returns the first match in list order, or null when nothing matches or lines is null.
    /// </summary>
    public static HeaderLine FindHeader(NodeList lines, string s) {
        if (lines != null) {
        for (int p = 0; p < lines.C(); p++) {
            HeaderLine l = (HeaderLine)lines.a(p);
            if (l.MatchesName(s))
            return l;
        }
        }

        return null;
    }
}
}

/*
 * Tracks where the JSON writer is, using a stack of Rpn frames kept in data.G with one frame per
 * open object or array. current points at the last frame, and rootState stands in when no frame is
 * open. Rpk pushes a frame with w(kind), pops with i(), counts items with w() and reads or sets
 * the writer state with C() and P(). Because of this, a state always belongs to the innermost open
 * container. T and C format number and string token text in the shared builder data.f, so each
 * call reuses the same builder.
 */
using System;
using System.Collections;
using System.Text;

namespace kwo170n
{
    internal sealed partial class JsonWriterState
    {
        // Constructor
        public JsonWriterState()
        {
            this.data = new ColumnDescription.h();
            // data.G holds the frames, and data.f is scratch space shared by T and C.
            this.data.G = new ObjectVector();
            this.data.f = new StringBuilder();
            this.current = null;
            // rootState 0 means nothing has been written yet; it only matters while no frame is
            // open.
            this.rootState = 0;
        }
        /// <summary>
        /// Only kinds 0 (object) and 1 (array) push a frame, and any other value is ignored. The
        /// new frame becomes current, so an array frame starts in state 3 and an object frame in
        /// state 1.
        /// </summary>
        public void w(int kind)
        {
            if (kind == 0 || kind == 1)
            {
                ListAddProxy.R<object, ArrayList>(this.data.G, new Rpn(kind), 152, 251);
                this.current = (Rpn)this.data.G.r(this.data.G.v() - 1);
            } 
            else
            {
            }
        }

        /// <summary>
        /// Closes the innermost container, and does nothing when the stack is empty. When the
        /// popped frame was the last one, rootState becomes 4, which marks the document complete,
        /// so C() then returns 4 and Rpk finishes its output.
        /// </summary>
        public void i()
        {
            if (this.data.G.v() <= 0)
            {
            }
            else
            {
                this.data.G.je(this.data.G.v() - 1);
                this.current = this.data.G.v() > 0 ? (Rpn)this.data.G.r(this.data.G.v() - 1) : null;
                if (!(this.current == null))
                {
                }
                else
                {
                    this.rootState = 4;
                }
            }
        }

        /// <summary>
        /// Increments the item count of the innermost container, and needs an open one because
        /// current is used without a null check. Rpk calls it after each value and before a nested
        /// container starts, and the count decides whether the next token needs a comma.
        /// </summary>
        public void w()
        {
            this.current.B++;
        }

        public int D()
        {
            return this.current.B;
        }

        /// <summary>
        /// True while at least one container is open; Rpk uses it to choose between updating a
        /// frame and treating the token as top level.
        /// </summary>
        public bool O()
        {
            return !(this.current == null);
        }

        public void a()
        {
            RXH.a<ArrayList>(this.data.G, 364, 272);
            this.current = null;
            this.rootState = 0;
        }

        /// <summary>
        /// Returns the innermost frame's state, or rootState when none is open. A top-level
        /// document therefore reads 0 before its first token and 4 after its last.
        /// </summary>
        public int C()
        {
            int result;
            if (!(this.current == null))
            {
                result = this.current.x;
            }
            else
            {
                result = this.rootState;
            }
            return result;
        }

        public void P(int value)
        {
            if (!(this.current == null))
            {
                this.current.x = value;
            }
            else
            {
                this.rootState = value;
            }
        }

        /// <summary>
        /// Prepares a number token. The scan walks leading '-' and '0' characters, and each '-'
        /// sets negative. The first other character ends the scan at pos, which becomes the
        /// argument to number.Sb. If that character is '.', 'e' or 'E', pos steps back one so a
        /// zero stays in front of it. Example: "-007.5" stops at pos 3 with negative set, and
        /// "-0.5" stops at '.' and steps back from 2 to 1.
        /// </summary>
        public String T(String str)
        {
            MelmeTro.FeedOps.Join.t<StringBuilder>(this.data.f, 0, 46, 53);
            GrowableByteBuffer number = new GrowableByteBuffer();
            number.m(str);
            number.a();
            object result;
            int pos;
            bool negative, allZeros;
            char c;
            if (number.O() == 0)
            {
                result = number.i();
            }
            else
            {
                negative = false;
                allZeros = true;
                pos = 0;
                while (pos < number.O() && allZeros)
                {
                    c = number.Sp(pos);
                    if (c == '-')
                    {
                        negative = true;
                    }
                    else if (c != '0')
                    {
                        allZeros = false;
                        if (c == '.' || c == 'e' || c == 'E')
                            pos--;
                        if (pos < 0)
                            pos = 0;
                        break;
                    }
                    pos++;
                }
                // Text made only of '-' and '0' characters, such as "-000", becomes "0", and the
                // sign is dropped.
                if (allZeros)
                {
                    EpY.j<StringBuilder, string>(this.data.f, "0", 819, '̭');
                    result = nXk.Y<object>(this.data.f, 529, 'ɜ');
                }
                else
                {
                    if (negative)
                    {
                        Rkp.R<StringBuilder>(this.data.f, '-', 988, 987);
                    }
                    this.data.f.Append(number.Sb(pos));
                    result = this.data.f.ToString();
                }
            }
            return result as string;
        }

        /// <summary>
        /// Escapes text for the body of a JSON string; Rpk adds the surrounding quotes. The first
        /// switch puts a backslash before '"', '\' and '/', and the second switch then appends the
        /// character itself, because all three are printable. Backspace, form feed, newline,
        /// carriage return and tab become their two-character escapes.
        /// </summary>
        public String C(String str)
        {
            MelmeTro.FeedOps.Join.t<StringBuilder>(this.data.f, 0, 280, 259);
            const string hexDigits = "0123456789ABCDEF";
            for (var i = 0; i < str.Length; i++)
            {
                char c = RBg.m<string>(str, i, 'ˇ', 'ˋ');
                switch (c)
                {
                    case '\"':
                    case '\\':
                    case '/':
                    {
                        Rkp.R<StringBuilder>(this.data.f, '\\', 394, 397);
                        break;
                    }
                    default:
                    {
                        break;
                    }
                }
                switch (c)
                {
                    case '\b':
                    {
                        EpY.j<StringBuilder, string>(this.data.f, "\\b", 74, 'T');
                        break;
                    }
                    case '\f':
                    {
                        EpY.j<StringBuilder, string>(this.data.f, "\\f", 390, 'Ƙ');
                        break;
                    }
                    case '\n':
                    {
                        EpY.j<StringBuilder, string>(this.data.f, "\\n", 401, 'Ə');
                        break;
                    }
                    case '\r':
                    {
                        EpY.j<StringBuilder, string>(this.data.f, "\\r", 818, '̬');
                        break;
                    }
                    case '\t':
                    {
                        EpY.j<StringBuilder, string>(this.data.f, "\\t", 74, 'T');
                        break;
                    }
                    default:
                    {
                        if ((c & 65535) >= 32 && ((c & 65535) <= 126 || (c & 65535) >= 255))
                            this.data.f.Append(c);
                        else
                        {
                            EpY.j<StringBuilder, string>(this.data.f, "\\u00", 118, 'h');
                            Rkp.R<StringBuilder>(this.data.f, RBg.m<string>(hexDigits, (c & 255) >> 4, 'y', 'u'), 292, 291);
                            this.data.f.Append(hexDigits[c & 15]);
                        }
                        break;
                    }
                }
            }
            return (this.data.f).ToString();
        }
        private Rpn current;
        private int rootState;
        private ColumnDescription.h data;
    }
}

/*
 * Builds a JSON object into a byte buffer from a flat list of path-named entries. Serialize sorts
 * the entries by name, then for each one WritePath closes the containers of the previous path that
 * this path does not share and opens the new segments, before the value is written. The state flag
 * records that the last item written was a finished value or a closed container, so that the next
 * item needs a leading comma; every start, end and write method updates it. Begin calls the
 * buffer's l() and clears the flag.
 */
using System.Collections;
using System.Text;
using static execmodel.Debug;

namespace Asn1Codec
{
    internal sealed class JsonWriter2 : KeyBase
    {
        private ByteBuffer3 buffer;

        public void Begin()
        {
            buffer.l();
            this.state.IsEnabled = false;
        }

        public byte[] GetBytes()
        {
            return BufferHelper.UL(this.buffer.o());
        }

        public void StartObject()
        {
            if (this.state.IsEnabled)
            {
                this.buffer.Y(',');
            }
            this.buffer.Y('{');
            this.state.IsEnabled = false;
        }

        public void EndObject()
        {
            this.buffer.Y('}');
            this.state.IsEnabled = true;
        }

        public void StartArray()
        {
            if (this.state.IsEnabled)
            {
                this.buffer.Y(',');
            }
            this.buffer.Y('[');
            this.state.IsEnabled = false;
        }

        public void EndArray()
        {
            this.buffer.Y(']');
            this.state.IsEnabled = true;
        }

        /// <summary>
        /// The flag is cleared after the comma so that the value written right after the colon gets
        /// no comma of its own.
        /// </summary>
        public void WritePropertyName(string name)
        {
            if (this.state.IsEnabled)
            {
                this.buffer.Y(',');
            }
            this.state.IsEnabled = false;
            this.buffer.Y('"');
            this.buffer.l(name);
            this.buffer.l("\":");
        }

        public void WriteString(string value)
        {
            this.WriteStringOrRaw(value, true);
        }

        /// <summary>
        /// IsEnabled means a comma is needed before the next item; it is set after values and
        /// closing brackets and cleared after openings and property names.
        /// </summary>
        private AssertState state;

        /// <summary>
        /// Bubble sort in place. Each pass moves the smallest remaining name down to position i,
        /// and only a strictly smaller name is moved, so equal names keep their order. For b, a, c
        /// the first pass swaps a and b, the second makes no swap and breaks. Sorting makes entries
        /// with shared prefixes adjacent, so each shared container is opened once.
        /// </summary>
        private void SortEntries(EntryList entries)
        {
            if (entries == null || entries.GetCount() <= 1)
            {
                return;
            }
            int num = entries.GetCount() - 1;
            bool flag = false;
            for (int i = 0; i < num; i++)
            {
                flag = false;
                for (int j = num; j > i; j--)
                {
                    object currentName = (entries.PeekItem(j) as JsonEntry).Name;
                    string previousName = (entries.PeekItem(j - 1) as JsonEntry).Name;

                    if (SetElement.CompareValues<string, string>(currentName as string, previousName, 'ˀ', 674) < 0)
                    {
                        object value = entries.PeekItem(j);
                        entries.RemoveAtIndex(j);
                        entries.InsertItemAt(value, j - 1);
                        flag = true;
                    }
                }
                if (!flag)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// With quoted false the value is written unchanged, so it must already be valid JSON text
        /// such as a number or true.
        /// </summary>
        public void WriteStringOrRaw(string value, bool quoted)
        {
            if (this.state.IsEnabled)
            {
                this.buffer.Y(',');
            }
            if (quoted)
            {
                this.buffer.Y('"');
            }
            this.buffer.l(quoted ? EscapeJson(value) : value);
            if (quoted)
            {
                this.buffer.Y('"');
            }
            this.state.IsEnabled = true;
        }

        private static string EscapeJson(string value)
        {
            if (value == null)
            {
                return value;
            }
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20)
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            return sb.ToString();
        }

        private void WritePath(string name, EntryList segments)
        {
            if (ODataRequestClient.IsNullOrEmpty(name))
            {
                throw new OpmlException(906, "Name cannot be empty.");
            }
            // A path part starting with /json is cut after its first five characters, the length
            // of "/json", and one leading slash left after that is removed as well.
            if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 781, 826), "/json", 541, 565))
            {
                name = BufferHelper.Substring2(name, 5);
                if (name.StartsWith("/"))
                {
                    name = name.Substring(1);
                }
            }
            string[] array = BufferHelper.hh(name, "/");
            int n = 0;
            // n counts the leading segments that match the open path, compared case-insensitively,
            // and those containers stay open.
            while (n < segments.GetCount() && n < array.Length && ODataRequestClient.EqualsIgnoreCase(array[n], (segments.PeekItem(n) as PathSegment).GetText3()))
            {
                n++;
            }
            // Each segment after the first opened the object that holds it, so popping it closes
            // that object; the segment at index n is popped without closing, leaving its container
            // open for the new sibling. For open path a/b/c and new name a/d, n is 1: c is popped
            // with EndObject, then b is popped without closing.
            for (; segments.GetCount() > n; segments.RemoveAtIndex(segments.GetCount() - 1))
            {
                PathSegment segment = segments.PeekItem(segments.GetCount() - 1) as PathSegment;
                if (segments.GetCount() - n > 1)
                {
                    if (segment.IsIndexed())
                    {
                        this.EndArray();
                    }
                    else if (segment.IsNamed())
                    {
                        this.EndObject();
                    }
                }
            }
            // i counts only new segments: the first writes its name into the container left open,
            // and each later one first opens an object under the previous name.
            for (int i = 0; n < array.Length; i++)
            {
                PathSegment newSegment = new PathSegment(array[n], array.Length > 1);
                if (newSegment.IsIndexed())
                {
                    this.StartArray();
                }
                else
                {
                    if (i > 0)
                    {
                        this.StartObject();
                    }
                    this.WritePropertyName(newSegment.GetText3());
                }
                EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(segments, newSegment, 891, 'ͭ');
                n++;
            }
        }

        /// <summary>
        /// Entries are sorted in the caller's list, and the buffer is not cleared here. For a/x of
        /// kind 0 with value 1 and a/y of kind 2 with value s, the output is {"a":{"x":1,"y":"s"}};
        /// an empty list gives {}.
        /// </summary>
        public byte[] Serialize(EntryList entries)
        {
            this.StartObject();
            if (entries.GetCount() > 0)
            {
                this.SortEntries(entries);
                EntryList path = new EntryList();
                for (int i = 0; i < entries.GetCount(); i++)
                {
                    JsonEntry entry = (JsonEntry)entries.PeekItem(i);
                    this.WritePath(entry.Name, path);
                    switch (entry.Kind)
                    {
                        // Kinds 0, 1, 3, 4 and 5 are written raw; kind 2 and any unlisted kind are
                        // escaped and quoted.
                        case 0:
                        case 1:
                        case 3:
                        case 4:
                        case 5:
                            this.WriteStringOrRaw(entry.Value, false);
                            break;
                        case 2:
                        default:
                            this.WriteString(entry.Value);
                            break;
                    }
                }
                // Only the segments deeper than the first are closed, since the first segment's
                // container is the root object that the final EndObject closes.
                while (path.GetCount() > 1)
                {
                    PathSegment segment = path.PeekItem(path.GetCount() - 1) as PathSegment;
                    if (segment.IsIndexed())
                    {
                        this.EndArray();
                    }
                    else if (segment.IsNamed())
                    {
                        this.EndObject();
                    }
                    path.RemoveAtIndex(path.GetCount() - 1);
                }
            }
            this.EndObject();
            return this.GetBytes();
        }

        public JsonWriter2()
        {
            this.state = new AssertState();
            this.state.IsEnabled = false;
            this.buffer = new ByteBuffer3();
        }
    }
}

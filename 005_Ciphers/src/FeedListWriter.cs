/*
 * Writes each pushed feed item as plain text, either as a block of "name : value" lines or as one
 * table row under a header line. ApplyOptions, reached through SetResponseHeaders, has to run
 * first because it picks table mode and the column width. ProcessItem, reached through WriteEntry,
 * formats one item into the rows buffer and adds the header line for the first item. finish_item
 * then encodes the accumulated text, writes it to the context's content stream and starts a new
 * buffer. In table mode, the columns chosen for the first item are kept in state.Target and reused
 * for every later item.
 */
using System;
using System.Collections;
using MelmeTro;
namespace Ciphers
{
    sealed class FeedListWriter : IFeedHandler, IMetadataHandler
    {
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct StateHolder
        {
            internal PpmdModel model;
        }

        /// <summary>
        /// The writer's running state: items written, the order, the output, the header names and
        /// the header line.
        /// </summary>
        internal struct PacketInfo
        {
            /// <summary>
            /// Items processed so far; the value 1 marks the first item, the only one whose header
            /// line is written.
            /// </summary>
            internal int Count;
            /// <summary>
            /// 0 selects the list layout; ApplyOptions sets 1 for the table layout.
            /// </summary>
            internal int Order;
            internal TextBuilder Source;
            /// <summary>
            /// Attribute names chosen as table columns on the first table item; null until then.
            /// </summary>
            internal ObjectList Target;
            internal string Value;
        }

        /// <summary>
        /// Column width in characters, 20 by default; when a width option is given, anything below
        /// 10 is raised to 10.
        /// </summary>
        private int limit;
        /// <summary>
        /// Columns added while choosing table columns; zero after the filtered pass triggers the
        /// fallback that keeps every attribute.
        /// </summary>
        private int itemCount;
        /// <summary>
        /// Output text for the current item, reset at the start of each ProcessItem.
        /// </summary>
        private string rows;
        private PacketInfo state;
        private void build_feed_attributes(AnnotationSource i)
        {
            System.Collections.ArrayList o = i.fB(null, false);
            System.String[] sn = new string[((ObjectList)o).GetCount()];
            for (int ag = 0; ag < ((ObjectList)o).GetCount(); ag++)
            {
                sn[ag] = (string)((ObjectList)o).ItemAt(ag);
            }

            // Sorting makes the output order independent of the order the item returns its
            // attribute names.
            System.Array.Sort<string>(sn);
            if (state.Order == 0)
            {
                // List mode writes a heading per item, then one line per attribute; names for
                // which ParseRoute returns null are skipped.
                rows = rows + "\n  ##### Item " + state.Count + "#####\n";
                // Output attributes in sorted order
                for (int ag = 0; ag < sn.Length; ag++)
                {
                    string fe = sn[ag];
                    ParseState jo = (ParseState)StringUtil.ParseRoute(fe);
                    if (System.Object.ReferenceEquals(jo, null))
                    {
                        continue;
                    }

                    // With limit 20, an attribute "rss:title" holding "Hi" yields "rss:title"
                    // left-aligned in 20 characters, followed by " : Hi".
                    rows = rows + "\n" + format_name(fe) + " : " + format_value(i.fW(fe, true));
                }
            }
            else
            {
                // First table item: choose the columns. Names that do not parse, and names whose
                // parsed Source is "rss", are left out; the header shows the parsed Owner rather
                // than the full name. Cell values also pass through format_name, so each cell is
                // cut or padded to limit.
                if (state.Target == null)
                {
                    state.Target = new ObjectList();
                    for (int ag = 0; ag < sn.Length; ag++)
                    {
                        string fe = sn[ag];
                        ParseState jo = (ParseState)StringUtil.ParseRoute(fe);
                        if (System.Object.ReferenceEquals(jo, null) || (jo.Source != null && string.Equals(jo.Source, "rss")))
                        {
                            continue;
                        }

                        state.Target.Add(fe);
                        state.Value = state.Value + format_name(jo.Owner);
                        rows = rows + format_name(format_value(i.fW(fe, true)));
                        itemCount++;
                    }

                    // If the filter left no columns, every attribute becomes a column, with the
                    // raw name as header when ParseRoute returns null.
                    if (itemCount == 0)
                    {
                        for (int ag = 0; ag < sn.Length; ag++)
                        {
                            string fe = sn[ag];
                            ParseState jo = (ParseState)StringUtil.ParseRoute(fe);
                            state.Target.Add(fe);
                            state.Value = state.Value + format_name(System.Object.ReferenceEquals(jo, null) ? fe : jo.Owner);
                            rows = rows + format_name(format_value(i.fW(fe, true)));
                            itemCount++;
                        }
                    }
                }
                else
                {
                    // Later items reuse the first item's columns in the same order; attributes
                    // that were not chosen as columns then are not written.
                    for (int ag = 0; ag < state.Target.GetCount(); ag++)
                    {
                        System.String fe = (System.String)state.Target.ItemAt(ag);
                        rows += format_name(format_value(i.fW(fe, true)));
                    }
                }
            }
        }

        public void ProcessItem(FeedContext smi, AnnotationSource i)
        {
            // Per-item buffers are reset here. state.Value is only appended for the first item, so
            // the header line appears once.
            itemCount = 0;
            state.Count = state.Count + 1;
            state.Value = "";
            rows = "";
            build_feed_attributes(i);
            if (state.Count == 1)
            {
                state.Source.AppendString(state.Value + "\n");
            }

            state.Source.AppendString(rows + "\n");
            finish_item(smi);
        }

        public void Finish(FeedContext smi)
        {
            finish_item(smi);
        }

        private void finish_item(FeedContext smi)
        {
            try
            {
                // The whole buffer is encoded and written only when the context has a content
                // stream. The buffer is replaced either way, so text passed here is not handed
                // over again by a later Finish. Any failure is rethrown as a MIRORELException
                // carrying the original message.
                byte[] bytes = Asn1Codec.PemEncodingHelper.EncodeWithSpecialCharset(state.Source.ToString());
                if (!(smi.Content == null))
                {
                    smi.Content.Write(bytes);
                    smi.Content.Finish();
                }

                state.Source = new TextBuilder();
            }
            catch (System.Exception e)
            {
                throw new MelmeTro.MIRORELException("mirorel:console_repsonse", "Unable to write to the console.The write failed because of the following error." + CodecException.GetMessage((System.Exception)e));
            }
        }

        /// <summary>
        /// A single value is returned unchanged. Several values are joined with commas after each
        /// is passed through StripChars with ',' and '/'. A null list gives an empty string; for
        /// example, values a and b give "a,b" when StripChars leaves them as they are.
        /// </summary>
        private string format_value(ObjectList values)
        {
            string newValue = "";
            if (values != null)
            {
                if (values.GetCount() == 1)
                {
                    newValue = (String)values.ItemAt(0);
                }
                else
                {
                    for (int index = 0; index < values.GetCount(); index++)
                    {
                        if (index != 0)
                        {
                            newValue = newValue + ',';
                        }

                        newValue = newValue + StringUtil.StripChars((String)values.ItemAt(index), new char[] { ',' }, '/');
                    }
                }
            }

            return newValue;
        }

        /// <summary>
        /// Names longer than limit-1 are cut to limit-6 characters plus " ...", then padded to
        /// limit with String.Format. Padding is left-aligned in list mode ({0,-20}) and
        /// right-aligned in table mode ({0,20}). With limit 20, a 25-character name becomes its
        /// first 14 characters plus " ..." (18 characters), padded to 20; a 19-character name is
        /// kept whole.
        /// </summary>
        private string format_name(string name)
        {
            if (name.Length > limit - 1)
            {
                name = ByteConverter.Substring(name, 0, limit - 6) + " ...";
            }

            System.String format = "{0,";
            if (state.Order == 0)
            {
                format = format + "-";
            }

            format += limit + "}";
            // Pad string to a specific length
            String output = String.Format(format, name);
            return output;
        }

        /// <summary>
        /// Errors are not written into the text output; the exception goes back to the caller.
        /// </summary>
        public void Rethrow(FeedContext rs, MelmeTro.MIRORELException e)
        {
            throw e;
        }

        /// <summary>
        /// ColumnWidth is parsed as an integer, and a result of zero keeps the current limit. Any
        /// given value ends at 10 or more: "5" gives 10 and "30" gives 30.
        /// </summary>
        public void ApplyOptions(FeedContext smi)
        {
            if (smi.OutputOptions.TableFormat)
            {
                state.Order = 1;
            }

            System.Object of = smi.OutputOptions.ColumnWidth;
            // We have to set limit Before we get to item output
            if ((string)of != null)
            {
                int parsed = StringUtil.ParseIntOrZero(of as String);
                if (parsed != 0)
                {
                    this.limit = parsed;
                }

                if (this.limit < 10)
                {
                    this.limit = 10;
                }
            }
        }

        /// <summary>
        /// Starts in list mode with width 20, no columns and an empty output buffer.
        /// </summary>
        public FeedListWriter()
        {
            this.limit = 20;
            state.Order = 0;
            itemCount = 0;
            state.Target = null;
            state.Source = new TextBuilder();
            state.Count = 0;
            state.Value = "";
            rows = "";
        }
        /// <summary>
        /// The interface members forward to the public methods, so SetResponseHeaders must reach
        /// ApplyOptions before the first WriteEntry formats anything.
        /// </summary>
        void IMetadataHandler.WriteEntry(FeedContext context, AnnotationSource item)
        {
            ProcessItem(context, item);
        }

        void IFeedHandler.SetResponseHeaders(FeedContext context)
        {
            ApplyOptions(context);
        }

        void IFeedHandler.WriteError(FeedContext context, MelmeTro.MIRORELException exception)
        {
            Rethrow(context, exception);
        }

        void IFeedHandler.CompleteWriting(FeedContext context)
        {
            Finish(context);
        }
    }
}

using System;

namespace SqlFunctions {
    internal class JsonResponseWriter : FeedWriterBase, ISchemaApplier {
        #region Private Properties
        //A string buffer for accumulating output to write to a stream.
        protected internal TextBuilder Output = new TextBuilder();
        //When iterating through multiple rows this prefix text is added between the rows.
        private String _prefix = "";
        #endregion

        //Appends the columns of an item to the stream.
        private void WriteColumns(AttributeItem _table) {

            //Get each column name.
            ObjectList _cols = _table.ResolveAttrValues(null, false);

            //Sort the columns.
            if (_cols.GetCount() > 0) {
                _cols.Sort();
            }

            //Whether a column has been written already.
            bool _written = false;
            for (int _i = 0; _i < _cols.GetCount(); _i++) {

                //Get the name.
                string _col = (string)_cols.GetAt(_i);
                ParseState _n = StringHelpers2.ParseUri(_col);

                //Skip the column if it is in the rss namespace when excluding it.
                if (_n != null && (_n.Key == null || !_n.Key.Equals("rss") || !this._excludeRss)) {

                    //Check for comma.
                    if (_written) {
                        this.Output.Append(",");
                    }
                    _written = true;

                    //Write the column name.
                    this.Output.Append("\"" + this.EscapeJson(_col) + "\":");

                    //Determine if there are multiple values.
                    ObjectList _records = _table.FindValues(_col, true);

                    //Check for a single value.
                    if (_records.GetCount() == 1) {

                        //It is just one value.
                        this.Output.Append("\"" + this.EscapeJson((string)_records.GetAt(0)) + "\"");
                    } else {

                        //Multiple values.
                        this.Output.Append("[");
                        for (int _j = 0; _j < _records.GetCount(); _j++) {

                            //Check for comma.
                            if (_j != 0) {
                                this.Output.Append(",");
                            }

                            //Write the value.
                            this.Output.Append("\"" + this.EscapeJson((string)_records.GetAt(_j)) + "\"");
                        }
                        this.Output.Append("]");
                    }
                }
            }
            return;
        }


        //Writes an item.
        public virtual void ApplySchema(RequestContext _context, AttributeItem _currow) {

            //Write the text for the row.
            this.Output.Append(_prefix + "{");

            //Write the column names.
            this.WriteColumns(_currow);

            //Close the json.
            this.Output.Append("}");

            //Add the ',' between each row.
            this._prefix = ",\n";
            this.SendResponse(_context);
        }

        //Closes an iterator.
        public virtual void OnEnd(RequestContext _context) {

            //Close the json.
            if (StringHelpers2.ContainsTrace("addparen", _context.response)) {
                this.Output.Append("]})");
            } else {
                this.Output.Append("]}");
            }

            //Write to the stream.
            this.SendResponse(_context);
        }

        //Writes a buffer to a stream
        protected internal void SendResponse(RequestContext _context) {
            try {

                //Write the buffer to the output stream.
                byte[] _bytes = ByteConverter.ToUtf8Bytes(this.Output.ToString());
                if (!(_context.outputStream == null)) {
                    _context.outputStream.Write(_bytes);
                    _context.outputStream.Flush();
                }

                //Reset the buffer.
                Output.SetLength(0);
            } catch (Exception _e) {
                throw new NamedException("mirorel:json_repsonse", "Unable to write JSON to the response." + "The write failed because of the following error." + ErrorFormatter.Format(_e));
            }
        }

        //Write an error response
        public virtual void OnError(RequestContext _context, NamedException _e) {

            //Write the open.
            this.Output.Append(_prefix + "{");
            this.Output.Append("\"" + this.EscapeJson("mirorel:ecode") + "\":\"" + this.EscapeJson(_e.GetCategory()) + "\",");
            this.Output.Append("\"" + this.EscapeJson("mirorel:emessage") + "\":\"" + this.EscapeJson(_e.GetMessage()) + "\"");

            //Check for details.
            if (!StringHelpers2.IsNullOrEmpty(_e.GetFullMessage())) {
                this.Output.Append(",\"" + this.EscapeJson("mirorel:edetails") + "\":\"" + this.EscapeJson(_e.GetFullMessage()) + "\"");
            }
            this.Output.Append("}");

            //Write the buffer.
            SendResponse(_context);
        }


        protected internal string EscapeJson(string _value) {

            //Check for an empty value.
            if (_value == null || _value.Length <= 0) {
                return "";
            }

            //Create a string buffer.
            char _str = '\0';
            char _prev = '\0';
            TextBuilder _json = new TextBuilder();
            for (int _i = 0; _i < _value.Length; _i++) {

                //Stick the character into the buffer.
                _prev = _str;
                _str = _value[_i];
                switch (_str) {
                    case '"':
                    case '\\': {

                            //Escape the quote character.
                            _json.Append('\\').Append(_str);
                            break;
                        }
                    case '/': {

                            //Stick the escape char
                            if (_prev == '<') {
                                _json.Append('\\');
                            }
                            _json.Append(_str);
                            break;
                        }
                    case '\b': {

                            //Write the character to the Json buffer.
                            _json.Append("\\b");
                            break;
                        }
                    case '\t': {

                            //Write the character to the Json buffer.
                            _json.Append("\\t");
                            break;
                        }
                    case '\n': {

                            //Write the character to the Json buffer.
                            _json.Append("\\n");
                            break;
                        }
                    case '\f': {

                            //Write the character to the Json buffer.
                            _json.Append("\\f");
                            break;
                        }
                    case '\r': {

                            //Write the character to the Json buffer.
                            _json.Append("\\r");
                            break;
                        }
                    default: {

                            //Check to determine if we have to write an escape.
                            if (_str < ' ' || (_str >= 0x80 && _str < 0xa0) || (_str >= 0x2000 && _str < 0x2100)) {

                                //Write it to the stream.
                                string _hex = "000" + StringHelpers2.BytesToString(ByteConverter.IntToBytes((int)_str, 4));
                                _json.Append("\\u" + StringUtil.Substring(_hex, _hex.Length - 4));
                            } else {

                                //Write the character to the Json buffer.
                                _json.Append(_str);
                            }
                            break;
                        }
                }
            }

            //Build the string from the buffer.
            string _str2 = _json.ToString();
            return _str2;
        }

        //Writes the response opening.
        public virtual void OnBegin(RequestContext _context) {

            //Determine if we need to leave out the rss columns.
            if (StringHelpers2.ContainsTrace("ex_non_rss", _context.response)) {
                this._excludeRss = true;
            }

            //Set the file name.
            string filename = "melmetro.json";

            //Set it to the rss:title if it exists.
            AttributeItem _schema = _context.GetInputAt();
            string _title = _schema.GetAttrValue("rss:title");
            if (!(_title == null)) {
                filename = _title + ".json";
            }

            //Set the content header.
            if (!(_context.GetItem("") == null)) {
                _context.GetItem("").SetAttr("Content-Disposition", "attachment; filename=" + filename);
            }

            //Add a header for the padding paren is necessary.
            if (StringHelpers2.ContainsTrace("addparen", _context.response)) {
                this.Output.Append("({\"items\":[");
            } else {
                this.Output.Append("{\"items\":[");
            }
            return;
        }

        //Whether to leave out columns in the rss namespace.
        private bool _excludeRss = false;
    }
}

/*
 * Turns the attributes and print children of a mirorel:info source node into an OperationInfo, all
 * during construction. The constructor sorts each attribute into a fixed slot and rejects unknown
 * names. It then builds a mirorel:info markup string from those slots, any extra "other"
 * attributes and the content of PrintTagHandler descendants, and loads it into the OperationInfo
 * kept in the pending request. Executing the element later only notifies the request context, and
 * compiling it emits only comments, so the real work happens once, up front.
 */
namespace Asn1Codec
{
    internal sealed class InfoKeywordExecutor : ElementBase
    {
        void ElementBase.Execute(RequestContext c) { this.Complete(c); }
        void ElementBase.Compile(CodeBuilder builder) { this.Execute(builder); }
        /// <summary>
        /// Holds the source node as Handler and the built OperationInfo as Sink; GetResult and
        /// SetResult read and replace Sink.
        /// </summary>
        private SchemaDataAccess.PendingRequest pending;

        public InfoKeywordExecutor(PathNode2 node)
        {
            pending = new SchemaDataAccess.PendingRequest();
            pending.Handler = node;

            string @desc = "";
            string @keywords = "";
            string @title = "";
            // These defaults apply when an attribute is absent; every string slot except treatas
            // starts empty and is still written out as an empty attribute.
            string @treatas = "list";
            string @url = "";
            string @properties = "";
            // Three states: -1 means no validate attribute was given, 1 means its value compared
            // equal to "true", and 0 means any other value.
            int @validate = -1;
            string @compileoptions = "";
            string @connection = "";
            string @restrictuser = "";
            string @restrictrole = "";

            // Collects attributes whose kind is "other", keyed by "other:" plus the attribute
            // name, so they come out as prefixed attributes on the element.
            TypedHashtable<string, string> @others = new();
            SessionHelper.CreateKeyword(pending.Handler.GetParent());
            ArrayListEnumerator extensions2 = pending.Handler.conditions.CreateCursor();
            while (extensions2.HasNext())
            {
                // The branches below are tried in order and the first match wins, so a name that
                // passes an earlier test never reaches a later one.
                SettingEntry ext = (SettingEntry)extensions2.Next();
                string extName = ext.GetKey();
                object extValue = ext.GetValue();

                // desc, title and url pass the raw name to HasPrefix, prop passes GetPathPart of
                // the name to HasPrefix, and the rest compare GetPathPart of the name with
                // StringsEqual.
                if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(extName, "desc", 207, 231))
                {
                    @desc = extValue as string;
                }
                else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(extName, "title", 1000, 960))
                {
                    @title = extValue as string;
                }
                else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(extName, "url", 495, 455))
                {
                    @url = extValue as string;
                }
                else if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(extName, 915, 932), "treatas", 622, 531))
                {
                    @treatas = extValue as string;
                }
                else if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(extName, 174, 153), "keywords", 115, 14))
                {
                    @keywords = extValue as string;
                }
                else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(extName, 458, 509), "prop", 748, 708))
                {
                    @properties = extValue as string;
                }
                else if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(extName, 436, 387), "validate", 6, 123))
                {
                    // Example: validate="true" gives 1, while validate="no" gives 0, which is
                    // later written back as validate="false".
                    @validate = MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(extValue as string, 19, 36), "true", 287, 354) ? 1 : 0;
                }
                else if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(extName, 696, 655), "compileoptions", 388, 505))
                {
                    @compileoptions = extValue as string;
                }
                else if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(extName, 261, 306), "connection", 606, 547))
                {
                    @connection = extValue as string;
                }
                else if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(extName, 434, 389), "restrictuser", 261, 376))
                {
                    @restrictuser = extValue as string;
                }
                else if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(extName, 939, 924), "restrictrole", 952, 965))
                {
                    @restrictrole = extValue as string;
                }
                else if (MelmeTro.unauth_rst.StringsEqual<string, string>(ext.GetOperatingSystemMajor(), "other", 359, 282))
                {
                    // This is a hard cast, unlike the "as string" used in the other branches, so a
                    // non-string value throws InvalidCastException here.
                    @others.Put("other:" + extName, (string)extValue);
                }
                else
                {
                    // Any attribute that no branch matches stops construction with a syntax error
                    // pointing at this node.
                    throw new SourceSyntaxException("mirorel:info", "Attribute " + extName + " is not recognized by Info keyword.", pending.Handler);
                }
            }

            try
            {
                TextBuilder cs = new TextBuilder();
                // Values are escaped, so a value containing a quote or angle bracket keeps the
                // markup built here well formed.
                _ = cs.Append("<mirorel:info description=\"").Append(Utilities2.XmlEscape(@desc));
                // Each segment starts by closing the previous attribute's quote, so a value is
                // terminated only when the next attribute is appended, or by the line after the
                // loop below.
                _ = cs.Append("\" keywords=\"").Append(Utilities2.XmlEscape(@keywords));
                _ = cs.Append("\" title=\"").Append(Utilities2.XmlEscape(@title));
                _ = cs.Append("\" treatas=\"").Append(Utilities2.XmlEscape(@treatas));
                _ = cs.Append("\" url=\"").Append(Utilities2.XmlEscape(@url));
                _ = cs.Append("\" properties=\"").Append(Utilities2.XmlEscape(@properties));
                _ = cs.Append("\" compileoptions=\"").Append(Utilities2.XmlEscape(@compileoptions));
                _ = cs.Append("\" connection=\"").Append(Utilities2.XmlEscape(@connection));
                _ = cs.Append("\" restrictuser=\"").Append(Utilities2.XmlEscape(@restrictuser));
                _ = cs.Append("\" restrictrole=\"").Append(Utilities2.XmlEscape(@restrictrole));

                ArrayListEnumerator it = others.GetKeyList();
                while (it.HasNext())
                {
                    string attr = (string)it.Next();
                    // The attribute name is appended as it is; only the value goes through
                    // XmlEscape.
                    _ = cs.Append("\" " + attr + "=\"").Append(Utilities2.XmlEscape(others.Get2(attr)));
                }


                // Closes the quote of the last attribute written, whether that was restrictrole or
                // an "other" entry.
                _ = cs.Append("\" ");
                // When validate is -1, the attribute is left out entirely rather than written
                // empty.
                if (validate != -1)
                {
                    _ = cs.Append("validate=\"").Append(validate == 1 ? "true" : "false").Append("\" ");
                }

                _ = cs.Append(">");
                // Only descendants whose tag is a PrintTagHandler contribute, and their content
                // becomes the element's body in descendant order.
                System.Collections.ArrayList children = pending.Handler.GetDescendants();
                // The cast through object lets the returned ArrayList be used as an ObjectStack2
                // for its cursor. It succeeds only when the instance really is one.
                ArrayListEnumerator iterator = ((ObjectStack2)(object)children).CreateCursor();
                while (iterator.HasNext())
                {
                    PathNode2 child = (PathNode2)iterator.Next();
                    if (child.tag is PrintTagHandler)
                    {
                        PrintTagHandler sql = child.tag as PrintTagHandler;
                        // The flag is set before GetContent, so the handler is already marked to
                        // print to the feed when its content is read.
                        sql.printToFeed = true;
                        _ = cs.Append(PrintTagHandler.GetContent(sql, null));
                    }
                }

                _ = cs.Append("</mirorel:info>");
                // The result is named after the file-name part of the owner's XML declaration and
                // is then parsed from the markup built above.
                pending.Sink = new OperationInfo(Utilities2.GetFileNameOnly(pending.Handler.owner.xmlDeclaration));
                pending.Sink.LoadFromString(cs.ToString());
            }
            catch (MelmeTro.MIRORELException re)
            {
                // Errors from building or loading the markup are rethrown as syntax errors tied to
                // this node. The unknown-attribute error above is thrown outside this try.
                throw new SourceSyntaxException("mirorel:info", re.GetMessage(), pending.Handler);
            }
        }

        /// <summary>
        /// Reached through ElementBase.Execute. It notifies the context and sets its depth from the
        /// node's flags, and does nothing more because the result was built in the constructor.
        /// </summary>
        public void Complete(RequestContext c)
        {
            c.NotifyExecutor();
            c.SetDepth(pending.Handler.flags);
        }

        public OperationInfo GetResult()
        {
            return pending.Sink;
        }

        public void SetResult(OperationInfo pup)
        {
            pending.Sink = pup;
        }

        public void Execute(CodeBuilder this2)
        {
            // Only the default code builder is supported; any other builder reports mirorel:info as
            // unsupported.
            if (this2 is DefaultCodeBuilder)
            {
                EmitInfo(this2 as DefaultCodeBuilder);
            }
            else
            {
                this2.ThrowUnsupported("mirorel:info");
            }
        }

        /// <summary>
        /// Emits only comments: one for the node when present, then a fixed note, since there is no
        /// runtime work to generate.
        /// </summary>
        private void EmitInfo(DefaultCodeBuilder this2)
        {
            if (pending.Handler is not null)
            {
                this2.WriteCommentFor(pending.Handler).NewLine();
            }

            this2.WriteComment("There is nothing to be done when Info Executes").NewLine();
        }
    }
}

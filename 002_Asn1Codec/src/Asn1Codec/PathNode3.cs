namespace Asn1Codec
{
    using System;
    using System.Collections;

    /// <summary>
    /// A node of a named path tree.
    /// </summary>
    internal sealed class PathNode3 : ProtocolBase
    {
        /// <summary>
        /// The first child
        /// </summary>
        private PathNode3 firstChild;

        /// <summary>
        /// The last child
        /// </summary>
        private PathNode3 lastChild;

        /// <summary>
        /// The text
        /// </summary>
        internal TextBuilder Text;

        /// <summary>
        /// The index position
        /// </summary>
        internal int Depth;

        /// <summary>
        /// The tag
        /// </summary>
        internal int Tag2;

        /// <summary>
        /// The position
        /// </summary>
        internal int position;

        /// <summary>
        /// The counter
        /// </summary>
        private ProviderLimits.ValueHolder counter;

        /* Constructors */
        public PathNode3()
        {
            // A new node has no name, no children and a Rows value of zero.
            this.counter = new ProviderLimits.ValueHolder();
            this.Text = new TextBuilder();
            base.Columns = 0;
            base.DelimiterText = string.Empty;
            base.Rows = 0;
            int num = 0;
            this.counter.Value = num;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PathNode3"/> class.
        /// </summary>
        /// <param name="paret">The paret.</param>
        /// <param name="index">The index.</param>
        public PathNode3(PathNode3 paret, int index) : this(paret, string.Empty, index)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PathNode3"/> class.
        /// </summary>
        /// <param name="paret">The paret.</param>
        /// <param name="name">The name.</param>
        /// <param name="_index">The index</param>
        public PathNode3(PathNode3 paret, string name, int _index)
        {
            this.counter = new ProviderLimits.ValueHolder();
            this.Text = new TextBuilder();
            base.Columns = 0;
            base.DelimiterText = string.Empty;
            base.Rows = 0;
            int num = 0;
            this.counter.Value = num;
            // The name goes in DelimiterText and the parent in ReadChannel; both Depth and
            // position start from the index given.
            base.DelimiterText = name;
            base.ReadChannel = paret;
            this.Depth = _index;
            this.position = _index;
        }

        /* Extra Methods */
        /// <summary>
        /// Gets the counter.
        /// </summary>
        /// <returns>System.Int32.</returns>
        public int GetCounter()
        {
            return this.counter.Value;
        }

        /// <summary>
        /// Sets the counter.
        /// </summary>
        /// <param name="_id">The counter value.</param>
        public void SetCounter(int _id)
        {
            PathNode3 x = this;
            int value = _id;
            // This changes the value inside the holder, so any clone that shares the holder sees
            // the change.
            x.counter.Value = value;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <returns>System.String.</returns>
        public string GetName()
        {
            return base.DelimiterText;
        }

        /// <summary>
        /// Sets the name.
        /// </summary>
        /// <param name="_name">The name.</param>
        public void SetName(string _name)
        {
            base.DelimiterText = _name;
        }

        /// <summary>
        /// Gets the path segment of this node: its name, or its index in brackets when it has no name.
        /// </summary>
        /// <returns>System.String.</returns>
        private string GetPathSegment()
        {
            object obj;
            if (ValueHelper.MeasureStringLength<string>(base.DelimiterText, 688, 677) > 0)
            {
                obj = base.DelimiterText;
            }
            else
            {
                // An unnamed node is shown by its Rows value in brackets, for example "[3]".
                obj = MessageFormatter2.r<object, object, object>("[", base.Rows, "]", 'Τ', 'έ');
            }

            return obj as string;
        }

        /// <summary>
        /// Gets the path.
        /// </summary>
        /// <param name="recurse">if set to <c>true</c>, the OData style path is returned.</param>
        /// <returns>System.String.</returns>
        public string GetPath(bool recurse)
        {
            string result;
            if (recurse)
            {
                result = this.GetODataPath();
            }
            else
            {
                result = this.GetFullPath();
            }

            return result;
        }

        /// <summary>
        /// Gets the path.
        /// </summary>
        /// <returns>System.String.</returns>
        public string GetFullPath()
        {
            var obj = string.Empty;
            if (base.ReadChannel != null)
            {
                obj = base.ReadChannel.GetFullPath();
            }

            // The path is built from the root down, with each level prefixed by "/". Example: root
            // "a" with child "b" gives "/a/b".
            object result = MessageFormatter.y<string, string, string>(obj, "/", this.GetPathSegment(), 'ω', 997);
            return (string)result;
        }

        /// <summary>
        /// Gets the OData style path segment of this node.
        /// </summary>
        /// <returns>System.String.</returns>
        private string GetODataSegment()
        {
            object obj;
            if (ValueHelper.MeasureStringLength<string>(base.DelimiterText, 710, 723) > 0)
            {
                // A node named "json" becomes the "$" root marker in the OData path.
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(base.DelimiterText, "json", 993, 924))
                {
                    obj = "$";
                }
                else
                {
                    // Named nodes use bracket-quoted form, for example "['items']".
                    obj = MessageFormatter.y<string, string, string>("['", base.DelimiterText, "']", 'ĵ', 281);
                }
            }
            else
            {
                obj = "[" + base.Rows + "]";
            }

            return (string)obj;
        }

        /// <summary>
        /// Gets the OData style path.
        /// </summary>
        /// <returns>System.String.</returns>
        public string GetODataPath()
        {
            object obj = string.Empty;
            if (base.ReadChannel != null)
            {
                obj = base.ReadChannel.GetODataPath();
            }

            return MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>((string)obj, this.GetODataSegment(), 243, 'Ê');
        }

        /// <summary>
        /// Gets the number of children.
        /// </summary>
        /// <returns>System.Int32.</returns>
        public int GetChildCount()
        {
            return base.Columns;
        }

        /// <summary>
        /// Gets the first child.
        /// </summary>
        /// <returns>PathNode3.</returns>
        public PathNode3 GetFirstChild()
        {
            return this.firstChild;
        }

        /// <summary>
        /// Gets the last child.
        /// </summary>
        /// <returns>PathNode3.</returns>
        public PathNode3 GetLastChild()
        {
            return this.lastChild;
        }

        /// <summary>
        /// Gets the next sibling.
        /// </summary>
        /// <returns>PathNode3.</returns>
        public PathNode3 GetNextSibling()
        {
            return (PathNode3)base.ControlChannel;
        }

        /// <summary>
        /// Gets the previous sibling
        /// </summary>
        /// <returns>PathNode3.</returns>
        public PathNode3 GetPreviousSibling()
        {
            return (PathNode3)base.WriteChannel;
        }

        /// <summary>
        /// Gets the parent.
        /// </summary>
        /// <returns>PathNode3.</returns>
        public PathNode3 GetFrameworkName()
        {
            return base.ReadChannel;
        }

        /// <summary>
        /// Gets the number of children.
        /// </summary>
        /// <returns>System.Int32.</returns>
        public int ChildCount()
        {
            return base.Columns;
        }

        /// <summary>
        /// Returns a list holding a copy of each child with its name, index and text.
        /// </summary>
        /// <returns></returns>
        public ObjectStack2 GetDotNetVersionLabel()
        {
            var list = new ObjectStack2(base.Columns);
            for (PathNode3 child = this.firstChild; child != null; child = child.ControlChannel)
            {
                // Each copy has no parent and no siblings, and keeps only the name, Depth and
                // text; the children of the child are not copied.
                var copy = new PathNode3(null, child.DelimiterText, child.Depth);
                copy.SetText(child.GetText());
                EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(list, copy, 121, 'o');
            }

            return list;
        }

        /// <summary>
        /// Gets the number of children of the parent.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public int GetParentChildCount(string name)
        {
            // The name argument is not used; the result is the parent's child count, or 0 for a
            // root.
            int result = 0;
            if (base.ReadChannel != null)
            {
                result = base.ReadChannel.Columns;
            }

            return result;
        }

        /// <summary>
        /// Finds the specified child.
        /// </summary>
        /// <param name="name">The slash separated path.</param>
        /// <returns>PathNode3.</returns>
        public PathNode3 FindByPath(string name)
        {
            return this.FindNode(new Tokenizer(name, "/"));
        }

        /// <summary>
        /// Finds the specified child.
        /// </summary>
        /// <param name="names">The names.</param>
        /// <returns>PathNode3.</returns>
        public PathNode3 FindNode(Tokenizer names)
        {
            return this.ResolvePath(names, false, false);
        }

        /// <summary>
        /// Finds the specified child.
        /// </summary>
        /// <param name="names">The names.</param>
        /// <param name="multi">if set to <c>true</c> [multi].</param>
        /// <returns>PathNode3.</returns>
        public PathNode3 ResolveNode(Tokenizer names, bool multi)
        {
            return this.ResolvePath(names, multi, false);
        }

        /// <summary>
        /// Finds the specified child.
        /// </summary>
        /// <param name="names">The names.</param>
        /// <param name="multi">if set to <c>true</c> [multi].</param>
        /// <param name="forceadd">Counts the index one higher, for a node that is about to be added.</param>
        /// <returns>PathNode3.</returns>
        public PathNode3 ResolvePath(Tokenizer names, bool multi, bool forceadd)
        {
            PathNode3 node = null;
            string name = names.ReadToken();
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, ".", 628, 521))
            {
                node = this;
            }
            else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "..", 482, 415))
            {
                node = base.ReadChannel;
            }
            else
            {
                int start = 0;
                int end = 0;
                string filter = string.Empty;
                if ((start = ResponseState.FindCharIndex<string>(name, '[', '¿', '\u0083')) > -1)
                {
                    end = OperationDispatcher.FindCharIndex<string>(name, ']', start, 'ɥ', 586);
                    filter = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(ByteConverter.Substring(name, start + 1, end), 872, '\u030A');
                    name = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(ByteConverter.Substring(name, 0, start), 495, 'ƍ');
                }

                if (ValueHelper.MeasureStringLength<string>(filter, 404, 385) > 0 && this.firstChild != null)
                {
                    // A numeric filter is a 1-based position among the children whose name
                    // matches; with forceadd it is counted one higher. Example: "item[2]" selects
                    // the second child named "item", and with forceadd the third.
                    if (IsDigits(filter))
                    {
                        int index = ParseDigits(filter);
                        if (forceadd)
                        {
                            index++;
                        }

                        // The range check compares against the total child count, not the count of
                        // matching children, so an index past the matches still passes here and
                        // the walk can end on null.
                        if (index < 1 || index > base.Columns)
                        {
                            return null;
                        }

                        if (!multi)
                        {
                            node = this.firstChild;
                            while (node != null)
                            {
                                if (node.MatchesName(name))
                                {
                                    index--;
                                }

                                if (index == 0)
                                {
                                    break;
                                }

                                node = node.ControlChannel;
                            }

                            // The node's Rows is set to the position written in the path, so
                            // GetPathSegment and GetODataSegment print that position for an
                            // unnamed node.
                            if (node != null)
                            {
                                node.Rows = ParseDigits(filter);
                            }
                        }
                        else if (index != 1)
                        {
                            return null;
                        }
                    }
                    else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(filter, "last()", 771, 811))
                    {
                        // "last()" selects the last matching child, and "last()-N" the Nth
                        // matching child counting back from it. Example: with three matching
                        // children, "last()-1" picks the middle one.
                        int offset = 0;
                        int dash;
                        if ((dash = ResponseState.FindCharIndex<string>(filter, '-', 'ɘ', 'ɤ')) > -1)
                        {
                            string number = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(ByteConverter.SubstringFrom(filter, dash + 1), 326, 'Ĥ');
                            // Anything after the dash that is not all digits makes the whole path
                            // fail.
                            if (!IsDigits(number))
                            {
                                return null;
                            }

                            offset = ParseDigits(number);
                        }

                        node = this.lastChild;
                        // The recorded position is the parent's child count minus the offset,
                        // counted over all children, not just the matching ones. Example: five
                        // children and "last()-2" give 3.
                        int rowIndex = node.ReadChannel.Columns - offset;
                        while (node != null)
                        {
                            if (node.MatchesName(name))
                            {
                                if (offset == 0)
                                {
                                    break;
                                }

                                offset--;
                            }

                            node = node.WriteChannel;
                        }

                        if (node != null)
                        {
                            node.Rows = rowIndex;
                        }
                    }
                    else
                    {
                        // A filter that is neither digits nor a "last()" form selects nothing.
                        return null;
                    }
                }
                else if (!multi)
                {
                    node = this.firstChild;
                    while (node != null && !node.MatchesName(name))
                    {
                        node = node.ControlChannel;
                    }
                }
            }

            // In multi mode a name matching this node itself overrides any child found above.
            if (multi && this.MatchesName(name))
            {
                node = this;
            }

            // Only the first step honours multi; every later step resolves children normally,
            // while forceadd is passed down to every step.
            if (names.HasMoreTokens() && node != null)
            {
                return node.ResolvePath(names, false, forceadd);
            }

            return node;
        }

        /// <summary>
        /// Finds the node selected by the path enumerator.
        /// </summary>
        /// <param name="qg_selector">The path enumerator.</param>
        /// <returns>PathNode3.</returns>
        public PathNode3 Assign(PathEnumerator qg_selector)
        {
            PathNode3 node = null;
            // Unlike ResolvePath, "@" and "$" stand for the current node, and ".." ends the lookup
            // with null.
            string name = qg_selector.NextValue();
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "@", 418, 479) || MelmeTro.unauth_rst.StringsEqual<string, string>(name, "$", 386, 511))
            {
                node = this;
            }
            else
            {
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "..", 234, 151))
                {
                    return null;
                }

                int start = 0;
                int end = 0;
                string filter = string.Empty;
                if ((start = StringIndexer.N<string, string>(name, "[", 238, 158)) > -1)
                {
                    end = XmlNamespaceDeclaration.E<string, string>(name, "]", start, 750, 662);
                    filter = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(ByteConverter.Substring(name, start + 1, end), 207, '\u00AD');
                    name = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(ByteConverter.Substring(name, 0, start), 756, 'ʖ');
                }

                if (ValueHelper.MeasureStringLength<string>(filter, 877, 888) > 0 && this.firstChild != null)
                {
                    if (IsDigits(filter))
                    {
                        // Here the numeric filter is 0-based: "item[0]" selects the first child
                        // named "item", and the range check is 0 to child count minus one.
                        int index = ParseDigits(filter);
                        if (index < 0 || index >= base.Columns)
                        {
                            return null;
                        }

                        node = this.firstChild;
                        while (node != null)
                        {
                            if (node.MatchesName(name))
                            {
                                index--;
                            }

                            // The walk stops once the index drops below zero, which is the match
                            // at the requested 0-based position.
                            if (index < 0)
                            {
                                break;
                            }

                            node = node.ControlChannel;
                        }

                        // Rows keeps the 0-based position from the path, unlike ResolvePath, which
                        // keeps the 1-based one.
                        if (node != null)
                        {
                            node.Rows = ParseDigits(filter);
                        }
                    }
                    else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(filter, "last()", 406, 446))
                    {
                        int offset = 0;
                        int dash;
                        if ((dash = StringIndexer.N<string, string>(filter, "-", 331, 315)) > -1)
                        {
                            string number = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(ByteConverter.SubstringFrom(filter, dash + 1), 782, '\u036C');
                            if (!IsDigits(number))
                            {
                                return null;
                            }

                            offset = ParseDigits(number);
                        }

                        node = this.lastChild;
                        // Same count-back rule as ResolvePath: the parent's child count minus the
                        // offset becomes Rows.
                        int rowIndex = node.ReadChannel.Columns - offset;
                        while (node != null)
                        {
                            if (node.MatchesName(name))
                            {
                                if (offset == 0)
                                {
                                    break;
                                }

                                offset--;
                            }

                            node = node.WriteChannel;
                        }

                        if (node != null)
                        {
                            node.Rows = rowIndex;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    node = this.firstChild;
                    while (node != null && !node.MatchesName(name))
                    {
                        node = node.ControlChannel;
                    }
                }
            }

            // Each further path value is resolved against the node found so far; a null node ends
            // the walk.
            if (qg_selector.HasNext() && node != null)
            {
                return node.Assign(qg_selector);
            }

            return node;
        }

        /// <summary>
        /// Determines whether the node matches the specified name.
        /// </summary>
        /// <param name="_string">The name; empty or "*" matches every node.</param>
        /// <returns><c>true</c> if the node matches; otherwise, <c>false</c>.</returns>
        public bool MatchesName(string _string)
        {
            bool result;
            // An empty name or "*" is a wildcard; other names match ignoring case.
            if (ValueHelper.MeasureStringLength<string>(_string, 1013, 992) == 0 || MelmeTro.unauth_rst.StringsEqual<string, string>(_string, "*", 413, 480))
            {
                result = true;
            }
            else
            {
                result = ByteConverter.EqualsOrdinalIgnoreCase(base.DelimiterText, _string);
            }

            return result;
        }

        /// <summary>
        /// Determines whether [is numeric string] [the specified string].
        /// </summary>
        /// <param name="_string">The string.</param>
        /// <returns><c>true</c> if [is numeric string] [the specified string]; otherwise, <c>false</c>.</returns>
        private static bool IsDigits(string _string)
        {
            int num = 0;
            // An empty string counts as digits, so callers check the filter's length before
            // calling.
            while (num < ValueHelper.MeasureStringLength<string>(_string, 19, 6))
            {
                if (!CharClassifier.P(ColumnVisitor.ReadCharAt<string>(_string, num, 'ȍ', 'ɢ'), 'Ã', 176))
                {
                    return false;
                }

                num++;
            }

            return true;
        }

        /// <summary>
        /// Converts a numeric string to a integer.
        /// </summary>
        /// <param name="_string">The string.</param>
        /// <returns>System.Int32.</returns>
        private static int ParseDigits(string _string)
        {
            int num = 0;
            int num2 = 0;
            while (num2 < ValueHelper.MeasureStringLength<string>(_string, 956, 937))
            {
                // Each char is taken as a decimal digit by subtracting '0'; the caller must pass
                // digits only. Large values overflow silently.
                num = num * 10 + (ColumnVisitor.ReadCharAt<string>(_string, num2, 'ċ', 'Ť') - 48);
                num2++;
            }

            return num;
        }

        /// <summary>
        /// Appends the child.
        /// </summary>
        /// <param name="child">The child.</param>
        public void Append(PathNode3 child)
        {
            // Append sets the parent, as InsertAt and Insert do.
            child.ReadChannel = this;
            this.InsertAfter(this.lastChild, child);
        }

        /// <summary>
        /// Inserts a child after the given node, or at the front when there is none.
        /// </summary>
        /// <param name="tail">The node to insert the child after</param>
        /// <param name="child">The child to insert</param>
        private void InsertAfter(PathNode3 tail, PathNode3 child)
        {
            // The count is increased before linking, so it also counts a child added through
            // AddFirst.
            base.Columns++;
            // With no children or no tail the child goes to the front. Append relies on lastChild,
            // so on an empty list it becomes both first and last.
            if (this.firstChild == null || this.lastChild == null || tail == null)
            {
                this.AddFirst(child);
            }
            else
            {
                PathNode3 next = tail.ControlChannel;
                tail.ControlChannel = child;
                child.WriteChannel = tail;
                child.ControlChannel = next;
                // Inserting after the old last child makes the new child the last.
                if (next == null)
                {
                    this.lastChild = child;
                }
                else
                {
                    next.WriteChannel = child;
                }
            }
        }

        /// <summary>
        /// Adds a child in front of all other children.
        /// </summary>
        /// <param name="child"></param>
        private void AddFirst(PathNode3 child)
        {
            // The first child added clears both sibling links so that no stale links carry over
            // from a previous list.
            if (this.firstChild == null)
            {
                this.lastChild = child;
                this.firstChild = child;
                child.ControlChannel = null;
                child.WriteChannel = null;
            }
            else
            {
                child.ControlChannel = this.firstChild;
                child.WriteChannel = null;
                this.firstChild.WriteChannel = child;
                this.firstChild = child;
            }
        }

        /// <summary>
        /// Removes the selected child from the tree
        /// </summary>
        /// <param name="selector">The slash separated path of the child</param>
        public void RemoveByPath(string selector)
        {
            PathNode3 child = this.FindByPath(selector);
            if (child != null)
            {
                this.Unlink(child);
            }
        }

        /// <summary>
        /// Removes a child from the tree.
        /// </summary>
        /// <param name="child">The child to remove</param>
        public void Unlink(PathNode3 child)
        {
            // Only a direct child can be removed; anything else is left unchanged, and the count
            // stays the same.
            if (child.ReadChannel != this)
            {
                return;
            }

            base.Columns--;
            // The removed child keeps its parent and sibling links; only the neighbours and the
            // first and last links are updated.
            PathNode3 previous = child.WriteChannel;
            PathNode3 next = child.ControlChannel;
            if (previous == null)
            {
                this.firstChild = next;
            }
            else
            {
                previous.ControlChannel = next;
            }

            if (next == null)
            {
                this.lastChild = previous;
            }
            else
            {
                next.WriteChannel = previous;
            }
        }

        /// <summary>
        /// Removes the child located by that index
        /// </summary>
        /// <param name="index">The index</param>
        public void RemoveAt(int index)
        {
            PathNode3 child = this.GetChildAt(index);
            if (child != null)
            {
                this.Unlink(child);
            }
        }

        /// <summary>
        /// Gets the child in the tree
        /// </summary>
        /// <param name="name">The child node's name</param>
        /// <returns>The child node</returns>
        public PathNode3 FindChildByName(string name)
        {
            for (PathNode3 node = this.firstChild; node != null; node = node.ControlChannel)
            {
                if (node.MatchesName(name))
                {
                    return node;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the child in the tree
        /// </summary>
        /// <param name="index">The index of the child</param>
        /// <returns>The child node</returns>
        public PathNode3 GetChildAt(int index)
        {
            PathNode3 node = this.firstChild;
            // The index is 0-based; past the end this returns null, and a negative index returns
            // the first child.
            while (index-- > 0 && node != null)
            {
                node = node.ControlChannel;
            }

            return node;
        }

        /// <summary>
        /// Inserts a child after the child at the given index
        /// </summary>
        /// <param name="child">The new child to insert</param>
        /// <param name="index">The index of the child to insert after</param>
        public void InsertAt(PathNode3 child, int index)
        {
            // A missing index gives null, which InsertAfter treats as inserting at the front.
            child.ReadChannel = this;
            var obj = this.GetChildAt(index);
            this.InsertAfter(obj, child);
        }

        /// <summary>
        /// Inserts a child after the child at the given index
        /// </summary>
        /// <param name="child">The new child to insert</param>
        /// <param name="index">The index of the child to insert after</param>
        public void Insert(PathNode3 child, int index)
        {
            this.InsertAt(child, index);
        }

        /// <summary>
        /// Gets the text
        /// </summary>
        /// <returns>System.String.</returns>
        public string GetText()
        {
            return ValueHelper2.ConvertToString<object>(this.Text, 'ɰ', 595);
        }

        /// <summary>
        /// Sets the text
        /// </summary>
        /// <param name="_aliases">The text.</param>
        public void SetText(string _aliases)
        {
            // The text is cleared before appending, so SetText replaces rather than adds.
            this.Text.SetLength(0);
            this.Text.Append(_aliases);
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>System.Object.</returns>
        public override object Clone()
        {
            // This is a shallow copy: the clone shares the child links, the counter holder and the
            // text builder with the original.
            object result = this.MemberwiseClone();
            return result;
        }
    }
}

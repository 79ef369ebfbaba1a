/*
 * Builds a tree of EnameChanger nodes from slash-separated paths whose segments may carry an index
 * such as "a[2]", then writes that tree out as text. Each AddNode call splits its path and walks
 * or creates one node per segment. The shared currentNode field is the cursor for that walk and is
 * cleared when the call ends, so every path starts again at the root nodes. Repeated names turn
 * plain nodes into arrays, and segments named "Row" are handled as array rows. Pretty and
 * arrayError are read while nodes are added, evdefenArray only when ToString writes the tree.
 */
using System;
using System.Text;
using System.Collections;

namespace EvdeFen
{
    class JsonWriter
    {
        /// <summary>
        /// Top-level nodes in the order they were first added. AddNode matches path roots against
        /// them by name, so paths with the same first segment share one root.
        /// </summary>
        ArrayList rootNodes = new ArrayList();
        /// <summary>
        /// Cursor for the segment walk inside AddNode. Null means the next segment is looked up
        /// among rootNodes, and the finally block in AddNode sets it back to null after every call.
        /// </summary>
        EnameChanger currentNode;

        /// <summary>
        /// Read by ModifyVal during AddNode, so changing it later does not alter values already
        /// stored.
        /// </summary>
        protected internal bool Pretty = false;
        /// <summary>
        /// Switches AddNode to its second set of rules for children that already exist, and lets an
        /// intermediate root take its type from the segment that follows it.
        /// </summary>
        protected internal bool arrayError = false;
        /// <summary>
        /// Read only by ToString, which passes it to every root node's ToString.
        /// </summary>
        protected internal bool evdefenArray = true;

        public JsonWriter()
        {

        }

        /// <summary>
        /// Adds each path/value pair in order after passing both through StringTools.FI with an
        /// empty second argument.
        /// </summary>
        public JsonWriter(ArrayList nodes, ArrayList values)
        {
            // When the two lists differ in length, no pair is added and the writer stays empty.
            if (nodes.Count != values.Count)
            {
                return;
            }
            for (int i = 0; i < nodes.Count; i++)
            {
                try
                {
                    AddNode(StringTools.FI((string)nodes[i], ""), StringTools.FI((string)values[i], ""));
                }
                catch (Exception) { }
            }
        }

        public void SetPretty(bool b)
        {
            Pretty = b;
        }

        public void SetArrayError(bool b)
        {
            arrayError = b;
        }

        public void SetEvdefenArray(bool b)
        {
            evdefenArray = b;
        }

        public void AddNode(string xpath)
        {
            // A path-only call stores an empty string value with TYPE_STRING.
            AddNode(xpath, "", EnameChanger.TYPE_STRING);
        }

        public void AddNode(string xpath, string val)
        {
            AddNode(xpath, val, EnameChanger.TYPE_STRING);
        }

        public void AddNode(string xpath, string val, int type)
        {
            AddNode(xpath, val, type, true);
        }

        /// <summary>
        /// Walks the path one segment at a time and, on the last segment, stores the value. For a
        /// segment with no index, or with index 0, the first child of that name is used. A higher
        /// index selects a later same-named sibling or array element, or creates one when it is
        /// exactly one past the last. The branches compare type codes with &lt; and &gt;, so they
        /// depend on the order of the EnameChanger TYPE_ constants.
        /// </summary>
        public void AddNode(string xpath, string val, int type, bool valIsEVDEFEN)
        {
            try
            {
                // A leading, doubled or trailing slash gives empty segments, which the loop skips.
                // The last flag still comes from the array position, so with a trailing slash no
                // named segment counts as last.
                string[] splitPath = StringTools.Kf(xpath, false, '/');
                string value = val;
                // The value is converted only when StringTools.jd returns false, and only for
                // TYPE_STRING and TYPE_OBJECT. Other types keep the raw value.
                if (!StringTools.jd(value))
                {
                    if (type == EnameChanger.TYPE_STRING)
                    {
                        value = ModifyVal(val);
                    }
                    else if (type == EnameChanger.TYPE_OBJECT)
                    {
                        value = (string)SE.V<string>(value, 11, 59);
                    }
                }
                for (int i = 0; i < splitPath.Length; i++)
                {
                    string curNode = splitPath[i];
                    if (curNode == "")
                    {
                        continue;
                    }
                    bool last = (i == splitPath.Length - 1);

                    string stringCurNode = RemoveArrayNode(curNode);
                    int curIndex = 0;

                    // The index is parsed only when '[' comes after at least one character. "[2]"
                    // keeps index 0, and "a[2]" gives 2.
                    if (curNode.IndexOf('[') > 0)
                    {
                        curIndex = ParseIndex(curNode);
                    }
                    if (currentNode == null)
                    {
                        // look and see if there's a node with the same name as the current node
                        foreach (EnameChanger candidate in rootNodes)
                        {
                            if (candidate.GetName() == stringCurNode)
                            {
                                currentNode = candidate;
                                break;
                            }
                        }

                        // if we didn't find one, add it
                        if (currentNode == null)
                        {
                            // A new root takes the value only when it is also the last segment.
                            // For an array type the value becomes an unnamed child instead of the
                            // root's own value.
                            currentNode = new EnameChanger(stringCurNode, "");

                            if (last)
                            {
                                if (type == EnameChanger.TYPE_ARRAY && value != null)
                                {
                                    currentNode.AddNode(new EnameChanger("", value));
                                }
                                else
                                {
                                    currentNode.SetValue(value);
                                }
                                currentNode.SetType(type);
                            }
                            else if (arrayError && type <= EnameChanger.TYPE_STRING)
                            {
                                if (RemoveArrayNode(splitPath[i + 1]) == "Row")
                                {
                                    currentNode.SetType(EnameChanger.TYPE_ARRAY);
                                }
                                else
                                {
                                    currentNode.SetType(EnameChanger.TYPE_OBJECT);
                                }
                            }

                            rootNodes.Add(currentNode);
                        }
                        else if (type == EnameChanger.TYPE_ARRAY && curIndex > 0)
                        {
                            EnameChanger nr = new EnameChanger("", value);

                            if (currentNode.GetChildren().Count > 0 && currentNode.GetChild(0).GetName() == "Row")
                            {
                                EnameChanger rowElem = new EnameChanger("Row", "", EnameChanger.TYPE_ARRAY);
                                rowElem.AddNode(nr);
                                currentNode.AddNode(rowElem);
                            }
                            else
                            {
                                currentNode.AddNode(nr);
                            }
                        }
                        else if (last && type > EnameChanger.TYPE_STRING)
                        {
                            currentNode.SetType(type);
                        }
                    }
                    else
                    {
                        // look through all the kids in the current node
                        bool foundSomething = false;
                        // myIndex counts the matching children seen so far. The loop stops once it
                        // reaches curIndex, so foundSomethingPosition is the curIndex-th match, or
                        // the last match if there are fewer. Example: with children a, b, a and
                        // segment "a[1]", j=0 gives myIndex 0 and j=2 gives myIndex 1, which stops
                        // the loop at position 2.
                        int myIndex = -1;
                        int foundSomethingPosition = -1;
                        for (int j = 0; myIndex < curIndex && j < currentNode.GetChildren().Count; j++)
                        {
                            // if there is a child with the same name
                            if (currentNode.GetChild(j).GetName() == stringCurNode)
                            {
                                foundSomething = true;
                                foundSomethingPosition = j;

                                // For a final array segment, or under arrayError for an existing
                                // array child, myIndex becomes that child's element count minus
                                // one. Elements are then counted instead of siblings. Example: an
                                // array holding 3 elements with path "x[3]" gives myIndex 2, one
                                // below curIndex, so the value is appended as a fourth element.
                                if (last && ((type == EnameChanger.TYPE_ARRAY && stringCurNode != "Row") || (arrayError && currentNode.GetChild(j).GetNodeType() == EnameChanger.TYPE_ARRAY)))
                                {
                                    myIndex = currentNode.GetChild(j).GetChildren().Count - 1;
                                }
                                else
                                {
                                    myIndex++;
                                }
                            }
                        }

                        if (arrayError)
                        {
                            if (!foundSomething)
                            {
                                // Intermediate segments are created with an empty value. Once a
                                // Row holds a named child it is retyped as an object.
                                EnameChanger child = new EnameChanger(stringCurNode, last ? value : "", type);
                                if (currentNode.GetName() == "Row")
                                {
                                    currentNode.SetType(EnameChanger.TYPE_OBJECT);
                                }
                                currentNode.AddNode(child);
                                currentNode = child;
                            }
                            else if (myIndex == curIndex)
                            {
                                if (last)
                                {
                                    currentNode = currentNode.GetChild(foundSomethingPosition);
                                    currentNode.SetValue(value);
                                }
                                else
                                {
                                    currentNode = currentNode.GetChild(foundSomethingPosition);
                                }
                            }
                            else if (foundSomethingPosition >= 0 && foundSomethingPosition < currentNode.GetChildren().Count)
                            {
                                EnameChanger test = currentNode.GetChild(foundSomethingPosition);
                                if (last)
                                {
                                    // a plain value becomes the first element of an array
                                    if (test.GetChildren().Count == 0 && test.GetNodeType() != EnameChanger.TYPE_ARRAY)
                                    {
                                        // Example: after "x" = "1", adding "x[1]" = "2" leaves x
                                        // as an array with unnamed elements "1" and "2".
                                        EnameChanger newChild = new EnameChanger("", test.GetValue(), test.GetNodeType());
                                        test.SetValue("");
                                        test.SetType(EnameChanger.TYPE_ARRAY);
                                        test.AddNode(newChild);
                                    }

                                    // An array node with no children yet takes the value as its
                                    // first element.
                                    if (test.GetChildren().Count == 0 || test.GetChild(0).GetName() != "Row")
                                    {
                                        EnameChanger nr = new EnameChanger("", value, type);
                                        test.AddNode(nr);
                                    }
                                }
                                else if (stringCurNode == "Row")
                                {
                                    EnameChanger rowElem = new EnameChanger("Row", "", type < EnameChanger.TYPE_OBJECT ? EnameChanger.TYPE_OBJECT : type);
                                    currentNode.AddNode(rowElem);
                                    currentNode = rowElem;
                                }
                                else if (test.GetChild(0).GetName() != "Row")
                                {
                                    // move the existing children into a first row and start a new one
                                    EnameChanger nr = new EnameChanger("Row", EnameChanger.TYPE_OBJECT, new ArrayList(test.GetChildren()));
                                    // The children were copied into the first row above before
                                    // this clear, so they are kept.
                                    test.ClearChildren();
                                    test.SetType(EnameChanger.TYPE_ARRAY);
                                    test.AddNode(nr);
                                    nr = new EnameChanger("Row", "", EnameChanger.TYPE_OBJECT);
                                    test.AddNode(nr);
                                    // The cursor moves to the new empty row, so the rest of the
                                    // path fills that second row.
                                    currentNode = nr;
                                }
                                else if (curIndex == test.GetChildren().Count)
                                {
                                    EnameChanger nr = new EnameChanger("Row", "", EnameChanger.TYPE_ARRAY);
                                    test.AddNode(nr);
                                    currentNode = nr;
                                }
                                else
                                {
                                    // Any other index continues in the most recent row.
                                    currentNode = test.GetChild(test.GetChildren().Count - 1);
                                }
                            }
                            else
                            {
                                throw new ua("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
                            }
                        }
                        else if (!foundSomething)
                        {
                            // No child of this name exists, so one is created, added to the
                            // cursor, and becomes the new cursor.
                            EnameChanger nodeToAdd;

                            if (last && type == EnameChanger.TYPE_ARRAY && value != null)
                            {
                                // The parent is retyped as an object because it now holds a named
                                // array.
                                currentNode.SetType(EnameChanger.TYPE_OBJECT);
                                // With valIsEVDEFEN or an empty value the value goes into an
                                // unnamed child element; otherwise it is stored as the node's own
                                // value.
                                if (valIsEVDEFEN || StringTools.jd(value))
                                {
                                    nodeToAdd = new EnameChanger(stringCurNode, "", type);
                                    nodeToAdd.AddNode(new EnameChanger("", value));
                                }
                                else
                                {
                                    nodeToAdd = new EnameChanger(stringCurNode, value, type);
                                }
                            }
                            else if (stringCurNode == "Row")
                            {
                                // every sibling that is not a row becomes an array named Row
                                for (int k = 0; k < currentNode.GetChildren().Count; k++)
                                {
                                    if (currentNode.GetChild(k).GetName() != "Row")
                                    {
                                        EnameChanger sibling = currentNode.GetChild(k);
                                        // The copy keeps the sibling's old name, value and type
                                        // and is added as an element of the sibling. The sibling
                                        // is then renamed to "Row" and retyped as an array.
                                        EnameChanger copy = new EnameChanger(sibling.GetName(), sibling.GetValue(), sibling.GetNodeType());
                                        sibling.SetName("Row");
                                        sibling.SetValue("");
                                        sibling.SetType(EnameChanger.TYPE_ARRAY);
                                        sibling.AddNode(copy);
                                    }
                                }
                                // Only an object parent is switched to an array here. A parent of
                                // any other type keeps its type.
                                if (currentNode.GetNodeType() == EnameChanger.TYPE_OBJECT)
                                {
                                    currentNode.SetType(EnameChanger.TYPE_ARRAY);
                                }
                                nodeToAdd = new EnameChanger(stringCurNode, last ? value : "", type < EnameChanger.TYPE_OBJECT ? EnameChanger.TYPE_OBJECT : type);
                            }
                            else if (!last)
                            {
                                // A Row that gains a named child is retyped as an object, and
                                // intermediate nodes are always created as objects.
                                if (currentNode.GetName() == "Row")
                                {
                                    currentNode.SetType(EnameChanger.TYPE_OBJECT);
                                }
                                nodeToAdd = new EnameChanger(stringCurNode, "", EnameChanger.TYPE_OBJECT);
                            }
                            else
                            {
                                if (type == EnameChanger.TYPE_ARRAY)
                                {
                                    // A leaf of array type makes its parent an object.
                                    currentNode.SetType(EnameChanger.TYPE_OBJECT);
                                }
                                nodeToAdd = new EnameChanger(stringCurNode, value, type);
                            }
                            currentNode.AddNode(nodeToAdd);
                            currentNode = nodeToAdd;
                        }
                        else if (myIndex == curIndex)
                        {
                            if (last)
                            {
                                currentNode = currentNode.GetChild(foundSomethingPosition);
                                currentNode.SetValue(value);
                            }
                            else
                            {
                                currentNode = currentNode.GetChild(foundSomethingPosition);
                            }
                        }
                        else if (myIndex == curIndex - 1)
                        {
                            EnameChanger test = currentNode.GetChild(foundSomethingPosition);
                            if (stringCurNode == "Row")
                            {
                                // On the last segment the new row holds the value as an unnamed
                                // child.
                                EnameChanger rowElem = new EnameChanger("Row", "", type < EnameChanger.TYPE_OBJECT ? EnameChanger.TYPE_OBJECT : type);
                                if (last)
                                {
                                    rowElem.AddNode(new EnameChanger("", value, type));
                                }
                                currentNode.AddNode(rowElem);
                                currentNode = rowElem;
                            }
                            else if (last && type == EnameChanger.TYPE_ARRAY)
                            {
                                EnameChanger item;
                                // An array whose elements are rows gets the value wrapped in a new
                                // Row. Otherwise the value is appended as an unnamed element.
                                if (test.GetChildren().Count > 0 && test.GetChild(0).GetName() == "Row")
                                {
                                    item = new EnameChanger("Row", "", EnameChanger.TYPE_ARRAY);
                                    item.AddNode(new EnameChanger("", value));
                                }
                                else
                                {
                                    item = new EnameChanger("", value);
                                }
                                test.AddNode(item);
                            }
                            else if (last && test.GetChildren().Count == 0 && test.GetNodeType() != EnameChanger.TYPE_ARRAY)
                            {
                                // A plain leaf is turned into an array holding its old value first
                                // and the new value second.
                                EnameChanger newChild = new EnameChanger("", test.GetValue(), test.GetNodeType());
                                test.SetValue("");
                                test.SetType(EnameChanger.TYPE_ARRAY);
                                test.AddNode(newChild);
                                test.AddNode(new EnameChanger("", value, type));
                            }
                            else
                            {
                                // In every other case a new sibling with the same name is added
                                // and becomes the cursor. Example: with one "a" present, "a[1]/b"
                                // creates a second "a" and then "b" under it.
                                EnameChanger nodeToAdd = new EnameChanger(stringCurNode, value, type);
                                currentNode.AddNode(nodeToAdd);
                                currentNode = nodeToAdd;
                            }
                        }
                        else if (last)
                        {
                            // The index is more than one past the matches. On the last segment the
                            // matched child is only retyped, and its value is left unchanged.
                            currentNode = currentNode.GetChild(foundSomethingPosition);
                            currentNode.SetType(type);
                        }
                        else
                        {
                            // Skipping over a repeated element on an intermediate segment is
                            // rejected. Example: with only one "a" present, "a[2]/b" throws.
                            throw new ua("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
                        }
                    }
                }
                // The cursor is cleared so the next path starts at rootNodes.
                currentNode = null;
            }
            catch (ua e)
            {
                // Only ua errors are rewrapped as EHB with the text from e.H(). Other exceptions
                // pass through unchanged.
                throw new EHB("Error adding XPath: " + e.H());
            }
            finally
            {
                // Runs even when an exception is thrown, so a failed path never leaves the cursor
                // inside the tree.
                currentNode = null;
            }
        }

        /// <summary>
        /// Example: "a[3]" gives 3. If ']' is missing, keyPos stays "0" and the result is 0.
        /// </summary>
        int ParseIndex(string key)
        {
            int start = key.IndexOf('[');
            int end = key.IndexOf(']');
            string keyPos = "0";
            if (start >= 0 && end >= 0)
            {
                // Ek.M gets start + 1 and end, so for "a[3]" the text between the brackets is
                // passed to StringTools.Kn.
                keyPos = Ek.M(key, start + 1, end);
            }
            int index;
            try
            {
                index = StringTools.Kn(keyPos);
            }
            catch (Exception)
            {
                // Any failure in StringTools.Kn, such as a non-numeric predicate, becomes a ua,
                // which AddNode then rethrows as EHB.
                throw new ua("JsonWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + key);
            }
            return index;
        }

        /// <summary>
        /// A null value is returned as null. Only Pretty mode passes the value through
        /// StringTools.jn.
        /// </summary>
        string ModifyVal(string val)
        {
            string modified;
            if (val == null)
            {
                modified = val;
            }
            else if (Pretty)
            {
                modified = StringTools.jn(val);
            }
            else
            {
                modified = val;
            }
            return modified;
        }

        /// <summary>
        /// Example: "a[2]" gives "a", and a segment without '[' is returned unchanged.
        /// </summary>
        string RemoveArrayNode(string str)
        {
            int pos = str.IndexOf('[');
            string retVal;
            if (pos >= 0)
            {
                retVal = Ek.M(str, 0, pos);
            }
            else
            {
                retVal = str;
            }
            return retVal;
        }

        public override string ToString()
        {
            // All root nodes write into one shared builder, each starting with an empty first
            // argument.
            var builder = new StringBuilder();

            for (var i = 0; i < rootNodes.Count; i++)
            {
                ((EnameChanger)rootNodes[i]).ToString("", builder, evdefenArray);
            }

            string str = builder.ToString();
            // Output consisting only of "[]" or "{}" is returned as an empty string.
            if (str == "[]" || str == "{}")
            {
                return "";
            }

            return str;
        }
    }
}

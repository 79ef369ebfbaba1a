/*
 * Turns a stream of JSON parse events into rows of named columns. A driver calls ProcessStartToken
 * for each name, "{" or "[", ProcessValue for scalar text and ProcessEndToken when an item closes,
 * while reader supplies the open-item stack and array indexes. Values go through SetFieldValue and
 * StoreValue into CurrentRow or CurrentRoot, and CompleteRow moves finished rows into Rows once
 * the container or root-array path closes. FlushRows names the columns through BuildFieldMap and
 * passes each row to NodeWriter or OutputWriter. An exception is kept in lastError, after which
 * all three Process methods return at once.
 */
using System;

namespace SqlFunctions {
   /// <summary>
   /// All parsing state lives in instance fields, so one instance follows one event stream, and
   /// start and end events must arrive properly nested for the path stacks to stay aligned.
   /// </summary>
   internal class JsonFlattener : FlattenerBase {
      /* Constants. */
      const int PushModeDelimited = 0;
      const int PushModeEachEntry = 1;
      const int PushModeWithIndex = 2;
      /// <summary>
      /// Compared against childFormat to choose whether a child row is built with childXmlWriter or
      /// childJsonBuilder.
      /// </summary>
      const int ModeXml = 0;
      const int ModeJson = 1;

      public static string PushEachEntry = "pusheachentry";
      public static string PushAsDelimited = "pushasdelimited";
      public static string PushWithIndex = "pushwithindex";
      public static string XmlName = "xml";
      public static string JsonName = "json";
      internal static int[] HashPrimes = new int[] { 11, 23, 31, 43, 61, 83, 101, 127, 149, 163, 181, 211, 233, 251, 271, 293, 313, 347, 373, 401 };
      /* End constants. */

      int pushMode;
      /// <summary>
      /// Keyed by value path, or by path plus "[n]" for a single array slot, and mapped to an
      /// output column name; BuildFieldMap gives these entries the highest priority.
      /// </summary>
      ExtraInfoMap renamedPaths;
      /// <summary>
      /// Keyed by the placeholder PathBuffer path rather than the indexed value path.
      /// </summary>
      ExtraInfoMap renamedNames;
      /// <summary>
      /// Values met outside any container, grouped by output name; ApplyPendingAssignments stores
      /// them into every collected row.
      /// </summary>
      TypedHashtable<string, TypedList<string>> pendingAssignments;
      /// <summary>
      /// Paths whose start event switches InContainer on; ProcessStartToken checks both PathBuffer
      /// and, when UseSecondaryPath is set, ValuePathBuffer.
      /// </summary>
      NameSet containerPaths;
      /// <summary>
      /// Consulted only when trackRootArrays is set; a match sets InRootArray and RootArrayPath.
      /// </summary>
      NameSet rootArrayCandidates;
      NameSet wildcardPaths;
      /// <summary>
      /// Fields listed here are buffered into BufferedEntries, BufferedDelimited or BufferedIndexed
      /// and joined with valueDelimiter rather than stored at once.
      /// </summary>
      ExtraInfoMap elementNames;
      string valueDelimiter; // Delimiter placed between values collected for the same element.
      /// <summary>
      /// Maps a child-row path to the field name BuildFieldName gave it; created on the first child
      /// row found when it is null.
      /// </summary>
      ExtraInfoMap childRowPaths;
      int childFormat;
      bool childPrettyPrint;
      bool caseInsensitive;
      bool dedupeChildRows;
      /// <summary>
      /// When set, ValuePathBuffer tracks real array indexes alongside PathBuffer, which only ever
      /// gets the "[i]" placeholder.
      /// </summary>
      protected internal bool UseSecondaryPath;
      /// <summary>
      /// BuildFieldName puts this character in place of path slashes and, unless keepBrackets is
      /// set, opening brackets.
      /// </summary>
      char nameSeparator;
      string tablePrefix; // Prepended to field names that carry no prefix yet.
      /// <summary>
      /// Makes BuildFieldName strip leading "[n]" segments from names inside a container.
      /// </summary>
      bool skipArrayIndexes;
      bool writeEmptyObjects;
      /// <summary>
      /// Makes StoreValue pad a column list to the enclosing array index so values line up with
      /// their array positions.
      /// </summary>
      bool destructureArrays;
      bool collectArrayPaths;
      bool recordElementOrder;
      bool prefixWithContainerName;
      string containerPrefixField;
      /// <summary>
      /// Child rows start once containerCount reaches childRowIndex + 1; negative disables them.
      /// </summary>
      int childRowIndex;
      /// <summary>
      /// Negative disables the check; otherwise array elements whose index reaches this value have
      /// their values discarded in ProcessEndToken.
      /// </summary>
      int minimumArrayLength;
      bool lowerCaseNames;
      int batchSize; // Number of rows collected before they are flushed.
      bool keepBrackets;
      bool alwaysAddRows;
      bool ignoreRepeats;
      bool keepRawValues;
      protected internal ExtraInfoMap KeyOccurrences; // Maps field names to their column positions.
      protected internal ObjectList Rows; // Rows collected so far.
      /// <summary>
      /// Rows finished inside a root array; CompleteRow merges each with CurrentRow when the
      /// container closes.
      /// </summary>
      protected internal ObjectList PendingRows;
      protected internal ObjectList CurrentRow; // Row currently being built.
      /// <summary>
      /// Row being built while InRootArray is set; SetFieldValue routes values here instead of
      /// CurrentRow.
      /// </summary>
      protected internal ObjectList CurrentRoot;
      protected internal TextBuilder ValueBuffer; // Current value of the element being parsed.
      /// <summary>
      /// True until ProcessValue sees text other than the literal null; reset after every start
      /// token and every stored value.
      /// </summary>
      protected internal bool ValueIsNull;
      /// <summary>
      /// Value path with actual array indexes, kept only when UseSecondaryPath is set.
      /// </summary>
      protected internal TextBuilder ValuePathBuffer;
      /// <summary>
      /// Path using "[i]" placeholders for array positions; used to match containers, root arrays
      /// and renames.
      /// </summary>
      protected internal TextBuilder PathBuffer;
      /// <summary>
      /// Path used for wildcard containers; kept only when trackFullPath is set.
      /// </summary>
      protected internal TextBuilder FullPathBuffer;
      /// <summary>
      /// Stacks indexed by pathDepth holding each buffer's W value saved before a push, which
      /// PopPath hands to h; all three are grown together by GrowPathArrays.
      /// </summary>
      protected internal int[] ValueLengths;
      protected internal int[] PathLengths;
      protected internal int[] FullPathLengths;
      int pathDepth;
      /// <summary>
      /// Paths excluded from elementNames buffering when matched by plain path instead of
      /// currentElementPath.
      /// </summary>
      ExtraInfoMap excludedElements;
      /// <summary>
      /// Refreshed after every push and pop when hasElementNames is set, from the value path or
      /// PathBuffer.
      /// </summary>
      string currentElementPath;
      protected internal string ContainerPath;
      protected internal string RootArrayPath;
      /// <summary>
      /// When this is false, names pass through Utilities.ToSnakeCase and FlushRows builds a
      /// per-name binding instead of handing over the whole row.
      /// </summary>
      public bool IsCaseInsensitive() {
         bool result = caseInsensitive;
         return result;
      }

      protected internal string PendingPath;
      protected internal bool InContainer;
      protected internal bool InRootArray;
      /// <summary>
      /// Buffered element values for fields outside any container; ApplyPendingAssignments copies
      /// them into every row.
      /// </summary>
      internal TypedHashtable<string, TextBuilder> BufferedEntries;
      /// <summary>
      /// Buffered element values inside a container; CompleteRow writes them into the row when the
      /// container path closes.
      /// </summary>
      internal TypedHashtable<string, TextBuilder> BufferedDelimited;
      /// <summary>
      /// Buffered element values inside a root array; CompleteRow writes them when the root-array
      /// path closes.
      /// </summary>
      internal TypedHashtable<string, TextBuilder> BufferedIndexed;

      /// <summary>
      /// While inChildRow is set, values go to the child writer instead of the row; childRowStart
      /// is the reader depth the child path key starts at.
      /// </summary>
      bool inChildRow;
      int childRowStart;
      XPathXmlWriter childXmlWriter;
      XPathJsonBuilder childJsonBuilder;
      /// <summary>
      /// previousToken, previousDepth, lastToken and lastArrayIndex are set at the end of
      /// ProcessEndToken and let the next end event tell a repeated sibling name or a just-closed
      /// array apart.
      /// </summary>
      string previousToken;
      string lastToken;
      int previousDepth;
      int lastArrayIndex;
      /// <summary>
      /// Array elements below this index push no value-path segment, and ProcessEndToken uses the
      /// same test before popping.
      /// </summary>
      int minimumArrayIndex;
      /// <summary>
      /// Array field names seen so far, each mapped to whether it was found inside a container;
      /// filled only when collectArrayPaths is set.
      /// </summary>
      TypedHashtable<string, bool> arrayPaths;
      ExtraInfoMap childRowNames;
      /// <summary>
      /// Nesting counter inside the current container, raised on opens and lowered on matching
      /// closes; set to -1 by any structural end met outside a container.
      /// </summary>
      int containerCount;
      string containerName;
      /// <summary>
      /// Reader depth of the array checked against minimumArrayLength, or negative when none is
      /// tracked.
      /// </summary>
      int arrayDepth;
      bool trackRootArrays;
      bool trackFullPath;
      bool hasPathRenames;
      bool hasNameRenames;
      bool hasChildRows;
      bool hasElementNames;
      /// <summary>
      /// Stops ApplyPendingAssignments from storing the pending values twice; FlushRows clears it
      /// when batching.
      /// </summary>
      bool valuesApplied;
      /// <summary>
      /// Output name to column position; it is filled across flushes, and a position already named
      /// keeps its first name.
      /// </summary>
      ExtraInfoMap fieldMap;
      protected internal ElementFactory NodeWriter;
      internal HeaderCollection reader;
      protected internal JsonRecordReceiver OutputWriter;
      /// <summary>
      /// First exception raised while handling events; once set the Process methods return at their
      /// first check.
      /// </summary>
      protected internal System.Exception lastError;
      internal ExpressionList<Binding> NodeBatch;
      internal TextBuilder indexBuffer;
      /// <summary>
      /// Column positions whose first stored value was null, so a later value can be kept next to
      /// that null in a list.
      /// </summary>
      internal TypedList<int> PendingIndexes;
      internal bool HasPendingIndex;
      internal TextBuilder pathKeyBuffer;

      /// <summary>
      /// Builds output names for every column. Each key's name is taken from the first source that
      /// has it, in order: path renames, name renames, child-row paths, element names, child-row
      /// names; otherwise the key itself is used. The name is then converted to snake case unless
      /// case-insensitive, prefixed with tablePrefix when it holds no colon, and lower-cased only
      /// for case-insensitive output with lowerCaseNames set.
      /// </summary>
      private ExtraInfoMap BuildFieldMap() {
         ListEnumerator keys = KeyOccurrences.q();
         while (keys.HasMore()) {
            string key = (string)keys.NextItem();
            int index = (int)KeyOccurrences.l(key);
            string name;
            if (hasPathRenames && renamedPaths.ContainsKey(key)) {
               name = (string)renamedPaths.l(key);
            } else if (hasNameRenames && renamedNames.ContainsKey(key)) {
               name = (string)renamedNames.l(key);
            } else if (hasChildRows && childRowPaths.ContainsKey(key)) {
               name = (string)childRowPaths.l(key);
            } else if (hasElementNames && elementNames.ContainsKey(key)) {
               name = (string)elementNames.l(key);
            } else if (dedupeChildRows && childRowNames.ContainsKey(key)) {
               name = (string)childRowNames.l(key);
            } else {
               name = key;
            }
            if (!IsCaseInsensitive()) {
               name = Utilities.ToSnakeCase(name);
            }
            // With tablePrefix "t", name "price" becomes "t:price", while "dupe:price" or any name
            // already holding a colon is left alone.
            if (Utilities.IsNullOrEmpty(tablePrefix) == false && name.IndexOf(':') < 0) {
               name = tablePrefix + ":" + name;
            }
            if (lowerCaseNames && IsCaseInsensitive()) {
               name = name.ToLower();
            }
            // A name already taken by another column gets one "dupe:" prefix; the StartsWith test
            // ends the loop after that single prefix, and the same name reappearing for the same
            // index is left as is.
            while (name.StartsWith("dupe:") == false && fieldMap.ContainsKey(name) && (int)fieldMap.l(name) != index) {
               name = "dupe:" + name;
            }
            if (fieldMap.ContainsKey(name) == false) {
               // Writes to fieldMap are made under a lock on the map itself.
               lock (fieldMap) {
                  fieldMap.a(name, (object)index);
               }
            }
         }
         return fieldMap;
      }


      /// <summary>
      /// Copies values gathered outside containers into every collected row. Each pending name's
      /// values go through StoreValue in list order, so a name with several values ends up as a
      /// list column, and the BufferedEntries values are added too when element names are in use.
      /// </summary>
      private void ApplyPendingAssignments() {
         if (this.valuesApplied) {
            return;
         }
         for (int row = 0; row < Rows.GetCount(); row++) {
            ListEnumerator names = pendingAssignments.GetKeyList();
            while (names.HasMore()) {
               string name = (string)names.NextItem();
               foreach (string value in pendingAssignments.Get(name)) {
                  StoreValue((ObjectList)Rows.PeekAt(row), name, value);
               }
            }

            if (hasElementNames) {
               names = BufferedEntries.GetKeyList();
               while (names.HasMore()) {
                  string name = (string)names.NextItem();
                  StoreValue((ObjectList)Rows.PeekAt(row), name, BufferedEntries.Get(name).ToString());
               }
            }
         }
         // Set after the loop so a second call before FlushRows resets it stores nothing twice.
         this.valuesApplied = true;
      }


      /// <summary>
      /// Emits the collected rows. Batching applies only when there is an OutputWriter and
      /// batchSize is positive; then bindings come from NodeWriter.pw and go to OutputWriter.m in
      /// one list, otherwise each row comes from NodeWriter.pe and is sent one by one.
      /// </summary>
      private void FlushRows() {
         bool batched = (OutputWriter != null && batchSize > 0) ? true : false;
         // Pending values and the field map must be ready before any row is bound, because both
         // feed every row below.
         ApplyPendingAssignments();
         ExtraInfoMap fields = this.BuildFieldMap();
         if (batched) {
            NodeBatch = new ExpressionList<Binding>();
         }
         for (int index = 0; index < Rows.GetCount(); index++) {
            Binding binding;
            if (batched) {
               binding = NodeWriter.pw();
            } else {
               binding = NodeWriter.pe();
            }
            // Case-insensitive output hands over the whole row with the field map; otherwise a
            // second binding is filled name by name.
            if (this.IsCaseInsensitive()) {
               binding.pZ(true);
               binding.Ts((ObjectList)Rows.PeekAt(index));
               binding.TG(fields);
            } else {
               Binding values = NodeWriter.pw();
               ListEnumerator names = fields.q();
               ObjectList row = (ObjectList)Rows.PeekAt(index);
               int count = row.GetCount();
               while (names.HasMore()) {
                  string name = (string)names.NextItem();
                  int position = (int)fields.l(name);
                  // Rows finished before later columns existed are shorter than the field map, so
                  // positions past their end are skipped instead of read.
                  if (position >= count) {
                     continue;
                  }
                  // A column holds either a single string or an ObjectList of repeated values, and
                  // each kind goes to its own call.
                  if (row.PeekAt(position) is ObjectList) {
                     values.rc(name, (ObjectList)row.PeekAt(position));
                  } else {
                     values.rs(name, (string)row.PeekAt(position));
                  }
               }
               binding.pY(values);
            }
            if (OutputWriter == null) {
               NodeWriter.pQ();
            } else if (batched == false) {
               OutputWriter.T(NodeWriter);
            } else if (batched) {
               NodeBatch.Add(binding);
            }
         }
         if (batched) {
            OutputWriter.m(NodeBatch);
         }
         // Rows are cleared only when batching, and valuesApplied is reset so the next batch
         // receives the pending values as well.
         if (batchSize > 0) {
            Rows.Clear();
            valuesApplied = false;
         }
      }


      /// <summary>
      /// Builds a field name from the current path. Inside a root array it is the part of
      /// PathBuffer after the container path; inside a container it is the part below the container
      /// element, taken from the value path when UseSecondaryPath is set. Elsewhere the name stays
      /// "/", which the loop below turns into a lone nameSeparator.
      /// </summary>
      private string BuildFieldName() {
         string name = "/";
         if (InRootArray) {
            if (RootArrayPath.Length <= PathBuffer.W()) {
               name = StringUtil.g(PathBuffer, ContainerPath.Length + 1);
            }
         } else if (InContainer) {
            string path = UseSecondaryPath ? ValuePathBuffer.ToString() : PathBuffer.ToString();

            int containerEnd = ContainerPath.LastIndexOf('/');
            int pathEnd = path.LastIndexOf('/');
            // Only a path whose last slash lies below the container's, and which does not end in a
            // slash, yields a name; otherwise "/" is kept.
            if (pathEnd > containerEnd && pathEnd != path.Length - 1) {
               name = StringUtil.u(path, containerEnd + 1);
               name = StringUtil.u(name, name.IndexOf('/') + 1);
               if (skipArrayIndexes) {
                  while (name.IndexOf('[') == 0) {
                     name = StringUtil.u(name, name.IndexOf(']') + 1);
                     if (name.IndexOf('/') == 0) {
                        name = StringUtil.u(name, 1);
                     }
                  }
               }
            }
         }

         // The output can only be as long as the input, since each character yields at most one,
         // so the array never overflows.
         char[] chars = new char[name.Length];
         int length = 0;
         for (int index = 0; index < name.Length; index++) {
            char current = name[index];
            // A backslash before a slash or backslash is replaced by that character, so escaped
            // separators survive literally; with separator "_", "a\/b" becomes "a/b" while "a/b"
            // becomes "a_b".
            if (current == '/' || current == '\\') {
               if (length == 0 || chars[length - 1] != '\\')
                  {
                  chars[length] = (current == '\\') ? '\\' : nameSeparator;
                  length++;
               } else {
                  length--;
                  chars[length] = current;
                  length++;
               }
            } else if (current == '[' && !keepBrackets) {
               chars[length] = nameSeparator;
               length++;
            } else if (current == ']' && !keepBrackets) {
            } else {
               chars[length] = current;
               length++;
            }
         }

         string result = new string(chars, 0, length);
         return result;
      }


      public string UnquoteValue(string value) { // Removes surrounding quote characters
         string result;
         // Only a value both starting and ending with a double quote is cut; anything else is
         // returned unchanged.
         if (value.Length > 0 && value[0] == '"' && value[value.Length - 1] == '"') {
            result = StringUtil.h(value, 1, value.Length - 1);
         } else {
            result = value;
         }

         return result;
      }


      /// <summary>
      /// Collects scalar text for the element now open. Outside child rows, and in XML child rows,
      /// the literal null sets ValueIsNull and adds no text; other text is unescaped and unquoted
      /// only when child rows exist, the child format is JSON and keepRawValues is off. Inside a
      /// JSON child row the raw text is kept as given and ValueIsNull is left unchanged.
      /// </summary>
      public void ProcessValue(string value) {
         string text;
         if (lastError != null) {
            return;
         }
         try {
            text = "";
            if (inChildRow == false || childFormat == ModeXml) {
               if (value.Equals("null") == false) {
                  if (hasChildRows && childFormat != ModeXml && keepRawValues == false) {
                     text = UnquoteValue(Utilities.UnescapeJson(value));
                  } else {
                     text = value;
                  }
                  this.ValueIsNull = false;
               } else {
                  text = null;
                  this.ValueIsNull = true;
               }
            } else {
               if (childFormat == ModeJson) {
                  text = value;
               }
            }
            // When ValueBuffer already holds text, valueDelimiter is passed first, so a second
            // value for the same element is kept after the first; a null still gets the delimiter.
            if (ValueBuffer.W() > 0) {
               ValueBuffer.TO(this.valueDelimiter);
            }
            if (text != null) {
               ValueBuffer.TO(text);
            }
         } catch (System.Exception ex) {
            lastError = ex;
         }
      }


      /// <summary>
      /// Pushes one level of path state for a name, "{" or "[". Array members push only value-path
      /// segments, names push "/name" to every path, and "{" or "[" outside arrays push nothing but
      /// may count container nesting. Afterwards it checks whether the new path opens a container,
      /// a root array or a child row, and whether text already buffered belongs to the parent
      /// field.
      /// </summary>
      public void ProcessStartToken(string token) {
         string wildcardPath;
         if (lastError != null) {
            return;
         }
         try {
            // A full batch is flushed before anything new starts, so a batch never holds more than
            // batchSize rows.
            if (InContainer && batchSize > 0 && Rows.GetCount() == batchSize) {
               FlushRows();
            }
            wildcardPath = "";
            // Growing when pathDepth is at the last slot keeps the pathDepth++ below within the
            // arrays.
            if (pathDepth == ValueLengths.Length - 1) {
               GrowPathArrays();
            }
            int depth = reader.CountItems() - 1;
            // Parent item is "[": the token starts an array element and arrayIndex is that
            // element's position.
            if (IsInArray(depth)) {
               int arrayIndex = reader.GetIndex(depth - 1);
               if (UseSecondaryPath) {
                  // A nested array gets "[n]" in the value path but only "[i]" in PathBuffer, so
                  // renames and containers match on any index.
                  if (token.Equals("[")) {
                     pathDepth++;
                     ValueLengths[pathDepth] = ValuePathBuffer.W();
                     PathLengths[pathDepth] = PathBuffer.W();
                     if (trackFullPath) {
                        FullPathLengths[pathDepth] = FullPathBuffer.W();
                     }
                     if (IsInNestedArray(depth)) {
                        ValuePathBuffer.TO("/");
                        PathBuffer.TO("/");
                        if (trackFullPath) {
                           FullPathBuffer.TO("/");
                        }
                     }
                     ValuePathBuffer.TO("[").TO((object)arrayIndex).TO("]");
                     PathBuffer.TO("[i]");
                     if (trackFullPath) {
                        FullPathBuffer.TO("[i]");
                     }
                  } else {
                     // With the grandparent also "[", a "/" is put before the index so "[0][1]"
                     // style paths stay split into levels.
                     if (IsInNestedArray(depth)) {
                        pathDepth++;
                        ValueLengths[pathDepth] = ValuePathBuffer.W();
                        ValuePathBuffer.TO("/").TO("[").TO((object)arrayIndex).TO("]");
                        PathLengths[pathDepth] = PathBuffer.W();
                        PathBuffer.TO("/[i]");
                        if (trackFullPath) {
                           FullPathLengths[pathDepth] = FullPathBuffer.W();
                           FullPathBuffer.TO("/[i]");
                        }
                     } else {
                        // Elements below minimumArrayIndex and elements directly at the container
                        // path push nothing; ProcessEndToken pops under the same test to keep
                        // pushes and pops paired.
                        if (arrayIndex >= minimumArrayIndex && ValuePathBuffer.ToString().Equals(ContainerPath) == false) {
                           pathDepth++;
                           ValueLengths[pathDepth] = ValuePathBuffer.W();
                           // Inside the root array the value path gets no index, so root-array
                           // entries share one path.
                           if (!ValuePathBuffer.ToString().Equals(RootArrayPath)) {
                              ValuePathBuffer.TO("[").TO((object)arrayIndex).TO("]");
                           }
                           PathLengths[pathDepth] = PathBuffer.W();
                           if (trackFullPath) {
                              FullPathLengths[pathDepth] = FullPathBuffer.W();
                           }
                        }
                     }
                  }
               }
               if (InContainer && token.Equals("[")) {
                  containerCount++;
               }
               // Tracks the array whose elements are checked against minimumArrayLength; when the
               // current element is still below the limit and opens a nested array, the inner
               // array is tracked instead.
               if (minimumArrayLength >= 0 && InContainer && ContainerPath.Equals(PathBuffer.ToString()) == false) {
                  arrayDepth = depth - 1;
                  if (reader.GetIndex(arrayDepth) < minimumArrayLength && token.Equals("[")) { arrayDepth = depth; }
               }
            } else {
               if (!(token.Equals("{") || token.Equals("["))) {
                  if (trackFullPath) {
                     wildcardPath = (UseSecondaryPath ? ValuePathBuffer : PathBuffer) + "/*";
                  }
                  pathDepth++;

                  PathLengths[pathDepth] = PathBuffer.W();
                  PathBuffer.TO("/").TO(token);
                  if (UseSecondaryPath) {
                     ValueLengths[pathDepth] = ValuePathBuffer.W();
                     ValuePathBuffer.TO("/").TO(token);
                  }
                  if (trackFullPath) {
                     FullPathLengths[pathDepth] = FullPathBuffer.W();
                     FullPathBuffer.TO("/").TO(token);
                  }
                  if (hasElementNames) {
                     currentElementPath = UseSecondaryPath ? ValuePathBuffer.ToString() : PathBuffer.ToString();
                  }
               }
               else
               {
                  if (token.Equals("[")) {
                     if (minimumArrayLength >= 0 && InContainer && ContainerPath.Equals(PathBuffer.ToString()) == false)
                     {
                        if (arrayDepth < 0 || reader.GetIndex(arrayDepth) < minimumArrayLength || ContainerPath.Equals(PathBuffer.ToString())) { arrayDepth = depth; }
                     }
                     // Each array's field name is recorded once, together with whether it lay
                     // inside a container; the bare separator from a path outside any container is
                     // skipped.
                     if (collectArrayPaths) {
                        string arrayPath = BuildFieldName();
                        if (arrayPaths.ContainsKey(arrayPath) == false && !(arrayPath.Length == 1 && arrayPath[0] == nameSeparator)) {
                           arrayPaths.Replace(arrayPath, InContainer);
                        }
                     }
                  }
                  if (InContainer && PathBuffer.W() >= ContainerPath.Length) {
                     containerCount++;
                  }
               }
            }
            // wildcardPath is empty unless a name was just pushed with trackFullPath on, so only
            // name tokens can open a wildcard container.
            if (InContainer == false && trackFullPath && this.wildcardPaths.Contains(wildcardPath)) {
               PendingPath = wildcardPath;
               FullPathBuffer.h(0);
               // FullPathBuffer is reset to the wildcard text, and its length stack is rebuilt
               // from ValueLengths so later pops stay in step.
               FullPathLengths = new int[ValueLengths.Length];
               for (int level = 0; level <= pathDepth; level++) {
                  FullPathLengths[level] = ValueLengths[level];
               }
               FullPathBuffer.TO(wildcardPath);
               ContainerPath = PathBuffer.ToString();
               InContainer = true;
               containerName = token;
               containerCount = 0;
            } else if (InContainer == false && (containerPaths.Contains(PathBuffer.ToString()) || (UseSecondaryPath && containerPaths.Contains(ValuePathBuffer.ToString()))))
                {
               InContainer = true;
               containerName = token;
               containerCount = 0;
               ContainerPath = PathBuffer.ToString();
               if (UseSecondaryPath) {
                  ValuePathBuffer.h(0);
                  ValuePathBuffer.TO(PathBuffer);
                  ValueLengths = new int[PathLengths.Length];
                  for (int level = 0; level <= pathDepth; level++) {
                     ValueLengths[level] = PathLengths[level];
                  }
               }
            }
            if (trackRootArrays && rootArrayCandidates.Contains(PathBuffer.ToString())) {
               InRootArray = true;
               RootArrayPath = PathBuffer.ToString();
            }
            // With childRowIndex 0, the first nesting level opened inside a container
            // (containerCount 1) registers its path as a child-row path under the name
            // BuildFieldName gives it.
            if (childRowIndex >= 0 && containerCount == childRowIndex + 1 && inChildRow == false) {
               if (childRowPaths == null) {
                  childRowPaths = new ExtraInfoMap();
               }
               if (childRowPaths.ContainsKey(PathBuffer.ToString()) == false) {
                  hasChildRows = true;
                  reader.Find("StringProcessingOptions=0");
                  childRowPaths.a(PathBuffer.ToString(), BuildFieldName());
               }
            }
            // A registered path starts a child row; at the registering level childRowStart is set
            // one level up so the child path key includes that level.
            if (hasChildRows && inChildRow == false && InContainer) {
               if (childRowPaths.ContainsKey(PathBuffer.ToString()) || childRowPaths.ContainsKey(FullPathBuffer.ToString())) {
                  inChildRow = true;
                  childRowStart = depth;
                  if (containerCount == childRowIndex + 1) {
                     childRowStart--;
                  }
                  // The writer is created once and reset for each later child row, so one child
                  // row's content never leaks into the next.
                  if (childFormat == ModeXml) {
                     if (childXmlWriter == null) {
                        childXmlWriter = new XPathXmlWriter();
                     } else {
                        childXmlWriter.Reset();
                     }
                     childXmlWriter.SetIncludeDeclaration(false);
                     childXmlWriter.SetRowElementMode(true);
                  } else if (childFormat == ModeJson) {
                     if (this.childJsonBuilder == null) {
                        this.childJsonBuilder = new XPathJsonBuilder();
                     } else {
                        this.childJsonBuilder.Reset();
                     }
                     this.childJsonBuilder.SetRowMode(true);
                     this.childJsonBuilder.SetPrettyPrint(childPrettyPrint);
                  }
               }
            }
            // Text buffered before an object or array opens belongs to the parent field; when the
            // value path ends in "]", the name is cut at its last separator to drop the index.
            if (ValueBuffer.W() > 0 && (token.Equals("{") || token.Equals("["))) {
               string parentName = BuildFieldName();
               if (UseSecondaryPath && ValuePathBuffer.S(ValuePathBuffer.W() - 1) == ']') {
                  parentName = StringUtil.h(parentName, 0, parentName.LastIndexOf(nameSeparator));
               }
               SetFieldValue(parentName, ValueBuffer.ToString());
            }
            // Each new item starts with no value until ProcessValue says otherwise.
            this.ValueIsNull = true;
         } catch (System.Exception ex) {
            lastError = ex;
         }
      }


      /// <summary>
      /// Handles the close of an item. "]", "}" and "json" close structures: they may finish a row
      /// or child row and pop path state. Any other token closes a value, where token is its name
      /// or empty for an array element; a field name is chosen, the value is stored, buffered or
      /// queued, and the path is popped.
      /// </summary>
      public void ProcessEndToken(string token) {
         if (lastError != null) {
            return;
         }
         int depth = reader.CountItems() - 1;
         bool discardValue = false;
         // Once the tracked array's element index reaches minimumArrayLength the value is dropped;
         // with limit 2, elements 0 and 1 keep their values and element 2 onward lose them.
         // Closing that array clears the tracking.
         if (arrayDepth >= 0) {
            if (reader.GetIndex(arrayDepth) >= minimumArrayLength)
            {
               discardValue = true;
               ValueBuffer.h(0);
               this.ValueIsNull = true;
            }
            if (token.Equals("]") && depth == arrayDepth) { arrayDepth = -1; }
         }
         if (token.Equals("]") || token.Equals("}") || token.Equals("json")) {
            if (IsInArray(depth)) {
               try {
                  // An empty object right after "[" is stored as a null field when
                  // writeEmptyObjects is set, so an array of empty objects still yields entries.
                  if (writeEmptyObjects && discardValue == false && token.Equals("}") && previousToken.Equals("[")) {
                     string fieldName = BuildFieldName();
                     SetFieldValue(fieldName, null);
                     if (recordElementOrder) {
                        SetFieldValue("json:repeatElementOrder", fieldName); }
                  }
               } catch (NamedException) {
               }
               // Nested arrays under UseSecondaryPath pushed their own level at start, so they
               // flush any child value and pop here without completing a row.
               if (UseSecondaryPath && IsInNestedArray(depth)) {
                  if (inChildRow) { try { WriteChildValue(null, false); } catch (System.Exception ex) { lastError = ex; } }
                  PopPath();
               } else {
                  if (token.Equals("]")) {
                     // In each-entry mode, an array close straight after an unnamed array value
                     // stores the buffered text.
                     if (pushMode == PushModeEachEntry && Utilities.IsNullOrEmpty(lastToken)) {
                        try {
                           this.SetFieldValue(BuildFieldName(), ValueBuffer.ToString());
                        } catch (System.Exception ex) { lastError = ex; }
                    }
                     if (inChildRow && UseSecondaryPath) { try { WriteChildValue(null, false); } catch (System.Exception ex) { lastError = ex; } }
                  }
                  if (inChildRow == false) {
                     try {
                        if (CompleteRow(token)) {
                           this.ValueIsNull = true;
                        }
                     } catch (System.Exception ex) { lastError = ex; }
                  }
                  // Pops under the same test ProcessStartToken used to push the element's
                  // value-path segment, so pushes and pops stay paired.
                  if (UseSecondaryPath && (token.Equals("]") || reader.GetIndex(depth - 1) >= minimumArrayIndex && ValuePathBuffer.ToString().Equals(ContainerPath) == false)) {
                     PopPath();
                  }
               }
            } else if (depth == 0) {
               try {
                  if (inChildRow) { try { WriteChildValue(null, false); } catch (System.Exception childError) { lastError = childError; } }
                  if (CompleteRow(token)) {
                     this.ValueIsNull = true;
                  }
                  if (batchSize > 0) {
                     FlushRows();
                  }
                  PopPath();
               } catch (System.Exception ex) { lastError = ex; }
            }
            // Closing an item inside the container lowers containerCount to mirror the rise at
            // open; an object closing as an array member is not counted.
            if (InContainer) {
               if (PathBuffer.W() >= ContainerPath.Length && (token.Equals("}") && IsInArray(depth)) == false) {
                  containerCount--;
               }
            } else {
               containerCount = -1;
            }

            // These markers describe the item just closed and drive the repeat checks on the next
            // end event.
            previousToken = depth > 0 ? reader.GetItem(depth - 1) : "";
            previousDepth = depth - 1;
            lastToken = token;
            lastArrayIndex = (token.Equals("]")) ? reader.GetIndex(depth) : -1;
         } else {
            // An empty token means an array element value; its opener is then read from the reader
            // at this depth.
            string openToken = Utilities.IsNullOrEmpty(token) ? reader.GetItem(depth) : token;
            bool isArrayValue = Utilities.IsNullOrEmpty(token) && openToken.Equals("[");
            string path = PathBuffer.ToString();
            string valuePath = UseSecondaryPath ? ValuePathBuffer.ToString() : path;
            string originalName = "";
            // A discarded value still pops its path level and updates the markers so later events
            // stay aligned.
            if (discardValue) {
               if (isArrayValue == false) { PopPath();
                  previousToken = openToken;
                  previousDepth = depth;
               } else {
                  previousToken = depth > 0 ? reader.GetItem(depth - 1) : "";
                  previousDepth = depth - 1;
               }
               lastToken = token;
            } else {
               try {
                  string fieldName = null;
                  // Field names are tried in a fixed order of rename, element-name, indexed
                  // rename, root-array, wildcard and child-row rules; the first match wins and a
                  // null fieldName means nothing is stored directly.
                  if (hasPathRenames && renamedPaths.ContainsKey(valuePath)) {
                     if (pushMode != PushModeEachEntry || Utilities.IsNullOrEmpty(token) == false) {
                        fieldName = QueueAssignment(renamedPaths, valuePath, isArrayValue);
                        if (recordElementOrder) {
                           originalName = (string)renamedPaths.l(valuePath);
                        }
                     }
                  } else if (hasNameRenames && renamedNames.ContainsKey(path)) {
                     // Skips a name whose end repeats the previous end at the same depth.
                     if (previousDepth != depth || previousToken.Equals(token) == false) {
                        fieldName = QueueAssignment(renamedNames, path, isArrayValue);
                        if (recordElementOrder) {
                           originalName = (string)renamedNames.l(path);
                        }
                     }
                  } else if (this.hasElementNames && (elementNames.ContainsKey(currentElementPath) || (elementNames.ContainsKey(path) && excludedElements.ContainsKey(path) == false))) {
                     // Element-name fields are buffered according to scope: root array, container
                     // or outside, joined with valueDelimiter; the lookup uses currentElementPath
                     // and falls back to path when the mapped name is empty.
                     if (previousDepth != depth || previousToken.Equals(token) == false || (pushMode == PushModeEachEntry && lastToken.Equals("]"))) {
                        fieldName = currentElementPath;
                        if (Utilities.IsNullOrEmpty((string)elementNames.l(currentElementPath))) {
                           fieldName = path;
                        }
                        if (isArrayValue == false || pushMode != PushModeEachEntry) {
                           if (InRootArray) {
                              if (BufferedIndexed.ContainsKey(fieldName)) {
                                 BufferedIndexed.Get(fieldName).TO(this.valueDelimiter).TO(ValueBuffer.ToString());
                              } else {
                                 BufferedIndexed.Replace(fieldName, new TextBuilder(ValueBuffer.ToString()));
                              }
                           } else if (InContainer) {
                              if (BufferedDelimited.ContainsKey(fieldName)) {
                                 BufferedDelimited.Get(fieldName).TO(this.valueDelimiter).TO(ValueBuffer.ToString());
                              } else {
                                 BufferedDelimited.Replace(fieldName, new TextBuilder(ValueBuffer.ToString()));
                              }
                           } else {
                              if (BufferedEntries.ContainsKey(fieldName)) {
                                 BufferedEntries.Get(fieldName).TO(this.valueDelimiter).TO(ValueBuffer.ToString());
                              } else {
                                 BufferedEntries.Replace(fieldName, new TextBuilder(ValueBuffer.ToString()));
                              }
                           }
                        }
                        fieldName = null; // Value is buffered, not assigned here
                     }
                  } else if (isArrayValue && hasPathRenames && renamedPaths.ContainsKey(valuePath + "[" + reader.GetIndex(depth) + "]")) {
                     fieldName = QueueAssignment(renamedPaths, valuePath + "[" + reader.GetIndex(depth) + "]", isArrayValue);
                     if (recordElementOrder) {
                        originalName = (string)renamedPaths.l(valuePath + "[" + reader.GetIndex(depth) + "]");
                     }
                  } else if (isArrayValue && hasPathRenames && renamedPaths.ContainsKey(path + "[" + reader.GetIndex(depth) + "]")) {
                     fieldName = QueueAssignment(renamedPaths, path + "[" + reader.GetIndex(depth) + "]", isArrayValue);
                     if (recordElementOrder) {
                        originalName = (string)renamedPaths.l(path + "[" + reader.GetIndex(depth) + "]");
                     }
                  } else if (InRootArray && hasPathRenames && renamedPaths.ContainsKey(path)) {
                     fieldName = path;
                     if (recordElementOrder) {
                        originalName = (string)renamedPaths.l(path);
                     }
                  } else if (InContainer && hasPathRenames && Utilities.IsNullOrEmpty(PendingPath) == false && renamedPaths.ContainsKey(FullPathBuffer.ToString())) {
                     fieldName = FullPathBuffer.ToString();
                     if (recordElementOrder) {
                        originalName = (string)renamedPaths.l(FullPathBuffer.ToString());
                     }
                  } else if (dedupeChildRows && InContainer && inChildRow == false && (lastToken.Equals("}") == false || previousToken.Equals("["))) {
                     if (containerPaths.E() == 1) {
                        fieldName = (UseSecondaryPath && skipArrayIndexes == false) ? valuePath : path;
                        if (childRowNames.ContainsKey(fieldName) == false || (isArrayValue && pushMode == PushModeWithIndex)) {
                           string childName = BuildFieldName();
                           // For a value inside an element whose parent index n is positive, a
                           // trailing separator plus n is cut from the name; with "_" and index 3,
                           // "items_3" becomes "items", so every element shares one column.
                           if (openToken.Equals("[") == false) {
                              int parentIndex = reader.GetIndex(depth - 1);
                              if (parentIndex > 0) {
                                 indexBuffer.h(0);
                                 indexBuffer.TO(nameSeparator).TO((object)parentIndex);
                                 childName = StringUtil.h(childName, 0, childName.Length - indexBuffer.W());
                              }
                           }
                           if (!IsCaseInsensitive()) {
                              childName = Utilities.ToSnakeCase(childName);
                           }
                           // In with-index mode each array slot records its own name with
                           // separator and index appended to both key and display name.
                           if (isArrayValue && pushMode == PushModeWithIndex) {
                              childRowNames.a(fieldName + nameSeparator + reader.GetIndex(depth), childName + nameSeparator + reader.GetIndex(depth));
                           } else {
                              childRowNames.a(fieldName, childName);
                           }
                        }
                        if (recordElementOrder) {
                           originalName = BuildFieldName();
                           if (!IsCaseInsensitive()) {
                              originalName = Utilities.ToSnakeCase(originalName);
                           }
                        }
                     } else {
                        fieldName = BuildFieldName();
                        if (openToken.Equals("[") == false) {
                           int parentIndex = reader.GetIndex(depth - 1);
                           if (parentIndex > 0) {
                              indexBuffer.h(0);
                              indexBuffer.TO(nameSeparator).TO((object)parentIndex);
                              fieldName = StringUtil.h(fieldName, 0, fieldName.Length - indexBuffer.W());
                           }
                        }
                        if (!IsCaseInsensitive()) {
                           fieldName = Utilities.ToSnakeCase(fieldName);
                        }
                        if (recordElementOrder) {
                           originalName = fieldName;
                        }
                     }
                  }
                  if (inChildRow) {
                     this.WriteChildValue(token, isArrayValue);
                  } else if (Utilities.IsNullOrEmpty(fieldName) == false) {
                     if (pushMode == PushModeEachEntry) {
                        if (Utilities.IsNullOrEmpty(token) == false) {
                           // In each-entry mode, a null value that repeats the same name right
                           // after an array close is skipped, so no extra null entry appears.
                           if ((this.ValueIsNull && previousDepth == depth && previousToken.Equals(token) && lastToken.Equals("]")) == false) {
                              this.SetFieldValue(fieldName, this.ValueIsNull ? null : ValueBuffer.ToString());
                              if (recordElementOrder) {
                                 this.SetFieldValue("json:repeatElementOrder", originalName); }
                           }
                        }
                     } else {
                        // In with-index mode an array value's field gets separator and index; with
                        // "_", the third element of "tags" becomes "tags_2".
                        if (isArrayValue && pushMode == PushModeWithIndex) {
                           fieldName = fieldName + nameSeparator + reader.GetIndex(depth);
                           if (recordElementOrder) { originalName = originalName + nameSeparator + reader.GetIndex(depth); }
                        }
                        // A plain value whose name repeats the previous close at the same depth is
                        // skipped unless its opener differs from the last token.
                        if ((isArrayValue == false && previousDepth == depth && previousToken.Equals(token) && openToken.Equals(lastToken) == false) == false) {
                           string rawValue = this.ValueIsNull ? null : ValueBuffer.ToString();
                           // A null closing the root array's own path is not stored, so the array
                           // name does not add an empty field.
                           if ((InRootArray && rawValue == null && path.Equals(RootArrayPath) && path.EndsWith(token)) == false) {
                              this.SetFieldValue(fieldName, this.ValueIsNull ? null : ValueBuffer.ToString());
                              if (recordElementOrder) { this.SetFieldValue("json:repeatElementOrder", originalName); }
                           }
                        }
                     }
                  }
                  // A named value closes like an element; CompleteRow acts only if the path is the
                  // container or root-array path.
                  if (openToken.Equals(token)) {
                     CompleteRow(token);
                  }
               } catch (System.Exception ex) { lastError = ex; }
               // The buffer is kept only for unnamed array values outside child rows in a mode
               // other than delimited; everything else starts the next value empty.
               if ((token.Equals("") && inChildRow == false && pushMode != PushModeDelimited) == false) {
                  ValueBuffer.h(0);
                  this.ValueIsNull = true;
               }
               // Array element values pushed no name segment at start, so only named values pop
               // here.
               if (isArrayValue == false) {
                  PopPath();
                  previousToken = openToken;
                  previousDepth = depth;
               } else {
                  previousToken = depth > 0 ? reader.GetItem(depth - 1) : "";
                  previousDepth = depth - 1;
               }
               lastToken = token;
            }
         }
      }
      /// <summary>
      /// Outside a container the value is queued under its renamed name for every row and null is
      /// returned so the caller stores nothing; inside, the key is returned for direct storing. In
      /// each-entry mode a repeated array value empties the queue first, so only the latest value
      /// stays.
      /// </summary>
      private string QueueAssignment(ExtraInfoMap names, string key, bool isArrayValue) {
         string name, result;
         if (InContainer == false) {
            name = (string)names.l(key);
            if (pendingAssignments.ContainsKey(name) == false) {
               pendingAssignments.Replace(name, new TypedList<string>());
            } else {
               if (isArrayValue && pushMode == PushModeEachEntry) {
                  pendingAssignments.Get(name).Clear();
               }
            }
            pendingAssignments.Get(name).Add(ValueBuffer.ToString());
            result = null;
         } else {
            result = key;
         }

         return result;
      }


      /// <summary>
      /// True when the item one level up on the reader stack is "["; depth 0 has no parent and
      /// gives false.
      /// </summary>
      private bool IsInArray(int depth) {
         bool result;
         if (depth < 1) {
            result = false;
         } else {
            if (reader.GetItem(depth - 1).Equals("[")) {
               result = true;
            } else {
               result = false;
            }
         }
         return result;
      }


      /// <summary>
      /// True when the item two levels up is "["; depths below 2 give false.
      /// </summary>
      private bool IsInNestedArray(int depth) {
         bool result;
         if (depth < 2) {
            result = false;
         } else {
            if (reader.GetItem(depth - 2).Equals("[")) {
               result = true;
            } else {
               result = false;
            }
         }
         return result;
      }


      /// <summary>
      /// Root-array values go to CurrentRoot so each entry forms its own pending row; all other
      /// values go to CurrentRow.
      /// </summary>
      private void SetFieldValue(string name, string value) {
         if (InRootArray) {
            StoreValue(this.CurrentRoot, name, value);
         } else {
            StoreValue(CurrentRow, name, value);
         }
      }


      /// <summary>
      /// Stores a value in the row's column for name. An unseen name takes position
      /// KeyOccurrences.W() in KeyOccurrences, and the row is sized to fit. An empty slot takes the
      /// value, an ObjectList slot gets it added, and a string slot becomes a two-item list unless
      /// ignoreRepeats keeps the first value.
      /// </summary>
      private void StoreValue(ObjectList row, string name, string value) {
         object existing = KeyOccurrences.l(name);
         int position;
         if (existing == null) {
            position = KeyOccurrences.W();
            KeyOccurrences.a(name, position);
         } else {
            position = (int)existing;
         }
         if (position >= row.GetCount()) {
            row.SetSize(position + 1);
         }
         object current = row.PeekAt(position);

         // Destructuring skips fields directly under the container or root-array path, which hold
         // one value per row.
         if (destructureArrays) {
            bool destructure = true;
            string fieldName = name;
            if (dedupeChildRows && name[0] == '/') {
               fieldName = BuildFieldName();
            }
            if (InRootArray) {
               if (PathBuffer.ToString().Equals(RootArrayPath + "/" + StringUtil.u(fieldName, fieldName.IndexOf(nameSeparator) + 1))) {
                  destructure = false;
               }
            } else if (PathBuffer.ToString().Equals(ContainerPath + "/" + fieldName)) {
               destructure = false;
            }
            if (destructure) {
               int objectDepth = reader.CountItems() - 2;
               // Inside an object that is an array element, the column becomes a list padded to
               // that element's index; for element 2 with no value yet the list gets size 2, so
               // the value added below lands at position 2.
               if (objectDepth >= 0 && reader.GetItem(objectDepth).Equals("{") && IsInArray(objectDepth)) {
                  int size = reader.GetIndex(objectDepth - 1);
                  if (current == null) {
                     if (size > 0) {
                        ObjectList values = new ObjectList();
                        values.SetSize(size);
                        row.Overwrite(values, position);
                        current = values;
                     }
                  } else if (current is ObjectList) {
                     ObjectList values = (ObjectList)current;
                     if (size > values.GetCount()) {
                        values.SetSize(size);
                     }
                  } else {
                     ObjectList values = new ObjectList();
                     values.Add((string)current);
                     if (size > values.GetCount()) {
                        values.SetSize(size);
                     }
                     row.Overwrite(values, position);
                     current = values;
                  }
               }
            }
         }
         if (current == null) {
            // A slot left null earlier and now getting a value becomes the list [null, value], so
            // the earlier null is kept in place.
            int pending = HasPendingIndex ? PendingIndexes.IndexOf(position) : -1;
            if (pending >= 0) {
               ObjectList values = new ObjectList();
               values.Add(null);
               values.Add(value);
               row.Overwrite(values, position);
               PendingIndexes.TakeAt(pending);
               if (PendingIndexes.GetCount() == 0) {
                  HasPendingIndex = false;
               }
            } else {
               row.Overwrite(value, position);
               // A null written into an empty slot is recorded in PendingIndexes for the case
               // above.
               if (value == null) {
                  PendingIndexes.Add(position);
                  HasPendingIndex = true;
               }
            }
         } else if (current is ObjectList) {
            ((ObjectList)current).Add(value);
         } else if (this.ignoreRepeats) {
            // ignoreRepeats returns before the value state is reset, so ValueBuffer keeps its
            // text.
            return;
         } else {
            ObjectList values = new ObjectList();
            values.Add((string)current);
            values.Add(value);
            row.Overwrite(values, position);
         }
         ValueBuffer.h(0);
         this.ValueIsNull = true;
      }


      /// <summary>
      /// Finishes a row when the current path is the container or root-array path and returns true;
      /// any other path returns false. At the container it writes buffered delimited values and
      /// leaves the container on its own close.
      /// </summary>
      private bool CompleteRow(string token) {
         if (InContainer) {
            string path = PathBuffer.ToString();
            if (path.Equals(ContainerPath)) {
               if (hasElementNames) {
                  ListEnumerator names = BufferedDelimited.GetKeyList();
                  while (names.HasMore()) {
                     string name = (string)names.NextItem();
                     SetFieldValue(name, BufferedDelimited.Get(name).ToString());
                  }
                  BufferedDelimited.Clear();
               }
               if (path.EndsWith(token) && Utilities.IsNullOrEmpty(token) == false) {
                  InContainer = false;
               }
               // Rows gathered from a root array are each merged with a copy of CurrentRow: empty
               // columns take the pending value, and columns filled in both become lists holding
               // both.
               if (PendingRows.GetCount() > 0) {
                  if (prefixWithContainerName) {
                     SetFieldValue(containerPrefixField, containerName); }
                  for (int index = 0; index < PendingRows.GetCount(); index++) {
                     ObjectList merged = new ObjectList();
                     ObjectList pending = (ObjectList)PendingRows.PeekAt(index);
                     merged.AddItems(CurrentRow);
                     int count = pending.GetCount();
                     if (count > CurrentRow.GetCount()) {
                        merged.SetSize(count);
                     }
                     for (int column = 0; column < count; column++) {
                        if (merged.PeekAt(column) == null) {
                           merged.Overwrite(pending.PeekAt(column), column);
                        } else if (pending.PeekAt(column) != null) {
                           object existing = merged.PeekAt(column);
                           if (existing is ObjectList) {
                              if (pending.PeekAt(column) is ObjectList) {
                                 ((ObjectList)existing).AddItems((ObjectList)pending.PeekAt(column));
                              } else {
                                 ((ObjectList)existing).Add((string)pending.PeekAt(column));
                              }
                           } else {
                              ObjectList values = new ObjectList();
                              values.Add((string)existing);
                              if (pending.PeekAt(column) is ObjectList) {
                                 values.AddItems((ObjectList)pending.PeekAt(column));
                              } else {
                                 values.Add((string)pending.PeekAt(column));
                              }
                              merged.Overwrite(values, column);
                           }
                        }
                     }
                     Rows.Add(merged);
                  }
                  PendingRows = new ObjectList();
               } else if (alwaysAddRows || !trackRootArrays) {
                  // Without pending rows the current row is added only when alwaysAddRows is set
                  // or root arrays are not tracked; it is still dropped when empty after leaving
                  // the container on a non-array close, or when the container came from a wildcard
                  // pattern.
                  if (((InContainer == false && CurrentRow.GetCount() <= 0 && token.Equals("]") == false) || (Utilities.IsNullOrEmpty(PendingPath) == false && (ContainerPath + "/*").Equals(PendingPath))) == false) {

                     if (prefixWithContainerName) {
                        SetFieldValue(containerPrefixField, containerName); }
                     Rows.Add(CurrentRow);
                  }
               }
               // Each row starts with no pending null positions, since PendingIndexes refer to
               // columns of the previous row.
               CurrentRow = new ObjectList();
               PendingIndexes.Clear();
               HasPendingIndex = false;
               return true;
            } else if (path.Equals(RootArrayPath)) {
               if (hasElementNames) {
                  ListEnumerator names = BufferedIndexed.GetKeyList();
                  while (names.HasMore()) {
                     string name = (string)names.NextItem();
                     SetFieldValue(name, BufferedIndexed.Get(name).ToString());
                  }
                  BufferedIndexed.Clear();
               }
               // At the root-array path buffered indexed values are written, the root array is
               // left on its own close, and CurrentRoot joins PendingRows while still inside or
               // when it holds values.
               if (path.EndsWith(token)) {
                  InRootArray = false;
                  RootArrayPath = "";
               }
               if (InRootArray || this.CurrentRoot.GetCount() > 0) {
                  PendingRows.Add(this.CurrentRoot);
                  this.CurrentRoot = new ObjectList();
                  PendingIndexes.Clear();
                  HasPendingIndex = false;
               }
               return true;
            }
         }
         return false;
      }


      /// <summary>
      /// Writes one value into the open child row and closes the child row when its path ends. A
      /// null token only runs the close step. The path key is built from the reader levels from
      /// childRowStart: objects add nothing, arrays add "/Row", names add "/name" or "/~empty~",
      /// and positive indexes add "[n]".
      /// </summary>
      private void WriteChildValue(string token, bool isArrayValue) {
         int depth = reader.CountItems() - 1;
         // A value repeating the same name and depth is skipped unless no array closed just
         // before.
         if (token != null && (previousDepth != depth || previousToken.Equals(token) == false || lastArrayIndex < 0)) {
            pathKeyBuffer.h(0);
            for (int level = childRowStart; level <= depth; level++) {
               if (reader.GetItem(level).Equals("{")) {
                  continue;
               } else if (reader.GetItem(level).Equals("[")) {
                  // An array that is the last level and not nested in another array adds no
                  // "/Row", so the value at index 2 of "tags" yields "/tags[2]".
                  if ((level == depth && reader.GetItem(level - 1).Equals("[") == false) == false) {
                     pathKeyBuffer.TO("/Row");
                  }
               } else {
                  pathKeyBuffer.TO("/");
                  if (Utilities.IsNullOrEmpty(reader.GetItem(level))) {
                     pathKeyBuffer.TO("~empty~");
                  } else {
                     pathKeyBuffer.TO(reader.GetItem(level));
                  }
               }
               if (reader.GetIndex(level) > 0) {
                  pathKeyBuffer.TO("[").TO((object)reader.GetIndex(level)).TO("]");
               }
            }
            if (childFormat == ModeXml) {
               childXmlWriter.SetValueAtPath(pathKeyBuffer.ToString(), ValueBuffer.ToString());
            } else if (childFormat == ModeJson) {
               // JSON array values always get an index; index 0 adds nothing above, so "[0]" is
               // added here.
               if (isArrayValue) {
                  if (pathKeyBuffer.ToString().EndsWith("]") == false) {
                     pathKeyBuffer.TO("[0]");
                  }
                  this.childJsonBuilder.AddValue(pathKeyBuffer.ToString(), ValueBuffer.ToString());
               } else if (this.lastToken.Equals("]") && previousToken.Equals(token)) {
                  // Null values are written only for nested keys, those with a slash past the
                  // first character; a null at the top level of the child row is left out.
                  if (this.ValueIsNull == false || pathKeyBuffer.ToString().IndexOf('/', 1) > 0) {
                     this.childJsonBuilder.AddValue(pathKeyBuffer.ToString() + "[0]", this.ValueIsNull ? null : ValueBuffer.ToString());
                  }
               } else if (lastToken.Equals("}") && previousToken.Equals(token)) {
                  if (this.ValueIsNull == false || pathKeyBuffer.ToString().IndexOf('/', 1) > 0) {
                     this.childJsonBuilder.AddValue(pathKeyBuffer.ToString(), this.ValueIsNull ? null : ValueBuffer.ToString());
                  }
               } else {
                  this.childJsonBuilder.AddValue(pathKeyBuffer.ToString(), ValueBuffer.ToString());
               }
            }
         }
         string path = PathBuffer.ToString();
         string fullPath = FullPathBuffer.ToString();
         // The child row ends when a non-array value closes at a registered path: its serialized
         // text is stored under that path, the literal null becomes null, and the writer is reset
         // for the next one.
         if (InContainer && isArrayValue == false) {
            if (childFormat == ModeXml) {
               if (childRowPaths.ContainsKey(path)) {
                  string content = childXmlWriter.ToString();
                  childXmlWriter.Reset();
                  SetFieldValue(path, content.Equals("null") ? null : content);
                  inChildRow = false;
               } else if (childRowPaths.ContainsKey(fullPath)) {
                  string content = childXmlWriter.ToString();
                  childXmlWriter.Reset();
                  SetFieldValue(fullPath, content.Equals("null") ? null : content);
                  inChildRow = false;
               }
            } else if (childFormat == ModeJson) {
               if (childRowPaths.ContainsKey(path)) {
                  string content = this.childJsonBuilder.ToString();
                  this.childJsonBuilder.Reset();
                  SetFieldValue(path, content.Equals("null") ? null : content);
                  inChildRow = false;
               } else if (childRowPaths.ContainsKey(fullPath)) {
                  string content = this.childJsonBuilder.ToString();
                  this.childJsonBuilder.Reset();
                  SetFieldValue(fullPath, content.Equals("null") ? null : content);
                  inChildRow = false;
               }
            }
         }
      }


      private void PopPath() { // Removes last element from current path variables
         // Each buffer's h call receives the W value saved when this level was pushed, so the pop
         // undoes the push for this level.
         PathBuffer.h(PathLengths[pathDepth]);
         if (UseSecondaryPath) {
            ValuePathBuffer.h(ValueLengths[pathDepth]);
         }
         if (trackFullPath) {
            FullPathBuffer.h(FullPathLengths[pathDepth]);
         }
         pathDepth--;
         if (hasElementNames) {
            currentElementPath = UseSecondaryPath ? ValuePathBuffer.ToString() : PathBuffer.ToString();
         }
      }


      private void GrowPathArrays() { // Increases size of current path arrays
         // All three stacks are doubled together and the levels up to pathDepth copied, keeping
         // them the same length.
         int size = ValueLengths.Length * 2;
         int[] valueLengths = new int[size];
         int[] pathLengths = new int[size];
         int[] fullPathLengths = new int[size];
         for (int level = 0; level <= pathDepth; level++) {
            valueLengths[level] = ValueLengths[level];
            pathLengths[level] = PathLengths[level];
            fullPathLengths[level] = FullPathLengths[level];
         }
         ValueLengths = valueLengths;
         PathLengths = pathLengths;
         FullPathLengths = fullPathLengths;
      }

      public static string NormalizePath(string path) {
         string result = NormalizePath(path, false);
         return result;
      }
      /// <summary>
      /// With no leading "$" the path is returned as given. For "$.a.b[0]" the dots become slashes,
      /// giving "/a/b[0]". Quoted names keep inner dots and lose quotes: "$['x.y']" becomes "/x.y",
      /// or "/[x.y]" with keepQuotedNames, where "$['a']['b']" gives "/[a]/[b]".
      /// </summary>
      public static string NormalizePath(string path, bool keepQuotedNames) { // Changes a $-style path to a slash-separated one
         string result;
         if (path.IndexOf('$') == 0) {
            path = StringUtil.u(path, 1);
            TextBuilder builder = new TextBuilder("/");
            bool quoted = false;
            char previous = '/';
            for (int index = 0; index < path.Length; index++) {
               if (path[index] == '.') {
                  if (quoted) {
                     builder.TO(".");
                  } else if (builder.S(builder.W() - 1) != '/') {
                     builder.TO("/");
                  }
               } else if (path[index] == '[') {
                  if (path[index + 1] != '\'') {
                     builder.TO("[");
                  } else if (keepQuotedNames) {
                     if (index > 1 && path[index - 1] == ']') {
                        builder.TO("/");
                     }
                     builder.TO("[");
                  } else if (builder.S(builder.W() - 1) != '/') {
                     builder.TO("/");
                  }
               } else if (path[index] == '\'') {
                  if (quoted) {
                     quoted = false;
                  } else {
                     quoted = true;
                  }
               } else if (path[index] == ']') {
                  // A "]" right after a closing quote is dropped unless quoted names keep their
                  // brackets.
                  if (previous != '\'' || keepQuotedNames) {
                     builder.TO(']');
                  }
               } else {
                  builder.TO(path[index]);
               }
               previous = path[index];
            }
            result = builder.ToString();
         } else {
            result = path;
         }
         return result;
      }
      /// <summary>
      /// Parse events, information and warnings are accepted and ignored.
      /// </summary>
      public void OnParseEvent(int code, string message) { }
      public void OnParseInfo(string message) { }
      public void OnParseWarning(string message) { }
   }
}

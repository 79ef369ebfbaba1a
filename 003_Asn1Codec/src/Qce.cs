/*
 * Matches a path expression against nodes that are visited one at a time, and keeps a separate
 * record of an element's namespaces. XmlNamespaceScope holds an element id, a list of element
 * namespaces, a list of used namespaces and a list of defaults, and NameMatchSet does the lookups
 * in them. NamespacePath parses one step into a name, an attribute name=value test, a depth, or a
 * name with one bracketed predicate. NamespaceResolver.Resolve turns a whole expression into a
 * mode and a list of steps. For a '/'-separated expression, Update is called for each node with
 * its parent and Matches is called for that node, and NamespaceCursor objects record how far each
 * branch has matched.
 */
using System;
using System.Collections;
using System.Text;

using System.Security.Cryptography;
using System.IO;

namespace Asn1Codec
{
    /// <summary>
    /// Keeps the namespace state of one element: an id, which is -1 after Reset, the element
    /// namespaces in namespaces.Left, the used namespaces in namespaces.Right, and a separate list
    /// of defaults.
    /// </summary>
    internal sealed class XmlNamespaceScope
    {
        private int elementId;
        private StringList defaultNamespaces;
        private DateComponents.Links namespaces;
        public XmlNamespaceScope()
        {
            // Both sides of the pair are set before Reset is called, because Reset calls methods
            // on namespaces.Left and namespaces.Right.
            namespaces = new DateComponents.Links();
            Object elementList = new StringList();
            namespaces.Left = (StringList) elementList;
            defaultNamespaces = new StringList();
            Object usedList = new StringList();
            namespaces.Right = (StringList) usedList;
            Reset();
        }
        public void Reset()
        {
            namespaces.Right.K();
            elementId = -1;
            namespaces.Left.K();
            defaultNamespaces.K();
        }
        public int GetElementId()
        {
            int id = elementId;
            return id;
        }
        public void SetElementId(int id)
        {
            elementId = id;
        }
        /// <summary>
        /// Gives namespaces.Left to the NameMatchSet's CopyValuesTo and the defaults list to
        /// AddMissingValues, so the node's data fills both lists of this scope.
        /// </summary>
        public void ApplyNamespaces(NameMatchSet index)
        {
            index.CopyValuesTo(namespaces.Left);
            index.AddMissingValues(defaultNamespaces);
        }
        public bool ContainsNamespace(string name, ByteBuffer2 value)
        {
            // Looks in both the element list and the defaults list, and passes value to TryLookup
            // as well.
            bool found = NameMatchSet.TryLookup(namespaces.Left, defaultNamespaces, name, value);
            return found;
        }
        /// <summary>
        /// Walks the used-namespace list from the front and stops at the first entry that jj
        /// accepts for the given name.
        /// </summary>
        public bool HasNamespace(string name)
        {
            Object buffer = new ByteBuffer2();
            (buffer as ByteBuffer2).i(name);
            int index = 0;

            while (index < namespaces.Right.r())
            {
                if ((buffer as ByteBuffer2).jj(namespaces.Right.a(index)))
                {
                    return true;
                }
                index++;
            }
            return false;
        }
        public int GetUsedNamespaceCount()
        {
            int count = namespaces.Right.r();
            return count;
        }
        /// <summary>
        /// Checks with HasNamespace first, so adding a name that is already used leaves the list
        /// unchanged and no duplicates build up.
        /// </summary>
        public void AddUsedNamespace(string name)
        {
            bool present = HasNamespace(name);
            if (!present)
            {
                namespaces.Right.j(name);
            }
        }
        /// <summary>
        /// Scans from the end and stops after one hit, so if duplicates were present only the last
        /// matching entry is removed. A name that is not found changes nothing.
        /// </summary>
        public void RemoveUsedNamespace(string name)
        {
            Object buffer = new ByteBuffer2();
            ((ByteBuffer2)buffer).i(name);
            int index = namespaces.Right.r() - 1;
            while (index >= 0)
            {
                bool different = !(buffer as ByteBuffer2).jj(namespaces.Right.a(index));
                if (!different)
                {
                    namespaces.Right.O(index);
                    break;
                }
                index--;
            }
        }
        public void CopyNamespacesTo(StringList target)
        {
            // The target is reset first, so it ends up holding only the used namespaces, in the
            // same order as this scope.
            target.K();
            int index = 0;
            while (index < namespaces.Right.r())
            {
                target.j(namespaces.Right.a(index));
                index++;
            }
        }
        /// <summary>
        /// Builds a debugging string with the element id (-1 after Reset), then the used list, then
        /// the element list, each after its own label.
        /// </summary>
        public override string ToString()
        {
            Object text = new ByteBuffer2();
            (text as ByteBuffer2).i("XmlElementId:");
            ((ByteBuffer2)text).O(elementId.ToString());
            ((ByteBuffer2)text).O(" UsedNS:");
            ((ByteBuffer2)text).O(namespaces.Right.ToString());
            ((ByteBuffer2)text).O(" EleNS:");
            (text as ByteBuffer2).O(namespaces.Left.ToString());
            return ((ByteBuffer2) text).ToString();
        }
        /// <summary>
        /// SymmetricAlgorithm.CreateDecryptor() with no arguments uses the algorithm's current Key
        /// and IV, so both must already be set.
        /// </summary>
        internal static ICryptoTransform CreateDecryptorFor<T0>(T0 algorithm, int first, int second) where T0 : SymmetricAlgorithm
        {
            ICryptoTransform transform = algorithm.CreateDecryptor();
            return transform;
        }
        internal static string GetEncodingWebName<T0>(T0 encoding, char marker, int seed) where T0 : Encoding
        {
            // Encoding.WebName is the encoding name registered with IANA, for example "utf-8".
            string name = encoding.WebName;
            return name;
        }
    }
    /// <summary>
    /// Holds one parsed path step: an optional name, an optional attribute name/value pair, and an
    /// optional depth that is -1 when absent.
    /// </summary>
    internal sealed class NamespacePath
    {
        private int depth;
        private ByteBuffer2 attributeName = new ByteBuffer2();
        private ByteBuffer2 attributeValue = new ByteBuffer2();
        private ByteBuffer2 path = new ByteBuffer2();
        public NamespacePath()
        {
            Reset();
        }
        public void Reset()
        {
            depth = -1;
            attributeName.K();
            attributeValue.K();
            path.K();
        }
        private void KeepRange(ByteBuffer2 buffer, int start, int end)
        {
            buffer.N(start, end);
        }
        private void KeepFrom(ByteBuffer2 buffer, int start)
        {
            buffer.jO(start);
        }
        /// <summary>
        /// Returns 0 (ok) or 1 (invalid). Reset runs first, so any earlier parse leaves nothing
        /// behind. A step tested with "@" is parsed whole as an attribute test. Otherwise the step
        /// must have either no brackets at all, which makes it a plain name, or a "[" before a "]"
        /// with a predicate between them. Any other mix of brackets is rejected.
        /// </summary>
        public int ParsePath(string text)
        {
            Reset();
            Object step = new ByteBuffer2();
            ((ByteBuffer2)step).i(text);
            int open, close;
            Object predicate;
            int result;
            if ((step as ByteBuffer2).jc("@"))
            {
                result = ParseAttribute(((ByteBuffer2)step).Q());
            }
            else
            {
                // Only the positions returned for "[" and "]" are compared. So an input that has
                // just one kind of bracket, or a "]" before the "[", ends in the final else and
                // returns 1.
                open = ((ByteBuffer2)step).jS("[");
                close = (step as ByteBuffer2).jS("]");
                if (open >= 0 && close > open)
                {
                    predicate = new ByteBuffer2();
                    path.i(text);
                    // The name is cut with the bounds 0 to the "[" position, the predicate with
                    // the bounds just after "[" up to "]", and the remainder from just past "]".
                    KeepRange(path, 0, open);
                    path.Y();
                    ((ByteBuffer2)predicate).i(text);
                    KeepRange(predicate as ByteBuffer2, open + 1, close);
                    ((ByteBuffer2)predicate).Y();
                    KeepFrom((ByteBuffer2)step, close + 1);
                    ((ByteBuffer2)step).Y();
                    // When the remainder left after "]" is non-empty, the step is rejected and the
                    // name already taken is cleared, so HasPath is false after a failed parse.
                    if (((ByteBuffer2)step).S() > 0)
                    {
                        path.K();
                        result = 1;
                    }
                    else if ((predicate as ByteBuffer2).jc("@"))
                    {
                        result = ParseAttribute((predicate as ByteBuffer2).Q());
                    }
                    else
                    {
                        result = ParseIndex((predicate as ByteBuffer2).Q());
                    }
                }
                else if (open < 0 && close < 0)
                {
                    // A step with no brackets keeps only a name, so HasNameValuePairs and HasDepth
                    // stay false.
                    path.i(text);
                    path.Y();
                    result = 0;
                }
                else
                {
                    result = 1;
                }
            }
            return result;
        }
        public bool HasDepth()
        {
            // Depth is -1 after Reset, and ParseIndex only keeps positive values, so 0 and
            // negative values never count as a depth.
            bool hasDepth = depth > 0;
            return hasDepth;
        }
        public bool HasNameValuePairs()
        {
            // Both the name and the value must be non-empty. A failed ParseAttribute clears both.
            bool hasPair = attributeName.S() > 0 && attributeValue.S() > 0;
            return hasPair;
        }
        public bool HasPath()
        {
            bool hasPath = path.S() > 0;
            return hasPath;
        }
        public string GetPath()
        {
            string text = path.Q();
            return text;
        }
        public int GetDepth()
        {
            int value = depth;
            return value;
        }
        public bool MatchesName(NameMatchSet node)
        {
            Object value = new ByteBuffer2();
            // TryMatchPrefix fills value with what the node holds for attributeName. The node
            // matches only when that call succeeds and the value it returned equals the parsed
            // attribute value.
            bool matched = node.TryMatchPrefix(attributeName.Q(), (ByteBuffer2)value) && (value as ByteBuffer2).jj(attributeValue.Q());
            return matched;
        }
        /// <summary>
        /// Accepts the node in two cases. The first is when its payload equals the stored name. The
        /// second test builds ':' followed by the name and checks it against the payload with jH.
        /// That colon form must be strictly shorter than the payload, so the payload must have at
        /// least one more character.
        /// </summary>
        public bool MatchesPath(NameMatchSet node)
        {

            if (path.jj(node.GetPayload()))
            {
                return true;
            }
            Object actual = new ByteBuffer2();
            (actual as ByteBuffer2).O(node.GetPayload());
            Object suffix = new ByteBuffer2();
            (suffix as ByteBuffer2).O(":");
            (suffix as ByteBuffer2).O(path.Q());
            if ((suffix as ByteBuffer2).S() < ((ByteBuffer2)actual).S() && ((ByteBuffer2)actual).jH(((ByteBuffer2)suffix).Q()))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Accepts the text only when the "@" test passes and the '=' position is above 0. The name
        /// is cut with bounds 1 and that position, and the value is cut from just past the '='. In
        /// every other case both buffers are cleared and 1 is returned.
        /// </summary>
        private int ParseAttribute(string text)
        {
            Object buffer = new ByteBuffer2();
            ((ByteBuffer2)buffer).i(text);
            int separator;
            if ((buffer as ByteBuffer2).jc("@"))
            {
                separator = (buffer as ByteBuffer2).jV('=');
                if (separator > 0)
                {
                    attributeName.i((buffer as ByteBuffer2).Q());
                    attributeValue.i(((ByteBuffer2)buffer).Q());
                    KeepRange(attributeName, 1, separator);
                    KeepFrom(attributeValue, separator + 1);
                    attributeName.Y();
                    attributeValue.Y();
                    return 0;
                }
            }
            attributeName.K();
            attributeValue.K();
            return 1;
        }
        private int ParseIndex(string text)
        {
            Object buffer = new ByteBuffer2();
            (buffer as ByteBuffer2).i(text);
            // The depth is whatever r() yields for the predicate text. Only a positive result is
            // kept. Otherwise depth goes back to -1 and 1 is returned.
            depth = (buffer as ByteBuffer2).r();
            int result;
            if (depth > 0)
            {
                result = 0;
            }
            else
            {
                depth = -1;
                result = 1;
            }
            return result;
        }
        internal static nsoftware.Sys.Internal.Public.CERT_PUBLIC_KEY_INFO LoadPublicKeyInfo(IntPtr context, int flags, short marker)
        {
            nsoftware.Sys.Internal.Public.CERT_PUBLIC_KEY_INFO info = default(nsoftware.Sys.Internal.Public.CERT_PUBLIC_KEY_INFO);
            // Delegates to CertLib with the raw certificate context pointer. The other parameters
            // are not read.
            info = nsoftware.Sys.Internal.Public.CertLib.GetSubjectPublicKeyInfo(context);
            return info;
        }
        internal static IntPtr GetCertChain(IntPtr context, int flags, short first, short second)
        {
            IntPtr chain = default(IntPtr);
            // Returns the chain context from CertMgrLib for the given context and flags. The short
            // parameters are not read.
            chain = nsoftware.Sys.Internal.Public.CertMgrLib.GetChainContext(context, flags);
            return chain;
        }
        /// <summary>
        /// A plain field holder. No behavior is defined for it here.
        /// </summary>
        internal sealed class PathSnapshot
        {
            internal StreamAdapter payload;
            internal long version;
            internal PathSnapshot()
            {
            }
        }
    }
    /// <summary>
    /// Progress of one matching branch. slot.r is the index of the next step to match. slot.O is
    /// the node whose children this cursor waits for. slot.F is the last child seen. stepCount
    /// counts every child seen, and slot.v counts only the children that pass nameFilter.
    /// </summary>
    internal sealed class NamespaceCursor
    {
        private int stepCount;
        private PgpKeyRing.PacketSlot slot;
        private ByteBuffer2 nameFilter = new ByteBuffer2();
        public NamespaceCursor()
        {
            Reset();
        }
        /// <summary>
        /// slot.r starts at -1 and both node references start as null. NamespaceResolver calls
        /// SetIndex and SetCurrent before it stores a cursor in its list.
        /// </summary>
        public void Reset()
        {
            nameFilter.K();
            stepCount = 0;
            slot.v = 0;
            slot.r = -1;
            slot.O = null;
            slot.F = null;
        }
        public int GetIndex()
        {
            int index = slot.r;
            return index;
        }
        public NameMatchSet GetCurrent()
        {
            Object current = slot.O;
            return current as NameMatchSet;
        }
        public NameMatchSet GetLast()
        {
            Object last = slot.F;
            return (NameMatchSet) last;
        }
        public void SetIndex(int index)
        {
            slot.r = index;
        }
        public void SetCurrent(NameMatchSet node)
        {
            slot.O = node as NameMatchSet;
        }
        public void AddName(string name)
        {
            nameFilter.i(name);
        }
        /// <summary>
        /// Called for each child of the current node, in order. For example, with filter "item" and
        /// children "b", "item", "item", after the third call stepCount is 3 and slot.v is 2.
        /// Matches compares these counts with a step's depth.
        /// </summary>
        public void Advance(NameMatchSet node)
        {
            slot.F = node as NameMatchSet;
            stepCount++;
            if (((ByteBuffer2)nameFilter).S() > 0 && NameMatches(node, ((ByteBuffer2) nameFilter).Q()))
            {
                slot.v++;
            }
        }
        /// <summary>
        /// The node must be the most recent child passed to Advance. The name and attribute checks
        /// apply only when the step has them. A depth is checked against the position among all
        /// children (stepCount) when the step has no name, and against the position among children
        /// with that name (slot.v) when it does.
        /// </summary>
        public bool Matches(NameMatchSet node, NamespacePath step)
        {
            if (slot.F != node)
            {
                return false;
            }
            if (step.HasPath() && !NameMatches(node, step.GetPath()))
            {
                return false;
            }
            if (step.HasDepth())
            {
                if (!step.HasPath() && stepCount != step.GetDepth())
                {
                    return false;
                }
                if (step.HasPath() && slot.v != step.GetDepth())
                {
                    return false;
                }
            }
            if (step.HasNameValuePairs() && !step.MatchesName(node))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Uses the same test as NamespacePath.MatchesPath: either the text equals the payload
        /// exactly, or a shorter ':'+name form passes jH against the payload.
        /// </summary>
        private bool NameMatches(NameMatchSet node, string name)
        {
            Object expected = new ByteBuffer2();
            (expected as ByteBuffer2).i(name);
            if ((expected as ByteBuffer2).jj(node.GetPayload()))
            {
                return true;
            }
            Object actual = new ByteBuffer2();
            (actual as ByteBuffer2).O(node.GetPayload());
            Object suffix = new ByteBuffer2();
            ((ByteBuffer2)suffix).O(":");
            ((ByteBuffer2)suffix).O((expected as ByteBuffer2).Q());
            if (((ByteBuffer2)suffix).S() < ((ByteBuffer2)actual).S() && (actual as ByteBuffer2).jH(((ByteBuffer2)suffix).Q()))
            {
                return true;
            }
            return false;
        }
        internal static double ParseNumber<T0>(T0 text, char first, char second) where T0 : class
        {
            // double.Parse uses the current culture and throws on null or badly formed text. The
            // cast throws InvalidCastException when T0 is not string.
            double number = double.Parse((string)(object)text);
            return number;
        }
        internal static void SetCreationTime<T0>(T0 file, DateTime time, short first, int second) where T0 : FileSystemInfo
        {
            // FileSystemInfo.CreationTime is read as local time.
            file.CreationTime = time;
        }
        /// <summary>
        /// A plain field holder. No behavior is defined for it here.
        /// </summary>
        internal sealed class CursorSnapshot
        {
            internal string name;
            internal string namespaceUri;
            internal long offset;
            internal string prefix;
            internal CursorSnapshot()
            {
            }
        }
    }
    internal sealed partial class NamespaceResolver
    {
        private const int ModeAttribute = 0;
        private const int ModeName = 1;
        private const int ModePath = 2;
        private const int ModeAll = 3;
        private const int ResultOk = 0;
        private const int ResultInvalid = 1;
        /// <summary>
        /// One of the Mode constants, set by Resolve and read by Matches. Reset puts it back to
        /// ModeAttribute (0).
        /// </summary>
        private int mode;
        /// <summary>
        /// Keeps the expression exactly as it was passed to Resolve, untrimmed.
        /// </summary>
        private ByteBuffer2 rawPath;
        /// <summary>
        /// The parsed NamespacePath steps of a '/'-separated expression, in order.
        /// </summary>
        private EntryList steps;
        public NamespaceResolver()
        {
            // resolverState.Q holds the single step used in the attribute and name modes.
            // resolverState.j holds the list of live NamespaceCursor objects for path mode.
            resolverState = new PgpContainer.ResolverState();
            rawPath = new ByteBuffer2();
            var path = new NamespacePath();
            resolverState.Q = (NamespacePath) path;
            steps = new EntryList();
            var cursors = new EntryList();
            resolverState.j = cursors as EntryList;
            Reset();
        }
        public void Reset()
        {
            mode = 0;
            rawPath.K();
            resolverState.Q.Reset();
            TableInfoCollection.ClearArrayList<ArrayList>(steps, 400, 499);
            resolverState.j.Clear();
        }
        public string GetRawPath()
        {
            Object text = rawPath.Q();
            return text as string;
        }
        /// <summary>
        /// Chooses a mode from the trimmed text. Empty text or "/" means ModeAll. Text tested with
        /// "@" means one attribute test. Text tested with "/" means a list of steps. Anything else
        /// means one name. Returns 0 or 1. On failure, mode keeps the value that Reset gave it.
        /// </summary>
        public int Resolve(string path)
        {
            Reset();
            Object trimmed = new ByteBuffer2();
            (trimmed as ByteBuffer2).i(path);
            ((ByteBuffer2)trimmed).Y();
            rawPath.i(path);
            int result = 0;
            if ((trimmed as ByteBuffer2).S() == 0 || ((ByteBuffer2) trimmed).jj("/"))
            {
                mode = 3;
            }
            else if ((trimmed as ByteBuffer2).jc("@"))
            {
                // The untrimmed path is passed here. ParsePath itself only succeeds for the
                // attribute form or a plain or bracketed step.
                result = resolverState.Q.ParsePath(path);
                if (result == 0)
                {
                    mode = 0;
                }
            }
            else if ((trimmed as ByteBuffer2).jc("/"))
            {
                Object part = new ByteBuffer2();
                Object reader = new QueryStringReader();
                ((QueryStringReader)reader).f(path, "/");
                while (((QueryStringReader)reader).Q())
                {
                    ((ByteBuffer2)part).i(((QueryStringReader)reader).b());
                    (part as ByteBuffer2).Y();
                    if (((ByteBuffer2)part).S() > 0)
                    {
                        Object step = new NamespacePath();
                        result = (step as NamespacePath).ParsePath((part as ByteBuffer2).Q());
                        if (result != 0)
                        {
                            // Returns at the first bad step. Steps parsed before it stay in the
                            // list, but mode stays at its Reset value.
                            return result;
                        }
                        DavLockEntry.AddAndGetIndex<ArrayList, Object>(steps, (NamespacePath)step, 'Ę', 264);
                    }
                }
                if (result == 0)
                {
                    // If no piece has content, as with "//", the expression matches everything.
                    mode = steps.ItemCount() > 0 ? 2 : 3;
                }
            }
            else
            {
                result = resolverState.Q.ParsePath(path);
                // A single name without a leading "/" may not carry a predicate. Both name=value
                // and depth forms are rejected, so only a bare name reaches ModeName.
                if (resolverState.Q.HasNameValuePairs() || resolverState.Q.HasDepth())
                {
                    result = 1;
                }
                if (result == 0)
                {
                    mode = 1;
                }
            }
            return result;
        }
        /// <summary>
        /// In path mode only the newest cursor is consulted. For example, with steps "a" and "b",
        /// Update on root "a" creates a cursor at index 1 with filter "b". Update for child "b"
        /// calls Advance on it. Matches("b") then sees index 1 as the final step and returns true.
        /// </summary>
        public bool Matches(NameMatchSet node)
        {
            if (mode == 3)
            {
                return true;
            }
            if (mode == 0)
            {
                return resolverState.Q.MatchesName(node);
            }
            if (mode == 1)
            {
                return resolverState.Q.MatchesPath(node);
            }
            if (mode == 2)
            {
                if (resolverState.j.ItemCount() == 0)
                {
                    return false;
                }
                Object cursor;
                cursor = (NamespaceCursor) resolverState.j.GetLast();
                // A cursor with no child seen yet reports a match only when all steps have been
                // consumed. This happens when a one-step path matches the root in Update.
                if (((NamespaceCursor)cursor).GetLast() == null)
                {
                    if ((cursor as NamespaceCursor).GetIndex() >= steps.ItemCount())
                    {
                        return true;
                    }
                }
                else if ((cursor as NamespaceCursor).GetIndex() < steps.ItemCount())
                {
                    Object step = (NamespacePath) steps.GetItemAt((cursor as NamespaceCursor).GetIndex());
                    if (((NamespaceCursor)cursor).Matches(node, (NamespacePath)step))
                    {
                        // A match on the final step reports the node. A match on an earlier step
                        // pushes a new cursor that waits for this node's children at the next
                        // index, filtered by the next step's name.
                        if ((cursor as NamespaceCursor).GetIndex() == steps.ItemCount() - 1)
                        {
                            return true;
                        }
                        Object next = new NamespaceCursor();
                        ((NamespaceCursor)next).SetCurrent(node);
                        ((NamespaceCursor)next).SetIndex((cursor as NamespaceCursor).GetIndex() + 1);
                        if (steps.ItemCount() > ((NamespaceCursor) cursor).GetIndex() + 1)
                        {
                            Object nextStep = (NamespacePath)steps.GetItemAt(((NamespaceCursor)cursor).GetIndex() + 1);
                            ((NamespaceCursor)next).AddName(((NamespacePath)nextStep).GetPath());
                        }
                        DavLockEntry.AddAndGetIndex<ArrayList, Object>(resolverState.j, next as NamespaceCursor, 'ǒ', 450);
                    }
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Must be called for each node before Matches for that node, and only in path mode. A null
        /// parent marks a new root and restarts all cursor state.
        /// </summary>
        public void Update(NameMatchSet parent, NameMatchSet node)
        {
            if (mode != 2)
            {
                return;
            }
            if (parent == null)
            {
                TableInfoCollection.ClearArrayList<ArrayList>(resolverState.j, 101, 6);
                Object cursor = new NamespaceCursor();
                ((NamespaceCursor) cursor).SetCurrent(node);
                Object first;
                first = (NamespacePath) steps.GetItemAt(0);
                bool started = false;
                // A first step with a predicate is tested against the root's children, so the
                // cursor starts at index 0. A plain first step is tested against the root itself,
                // and on a match the cursor starts at index 1. If neither applies, no cursor is
                // stored and nothing under this root matches.
                if (((NamespacePath)first).HasNameValuePairs() || ((NamespacePath) first).HasDepth())
                {
                    (cursor as NamespaceCursor).SetIndex(0);
                    started = true;
                }
                else if ((first as NamespacePath).MatchesPath(node))
                {
                    (cursor as NamespaceCursor).SetIndex(1);
                    started = true;
                }
                // With a single plain step that matched the root, the index equals the step count.
                // No filter is set then, and Matches returns true for the root.
                if (steps.ItemCount() > ((NamespaceCursor)cursor).GetIndex())
                {
                    Object second = (NamespacePath)steps.GetItemAt(((NamespaceCursor)cursor).GetIndex());
                    ((NamespaceCursor)cursor).AddName(((NamespacePath) second).GetPath());
                }
                if (started)
                {
                    DavLockEntry.AddAndGetIndex<ArrayList, Object>(resolverState.j, (NamespaceCursor) cursor, '̙', 777);
                }
                return;
            }
            int index = 0;
            while (index < resolverState.j.ItemCount())
            {
                Object existing = (NamespaceCursor) resolverState.j.GetItemAt(index);
                // Each cursor waiting on this parent sees the new child. All cursors after it are
                // dropped, because they belonged to deeper branches that the traversal has now
                // left.
                if ((existing as NamespaceCursor).GetCurrent() == parent)
                {
                    ((NamespaceCursor)existing).Advance(node);
                    int last = resolverState.j.ItemCount() - 1;
                    while (last > index)
                    {
                        resolverState.j.RemoveAtIndex(last);
                        last--;
                    }
                }
                index++;
            }
        }
    }
}

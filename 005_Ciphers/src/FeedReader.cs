using SgmlParser = Asn1Codec.XmlParser;
using FormatTemplate = Asn1Codec.FormatParser;
using AnnotationSource = Asn1Codec.FeedElement;
namespace Ciphers {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;
    using MelmeTro.FeedOps;
    internal sealed class FeedReader {
        internal const int HeaderSize = 4;
        private SequenceState.PayloadBuffer buffer;
        /// <summary>
        /// Any failure while opening or reading, including a bad signature, reaches the caller as a
        /// CodecException wrapping the original exception.
        /// </summary>
        public void Load(SgmlParser document, string filename) {
            Stream inStream = null;
            try {
                inStream = new FileStream(filename, FileMode.Open);
                this.ReadSignature(inStream);
                // The document is reset only after the signature check passes, so a file with a
                // bad signature leaves the existing document as it was.
                document.ResetDocument();
                document.SetStandalone(true);
                document.documentRoot = this.ReadNode(inStream, document, null);
            }
            catch (Exception ex) {
                throw new CodecException(ex);
            }
            finally {
                // Errors while closing are ignored so they cannot hide the exception that ended
                // the load.
                if (inStream != null) {
                    try {
                        inStream.Close();
                    }
                    catch (IOException) {
                    }
                }
            }
        }
        private void ReadSignature(Stream instream) {
            byte[] signature = new byte[2];
            int numBytesRead = instream.Read(signature, 0, signature.Length);
            // A file shorter than two bytes fails here as well, because the count of bytes read
            // must equal the signature length.
            if (numBytesRead != signature.Length || signature[0] != 7 || signature[1] != 2) {
                throw new CodecException(204, "Invalid signature found in file");
            }
        }
        /// <summary>
        /// Builds the tree depth-first without recursion, so deep trees cannot exhaust the call
        /// stack. Each stack frame pairs a node with the number of its children still to read.
        /// </summary>
        private FeedNode ReadNode(Stream inStream, SgmlParser mirorelDocument, FeedNode parent) {
            int children;
            FeedNode root = this.ReadNodeData(inStream, mirorelDocument, parent, out children);
            Stack<FeedNode> nodes = new Stack<FeedNode>();
            Stack<int> remaining = new Stack<int>();
            nodes.Push(root);
            remaining.Push(children);
            while (nodes.Count > 0) {
                // A node is attached to its parent only once its whole subtree has been read. Each
                // parent therefore receives its children in file order.
                if (remaining.Peek() <= 0) {
                    FeedNode done = nodes.Pop();
                    remaining.Pop();
                    if (nodes.Count > 0) {
                        nodes.Peek().AppendChild(done);
                    }
                    continue;
                }
                // The count is decremented before the child is read. For a root with 2 children
                // the counts go 2, 1, 0, and the root is popped at 0.
                remaining.Push(remaining.Pop() - 1);
                FeedNode child = this.ReadNodeData(inStream, mirorelDocument, nodes.Peek(), out children);
                nodes.Push(child);
                remaining.Push(children);
            }
            return root;
        }
        /// <summary>
        /// The field order in the file is name, prefix, node name, entries and then child count.
        /// Every node shares the one namespace list held in the buffer.
        /// </summary>
        private FeedNode ReadNodeData(Stream inStream, SgmlParser mirorelDocument, FeedNode parent, out int children) {
            string name = this.ReadString(inStream);
            string prefix = this.ReadString(inStream);
            ResourcePath qname = this.ResolveName(mirorelDocument, name, prefix);
            string nodeName = this.ReadString(inStream);
            ObjectList prefixMap = this.ReadEntries(inStream, mirorelDocument);
            FeedNode node = new FeedNode(parent, qname, prefixMap, this.buffer.Source, 0, 0, mirorelDocument, -1);
            node.nameIndex.AppendString(nodeName);
            children = this.ReadInt(inStream);
            return node;
        }
        private ObjectList ReadEntries(Stream instream, SgmlParser document) {
            int size = this.ReadInt(instream);
            // Rejects a negative count, or a count larger than the bytes left in the file, before
            // any list is allocated.
            if (size < 0 || size > instream.Length - instream.Position) {
                throw new CodecException(204, "Invalid entry count found in file");
            }
            ObjectList entries = new ObjectList(size);
            for (int i = 0; i < size; ++i) {
                entries.Add(this.ReadEntry(instream, document));
            }
            return entries;
        }
        private NamedValue ReadEntry(Stream instream, SgmlParser document) {
            string name = this.ReadString(instream);
            string prefix = this.ReadString(instream);
            ResourcePath qname = this.ResolveName(document, name, prefix);
            string val = this.ReadString(instream);
            return new NamedValue(qname.Host, qname.Prefix, qname.Source, val);
        }
        private string ReadString(Stream instream) {
            string val;
            int length = this.ReadInt(instream);
            // A zero length returns at once, so empty strings never reach the bound check or the
            // read.
            if (length == 0) {
                return "";
            }
            if (length < 0 || length > instream.Length - instream.Position) {
                throw new CodecException(204, "Invalid string length found in file");
            }
            byte[] bytes = new byte[length];
            // The stream may return fewer bytes than asked for, so only the bytes actually read
            // are decoded.
            length = instream.Read(bytes, 0, length);
            val = Asn1Codec.PemEncodingHelper.DecodeRangeDefault(bytes, 0, length);
            return val;
        }
        private ResourcePath ResolveName(SgmlParser document, string name, string prefix) {
            string ln = name;
            int index = DotIndexFinder.f<string>(name, ':', 350, 312);
            string uri = "";
            // The name is split at its first colon only when the colon is not its first character.
            // "ns:item" gives namespace "ns" and local name "item", while ":item" keeps the whole
            // name with an empty namespace.
            if (index > 0) {
                uri = ByteConverter.Substring(name, 0, index);
                ln = ByteConverter.SubstringFromIndex(name, index + 1);
            }
            this.RegisterNamespace(uri, prefix);
            ResourcePath qname = document.GetOrAddNamespace(name, uri, ln, prefix);
            return qname;
        }
        /// <summary>
        /// Adds each namespace and prefix pair only once, using a linear search, so the list grows
        /// only with distinct pairs.
        /// </summary>
        private void RegisterNamespace(string n, string ns) {
            for (int i = 0; i < this.buffer.Source.GetCount(); ++i) {
                NamespaceDeclaration nsn = (NamespaceDeclaration)this.buffer.Source.Get(i);
                if (ObjectStack.AreStringsEqual<string, string>(n, nsn.GetPrefix(), 260, 378) && ObjectStack.AreStringsEqual<string, string>(ns, nsn.GetValue(), 16, 110)) {
                    return;
                }
            }
            this.buffer.Source.Add(new NamespaceDeclaration(ns, n));
        }
        private int ReadInt(Stream instream) {
            int offset = 0;
            // Read can return fewer bytes than asked for, so the loop continues until all 4 bytes
            // arrive. Running out of data first throws.
            while (offset < 4) {
                int read = instream.Read(this.buffer.Bytes, offset, 4 - offset);
                if (read <= 0) {
                    throw new CodecException(204, "Unexpected end of file");
                }
                offset += read;
            }
            // Integers are stored big-endian. Every integer reuses the same 4-byte buffer, so an
            // instance must not read two streams at once.
            int multi = Asn1Codec.PemEncodingHelper.ReadUnsignedIntBE(this.buffer.Bytes, 0, 4);
            return multi;
        }
        public FeedReader() {
            this.buffer = new SequenceState.PayloadBuffer();
            this.buffer.Bytes = new byte[4];
            this.buffer.Source = new ObjectList();
        }
        [StructLayout(LayoutKind.Auto)]
        internal struct ParseFrame {
            internal FormatTemplate Node;
            internal bool HasValue;
            internal string Text;
            internal AnnotationSource Parent;
        }
        /// <summary>
        /// This returns the real result only when the two characters XOR to 26. Otherwise it
        /// returns true.
        /// </summary>
        internal static bool IsAssignable<T0, T1>(T0 type, T1 other, char first, char second) where T0 : Type where T1 : Type {
            if ((first ^ second) - 26 == 0) {
                return type.IsAssignableFrom(other);
            }
            return true;
        }
        internal static string ToLowerKey<T0>(T0 value, char first, char second) where T0 : class {
            if ((second ^ first) - 26 == 0) {
                return ((string)(object)value).ToLowerInvariant();
            }
            return null;
        }
        internal static StringComparer GetOrdinalComparer(char first, char second) {
            if ((second ^ first) - 26 == 0) {
                return StringComparer.Ordinal;
            }
            return null;
        }
    }
}

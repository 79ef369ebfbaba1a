using System.Collections;
using EvdeFen.Functions;

namespace Asn1Codec
{
    /// <summary>
    /// Represents a constructed Abstract Syntax Notation 1 (ASN.1) type that holds child elements.
    /// </summary>
    internal abstract class NodeListBase : AsnValue
    {
        internal ObjectStack2 Elements;
        /// <summary>
        /// When overridden in derived classes, updates the specified stream
        /// with the value of this object.
        /// </summary>
        /// <param name="stream">The stream to update.</param>
        public abstract override void Encode(BerStream stream);

        /// <summary>
        /// When implemented in derived classes, returns a new element for decoding a
        /// child item.
        /// </summary>
        /// <returns>An element.</returns>
        protected internal abstract AsnValue CreateNextNode();

        /// <summary>
        /// Constructs a new list value.
        /// </summary>
        public NodeListBase()
        {
            // tagClass is reused as a count of child bytes consumed, so it must start at zero
            // before decoding.
            tagClass = 0;
            Elements = new ObjectStack2();
            // Tag 49 is 0x31, a constructed SET (0x20 constructed bit plus tag 17).
            expectedTag = 49;
        }

        /// <summary>
        /// Adds an item to the list.
        /// </summary>
        /// <param name="node">The item.</param>
        public void AddNode(AsnValue node)
        {
            SIGN.AddToList<ArrayList, object>(Elements, node, 745, '\u02ff');
        }

        /// <summary>
        /// Gets the number of items in the list.
        /// </summary>
        /// <returns>The number of items in the list.</returns>
        public int CountNodes()
        {
            return Elements.GetCount();
        }

        /// <summary>
        /// Gets the item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to get.</param>
        /// <returns>The item.</returns>
        public AsnValue GetNode(int index)
        {
            return (AsnValue)Elements.ReadAt(index);
        }

        /// <summary>
        /// Decodes child items from a byte array.
        /// </summary>
        /// <param name="data">The byte array.</param>
        /// <param name="offset">The offset in the byte array.</param>
        /// <returns>The offset after the decoding operation.</returns>
        protected internal override int DecodeValue(byte[] data, int offset)
        {
            // Decoding can resume across calls: an incomplete last child is picked up again
            // instead of creating a new one.
            while (!complete)
            {
                int num = Elements.GetCount();
                AsnValue node;
                if (num > 0 && !GetNode(num - 1).complete)
                {
                    node = GetNode(num - 1);
                }
                else
                {
                    offset = SkipEndOfContents(0, data, offset);
                    if (complete)
                    {
                        break;
                    }
                    if (indefinite && (data.Length <= offset || (data.Length == offset + 1 && ReadByteAt(data, offset) == 0)))
                    {
                        return offset;
                    }
                    node = CreateNextNode();
                    SIGN.AddToList<ArrayList, object>(Elements, node, 853, '\u0313');
                }
                // Each child is marked as not definite before decoding; its own header then
                // decides its length form.
                node.SetDefinite(false);
                offset = node.DecodeContents(data, offset);
                // If the child ran out of data, return now so the next call continues the same
                // child.
                if (!node.complete)
                {
                    return offset;
                }
                node.SetTagFromDecoded();
                // The child's total size is its header plus contents; for example 2 + 5 adds 7 to
                // the running count.
                offset = SkipEndOfContents(node.headerSize + node.contentLength, data, offset);
            }

            return offset;
        }

        /// <summary>
        /// Checks for the end of the list.
        /// </summary>
        /// <param name="consumed">The number of bytes consumed.</param>
        /// <param name="data">The byte array.</param>
        /// <param name="offset">The offset in the byte array.</param>
        /// <returns>The offset after the end check.</returns>
        protected internal int SkipEndOfContents(int consumed, byte[] data, int offset)
        {
            // Accumulates consumed bytes into tagClass, which is compared against contentLength
            // below.
            tagClass += consumed;
            if (indefinite)
            {
                // Indefinite-length lists end with two zero bytes; they are consumed only when
                // both are present in the buffer.
                if (data.Length > offset + 1 && ReadByteAt(data, offset) == 0 && ReadByteAt(data, offset + 1) == 0)
                {
                    complete = true;
                    offset += 2;
                }
            }
            else
            {
                // Definite-length lists are complete once the consumed child bytes reach the
                // declared content length.
                if (tagClass >= contentLength)
                {
                    complete = true;
                }
            }

            return offset;
        }
    }
}

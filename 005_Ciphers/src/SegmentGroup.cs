/*
 * Constructed element that parses a run of child elements, possibly across several ReadValue
 * calls, and decides when the group has ended. ReadValue resumes the last unfinished child in
 * Children, or asks the subclass's CreateItem for a new one. After each finished child, ParseTail
 * looks either for an end marker or for the declared Length being reached. The consumed counter is
 * state shared by these two methods, and subclasses supply the encoding and the child type.
 */
namespace Ciphers
{
    internal abstract class SegmentGroup : Asn1Element
    {
        public override abstract void Encode(BerStream stream);
        protected internal abstract Asn1Element CreateItem();

        /// <summary>
        /// Bytes read by children so far; it is compared with Length only when the group is not
        /// end-marked.
        /// </summary>
        private System.Int32 consumed = 0;
        internal ObjectList Children = new ObjectList();

        public SegmentGroup() =>
            Tag = 49;

        public void AddChild(Asn1Element element) =>
            FinallyElement.AppendItem<object, System.Collections.ArrayList>(this.Children, element, 194, '\u0087');

        public System.Int32 ChildCount()
        {
            System.Int32 g = Children.GetCount();
            return g;
        }

        public Asn1Element GetChild(System.Int32 index)
        {
            System.Object obj = (Asn1Element)Children.Get(index);
            return obj as Asn1Element;
        }

        /// <summary>
        /// Returns the offset reached. If a child runs out of data partway through, it returns
        /// early and leaves that child unfinished, so the next call continues the same child.
        /// </summary>
        protected internal override System.Int32 ReadValue(System.Byte[] data, System.Int32 offset)
        {
            System.Object item;
            while (!this.IsDone)
            {
                System.Int32 count;
                count = this.Children.GetCount();

                bool boolean = count <= 0 || GetChild(count - 1).IsDone;
                if (!boolean)
                {
                    item = GetChild(count - 1);
                }
                else
                {
                    item = CreateItem();
                    FinallyElement.AppendItem<object, System.Collections.ArrayList>(this.Children, item as Asn1Element, 537, 'ɜ');
                }
                (item as Asn1Element).SetValidateTag(false);
                System.Int32 start = offset;
                offset = (item as Asn1Element).ReadElement(data, offset);
                consumed += offset - start;
                boolean = (item as Asn1Element).IsDone;
                if (!boolean)
                {
                    return offset;
                }
                ((Asn1Element)item).CaptureTag();
                // The child's bytes were counted toward this group's definite length as they were
                // read; this only checks whether the group has ended.
                offset = ParseTail(data, offset);
            }
            return offset;
        }

        /// <summary>
        /// When IsEndMarked is set, the group ends only at two zero bytes, which are then skipped:
        /// 00 00 at offset 7 gives IsDone and offset 9. Otherwise it ends once consumed reaches
        /// Length, as children of 4 and 6 bytes do against a Length of 10.
        /// </summary>
        protected internal System.Int32 ParseTail(System.Byte[] data, System.Int32 offset)
        {
            System.Int32 result;
            bool boolean = !this.IsEndMarked;
            if (!boolean)
            {
                boolean = data.Length <= offset + 1 || ReadUnsignedByte(data, offset) != 0 || ReadUnsignedByte(data, offset + 1) != 0;
                if (!boolean)
                {
                    this.IsDone = true;
                    offset += 2;
                }
            }
            else
            {
                boolean = this.consumed < this.Length;
                if (!boolean)
                {
                    this.IsDone = true;
                }
            }
            result = offset;
            return result;
        }
    }
}

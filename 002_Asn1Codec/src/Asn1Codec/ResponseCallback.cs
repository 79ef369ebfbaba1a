namespace Asn1Codec
{
    public class ResponseCallback : MelmeTro.MIRORELCallback
    {
        /// <summary>
        /// The item must be an AttributeItem, or the cast throws. Index counts the items added, so
        /// it equals Items.Count.
        /// </summary>
        public void FireItem(MelmeTro.MIRORELItem item)
        {
            ((AttributeItem)item).SetWritable(true);
            this.queue.Items.Add(item);
            this.queue.Index = this.queue.Index + 1;
        }
        
        private CompressedOutputStream.QueuedItem queue;
        internal TypedList<MelmeTro.MIRORELItem> GetItems()
        {
            return this.queue.Items;
        }

        /// <summary>
        /// queue is a struct, so its list must be created here before FireItem can add to it.
        /// </summary>
        public ResponseCallback()
            : base()
        {
            this.queue.Items = new TypedList<MelmeTro.MIRORELItem>();
            this.queue.Index = 0;
        }
    }
}

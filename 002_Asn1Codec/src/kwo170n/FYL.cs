namespace kwo170n
{
    internal abstract class FYL : FYv
    {
        /// <summary>
        /// Gl and xl are empty by default; FYH forwards its kb and lq calls here, so leaving them
        /// unoverridden drops those events.
        /// </summary>
        public virtual void Gl(int event_id, string senderAddress)
        {
        }

        public virtual void xl(int event_id, string sendAddress, int functionCallData, string trxId, bool isIcon)
        {
        }

        /// <summary>
        /// Plain holder with no logic of its own; both fields start null until assigned.
        /// </summary>
        internal sealed class Entry
        {
            internal ESY[] Items;
            internal npZ Owner;
        }
    }
}

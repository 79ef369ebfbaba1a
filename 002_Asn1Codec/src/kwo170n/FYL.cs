/*
 * Implements IDnsEvents with empty virtual Gl and xl, the two calls FYH's kb and lq forward to.
 */
namespace kwo170n
{
    internal abstract partial class FYL : IDnsEvents
    {
        public virtual void Gl(int event_id, string senderAddress)
        {
        }

        public virtual void xl(int event_id, string sendAddress, int functionCallData, string trxId, bool isIcon)
        {
        }

    }
}

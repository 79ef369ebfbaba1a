namespace kwo170n
{
    /// <summary>
    /// The events a component raises to its listener; FYL is the adapter with empty bodies.
    /// </summary>
    internal interface IDnsEvents
    {
        void Gl(int event_id, string senderAddress);
        void xl(int event_id, string sendAddress, int functionCallData, string trxId, bool isIcon);
    }
}

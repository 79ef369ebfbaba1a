using System.Threading;

namespace SqlFunctions
{
    /// <summary>The event a session waits on (a manual-reset wait handle).</summary>
    internal sealed class SyncEvent : EventWaitHandle
    {
        public SyncEvent(bool signaled) : base(signaled, EventResetMode.ManualReset)
        {
        }
    }
}

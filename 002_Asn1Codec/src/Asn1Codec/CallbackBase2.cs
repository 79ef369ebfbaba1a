/*
 * Base for callbacks that run a named event on ownerContext with this object as the callback and
 * receive each result through FireItem. ExecuteCall first applies feed authorization and swaps in
 * proxy settings, then makes the call. The finally block restores the earlier proxy settings even
 * when the call throws.
 */
using System;
using System.Threading;
using MelmeTro;

namespace Asn1Codec
{
    public abstract class CallbackBase2 : MIRORELCallback
    {
        public Exception error = null;
        public MIRORELContext context;
        public MIRORELContext ownerContext;
        public string eventName;
        public ManualResetEvent completed = new ManualResetEvent(false);

        public abstract void FireItem(MIRORELItem pitm);

        public virtual void ExecuteCall()
        {
            FeedOperationBase.ApplyFeedAuth(ownerContext);
            RequestSettings settings = FeedOperationBase.SwapProxySettings(ownerContext);
            try
            {
                ownerContext.Call(eventName, ownerContext.CreateItem(), this, ownerContext.GetOutputItem(), ownerContext.CreateItem());
            }
            finally
            {
                FeedOperationBase.RestoreProxySettings(ownerContext, settings);
            }
        }
    }
}

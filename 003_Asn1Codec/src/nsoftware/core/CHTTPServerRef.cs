/*
 * Remotable relay that passes events from the spawned AppDomain to a ByteLookupTablesB target
 * through its m, and returns a null lease so it never expires.
 */
using System;
using Asn1Codec;

namespace nsoftware.core
{
    /// <summary>
    /// Access point for spawned AppDomain.
    /// </summary>
    internal sealed class CHTTPServerRef : System.MarshalByRefObject
    {
        private DsaKeyFromSequence.SequenceHolder r = new DsaKeyFromSequence.SequenceHolder();
        public CHTTPServerRef(ByteLookupTablesB b)
        {
            IGatewayEventSink c = b;
            r.Sequence = c as ByteLookupTablesB;
        }

        public void RelayEvent(object b, System.EventArgs c)
        {
            // Assumes a non-null target: if the constructor was given null, this throws
            // NullReferenceException.
            r.Sequence.m(b, c);
        }
        public override object InitializeLifetimeService()
        {
	        object c_ = null;
	        return c_;
        }
    }
}

/*
 * Declares RecordSet, a Col subclass whose constructors only forward RecordOptions to Col.
 */
using System.Web;
using Mju.Da.Api;
using Mju.Da.Common;

namespace Asn1Codec {
    public class RecordSet : Col {
        /// <summary>
        /// Chains to the options constructor with null.
        /// </summary>
        public RecordSet() : this(null) { }
        public RecordSet(RecordOptions f) : base(f) { }
    }
}

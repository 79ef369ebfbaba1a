/*
 * Constructors pass an optional log sink to the SecureMailClient base.
 */
namespace Asn1Codec{
	public partial class SessionHost : SecureMailClient{ 
        /// <summary>
        /// Passes null as the sink.
        /// </summary>
        public SessionHost() : this(null){
        }
        public SessionHost(LogSinkBase j) : base(j){
		}
    }
}

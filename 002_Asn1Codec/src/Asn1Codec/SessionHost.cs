namespace Asn1Codec{
	public class SessionHost : SecureMailClient{ 
        /// <summary>
        /// Passes a null config to the other constructor, so the base receives null.
        /// </summary>
        public SessionHost() : this(null){
        }
        public SessionHost(SessionConfig j) : base(j){
		}

        /// <summary>
        /// Fields start null; callers must assign Transport and Store.
        /// </summary>
        internal sealed class HostState{
            internal ObjectStack2 Transport;
            internal XmlDocumentBuilder Store;
            internal HostState(){
            }
        }
    }
}

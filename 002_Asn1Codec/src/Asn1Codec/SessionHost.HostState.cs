namespace Asn1Codec{
	public partial class SessionHost{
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

namespace Asn1Codec {
    
    public partial class BridgeException : MelmeTro.MIRORELException {
        
        /// <summary>
        /// The first base argument is always the empty string. Only the message varies.
        /// </summary>
        public BridgeException(string message) : 
                base("", message) {
        }
    }
}

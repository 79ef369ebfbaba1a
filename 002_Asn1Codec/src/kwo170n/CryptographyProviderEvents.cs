using System;

namespace kwo170n {
    
    /// <summary>
    /// A base listener whose receive methods do nothing, for subclasses to override.
    /// </summary>
    internal abstract partial class CryptographyProviderEvents : ICryptographyProviderEvents {
        
        /// <summary>
        /// Receives a message.
        /// </summary>
        /// <param name="lMessageType">Message type.</param>
        /// <param name="TableName">tableName.</param>
        public virtual void oM(Int32 lMessageType, System.String TableName) {
        }
        
        /// <summary>
        /// Receives a progress message.
        /// </summary>
        /// <param name="lMessageType">lMessageType.</param>
        /// <param name="lSentBytes">lSentBytes.</param>
        public virtual void oF(Int64 lMessageType, Int32 lSentBytes) {
        }
        
    }
}

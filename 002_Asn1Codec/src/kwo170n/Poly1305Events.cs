using System;

namespace kwo170n {
    
    /// <summary>
    /// A base listener whose receive methods do nothing. Subclasses override only the messages they
    /// care about.
    /// </summary>
    internal abstract class Poly1305Events : IPoly1305Events {
        
        /// <summary>
        /// Receives a message.
        /// </summary>
        /// <param name="lMessageType">lMessageType</param>
        /// <param name="TableName">table name</param>
        public virtual void os(Int32 lMessageType, System.String TableName) {
        }
        
        /// <summary>
        /// Receives a message.
        /// </summary>
        /// <param name="lMessageType">lMessageType</param>
        /// <param name="lSentBytes">lSentBytes</param>
        public virtual void oh(Int64 lMessageType, Int32 lSentBytes) {
        }
        
        internal sealed class p {
            
            internal System.Int32 b;
            
            internal System.String a;
            
            internal System.Object L;
            
            internal p() {
            }
        }
    }
}

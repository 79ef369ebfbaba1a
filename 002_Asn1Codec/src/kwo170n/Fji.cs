using System;

namespace kwo170n {
    
    /// <summary>
    /// A base listener whose receive methods do nothing, for subclasses to override.
    /// </summary>
    internal abstract class Fji : FjC {
        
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
        
        /// <summary>
        /// With auto layout the runtime may reorder the fields, so this struct must not be passed
        /// to native code or read by memory offset.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct t {
            
            internal System.String K;
            
            internal System.Boolean x;
            
            internal System.Boolean q;
            
            internal System.Boolean h;
            
            internal System.String m;
            
            internal System.String f;
            
            internal System.String C;
            
            internal System.Boolean S;
            
            internal System.Boolean R;
            
            internal System.Int32 v;
            
            internal System.Int32 O;
            
            internal Riw L;
            
            internal System.Boolean n;
            
            internal RLQ p;
            
            internal System.Boolean i;
            
            internal System.Boolean g;
            
            internal System.Boolean B;
            
            internal System.Collections.Generic.Stack<Rad> u;
        }
    }
}

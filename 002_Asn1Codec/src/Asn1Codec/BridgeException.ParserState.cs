namespace Asn1Codec {
    
    public partial class BridgeException {
        
        internal sealed class ParserState {
            internal string Text;
            
            internal bool Quoted;
            
            internal NamespaceScopeStack Token;
            
            internal string Header;
            
            internal string Extra;
            
            internal string Marker;
            
            internal int Position;
            
            internal bool Yield;
            
            internal bool Unicode;
            
            internal int Index;
            
            internal int Depth;
            
            internal int Mode;

            internal TextBuilder2 Value;
            
            internal bool Skipping;
            
            internal bool Terminated;
            
            internal bool AtStart;
            
            internal bool Reset;
            
            internal System.Collections.Generic.Stack<NodeIdentity> Stack;
        }
    }
}

namespace Asn1Codec {
    
    internal sealed partial class AlgorithmParser {
        
        internal sealed class ParseState {
            
            internal bool IsComplete;
            
            internal int Level;
            
            internal CursorState2 Cursor;
            
            internal bool[] Flags;
            
            internal char[] Buffer;
            
            internal char[] Key;
            
            internal char[] Text;
            
            internal int[] Counts;
            
            internal int[][] Table;
            
            internal int[][] Rows;
            
            internal int Start;
            
            internal int End;
            
            internal int Index;
            
            internal int Limit;
            
            internal int Total;
            
            internal ParseState() {
            }
        }
    }
}

/*
 * Compiles an integer bit set into regex options: bit 1 selects Singleline, bit 2 selects
 * Multiline, and bit 4 adds IgnoreCase. CultureInvariant is always added. Match runs the stored
 * pattern over the input and wraps the results in a DeclarationParser cursor.
 */
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
namespace SqlFunctions {
internal sealed class AlgorithmNamePattern {
public AlgorithmNamePattern(string pattern):this(pattern,0){
}
private RegexOptions options=RegexOptions.None;
private string pattern="";
public AlgorithmNamePattern(string pattern,int flags){
    options=RegexOptions.None;
    bool notSet=!((flags&1)==1);
    if(!notSet){
        options|=RegexOptions.Singleline;
    }else{
        // Multiline is checked only when bit 1 is clear, so flags 3 give Singleline alone.
        notSet=!((flags&2)==2);
        if(!notSet){
            options|=RegexOptions.Multiline;
        }
    }
    notSet=!((flags&4)==4);
    if(!notSet){
        options|=RegexOptions.IgnoreCase;
    }
    options|=RegexOptions.CultureInvariant;
    this.pattern=pattern;
}
public DeclarationParser Match(string input){
    // Every match is gathered up front, and the parser then steps through that collection.
    DeclarationParser parser=new DeclarationParser(input,Regex.Matches(input,pattern,options));
    return parser;
}
}
}

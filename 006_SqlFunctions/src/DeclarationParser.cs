/*
 * Steps a cursor through a precomputed regex match collection. The constructor calls Reset, which
 * moves straight onto the first match. For each match, MoveNext records its span and keeps the end
 * of the span before it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
namespace SqlFunctions {
internal sealed class DeclarationParser {
private MatchCollection matches=null;
private int position=0;
private Match current=null;
private int start=0;
private int end=0;
private int previousEnd=0;
private bool found=false;
private string input="";
public DeclarationParser(string input,MatchCollection matches){
    this.input=input;
    this.matches=matches;
    this.Reset();
}
/// <summary>
/// This reflects only the first advance made by Reset, not any later MoveNext.
/// </summary>
public bool HasMatch(){
    bool result=this.found;
    return result;
}
public bool MoveNext(){
    bool moved=false;
    bool result;
    bool noMatches=matches==null;
    if(!noMatches){
        // Once position reaches Count, current is cleared, but start, end and previousEnd keep
        // their last values.
        moved=position<matches.Count;
        noMatches=!moved;
        if(!noMatches){
            DeclarationParser self=this;
            MatchCollection list=matches;
            int index;
            position=(index=position)+1;
            self.current=list[index];
            // previousEnd must be saved before end is overwritten, so the gap between consecutive
            // matches stays available.
            this.previousEnd=end;
            start=current.Index;
            end=start+current.Length;
        }else{
            current=null;
        }
    }
    result=moved;
    return result;
}
public string GetGroup(int group){
    // This reads from whichever match MoveNext last landed on.
    string value=current.Groups[group].Value;
    return value;
}
public void Reset(){
    position=0;
    current=null;
    start=0;
    end=0;
    this.previousEnd=0;
    this.found=this.MoveNext();
}
}
}

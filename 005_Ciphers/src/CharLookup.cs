/*
 * Circular output window for the inflaters. Literals and back-references are written at end, and
 * CopyOut hands the oldest bytes that have not yet been taken out to the caller. bounds.second
 * counts those pending bytes. Positions wrap by masking with bounds.first (size - 1), which is
 * only correct for a power-of-two size.
 */
namespace Ciphers{
sealed class CharLookup{
int windowSize;
byte[] window;
int end;
internal static char[] CharTable;
EcKeySpec.CoordinatePair bounds;
public CharLookup(int size) {
windowSize=0;
bounds.first=0;
window=null;
bounds.second=0;
end=0;
windowSize=size;
bounds.first=size-1;
window=new byte[size];
}
public void WriteByte(int value) {
bounds.second=(bounds.second+1);
window[end++]=(byte)value;
end&=bounds.first;
}
void CopyWrapped(int from,int length,int distance) {
for(int index=0;index<length;index++) {
window[end++]=window[from++];
end&=bounds.first;
from&=bounds.first;
}
}
public void CopyMatch(int length,int distance) {
bounds.second=bounds.second+length;
// For example, with size 32768, end 10 and distance 20, from wraps to 32758.
int from=end-distance&bounds.first;
int limit=windowSize-length;
// The fast path applies only when neither the source nor the destination crosses the array end.
// Otherwise CopyWrapped masks each index in turn.
if(!((from>limit)||(end>=limit))){
if(length<=distance){
ArrayUtil.Copy(window,from,window,end,length);
end+=length;
}else {
// When length exceeds distance, the source and destination overlap, and copying byte by byte
// repeats the pattern. Distance 1 with length 5 writes one byte five times.
for(int index=0;index<length;index++) {
window[end++]=window[from+index];
}
}
}else {
CopyWrapped(from,length,distance);
}
}
public int FillFrom(ByteReader input,int length) {
// The count is clamped to the window's free space and to the bytes the reader still holds.
if((windowSize-bounds.second)<length){
length=windowSize-bounds.second;
}
if(input.RemainingBytes()<length){
length=input.RemainingBytes();
}
int copied;
int tail=windowSize-end;
// A read that crosses the array end is split in two. The second part, from index 0, is read only
// if the first part filled the tail.
if(length>tail){
copied=input.ReadBytes(window,end,tail);
if(copied==tail){
copied+=input.ReadBytes(window,0,length-tail);
}
}else {
copied=input.ReadBytes(window,end,length);
}
end=end+copied&bounds.first;
bounds.second=bounds.second+copied;
return copied;
}
// the output window's members under the names the inflaters call them by
public void n(int value){ WriteByte(value); }
public void D(int length,int distance){ CopyMatch(length,distance); }
public int R(ByteReader input,int length){ return FillFrom(input,length); }
public int t(){ return GetFreeSpace(); }
public int Y(){ return GetFilledCount(); }
public int F(byte[] output,int offset,int length){ return CopyOut(output,offset,length); }
public int GetFreeSpace(){
int free=windowSize-bounds.second;
return free;
}
public int GetFilledCount(){
int filled=bounds.second;
return filled;
}
public int CopyOut(byte[] output,int offset,int length){
int copyEnd=end;
if(length>bounds.second){
length=bounds.second;
}else {
// copyEnd marks the end of the oldest length bytes not yet taken out, so the copy takes those
// bytes and leaves newer ones pending.
copyEnd=end-bounds.second+length&bounds.first;
}
int copied=length;
int tailLength=length-copyEnd;
// The part of the range that wrapped lies at the end of the array and is copied first.
if(tailLength>0){
ArrayUtil.Copy(window,windowSize-tailLength,output,offset,tailLength);
offset+=tailLength;
length=copyEnd;
}
ArrayUtil.Copy(window,copyEnd-length,output,offset,length);
bounds.second=this.bounds.second-copied;
if(bounds.second<0){
throw new CodecException(199,"window not filled");
}
return copied;
}
}
}

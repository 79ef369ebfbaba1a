/*
 * Reads a byte array as a bit stream, taking the low bits first and collecting them into a 64-bit
 * buffer. A shared state struct holds the read position (Depth), the end (Limit) and the number of
 * buffered bits (Total). SetInput must run before any read, and it keeps unread bytes from the
 * previous array. PeekBits refills two bytes at a time, so SetInput and ReadBytes each take one
 * byte ahead when the remaining count is odd. The one-letter members forward to the named methods.
 */
using System;
namespace Ciphers{
sealed class ByteReader{
byte[] input;
long bitBuffer;
LockGate.LockState state;
public int PeekBits(int count){
// Returns -1 and consumes nothing when too few bits remain: with Total 3 and one byte left, 3 + 8
// = 11 is less than 12, so a 12-bit peek fails.
if(state.Total+((state.Limit-state.Depth)<<3)<count){
return -1;
}
while(state.Total<count){
if(state.Depth==(state.Limit-1)){
bitBuffer=bitBuffer|((long)(input[state.Depth++]&0xff)<<state.Total);
state.Total+=8;
}else {
bitBuffer=bitBuffer|((long)((input[state.Depth++]&0xff)|((input[state.Depth++]&0xff)<<8))<<state.Total);
state.Total+=16;
}
}
// The mask keeps the low count bits, so count 5 gives 0x1F. The bits stay buffered until SkipBits
// is called.
return (int)(bitBuffer&((1L<<count)-1));
}
public void SkipBits(int count){
// There is no check that count is at most Total, so callers peek that many bits first.
bitBuffer=bitBuffer>>count;
state.Total=state.Total-count;
}
public int ReadBits(int count){
int value=this.PeekBits(count);
if(value!=-1){
SkipBits(count);
}
return value;
}
public int ReadBitsChecked(int count){
int value=this.PeekBits(count);
if(value!=-1){
SkipBits(count);
}
return value;
}
public int GetBitCount(){
int count=state.Total;
return count;
}
public int RemainingBytes(){
int count=((state.Limit-state.Depth)+(state.Total>>3));
return count;
}
public void AlignToByte(){
// Drops the bits of a partial byte. With Total 13, five bits are shifted out and 8 are kept.
bitBuffer=bitBuffer>>(state.Total&7);
state.Total=(state.Total&~7);
}
public bool IsAtEnd(){
bool atEnd=state.Depth==state.Limit;
return atEnd;
}
public int ReadBytes(byte[] output,int offset,int length){
int count=0;
// Whole bytes still in the bit buffer go out first, then the copy continues from the array,
// clamped to the bytes that remain.
while((state.Total>0)&&(length>0)){
output[offset++]=(byte)bitBuffer;
bitBuffer=bitBuffer>>8;state.Total-=8;
length--;
count++;
}
if(length==0){
return count;
}
int available=state.Limit-state.Depth;
if(length>available){
length=available;
}
ArrayUtil.Copy(input,state.Depth,output,offset,length);
state.Depth+=length;
// When the bytes left after the copy are odd in number, one is moved into the buffer to keep the
// count even.
if((((state.Depth-state.Limit)&1)!=0)){
bitBuffer=input[state.Depth++]&0xff;
state.Total=8;
}
return count+length;
}
// the bit reader's members under the names the inflaters call them by
public int O(int count){ return ReadBits(count); }
public int p(int count){ return ReadBitsChecked(count); }
public bool p(){ return IsAtEnd(); }
public int U(int count){ return PeekBits(count); }
public void M(int count){ SkipBits(count); }
public void a(){ AlignToByte(); }
public int j(){ return RemainingBytes(); }
public int K(byte[] output,int offset,int length){ return ReadBytes(output,offset,length); }
public void D(byte[] data,int offset,int length){ SetInput(data,offset,length); }
public ByteReader() {
state=new LockGate.LockState();
state.Depth=0;
state.Limit=0;
bitBuffer=0;
state.Total=0;
}
public void Reset(){
state.Depth=0;
state.Limit=0;
state.Total=0;
bitBuffer=0;
}
public void SetInput(byte[] data,int offset,int length){
// Unread bytes of the old array are copied in front of the new data into a fresh array, so no
// input is lost between calls.
if(state.Depth<state.Limit){
byte[] merged=new byte[length+state.Limit-state.Depth];
ArrayUtil.Copy(input,state.Depth,merged,0,state.Limit-state.Depth);
ArrayUtil.Copy(data,offset,merged,state.Limit-state.Depth,length);
offset=0;
length=merged.Length;
data=merged;
}
int end=offset+length;
if((offset<0)||(end>data.Length)||(offset>end)){
throw new CodecException(199,"Argument out of range");
}
// An odd length puts its first byte straight into the bit buffer, which leaves an even count in
// the array.
if((((length&1)!=0))){
bitBuffer=bitBuffer| ((long)(data[offset++]&0xff)<<state.Total);
state.Total+=8;
}
input=data;
state.Depth=offset;
state.Limit=end;
}
internal static void SetIfModifiedSince<T0>(T0 request,System.DateTime since,int key1,int key2) where T0:System.Net.HttpWebRequest{
request.IfModifiedSince=since;
}
internal static nint GetCertificateInfo(nint certificate,short key1,char key2){
return nsoftware.Sys.Internal.Public.CertMgrLib.GetCertInfo(certificate);
}
internal static void OpenConnection<T0>(T0 connection, short key1, int key2) where T0:System.Data.Common.DbConnection{
connection.Open();
}
}
}

using System;
using System.Security.Cryptography;
namespace Ciphers{
sealed class PpmdDecoder:Asn1Codec.Inflater{
protected internal const int StateReadHeader=0;
protected internal const int StateStart=1;
protected internal const int StateFinished=2;
protected internal const int MaxOrder=16;
protected internal const int StateInitial=1;
protected internal const int MaxAllocation=256;
protected internal const int StateReset=14;
internal long inputCount;
internal PpmdModel checksum;
/// <summary>size is the entry's uncompressed size (-1 when unknown).</summary>
public PpmdDecoder(long memorySize){
this.inputCount=0;
inputCount=memorySize;
}
internal sealed class DataBuffer{
internal uint[] Table;
}
/// <summary>
/// Header is 16 bits. The low 4 bits hold order - 1, the next 8 bits hold size - 1 and the top 4
/// bits the restoration method. For example, 0x0135 gives order 6 and size 20.
/// </summary>
protected internal override bool DecodeStep(){
try{
if(State==StateReadHeader){
int header=BitInput.ReadBits(MaxOrder);
// ReadBits consumes nothing on failure, so the header is read again on the next call.
if(header==-1) {
throw new CodecException(130,"Out of input.");
}
int order=(header&0xf)+1;
int size=((header>>4)&0xff)+1;
if(order<2||order>MaxOrder) {
throw new CodecException(101,"Bad model order.");
}
if(size<1||size>MaxAllocation) {
throw new CodecException(101,"Bad allocation size.");
}
checksum=new PpmdModel(order,size,header>>12);
if(!this.checksum.Allocate(inputCount)) {
throw new CodecException(153,"Memory allocation for PPMd failed!");
}
State=StateStart;
}
switch(State){
case StateStart:
// A result of 1 moves to state 7, and every later call returns false.
if(this.checksum.Decode(BitInput,OutputWindow)==1){
State=7;
return true;
}
return false;
// Set by OnEndedEarly: all input is in hand, so decoding goes on to the last symbol.
case StateReset:this.checksum.Restart(0);
State=StateStart;
goto case StateStart;
case 7:
return false;
}
throw new CodecException(199,"End of case statement!");
}
catch(CodecException ex){
// Code 130 means out of input, and it returns false so that more input can be supplied.
if(ex.GetCode()==130) {
return false;
}
throw;}
catch(Exception){
throw new CodecException(101,"Error decoding compressed data.");}
}
public override void OnEndedEarly(){
State=StateReset;
}
}
}

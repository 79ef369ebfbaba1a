/*
 * Builds canonical Huffman decoding tables from per-symbol code lengths (0 means unused, the
 * maximum is 15) and decodes symbols from a ByteReader. The first 512 entries are indexed by the
 * next 9 input bits. Each entry holds symbol << 4 | length, or for longer codes a negative
 * subtable offset and width. DecodeSymbol peeks, follows a subtable link if there is one, and
 * returns -1 without consuming when input runs short. The two factories build the Deflate fixed
 * literal/length and distance codes.
 */
using System;
namespace Ciphers{
sealed class HuffmanTree2{
public const int MaxCodeBits=15;
internal static HuffmanTree2 FixedLiteralTree(){
try{
byte[] lengths=new byte[288];
int index=0;
for(;index<144;index++) {
lengths[index]=8;
}
for(;index<256;index++) {
lengths[index]=9;
}
for(;index<280;index++) {
lengths[index]=7;
}
for(;index<288;index++) {
lengths[index]=8;
}
return new HuffmanTree2(lengths);
}catch(CodecException ex){
// Code 101 means the lengths do not form a valid code, and the factory then returns null. Any
// other error is rethrown.
if(ex.GetCode()==101){
return null;
}
throw;
}
}
internal static HuffmanTree2 FixedDistanceTree(){
try{
byte[] lengths=new byte[32];
for(int index=0;index<32;index++) {
lengths[index]=5;
}
return new HuffmanTree2(lengths);
}catch(CodecException ex){
if(ex.GetCode()==101){
return null;
}
throw;
}
}
ZipArchiveFile.ShortBuffer table=new ZipArchiveFile.ShortBuffer();
internal HuffmanTree2(byte[] codeLengths) {
Build(codeLengths);
}
void Build(byte[] codeLengths) {
int[]lengthCounts=new int[16];
for(int index=0;index<16;index++) {
lengthCounts[index]=0;
}
int[]nextCodes=new int[16];
for(int index=0;index<16;index++) {
nextCodes[index]=0;
}
for(int index=0;index<codeLengths.Length;index++) {
if(codeLengths[index]>0){
lengthCounts[codeLengths[index]]++;
}
}
int code=0;
int treeSize=512;
for(int bits=1;bits<=MaxCodeBits;bits++) {
nextCodes[bits]=code;
// Codes are kept left-aligned in 16 bits. A complete code set sums to exactly 0x10000. For
// example, two 1-bit codes give 2 << 15 = 0x10000.
code+=lengthCounts[bits]<<(16-bits);
// Codes of 10 or more bits need space beyond the first 512 entries. The 0x1ff80 mask keeps the top
// 9 of the 16 aligned bits, so each covered prefix reserves 1 << (bits - 9) entries.
if(bits>=10) {
int start=nextCodes[bits]&0x1ff80;
int end=code&0x1ff80;
treeSize+=(end-start)>>(16-bits);
}
}
// An empty code (0) or a lone 1-bit code (0x8000) is also accepted.
if(code!=0x10000&&code!=0&&!(code==0x8000&&lengthCounts[1]==1)){
throw new CodecException(101,"Code lengths don't add up ");
}
table.Values=new short[treeSize];
int treePointer=512;
// Starting from the longest length, each 9-bit prefix of a long code gets a link entry: the
// negated subtable start shifted left 4, with the code length in the low 4 bits. treePointer then
// moves past that subtable.
for(int bits=MaxCodeBits;bits>=10;bits--) {
int end=code&0x1ff80;
code-=lengthCounts[bits]<<(16-bits);
int start=code&0x1ff80;
for(int index=start;index<end;index+=128) {
table.Values[HuffmanTree.ReverseBits(index)]=(short)((-treePointer<<4)|bits);
treePointer+=1<<(bits-9);
}
}
for(int index=0;index<codeLengths.Length;index++) {
int bits=codeLengths[index];
if(bits==0){
continue;
}
code=nextCodes[bits];
int reversed=HuffmanTree.ReverseBits(code);
// A short code fills every slot whose low bits match it. A 7-bit code repeats every 128 entries,
// so it fills 4 of the 512.
if(bits<=9){
do{table.Values[reversed]=(short)((index<<4)|bits);
reversed+=1<<bits;}while(reversed<512);
}else {
// A long code goes into the subtable linked from its low 9 bits, indexed by the bits above them.
int subTree=table.Values[reversed&511];
int treeLength=1<<(subTree&MaxCodeBits);
subTree=-(subTree>>4);
do{table.Values[subTree|(reversed>>9)]=(short)((index<<4)|bits);
reversed+=1<<bits;}while(reversed<treeLength);
}
// The next code of the same length is one step higher at that length's aligned position.
nextCodes[bits]=code+(1<<(16-bits));
}
}
public int DecodeSymbol(ByteReader input) {
int lookahead=input.PeekBits(9);
int symbol;
int available;
if(lookahead>=0){
symbol=table.Values[lookahead];
// An empty entry is a code that an incomplete code set leaves unused.
if(symbol==0){
throw new CodecException(101,"Invalid code");
}
if(symbol>=0){
input.SkipBits(symbol&0xf);
return symbol>>4;
}
int subTree=-(symbol>>4);
int bitLength=symbol&MaxCodeBits;
lookahead=input.PeekBits(bitLength);
if(lookahead>=0){
symbol=table.Values[subTree|(lookahead>>9)];
input.SkipBits(symbol&0xf);
return symbol>>4;
}
// Fewer bits are left than the subtable needs, so the lookup uses whatever is buffered and returns
// -1 if the matched code is longer.
available=input.GetBitCount();
lookahead=input.PeekBits(available);
symbol=table.Values[subTree|(lookahead>>9)];
if((symbol&0x0f)>available){
return -1;
}
input.SkipBits(symbol&0xf);
return symbol>>4;
}
// Fewer than 9 bits remain in total. A subtable link or a code longer than the available bits
// returns -1.
available=input.GetBitCount();
lookahead=input.PeekBits(available);
symbol=table.Values[lookahead];
if(symbol==0){
throw new CodecException(101,"Invalid code");
}
if((symbol<0)||((symbol&0x0f)>available)){
return -1;
}
input.SkipBits(symbol&0xf);
return symbol>>4;
}
internal static int GetFieldCount<T0>(T0 reader,short key1,int key2) where T0:System.Data.Common.DbDataReader{
return reader.FieldCount;
}
internal static bool AddCertToStore(nint store,nint certContext,int disposition,char key1,int key2){
return nsoftware.Sys.Internal.Public.WinSSL.CertAddCertificateContextToStore(store,certContext,disposition);
}
}
}

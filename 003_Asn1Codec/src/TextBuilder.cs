/*
 * Wraps a StringBuilder held in an Accumulator.TextBuffer field and offers a chainable editing
 * surface, where most mutators return this. Bytes are turned into text with the encoding from
 * TextCodec3.GetOsMajor() and back into bytes with TextCodec3.EncodeDefault. Searches and text
 * conversions each convert the whole current content before working on it.
 */
using System.Text;
using System.Runtime.CompilerServices;

namespace Asn1Codec {
    internal sealed class TextBuilder
    {
        public int Length { 
            get { 
                return  IpAddressParser.r<StringBuilder>(state.Text,313,354);
            } 
            set {
                KeyDeriver.N<StringBuilder>(state.Text,value,'˩',732);
            }}
        /// <summary>
        /// IndexerName makes the indexer appear as Chars to other .NET languages, which is the name
        /// StringBuilder uses for its own indexer.
        /// </summary>
        [IndexerName("Chars")]
        public char this[int index] {
            get { 
                return  SubjectAltNameExtension.j<StringBuilder>(state.Text,index,993,'Δ');
            } 
        }
        /// <summary>
        /// Chaining to this() creates the StringBuilder before Append runs; without it, state.Text
        /// would not be set.
        /// </summary>
        internal TextBuilder(byte[] txt) : this() {
            Append(txt);
        }
        internal TextBuilder(string txt) : this() {
            Append(txt);
        }
        /// <summary>
        /// The field is initialized inline so that it exists before any constructor body assigns
        /// state.Text.
        /// </summary>
        private Accumulator.TextBuffer state = new Accumulator.TextBuffer();
        internal TextBuilder() {
            state.Text = new StringBuilder();
        }
        internal TextBuilder(int capacity) {
            state.Text = new StringBuilder(capacity);
        }
        internal void SetLength(int length) {
            Length = length;
        }
        public TextBuilder Append(byte value) {
            ConfigTripleSequence.S<StringBuilder>(state.Text,value,'¢','©');
            return this;
        }
        public TextBuilder Append(object value) {
            return  Append(PrimaryChannel.ConvertToString<object>(value,223,'\u0094'));
        }
        public TextBuilder Append(TextBuilder value) {
            // Appends a snapshot of the other builder's current text, so later edits to that
            // builder are not reflected here.
            return  Append(value.ToText());
        }
        public TextBuilder Append(byte[] value) {
            return  AppendRange(value,0,value.Length);
        }
        public TextBuilder AppendRange(byte[] value, int startIndex, int charCount) {
            // The bytes in the given range are decoded as one block with the
            // TextCodec3.GetOsMajor() encoding before being appended.
            TraceRouter.o<StringBuilder>(state.Text,ExplicitSequence.DecodeChars<Encoding>(TextCodec3.GetOsMajor(),value,startIndex,charCount,820,'͖'),1008,997);
            return  this;
        }
        public TextBuilder Append(string txt) {
            GcmCipher.M<string,StringBuilder>(state.Text,txt,'ƹ',425);
            return  this;
        }
        public TextBuilder Append(char value) {
            CharAppender.D<StringBuilder>(state.Text,value,'϶',918);
            return  this;
        }
        public TextBuilder AppendRange(char[] value, int startIndex, int charCount) {
            ByteSink.X<StringBuilder>(state.Text,value,startIndex,charCount,821,'͑');
            return  this;
        }
        public TextBuilder RemoveBetween(int startIndex, int count) {
            // The second argument acts as an end position, because the helper receives count -
            // startIndex. For example, RemoveBetween(2, 5) passes 2 and 3.
            SafeBag.K<StringBuilder>(state.Text,startIndex,count - startIndex,293,'Ň');
            return  this;
        }
        public char CharAt(int index) {
            return  SubjectAltNameExtension.j<StringBuilder>(state.Text,index,487,'ƒ');
        }
        public void SetCharAt(int index, char value) {
            PgpMessageUtil.t<StringBuilder>(state.Text,index,value,992,934);
        }
        public byte[] ToBytes() {
            return  TextCodec3.EncodeDefault(ToText()) as byte[];
        }
        public string ToText() {
            return  PrimaryChannel.ConvertToString<object>(state.Text,455,'ƌ') as string;
        }
        public string ToTextRange(int startIndex, int length) {
            return  KeyCertificate.T<StringBuilder>(state.Text,startIndex,length,299,'ġ') as string;
        }
        public int IndexOf(string value) {
            return  nsoftware.core.CHTTPContextWrapper.IndexOfString<string,string>(PrimaryChannel.ConvertToString<object>(state.Text,943,'Ϥ'),value,766,'˕');
        }
        public int IndexOfFrom(string value, int startIndex) {
            return  RequestOptions.FindIndex<string,string>(PrimaryChannel.ConvertToString<object>(state.Text,713,'ʂ'),value,startIndex,'ƃ','ǳ');
        }
        public TextBuilder ReplaceRange(int startIndex, int count, string value) {
            // Edits happen only when 0 <= startIndex < count and count does not exceed the value
            // the Length getter also reads; otherwise the builder comes back unchanged. As in
            // RemoveBetween, count is an end position: (2, 5) on a 10-char buffer passes 3 to the
            // first helper and then inserts value at 2.
            if(!(startIndex < 0 || startIndex >= count || count > IpAddressParser.r<StringBuilder>(state.Text,882,809))){
                SafeBag.K<StringBuilder>(state.Text,startIndex,count - startIndex,271,'ŭ');
                ConfigSet.E<StringBuilder,string>(state.Text,startIndex,value,'Ð','¼');
            }
            return  this;
        }
        public TextBuilder InsertString(int index, string value) {
            if(value == null){
                // A null value is inserted as the four letters "null" rather than being skipped.
                ConfigSet.E<StringBuilder,string>(state.Text,index,"null",'ť','ĉ');
                return  this;
            }
            else {
                ConfigSet.E<StringBuilder,string>(state.Text,index,value,'ŕ','Ĺ');
                return  this;
            }
        }
        public TextBuilder InsertChars(int index, params char[] value) {
            ComparableValue.g<StringBuilder>(state.Text,index,value,401,'ǁ');
            return  this;
        }
    }
}

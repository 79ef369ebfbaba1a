namespace Asn1Codec {
	internal sealed class TextBuilder2 {
		private System.Text.StringBuilder builder;
		public int Length {
			get {
				return ItemForwarder.s<System.Text.StringBuilder>(builder, 'ɏ', 611);
			}
			set {
				ThisQuarterRange.F<System.Text.StringBuilder>(builder, value, 840, '͍');
			}
		}
		internal TextBuilder2(byte[] data) : this() {
			Append(data);
		}
		public char this[int index] {
			get {
				return DefaultCodeBuilder.J<System.Text.StringBuilder>(builder, index, 10, 106);
			}
		}
		internal TextBuilder2(string text) : this() {
			Append(text);
		}
		internal TextBuilder2() {
			builder = new System.Text.StringBuilder();
		}
		/// <summary>
		/// Creates the builder directly instead of chaining to the parameterless constructor, so
		/// the capacity is kept.
		/// </summary>
		internal TextBuilder2(int capacity) {
			builder = new System.Text.StringBuilder(capacity);
		}
		internal void SetLength(int length) {
			Length = length;
		}
		public TextBuilder2 Append(byte value) {
			EvdeFen.Sql.SqlOverClause.h<System.Text.StringBuilder>(builder, value, 181, 202);
			return this;
		}
		public TextBuilder2 Append(object value) {
			return Append(ValueHelper2.ConvertToString<object>(value, 'Ϳ', 860));
		}
		public TextBuilder2 Append(TextBuilder2 other) {
			return Append(other.ToText());
		}
		public TextBuilder2 Append(byte[] data) {
			return AppendBytes(data, 0, data.Length);
		}
		public TextBuilder2 AppendBytes(byte[] data, int offset, int count) {
			MelmeTro.help.odata.MirorelAdvancedHelpPage.F<System.Text.StringBuilder>(builder, EventVisitorBase.DecodeToChars<System.Text.Encoding>(BufferHelper.M(), data, offset, count, 245, '\u008B'), '\u0007', 48);
			return this;
		}
		public TextBuilder2 Append(string text) {
			MelmeTro.Formatters.json_count.l<string, System.Text.StringBuilder>(builder, text, 989, 913);
			return this;
		}
		public TextBuilder2 Append(char value) {
			CacheEntry4.I<System.Text.StringBuilder>(builder, value, 'ɚ', 553);
			return this;
		}
		public TextBuilder2 AppendChars(char[] chars, int offset, int count) {
			MelmeTro.ApiOps.GetProviderTableColumns.s<System.Text.StringBuilder>(builder, chars, offset, count, 51, 120);
			return this;
		}
		/// <summary>
		/// end is exclusive, so Remove(2, 5) drops the three chars at indexes 2, 3 and 4.
		/// </summary>
		public TextBuilder2 Remove(int start, int end) {
			MelmeTro.src.tables_rsd.M<System.Text.StringBuilder>(builder, start, end - start, 530, 'ɐ');
			return this;
		}
		public char CharAt(int index) {
			return DefaultCodeBuilder.J<System.Text.StringBuilder>(builder, index, 122, 26);
		}
		public void SetCharAt(int index, char value) {
			BlockCipherProvider.s<System.Text.StringBuilder>(builder, index, value, 307, 336);
		}
		public byte[] ToBytes() {
			return BufferHelper.Ux(this.ToText());
		}
		public string ToText() {
			System.IComparable<string> text = ValueHelper2.ConvertToString<object>(builder, 'ɤ', 583);
			return (object)text as string;
		}
		public string Substring(int start, int length) {
			System.Collections.IEnumerable text = SenderBase.t<System.Text.StringBuilder>(builder, start, length, 618, 'ȭ');
			return (string)(object)text;
		}
		public int IndexOf(string value) {
			return StringIndexer.N<string, string>(ValueHelper2.ConvertToString<object>(builder, '˄', 743), value, 212, 164);
		}
		public int IndexOfFrom(string value, int start) {
			return XmlNamespaceDeclaration.E<string, string>(ValueHelper2.ConvertToString<object>(builder, 'Ł', 354), value, start, 946, 970);
		}
		/// <summary>
		/// end is exclusive. Out-of-range or empty ranges (start &gt;= end) leave the text
		/// unchanged, with no exception.
		/// </summary>
		public TextBuilder2 ReplaceRange(int start, int end, string text) {
			object result;
			bool invalid = start < 0 || start >= end || end > ItemForwarder.s<System.Text.StringBuilder>(builder, '̶', 794);
			if (!invalid) {
				// The range is removed before the insert so that the new text starts exactly at
				// start.
				MelmeTro.src.tables_rsd.M<System.Text.StringBuilder>(builder, start, end - start, 646, '˄');
				PagedResultSet.n<string, System.Text.StringBuilder>(builder, start, text, 295, 343);
			}
			result = this;
			return (TextBuilder2)result;
		}
		/// <summary>
		/// A null text inserts the four characters "null" rather than nothing.
		/// </summary>
		public TextBuilder2 Insert(int index, string text) {
			object result;
			bool hasText = !(text == null);
			if (!hasText) {
				PagedResultSet.n<string, System.Text.StringBuilder>(builder, index, "null", 586, 570);
				result = this;
			} else {
				PagedResultSet.n<string, System.Text.StringBuilder>(builder, index, text, 936, 984);
				result = this;
			}
			return (TextBuilder2)result;
		}
		public TextBuilder2 InsertChars(int index, params char[] chars) {
			StringBuilderInsertCalls.T<System.Text.StringBuilder>(builder, index, chars, '̗', 784);
			return this;
		}
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct Slot {
			internal TypedHashtable<string, string> Payload;
		}
	}
}

/*
 * Turns a list of mode keywords into one int whose low three bytes each hold a null-handling
 * choice: read in bits 16-23, update in bits 8-15 and insert in bits 0-7. The static constructor
 * fills two lookup tables, keyword to bit and bit to keyword, and builds the two shared presets.
 * ParseNullMode and ParseEmptyMode return a preset for null or empty text. Otherwise Create ORs in
 * each listed keyword through ParseOptions and AddMode, rejects any byte with more than one bit
 * set, and fills each empty byte with the caller's default. The name methods map a byte back to
 * its keyword.
 */
using System.Collections;
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec {
	/// <summary>This class handles the NULL modes for conversions, updates, and inserts.</summary>
	internal sealed class NullHandlingOptions {
		public const string UpdateToNullKeyword = "UPDATETONULL";
		public const string UpdateToEmptyKeyword = "UPDATETOEMPTY";
        public const string IgnoreInUpdateKeyword = "IGNOREINUPDATE";
        public const string InsertAsNullKeyword = "INSERTASNULL";
		public const string InsertAsEmptyKeyword = "INSERTASEMPTY";
        public const string IgnoreInInsertKeyword = "IGNOREININSERT";
        public const string ReadAsNullKeyword = "READASNULL";
		public const string ReadAsEmptyKeyword = "READASEMPTY";
		private static TypedHashtable<string, int> modeValues;

		private static TypedHashtable<int, string> modeNames;
		public static NullHandlingOptions DefaultMode;

		public static NullHandlingOptions EmptyMode;

		internal int flags;

		static NullHandlingOptions() {
			modeValues = new TypedHashtable<string, int>();
			modeNames = new TypedHashtable<int, string>();
			// 65793 is 65536|256|1, which is READASNULL, UPDATETONULL and INSERTASNULL. 131586
			// below is 131072|512|2, the three EMPTY modes. Both presets are shared instances, so
			// changing their internal flags field would affect every caller that received them.
			DefaultMode = new NullHandlingOptions(65793);
			EmptyMode = new NullHandlingOptions(131586);
			modeValues.Put("READASNULL", 65536);
			modeValues.Put(ReadAsEmptyKeyword, 131072);
			modeValues.Put(UpdateToNullKeyword, 256);
			modeValues.Put(UpdateToEmptyKeyword, 512);
			modeValues.Put(IgnoreInUpdateKeyword, 1024);
			modeValues.Put(InsertAsNullKeyword, 1);
			modeValues.Put(InsertAsEmptyKeyword, 2);
			modeValues.Put(IgnoreInInsertKeyword, 4);
			modeNames.Put(65536, "READASNULL");
			modeNames.Put(131072, ReadAsEmptyKeyword);
			modeNames.Put(256, UpdateToNullKeyword);
			modeNames.Put(512, UpdateToEmptyKeyword);
			modeNames.Put(1024, IgnoreInUpdateKeyword);
			modeNames.Put(1, InsertAsNullKeyword);
			modeNames.Put(2, InsertAsEmptyKeyword);
			modeNames.Put(4, IgnoreInInsertKeyword);
		}

		private NullHandlingOptions(int value) {
			this.flags = value;
		}

		/// <summary>
		/// Null or empty input returns the shared EmptyMode. Otherwise, any group the text leaves
		/// unset falls back to its EMPTY keyword.
		/// </summary>
		public static NullHandlingOptions ParseEmptyMode(string value) {
			NullHandlingOptions options;
			int[] defaults;
			bool hasValue;
			hasValue = value != null && ValueHelper.MeasureStringLength<string>(value, 42, 63) > 0;
			if (!hasValue) {
				options = Asn1Codec.NullHandlingOptions.EmptyMode;
			} else {
				defaults = new int[] { modeValues.Get2(ReadAsEmptyKeyword), modeValues.Get2(UpdateToEmptyKeyword), modeValues.Get2(InsertAsEmptyKeyword) };
				options = Asn1Codec.NullHandlingOptions.Create(value, defaults);
			}
			return options;
		}

		/// <summary>
		/// If the listed keywords set only 512 (UPDATETOEMPTY), the read and insert bytes take
		/// READASNULL and INSERTASNULL, giving 65536|512|1 = 66049.
		/// </summary>
		public static NullHandlingOptions ParseNullMode(string value) {
			NullHandlingOptions options;
			int[] defaults;
			bool hasValue;
			hasValue = value != null && ValueHelper.MeasureStringLength<string>(value, 918, 899) > 0;
			if (!hasValue) {
				options = Asn1Codec.NullHandlingOptions.DefaultMode;
			} else {
				defaults = new int[] { modeValues.Get2("READASNULL"), modeValues.Get2(UpdateToNullKeyword), modeValues.Get2(Asn1Codec.NullHandlingOptions.InsertAsNullKeyword) };
				options = Asn1Codec.NullHandlingOptions.Create(value, defaults);
			}
			return options;
		}

		/// <summary>
		/// defaults must hold the read, update and insert bits in that order. Each byte is checked
		/// only after all keywords are in. A repeated keyword sets the same bit twice and still
		/// passes, while READASNULL together with READASEMPTY sets two bits and throws.
		/// </summary>
		private static NullHandlingOptions Create(string value, int[] defaults) {
			NullHandlingOptions options;
			int readBits, updateBits, insertBits;
			bool isSet;
			options = new Asn1Codec.NullHandlingOptions(0);
			options.ParseOptions(value);
			readBits = options.GetReadBits();
			isSet = readBits != 0;
			if (isSet) {
				if (NullHandlingOptions.CountBits(readBits) > 1) {
					throw ErrorFactory2.Y("ConnectionException", "Only one value can be specified. Possible values are ReadAsNull and ReadAsEmpty.", new object[0]);
				}
			} else {
				options.flags = options.flags | defaults[0];
			}
			updateBits = options.GetUpdateBits();
			isSet = updateBits != 0;
			if (isSet) {
				if (NullHandlingOptions.CountBits(updateBits) > 1) {
					throw ErrorFactory2.Y("ConnectionException", "Only one value can be specified. Possible values are UpdateToNull, UpdateToEmpty, and IgnoreInUpdate.", new object[0]);
				}
			} else {
				options.flags = options.flags | defaults[1];
			}
			insertBits = options.GetInsertBits();
			isSet = insertBits != 0;
			if (isSet) {
				if (NullHandlingOptions.CountBits(insertBits) > 1) {
					throw ErrorFactory2.Y("ConnectionException", "Only one value can be specified. Possible values are InsertAsNull, InsertAsEmpty, and IgnoreInInsert.", new object[0]);
				}
			} else {
				options.flags = options.flags | defaults[2];
			}
			return options;
		}

		/// <summary>
		/// Each loop clears the lowest set bit, so the result is the number of one bits. For
		/// example, 6 (110) becomes 4, then 0, and 2 is returned.
		/// </summary>
		private static int CountBits(int value) {
			int count = 0;
			while (value != 0) {
				count++;
				value = value & value - 1;
			}
			return count;
		}

		/// <summary>
		/// Each part yielded for value with the ',' separator goes to AddMode. Bits build up by OR
		/// in flags and are never cleared here.
		/// </summary>
		public void ParseOptions(string value) {
			foreach (string part in StringUtil.gf(value, true, ',')) {
				this.AddMode(part);
			}
		}

		private void AddMode(string value) {
			string name;
			name = MelmeTro.unauth_rst.NormalizeName<string>(value, 621, 571);
			bool known;
			// The lookup uses the normalized name, but an unknown mode is reported with the part
			// as it was given.
			known = MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(modeValues, name, 337, 366);
			if (!known) {
				string category;
				string message;
				object[] args;
				category = "ConnectionException";
				message = "Unknown mode encountered: [{0}]";
				args = new object[1];
				args[0] = value;
				throw ErrorFactory2.Y(category, message, args);
			}
			this.flags = this.flags | modeValues.Get2(name);
		}

		/// <summary>
		/// Shifts the read byte down, so READASEMPTY (131072) yields 2. The update and insert
		/// getters below do the same for their bytes. Create uses these values for zero tests and
		/// bit counts.
		/// </summary>
		private int GetReadBits() {
			int bits;
			bits = this.flags >> 16 & 255;
			return bits;
		}

		private int GetUpdateBits() {
			int bits;
			bits = this.flags >> 8 & 255;
			return bits;
		}

		private int GetInsertBits() {
			int bits;
			bits = this.flags & 255;
			return bits;
		}

		/// <summary>
		/// Masks the read byte in place (16711680 is 0xFF0000) so the key matches the unshifted
		/// values stored in modeNames. The update mask 65280 is 0xFF00.
		/// </summary>
		public string ReadName() {
			return modeNames.Get2(this.flags & 16711680);
		}

		public string UpdateName() {
			return modeNames.Get2(this.flags & 65280);
		}

		public string InsertName() {
			return modeNames.Get2(this.flags & 255);
		}
	}
}

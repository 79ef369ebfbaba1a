using System;

namespace kwo170n {
	/// <summary>
	/// Event data carrying a numeric code and a message, both fixed at construction.
	/// </summary>
	public class ProviderEventArgs : System.EventArgs
	{
		private int code;

		private string message;

		public ProviderEventArgs(int code, string message)
		{
			this.code = code;
			this.message = message;
		}

		public int Code
		{
			get
			{
				int value = this.code;
				return value;
			}
		}

		public string Message
		{
			get
			{
				System.IComparable<string> value = this.message;
				return value as string;
			}
		}

		/// <summary>
		/// Mutable per-result state shared by the data reader; Cursor becomes null once the reader
		/// is closed.
		/// </summary>
		internal sealed class ReaderState
		{
			internal kwo170n.nLC Cursor;

			internal bool EndOfData;

			internal bool RowsAffectedUnknown;

			internal bool HasRows;

			internal bool FirstRowPending;

			internal int[] ColumnTypes;

			internal System.Collections.Hashtable Ordinals;

			internal kwo170n.nuT Owner;

			internal ReaderState()
			{
			}
		}
	}
}

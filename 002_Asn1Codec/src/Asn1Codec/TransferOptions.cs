/*
 * Holds a path, two numbers and a flag for a transfer. GetOffset returns the value passed as size,
 * and GetLength returns the value passed as offset, which is stored in the inherited q.
 */
using System;


namespace Asn1Codec
{
	internal sealed class TransferOptions : KeyBase
	{
		private long _size;
		private MelmeTro.Formatters.CosFormatter.CosState _value = new MelmeTro.Formatters.CosFormatter.CosState();


		public TransferOptions(String fileName, long size, long offset, bool next)
		{
			_value.Text = fileName;
			_size = size;
			q = offset;
			_value.HasValue = next;
		}



		public TransferOptions()
		{
			_value.Text = "";
			_size = 0;
			q = 0;

			_value.HasValue = false;
		}



		public String GetPath()
		{
			return _value.Text;
		}



		public long GetOffset()
		{
			return _size;
		}


		public long GetLength()
		{
			return q;
		}


		public bool IsEnabled()
		{
			return _value.HasValue;
		}


		/// <summary>
		/// A member-wise copy, so the CosState object is shared with the original.
		/// </summary>
		public override Object Clone()
		{
			return this.MemberwiseClone();
		}
	}
}

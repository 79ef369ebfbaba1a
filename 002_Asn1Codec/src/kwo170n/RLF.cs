/*
 * Models one form-data part whose content comes from a file, a caller's stream or a byte array,
 * plus a text value kept in contentInfo.F. Every constructor funnels into the four-argument one.
 * That one applies the file name first, then the name, then either the byte array or the stream,
 * and finally passes "form-data" to B. A byte array is wrapped in an RiB held in dataStream, so
 * the next v call can release it before replacing it.
 */
using System;
using aR = MelmeTro.AppOps.UpdateDirectory;
using MelmeTro;

namespace kwo170n
{
	internal sealed class RLF : RLk
	{
        private EdY.SharedText contentInfo;
		private RiB dataStream;

		public RLF() : this("", "", (StreamWrapperBase)null, (byte[])null)
		{
		}

		public RLF(string name, string fileName) : this(name, fileName, (StreamWrapperBase)null, (byte[])null)
		{
		}

		public RLF(string name, StreamWrapperBase stream) : this(name, "", stream, (byte[])null)
		{
		}

		public RLF(string name, byte[] data) : this(name, "", (StreamWrapperBase)null, data)
		{
		}

		public RLF(string name, string fileName, StreamWrapperBase stream, byte[] data) : base()
		{
            this.contentInfo = new EdY.SharedText();
			this.dataStream = null;
			this.contentInfo.F = "";
			bool flag = aR.h<string>(fileName, '\u0125', '\u0140') > 0;
			if (flag)
			{
				this.a(fileName);
			}
			flag = aR.h<string>(name, '\u0295', '\u02F0') > 0;
			if (flag)
			{
				this.jW(name);
			}
			// A non-empty byte array wins. When both are given the stream is ignored, and an empty
			// array (Length 0) falls through to the stream.
			flag = data != null && data.Length > 0;
			if (flag)
			{
				this.i(data);
			}
			else
			{
				flag = stream != null;
				if (flag)
				{
					this.L(stream);
				}
			}
			this.B("form-data");
		}

		protected internal override string sG()
		{
			return "";
		}

		public string T()
		{
			return (string)(this.y());
		}

		public StreamWrapperBase B()
		{
			object result;
			// When the content came from a byte array, callers get null here instead of what TV
			// returns.
			if (this.dataStream != null)
			{
				result = null;
			}
			else
			{
				result = this.TV();
			}
			return (StreamWrapperBase)result;
		}

		public void a(string fileName)
		{
			this.w(fileName);
			RMM file = new RMM(fileName);
			this.L(file.r());
			this.B("form-data");
		}

		public void L(StreamWrapperBase stream)
		{
			this.mB(stream);
		}

		public void i(byte[] data)
		{
			this.v(data, 0, (data != null) ? data.Length : 0);
		}

		public void v(byte[] data, int offset, int count)
		{
			this.CloseDataStream();
			// With null data or count 0, dataStream stays null after the close above and mB is not
			// called.
			bool flag = data != null && count > 0;
			if (flag)
			{
				this.dataStream = new RiB(data, offset, count);
				this.mB(this.dataStream);
			}
		}

		private void CloseDataStream()
		{
			bool flag = this.dataStream != null;
			if (flag)
			{
				try
				{
					this.dataStream.bF();
				}
				catch (Exception)
				{
				}
				this.dataStream = null;
			}
		}

		public string u()
		{
			return (string)(this.contentInfo.F);
		}

		public void f(string value)
		{
			bool flag = value == null;
			if (flag)
			{
				this.contentInfo.F = "";
			}
			else
			{
				this.contentInfo.F = value;
			}
		}

		public override object Clone()
		{
			return this.MemberwiseClone();
		}
	}
}

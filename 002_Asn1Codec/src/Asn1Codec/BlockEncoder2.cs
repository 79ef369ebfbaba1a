using System;
using System.IO;

namespace Asn1Codec {
	/// <summary>
	/// Encodes input blocks through a content box and writes the result to the sink.
	/// </summary>
	internal  sealed class BlockEncoder2 : CodecBase2, ZipOptionsHandler, IArchive
	{
		private VTimeZone.Wrapper wrapper;

		   /// <summary>
		   /// Will create an empty and ready to use encoder.
		   /// </summary>
		   ///
		   /// <param name="size">An integer specifying the size of the encoder.</param>
		   ///
		public BlockEncoder2(int size) {
			// The value 16 is replaced at once by the size argument.
			this.blockSize = 16;
			wrapper.Content = null;
			sink = null;
			this.blockSize = size;
			state = 0;
			bits = new BitWriter2();
			ResetState();
		}

		   /// <summary>
		   /// Encodes the pending input.
		   /// </summary>
		   ///
		   public override int ProcessBlock(byte[] buffer, int offset, int count) {
			int value;
			Object error;
			int result;
			try
			{
				switch (state)
				{
				case 1:
					if (this.wrapper.Content == null)
					{
						// When finishing without a prior active call, the box is created here with
						// the caller's count, which may be zero.
						this.wrapper.Content = new ContentBox((StreamAdapter) null, blockSize, (IArchive) this, count);
					}
					this.wrapper.Content.Finish();
					state = 2;
					result = 0;
					break;
				case 0:
				case 3:
					if (state == 0)
					{
						state = 3;
						// A count of zero or less falls back to 4096 as the size passed to the
						// content box.
						this.wrapper.Content = new ContentBox((StreamAdapter) null, blockSize, (IArchive) this, (count > 0) ? (count) : (4096)) as ContentBox;
					}
					while (!(this.IsAtBlockEnd()))
					{
						if (((value = ReadByte()) == CodecBase2.EndOfInput))
						{
							break;
						}
						this.wrapper.Content.WriteByte(value);
					}
					result = 0;
					break;
				default:
					result = 0;
					break;
				}
			} catch (System.Exception ex) {
					error = ex;
					throw new OpmlException(104, "Error encoding data.");
			}
			return result;
		}

		   /// <summary>
		   /// Sets the underlying output.
		   /// </summary>
		   ///
		   /// <param name="target">The output that receives the encoded data.</param>
		   ///
		public void SetSink(IArchive target)
		{
			sink = target;
		}

		   /// <summary>
		   /// Passes encoded data to the output, passing its errors on, and counts it.
		   /// </summary>
		   ///
		public void WriteSafely(byte[] buffer, int offset, int count)
		{
			Object error;
			if (sink != null)
			{
				try
				{
					sink.WriteSafely(buffer, offset, count);
				}
				catch (System.Exception ex) {
					error = ex;
					throw;
				}
			}
			// totalBytes is counted even when there is no sink, so it reflects bytes produced;
			// when the sink throws, the error goes to the caller and nothing is counted.
			totalBytes += count;
		}
	}
}

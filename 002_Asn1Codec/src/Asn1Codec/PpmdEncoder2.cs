using System;

namespace Asn1Codec {
	/// <summary>
	/// Encodes input with a PPMd model and writes the result through the bit writer.
	/// </summary>
	internal  sealed class PpmdEncoder2 : CodecBase2 {
		private Ciphers.PpmdModel model = null;
		private JZ.DotState settings = new JZ.DotState();

		   /// <summary>
		   /// Creates an encoder with the given model settings.
		   /// </summary>
		   ///
		   /// <param name="order">The model order.</param>
		   ///
		   /// <param name="memory">The model memory size.</param>
		   ///
		public PpmdEncoder2(int order, int memory) {
			settings.H = false;
			// These defaults are overwritten at once by the order and memory arguments.
			settings.K = 16;
			settings.m = 64;
			settings.K = order;
			settings.m = memory;
			bits = new BitWriter2();
			state = 0;
			totalBytes = 0;
			history = new byte[CodecBase2.MaxUShort];
			readFlag = 0;
			writeFlag = 0;
			ResetState();
		}

		   /// <summary>
		   /// This method encodes the incoming data.
		   /// </summary>
		   ///
		   public override int ProcessBlock(byte[] buffer, int offset, int count) {
			int header;
			Object context;
			int status, copied;
			Object error;
			int result;
			try
			{
				switch (state)
				{
				case 1:
					// settings.H is true once a block has gone through the active state. The
					// header is written again here only when no active block has been coded since
					// the last finish.
					if (!settings.H)
					{
						// The header packs order - 1 into the low four bits and memory - 1 from
						// bit 4 up, masked to 16 bits. For example, order 16 and memory 64 give 15
						// | (63 << 4) = 1023, written low byte first as 0xFF then 0x03.
						header = CodecBase2.MaxUShort & (settings.K - 1 | (settings.m - 1 << 4));
						bits.WriteBits(header & 0xff, 8);
						bits.WriteBits((header >> 8) & 0xff, 8);
					}
					if (this.model == null)
					{
						this.model = new Ciphers.PpmdModel(settings.K, settings.m);
						if (!model.AllocateMemory(0))
						{
							throw new OpmlException(153, "Memory allocation for PPMd failed!");
						}
					}
					context = new Ciphers.PpmdModel.PpmdContext();
					this.model.Encode((Ciphers.PpmdModel.PpmdContext) context, bits);
					copied = ReadRange(buffer, offset, count);
					state = 2;
					this.settings.H = false;
					result = copied;
					break;
				case 0:
				case 3:
					if (state == 0)
					{
						header = CodecBase2.MaxUShort & (settings.K - 1 | (settings.m - 1 << 4));
						bits.WriteBits(header & 0xff, 8);
						bits.WriteBits((header >> 8) & 0xff, 8);
						this.model = new Ciphers.PpmdModel(settings.K, settings.m);
						if (!model.AllocateMemory(0))
						{
							throw new OpmlException(153, "Memory allocation for PPMd failed!");
						}
						state = 3;
					}
					// Setting this flag stops a later finish call from writing a second header.
					this.settings.H = true;
					context = new Ciphers.PpmdModel.PpmdContext((CodecBase2) this);
					status = this.model.Encode((Ciphers.PpmdModel.PpmdContext) context, bits);
					copied = ReadRange(buffer, offset, count);
					// A status of 1 from the model marks the stream as done, so later calls fall
					// through to the default branch and return 0.
					if (status == 1)
					{
						state = 2;
					}
					result = copied;
					break;
				default:
					result = 0;
					break;
				}
			} catch (System.Exception ex) {
					error = ex;
					throw new OpmlException(101, "Error encoding data.");
			}
			return result;
		}

		internal sealed class ModelSettingsHolder {
			internal bool Enabled;
			internal EvdeFen.Sql.SqlTable Table;
			internal ModelSettingsHolder() {
			}
		}

		internal sealed class ResultHolder {
			internal int Count;
			internal EvdeFen.Sql.IResultSet ResultSet;
			internal string Text;
			internal ResultHolder() {
			}
		}
	}
}

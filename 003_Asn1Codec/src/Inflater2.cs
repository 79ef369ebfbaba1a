using System;

namespace Asn1Codec
{
	internal sealed class Inflater2 : Inflater
	{
		protected internal const int StateStart = 1;

		protected internal const int StateEndedEarly = 14;

		private TextCodec2.Tracker tracker;

		public Inflater2()
		{
			this.tracker = new TextCodec2.Tracker();
			this.Pending = null;
			this.tracker.Marker = null;
			this.tracker.Filter = null;
		}

		protected internal override bool DecodeStep()
		{
			try
			{
				switch (this.State)
				{
				// The stream chain is built only once at least one input byte is buffered; until
				// then the step reports no progress.
				case 0:
					if (this.BitInput.AvailableBytes() < 1)
					{
						return false;
					}
					this.tracker.Filter = new SourceReadStream(this.BitInput, this.tracker.Marker);
					this.Pending = new DeflateReader(this.tracker.Filter);
					this.Pending.b();
					this.State = 1;
					break;
				case 1:
					break;
				// An early end first drains the reader, then settles in state 7 where further calls
				// return false.
				case 14:
					if (this.Pending != null)
					{
						break;
					}
					this.State = 7;
					return true;
				case 7:
					return false;
				default:
					throw new OpmlException(199, "End of case statement!");
				}
				while (this.OutputWindow.d() > 0)
				{
					int value = this.Pending.ReadByte();
					// -1 from the reader marks end of data, which finishes decoding.
					if (value == -1)
					{
						this.State = 7;
						return true;
					}
					this.OutputWindow.P(value);
				}
				return false;
			}
			catch (OpmlException ex)
			{
				// Exception code 130 is treated as needing more input rather than as a failure; after
				// an early end no more input comes, so it finishes decoding instead.
				if (ex.GetCode() == 130)
				{
					if (this.State == 14)
					{
						this.State = 7;
						return true;
					}
					return false;
				}
				throw;
			}
			catch (Exception)
			{
				// Any non-OpmlException is reported as code 104, losing the original type.
				throw new OpmlException(104, "Error decoding compressed data.");
			}
		}

		public override void OnStreamEndedEarly()
		{
			this.State = 14;
		}

		public void AttachOutput(Inflater2Stream output)
		{
			this.tracker.Marker = output;
		}
	}
}

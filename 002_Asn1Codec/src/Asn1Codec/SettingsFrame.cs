namespace Asn1Codec
{
	internal sealed class SettingsFrame: Frame
	{
		public const int HeaderTableSizeId = 1;
		public const int AckFlag = 1;
		public const int EnablePushId = 2;
		public const int MaxConcurrentStreamsId = 3;
		public const int InitialWindowSizeId = 4;
		public const int MaxFrameSizeId = 5;
		public const int MaxHeaderListSizeId = 6;
		public const int UnsetValue = -1;
		private int maxConcurrentStreams;
		private MarkerPacket.ProxyScratch settings = new MarkerPacket.ProxyScratch();

		public int GetHeaderTableSize()
		{
			return settings.position;
		}

		public int GetEnablePush()
		{
			return settings.length;
		}

		public int GetMaxConcurrentStreams()
		{
			return this.maxConcurrentStreams;
		}

		public int GetInitialWindowSize()
		{
			return settings.offset;
		}

		public int GetMaxFrameSize()
		{
			return settings.count;
		}

		public int GetMaxHeaderListSize()
		{
			return this.PendingSize;
		}

		public void SetHeaderTableSize(int value)
		{
			SettingsFrame frame = this;
			int size = value;
			frame.settings.position = size;
		}

		public void SetEnablePush(int value)
		{
			SettingsFrame frame = this;
			int enabled = value;
			frame.settings.length = enabled;
		}

		public void SetMaxConcurrentStreams(int value)
		{
			this.maxConcurrentStreams = value;
		}

		public void SetInitialWindowSize(int value)
		{
			SettingsFrame frame = this;
			int size = value;
			frame.settings.offset = size;
		}

		public void SetMaxFrameSize(int value)
		{
			SettingsFrame frame = this;
			int size = value;
			frame.settings.count = size;
		}

		public void SetMaxHeaderListSize(int value)
		{
			this.PendingSize = value;
		}

		public bool IsAck()
		{
			return (this.GetFlags() & 1) == 1;
		}

		public void SetAck()
		{
			SetFlags(this.GetFlags() | 1);
		}

		public override byte[] Serialize()
		{
			PacketBuffer buffer = new PacketBuffer();
			if (settings.position != -1)
			{
				buffer.WriteInt16(1);
				buffer.WriteInt32(settings.position);
			}

			if (settings.length != -1)
			{
				buffer.WriteInt16(2);
				buffer.WriteInt32(settings.length);
			}

			if (this.maxConcurrentStreams != -1)
			{
				buffer.WriteInt16(3);
				buffer.WriteInt32(this.maxConcurrentStreams);
			}

			if (settings.offset != -1)
			{
				buffer.WriteInt16(4);
				buffer.WriteInt32(settings.offset);
			}

			if (settings.count != -1)
			{
				buffer.WriteInt16(5);
				buffer.WriteInt32(settings.count);
			}

			if (this.PendingSize != -1)
			{
				buffer.WriteInt16(6);
				buffer.WriteInt32(this.PendingSize);
			}

			base.SetFrameType(4);
			SetPayload(buffer.ToArray());
			return base.Serialize();
		}

		public override void Deserialize(byte[] bytes)
		{
			base.Deserialize(bytes);
			PacketBuffer buffer = new PacketBuffer(this.GetPayload());
			while (buffer.GetRemaining() > 0)
			{
				int id = buffer.ReadInt16();
				switch (id)
				{
					case 1:
						settings.position = buffer.ReadInt32();
						break;
					case 2:
						settings.length = buffer.ReadInt32();
						break;
					case 3:
						this.maxConcurrentStreams = buffer.ReadInt32();
						break;
					case 4:
						settings.offset = buffer.ReadInt32();
						break;
					case 5:
						settings.count = buffer.ReadInt32();
						break;
					case 6:
						this.PendingSize = buffer.ReadInt32();
						break;
					default:
						buffer.ReadInt32();
						break;
				}
			}
		}

		public SettingsFrame()
		{
			int headerTableSize = -1;
			settings.position = headerTableSize;
			int enablePush = -1;
			settings.length = enablePush;
			this.maxConcurrentStreams = -1;
			int initialWindowSize = -1;
			settings.offset = initialWindowSize;
			int maxFrameSize = -1;
			settings.count = maxFrameSize;
			this.PendingSize = -1;
		}
	}
}

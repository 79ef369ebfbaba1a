namespace SqlFunctions
{
	/// <summary>
	/// A FIFO of whole packets; with a connection set, reads can pull in the next response when the
	/// queue runs dry.
	/// </summary>
	internal class PacketQueue
	{
		/// <summary>
		/// MySQL messenger.
		/// </summary>
		private NetworkConnection connection;

		/// <summary>
		/// A queue of response packets.
		/// </summary>
		private System.Collections.Generic.LinkedList<byte[]> packets;

		public PacketQueue()
		{
			this.packets = new System.Collections.Generic.LinkedList<byte[]>();
		}

		internal PacketQueue(NetworkConnection owner)
		{
			this.connection = owner;
			this.packets = new System.Collections.Generic.LinkedList<byte[]>();
		}

		/// <summary>
		/// Adds the buffer.
		/// </summary>
		public void Enqueue(byte[] packet)
		{
			this.packets.AddLast(packet);
		}

		/// <summary>
		/// Removes and returns the first buffer.
		/// </summary>
		public byte[] Read(bool receive)
		{
			byte[] result = this.ReadPacket(receive, false);
			return result;
		}

		/// <summary>
		/// Gets the first header.
		/// </summary>
		public byte[] ReadPacket(bool receive, bool peek)
		{
			// With peek true the first packet is returned but stays queued.
			if (this.packets.Count > 0)
			{
				byte[] packet = this.packets.First.Value;
				if (!peek)
				{
					this.packets.RemoveFirst();
				}
				return packet;
			}
			// The recursive call passes receive false, so at most one response is fetched per
			// read; if the queue is still empty, the result is null.
			if (receive)
			{
				// Calling this on a queue made with the parameterless constructor fails, because
				// connection is null.
				PacketQueue response = this.connection.ReceiveResponse();
				// The fetched list replaces this queue's own, so both queues now share one list.
				this.packets = response.packets;
			}
			return this.ReadPacket(false, peek);
		}

		/// <summary>
		/// Gets the packages.
		/// </summary>
		public System.Collections.Generic.LinkedList<byte[]> GetPackets()
		{
			System.Collections.Generic.LinkedList<byte[]> result = this.packets;
			return result;
		}
	}
}

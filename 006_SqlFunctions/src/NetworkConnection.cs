/*
 * Turns a ServerSession's callbacks into whole response packets returned as a PacketQueue. Send
 * discards any partly gathered data, writes the request, and can wait for the reply through
 * ReceiveResponse. OnBytes feeds each incoming chunk to the assembler and sets the integer state
 * to 1 when a packet is complete, or to 3 when assembling throws. ReceiveResponse calls Flush
 * repeatedly while the state is 2, then drains the assembler and sets the state back to 0. The
 * other callbacks only write to the logger when one is set, and OnRecord also decides whether the
 * server certificate is accepted.
 */
namespace SqlFunctions
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Threading;

	internal sealed class NetworkConnection : ServerSession
	{
		/// <summary>
		/// The receive state.
		/// </summary>
		private int state;

		/// <summary>
		/// The packet gatherer.
		/// </summary>
		private PacketAssembler assembler;

		/// <summary>
		/// The last response.
		/// </summary>
		private PacketQueue lastResponse;

		/// <summary>
		/// The logger.
		/// </summary>
		private ConnectionLogger logger;

		/// <summary>
		/// The lock.
		/// </summary>
		private static object syncRoot = new object();

		/// <summary>
		/// The host name filter.
		/// </summary>
		private string hostNameFilter;

		public NetworkConnection(string realm, int timeout)
		{
			this.SetSecure(false);
			this.SetRealm(realm);
			this.SetTimeout(timeout);
			this.assembler = new PacketAssembler();
			this.lastResponse = null;
			this.hostNameFilter = "*";
			this.Lookup("SSLEnabledProtocols=192");
		}

		/// <summary>
		/// Sets the host name filter.
		/// </summary>
		public void SetHostNameFilter(string filter)
		{
			this.hostNameFilter = filter;
		}

		/// <summary>
		/// Sets the logger.
		/// </summary>
		public void SetMessenger(ConnectionLogger value)
		{
			this.logger = value;
		}

		public override void OnMessage(int statusCode, string description)
		{
			if (this.logger != null)
			{
				this.logger.Log(2, "MySqlMessenger", "Connected");
				this.logger.LogWithCode(3, "MySqlMessenger", "StatusCode: ", statusCode);
				this.logger.WriteEntry(3, "MySqlMessenger", "Description: ", description);
			}
		}

		public override void OnRecord(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
			try
			{
				// accept[0] is both input and output: its incoming value goes to the validator,
				// which replaces it with its decision. If the validator throws NamedException, the
				// incoming value stays and the error is only logged.
				accept[0] = CertificateValidator.ValidateCertificate(this.hostNameFilter, null, certificate, accept[0]);
			}
			catch (NamedException ex)
			{
				if (this.logger != null)
				{
					this.logger.Log(0, "", ErrorFormatter.k(ex));
				}
			}
			if (this.logger != null)
			{
				this.logger.Log(2, "MySqlMessenger", "SSLServerAuthentication");
				this.logger.Log(3, "MySqlMessenger", "CertEncoded: ");
				this.logger.WriteHexDump(3, "MySqlMessenger", certificate, -1);
				this.logger.WriteEntry(3, "MySqlMessenger", "Subject: ", subject);
				this.logger.WriteEntry(3, "MySqlMessenger", "Issuer: ", issuer);
				this.logger.WriteEntry(3, "MySqlMessenger", "Status: ", status);
				this.logger.LogWithCode(3, "MySqlMessenger", "Accept: ", accept[0] ? 1 : 0);
			}
		}

		public override void OnBytes(byte[] data, bool isText)
		{
			if (this.logger != null)
			{
				this.logger.Log(2, "MySqlMessenger", "DataIn");
				this.logger.Log(3, "MySqlMessenger", "Length: " + (data == null ? 0 : data.Length));
			}
			object monitor;
			Monitor.Enter(monitor = syncRoot);
			try
			{
				try
				{
					if (this.logger != null)
					{
						this.logger.WriteHexDump(100, "MySqlMessenger.FireDataIn", data, -1);
					}
					// One chunk may finish several packets or leave a partial one buffered.
					// Completeness is checked after every chunk, so the state becomes 1 only once
					// no partial packet remains.
					this.assembler.Append(data);
					if (this.assembler.IsPacketComplete())
					{
						this.state = 1;
					}
					else if (this.logger != null)
					{
						this.logger.Log(100, "MySqlMessenger.FireDataIn", "Waiting for more");
					}
				}
				catch (NamedException ex)
				{
					// Setting 3 ends ReceiveResponse's wait without reaching state 1, so that call
					// returns an empty queue.
					this.state = 3;
					if (this.logger != null)
					{
						this.logger.Log(0, "Error: MySqlMessenger.FireDataIn", ServerError.GetExceptionMessage(ex));
					}
				}
			}
			finally
			{
				Monitor.Exit(monitor);
			}
		}

		public override void OnData(string connectionEvent, int statusCode, string description)
		{
			if (this.logger != null)
			{
				this.logger.Log(2, "MySqlMessenger", "ConnectionStatus");
				this.logger.WriteEntry(3, "MySqlMessenger", "ConnectionEvent: ", connectionEvent);
				this.logger.LogWithCode(3, "MySqlMessenger", "StatusCode: ", statusCode);
				this.logger.WriteEntry(3, "MySqlMessenger", "Description: ", description);
			}
		}

		public override void OnStatus(int statusCode, string description)
		{
			if (this.logger != null)
			{
				this.logger.Log(2, "MySqlMessenger", "Disconnected");
				this.logger.LogWithCode(3, "MySqlMessenger", "StatusCode: ", statusCode);
				this.logger.WriteEntry(3, "MySqlMessenger", "Description: ", description);
			}
		}

		public override void OnError(int errorCode, string description)
		{
			if (this.logger != null)
			{
				this.logger.Log(2, "MySqlMessenger", "Error");
				this.logger.LogWithCode(3, "MySqlMessenger", "ErrorCode: ", errorCode);
				this.logger.WriteEntry(3, "MySqlMessenger", "Description: ", description);
			}
		}

		public override void OnComplete()
		{
		}

		public override void OnText(string message)
		{
			if (this.logger != null)
			{
				this.logger.Log(2, "MySqlMessenger", "SSLStatus");
				this.logger.Log(3, "MySqlMessenger", "Message: " + message);
			}
		}

		/// <summary>
		/// Returns an operation.
		/// </summary>
		public PacketQueue ReceiveResponse()
		{
			if (this.logger != null)
			{
				this.logger.Log(3, "MySqlMessenger", "Receive Timeout: " + this.GetMode());
			}
			// If OnBytes has already reported a complete packet (state 1), the wait is skipped
			// entirely.
			if (this.state != 1)
			{
				this.state = 2;
				DateValue deadline = null;
				// GetMode is used as the timeout in seconds: for example, 30 gives a deadline 30
				// seconds from now, while 0 or less means waiting without limit.
				int timeout = this.GetMode();
				if (timeout > 0)
				{
					deadline = DateValue.CreateNow();
					deadline.AddSeconds(timeout);
				}
				// Among this class's members only OnBytes moves the state away from 2, so each
				// pass checks the deadline and then calls Flush before testing again.
				while (this.state == 2)
				{
					if (deadline != null && deadline.CompareTo(DateValue.CreateNow()) < 0)
					{
						throw ErrorMessages5.CreateException("Receiving", "The operation is timeout.");
					}
					this.Flush();
				}
			}
			// A new queue is created and stored as lastResponse on every call. After an error
			// (state 3) it stays empty and the state remains 3, so the next call waits again.
			this.lastResponse = new PacketQueue(this);
			if (this.state == 1)
			{
				if (this.logger != null)
				{
					this.logger.Log(3, "MySqlMessenger", "Receive Begin.");
				}
				object monitor;
				Monitor.Enter(monitor = syncRoot);
				try
				{
					// Draining and resetting the state to 0 under the shared lock keeps OnBytes
					// from adding packets between the two steps.
					this.assembler.DrainTo(this.lastResponse);
					if (this.logger != null && this.logger.GetLevel() >= 3)
					{
						for (IEnumerator<byte[]> enumerator = this.lastResponse.GetPackets().GetEnumerator(); enumerator.MoveNext(); )
						{
							this.logger.WriteHexDump(3, "MySqlMessenger", enumerator.Current, -1);
						}
					}
					this.state = 0;
				}
				finally
				{
					Monitor.Exit(monitor);
				}
				if (this.logger != null)
				{
					this.logger.Log(3, "MySqlMessenger", "Receive End.");
				}
			}
			PacketQueue result = this.lastResponse;
			return result;
		}

		/// <summary>
		/// Sends the message.
		/// </summary>
		public PacketQueue Send(byte[] data, bool waitForReply)
		{
			// Dropping any partial fragment and undrained packets from earlier traffic means the
			// reply is assembled from a clean start.
			this.assembler.Reset();
			PacketQueue result;
			if (this.logger != null)
			{
				this.logger.Log(3, "MySqlMessenger", "Send Begin.");
				this.logger.Log(3, "MySqlMessenger", "Send Data Length: " + data.Length);
				this.logger.WriteHexDump(3, "MySqlMessenger", data, -1);
			}
			if (this.logger != null)
			{
				this.logger.Log(3, "MySqlMessenger", "Send Timeout: " + this.GetMode());
			}
			this.WriteBytes(data);
			if (this.logger != null)
			{
				this.logger.Log(3, "MySqlMessenger", "Sent Length: " + this.GetCount());
			}
			// Without waiting, the method returns null. The reply can be fetched later through
			// ReceiveResponse or through a PacketQueue read with receive set.
			if (waitForReply)
			{
				if (this.logger != null)
				{
					this.logger.Log(3, "MySqlMessenger", "Sent Wait Single Reply.");
				}
				result = this.ReceiveResponse();
			}
			else
			{
				if (this.logger != null)
				{
					this.logger.Log(3, "MySqlMessenger", "Send End.");
				}
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Gets the last operation.
		/// </summary>
		public PacketQueue GetResponseQueue()
		{
			// Null until ReceiveResponse first runs; each later call replaces it with a new queue.
			PacketQueue result = this.lastResponse;
			return result;
		}
	}
}

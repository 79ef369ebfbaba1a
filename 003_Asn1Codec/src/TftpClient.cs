using System;

namespace Asn1Codec
{
	internal sealed class TftpClient : DnsClientBase
	{
	    #region Fields

	    public const int PacketTooLargeError = 122;

	    public const int WrongResponseError = 123;

	    public const int ServerErrorCode = 124;

	    public const int InvalidResponseError = 125;

	    public const int LocalFileMissingError = 126;

	    public const int LocalOpenError = 127;

	    public const int LocalWriteError = 128;

	    public const int LocalReadError = 129;

	    public const int BusyError = 130;

	    public const int UnknownOptionError = 131;

	    public const int DefaultPort = 8000;

	    public const int MaxSafeValue = 8127;

	    private int blockSize;

	    private int transferState;

	    private int sendLength;

	    private int receiveLength;

	    private string localFileName;

	    private int timeoutSeconds;

	    private bool responseReceived;

	    private int rollOverNumber;

	    private int transferMode;

	    private RequestBody.ReadState state;

	    private static bool waitForReply = true;

	    private const int StandardPort = 69;

	    private const int TransferIdle = 0;

	    private const int TransferRead = 1;

	    private const int TransferWrite = 2;

	    /// <summary>
	    /// Largest blksize this client accepts. With the 4-byte header the packet is 65468 bytes,
	    /// the size of both buffers.
	    /// </summary>
	    private const int MaxBlockSize = 65464;

	    private const int MinBlockSize = 8;

	    private const int DefaultBlockSize = 512;

	    private const int HeaderSize = 4;

	    /// <summary>
	    /// Equals MaxBlockSize plus HeaderSize, so one buffer holds the largest data packet
	    /// including its 4-byte header.
	    /// </summary>
	    private const int BufferSize = 65468;

	    private const string BlockSizeOption = "blksize";

	    private const string RollOverOption = "rollover";

	    private const byte OpReadRequest = 1;

		private const byte OpWriteRequest = 2;

		private const byte OpData = 3;

		private const byte OpAck = 4;

		private const byte OpError = 5;

		private const byte OpOptionAck = 6;

		private const int StatusSending = 0;

		private const int StatusReceiving = 1;

	    #endregion

	    #region Constructors

		public TftpClient(object listener, object context) : base(listener, context)
		{
			this.state = new RequestBody.ReadState();
			this.blockSize = DefaultBlockSize;
			this.transferState = 0;
			base.Transport = null;
			this.state.source = ((null as BufferedStreamBase));
			base.Connected = true;
			base.ReceiveBuffer = new byte[65468];
			this.SendBuffer = new byte[65468];
			this.sendLength = 0;
			this.receiveLength = 0;
			this.state.offset = 0;
			base.Session = null;
			this.localFileName = "";
			this.state.tag = ((("" as string)));
			// state.length is used as the retry count, so each packet is sent at most 1 + 3 times
			// before timing out.
			this.state.length = 3;
			// Attempts is used as the server port, so 69 here is the standard TFTP port.
			this.Attempts = StandardPort;
			this.timeoutSeconds = 5;
			this.responseReceived = false;
			this.Timeout = 0;
			this.Sequence = 0;
			this.rollOverNumber = 0;
			this.state.isComplete = false;
			this.transferMode = 0;
			if (listener is IEntryReader)
			{
    			base.Session = ((IEntryReader)listener);
			} //if
			// ResetState repeats the assignments above and also sets the 60 second timeout, so the
			// two must be kept in step.
			this.ResetState();
		} //TftpClient

		#endregion

		#region Public Methods

	    public override void Reset()
		{
			this.ResetState();
		} //Reset

		/// <summary>
		/// Reset class and stop operation
		/// </summary>
		private void ResetState()
		{
			this.transferState = 0;
			base.Transport = null;
			this.state.source = ((null as BufferedStreamBase));
			base.Connected = true;
			base.ReceiveBuffer = new byte[65468];
			this.SendBuffer = new byte[65468];
			this.sendLength = 0;
			this.receiveLength = 0;
			this.state.offset = 0;
			this.localFileName = "";
			this.state.tag = ((("" as string)));
			this.state.length = 3;
			this.Attempts = StandardPort;
			this.timeoutSeconds = 5;
			this.responseReceived = false;
			this.Timeout = 0;
			this.Sequence = 0;
			this.rollOverNumber = 0;
			this.state.isComplete = false;
			this.transferMode = 0;
			this.SetTimeout(60);
		}// ResetState

    	/// <summary>
    	/// Receive the remote file into the local destination
    	/// </summary>
    	public void CanBind() 
    	{
    		this.SetMode(1); // read request
    	} //CanBind

    	/// <summary>
    	/// Send the local source to the server
    	/// </summary>
    	public void GetBuffer()
    	{
    		this.SetMode(2); // write request
    	} //GetBuffer

    	/// <summary>
    	/// Local destination for received data
    	/// </summary>
    	public void SetSourceStream(BufferedStreamBase stream) 
    	{
    		this.state.source = stream;
    		if (stream != null)
    		{
    			this.localFileName = "";
    		} //if
    	} //SetSourceStream

    	/// <summary>
    	/// Local source for sent data
    	/// </summary>
    	public void SetDestinationStream(BufferedStreamBase stream)
    	{
    		base.Transport = stream;
    		if (stream != null) 
    		{				
    			this.localFileName = "";
    		} //if
    	} //SetDestinationStream
    	
    	/// <summary>
    	/// Each branch first checks whether the entry is a read (t()). A read returns the current
    	/// value; otherwise it stores the new one and returns an empty string.
    	/// </summary>
    	protected internal override string ApplySetting(ConfigEntry2 setting)
    	{
			if (setting.X("CloseStreamAfterTransfer"))
			{
				if (!setting.t())
				{
    				base.Connected = setting.u();
    				return "";
				} //if
				return "" + base.Connected;
			} //if
			if (setting.X("TransferMode"))
			{
				if (setting.t())
				{
					return "" + this.GetBytesTransferred();
				} //if
				this.SetBytesTransferred(setting.C());
			}
			else 
			{
				if (setting.X("BlockSize"))
				{
					if (setting.t())
					{
						return "" + this.GetBlockSize();
					} //if
					this.SetBlockSize(setting.C());
				}
				else 
				{
					if (setting.X("RollOverNumber"))
					{
						if (setting.t())
						{
							return "" + this.GetRollOverNumber();
						} //if
						this.SetRollOverNumber(setting.C());
					}
					else 
					{
						if (setting.X("SendRolloverOption"))
						{
							if (setting.t())
							{
								return "" + this.GetSendRollOverOption();
							} //if
    						this.SetSendRollOverOption(setting.u());
						}
						else 
						{
							return base.ApplySetting(setting);
						} //if
					} //if
				} //if
			} //if
			return "";
    	} //ApplySetting

    	/// <summary>
    	/// Get local fully qualified file name for get or put
    	/// operations.
    	/// </summary>
    	public string GetSignerCertificate()
    	{
			return this.localFileName;
    	} //GetSignerCertificate

    	/// <summary>
    	/// Sets local fully qualified file name for get or put 
    	/// operations.
    	/// </summary>
    	public void SetFileHashAlgorithm(string fileName)
    	{
    		// Setting a local file name drops both stream overrides, so the next transfer opens
    		// the named file.
    		this.localFileName = TextCodec3.NullToEmptyText(fileName);
    		if (this.localFileName.Length != 0)
    		{
    			this.state.source = ((null as BufferedStreamBase));
    			base.Transport = null;
    		} //if
    	} //SetFileHashAlgorithm

    	/// <summary>
    	/// Sets remote (on the TFTP server) fully qualified 
    	/// file name for put or get operations.
    	/// </summary>
    	public void SetRemoteFileName(string fileName) 
    	{
    		// A null remote name becomes an empty string, so SendRequestPacket can always encode
    		// the name.
    		this.state.tag = ((fileName != null)) ? fileName : "";
    	} //SetRemoteFileName

    	/// <summary>
    	/// Returns remote (on the TFTP server) fully qualified 
    	/// file name for put or get operations.
    	/// </summary>
    	public string GetTypeOfService()
    	{
			return this.state.tag;
    	} //GetTypeOfService

		/// <summary>
		/// Sets the remote host.
		/// </summary>
		public void SetMode(string host)
		{
			this.SetRemoteHost(host);
		} //SetMode

		/// <summary>
		/// Returns the remote host.
		/// </summary>
		public string GetMode()
		{
			return this.GetRemoteHostName();
		} //GetMode

    	/// <summary>
    	/// Maximum number of attempts to connect to server.
    	/// </summary>
    	public void SetRetryCount(int count)
    	{
    		// Negative counts are clamped to 0, which means the packet is sent once with no
    		// resends.
    		this.state.length = (count > 0) ? count : 0;
    	} //SetRetryCount

    	/// <summary>
    	/// Maximum number of attempts to connect to server.
    	/// </summary>
    	public int GetRetryCount()
    	{
    		return this.state.length;
    	} //GetRetryCount

    	/// <summary>
    	/// Sets timeout wait for reply from server.
    	/// </summary>
    	public void SetTimeoutSeconds(int seconds) 
    	{
    		this.timeoutSeconds = seconds;
    	} //SetTimeoutSeconds

    	/// <summary>
    	/// Returns timeout wait for reply from server.
    	/// </summary>
    	public int GetLevel()
    	{
			return this.timeoutSeconds;
    	} //GetLevel

    	/// <summary>
    	/// Sets the server port.
    	/// </summary>
    	public void SetRetryLimit(int port)
    	{
    		this.Attempts = port;
    	} //SetRetryLimit

    	/// <summary>
    	/// Returns the server port.
    	/// </summary>
    	public int GetHeaders()
    	{
			return this.Attempts;
    	} //GetHeaders

    	/// <summary>
    	/// Returns TransferMode
    	/// </summary>
    	public int GetBytesTransferred()
    	{
    		return this.transferMode;
    	} //GetBytesTransferred

    	/// <summary>
    	/// Sets TransferMode
    	/// 1 for netascii, any other value for octet
    	/// </summary>
    	public void SetBytesTransferred(int mode)
    	{
    		this.transferMode = mode;
    	} //SetBytesTransferred

		/// <summary>
		/// Indicates whether no transfer is in progress.
		/// </summary>
		public bool GetAlgorithm() 
		{
			return this.transferState == 0; // TRANSFER_INIT
		} //GetAlgorithm

		/// <summary>
		/// Perform specified TFTP transfer. Action can be one of:
		/// PUT or GET.
		/// </summary>      
    	public void SetMode(int action) 
    	{
    		this.PerformTransfer(action);
    	} //SetMode

    	/// <summary>
    	/// Increment block number
    	/// </summary>
    	private void IncrementBlock() 
    	{
    		this.Sequence++;
    		if (this.Sequence > 65535) 
    		{
    			this.Sequence = this.GetRollOverNumber(); // reset to rollover
    		} //if
    	} //IncrementBlock

    	/// <summary>
    	/// Perform TFTP transfer. Action can be one of:
    	/// 1 (read request) or 2 (write request).
    	/// </summary>
    	private void PerformTransfer(int action) 
    	{
			if (action == 0) // TRANSFER_INIT
			{
				this.Close();
				return;
			} //if
			// The busy check and the state change happen under one lock, so two concurrent calls
			// cannot both start a transfer.
			lock (this.aqf)
			{
				if (this.transferState != 0) // TRANSFER_INIT
				{
    				throw new PgpException(BusyError, "Busy performing current action.");
				} //if
				this.IsFlagSet();
    			this.transferState = action;
			} //lock

			// The local port is set to 0 and the request goes to the configured port. The server's
			// reply port is learned later in OnDataReceived.
			if (action != 0) // TRANSFER_INIT
			{
    			this.SetLocalPort(0);
    			this.SetRemotePort(this.Attempts);
    			base.SetActive(true);
			} //if

			object output = null;
    		object input = null;
			try 
			{
				int mode = action;
    			if (mode == 1) // read request
    			{
					int length;
					byte[] data;

					if (this.state.source == null) 
					{
						if ((this.localFileName).Length == 0) 
						{
							throw new PgpException(LocalFileMissingError, "A valid local file must be provided for put operations.");
						} //if
					
						try 
						{
							output = 
							new OutputStreamAdapter(new FileDataSink(this.localFileName));
						}
						catch (System.IO.IOException ex) 
						{
							string message = "Cannot open local file: " + PgpException.Y(ex);
							throw new PgpException(LocalOpenError, message);
						} //try
					}
					else 
					{
						output = this.state.source;
					} //if

    				// state.offset holds the server's transfer port. Resetting it to 0 lets the
    				// first reply set it again.
    				this.state.offset = 0;
    				this.Sequence = 1; // 1st block

    				this.SendRequestPacket(1); // send the read request
    				
    				// An OACK (opcode 6) confirms options instead of carrying data. Sequence is
    				// set to 0 so the ACK sent back is for block 0.
    				if (this.Timeout == 6)
    				{
    					this.Sequence = 0; // This is OACK. Reset
    					this.SetActive(waitForReply); // acknowledge the option ack and wait for the first data block
    				} //if

    				if (this.Timeout != 3) // PKT_DATA
    				{
						throw new PgpException(123, "Wrong response from server.");
    				} //if

					lock (this.aqf)
					{
    					this.NotifyStateChange(1); // STATUS_START
    					this.NotifyDataTransferred(1, 0, 0, BufferDefaults.v); // STATUS_START
					} //lock

					while (true)
					{
						// Payload length is the packet length minus the 4-byte header. A 516-byte
						// packet with a 512-byte block size gives 512 bytes of data.
						length = this.receiveLength - 4;
	    				if ((BufferedStreamBase)output != null) 
	    				{
	    					try 
	    					{
		    					((BufferedStreamBase)output).WriteRange(base.ReceiveBuffer, 4, length);
		    					data = BufferDefaults.v;
		    				}
		    				catch (System.IO.IOException ex) 
		    				{
		    					string message = "Cannot write to local file: " + PgpException.Y(ex);
		    					throw new PgpException(LocalWriteError, message);
		    				} //try
		    			}
		    			else 
		    			{
		    				// With no output stream, the payload is copied out and given to the
		    				// listener as the data.
		    				data = new byte[length];
	    					ArrayCopier.F(base.ReceiveBuffer, 4, data, 0, data.Length);
		    			} //if

						lock (this.aqf)
						{
    						// notify upper layer
    						this.NotifyDataTransferred(1, (this.Sequence - 1) * this.GetBlockSize() + length, 100, data);
						} //lock

    					// A block shorter than the block size ends the transfer, and that includes
    					// a 0-byte block. The final ACK is sent without waiting for a reply.
    					if (length < this.GetBlockSize()) // Just received the last block
    					{
    						this.SetActive(!waitForReply); // acknowledge the last block without waiting
    						break;
    					} //if

    					this.SetActive(waitForReply); // send ack and wait for next packet
    					if (this.Timeout != 3) // PKT_DATA
    					{
							throw new PgpException(123, "Wrong response from server.");
    					} //if

					} //while

					lock (this.aqf)
					{
    					this.NotifyCompletion(1); // STATUS_END
					} //lock
    			}
    			else if (mode == 2) // write request
    			{
    				long totalLength = 0;

    				if (base.Transport == null) 
    				{
						if ((this.localFileName).Length == 0) 
						{
							throw new PgpException(LocalFileMissingError, "A valid local file must be provided for put operations.");
						} //if
						try 
						{
							input = 
							new InputStreamAdapter(new FileBackedStream(this.localFileName));
						}
						catch (System.IO.IOException ex) 
						{
							string message = "Cannot open local file: " + PgpException.Y(ex);
							throw new PgpException(LocalOpenError, message);
						} //try
					}
					else 
					{
						input = base.Transport;
					} //if
					// If the length cannot be read it stays 0, and progress is then reported as
					// 100 percent.
					try 
					{
						totalLength = ((BufferedStreamBase)input).GetLength();
					}
					catch (System.Exception) 
					{
					} //try

    				this.state.offset = 0;

    				this.Sequence = 0;
    				this.SendRequestPacket(2);
    				// Accepted replies are an OACK, or an ACK for block 0, which is read
    				// big-endian from bytes 2 and 3.
    				if (!(this.Timeout == 6 || (this.Timeout == 4 && (base.ReceiveBuffer[2] * 256 + base.ReceiveBuffer[3]) == 0)))
    				{
						throw new PgpException(InvalidResponseError, "Invalid server response.");
    				} //if

					lock (this.aqf)
					{
    					this.NotifyStateChange(0); // STATUS_START
    					this.NotifyDataTransferred(0, 0, 0, BufferDefaults.v); // STATUS_START
					} //lock

	    			this.SendBuffer[0] = 0;
    				this.SendBuffer[1] = 3;

    				int length = this.GetBlockSize(); // set block length
    				this.Sequence = 1;

    				// The loop keeps going while each block is full. A file whose size is an exact
    				// multiple of the block size therefore ends with an empty block.
    				while (length == this.GetBlockSize()) 
    				{
		    			SendBuffer[2] = (byte)(this.Sequence / 256);
    					SendBuffer[3] = (byte)(this.Sequence % 256);

						try 
						{
							length = 0;
							// Reads are repeated until the block is full or ReadRange returns -1,
							// so short reads do not end a block early.
							while(length != this.GetBlockSize())
							{
    	    					int read = ((BufferedStreamBase)input).ReadRange(this.SendBuffer, 4+length, (this.GetBlockSize() - length));
    	    					if (read == -1) // EOF and nothing to read
    	    					{
    	    						break;
    	    					} //if
    			    			length = length + read;
    			    		} //while
						}
						catch (System.IO.IOException ex) 
						{
    	    				string message = "Cannot read from local file: " + PgpException.Y(ex);
    	    				throw new PgpException(LocalReadError, message);
						} //try

	    				this.sendLength = 4 + length;
	
    					this.SendAndAwaitResponse(waitForReply); // wait for next packet
    					if (this.Timeout != 4) // PKT_ACK
    					{
							throw new PgpException(InvalidResponseError, "Invalid server response.");
    					} //if

    					byte[] chunk = new byte[length]; 

    					ArrayCopier.F(this.SendBuffer, 4, chunk, 0, chunk.Length);

						lock (this.aqf)
						{
	    					// notify upper layer
    						long transferred = (this.Sequence - 1) * this.GetBlockSize() + length;
    						// Progress is computed in long arithmetic to avoid overflow. For
    						// example, 1024 of 4096 bytes gives 25.
    						this.NotifyDataTransferred(0, (int)transferred, ((totalLength == 0) ? 100 : (int)((100L * transferred) / totalLength)), chunk);

    						this.WaitForData(1);
						} //lock

	    				// block accepted
	    				this.IncrementBlock();
    				} // while

					lock (this.aqf)
					{
	    				this.NotifyCompletion(0); // STATUS_END
					} //lock
    			} //if
    		}
			finally 
			{
				// A stream passed in by the caller is closed only when Connected, which is the
				// CloseStreamAfterTransfer setting, is true. A file this method opened is always
				// closed.
				if ((this.state.source == null || base.Connected) && (output) != null) 
				{
					try 
					{
						((BufferedStreamBase)output).Close();
					}
					catch (System.IO.IOException ex) 
					{
						string message = "Cannot write to local file: " + PgpException.Y(ex);
						throw new PgpException(LocalWriteError, message);
					} //try
				} //if

				if ((base.Transport == null || base.Connected) && input as BufferedStreamBase != null) 
				{
					try 
					{
						((BufferedStreamBase)input).Close();
					}
					catch (System.IO.IOException)
					{
					} //try
				} //if

				 // Transfer not in progress
				base.SetActive(false);
				lock (this.aqf)
				{
				    // The state is always set back to idle, even after an exception, so a new
				    // transfer can start.
				    this.transferState = 0; // TRANSFER_INIT
				    this.IsFlagSet();
				} //lock
			} //try
    	} //PerformTransfer

    	/// <summary>
    	/// Indicate current transfer state
    	/// </summary>
    	public int GetMaxPacketSize() 
    	{
    		return this.transferState;
    	} //GetMaxPacketSize

    	/// <summary>
    	/// Add option TLV block to request packet.
    	/// </summary>
    	private void AddOption(string name, int value) 
    	{
    		object bytes = 
    		TextCodec3.EncodeDefault(name);

			ArrayCopier.F((byte[])bytes, 0, this.SendBuffer, this.sendLength, ((byte[])bytes).Length);
			this.sendLength += ((byte[])bytes).Length;
			 // end of option name
			this.SendBuffer[this.sendLength] = (byte)0; this.sendLength++;
			
			// Convert the option integer to a byte array
			bytes = 
			TextCodec3.EncodeDefault((value).ToString());

			ArrayCopier.F((byte[])bytes, 0, this.SendBuffer, this.sendLength, ((byte[])bytes).Length);
			this.sendLength += ((byte[])bytes).Length;
			
			// end of option value
			this.SendBuffer[this.sendLength] = (byte)0; this.sendLength++;
    	} //AddOption

		/// <summary>
		/// Create header and path for request packet. 
		/// </summary>
		internal void SendRequestPacket(byte opcode) 
		{
			this.sendLength = 0; // Prepare packet
			this.SendBuffer[this.sendLength] = (byte)0; this.sendLength++;
			this.SendBuffer[this.sendLength] = opcode; this.sendLength++;

			Array fileName = TextCodec3.EncodeDefault(this.state.tag);
			ArrayCopier.F((byte[])fileName, 0, this.SendBuffer, this.sendLength, ((byte[])fileName).Length);
			this.sendLength += ((byte[])fileName).Length;

			// terminate the string with a null character
			this.SendBuffer[this.sendLength] = (byte)0; this.sendLength++;

			object modeName = "netascii";
			if (this.GetBytesTransferred() != 1) 
			{
				modeName = "octet";
			} //if
			object modeBytes = 
			TextCodec3.EncodeDefault(((string)modeName));
			ArrayCopier.F((byte[])modeBytes, 0, this.SendBuffer, this.sendLength, ((byte[])modeBytes).Length);
			this.sendLength += ((byte[])modeBytes).Length;
		
			// terminate the string with a null character
			this.SendBuffer[this.sendLength] = (byte)0; this.sendLength++;

			// add the blksize option
			if (DefaultBlockSize != this.GetBlockSize())
			{
				AddOption(BlockSizeOption, this.GetBlockSize());
			}

			// add the rollover option
			if (this.GetSendRollOverOption())
			{
				AddOption(RollOverOption, this.GetRollOverNumber());
			}

			// send the packet
			this.SendAndAwaitResponse(waitForReply);

			// check for error packet
			if (this.Timeout == 5)
			{				
				object code = TextCodec3.ReadInt32(base.ReceiveBuffer, 2, 2);
				string message = "Server error. [" + code + "] ";
				// The length leaves out the message's terminating zero byte.
				message = message + TextCodec3.DecodeAsciiOrLatin1Range(base.ReceiveBuffer, 4, (this.receiveLength - 4 - 1)) + ".";
				throw new PgpException(ServerErrorCode, message);
			} //if
		} //SendRequestPacket

		/// <summary>
		/// Create and send an ack packet for the current block.
		/// </summary>
		internal void SetActive(bool wait)
		{
			this.sendLength = 0; // Prepare packet
			this.SendBuffer[this.sendLength] = (byte)0; this.sendLength++;
			this.SendBuffer[this.sendLength] = 4; this.sendLength++;
			this.SendBuffer[this.sendLength] = (byte)(this.Sequence / 256); this.sendLength++;
			this.SendBuffer[this.sendLength] = (byte)(this.Sequence % 256); this.sendLength++;

			if (this.responseReceived) 
			{
				this.IncrementBlock(); // wait ack of next packet
			} //if

			this.SendAndAwaitResponse(wait);

			// When not waiting, no reply has arrived, so the receive buffer is not checked for an
			// error.
			if (!wait) {
				return;

			} //if

			// check for error packet
			if (this.Timeout == 5)
			{				
				object code = TextCodec3.ReadInt32(base.ReceiveBuffer, 2, 2);
				string message = "Server error. [" + code + "] ";
				message = message + TextCodec3.DecodeAsciiOrLatin1Range(base.ReceiveBuffer, 4, (this.receiveLength - 4)) + ".";
				throw new PgpException(ServerErrorCode, message);
			} //if
		} //SetActive

		/// <summary>
		/// Send packet and wait for reply if ack == true
		/// </summary>		
		internal void SendAndAwaitResponse(bool ack)
		{
			try 
			{
				// The count is copied into a local because it is decremented on each resend, and
				// the setting must stay unchanged.
				int retries = this.state.length; // save original retry count

		    	this.responseReceived = false;

				// send the packet
    			SendData(this.SendBuffer, 0, this.sendLength);
	    		this.SetEnabled(true);

	    		if (this.responseReceived) { // Got an acknowladge

    				// wait processing state (to let upper layer update its state)
	    			this.WaitForData(1);
	    		} //if
		
				if (!ack) 
				{
					return;
				} //if

				long deadline = ArrayCopier.P() + this.timeoutSeconds * 1000;
				// Each wait is bounded by the timeout. The packet is resent when the deadline
				// passes, until a matching reply arrives or the retries run out.
				while (!this.responseReceived) 
				{
				    this.IsFlagSet();
					lock (this.aqf)
					{
		 				this.WaitForData(this.timeoutSeconds * 1000 + 1); // let upper layer to update
				    } //lock

			    	if (ArrayCopier.P() >= deadline) 
			    	{
						if (retries <= 0)
						{
							break;
						} //if
						// resend the packet
		    			SendData(this.SendBuffer, 0, this.sendLength);
			    		deadline = ArrayCopier.P() + this.timeoutSeconds * 1000;
				    	retries--;
					} //if

				} //while

				if (!this.responseReceived)
				{
					throw new PgpException(201, "Timeout.");
				} //if

			}
			finally 
			{
				this.SetEnabled(false);
			} //try
		} //SendAndAwaitResponse

		/// <summary>
		/// Process received response (ACK, data ...)
		/// </summary>
		public override void OnDataReceived(byte[] packet, string address, int port)
		{
			if (!string.Equals(address, this.GetRemoteHostName())) 
			{
				// invalid packet. Destination address/port not connected
				return;
			} //if

	    	if (packet.Length > 4 + this.GetBlockSize()) {
				this.ReportMessage(122, "Packet too large.");
				return;
			} //if

			// check first response for source port
			if (this.state.offset != port) 
			{
				if (this.state.offset != 0) 
				{
    				return; // invalid packet reply. Wrong port.
				} //if
				this.state.offset = port; // Update destination port
				try 
				{
					this.SetRemotePort(this.state.offset);
				}
				catch (PgpException) 
				{
				} //try
			}

			this.receiveLength = packet.Length;
			ArrayCopier.F(packet, 0, base.ReceiveBuffer, 0, this.receiveLength);
			
			// opcode  (2 bytes)
			base.Timeout = TextCodec3.ReadInt32(base.ReceiveBuffer, 0, 2);

			// response to the last packet, other packets keep waiting
			this.responseReceived = ((this.Timeout == 5) || (this.Sequence == TextCodec3.ReadInt32(base.ReceiveBuffer, 2, 2)) || (this.Timeout == 6));
	    	if (this.GetBlockSize() != DefaultBlockSize) 
	    	{
				if (this.Timeout == 6) // OACK
				{
					// The OACK is expected to start with "blksize" at byte 2. The value then
					// begins at byte 10, after the name and its zero byte.
					if (!TextCodec3.EqualsIgnoreCase(TextCodec3.DecodeWithDefaultEncoding(base.ReceiveBuffer, 2, 7), BlockSizeOption)) // not blksize option
					{
						this.ReportMessage(UnknownOptionError, "Unknown blocksize ack package.");
						return;
					} //if

					byte[] digits = new byte[5];
					int count = 0, index = 0;
					// At most 5 digits are read, up to the first zero byte. This is enough for the
					// maximum of 65464.
					while(index < digits.Length)
					{
						if (base.ReceiveBuffer[10 + index] == 0) 
						{
							break;
						} //if
						count++;
						digits[index] = base.ReceiveBuffer[10 + index];
						index++;
					} //while

					try 
					{
						string text = TextCodec3.DecodeWithDefaultEncoding(digits, 0, count);
						int size = int.Parse(text);
						// SetBlockSize throws if the value is outside 8..65464. That exception is
						// caught and reported as an unknown number.
						this.SetBlockSize(size);
					}
					catch (Exception) 
					{
						this.ReportMessage(UnknownOptionError, "Unknown blocksize number.");
						return;
					} // try
				} //if
			} //if

			if (this.responseReceived) 
			{
				this.SetEnabled(false);
    			HashtableUtil.K(this.aqf);
			} //if
		} //OnDataReceived

		/// <summary>
		/// Provide state information about the transfer
		/// </summary>
		public void NotifyStateChange(int status) 
		{
			if (base.Session != null) 
			{
				base.Session.T(status);
			} //if
		} // NotifyStateChange

		/// <summary>
		/// Indicate transfer progress
		/// </summary>
		public void NotifyDataTransferred(int direction, int bytes, int percent, byte[] data) 
		{
			if (base.Session != null) 
			{
				base.Session.N(direction, bytes, percent, data);
			} //if
		} //NotifyDataTransferred

		/// <summary>
		/// Indicate transfer completed
		/// </summary>
		public void NotifyCompletion(int direction)
		{ 
			if (base.Session != null) 
			{
				base.Session.s(direction);
			} //if
		} //NotifyCompletion

		/// <summary>
		/// Indicate error state
		/// </summary>
		public override void ReportMessage(int code, string message)
		{
			if (base.Session != null) 
			{
				base.Session.e(code, message);
			} //if
		} //ReportMessage

		/// <summary>
		/// Gets block size.
		/// </summary>
		public int GetBlockSize() 
		{
			return this.blockSize;
		} //GetBlockSize

		/// <summary>
		/// Sets block size.
		/// </summary>
		public void SetBlockSize(int size) 
		{
			if (size > MaxBlockSize || size < MinBlockSize) 
			{
				throw new PgpException(string.Concat(new object[] { "Block size must be between ", MinBlockSize, " and ", MaxBlockSize, " ." }));
			} //if

			this.blockSize = size;
		} //SetBlockSize

		/// <summary>
		/// Gets rollover number.
		/// </summary>
		public int GetRollOverNumber()
		{
			return this.rollOverNumber;
		} //GetRollOverNumber

		/// <summary>
		/// Sets rollover number.
		/// </summary>
		public void SetRollOverNumber(int value) 
		{
			// Only 0 and 1 are valid, since these are the values that block numbers wrap to.
			if (value != 0 && value != 1) 
			{
				throw new PgpException("RollOverNumber must be 1 or 0 "); 
			} //if

			this.rollOverNumber = value;
		} //SetRollOverNumber

		/// <summary>
		/// Gets sendRolloverOption.
		/// </summary>
		public bool GetSendRollOverOption()
		{
			return this.state.isComplete;
		} //GetSendRollOverOption

		/// <summary>
		/// Sets sendRolloverOption.
		/// </summary>
		public void SetSendRollOverOption(bool value) 
		{
			this.state.isComplete = value;
		} //SetSendRollOverOption

		#endregion

	} //TftpClient
} //Asn1Codec

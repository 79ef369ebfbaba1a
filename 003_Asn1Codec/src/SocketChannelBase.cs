using System;
using System.Net.Sockets;

namespace Asn1Codec {
    /// <summary>TCP/IP-based ClientConnection using the System.Net.Sockets.Socket class.</summary>
	internal abstract class SocketChannelBase:SessionBase,IByteStream {

		public const int PortDefault			= 100;
		public const int PortAlt		= 101;
		public const int PortSecure	= 102;
		public const int PortControl 		= 104;
		public const int PortStatus		= 106;
		public const int PortNotify	= 135;
		public const int PortRelay	= 5001;
		public const int PortLimit		= 5002;

		/// <summary>
		/// Length in milliseconds of one throttling unit. The receive rate is computed in bytes per
		/// second.
		/// </summary>
		private const int RateInterval= 1000;


		public const int ErrorBusy= 1105;
		public const int ErrorNotConnected	= 1117;
		public const int ErrorDropped= 1119;
		public const int ErrorTimeout= 1120;


		public const int    RetryCount= 15;
		/// <summary>
		/// A rate window that has had no reset for longer than this, 60 s, is restarted from zero
		/// in GetReceiveRate.
		/// </summary>
		public const long WindowMillis	= 60000;

		#region Private State

		protected const int StateIdle = 0;
		protected const int StateActive = 1;

		/// <summary>
		/// These modes are passed to Host.TraceData. 0 tags outgoing data here, and incoming data
		/// is traced with 1.
		/// </summary>
		protected const int ModeRead = 0;
		protected const int ModeWrite = 1;
		protected const int ModeBoth = 2;
		protected ScriptSession Host;
		protected System.Net.Sockets.Socket ActiveSocket;
		protected System.Net.Sockets.Socket BaseSocket;

		/// <summary>
		/// A one-shot permission for a send that is not forced. SendRaw clears it after every send
		/// that is allowed.
		/// </summary>
		protected bool Blocked;
		protected bool BlockingMode;
		protected int Sequence;
		protected bool IsOpen;
		protected byte[] ReceiveBuffer;
		/// <summary>
		/// Start of the unprocessed data in the ring buffer. ReceiveStart == WritePosition means
		/// the buffer is empty.
		/// </summary>
		protected int ReceiveStart;
		/// <summary>
		/// Scan cursor of the segment readers. It lies between ReceiveStart and WritePosition, and
		/// each segment handed on moves ReceiveStart up to it.
		/// </summary>
		protected int ReadPosition;
		protected int WritePosition;
		/// <summary>
		/// 0 = idle, 1 = connected, 2 = dropped by the remote host while buffered data may remain.
		/// </summary>
		protected int ConnectState;
		protected bool HasData;
		protected bool IsClosing;
		protected System.Threading.Thread ReceiveThread;
		protected OpmlException LastError;
		protected bool IsSuspended;
		protected bool ResumePending;
		protected bool KeepOpen;
		protected bool IsReadable;
		private int waitMode;
		private bool paused;
		private int bufferLimit;
		/// <summary>
		/// -1 when no line end is pending. Otherwise it holds the CR (13) or LF (10) that ended the
		/// last line, so that an LF directly after a CR can be skipped.
		/// </summary>
		private int lastTerminator;
		protected long WindowBytes;
		private long rateThreshold;
		private long windowStart;
		protected long windowTimestamp;
		protected bool ShouldSkipBuffer;
		protected bool IsBypassed;
		protected IStreamAdapter Handler;
		protected byte[] OverflowBuffer;
		private SymmetricAlgorithmBase.ChannelOptions options;
		internal bool IsAsyncPending;
		internal int PendingLength;
		internal System.Threading.WaitCallback ReadCallback;

		#endregion


		/// <summary>Creates a new ClientConnection object using the specified objects.</summary>
		public SocketChannelBase( ScriptSession host, System.Net.Sockets.Socket socket, object owner ): base(owner){
			options = new SymmetricAlgorithmBase.ChannelOptions();
			Host = null;
			this.ActiveSocket = null;
			this.BaseSocket = null;

			Blocked = false;
			// True until changed. SendChecked passes this as the force flag, so sends are not
			// blocked by default.
			BlockingMode = true;
			Sequence= 0;
			IsOpen = true;
			this.ReceiveBuffer = null;
			ReceiveStart = 0;
			ReadPosition = 0;
			WritePosition = 0;
			ConnectState = 0;
			HasData = false;
			IsClosing = false;
			this.ReceiveThread = null;
			LastError = null;
			IsSuspended = false;
			ResumePending = false;
			KeepOpen = false;
			IsReadable= true;
			options.NoDelay = false;
			options.UseSsl = false;
			paused = false;
			// The default segment size is 2048 bytes. SetBufferLimit caps it at one less than the
			// ring length.
			bufferLimit = 2048;
			options.ReadSize = 0;
			lastTerminator = -1;
			WindowBytes = 0;
			rateThreshold = 0;
			windowStart = 0;
			windowTimestamp = 0;
			options.Busy = false;
			// An empty delimiter turns off delimited reads. ReadAvailable then hands on all
			// buffered data.
			options.Delimiter = SessionBase.EmptyBuffer as byte[];
			options.SslFlag = false;
			options.Overflow = false;

			this.ShouldSkipBuffer = false;
			this.IsBypassed = false;
			this.Handler = null;
			this.OverflowBuffer = null;

			Host = host;
			BaseSocket = socket;

			// create a ring buffer one byte larger than 64 KB
			ReceiveBuffer = new byte[65537];

		}

		#region Public Methods


		/// <summary>Closes the connection and changes the underlying Socket object to the specified object.</summary>
		public void ResetSocket( object socket ) {
			
			// The old connection is closed while the old socket is still set, so its close
			// notification still runs.
			Disconnect(false, false); // make sure the connection is closed before changing the underlying connection
			ActiveSocket = null;
			BaseSocket = (Socket)socket;
		}

		/// <summary>Sets the current open connection Socket object to the specified object</summary>
		public void AssignSocket(object socket){
			this.ActiveSocket = (System.Net.Sockets.Socket) socket;
		}


		/// <summary>Gets the current open connection Socket object</summary>
		public object GetSocket() {
			object socket = ActiveSocket;
			return socket;
		}

		/// <summary>This indicates whether the underlying Socket object is null or not</summary>
		public bool IsSocketNull() {
			bool result = ActiveSocket == null;
			return result;
		}
		
		/// <summary>Gets the flag that indicates whether the connection is open.</summary>
		public bool IsFlagSet() {
			bool result;
			
			object sync;
			
			sync = this.SyncRoot;
			// Every access to the shared state below runs between this call and the matching exit
			// in finally.
			HmacMd5.ReleaseResources( sync, 505, 'ǟ' );
			try{
				
				result = IsOpen;
				
			}
			finally{
				TimedLockHelper.ExitLock( sync, 487, 'ǩ' );
			}
			
			return result;
		}

		/// <summary>Sets the flag that indicates whether the connection is open, processing buffered data when set</summary>
		public void SetConnected(bool value) {
			object sync;
			
			sync = this.SyncRoot;
			HmacMd5.ReleaseResources( sync, 830, '̘' );
			try{
				IsOpen = value;
				if(value==true) {
					// Data buffered while the connection was closed is processed at once when it
					// is reopened.
					ProcessSend();
				}
				
			}
			finally{
				TimedLockHelper.ExitLock( sync, 803, '̭' );
			}
		}


		/// <summary>Gets the no-delay option flag.</summary>
		public bool GetNoDelay() {
			bool result = options.NoDelay;
			return result;
		}

		/// <summary>Sets the no-delay option flag.</summary>
		public void SetNoDelay(bool value){
			options.NoDelay = value;
		}


		/// <summary>Gets the SSL option flag.</summary>
		public bool GetUseSsl() {
			bool result = options.UseSsl;
			return result;
		}

		/// <summary>Sets the SSL option flag.</summary>
		public void SetUseSsl(bool value) {
			options.UseSsl = value;
		}
		
		/// <summary>Gets a flag that indicates whether the background receive method splits the data into lines</summary>
		public bool GetIsPaused() {
			bool result = paused;
			return result;
		}

		/// <summary>Sets a flag that indicates whether the background receive method splits the data into lines</summary>
		public void SetIsPaused(bool value) {
			object sync;
			
			sync = this.SyncRoot;
			HmacMd5.ReleaseResources( sync, 71, 'a' );
			try{
				paused = value;
				// A change to the splitting mode is applied at once to data already in the buffer.
				if(IsOpen==true) {
					ProcessSend();
				}
				
			}
			finally{
				TimedLockHelper.ExitLock( sync, 408, 'Ɩ' );
			}
		}
		
		/// <summary>Gets the socket segment termination value currently in use by the background receive method</summary>
		public byte[] GetSendBuffer(){
			object result, sync;
			
			sync = this.SyncRoot;
			HmacMd5.ReleaseResources( sync, 429, 'Ƌ' );
			try{
				
				result= options.Delimiter;
				
			}
			finally{
				TimedLockHelper.ExitLock( sync, 211, 'Ý' );
			}
			
			return (byte[]) result;
			
		}

		/// <summary>Sets the socket segment termination value currently in use by the background receive method</summary>
		public void SetSendBuffer(byte[] value) {
			object sync;
			
			sync = this.SyncRoot;
			HmacMd5.ReleaseResources( sync, 395, 'ƭ' );
			try{
				options.Delimiter = value;
				if(IsOpen==true) {
					ProcessSend();
				}
				
			}
			finally{
				TimedLockHelper.ExitLock( sync, 793, '̗' );
			}
		}

		/// <summary>Gets the size of the socket segments used by the background receive method</summary>
		public int GetBufferLimit(){
			int result;
			
			object sync;
			
			sync = this.SyncRoot;
			HmacMd5.ReleaseResources( sync, 340, 'Ų' );
			try{
				
				result=bufferLimit;
				
			}
			finally{
				TimedLockHelper.ExitLock( sync, 607, 'ɑ' );
			}
			
			return result;
			
		}

		/// <summary>Sets the size of the socket segments used by the background receive method</summary>
		public void SetBufferLimit( int value ) {
			object sync;
			
			sync = this.SyncRoot;
			HmacMd5.ReleaseResources( sync, 978, 'ϴ' );
			try{
				// The ring holds at most Length-1 bytes (65536), so a larger segment could never
				// fill. Such values are clamped.
				if(value>=ReceiveBuffer.Length) { 
					value= ReceiveBuffer.Length -1;
				}
				bufferLimit = value;
				if(IsOpen==true) {
					ProcessSend();
				}
				
			}
			finally{
				TimedLockHelper.ExitLock( sync, 133, '\u008B' );
			}
		}

		/// <summary>Gets the maximum size of a segment processed by the background receive method</summary>
		public int GetReadSize() {
			int result;
			
			object sync;
			
			sync = this.SyncRoot;
			HmacMd5.ReleaseResources( sync, 237, 'Ë' );
			try{
				result = options.ReadSize;
				
			}
			finally{
				TimedLockHelper.ExitLock( sync, 262, 'Ĉ' );
			}
			
			return result;
			
		}
		
		/// <summary>Sets the maximum size of a segment processed by the background receive method</summary>
		public void SetReadSize( int value ) {
			object sync;
			
			sync = this.SyncRoot;
			HmacMd5.ReleaseResources( sync, 453, 'ǣ' );
			try{
				options.ReadSize = value;
				if(IsOpen==true) {
					ProcessSend();
				}
				
			}
			finally{
				TimedLockHelper.ExitLock( sync, 454, 'ǈ' );
			}
		}

		/// <summary>Gets a flag that indicates whether the connection will be closed once all received data is processed</summary>
		public bool GetIsSuspended(){
			bool result = IsSuspended;
			return result;
		}

		/// <summary>Sets a flag that indicates whether the connection will be closed once all received data is processed</summary>
		public void SetSuspended(bool value) {
			// Any earlier deferred close is cancelled. A new close is only triggered when
			// ResumePending is set again.
			ResumePending = false;
			IsSuspended = value;
		}

		/// <summary>Gets the keep-open flag</summary>
		public bool GetKeepOpen() {
			bool result = KeepOpen;
			return result;
		}

		/// <summary>Sets the keep-open flag</summary>
		public void SetKeepOpen(bool value){
			KeepOpen = value;
		}

		/// <summary>Gets the current sequence value</summary>
		public int GetSequence() {
			int result = Sequence;
			return result;
		}
		
		/// <summary>Gets the blocking flag of the base object</summary>
		public bool GetBlocking() {
			bool result = base.IsBlocking;
			return result;
		}

		/// <summary>Sets the blocking flag of the base object</summary>
		public void SetBlocking(bool value) {
			base.IsBlocking = value;
		}

		/// <summary>Gets the maximum receive rate of the data transmission socket</summary>
		public long GetRateThreshold() {
			long result = rateThreshold;
			return result;
		}

		/// <summary>Sets the maximum receive rate of the data transmission socket</summary>
		public void SetRateThreshold( long value ) {
			rateThreshold = value;
		}


		/// <summary>Gets the readable flag</summary>
		public bool GetIsReadable() {
			bool result = IsReadable;
			return result;
		}

		/// <summary>Sets the readable flag</summary>
		public void SetIsReadable( bool value ) {
			IsReadable = value;
		}

		#endregion

		#region Internal Methods


		/// <summary>Sets the segment termination value, the segment size and the open flag at once</summary>
		public void SetReceiveState( byte[] delimiter, int limit, bool open ) {
			// These are plain assignments that trigger no buffer processing, unlike the separate
			// setters.
			options.Delimiter = delimiter;
			bufferLimit = limit;
			IsOpen = open;
		}

		/// <summary>Copies incoming data into the receive buffer and processes it, returning the number of bytes taken</summary>
		public int Receive (byte[] data, int offset, int count) {
			// At most the contiguous free space is taken, so the copy never crosses the end of the
			// array. The caller must pass the remaining bytes again.
			int taken=ClampHelper.Min(count, GetFreeSpace(), 'ɉ', 608);
			ServerEventForwarder.CopyArray<Array, Array>( data, offset, ReceiveBuffer, WritePosition, taken, 934, 'ϱ' );
			Host.TraceData( 1, data, offset, taken );
			// WritePosition is advanced before processing, because the segment readers see only
			// the bytes before it.
			WritePosition = WrapIndex( WritePosition, taken );
			ProcessReceive();
			int result = taken;
			return result;
		}

		/// <summary>Processes the receive buffer without the end-of-connection handling</summary>
		public void ProcessReceive() {
			ProcessBuffer(false);
		}

		/// <summary>Processes the receive buffer including the end-of-connection handling</summary>
		public void ProcessSend() {
			ProcessBuffer(true);
		}
		
		/// <summary>Closes or opens the connection depending on the specified input</summary>
		public void SetOverwrite( bool open ) {
			object sync;
			
			sync= this.SyncRoot;
			HmacMd5.ReleaseResources( sync, 351, 'Ź' );
			try{
				
				/* If the open flag is set and there is already a connection to 
					the host, throw an exception. */
				
				if ( open && this.ActiveSocket != null ) {
					if ( RdnSequenceListWriter.IsSocketConnected( (Socket) ActiveSocket, 'ʫ', 'ˮ') )
						throw new OpmlException( PortControl, "Already connected. If you want to reconnect, close the current connection first." );
					else
						throw new OpmlException( ErrorBusy, "Already connecting. If you want to reconnect, close the current connection first." );
				}
				
				// A non-zero host timeout makes the open wait until it is connected.
				this.Disconnect( open, ( Host.Timeout != 0 ) );
				
			}
			finally{
				System.Threading.Monitor.Exit(sync);
			}
		}

		/// <summary>Opens or closes the connection; when opening with the wait flag set, waits until the connection is established.</summary>
		public void Disconnect( bool open, bool wait ){
			object error;
			bool notify;
			
			if(open==true) {
				// waitMode 0 means the caller waits for the connection. It also makes the
				// completion callbacks pulse the waiters.
				this.waitMode = wait==true ? 0 : 1;
				this.Blocked = false;
				try {
						
					this.OnConnecting();
					
					if( this.waitMode == 0 ){
						
						// The host is pumped until the state reaches 1. A socket that becomes null
						// in the meantime counts as a dropped connection.
						while(this.IsConnecting()==false) {
							if( this.ActiveSocket == null ) {
								throw new OpmlException( ErrorTimeout, "Connection dropped by remote host." );
							}
							this.Host.StartSession();
						}
					}
				}
				catch( OpmlException efLast ) {
					error=efLast;
					
					// This is evaluated before ResetState, which may change the state. OnClose
					// fires only for a drop that left data unprocessed.
					notify= this.ConnectState == 2 && this.GetCompressionId();
					this.ResetState();
					if(notify==true) {
						this.OnClose( this.LastError );
					}
					throw (OpmlException)error;
				}
			}
			else {
				// Closing with no socket is a no-op, so OnClose is not raised twice.
				if(this.ActiveSocket!=null) {
					this.ResetState();
					this.OnClose( this.LastError );
				}
			}
		}

		/// <summary>Sends all the specified bytes</summary>
		public void SendAll ( byte[] data){
			SendChecked(  data, 0, data.Length );
		}


		/// <summary>Sends the specified bytes to the remote host, throwing an exception if no connection is open</summary>
		public void SendChecked ( byte[] data, int offset, int count ) {
			object sync;
			
			sync = this.SyncRoot;
			HmacMd5.ReleaseResources( sync, 873, '\u034F' );
			try{
				// Only the check is made under the lock. The send itself runs outside it.
				if( this.ActiveSocket == null ) {
					throw new OpmlException( ErrorNotConnected, "Action impossible while not connected." );
				}
			}
			finally{
				TimedLockHelper.ExitLock( sync, 55, '9' );
			}
			this.SendRaw( data, offset, count, 1, this.BlockingMode );
		}

		/// <summary>Sends the specified bytes with the given type without blocking checks</summary>
		public void SendAsync( byte[] data, int offset, int count, int type ) {
			SendRaw( data, offset, count, type, true);
		}


		/// <summary>Sends the data to the outbound handler or the background send method</summary>
		public void SendRaw( byte[] data, int offset, int count, int type, bool force ){
			object sync;
			bool allowed;
			
			sync = this.SyncRoot;
			HmacMd5.ReleaseResources( sync, 131, '¥' );
			try{
				// A send goes ahead when the one-shot permission is set or when the caller forces
				// it. Otherwise OnBlocked runs and a "would block" error is thrown.
				allowed = Blocked || force;
				if(allowed==false) {
					this.OnBlocked();
					
					throw new OpmlException( 135, "Operation would block." );
				}
				
				Blocked = false;
			}
			finally{
				TimedLockHelper.ExitLock( sync, 792, '̖' );
			}
			
			Host.TraceData( ModeRead, data, offset, count );
			
			allowed = Handler!=null;
			// Once a handler takes the stream, all outgoing data goes through it instead of
			// BeginSend.
			if(allowed==true) {
				Handler.WriteRecord(data, offset, count, type);
			}
			else {
				BeginSend( data, offset, count, type, force );
			}
		}


		/// <summary>Copies the bytes from the receive buffer, starting at the read start, to the specified array</summary>
		protected void CopyFromBuffer( byte[] target, int count ) {
			int rest;
			
			// Three cases. In the first, the data does not wrap. In the second, it wraps but the
			// requested bytes end before the array end. In the third, the copy is split. For
			// example, with length 65537, start 65530 and count 10, 7 bytes come from the end and
			// 3 from index 0.
			if( WritePosition > ReceiveStart ) {
				ServerEventForwarder.CopyArray<Array, Array>( ReceiveBuffer, ReceiveStart, target, 0, count, 735, 'ʈ');
			} else if( ReceiveStart + count <= ReceiveBuffer.Length ) {
				ServerEventForwarder.CopyArray<Array, Array>( ReceiveBuffer, ReceiveStart, target, 0, count, 54, 'a');
			} else {
				ServerEventForwarder.CopyArray<Array, Array>( ReceiveBuffer, ReceiveStart, target, 0, ReceiveBuffer.Length - ReceiveStart, 224, '·');
				
				rest = count - ( ReceiveBuffer.Length - ReceiveStart );
				Array.Copy( ReceiveBuffer, 0, target, ReceiveBuffer.Length - ReceiveStart, rest );
			}
		}

		/// <summary>Reads up to the specified terminator in the receive buffer, returning the bytes before it and whether the terminator was found</summary>
		protected byte[] ReadDelimited(byte[] delimiter, ref bool found){
			int position = ReadPosition;
			int step = 0;
			int length = delimiter.Length;
			byte[] segment = null;
			int limit = GetBufferLimit();
			int index,matched,size;
			
			// A positive read size further lowers the segment limit.
			if( GetReadSize() > 0 ) {
				limit = ClampHelper.Min(GetReadSize(), limit, '˵', 732);
			}
			
			// Each pass moves the cursor one byte forward. The loop stops once fewer than
			// delimiter-length bytes remain before WritePosition.
			while((position = FindDelimiter( ReadPosition, step, length ) )!= -1 ){
				ReadPosition = position;
				
				// A segment that reached the limit with no delimiter is handed on as exactly limit
				// bytes. In that case found stays false.
				if( limit > 0 && WrapIndex(ReadPosition,-ReceiveStart) == limit) {
					segment = new byte[limit];
					CopyFromBuffer( segment, limit );
					break;
				}
				else {
					index = ReadPosition;
					matched = 0;
					
					// The match may run across the array end, because every step is wrapped.
					while(matched < length && ReceiveBuffer[index]==delimiter[matched]) {
						index= WrapIndex(index,1);
						matched++;
					}
					
					if( matched == length ) {
						// The length excludes the delimiter. For example, with start 0 and a
						// 2-byte delimiter ending before index 7, the segment is 5 bytes.
						size = WrapIndex(index, -ReceiveStart) - length;
						segment = new byte[size];
						CopyFromBuffer( segment, size );
						
						// The cursor moves past the delimiter, so the delimiter is consumed but
						// not returned.
						ReadPosition = index;
						found = true;
						break;
					}
				}
				step = 1;
			}
			return segment;
		}


		/// <summary>Returns the buffer position at the specified offset if at least the specified number of bytes is available from there, else -1</summary>
		protected int FindDelimiter( int position, int offset, int length ){
			int index = WrapIndex(position, offset);
			
			// The bytes available from index up to WritePosition are measured with wrap. With
			// length 0 this always returns index, and ProcessBuffer uses that to advance by one.
			int result = WrapIndex(WritePosition,( - index)) >= length ? index : -1;
			
			return result;
		}

		/// <summary>Returns the specified position within the receive buffer, wrapped around the size of the array</summary>
		protected int WrapIndex( int position, int offset ) {
			// Only a single wrap is corrected, so offset must lie within ±ReceiveBuffer.Length.
			// For example, WrapIndex(65530, 10) = 3.
			int index=position + offset;
			int result;
			
			if( index < 0 ) {
				index += ReceiveBuffer.Length;
			} else if( index >= ReceiveBuffer.Length ) {
				index -= ReceiveBuffer.Length;
			}
			
			result=index;
			return result;
		}
		
		/// <summary>Reads up to the next CR or LF in the receive buffer, returning the read bytes</summary>
		protected byte[] ReadLine(){
			int position = ReadPosition;
			int step=0;
			byte[] line = null;
			
			while((position=FindDelimiter(ReadPosition,step,1))!=-1) {
				ReadPosition = position;
				int value = ReceiveBuffer[ReadPosition];
				int size;
				
				// Either CR or LF ends a line. A following LF after a CR is dropped later through
				// lastTerminator.
				if( value == 10 || value == 13 ) {
					ReadPosition = WrapIndex( ReadPosition, 1 );
					// The size excludes the terminator. For example, "ab\r" read from start 0
					// leaves the cursor at 3, which gives 2.
					size = WrapIndex( ReadPosition, -ReceiveStart ) - 1;
					line = new byte[size];
					CopyFromBuffer( line, size );
					lastTerminator = value;
					break;
				}
				step = 1;
			}
			return line;
		}

		/// <summary>Reads a segment of the configured size from the receive buffer, or all available data when no terminator is set</summary>
		protected byte[] ReadAvailable() {
			byte[] segment;
			
			int limit=GetBufferLimit();
			int size;
			byte[] result;
			
			if(GetReadSize() > 0) {
				limit= ClampHelper.Min(GetReadSize(), limit, 'Ō', 357);
			}
			
			// A full segment of limit bytes is taken first. Only when no delimiter is configured
			// is a shorter remainder handed on. With a delimiter, null means wait for more data.
			if( WrapIndex(WritePosition, -ReceiveStart) >= limit ) {
				segment= new byte[limit];
				CopyFromBuffer( segment, limit );
				ReadPosition = WrapIndex(ReceiveStart, limit);
				result = segment;
			}
			else if( options.Delimiter.Length == 0) {
				size= WrapIndex(WritePosition, -ReceiveStart);
				segment = new byte[size];
				CopyFromBuffer( segment, size );
				ReadPosition = WritePosition;
				result = segment;
			}
			else {
				result = null;
			}
			return result;
		}

		/// <summary>Gets the size of the contiguous free space in the receive buffer</summary>
		protected int GetFreeSpace() {
			int free;
			int result;
			
			// The space is contiguous, up to the array end or up to one byte before ReceiveStart.
			// With start 0 the last slot is kept, so that WritePosition never wraps onto start.
			// For example, start 0 and write 100 give 65436, and start 500 and write 100 give 399.
			if( WritePosition >= ReceiveStart ) {
				free= (ReceiveBuffer.Length - WritePosition);
				if( ReceiveStart == 0 ) {
					free--;
				}
			}
			else {
				free = (ReceiveStart - WritePosition - 1);
			}
			
			result=free;
			return result;
		}

		/// <summary>Indicates if there is unprocessed data in the receive buffer</summary>
		protected bool GetCompressionId() {
			bool result = ( ReceiveStart != WritePosition );
			
			return result;
		}

		/// <summary>Indicates whether the connection is open</summary>
		protected bool IsConnecting() {
			bool result;
			
			object sync;
			
			sync = this.SyncRoot;
			HmacMd5.ReleaseResources( sync, 414, 'Ƹ' );
			try{
				
				result = ConnectState == 1;
				
			}
			finally{
				TimedLockHelper.ExitLock( sync, 857, '͗' );
			}
			
			return result;
		}

		/// <summary>Releases the outbound handler and resets the connection state</summary>
		protected void ResetState() {
			object sync;
			
			sync = this.SyncRoot;
			HmacMd5.ReleaseResources( sync, 928, 'Ά' );
			try{
				
				if( Handler != null ) {
					// The handler is closed only while connected. When idle or dropped it is
					// simply detached.
					if( ConnectState != 0 && ConnectState != 2 ) {
						Handler.CloseConnection();
					}
					Handler = null;
					OverflowBuffer = null;
					IsBypassed = ShouldSkipBuffer = false;
				}
				this.OnClosing();
				
			}
			finally{
				TimedLockHelper.ExitLock( sync, 113, '\u007F' );
			}
		}
		

		
		/// <summary>Called when the connection is connected</summary>
		protected void GetPasswordString () {
			
			// Waiters in Disconnect are woken only in wait mode.
			if( waitMode == 0 ) {
				HashtableUtil.PulseAll( this.SyncRoot );
			}
			
			Host.ReportProgress( 0 );
			
			OnError( (OpmlException) null );
			
			
			if( ActiveSocket != null ) {
				OnConnected();
			}
		}

		/// <summary>Called when the connection attempt failed</summary>
		protected void FailWith ( OpmlException error ) {
			if( waitMode == 0 ) {
				// Only the first connect error is kept for the waiting caller.
				if( Host.ConnectError == null ) {
					Host.ConnectError =  error;
				}
			}
			OnError( error );
			
			HashtableUtil.PulseAll( this.SyncRoot );
		}

		/// <summary>Waits as long as the receive rate exceeds the threshold</summary>
		protected void WaitForRate () {
			long rate=GetReceiveRate();
			
			// -1 means no threshold is set, so there is no throttling.
			if(rate<0) {
				return;
			}
			
			// The host is pumped until the rate over the current window falls to the threshold.
			while(rate>rateThreshold) {
				this.Host.StartSession();
				rate=this.GetReceiveRate();
			}
		}

		/// <summary>Takes newly received bytes into the receive buffer or passes them to the handler, then processes the buffer</summary>
		protected void FlushWrite( int count ) {
			try {
				// A count of zero from the receive path means the remote side closed. While not
				// idle, this marks the connection as dropped.
				if( count > 0 ) {
					if( Handler != null ) {
						// The first data after the handover is already in the ring buffer. Later
						// reads arrive in OverflowBuffer.
						if( ShouldSkipBuffer == true ) {
							Handler.WriteData( ReceiveBuffer, ReceiveStart, count );
							ShouldSkipBuffer = false;
						}
						else {
							Handler.WriteData( OverflowBuffer, 0, count );
						}
						count = 0;
					}
					// After a detach, the bytes still in OverflowBuffer go back into the ring.
					// With no buffer they are discarded.
					if( IsBypassed == true) {
						if( OverflowBuffer != null ) {
							ServerEventForwarder.CopyArray<Array, Array>( OverflowBuffer, 0, ReceiveBuffer, WritePosition, count, 636, 'ȫ');
						} else {
							count = 0;
						}
						
						IsBypassed = false;
						Handler = null;
						OverflowBuffer = null;
					}
					if( Handler == null ) {
						Host.TraceData( 1, ReceiveBuffer, WritePosition, count );
					}
					// The received bytes are expected to be already at WritePosition. Only then
					// does advancing make them visible.
					WritePosition = WrapIndex( WritePosition, count );
					HasData =  true ;
				}else if( ConnectState != 0) {
					ConnectState = 2;
				}
				this.ProcessSend();
			} 
			catch {
			}
		}


		#endregion

		#region Private Methods

		/// <summary>Splits the data in the receive buffer into segments and hands them on, closing the connection when it was dropped and all data is processed</summary>
		private void ProcessBuffer( bool final ) {
			object current;
			byte[] segment;
			bool flag;
			
			// The final pass does nothing while idle.
			if( final && ConnectState == 0 ){
			}
			else {
				// A pass already running, or a set remote host name, only wakes waiters. This
				// prevents re-entrant processing.
				if( this.options.Busy || ( Host.RemoteHost != null && "" != Host.RemoteHost ) ) {
					HashtableUtil.PulseAll( this.SyncRoot );
				}
				else {
					this.options.Busy = true;
					try {
						
						current=this.ActiveSocket;
						// The loop stops if the socket is replaced by a callback during
						// processing.
						while( current == (object)this.ActiveSocket ) {
							
							// skip the LF that follows a CR already taken as a line end
							flag = this.lastTerminator != -1;
							if(flag==true) {
								flag= this.GetCompressionId();
								// With no data yet, the pending terminator is kept so that the
								// CR/LF check can be made once the next byte arrives.
								if(flag==false) {
									break;
								}

								if( this.lastTerminator == 13 && this.ReceiveBuffer[this.ReadPosition] == 10) {
									// A length of 0 makes FindDelimiter return ReadPosition+1 with
									// wrap. This skips the LF and drops it from the buffer.
									this.ReadPosition = this.ReceiveStart = FindDelimiter( this.ReadPosition, 1, 0 );
								}
								this.lastTerminator = -1;
							}
							
							if(this.IsOpen==false) {
								break;
							}
							
							flag= this.GetCompressionId();
							if( flag==true) {
								flag= this.GetIsPaused();
								if(flag==true) {
									
									segment = this.ReadLine();
									if(segment!=null) {
										// The consumed segment is released before the callback, so
										// the callback sees an updated buffer.
										this.ReceiveStart = this.ReadPosition;
										this.Host.ReportProgress(segment.Length);
										this.OnReceived(segment,true);
										continue;
									}
								}
								
								flag= this.options.Delimiter.Length != 0;
								if(flag==true) {
									
									bool found=false;
									segment= this.ReadDelimited( this.options.Delimiter, ref found);
									if(segment!=null) {
										this.ReceiveStart = this.ReadPosition;
										this.Host.ReportProgress(segment.Length);
										this.OnReceived(segment,found);
										continue;
									}
								}
								
								segment = this.ReadAvailable();
								if(segment!=null) {
									this.ReceiveStart = this.ReadPosition;
									this.Host.ReportProgress(segment.Length);
									this.OnReceived(segment,false);
									continue;
								}
							}
							
							// connection dropped: discard what cannot be processed
							if(final && this.ConnectState ==2) {
								// After a drop, data that no reader can split is discarded, so
								// that close can proceed.
								this.ReadPosition = this.ReceiveStart = this.WritePosition;
							}
							
							break;
						}
					}
					finally{
						this.options.Busy = false;
						// A deferred close waits until the buffer has been drained.
						if(this.IsSuspended && this.ResumePending && this.GetCompressionId()==false) {
							this.ResumePending = false;
							this.Disconnect( false, false );
						}
					}
					// OnClose for a drop is raised only once everything buffered has been
					// delivered.
					if(final== true && this.ConnectState == 2 && this.GetCompressionId()==false) {
						this.ResetState();
						this.OnClose( this.LastError );
						this.LastError = null;
					}
					if(final == true &&  this.ConnectState == 1) {
						this.OnWrite();
					}
				}
			}
		}

		/// <summary>Returns an estimate of the current receive rate, or -1 when no threshold is set</summary>
		private long GetReceiveRate() {
			long now,rate;
			
			object sync;
			
			sync = this.SyncRoot;
			HmacMd5.ReleaseResources( sync, 748, 'ˊ' );
			try{
				
				now= ArrayCopier.GetTickCount();
				
				// After more than 60 s since the last reset, the window restarts.
				if( now - this.windowTimestamp > WindowMillis ) {
					this.windowTimestamp = this.windowStart = now;
					this.WindowBytes = 0;
				}
				
				if(this.rateThreshold <= 0) {
					rate=-1;
				}
				else if( now - this.windowStart <= 0 ) {
					rate=0;
				}
				else {
					if( WindowBytes< 0) {
						WindowBytes=0;
					}
					
					// This gives bytes per second. For example, 50000 bytes over 2500 ms comes to
					// 20000.
					rate=(long)(this.WindowBytes / ((now - windowStart) / 1000d));
				}
				
			}
			finally{
				TimedLockHelper.ExitLock( sync, 883, 'ͽ' );
			}
			
			return rate;
		}

		#endregion



		#region Abstract Methods


		/// <summary>Method called when it is time to attempt a connection in the calling thread, returning the result of the operation</summary>
		protected virtual bool CheckReady(){
			throw new System.NotSupportedException();
		}
		
		/// <summary>Called to initiate a connection to the server</summary>
		protected virtual void OnConnecting() {
			throw new System.NotSupportedException();
		}

		/// <summary>Called when the connection state is reset</summary>
		protected virtual void OnClosing(){
			throw new System.NotSupportedException();
		}

		/// <summary>Called when data can be written on the open connection</summary>
		public virtual void OnWrite(){
			throw new System.NotSupportedException();
		}

		/// <summary>Sends the specified byte data to the remote host</summary>
		public virtual void BeginSend ( byte[] data, int offset, int count, int type, bool force ) {
			throw new System.NotSupportedException();
		}

		
		/// <summary>Called when a connection attempt completed, with the error if it failed</summary>
		public virtual void OnError( OpmlException error ) {
		}

		/// <summary>Called when a connection transitions from open to a closed state</summary>
		public virtual void OnClose( OpmlException error ) {

		}

		/// <summary>Called when a complete data segment is ready for processing</summary>
		public virtual void OnReceived( byte[] data, bool complete ) {
		}

		/// <summary>Called when a connection fault occurs</summary>
		public virtual void OnFault( OpmlException error ) {
		}

		/// <summary>Called when the connection is connected</summary>
		public virtual void OnConnected() {

		}

		/// <summary>Called when a send would block.</summary>
		public virtual void OnBlocked(){

		}

		/// <summary>Called when a typed packet is to be sent again</summary>
		public virtual void OnReceivedPacket( int sequence, byte[] data ) {

		}
		
		/// <summary>Copies incoming data into the receive buffer and processes it, returning the number of bytes taken</summary>
		public int ReceiveDirect ( byte[] data, int offset, int count ) {
			// Same as Receive, except that processing includes the end-of-connection handling.
			int taken=ClampHelper.Min(count, GetFreeSpace(), 'ɢ', 587);
			ServerEventForwarder.CopyArray<Array, Array>( data, offset, ReceiveBuffer, WritePosition, taken, 167, 'ð');
			Host.TraceData( 1, data, offset, taken );
			WritePosition = WrapIndex( WritePosition, taken );
			this.ProcessSend();
			int result = taken;
			
			return result;
		}

		/// <summary>Sends the specified bytes and stores the sequence value</summary>
		public void SendWithSequence( byte[] data, int offset, int count, int type, int sequence ) {
			this.BeginSend( data, offset, count, type, true );
			this.Sequence = sequence;

		}
		
		/// <summary>Sends the specified packet again with the stored sequence value</summary>
		public void ResendPacket( byte[] data ) {
			this.OnReceivedPacket(this.Sequence, data);
		}

		/// <summary>Method called when an error is encountered in the connection</summary>
		public void NotifyError( OpmlException error ) {

		}


		public void Reset() {

		}
		
	
		/// <summary>Detaches the outbound handler and marks the connection as dropped if requested</summary>
		public void AbortSend( bool dropped ) {
			object sync;
			
			sync=this.SyncRoot;
			HmacMd5.ReleaseResources( sync, 581, 'ɣ' );
			try{
				IsBypassed = true;
				ShouldSkipBuffer = false;
				Handler = null;
				HashtableUtil.PulseAll( this.SyncRoot );
				
			}
			finally{
				TimedLockHelper.ExitLock( sync, 861, '͓' );
			}
			
			
			// A drop is recorded only when enabled by SetUseSslFlag. It is then closed by the next
			// final processing pass.
			if( dropped == true && this.options.SslFlag == true ) {
				ConnectState = 2;	// connection dropped by remote host
			}
		}
		
		/// <summary>Lets the host process pending work</summary>
		public void WakeHost() {
			Host.StartSession();
		}

		/// <summary>Returns the current outbound handler</summary>
		public IStreamAdapter GetHandler() {
			object handler = this.Handler;
			return handler as IStreamAdapter;
		}

		/// <summary>Sets the flag that marks the connection as dropped when sending is aborted</summary>
		public void SetUseSslFlag( bool value ) {
			this.options.SslFlag = value;
			
		}

		/// <summary>Gets the flag that marks the connection as dropped when sending is aborted</summary>
		public bool GetOverflow() {
			bool result = this.options.SslFlag;
			return result;
		}
		
		/// <summary>Sets a flag which indicates whether the handler is only released instead of closed when it is stopped</summary>
		public void SetOverflow( bool value ) {
			this.options.Overflow = value;
			
		}

		/// <summary>Gets a flag which indicates whether the handler is only released instead of closed when it is stopped</summary>
		public bool GetPendingFlag() {
			bool result = this.options.Overflow;
			return result;
		}
		
		/// <summary>Passes the data transmission to the specified handler</summary>
		public void StartHandler( IStreamAdapter handler ) {
			
			ConnectionEndpoint.ConfigureBlocking( ActiveSocket, true, 456, 'Ǥ');
			
			this.IsBypassed = false;
			this.OverflowBuffer = new byte[0x5000];
			// When no data has arrived yet, the handler's first write is taken directly from the
			// ring buffer.
			this.ShouldSkipBuffer = !this.HasData;
			this.Handler = handler;
			this.Handler.Shutdown( this );
			
			// Data that arrived earlier is drained by clearing Busy and running OnWrite.
			if( this.HasData == true ) {
				this.options.Busy = false;
				
				this.OnWrite();
			}
		}

		/// <summary>Stops the handler and waits until it is released, then restores the socket's blocking mode</summary>
		public void StopHandler() {
			object sync;
			bool flag;
			
			sync= this.SyncRoot;
			HmacMd5.ReleaseResources( sync, 90, '|' );
			try{
				
				if( this.Handler != null ) {
					// With Overflow set, the handler is detached at once. Otherwise its close is
					// expected to clear Handler, for example through AbortSend.
					if( this.options.Overflow == false ) {
						this.Handler.CloseConnection();
					}
					else {
						this.Handler = null;
						this.IsBypassed = true;
						this.ShouldSkipBuffer = false;
					}
				}
				
				// The host is pumped until the handler has been released.
				while(this.Handler!=null) {
					this.Host.StartSession();
				}
				
			}
			finally{
				TimedLockHelper.ExitLock( sync, 494, 'Ǡ' );
			}
			
			flag=this.ActiveSocket!=null;
			if(flag==true) {
				// The blocking mode is restored, since StartHandler put the socket into blocking
				// mode.
				this.ActiveSocket.Blocking = this.BlockingMode;
			}
		}
		

		/// <summary>Indicates whether data has been received</summary>
		public bool GetHasData() {
			bool result = this.HasData;
			
			return result;
		}

		/// <summary>Sets the flag which indicates whether data has been received</summary>
		public void SetHasData( bool value ) {
			this.HasData = value;
		}

		#endregion

		internal sealed class ReceiveBuffers {
			internal byte[] Primary;
			internal byte[] Secondary;
			internal byte[] Scratch;

			internal ReceiveBuffers() {
			}
		}

		internal sealed class SendBuffers {
			internal byte[] Data;

			internal SendBuffers() {
			}
		}
	}
}

/*
 * Adds timeout clocks, a stack of current threads, GUI detection and session recording on top of
 * the shared defaults. IsFlagSet restarts both clocks and drops any stale background error.
 * WaitForData and StartSession then rethrow errors stored through ReportError and throw
 * ErrorTimeout once the overall deadline has passed. Close stores an interruption error that the
 * next wait rethrows. Recording writes client and server traffic as escaped expect-style lines to
 * a file, an in-memory buffer or both. ApplySetting handles this class's names and passes any
 * other name to the base dispatcher.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Asn1Codec
{
	internal class CodecBase : BufferDefaults
	{
		/// <summary>
		/// Directions passed to Record; they index RecordSources, and only client and server
		/// produce output.
		/// </summary>
		internal const int DirectionClient = 0;
		internal const int DirectionServer = 1;
		internal const int DirectionInfo = 2;
		
		internal const int RecordExpect = 0;
		internal const int RecordSend = 1;
		internal const int RecordNote = 2;

		#pragma warning disable 1591

		protected internal HostLookup hostLookup = null;
		/// <summary>
		/// Overall timeout, scaled by timeoutMultiplier; 0 disables it.
		/// </summary>
		protected internal int timeout = 0;
		/// <summary>
		/// Start mark of the overall timeout; 0 means no deadline is running.
		/// </summary>
		protected internal long timeoutStart = 0;
		protected internal bool absoluteTimeout = false;
		/// <summary>
		/// 1000 treats timeout as seconds; the TimeoutInMilliseconds setting switches it to 1.
		/// </summary>
		protected internal int timeoutMultiplier = 1000;
		protected internal int idleTimeout = 0;
		/// <summary>
		/// Start mark of the idle timeout; stays 0 while idleTimeout is 0.
		/// </summary>
		protected internal long idleStart = 0;
		protected internal Thread currentThread = null;
		/// <summary>
		/// Earlier values of currentThread, newest last; PushThread adds entries and GetSyncFlag
		/// removes them.
		/// </summary>
		private NamespaceList threadStack = new NamespaceList();
		protected internal bool synchronizeEvents = false;
		private bool guiAvailable = false;
		private bool customEventQueue = true;
		private FileDataSink recordFile = null;
		protected internal ByteBuffer3 recordString = null;

		private static bool defaultGuiAvailable = true;

		/// <summary>
		/// Shared option holder. IsEnabled is the UseMasterThread flag, Name the record file path,
		/// Uri the thread culture and Label the thread UI culture.
		/// </summary>
		private ArrayListCloner.TransformOptions options = new ArrayListCloner.TransformOptions { IsEnabled = true, Name = "", Uri = "", Label = "" };

		/// <summary>
		/// Indexed by DirectionClient, DirectionServer and DirectionInfo.
		/// </summary>
		internal static string[] RecordSources = {"CLIENT", "SERVER", "INFO"};
		
		internal int sessionId;
		internal bool sessionOpen;
		internal string sessionHost;
		internal string sessionUser;
		internal string sessionPassword;
		internal int sessionPort;
		internal byte[] sessionData;
		internal OperationRunner runner;
		internal BufferedStreamBase inputStream;

		
		internal bool inputEnded;
		internal int inputLength;
		internal int inputOffset;
		internal bool inputReady;
		internal object inputTag;


		internal string inputName;

		
		internal string endpoint;

		internal ByteSource localCertificate;
		internal int certificateIndex;

		internal bool secure;
		internal bool secureAccepted;
		internal bool secureRequired;
		internal bool secureStarted;


		internal IFileSink fileSink;


		internal int fileMode;
		internal int fileFlags;

		internal bool fileOpen;
		internal BufferedStreamBase fileStream;

		internal int transferState;
		internal int transferCount;
		internal int transferTotal;
		internal int transferChunk;
		internal bool transferDone;
		internal BufferedStreamBase transferStream;
		internal int transferMode;
		internal BufferedStreamBase outputStream;
		
		internal int recordedTimeout;

		internal bool outputEnded;
		internal bool outputReady;
		internal bool outputClosed;
		internal int outputLength;

		internal string outputName;

		internal int lineCount;
		internal int lineLimit;
		
		internal int statusCode;
		internal int statusFlags;
		internal int statusLevel;
		internal int statusIndex;
		internal int statusCount;
		internal int statusLimit;
		internal int statusMask;

		/// <summary>
		/// GUI availability follows whether an entry assembly exists. If that check throws, the
		/// static default is used instead; the early return skips that fallback on success.
		/// </summary>
		internal CodecBase(Object sync) : base(sync)
		{
		  try
		  {
		    try	
		    {		
		      SetGuiAvailable(System.Reflection.Assembly.GetEntryAssembly() != null);
		      return;
		    }
		    catch(Exception){}

		    SetGuiAvailable(defaultGuiAvailable);
		  }
		  catch(PgpException){}
		}

		protected internal void SetSkipRoot(bool value) { options.IsEnabled=value; }
		protected internal bool IsIndenting() { return options.IsEnabled; }
		
		protected internal void SetSynchronizeEvents(bool value) { synchronizeEvents = value; }
		protected internal bool GetCompressionId() { return synchronizeEvents; }
		
		/// <summary>
		/// Pushes HashtableUtil.K() as the current thread only while UseMasterThread is enabled.
		/// </summary>
		internal void GetBuffer()
		{
			if (options.IsEnabled)
		        PushThread(HashtableUtil.K());
				
		}
		/// <summary>
		/// Returns the current thread from the stack. 
		/// </summary>
		internal Thread EndAllElements()
		{
		  return currentThread;
		}
			

		/// <summary>
		/// Sets the specified thread on top of the stack. 
		/// </summary>
		internal void PushThread(Thread value)
		{
		  // Only a change pushes, so setting the same thread twice leaves the stack alone. Pushing
		  // A and then B onto an empty stack leaves [null, A] saved with B current.
		  if (currentThread != value) {
		    threadStack.AddItem(currentThread);
		    currentThread = value;
		  }
		}



		/// <summary>
		/// Restores the previous thread from the stack.
		/// </summary>
		internal void GetSyncFlag()
		{
		  // Pops the last saved value; when the stack is empty, currentThread becomes null, so
		  // extra pops just leave it null.
		  if (threadStack.ItemCount() > 0)
		  {
		    currentThread = (Thread)threadStack.GetItem(threadStack.ItemCount() - 1);
		    threadStack.RemoveAtIndex(threadStack.ItemCount() - 1);
		  }
		  else
		    currentThread = null;
		}

		/// <summary>
		/// The culture for the calling thread.
		/// </summary>
		public string GetCompressionLevel() { return options.Uri; }
		public void SetFileHashAlgorithm(string value) { options.Uri = value; }

		/// <summary>
		/// The UI-culture for the calling thread.
		/// </summary>
		public string GetOutputPath() { return options.Label; }
		public void SetComment(string value) { options.Label = value; }


		/// <summary>
		/// Handles this class's configuration names and defers any other name to the base
		/// dispatcher. A query returns the current value as text, and a set returns an empty
		/// string.
		/// </summary>
		protected internal override String ApplySetting(ConfigEntry2 param)
		{
			if( param.X("AbsoluteTimeout") )
			{	
				// Resolves to the instance ReadOutputBytes, which returns absoluteTimeout, not the
				// static Win32 check.
				if( param.t() ) 
					return (""+(this.ReadOutputBytes()));
              
				SetActive(param.u());
			}
			else if( param.X("UseMasterThread") )
			{	
				if( param.t() ) 
					return (""+(IsIndenting()));
       
				SetSkipRoot(param.u());
			}
			else if( param.X("SynchronizeEvents") )
			{	
				if( param.t() ) 
					return (""+(GetCompressionId()));
       
				SetSynchronizeEvents(param.u());
			}
			else if( param.X("TimeoutInMilliseconds") )
			{	
				// Reports true only when timeouts are counted in milliseconds.
				if( param.t() ) 
					return (""+(timeoutMultiplier==1));
       
				timeoutMultiplier = param.u() ? 1 : 1000;
			}
			else if( param.X("GuiAvailable") )
			{	
				if( param.t() ) 
					return (""+(IsGuiAvailable()));
       
				SetGuiAvailable(param.u());
			}
			else if( param.X("RecordToFile") )
			{	
				if( param.t() ) 
					return GetLevel();
       
				SetInputPath(param.b());
			}
			else if( param.X("RecordToString") )
			{	
				if( param.t() ) 
					return recordString == null ? "" : TextCodec3.DecodeDefaultText(recordString.r());
          
				// Any value other than "on", compared ignoring case, turns string recording off
				// and drops the bytes recorded so far.
				if (TextCodec3.EqualsIgnoreCase(param.W(), "on")) 
					recordString = new ByteBuffer3(); 
				else 
					recordString = null;
			}
			else if( param.X("UseCustomAWTEventQueue") )
			{	
				if( param.t() ) 
					return (""+(GetQuoteChar()));
       
				SendAndAwaitResponse(param.u());
			}
			else if( param.X("ThreadCulture") )
			{	
				if( param.t() ) 
					return GetCompressionLevel();
       
				SetFileHashAlgorithm(param.b());
			}
			else if( param.X("ThreadUICulture") )
			{	
				if( param.t() ) 
					return GetOutputPath();
       
				SetComment(param.b());
			}
			else
				return base.ApplySetting(param);

			return "";
		}

		/// <summary>
        /// Sets the absolute timeout.
		/// </summary>
		public virtual void SetActive(bool value) { absoluteTimeout = value; }
		
		/// <summary>
		/// Returns the absolute timeout.
		/// </summary>
		public virtual bool ReadOutputBytes() { return absoluteTimeout; }
		
		/// <summary>
		/// Sets record file.
		/// </summary>
		public void SetInputPath(String value) { options.Name = value; }
		public String GetLevel() { return (String)(options.Name); }


		/// <summary>
		/// Sets the timeout in seconds. Use 0 to specify no timeout. 
		/// </summary>
		public virtual void SetTimeout(int value) 
		{ 
		  // Changed under syncRoot so it does not race with WaitForData, which holds the same
		  // lock.
		  lock(syncRoot) 
		  {
		    timeout = value; 
		    HashtableUtil.K(syncRoot);
  		  }
		}
		
		/// <summary>
		/// Returns the timeout in seconds. 0 means no timeout.
		/// </summary>
		public int IsConnected() { return timeout; }

		/// <summary>
		///   Specifies the idle timeout.
		/// </summary>
		public void SetTypeOfService(int value)
		{
			// Also restarts the idle clock through ReadTextContentChars.
			idleTimeout=value;ReadTextContentChars();
		}

		/// <summary>
		///   Returns the idle timeout.
		/// </summary>
		public int GetHeaders() { return idleTimeout; }

		public bool GetQuoteChar() { return customEventQueue; }

		public void SendAndAwaitResponse(bool value) { customEventQueue = value; }
		
		/// <summary>
		/// Prepares for an operation: it pushes the master thread when events are synchronized,
		/// restarts both clocks, and discards any stored background error so that a leftover error
		/// is not rethrown by the next wait. It hides the base IsFlagSet, which WaitForData still
		/// calls through base.
		/// </summary>
		internal void IsFlagSet() 
		{
		  lock(syncRoot) {
		    if (synchronizeEvents)
		      GetBuffer();
		  
		    ResetTimeouts();

		    backgroundError = null;
		  }
		}

		internal virtual void ResetTimeouts()
		{
			ReadTextContentChars();
			
    		// With timeout 0 the start stays 0, which StartSession and ReportProgress read as no
    		// deadline.
    		timeoutStart = (timeout == 0) ? 0 : ArrayCopier.P();
		}

		internal virtual void ReadTextContentChars()
		{
		    idleStart = (idleTimeout == 0) ? 0 : ArrayCopier.P();
		}
		
		public virtual void CloseSession() { Close(); }

		/// <summary>
		/// The interruption goes through ReportError, which keeps only the first error, so it is
		/// dropped if another error is already waiting; otherwise the next WaitForData throws it.
		/// </summary>
		internal virtual void Close() 
		{ 
		  lock(syncRoot) 
		  {
		    ReportError(new PgpException(BufferDefaults.ErrorInterrupted, "Interrupted.")); 
		    HashtableUtil.K(syncRoot);
 		  }
		}

		/// <summary>
		/// Builds an assembly-qualified name for System.Web.HttpContext from parts of the
		/// environment version, resolves the type and reads its static Current property through
		/// reflection. Returns null when the type or property is absent.
		/// </summary>
		private object GetWebContext() 
		{ 
			Version version = (Version)VersionHelper.GetEnvironmentVersion(653, 674);
			string typeName = (string)TextValue2.JoinStrings(new object[] { "System.Web.HttpContext, System.Web, Version=", SafeBagSequence.v<Version>(version, 862, 881), ".", CallbackSink.v<Version>(version, 862, 814), ".0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a" }, 673, '\u02B0');
			Type contextType = DnsClientBase.ResolveType<string>(typeName, 634, '\u0236') as Type;
			if (contextType != null)
			{
				PropertyInfo currentProperty = PacketStreamReader.FindPropertyInfo<string, Type>(contextType, "Current", 573, 620) as PropertyInfo;
				if (currentProperty != null)
					return currentProperty.GetValue(null, null);
			}
			return null;
		}
		/// <summary>
		/// Any reflection failure counts as no web context.
		/// </summary>
		private object TryGetWebContext() { try { return GetWebContext(); } catch { return null; } }

		public override void OnOpenChanged(bool forceFinalize)
		{		
			// Only the first Dispose closes the session, because later calls pass false.
			if ((forceFinalize && !disposed))
				Close();
		}

		public override void SetGuiAvailable(bool value) 
		{ 
		  lock(syncRoot) {
		    guiAvailable = value;

		    // When a web context is found, the GUI is reported unavailable even though true was
		    // requested.
		    if( value )
		      guiAvailable = TryGetWebContext() == null;
		  }
		}
		public override bool IsGuiAvailable() { return guiAvailable; }

		/// <summary>
		/// Activity always restarts the idle clock. The overall clock restarts too unless the
		/// timeout is absolute or not running, so progress pushes a relative deadline back.
		/// </summary>
		public virtual void ReportProgress(int errcode)
		{
			ReadTextContentChars();
			
      		if (!absoluteTimeout && timeoutStart != 0)
      		{
				ResetTimeouts();
			}
		}

		/// <summary>
		/// WaitForData caps each wait at 20, so this waits at most 20 rather than 50.
		/// </summary>
		public void Idle() { WaitForData(50); }
		
		internal void StartSession()
		{ 
		  int wait;
		  // With no deadline running, the wait is 100; otherwise it is whatever remains. With
		  // timeoutStart 10000, timeout 30, multiplier 1000 and P() returning 39500, wait is 500;
		  // if P() returns 40001, wait is -1 and WaitForData throws ErrorTimeout.
		  if(timeoutStart == 0)
		  	wait = 100;
		  else
		    wait = (int)(timeoutStart + timeout * timeoutMultiplier - ArrayCopier.P());
		  WaitForData(wait); 
		}

		internal virtual void WaitForData(int lmilli)
		{
			lock(syncRoot) 
			{
				// A negative wait means the deadline has already passed.
				if(lmilli < 0)
					throw new PgpException(BufferDefaults.ErrorTimeout, "Timeout.");

				// Stored errors are checked before and after the wait, so an error reported while
				// waiting surfaces in the same call.
				base.IsFlagSet();

				if(guiAvailable && SafeBag.FlushDnsState('\u014D', '\u0146'))
					StateMachineHelper.RunStateMachine(337, 351);

				// The wait passed on is capped at 20: 50 becomes 20, 7 stays 7, and 0 skips
				// waiting.
				if (lmilli > 0)
      				HashtableUtil.X(syncRoot, (lmilli > 20) ? 20 : lmilli);

				base.IsFlagSet();
			}
		}
		

		/// <summary>
		/// Starts recording. Any open record file is closed, and a new one is opened when a path is
		/// set; an IOException becomes ErrorFileOpen.
		/// </summary>
		internal void GetDisplayValue()
		{
		  CloseRecordFile();
		
     	  if (StringLengthHelper.J<string>(options.Name, 455, 484) > 0)
          	try{ recordFile = new FileDataSink(options.Name, true, FileShare.ReadWrite); }
          	catch(IOException) { throw new PgpException(BufferDefaults.ErrorFileOpen, "Error opening file to record."); }

		  if(recordString != null) recordString.O();
		}


		internal void CloseRecordFile()
		{
		  // The field is cleared in finally, so even a failed close leaves no record file;
		  // IOException is ignored.
		  if(recordFile != null) 
		    try 
		       { recordFile.Close(); }
		    catch(IOException){}
		    finally
		       { recordFile = null; }
		}

		internal void WriteRecord(byte[] samp)
		{
		  // Each chunk goes to every active sink; a file write failure becomes ErrorFileWrite.
		  if(recordFile != null) 
		    try { recordFile.Write(samp);  } 
		    catch (IOException) { throw new PgpException(BufferDefaults.ErrorFileWrite, "Error writing recorded data to file."); }
		  
		  if(recordString != null) recordString.K(samp);
		}

		internal void Record(int direction, byte[] data)
		{
		  Record(direction, data, 0, data.Length);
		}

		internal void Record(int direction, byte[] data, int offset, int count)
		{
		  Record(direction, data, offset, count, "");
		}

		internal void Record(int direction, byte[] data, int offset, int count, string text)
		{
		  // Nothing is written when no sink is active, or when there is neither data nor text.
		  if ((recordFile == null && recordString == null) || (count <= 0 && StringLengthHelper.J<string>(text, 341, 374) <= 0))
		    return;

		  switch (direction)
		  {
		    case 0:
		      WriteRecord(TextCodec3.EncodeDefault("\r\nexpect -exact \""));
		      break;
		    case 1:
		      WriteRecord(TextCodec3.EncodeDefault("\r\nsend -nonewline \""));
		      break;
		    // Info and any other direction write nothing, not even the line prefix.
		    default:
		      return;
		  }

		  // Data and text are both escaped, and then the quoted line is closed.
		  SetBuffer(TextCodec3.CopySegment(data, offset, count));
		  SetBuffer(TextCodec3.EncodeAsciiOrLatin1Bytes(text));
		  WriteRecord(TextCodec3.EncodeDefault("\"\r\n"));
		}

		/// <summary>
		/// Bytes from space to 'z', plus CR and LF, are copied; every other byte becomes a
		/// backslash and three octal digits, so 0x1B gives \033 and 0xFF gives \377. Within the
		/// copied range, backslash, $, double quote, [ and ] get a backslash first so the expect
		/// line stays literal.
		/// </summary>
		internal void SetBuffer(byte[] text)
		{
		  byte[] single = new byte[1];

		  for (int i = 0; i< text.Length; i++)
		  {
		    var ch = (char)text[i];
		    bool chDisablesEscaping = (ch == '\r') || (ch == '\n') || ((ch >= ' ') && (ch <= 'z'));
		    if(!chDisablesEscaping)
		    	WriteRecord(TextCodec3.EncodeDefault("\\" + ((text[i] >> 6) & 7) + ((text[i] >> 3) & 7) + (text[i] & 7)));
		    else
		    {
		      if( (ch=='\\') || (ch=='$') || (ch=='\"') || (ch=='{') || (ch=='}') || (ch=='[') || (ch==']') )
		        WriteRecord(TextCodec3.EncodeDefault("\\"));
		      single[0] = text[i];
		      WriteRecord(single);
		    }
		  }
		}
	}
}

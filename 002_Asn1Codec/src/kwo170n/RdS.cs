/*
 * Holds the timeout, thread, GUI and recording settings of a component, and reads or writes them
 * by name through GetProperty. The sleep helpers wait on the shared objSync monitor in slices of
 * at most 20 ms and call ChkException before and after each wait. Because Interrupt and SetTimeout
 * pulse that monitor, a waiting thread wakes up early. Recording runs in a fixed order: InitExpect
 * opens the optional file and prepares the optional string buffer, OnWriteExpect writes quoted
 * expect or send lines through RecordEscaped and Record, and EndExpect closes the file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
						
namespace kwo170n
{
	internal class RdS: ComponentCore
	{
		internal const int ABSOLUTE   = 0;
		internal const int PROGRESSIVE = 1;
        internal const int EXPECTING  = 2;

		internal const int RECV = 0;
		internal const int SEND = 1;
		internal const int EXPE = 2;
		
		/// <summary>
		/// Set to true by the static constructor; the instance constructor uses it only when its
		/// own GUI probe throws.
		/// </summary>
		private static bool guiFallback;
		internal static string[] deviceKeys;

		protected internal RdO masterThread		= null;		
		protected internal int timeoutInSeconds		= 0;
		/// <summary>
		/// Zero means no overall timeout is running; otherwise it holds the RMO.v() value taken by
		/// CheckTimeoutBetween, which CheckSleep uses as the start of the window.
		/// </summary>
		protected internal long timeoutBetween		= 0;
		protected internal bool absoluteTimeout		= false;
		/// <summary>
		/// Multiplier applied to timeoutInSeconds in CheckSleep: 1000 treats the timeout as
		/// seconds, and 1 (set through the TimeoutInMilliseconds property) treats it as
		/// milliseconds.
		/// </summary>
		protected internal int timeoutInMilliseconds     = 1000;
		protected internal int timeoutExpected      = 0;
		protected internal long timeoutExpectedBetween   = 0;
		protected internal Thread thread			= null;
		protected internal bool syncEvents			= false;
		protected internal ByteArrayBuilder recordStream		= null;

		internal FvC feedInfo;
		internal int number1;
		private ZE.w state;
		internal int number2;
		internal int number3;
		internal byte[] bytes1;
		internal int number4;
		internal string text1;
		internal bool option1;
		internal byte[] bytes2;
		internal int number5;
		internal int number6;
		internal bool option2;
		internal bool option3;
		internal bool option4;
		internal int number7;
		internal string text2;
		internal bool option5;
		internal ByteArrayBuilder stream1;
		internal FLL logInfo;
		internal int number8;
		internal int number9;
		internal int number10;
		internal bool option6;
		internal bool option7;
		internal int number11;
		internal bool option8;
		internal bool option9;
		internal ByteArrayBuilder stream2;
		internal bool option10;
		internal bool option11;
		internal bool option12;
		internal bool option13;
		internal bool option14;
		internal string text3;
		internal RSS rssInfo;
		internal bool option15;
		internal string text4;
		internal int number12;
		internal int number13;
		internal int number14;
		internal int number15;
		internal bool option16;
		internal int number16;
		internal int number17;
		internal int number18;
		internal bool option17;
		internal bool option18;
		internal bool option19;

		internal RdS(object objSync):
			base(objSync)
		{
			state = new ZE.w();

			masterThread    = null;
			timeoutInSeconds      = 0;
			timeoutBetween  = 0;						
			absoluteTimeout = false;
			timeoutInMilliseconds	= 1000;
			timeoutExpected = 0;
			timeoutExpectedBetween= 0;
			thread          = null;
			state.o = new ObjectVector();
			syncEvents      = false;
			state.W = true;
			state.r = false;
			state.h = true;
			fileName       = "";
			state.D = null;
			recordStream  = null;
			state.e = "";
			state.I = "";
		
			// Stays true if FpM.j or SetGui throws, so the fallback below runs only when the probe
			// failed.
			bool prematureTermination  = true;

			try
			{                
				SetGui(FpM.j(757, '˞') != null);
				prematureTermination = false;
			}
			catch (Exception)
			{
			}

			if (prematureTermination)
			{
				try
				{
					// Even with the fallback set to true, SetGui still turns the flag off when an
					// HTTP context is found.
					SetGui(guiFallback);
				}
				catch (CodedException)
				{
				}
			}
		}

		protected internal void MasterThread(bool useMasterThread)
		{
			state.W = useMasterThread;
		}

		protected internal bool GetMasterThread()
		{
			return state.W;
		}

		protected internal void SetSyncEvents(bool value)
		{
			syncEvents = value;
		}

		protected internal bool GetSyncEvents()
		{
			return syncEvents;
		}

		internal void CheckMasterThread()
		{
			if (state.W)
				SetThread(Thread.CurrentThread);
		}

		internal Thread GetThread()
		{
			return thread;
		}

		/// <summary>
		/// Pushes the old thread onto the state.o stack before replacing it, even when the old
		/// thread is null, so PopLastThread can restore it later.
		/// </summary>
		internal void SetThread(Thread newThread)
		{
			if (thread != newThread)
			{
				state.o.u(thread);
				thread = newThread;	
			}
		}

		/// <summary>
		/// Restores the thread pushed most recently and removes it from the stack; with an empty
		/// stack the current thread becomes null.
		/// </summary>
		internal void PopLastThread()
		{
			if (state.o.v() > 0)
			{
				thread = (Thread)state.o.i(state.o.v() - 1);
				state.o.je(state.o.v() - 1);
			}
			else
				thread = null;
		}

		/// <summary>
		/// Gets thread culture.
		/// </summary>
		public string GetThreadCulture()
		{
			return state.e as string;
		}
		
		/// <summary>
		/// Sets thread culture.
		/// </summary>
		public void SetThreadCulture(string culture)
		{
			state.e = culture;
		}

		/// <summary>
		/// Gets thread ui culture.
		/// </summary>
		public string GetThreadUICulture()
		{
			return state.I as string;
		}

		/// <summary>
		/// Sets thread ui culture.
		/// </summary>
		public void SetThreadUICulture(string uiCulture)
		{
			state.I = uiCulture;
		}
		
		/// <summary>
		/// Each known name follows one pattern: when the token's a() is true, the current value is
		/// returned as a string; otherwise the token's value is stored and "" is returned. Names
		/// not matched here go to the base class.
		/// </summary>
		protected internal override string GetProperty(RTZ propertyToken)
		{
			if (propertyToken.y("AbsoluteTimeout"))
			{
				if (propertyToken.a())
					return "" + GetAbsoluteTimeout();

				SetAbsoluteTimeout(propertyToken.B());
			}
			else if (propertyToken.y("UseMasterThread"))
			{
				if (propertyToken.a())
					return "" + GetMasterThread();

				MasterThread(propertyToken.B());
			}
			else if (propertyToken.y("SynchronizeEvents"))
			{
				if (propertyToken.a())
					return "" + GetSyncEvents();

				SetSyncEvents(propertyToken.B());
			}
			else if (propertyToken.y("TimeoutInMilliseconds"))
			{
				if (propertyToken.a())
					return "" + (this.timeoutInMilliseconds == 1);

				this.timeoutInMilliseconds = 
                    (propertyToken.B()) ? (1) : (1000);
			}
			else if (propertyToken.y("GuiAvailable"))
			{
				if (propertyToken.a())
					return "" + GetGui();

				SetGui(propertyToken.B());
			}
			else if (propertyToken.y("RecordToFile"))
			{
				if (propertyToken.a())
					return GetRecordToFile();

				SetRecordToFile(propertyToken.m());
			}
			else if (propertyToken.y("RecordToString"))
			{
				if (propertyToken.a())
					return (this.recordStream == null) ? "" :
                        TextByteUtil.Hi(this.recordStream.D());

                // Writing "on" replaces any earlier buffer with an empty one; any other value
                // turns recording off and drops the recorded bytes.
                if (TextByteUtil.Be(propertyToken.C(), "on"))
                    this.recordStream = new ByteArrayBuilder();
                else
                    this.recordStream = null;
			}
			else if (propertyToken.y("UseCustomAWTEventQueue"))
			{
				if (propertyToken.a())
					return "" + GetCustomEventHandler();

				SetCustomEventHandler(propertyToken.B());
			}
			else if (propertyToken.y("ThreadCulture"))
			{
				if (propertyToken.a())
					return GetThreadCulture();

				SetThreadCulture(propertyToken.m());
			}
			else if (propertyToken.y("ThreadUICulture"))
			{
				if (propertyToken.a())
					return GetThreadUICulture();

				SetThreadUICulture(propertyToken.m());
			}
			else
				return base.GetProperty(propertyToken);

			return "";
		}

		public virtual void SetAbsoluteTimeout(bool _absoluteTimeout)
		{
			absoluteTimeout = _absoluteTimeout;
		}

		public virtual bool GetAbsoluteTimeout()
		{
			return absoluteTimeout;
		}

		public void SetRecordToFile(string fileName)
		{
			this.fileName = fileName;
		}

		public string GetRecordToFile()
		{
			return fileName;
		}

		/// <summary>
		/// The pulse runs under the lock, so a thread waiting in DoSleep wakes up and sees the new
		/// timeout.
		/// </summary>
		public virtual void SetTimeout(int timeout)
		{
			lock (this.objSync)
			{
				timeoutInSeconds = timeout;
				Monitor.PulseAll(this.objSync);
			}
		}

		public int GetTimeout()
		{
			return timeoutInSeconds;
		}

		public void SetTimeoutExpected(int timeout)
		{
			timeoutExpected = timeout;
			CheckTimeoutExpectedBetween();
		}

		public int GetTimeoutExpected()
		{
			return timeoutExpected;
		}
		
		public bool GetCustomEventHandler()
		{
			return state.h;
		}

		public void SetCustomEventHandler(bool _customEventHandler)
		{
			state.h = _customEventHandler;
		}

		/// <summary>
		/// Under the lock, takes the calling thread when events are synchronized, starts the
		/// timeout windows and clears any exception left from earlier.
		/// </summary>
		internal void LateInit()
		{
			lock(this.objSync)
			{
				if (syncEvents)
					CheckMasterThread();

				CheckTimeoutBetween();
				syncException = null;
            }
		}

		internal virtual void CheckTimeoutBetween()
		{
			CheckTimeoutExpectedBetween();
			// A timeout of 0 leaves the stamp at 0, which CheckSleep and ChkTimeout read as no
			// timeout.
			timeoutBetween = timeoutInSeconds == 0 ? 0 : 
                RMO.v();
		}

		internal virtual void CheckTimeoutExpectedBetween()
		{
			timeoutExpectedBetween = 
                timeoutExpected == 0 ? 0 : 
                RMO.v();
		}

		public virtual void CloseDevice()
		{
			Interrupt();
		}

		/// <summary>
		/// Stores the exception and wakes every waiter, so a thread in DoSleep leaves its wait and
		/// reaches ChkException.
		/// </summary>
		internal virtual void Interrupt()
		{
			lock (this.objSync)
			{
				SetException(new CodedException(Timeout, "Interrupted."));
				Monitor.PulseAll(this.objSync);
			}
		}

		/// <summary>
		/// Builds an assembly-qualified System.Web type name from the version that EdH.x returns,
		/// loads the type by reflection and reads its static Current property. Returns null if the
		/// type or the property is not found.
		/// </summary>
		private object GetHttpContext()
		{
			Version version = EdH.x(391, 447);
			
			string typeName = "System.Web.HttpContext, System.Web, Version=" + version.Major + 
                "." + version.Minor +
				".0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
			
			Type contextType = Type.GetType(typeName);
			
			if(contextType != null)
			{
				PropertyInfo serverContext = 
                    contextType.GetProperty("Current");

				if(serverContext != null)
					return serverContext.GetValue(null, null);
			}

			return null;
		}

		/// <summary>
		/// Any exception from the reflection lookup gives null, so SetGui then treats the GUI as
		/// available.
		/// </summary>
		private object TryGetHttpContext()
		{
			try
			{
				return GetHttpContext();
			}
			catch 
			{
				return null;
			}
		}

		public override void Dispose(bool _disposing)
		{
			if (_disposing && !disposed)
			{
				Interrupt();
			}
		}

		public override void SetGui(bool _gui)
		{
			lock (this.objSync)
			{
				// A request for GUI is kept only when no HTTP context is current; a request of
				// false is always stored as is.
				state.r = _gui;

                if (_gui == true)
					state.r = TryGetHttpContext() == null;
			}
		}

		public override bool GetGui()
		{
			return state.r;
		}

		/// <summary>
		/// The timeout argument is not read. The expected-data window always restarts, but the
		/// overall window restarts only in progressive mode, meaning absoluteTimeout is false and a
		/// timeout is running.
		/// </summary>
		public virtual void ChkTimeout(int timeout)
		{
			CheckTimeoutExpectedBetween();
		
			if (!this.absoluteTimeout && timeoutBetween != 0)
				CheckTimeoutBetween();
		}

		public void DoSleep()
		{
			DoSleep(50);
		}

		internal void CheckSleep()
		{
			int timeout;
			// Example: timeoutInSeconds 5, multiplier 1000, 3200 units elapsed since the stamp,
			// giving 5000 - 3200 = 1800 to wait. Once the deadline has passed the value is
			// negative, and DoSleep rejects it with InvalidArgument.
			timeout = timeoutBetween == 0 ? 100 : 
                (int)(timeoutBetween + timeoutInSeconds * 
                    timeoutInMilliseconds - 
                        RMO.v());

			DoSleep(timeout);
		}

		internal virtual void DoSleep(int timeout)
		{
			lock (this.objSync)
			{
				// The check runs before the lock is used for waiting, so no exception check or
				// wait happens for a negative value.
				if (timeout < 0)
					throw new CodedException(InvalidArgument, "Timeout.");

				ChkException();

				// In GUI mode EkE.x is called on every sleep when nLL.y returns true.
				if (state.r)
				{
					if (nLL.y(952, 995))
						EkE.x(32, 'Y');
				}

				// A timeout of 0 skips the wait. Larger values are capped at 20 ms, so callers
				// loop, and each pass rechecks for a stored exception.
				if (timeout > 0)
					Monitor.Wait(this.objSync, timeout > 20 ? 20 : timeout);

				ChkException();
			}
		}		

		/// <summary>
		/// Ends any earlier recording first, so only one file stays open. An IOException while
		/// opening becomes FileOpenFailed.
		/// </summary>
		internal void InitExpect()
		{
			EndExpect();

			if (fileName.Length > 0)
			{
				try
				{
					state.D = new RiM(fileName, true, FileShare.ReadWrite);
				}
				catch (IOException)
				{
					throw new CodedException(ComponentCore.FileOpenFailed, "Error opening file to record.");
				}
			}            

			if (recordStream != null)
				recordStream.y();
		}

		/// <summary>
		/// The file reference is cleared in finally even if closing fails, so later Record calls
		/// skip the file.
		/// </summary>
		internal void EndExpect()
		{
			if (state.D != null)
			{
				try
				{
					state.D.bF();
				}
				catch (IOException)
				{
				}
				finally
				{
					state.D = null;
				}
			}
		}

		/// <summary>
		/// Writes to both sinks when both are on; a file write failure becomes FileWriteFailed, and
		/// the string buffer is then not written.
		/// </summary>
		internal void Record(byte[] cBuf)
		{
			if (state.D != null)
			{
				try
				{
					state.D.jY(cBuf);
				}
				catch (IOException)
				{
					throw new CodedException(ComponentCore.FileWriteFailed, "Error writing recorded data to file.");
				}
			}

			if (recordStream != null)
				recordStream.m(cBuf);
		}

		internal void OnWriteExpect(int kind, byte[] data)
		{
			OnWriteExpect(kind, data, 0, data.Length);
		}
			
		internal void OnWriteExpect(int kind, byte[] data, int start, int length)
		{
			OnWriteExpect(kind, data, start, length, "");
		}

		internal void OnWriteExpect(int kind, byte[] data, 
            int start, int length, string err)
		{
			// Returns without writing when there is no sink, or when there is neither data nor
			// error text to record.
			if ((state.D == null && this.recordStream == null) || 
                (length <= 0 && err.Length <= 0))
				return;

			// The err text goes inside the same quotes after the data. Example: kind 1 with data
			// "ab" records CR LF, send -nonewline "ab", CR LF. Kind values other than 0 and 1
			// record nothing.
			switch (kind)
			{
				case 0: /* expect */
				{
					Record(TextByteUtil.HP("\r\nexpect -exact \""));
					RecordEscaped(TextByteUtil.S(data, start, length));
					RecordEscaped(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(err));
					Record(TextByteUtil.HP("\"\r\n"));

					break;
				}

				case 1: /* send */
				{
					Record(TextByteUtil.HP("\r\nsend -nonewline \""));
					RecordEscaped(TextByteUtil.S(data, start, length));
					RecordEscaped(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(err));
					Record(TextByteUtil.HP("\"\r\n"));
					
					break;
				}
			}
		}

		/// <summary>
		/// Bytes from space to 'z', plus CR and LF, are written as they are. Every other byte
		/// becomes a backslash and three octal digits: 200 = 3*64 + 1*8 + 0 gives \310, and a tab
		/// (9) gives \011.
		/// </summary>
		internal void RecordEscaped(byte[] data)
		{
			byte[] oneByte = new byte[1];
			
			for (int i = 0; i < data.Length; i++)
			{	
				char c = (char)data[i];
				bool printable = c == LfChar || c == CrChar || (c >= ' ' && c <= 'z');

				if (!printable)
				{
					int value = data[i];

                    Record(TextByteUtil.HP(string.Concat(new object[]
						{ 
							"\\", 
							(value >> 6) & 7, 
							(value >> 3) & 7, 
							value & 7 })));
				}
				else
				{
					// In-range characters that need quoting, such as backslash, '$', '"', '[' and
					// ']', get a backslash in front.
					if (
						c == '\\' || 
						c == '$' || 
						c == '"' || 
						c == '{' ||
						c == '}' || 
						c == '[' || 
						c == ']')
						Record(TextByteUtil.HP("\\"));
						
					// Reuses one buffer of one byte, so no new array is made for each plain
					// character.
					oneByte[0] = data[i];

					Record(oneByte);
				}
			}
		}

		/// <summary>
		/// Runs once before first use of the class, so the constructor's fallback and deviceKeys
		/// are always set.
		/// </summary>
		static RdS()
		{
			guiFallback = true;
			
            RdS.deviceKeys = new string[] { "CLIENT", "SERVER", "INFO" };
		}
	}
}

/*
 * Holds a script session's timing, threading, GUI-availability and recording state.
 * ResolveConfigValue maps named configuration entries to these fields, and each entry either reads
 * the current value as a string or applies a new one. The shared syncRoot lock guards the state
 * changes made by SetRetryCount, ResetSession, RaiseInterrupted, OnStateChanged and
 * WaitMilliseconds. Worker threads are kept on a stack in providerHandle, where SetWorkerThread
 * pushes and ShouldSkipPlatformApi pops. Recording writes expect and send lines, with escaped
 * payload bytes, to a file and/or an in-memory buffer.
 */
namespace Ciphers
{
	using System;
	using System.IO;
	using System.Reflection;
	using System.Threading;

	internal class ScriptSession : global::Ciphers.CryptoProviderBase
	{
		internal const int StateIdle = 0;

		internal const int StateRunning = 1;

		internal const int StateStopped = 2;

		internal const int ResultSuccess = 0;

		internal const int ResultPending = 1;

		internal const int ResultFailed = 2;

		private static bool defaultGuiAvailable = true;

		internal static string[] RoleNames = new string[] { "CLIENT", "SERVER", "INFO" };

		protected internal global::Ciphers.ThreadSlot threadSlot;

		/// <summary>
		/// Multiplied by timeoutMilliseconds to form the wait deadline; zero leaves startTicks at
		/// 0, which means there is no deadline.
		/// </summary>
		protected internal int repeatCount;

		protected internal long startTicks;

		protected internal bool isAsync;

		/// <summary>
		/// 1000 by default, or 1 when TimeoutInMilliseconds is on; it is the unit that repeatCount
		/// is multiplied by.
		/// </summary>
		protected internal int timeoutMilliseconds;

		/// <summary>
		/// A nonzero value makes UpdateEndTicks stamp endTicks with the current tick count.
		/// </summary>
		protected internal int delayUnits;

		protected internal long endTicks;

		protected internal Thread workerThread;

		protected internal bool synchronizeEvents;

		private bool useMasterThread;

		/// <summary>
		/// True only when it was requested and no HTTP context was found.
		/// </summary>
		private bool guiAvailable;

		private bool useCustomAwtQueue;

		/// <summary>
		/// Null means recording to a string is off.
		/// </summary>
		protected internal global::Ciphers.ByteBuffer stringRecorder;

		private string threadCulture;

		/// <summary>
		/// Name holds the record file name, Details holds the open record file, and Oid holds the
		/// UI culture string.
		/// </summary>
		private global::Ciphers.EllipticCurve.CurveDescriptor recordInfo = default(global::Ciphers.EllipticCurve.CurveDescriptor);

		internal global::Ciphers.StringStack outputWriter;

		internal int pollInterval;

		internal string lastOutput;

		internal int lineCount;

		internal bool isRecording;

		internal bool isPaused;

		internal bool isFlushed;

		internal byte[] pendingBytes;

		internal string outputFileName;

		internal int bufferSize;

		internal int bufferOffset;

		internal int bufferLength;

		internal string commandText;

		internal bool echoEnabled;

		internal bool isSending;

		internal bool isFinished2;

		internal long totalTicks;

		internal int retryLimit;

		internal int lineLength;

		internal bool isQuiet;

		internal global::Ciphers.QN eventSink;

		internal int expectTimeoutMs;

		internal int sendDelay;

		internal bool isLogged;

		internal global::Ciphers.NtlmAuthenticator matchState;

		internal bool isCompleted;

		internal global::Ciphers.ByteBuffer secondaryRecorder;

		internal bool isStarted;

		internal bool isAborted;

		internal global::Ciphers.OperationDispatcher eventHandler;

		internal bool isSuspended;

		internal int columnCount;

		internal object syncRoot2;

		internal string logFileName;

		internal int errorCode;

		internal bool isVerbose;

		internal bool isTraced;

		internal bool isDebug;

		internal global::Ciphers.IConnectionEvents tracer;

		internal bool isDisposed;

		internal bool isInterruptible;

		internal bool isWaiting;

		internal int retryCounter;

		internal object contextObject;

		internal ScriptSession(object owner) : base(owner)
		{
			recordInfo = new global::Ciphers.EllipticCurve.CurveDescriptor();
			threadSlot = null;
			repeatCount = 0;
			startTicks = 0L;
			isAsync = false;
			timeoutMilliseconds = 1000;
			delayUnits = 0;
			endTicks = 0L;
			workerThread = null;
			// Created here because SetWorkerThread pushes onto it and ShouldSkipPlatformApi pops
			// from it.
			providerHandle = new global::Ciphers.ObjectList();
			synchronizeEvents = false;
			useMasterThread = true;
			guiAvailable = false;
			useCustomAwtQueue = true;
			recordInfo.Name = "";
			recordInfo.Details = null;
			stringRecorder = null;
			threadCulture = "";
			recordInfo.Oid = "";
			try
			{
				try
				{
					// Reports GUI availability as whether a sync context exists. The return skips
					// the fallback, and if the probe throws, the fallback below uses
					// defaultGuiAvailable instead.
					OnStateChanged(global::Ciphers.FeedFetchState2.GetSyncContext('\u0138', '\u012A') != null);
					return;
				}
				catch (Exception)
				{
				}
				OnStateChanged(defaultGuiAvailable);
			}
			catch (global::Ciphers.CodecException)
			{
			}
		}

		protected internal void SetUseMasterThread(bool value)
		{
			useMasterThread = value;
		}

		protected internal bool GetStringProperty()
		{
			return useMasterThread;
		}

		protected internal void SetSynchronizeEvents(bool value)
		{
			synchronizeEvents = value;
		}

		protected internal bool GetSynchronizeEvents()
		{
			return synchronizeEvents;
		}

		internal void AttachMasterThread()
		{
			if (useMasterThread)
			{
				SetWorkerThread(global::Ciphers.NetworkHelpers.GetThread());
			}
		}

		internal Thread GetWorkerThread()
		{
			return workerThread;
		}

		/// <summary>
		/// Pushes the previous thread, which may be null, before replacing it. Setting the same
		/// thread again pushes nothing, so repeated calls do not stack duplicates.
		/// </summary>
		internal void SetWorkerThread(Thread thread)
		{
			if (workerThread != thread)
			{
				providerHandle.AddItem(workerThread);
				workerThread = thread;
			}
		}

		/// <summary>
		/// Restores the most recently pushed thread; when the stack is empty the worker thread is
		/// cleared.
		/// </summary>
		internal void ShouldSkipPlatformApi()
		{
			if (providerHandle.GetCount() > 0)
			{
				workerThread = (Thread)providerHandle.ItemAt(providerHandle.GetCount() - 1);
				providerHandle.RemoveAtIndex(providerHandle.GetCount() - 1);
			}
			else
			{
				workerThread = null;
			}
		}

		public string GetShiftJisFlag()
		{
			return threadCulture;
		}

		public void SetThreadCulture(string culture)
		{
			threadCulture = culture;
		}

		public string IsMonoRuntime()
		{
			return recordInfo.Oid;
		}

		public void SetThreadUICulture(string culture)
		{
			recordInfo.Oid = culture;
		}

		/// <summary>
		/// For each known name, entry.n() selects read mode, which returns the value as a string;
		/// otherwise the new value is applied and "" is returned. Any name not matched here goes to
		/// the base class.
		/// </summary>
		protected internal override string ResolveConfigValue(global::Ciphers.ConfigEntry entry)
		{
			if (entry.x("AbsoluteTimeout"))
			{
				if (entry.n())
				{
					return global::Ciphers.Sha256Hash.ConcatPair<object, object>("", GetAbsoluteTimeout(), '\u00F6', '\u0081');
				}
				SetAbsoluteTimeout(entry.b());
			}
			else if (entry.x("UseMasterThread"))
			{
				if (entry.n())
				{
					return global::Ciphers.Sha256Hash.ConcatPair<object, object>("", GetStringProperty(), '\u03C5', '\u03B2');
				}
				SetUseMasterThread(entry.b());
			}
			else if (entry.x("SynchronizeEvents"))
			{
				if (entry.n())
				{
					return global::Ciphers.Sha256Hash.ConcatPair<object, object>("", GetSynchronizeEvents(), '7', '@');
				}
				SetSynchronizeEvents(entry.b());
			}
			else if (entry.x("TimeoutInMilliseconds"))
			{
				if (entry.n())
				{
					// Reports true only when the unit is 1.
					return global::Ciphers.Sha256Hash.ConcatPair<object, object>("", timeoutMilliseconds == 1, '\u0322', '\u0355');
				}
				timeoutMilliseconds = entry.b() ? 1 : 1000;
			}
			else if (entry.x("GuiAvailable"))
			{
				if (entry.n())
				{
					// Reads the stored flag back, which can differ from what was set because
					// OnStateChanged clears it when an HTTP context exists.
					return global::Ciphers.Sha256Hash.ConcatPair<object, object>("", HasPendingConfig(), '\u0281', '\u02F6');
				}
				OnStateChanged(entry.b());
			}
			else if (entry.x("RecordToFile"))
			{
				if (entry.n())
				{
					return GetRecordFileName();
				}
				MeasureLength(entry.H());
			}
			else if (entry.x("RecordToString"))
			{
				if (entry.n())
				{
					return stringRecorder == null ? "" : global::Ciphers.EncodingUtilities.DecodeUtf8(stringRecorder.B());
				}
				// Only "on", in any letter case, creates a new buffer, which discards earlier
				// recorded content; any other value turns string recording off.
				if (global::Ciphers.EncodingUtilities.EqualsOrdinalIgnoreCase(entry.x(), "on"))
				{
					stringRecorder = new global::Ciphers.ByteBuffer();
				}
				else
				{
					stringRecorder = null;
				}
			}
			else if (entry.x("UseCustomAWTEventQueue"))
			{
				if (entry.n())
				{
					return global::Ciphers.Sha256Hash.ConcatPair<object, object>("", GetUseCustomAwtQueue(), '\u02BF', '\u02C8');
				}
				SetUseCustomAwtQueue(entry.b());
			}
			else if (entry.x("ThreadCulture"))
			{
				if (entry.n())
				{
					return GetShiftJisFlag();
				}
				SetThreadCulture(entry.H());
			}
			else if (entry.x("ThreadUICulture"))
			{
				if (entry.n())
				{
					return IsMonoRuntime();
				}
				SetThreadUICulture(entry.H());
			}
			else
			{
				return base.ResolveConfigValue(entry);
			}
			return "";
		}

		public virtual void SetAbsoluteTimeout(bool value)
		{
			isAsync = value;
		}

		public virtual bool GetAbsoluteTimeout()
		{
			return isAsync;
		}

		public void MeasureLength(string fileName)
		{
			recordInfo.Name = fileName;
		}

		public string GetRecordFileName()
		{
			return recordInfo.Name;
		}

		/// <summary>
		/// Sets repeatCount and then passes syncRoot to NetworkHelpers.ReleaseObject, both while
		/// holding the lock.
		/// </summary>
		public virtual void SetRetryCount(int value)
		{
			object lockObject;
			global::Ciphers.CodecBase.EnterLock<object>(lockObject = syncRoot, '\u01E7', 488);
			try
			{
				repeatCount = value;
				global::Ciphers.NetworkHelpers.ReleaseObject(syncRoot);
			}
			finally
			{
				global::Ciphers.DefaultCodeBuilder.ReleaseAndSignal<object>(lockObject, 535, 523);
			}
		}

		public int GetIntProperty()
		{
			return repeatCount;
		}

		/// <summary>
		/// Changing the delay restamps endTicks right away.
		/// </summary>
		public void SetDelay(int value)
		{
			delayUnits = value;
			UpdateEndTicks();
		}

		public int GetDelay()
		{
			return delayUnits;
		}

		public bool GetUseCustomAwtQueue()
		{
			return useCustomAwtQueue;
		}

		public void SetUseCustomAwtQueue(bool value)
		{
			useCustomAwtQueue = value;
		}

		/// <summary>
		/// Under the lock, this attaches the current thread when events are synchronized (and only
		/// if useMasterThread is set), restarts the timing and clears the last error.
		/// </summary>
		internal void ResetSession()
		{
			object lockObject;
			global::Ciphers.CodecBase.EnterLock<object>(lockObject = syncRoot, '\u00EF', 224);
			try
			{
				if (synchronizeEvents)
				{
					AttachMasterThread();
				}
				UpdateStartTicks();
				lastError = null;
			}
			finally
			{
				global::Ciphers.DefaultCodeBuilder.ReleaseAndSignal<object>(lockObject, 257, 285);
			}
		}

		/// <summary>
		/// Restamps the end first and then the start. When repeatCount is 0, startTicks stays 0,
		/// and WaitForTimeout treats that as having no deadline.
		/// </summary>
		internal virtual void UpdateStartTicks()
		{
			UpdateEndTicks();
			startTicks = repeatCount == 0 ? 0L : global::ArrayCopier.GetTickCount();
		}

		internal virtual void UpdateEndTicks()
		{
			endTicks = delayUnits == 0 ? 0L : global::ArrayCopier.GetTickCount();
		}

		public virtual void Interrupt()
		{
			RaiseInterrupted();
		}

		/// <summary>
		/// Stores an "Interrupted." CodecException with ErrorCode301 as the last exception while
		/// holding the lock.
		/// </summary>
		internal virtual void RaiseInterrupted()
		{
			object lockObject;
			global::Ciphers.CodecBase.EnterLock<object>(lockObject = syncRoot, '\u0326', 809);
			try
			{
				SetLastException(new global::Ciphers.CodecException(global::Ciphers.CryptoProviderBase.ErrorCode301, "Interrupted."));
				global::Ciphers.NetworkHelpers.ReleaseObject(syncRoot);
			}
			finally
			{
				global::Ciphers.DefaultCodeBuilder.ReleaseAndSignal<object>(lockObject, 886, 874);
			}
		}

		/// <summary>
		/// Builds an assembly-qualified name for System.Web.HttpContext from two values taken from
		/// the runtime version, resolves that type by reflection and reads its static Current
		/// property. It returns null when the type or the property cannot be found.
		/// </summary>
		private object GetHttpContext()
		{
			Version runtimeVersion = global::Ciphers.CheckNode.GetRuntimeVersion(226, 141);
			object[] parts = new object[]
			{
				"System.Web.HttpContext, System.Web, Version=",
				global::Ciphers.CatchKeyword.P<Version>(runtimeVersion, 179, 135),
				".",
				global::Ciphers.XxteaCipher.T<Version>(runtimeVersion, 196, '\u00E5'),
				".0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"
			};
			string typeName = global::Ciphers.BreakException2.JoinParts(parts, 60, 'h');
			Type contextType = global::Ciphers.PpmdEncoderStream.ResolveType<string>(typeName, '\u01DA', 459) as Type;
			if (contextType != null)
			{
				PropertyInfo currentProperty = global::Ciphers.FileOpsState.FindPropertyInfo<string, Type>(contextType, "Current", 208, 193) as PropertyInfo;
				if (currentProperty != null)
				{
					return currentProperty.GetValue(null, null);
				}
			}
			return null;
		}

		/// <summary>
		/// Any exception becomes null, so a failed lookup counts as having no HTTP context.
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

		/// <summary>
		/// Interrupts only on an explicit dispose that has not already happened.
		/// </summary>
		public override void Release(bool disposing)
		{
			if (disposing && !disposed)
			{
				RaiseInterrupted();
			}
		}

		/// <summary>
		/// A request for true sticks only when no HTTP context is found. For example, passing true
		/// inside a live web request leaves guiAvailable false.
		/// </summary>
		public override void OnStateChanged(bool value)
		{
			object lockObject;
			global::Ciphers.CodecBase.EnterLock<object>(lockObject = syncRoot, '\u03F8', 1015);
			try
			{
				guiAvailable = value;
				if (value)
				{
					guiAvailable = TryGetHttpContext() == null;
				}
			}
			finally
			{
				global::Ciphers.DefaultCodeBuilder.ReleaseAndSignal<object>(lockObject, 260, 280);
			}
		}

		public override bool HasPendingConfig()
		{
			return guiAvailable;
		}

		/// <summary>
		/// The value argument is not used. The start is restarted only when isAsync is false and a
		/// start stamp already exists.
		/// </summary>
		public virtual void RefreshTimeout(int value)
		{
			UpdateEndTicks();
			if (!(isAsync || startTicks == 0L))
			{
				UpdateStartTicks();
			}
		}

		public void PauseBriefly()
		{
			WaitMilliseconds(50);
		}

		internal void WaitForTimeout()
		{
			// For example, with startTicks 10000, repeatCount 3, a unit of 1000 and a current
			// count of 12500, the result is 500. Once the deadline has passed the result is
			// negative, and WaitMilliseconds throws. With no start stamp the wait is 100.
			int remaining = startTicks == 0L ? 100 : (int)(startTicks + repeatCount * timeoutMilliseconds - global::ArrayCopier.GetTickCount());
			WaitMilliseconds(remaining);
		}

		/// <summary>
		/// Under the lock, this checks pending errors both before and after waiting, so an error
		/// raised during the wait surfaces in the same call. At most 20 is passed per call, so
		/// longer waits depend on callers calling again.
		/// </summary>
		internal virtual void WaitMilliseconds(int milliseconds)
		{
			object lockObject;
			global::Ciphers.CodecBase.EnterLock<object>(lockObject = syncRoot, '\u0395', 922);
			try
			{
				if (milliseconds < 0)
				{
					// A negative wait means the deadline has already passed, and it is reported as
					// error 201.
					throw new global::Ciphers.CodecException(201, "Timeout.");
				}
				ThrowPendingErrors();
				if (guiAvailable)
				{
					if (global::Ciphers.IdleFilter.IsMessageLoopRunning(891, 873))
					{
						global::MelmeTro.MIRORELDataCollection.O(958, 979);
					}
				}
				if (milliseconds > 0)
				{
					global::Ciphers.NetworkHelpers.ProcessObjectWithValue(syncRoot, milliseconds > 20 ? 20 : milliseconds);
				}
				ThrowPendingErrors();
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}

		internal void StartRecording()
		{
			// Releases any previous record file before opening a new one.
			StopRecording();
			if (global::Ciphers.AtomFeedWriter3.GetStringLength<string>(recordInfo.Name, '\u0090', 236) > 0)
			{
				try
				{
					recordInfo.Details = new global::Ciphers.FileStreamWrapper(recordInfo.Name, true, FileShare.ReadWrite);
				}
				catch (IOException)
				{
					// An open failure is reported as CodecException 303.
					throw new global::Ciphers.CodecException(303, "Error opening file to record.");
				}
			}
			if (stringRecorder != null)
			{
				// The string recorder is not replaced here; its O method is called on the existing
				// buffer.
				stringRecorder.O();
			}
		}

		internal void StopRecording()
		{
			if (recordInfo.Details != null)
			{
				try
				{
					// Flush failures are ignored, and the finally block clears Details either way.
					try
					{
						recordInfo.Details.Flush();
					}
					catch (IOException)
					{
					}
				}
				finally
				{
					recordInfo.Details = null;
				}
			}
		}

		/// <summary>
		/// Writes to both sinks. If the file write fails, error ErrorCode304 is thrown before the
		/// string buffer receives the data.
		/// </summary>
		internal void WriteRecordedBytes(byte[] data)
		{
			if (recordInfo.Details != null)
			{
				try
				{
					recordInfo.Details.Write(data);
				}
				catch (IOException)
				{
					throw new global::Ciphers.CodecException(global::Ciphers.CryptoProviderBase.ErrorCode304, "Error writing recorded data to file.");
				}
			}
			if (stringRecorder != null)
			{
				stringRecorder.I(data);
			}
		}

		internal void SendBytes(int role, byte[] data)
		{
			SendRange(role, data, 0, data.Length);
		}

		internal void SendRange(int role, byte[] data, int offset, int length)
		{
			SendExpectSequence(role, data, offset, length, "");
		}

		internal void SendExpectSequence(int role, byte[] data, int offset, int length, string suffix)
		{
			// Returns early when neither sink is active, or when there is no data and the suffix
			// is empty.
			if (recordInfo.Details == null && stringRecorder == null || length <= 0 && !(global::Ciphers.AtomFeedWriter3.GetStringLength<string>(suffix, '\u009C', 224) > 0))
			{
				return;
			}
			// Role 0 writes an expect line and role 1 a send line; any other role records nothing.
			switch (role)
			{
				case 0:
					WriteRecordedBytes(global::Ciphers.EncodingUtilities.EncodeUtf8("\r\nexpect -exact \""));
					break;

				case 1:
					WriteRecordedBytes(global::Ciphers.EncodingUtilities.EncodeUtf8("\r\nsend -nonewline \""));
					break;

				default:
					return;
			}
			// The output takes the form CRLF, the command, an opening quote, the escaped data
			// followed by the escaped suffix, then a closing quote and CRLF.
			WriteEscapedBytes(global::Ciphers.EncodingUtilities.CopyClampedRange(data, offset, length));
			WriteEscapedBytes(global::Ciphers.EncodingUtilities.EncodeSystemBytes(suffix));
			WriteRecordedBytes(global::Ciphers.EncodingUtilities.EncodeUtf8("\"\r\n"));
		}

		/// <summary>
		/// CR, LF and bytes from 32 up to 'z' (122) are written as they are. Every other byte
		/// becomes a backslash followed by three octal digits. For example, byte 27 gives the parts
		/// "\\", 0, 3, 3, and '{' (123) falls outside the range and gives 1, 7, 3.
		/// </summary>
		internal void WriteEscapedBytes(byte[] data)
		{
			byte[] single = new byte[1];
			for (int index = 0; index < data.Length; index++)
			{
				char current = (char)data[index];
				bool printable;
				if (current == '\n' || current == '\r')
				{
					printable = true;
				}
				else
				{
					printable = current >= ' ' && current <= 'z';
				}
				if (!printable)
				{
					int value = data[index];
					object[] parts = new object[] { "\\", value >> 6 & 7, value >> 3 & 7, value & 7 };
					string escaped = global::Ciphers.BreakException2.JoinParts(parts, 465, '\u0185');
					WriteRecordedBytes(global::Ciphers.EncodingUtilities.EncodeUtf8(escaped));
				}
				else
				{
					// Within the range written as-is, backslash, dollar, double quote and the
					// square brackets get a backslash in front of them.
					if (current == '\\' || current == '$' || current == '"' || current == '{' || current == '}' || current == '[' || current == ']')
					{
						WriteRecordedBytes(global::Ciphers.EncodingUtilities.EncodeUtf8("\\"));
					}
					single[0] = data[index];
					WriteRecordedBytes(single);
				}
			}
		}
	}
}

/*
 * Records a session transcript as an expect-style script and keeps the timing, thread and GUI
 * state used while waiting on the session. Traffic enters through SendBytes or SendRange and
 * reaches SendExpect, which wraps it in an expect -exact or send -nonewline command. The escaped
 * bytes go through WriteRecord to an open record file, the in-memory Recorder, or both. Deadlines
 * rest on StartTime and LastActivityTime, which stay 0 while Attempts or TimeoutCounter is 0, and
 * WaitRemaining turns them into a wait length for WaitFor. Several state changes, and all waits,
 * hold the lock on the inherited bcs object.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Threading;

namespace Asn1Codec
{
	internal class ExpectSession : EmptyByteArrays
	{
		internal const int ScriptStateIdle = 0;

		internal const int ScriptStateActive = 1;

		internal const int ScriptStateClosed = 2;

		internal const int PriorityLow = 0;

		internal const int PriorityNormal = 1;

		internal const int PriorityHigh = 2;

		/// <summary>
		/// Fallback for the GUI flag, used only when the constructor's first check throws.
		/// </summary>
		private static bool defaultGuiAvailable = true;

		internal static string[] RoleNames = new string[]
		{
			"CLIENT",
			"SERVER",
			"INFO"
		};

		protected internal ScriptToken Token = null;

		/// <summary>
		/// Number of TimeoutInMilliseconds periods allowed after StartTime; 0 keeps StartTime at 0,
		/// so WaitRemaining falls back to a fixed 100.
		/// </summary>
		protected internal int Attempts = 0;

		protected internal long StartTime = 0L;

		/// <summary>
		/// When true, activity reported to UpdateTimeout leaves StartTime alone, so the deadline
		/// stays fixed instead of sliding.
		/// </summary>
		protected internal bool AbsoluteTimeout = false;

		/// <summary>
		/// Length of one attempt in WaitRemaining's deadline; ApplyOption only ever sets it to 1 or
		/// 1000.
		/// </summary>
		protected internal int TimeoutInMilliseconds = 1000;

		/// <summary>
		/// A value of 0 keeps LastActivityTime at 0 in UpdateLastActivity.
		/// </summary>
		protected internal int TimeoutCounter = 0;

		protected internal long LastActivityTime = 0L;

		protected internal Thread WorkerThread = null;

		/// <summary>
		/// Earlier WorkerThread values saved by SetThread and restored last-in first-out by
		/// PopThread.
		/// </summary>
		private ObjectStack2 threadStack = new ObjectStack2();

		protected internal bool SynchronizeEvents = false;

		private bool useMasterThread = true;

		private bool useCustomAwtEventQueue = true;

		/// <summary>
		/// File path opened by OpenRecordFile; an empty string means no file is opened.
		/// </summary>
		private string recordFile = "";

		/// <summary>
		/// In-memory copy of the transcript, created when the RecordToString option is set to on
		/// and dropped for any other value; null means nothing is kept in memory.
		/// </summary>
		protected internal ByteBuffer6 Recorder = null;

		/// <summary>
		/// Holder reused for the GUI flag (IsPresent) and for the ThreadCulture and ThreadUICulture
		/// strings (Comment and Name).
		/// </summary>
		private InflaterInputStream.HeaderInfo settings = new InflaterInputStream.HeaderInfo();

		internal int GenerationNumber;

		internal bool HasPendingOutput;

		internal int ReadBufferSize;

		internal bool IsClosed;

		internal bool IsConnected;

		internal bool IsEchoEnabled;

		internal int ReadTimeout;

		internal int WriteTimeout;

		internal string HostName;

		internal string UserName;

		internal OutputStream InputStream;

		internal OutputStream OutputStream;

		internal long TotalBytes;

		internal int PortNumber;

		internal bool IsAuthenticated;

		internal bool IsEncrypted;

		internal hb Transport;

		internal bool IsLoggedIn;

		internal string Prompt;

		internal string LastResponse;

		internal OutputStream ReceiveStream;

		internal ByteBuffer6 SecondaryRecorder;

		internal int ColumnWidth;

		internal byte[] ReceiveBuffer;

		internal int RowCount;

		internal int PromptTimeout;

		internal bool IsSynchronized;

		internal int SendDelay;

		internal int BufferOffset;

		internal int ChunkSize;

		internal string ServerBanner;

		internal string ClientBanner;

		internal int RetryCount;

		internal bool IsSecure;

		internal int MaxLength;

		internal string LogPrefix;

		internal int Port;

		/// <summary>
		/// Clears the GUI flag, the record file stream and the culture strings, then sets the GUI
		/// flag from whether DataSource.GetSynchronizationContext returns a non-null value. The
		/// return skips the fallback, so defaultGuiAvailable is used only if that call throws. A
		/// MimeCodecException from the fallback is ignored.
		/// </summary>
		internal ExpectSession(object owner) : base(owner)
		{
			this.settings.IsPresent = false;
			base.M = null;
			this.settings.Comment = "";
			this.settings.Name = "";
			try
			{
				try
				{
					this.SetGuiAvailable(DataSource.GetSynchronizationContext('ʟ', 685) != null);
					return;
				}
				catch (Exception)
				{
				}
				this.SetGuiAvailable(ExpectSession.defaultGuiAvailable);
			}
			catch (MimeCodecException)
			{
			}
		}

		protected internal void SetUseMasterThread(bool value)
		{
			this.useMasterThread = value;
		}

		protected internal bool GetUseMasterThread()
		{
			return this.useMasterThread;
		}

		protected internal void SetSynchronizeEvents(bool value)
		{
			this.SynchronizeEvents = value;
		}

		protected internal bool GetSynchronizeEvents()
		{
			return this.SynchronizeEvents;
		}

		/// <summary>
		/// Does nothing when useMasterThread is false; otherwise makes the value from
		/// ArrayCopyHelper.T() the worker thread and saves the old one on the stack.
		/// </summary>
		internal void AttachCurrentThread()
		{
			if (this.useMasterThread)
			{
				this.SetThread(ArrayCopyHelper.T());
			}
		}

		internal Thread GetThread()
		{
			return this.WorkerThread;
		}

		/// <summary>
		/// Pushes the previous thread only on a real change, so setting the same thread twice
		/// leaves one stack entry for PopThread to undo; the pushed value may be null.
		/// </summary>
		internal void SetThread(Thread thread)
		{
			if (this.WorkerThread != thread)
			{
				this.threadStack.Push(this.WorkerThread);
				this.WorkerThread = thread;
			}
		}

		/// <summary>
		/// Restores the most recently saved thread and removes it from the stack; with an empty
		/// stack the worker thread becomes null.
		/// </summary>
		internal void PopThread()
		{
			if (this.threadStack.GetCount() > 0)
			{
				this.WorkerThread = (Thread)this.threadStack.GetAt(this.threadStack.GetCount() - 1);
				this.threadStack.DeleteAt(this.threadStack.GetCount() - 1);
				return;
			}
			this.WorkerThread = null;
		}

		public string GetThreadCulture()
		{
			return this.settings.Comment;
		}

		public void SetThreadCulture(string value)
		{
			this.settings.Comment = value;
		}

		public string GetThreadUICulture()
		{
			return this.settings.Name;
		}

		public void SetThreadUICulture(string value)
		{
			this.settings.Name = value;
		}

		/// <summary>
		/// Each recognised option name has two paths. When option.a() is true, the current value is
		/// returned as a string; otherwise the value from option.U() or option.w() is stored and ""
		/// is returned. Names not matched here go to base.ApplyOption.
		/// </summary>
		protected internal override string ApplyOption(ConnectionOptions7 option)
		{
			if (option.M("AbsoluteTimeout"))
			{
				if (option.a())
				{
					return "" + this.GetAbsoluteTimeout();
				}
				this.SetAbsoluteTimeout(option.U());
			}
			else
			{
				if (option.M("UseMasterThread"))
				{
					if (option.a())
					{
						return "" + this.GetUseMasterThread();
					}
					this.SetUseMasterThread(option.U());
				}
				else
				{
					if (option.M("SynchronizeEvents"))
					{
						if (option.a())
						{
							return "" + this.GetSynchronizeEvents();
						}
						this.SetSynchronizeEvents(option.U());
					}
					else
					{
						if (option.M("TimeoutInMilliseconds"))
						{
							if (option.a())
							{
								// Reports true only for the 1 setting; storing true sets 1 and
								// storing false sets 1000.
								return "" + (this.TimeoutInMilliseconds == 1);
							}
							this.TimeoutInMilliseconds = (option.U() ? 1 : 1000);
						}
						else
						{
							if (option.M("GuiAvailable"))
							{
								if (option.a())
								{
									return "" + this.IsGuiAvailable();
								}
								this.SetGuiAvailable(option.U());
							}
							else
							{
								if (option.M("RecordToFile"))
								{
									if (option.a())
									{
										return this.GetRecordFile();
									}
									this.SetRecordFile(option.w());
								}
								else
								{
									if (option.M("RecordToString"))
									{
										if (option.a())
										{
											// Returns the text recorded so far, or "" when memory
											// recording is off.
											return (this.Recorder == null) ? "" : PemEncodingHelper.DecodeDefault(this.Recorder.ToArray());
										}
										// The comparison ignores case, so On or ON also enable
										// recording; enabling again replaces the buffer and
										// discards what it held.
										if (PemEncodingHelper.EqualsIgnoreCase(option.i(), "on"))
										{
											this.Recorder = new ByteBuffer6();
										}
										else
										{
											this.Recorder = null;
										}
									}
									else
									{
										if (option.M("UseCustomAWTEventQueue"))
										{
											if (option.a())
											{
												return "" + this.GetUseCustomAwtEventQueue();
											}
											this.SetUseCustomAwtEventQueue(option.U());
										}
										else
										{
											// ThreadCulture is tested in inverted form, so its
											// handling sits after this block, while
											// ThreadUICulture returns "" inside it.
											if (!option.M("ThreadCulture"))
											{
												if (option.M("ThreadUICulture"))
												{
													if (option.a())
													{
														return this.GetThreadUICulture();
													}
													this.SetThreadUICulture(option.w());
												}
												else
												{
													return base.ApplyOption(option);
												}
												return "";
											}
											if (option.a())
											{
												return this.GetThreadCulture();
											}
											this.SetThreadCulture(option.w());
										}
									}
								}
							}
						}
					}
				}
			}
			return "";
		}

		public virtual void SetAbsoluteTimeout(bool value)
		{
			this.AbsoluteTimeout = value;
		}

		public virtual bool GetAbsoluteTimeout()
		{
			return this.AbsoluteTimeout;
		}

		public void SetRecordFile(string path)
		{
			this.recordFile = path;
		}

		public string GetRecordFile()
		{
			return this.recordFile;
		}

		/// <summary>
		/// Stores the value and calls ArrayCopyHelper.N while holding bcs, the same lock that
		/// WaitFor waits on.
		/// </summary>
		public virtual void SetAttempts(int value)
		{
			lock (this.bcs)
			{
				this.Attempts = value;
				ArrayCopyHelper.N(this.bcs);
			}
		}

		public int GetAttempts()
		{
			return this.Attempts;
		}

		/// <summary>
		/// Also refreshes LastActivityTime, so a switch between 0 and a non-zero value takes effect
		/// at once.
		/// </summary>
		public void SetTimeoutCounter(int value)
		{
			this.TimeoutCounter = value;
			this.UpdateLastActivity();
		}

		public int GetTimeoutCounter()
		{
			return this.TimeoutCounter;
		}

		public bool GetUseCustomAwtEventQueue()
		{
			return this.useCustomAwtEventQueue;
		}

		public void SetUseCustomAwtEventQueue(bool value)
		{
			this.useCustomAwtEventQueue = value;
		}

		/// <summary>
		/// Restarts the session clock and clears bcq under the bcs lock; when SynchronizeEvents is
		/// set, the worker thread is attached first.
		/// </summary>
		internal void Reset()
		{
			lock (this.bcs)
			{
				if (this.SynchronizeEvents)
				{
					this.AttachCurrentThread();
				}
				this.UpdateStartTime();
				this.bcq = null;
			}
		}

		/// <summary>
		/// Updates LastActivityTime first, then sets StartTime to Clock.F(), or to 0 when Attempts
		/// is 0, which WaitRemaining reads as having no deadline.
		/// </summary>
		internal virtual void UpdateStartTime()
		{
			this.UpdateLastActivity();
			this.StartTime = ((this.Attempts == 0) ? 0L : Clock.F());
		}

		internal virtual void UpdateLastActivity()
		{
			this.LastActivityTime = ((this.TimeoutCounter == 0) ? 0L : Clock.F());
		}

		public virtual void Interrupt()
		{
			this.ThrowInterrupted();
		}

		/// <summary>
		/// Under the bcs lock, passes an "Interrupted." MimeCodecException to c instead of throwing
		/// it directly, then calls ArrayCopyHelper.N.
		/// </summary>
		internal virtual void ThrowInterrupted()
		{
			lock (this.bcs)
			{
				this.c(new MimeCodecException(EmptyByteArrays.b, "Interrupted."));
				ArrayCopyHelper.N(this.bcs);
			}
		}

		/// <summary>
		/// Builds the assembly-qualified name of System.Web.HttpContext from version parts derived
		/// from BufferWriter.G, resolves that type and returns its static Current property; returns
		/// null when the type or the property is not found.
		/// </summary>
		private object GetHttpContext()
		{
			Version version = BufferWriter.G(905, 999);
			string typeName = ColumnLookup.a(new object[]
			{
				"System.Web.HttpContext, System.Web, Version=",
				ResponseListenerBase.s<Version>(version, 927, 'Φ'),
				".",
				Sha224Hash.Y<Version>(version, 591, 'ɲ'),
				".0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"
			}, 'Ī', 291);
			Type type = MelmeTro.BeldeVio.ReadItem.Y<string>(typeName, 95, '(');
			if (type != null)
			{
				PropertyInfo property = dbops.SQLiteDataAccess.SqliteModifier.FindPropertyByName<Type, string>(type, "Current", 38, 'V');
				if (property != null)
				{
					return property.GetValue(null, null);
				}
			}
			return null;
		}

		/// <summary>
		/// Swallows any exception from the lookup and returns null, which SetGuiAvailable treats as
		/// having no HTTP context.
		/// </summary>
		private object TryGetHttpContext()
		{
			try
			{
				return this.GetHttpContext();
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Interrupts only when the flag is true and bcr is false.
		/// </summary>
		public override void CheckInterrupt(bool interrupted)
		{
			if (interrupted && !this.bcr)
			{
				this.ThrowInterrupted();
			}
		}

		/// <summary>
		/// A true value is kept only when no HTTP context is found; with a current System.Web
		/// request present, SetGuiAvailable(true) stores false.
		/// </summary>
		public override void SetGuiAvailable(bool value)
		{
			lock (this.bcs)
			{
				this.settings.IsPresent = value;
				if (value)
				{
					this.settings.IsPresent = (this.TryGetHttpContext() == null);
				}
			}
		}

		public override bool IsGuiAvailable()
		{
			return this.settings.IsPresent;
		}

		public virtual void UpdateTimeout(int value)
		{
			this.UpdateLastActivity();
			// With AbsoluteTimeout off and a deadline active, StartTime moves to now, so activity
			// extends the deadline; with AbsoluteTimeout on, only LastActivityTime changes.
			if (!this.AbsoluteTimeout && this.StartTime != 0L)
			{
				this.UpdateStartTime();
			}
		}

		/// <summary>
		/// WaitFor caps each wait at 20, so this waits at most 20 rather than 50.
		/// </summary>
		public void WaitDefault()
		{
			this.WaitFor(50);
		}

		internal void WaitRemaining()
		{
			// The remaining time is StartTime + Attempts * TimeoutInMilliseconds - Clock.F(). For
			// example, StartTime 10000, Attempts 3 and TimeoutInMilliseconds 1000 give 500 when
			// Clock.F() is 12500. At 13200 they give -200, and WaitFor throws. With no start time
			// it waits 100.
			int timeout = (this.StartTime == 0L) ? 100 : ((int)(this.StartTime + this.Attempts * this.TimeoutInMilliseconds - Clock.F()));
			this.WaitFor(timeout);
		}

		internal virtual void WaitFor(int timeout)
		{
			object bcs;
			// Takes the same lock as the other bcs users; the finally releases it even when
			// "Timeout." is thrown.
			Monitor.Enter(bcs = this.bcs);
			try
			{
				// A negative wait means the deadline has passed, and it fails with code 201.
				if (timeout < 0)
				{
					throw new MimeCodecException(201, "Timeout.");
				}
				this.Z();
				if (this.settings.IsPresent && VTimeZone.j('ε', 'ά'))
				{
					LastQuarterRange.WaitWithMessagePump(354, 383);
				}
				if (timeout > 0)
				{
					// Each call waits at most 20, so a timeout of 500 becomes 20; a timeout of 0
					// skips this wait while Z still runs on both sides.
					ArrayCopyHelper.B(this.bcs, (timeout > 20) ? 20 : timeout);
				}
				this.Z();
			}
			finally
			{
				Monitor.Exit(bcs);
			}
		}

		/// <summary>
		/// Closes any earlier file before opening a new one; a failure to open becomes
		/// MimeCodecException 303. The in-memory Recorder is cleared whether or not a file is
		/// opened.
		/// </summary>
		internal void OpenRecordFile()
		{
			this.CloseRecordFile();
			if (ValueHelper.MeasureStringLength<string>(this.recordFile, 365, 376) > 0)
			{
				try
				{
					base.M = new FileAccessor(this.recordFile, true, FileShare.ReadWrite);
				}
				catch (IOException)
				{
					throw new MimeCodecException(303, "Error opening file to record.");
				}
			}
			if (this.Recorder != null)
			{
				this.Recorder.Clear();
			}
		}

		/// <summary>
		/// Ignores an IOException from Close and clears M in the finally, so no file is attached
		/// afterwards even if Close fails.
		/// </summary>
		internal void CloseRecordFile()
		{
			if (base.M != null)
			{
				try
				{
					try
					{
						base.M.Close();
					}
					catch (IOException)
					{
					}
				}
				finally
				{
					base.M = null;
				}
			}
		}

		/// <summary>
		/// Sends the same bytes to the file and to the memory buffer when both are on. A file-write
		/// IOException becomes MimeCodecException 304 before the buffer is updated.
		/// </summary>
		internal void WriteRecord(byte[] data)
		{
			if (base.M != null)
			{
				try
				{
					base.M.u(data);
				}
				catch (IOException)
				{
					throw new MimeCodecException(304, "Error writing recorded data to file.");
				}
			}
			if (this.Recorder != null)
			{
				this.Recorder.AppendBytes(data);
			}
		}

		internal void SendBytes(int direction, byte[] data)
		{
			this.SendRange(direction, data, 0, data.Length);
		}

		internal void SendRange(int direction, byte[] data, int offset, int count)
		{
			this.SendExpect(direction, data, offset, count, "");
		}

		/// <summary>
		/// Writes nothing unless a recording target exists and there is data or a suffix. Direction
		/// 0 writes an expect -exact command, 1 writes a send -nonewline command, and any other
		/// value writes nothing. Inside the quotes, the data range is escaped first and then the
		/// suffix.
		/// </summary>
		internal void SendExpect(int direction, byte[] data, int offset, int count, string suffix)
		{
			if ((base.M != null || this.Recorder != null) && (count > 0 || ValueHelper.MeasureStringLength<string>(suffix, 314, 303) > 0))
			{
				switch (direction)
				{
				case 0:
					this.WriteRecord(PemEncodingHelper.EncodeDefault("\r\nexpect -exact \""));
					this.EscapeAndSend(PemEncodingHelper.CopyRange(data, offset, count));
					this.EscapeAndSend(PemEncodingHelper.EncodeAsciiOrLatin(suffix));
					this.WriteRecord(PemEncodingHelper.EncodeDefault("\"\r\n"));
					break;
				case 1:
					this.WriteRecord(PemEncodingHelper.EncodeDefault("\r\nsend -nonewline \""));
					this.EscapeAndSend(PemEncodingHelper.CopyRange(data, offset, count));
					this.EscapeAndSend(PemEncodingHelper.EncodeAsciiOrLatin(suffix));
					this.WriteRecord(PemEncodingHelper.EncodeDefault("\"\r\n"));
					break;
				}
			}
		}

		/// <summary>
		/// Bytes other than CR, LF and the range from space to z are written as a backslash and the
		/// byte's three 3-bit groups, high to low; for example, 126 (~) gives 1, 7, 6. Printable
		/// backslash, $, quote and square brackets get a backslash prefix, so $ becomes \$.
		/// </summary>
		internal void EscapeAndSend(byte[] data)
		{
			// One-byte buffer reused for each byte written through unchanged.
			byte[] single = new byte[1];
			for (int index = 0; index < data.Length; index++)
			{
				char ch = (char)data[index];
				bool printable = ch == '\n' || ch == '\r' || (ch >= ' ' && ch <= 'z');
				if (!printable)
				{
					int value = data[index];
					string escaped = ColumnLookup.a(new object[]
					{
						"\\",
						value >> 6 & 7,
						value >> 3 & 7,
						value & 7
					}, 'Ë', 194);
					this.WriteRecord(PemEncodingHelper.EncodeDefault(escaped));
				}
				else
				{
					if (ch == '\\' || ch == '$' || ch == '"' || ch == '{' || ch == '}' || ch == '[' || ch == ']')
					{
						this.WriteRecord(PemEncodingHelper.EncodeDefault("\\"));
					}
					single[0] = data[index];
					this.WriteRecord(single);
				}
			}
		}
	}
}

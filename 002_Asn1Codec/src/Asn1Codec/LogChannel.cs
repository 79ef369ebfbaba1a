using System;
using System.Threading;

namespace Asn1Codec
{
	public class LogChannel
	{
		private long maxSize;
		
		private LogFlusher flusher;
		
		private Thread flushThread;
		
		public const string EventPrefix = "SINKEVENT://";
		
		/// <summary>
		/// state bundles the queue (Target), normalized key (Text), path (Label), highest requested
		/// level (Offset), reference count (Length), event-path flag (IsResolved) and sink
		/// (Source).
		/// </summary>
		private VarPAggregate.ParseState state = new VarPAggregate.ParseState();
		
		private const int MaxQueuedMessages = 25000;
		
		private const string DateFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzzz";
		
		/// <summary>
		/// Counts lines refused while the queue is full; reported as a single notice when room
		/// returns.
		/// </summary>
		private long droppedCount = 0L;
		
		private LogChannel(string key, string path)
		{
			state.Target = new ObjectStack2();
			state.Text = key;
			state.Label = path;
			state.Offset = 0;
			maxSize = 0L;
			state.Length = 0;
			flusher = null;
			flushThread = null;
			state.IsResolved = path != null && MelmeTro.unauth_rst.NormalizeName<string>(path, 494, 440).StartsWith("SINKEVENT://");
		}
		
		public void SetSink(ILogSource sink)
		{
			state.Source = sink;
		}
		
		public string GetKey()
		{
			return state.Text;
		}
		
		public string GetPath()
		{
			return state.Label;
		}
		
		public int GetLevel()
		{
			return state.Offset;
		}
		
		/// <summary>
		/// A second Acquire of the same path only raises the count and keeps the higher level:
		/// level 2 then 5 leaves Offset 5 and Length 2. Only a new channel reads maxSizeText; a
		/// null or empty resolved path returns null.
		/// </summary>
		public static LogChannel Acquire(string path, int level, string maxSizeText)
		{
			lock (channels)
			{
				LogChannel channel = null;
				string target = path;
				if ((target != null) && (target.StartsWith("SINKEVENT://") == false))
				{
					target = new FileItem(path).GetPathOrDefault();
				}
				if ((target != null) && (target.Length > 0))
				{
					string key = MelmeTro.unauth_rst.NormalizeName<string>(target, 164, 242);
					if (channels.ContainsKey(key) == true)
					{
						channel = (LogChannel)channels.Get(key);
						channel.state.Length = channel.state.Length + 1;
						if (level > channel.state.Offset)
						{
							channel.state.Offset = level;
						}
					}
					else
					{
						channel = new LogChannel(key, target);
						channel.state.Offset = level;
						channel.maxSize = StringUtil.e(maxSizeText);
						channel.state.Length = 1;
						channels.Put(key, channel);
					}
				}
				return channel;
			}
		}
		
		/// <summary>
		/// Unlike Acquire, a miss returns a new channel that is not added to the table, and no
		/// count changes.
		/// </summary>
		public static LogChannel Find(string path)
		{
			lock (channels)
			{
				LogChannel channel = null;
				string target = path;
				if ((target != null) && (target.StartsWith("SINKEVENT://") == false))
				{
					target = new FileItem(path).GetPathOrDefault();
				}
				if ((target != null) && (target.Length > 0))
				{
					string key = MelmeTro.unauth_rst.NormalizeName<string>(target, 852, 770);
					if (channels.ContainsKey(key) == true)
					{
						channel = (LogChannel)channels.Get(key);
					}
					else
					{
						channel = new LogChannel(key, target);
					}
				}
				return channel;
			}
		}
		
		public static void Release(string key)
		{
			lock (channels)
			{
				if ((StringUtil.aR(key) == false) && (channels.ContainsKey(key) == true))
				{
					LogChannel channel = (LogChannel)channels.Get(key);
					channel.state.Length = channel.state.Length - 1;
					if ((channel != null) && (channel.state.Length == 0))
					{
						channel.StopFlusher();
						channel.WaitForFlush();
						if (channels.ContainsKey(key) == true)
						{
							channels.RemoveAndReturn(key);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Spins until the flush thread ends; returns at once if no thread was started.
		/// </summary>
		public void WaitForFlush()
		{
			if (flushThread != null)
			{
				do {} while (flushThread.IsAlive == true);
			}
		}
		
		public void Log(int level, string message)
		{
			WriteEntry(level, message, null, true);
		}
		
		public void LogFormat(int level, string message, string[] args)
		{
			WriteEntry(level, message, args, true);
		}
		
		public void WriteEntry(int level, string message, string[] args, bool stamp)
		{
			if ((StringUtil.aR(state.Label) == false) && (message != null))
			{
				// Without a sink, level -1 always passes and other levels must not exceed Offset;
				// with Offset 3, level 3 is kept and 4 is skipped. A sink disables this filter.
				if ((null == state.Source) && (level != -1) && (level > state.Offset))
				{
					return;
				}
				string text = message;
				if ((args != null) && (args.Length > 0))
				{
					text = StringUtil.FM(message, args);
				}
				TextBuilder line = new TextBuilder();
				if ((stamp == true) && (null == state.Source))
				{
					DateTime now = DistinguishedNameWrapper.GetCurrentTime(836, '\u030C');
					string timestamp = CertificateStoreManager.FormatTimestamp<string>(ref now, DateFormat, 760, '\u02C8');
					// Leading CR, LF and tab characters stay ahead of the stamp, so "\nHi" at
					// level 2 becomes a newline, the timestamp, a tab, "2", a tab and "Hi".
					int index = 0;
					while (index < text.Length)
					{
						char ch = text[index];
						if ((ch != '\r') && (ch != '\n') && (ch != '\t'))
						{
							break;
						}
						line.Append(ch);
						index++;
					}
					line.Append(timestamp).Append("\t").Append((object)level).Append("\t").Append(text.Substring(index));
				}
				else
				{
					line.Append(text);
				}
				if (null != state.Source)
				{
					state.Source.Log(ValueHelper2.ConvertToString<object>(line, '\u00ED', 206), level);
				}
				if (state.IsResolved == false)
				{
					if (state.Target.GetCount() >= MaxQueuedMessages)
					{
						droppedCount++;
					}
					else
					{
						// The counter is cleared before the notice is logged through WriteEntry,
						// so that nested call cannot report it again; the notice is queued ahead
						// of the current line.
						if (droppedCount > 0L)
						{
							string notice = "Dropped " + droppedCount + " messages due to exceeding the maximum log messages size.";
							droppedCount = 0L;
							Log(level, notice);
						}
						Enqueue(line.ToString());
					}
				}
			}
		}
		
		public bool IsIdle()
		{
			lock (state.Target)
			{
				bool finished = flusher == null || flusher.IsFinished();
				return state.Target.GetCount() == 0 && finished;
			}
		}
		
		private void StopFlusher()
		{
			if (flusher != null)
			{
				lock (state.Target)
				{
					flusher.MarkFinished();
				}
			}
		}
		
		private void Enqueue(string message)
		{
			lock (state.Target)
			{
				state.Target.Add(message);
				EnsureFlusher();
				PulseAll(state.Target);
			}
		}
		
		/// <summary>
		/// Called under the queue lock; the flusher is made once per channel, and a new thread is
		/// built only when none is alive, since Run can exit after its idle timeout.
		/// </summary>
		private void EnsureFlusher()
		{
			if (flusher == null)
			{
				flusher = new LogFlusher(state.Label, maxSize, state.Target);
			}
			if ((flushThread != null) && (flushThread.IsAlive == true))
			{
				return;
			}
			flushThread = new Thread(new ThreadStart(flusher.Run));
			SignatureInfoBuilder.R<Thread>(flushThread, 515, 594);
		}
		
		private static void PulseAll(object target)
		{
			Monitor.PulseAll(target);
		}
		
		private static ObjectHashtable channels = new ObjectHashtable();
	}
}

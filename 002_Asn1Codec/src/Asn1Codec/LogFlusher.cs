/*
 * Writes queued log lines to a file on its own thread. Run opens the file for append, then
 * repeatedly takes the whole queue under its lock, writes the lines outside it and waits on the
 * queue monitor when nothing arrived; it returns once a pass has seen MarkFinished or after 2000
 * ms with no messages, closing the writer on exit. slot tracks the queue, the file size at the
 * last flush (Offset), the amount written since (Length) and the finished flag (IsEnabled).
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;

namespace Asn1Codec
{
	sealed class LogFlusher
	{
		private string path;
		
		private long maxSize;
		
		private JweWriter.HeaderSlot slot;
		
		private const int IdleTimeoutMs = 2000;
		
		private TextWriter writer = null;
		
		private const int FlushThreshold = 512000;
		
		/// <summary>
		/// Static, so file writes from every LogFlusher instance are serialized.
		/// </summary>
		private static object fileLock = new object();
		
		public LogFlusher(string path, long maxSize, ObjectStack2 queue)
		{
			this.path = path;
			this.maxSize = maxSize;
			slot.Payload = queue;
			slot.Offset = 0L;
			slot.Length = 0L;
			slot.IsEnabled = false;
		}
		
		public void Run()
		{
			slot.IsEnabled = false;
			if (StringUtil.aR(path) == true)
			{
				slot.IsEnabled = true;
			}
			else
			{
				try
				{
					try
					{
						this.OpenWriter();
						bool stopping = false;
						long deadline = CurrentMillis() + 2000L;
						while (true)
						{
							if (slot.IsEnabled == true)
							{
								stopping = true;
							}
							ObjectStack2 batch;
							lock (slot.Payload)
							{
								batch = (ObjectStack2)ElementReader.CloneList<ArrayList>(slot.Payload, 722, '\u029A');
								slot.Payload.Clear();
							}
							int count = batch.GetCount();
							if ((CurrentMillis() > deadline) && (count == 0))
							{
								break;
							}
							for (int index = 0; index < count; index++)
							{
								WriteMessage((string)batch.ReadAt(index), index == count - 1);
							}
							lock (slot.Payload)
							{
								// A MarkFinished seen at the start of a pass ends Run only after
								// that pass's batch has been written.
								if ((slot.IsEnabled == true) && (stopping == true))
								{
									return;
								}
								if (count == 0)
								{
									// Waits up to 100 ms, or until Enqueue pulses the queue.
									Wait(slot.Payload, 100);
								}
								else
								{
									deadline = CurrentMillis() + 2000L;
								}
							}
						}
					}
					catch (Exception)
					{
					}
				}
				finally
				{
					try
					{
						CloseWriter();
						slot.IsEnabled = true;
					}
					catch (Exception)
					{
					}
				}
			}
		}
		
		public void MarkFinished()
		{
			slot.IsEnabled = true;
		}
		
		public bool IsFinished()
		{
			return slot.IsEnabled;
		}
		
		private void OpenWriter()
		{
			lock (fileLock)
			{
				if (writer == null)
				{
					writer = new StreamWriter(path, true, CryptoHelper2.SelectEncoding('\u00DA', '\u00A3'));
					// Starting from the existing file size lets rotation count content written
					// before this writer opened.
					slot.Offset = new FileItem(path).Size;
					slot.Length = 0L;
				}
			}
		}
		
		private void WriteMessage(string message, bool flush)
		{
			lock (fileLock)
			{
				if ((writer != null) && (message != null))
				{
					RotateIfNeeded();
					WhoisResponseHandler.WriteLine<TextWriter, string>(writer, message, 760, 745);
					slot.Length = slot.Length + StringUtil.cJ(message).Length;
					if ((flush == true) || (slot.Length > 512000L))
					{
						ConsoleOutput.FlushAndClose<TextWriter>(writer, '\u0114', '\u0116');
						slot.Length = 0L;
						slot.Offset = new FileItem(path).Size;
					}
				}
			}
		}
		
		private void CloseWriter()
		{
			lock (fileLock)
			{
				if (writer != null)
				{
					ConsoleOutput.FlushAndClose<TextWriter>(writer, '\u03C8', '\u03CB');
				}
				slot.Offset = new FileItem(path).Size;
				slot.Length = 0L;
				writer = null;
			}
		}
		
		private void RotateIfNeeded()
		{
			if (maxSize <= 0L)
			{
				return;
			}
			// With maxSize 1,000,000, Offset 900,000 and Length 100,000 the sum reaches the limit,
			// so the writer is closed, StringUtil.w gets the path and a fresh writer opens;
			// maxSize 0 or less disables this.
			if ((slot.Length + slot.Offset >= maxSize) == true)
			{
				CloseWriter();
				StringUtil.w(path);
				this.OpenWriter();
			}
		}
		
		private static void Wait(object target, int timeout)
		{
			Monitor.Wait(target, timeout);
		}
		
		private static long CurrentMillis()
		{
			DateTime now = DistinguishedNameWrapper.GetCurrentTime(571, '\u0273');
			// 621355968000000000 is the tick count of 1970-01-01, so this yields Unix
			// milliseconds.
			return (now.Ticks - 621355968000000000L) / 10000L;
		}
	}
}

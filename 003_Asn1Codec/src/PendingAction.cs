/*
 * Holds at most one deferred callback for an FtpSession. A Queue method stores its arguments and
 * sets info.Code, and Dispatch later runs the matching session call, then passes info.Payload to
 * HashtableUtil.K. Queuing again before Dispatch replaces the earlier code, and the read, write
 * and finish actions share one channel field.
 */
namespace Asn1Codec
{
	internal sealed class PendingAction
	{
		private const int ActionNone = 0;

		private const int ActionRead = 1;

		private const int ActionSend = 2;

		private const int ActionWrite = 3;

		private const int ActionFinish = 4;

		private FtpSession session;

		private int channel;

		private string entryName;

		private long entrySize;

		private byte[] data;

		private CallbackSink.ErrorInfo info;

		internal PendingAction(FtpSession owner, object payload)
		{
			session = null;
			info.Payload = null;
			info.Code = ActionNone;
			channel = 0;
			entryName = "";
			info.Message = "";
			info.IsFatal = false;
			entrySize = 0L;
			info.Position = 0L;
			data = SessionBase.v;
			info.Source = "";
			session = owner;
			info.Payload = payload;
		}

		internal void Dispatch()
		{
			int action = info.Code;
			// The code is cleared before the callback runs, so IsIdle is already true during it
			// and a new action queued from inside the callback is not wiped afterwards.
			info.Code = ActionNone;
			switch (action)
			{
			case ActionRead:
				session.OpenMime(channel);
				break;
			case ActionSend:
				session.RaiseDirEntry(entryName, info.Message, info.IsFatal, entrySize, info.Source);
				break;
			case ActionWrite:
				session.NotifyBytes(channel, info.Position, data);
				break;
			case ActionFinish:
				session.CloseMime(channel);
				break;
			}
			// Runs even when nothing was queued.
			HashtableUtil.K(info.Payload);
		}

		internal bool IsIdle()
		{
			bool result = info.Code == ActionNone;
			return result;
		}

		internal void QueueRead(int targetChannel)
		{
			channel = targetChannel;
			info.Code = ActionRead;
		}

		internal void QueueSend(string name, string message, bool isFatal, long size, string source)
		{
			entryName = name;
			info.Message = message;
			info.IsFatal = isFatal;
			entrySize = size;
			info.Source = source;
			info.Code = ActionSend;
		}

		internal void QueueWrite(int targetChannel, long position, byte[] bytes)
		{
			channel = targetChannel;
			info.Position = position;
			data = bytes;
			info.Code = ActionWrite;
		}

		internal void QueueFinish(int targetChannel)
		{
			channel = targetChannel;
			info.Code = ActionFinish;
		}
	}
}

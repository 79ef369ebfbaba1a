/*
 * Holds one deferred callback for an FtpSession. A Queue method stores its arguments in the shared
 * RecordState and in entryText/entryTime, then sets a tag. Dispatch later calls the session method
 * that tag selects. Tag 0 marks the slot idle, and tags 1 to 4 match the StateProgress to
 * StateFinished constants.
 */
using System.Net.Sockets;



namespace Asn1Codec
{
	internal sealed class PendingCall
	{
		private FtpSession session;

		private string entryText;

		private string entryTime;

		private RecordElement.RecordState state = new RecordElement.RecordState();

		private const int StateIdle = 0,
						StateProgress = 1,
						StateDirEntry = 2,
						StateData = 3,
						StateFinished = 4;

		internal PendingCall(FtpSession owner, object signal)
		{
			session = null;
			state.Value = null;
			state.Tag = 0;
			state.Length = 0;
			entryText = "";
			state.Name = "";
			state.IsConstructed = false;
			state.Position = ((long)0);
			state.EndPosition = ((long)0);
			state.Data = SessionBase.EmptyBytes;
			entryTime = "";
			session = owner;
			state.Value = signal;
		}

		internal void Dispatch()
		{
			// The tag is read and cleared before the callback runs. IsIdle is therefore already
			// true inside the callback, and a Queue call made from it is not overwritten.
			int tag = state.Tag;
			state.Tag = 0;

			switch (tag)
			{
				case 1:
					{
						session.OnProgress(state.Length); break;
					}

				case 2:
					{
						session.AddDirEntry(entryText, state.Name, state.IsConstructed, state.Position, entryTime); break;
					}

				case 3:
					{
						session.OnDataWritten(state.Length, state.EndPosition, state.Data); break;
					}

				case 4:
					{
						session.OnFinished(state.Length); break;
					}
			}

			// This runs for every tag, including 0, after the callback returns, and passes the
			// signal object given to the constructor.
			SocketHelper.J(state.Value);
		}

		internal bool IsIdle()
		{
			return state.Tag == 0;
		}

		internal void QueueRelease(int e)
		{
			state.Length = e;
			state.Tag = 1;
		}

		internal void QueueLoad(string e, string h, bool j, long k, string l)
		{
			entryText = e;
			state.Name = h;
			state.IsConstructed = j;
			state.Position = k;
			entryTime = l;
			state.Tag = 2;
		}

		internal void QueueWrite(int e, long h, byte[] j)
		{
			state.Length = e;
			state.EndPosition = h;
			state.Data = j;
			state.Tag = 3;
		}

		internal void QueueDelete(int e)
		{
			state.Length = e;
			state.Tag = 4;
		}
	}
}

/*
 * Holds one pending operation for a TcpProxyControl connection and runs it later. Each Queue
 * method stores an operation code with its arguments and overwrites any earlier pending one.
 * Execute, while holding the connection's sync root, reads and clears the code and calls the
 * matching connection method. A code of 0 means nothing is pending, which IsIdle reports.
 */
namespace Ciphers
{
	internal sealed class OperationDispatcher
	{
		private const int OpRequest = 2;

		private const int OpWrite = 3;

		private const int OpHeaderRead = 4;

		private const int OpBodyRead = 5;

		private const int OpDispatch = 6;

		private const int OpSendData = 7;

		private const int OpDisconnect = 8;

		private Asn1Codec.TcpProxyControl connection;

		private object syncRoot;

		private int operation;

		private CodecException error;

		private object firstArgument;

		private object secondArgument;

		private string writeName;

		private string target;

		private bool[] flags;

		/// <summary>
		/// Shared by two operations: Text carries the send-data string, while Bytes and Key carry
		/// the write data.
		/// </summary>
		private SchemaDefinitions.Payload payload = new SchemaDefinitions.Payload();

		internal OperationDispatcher(Asn1Codec.TcpProxyControl e)
		{
			this.connection = e;
			this.syncRoot = e.syncRoot;
		}

		internal void QueueHeaderRead(CodecException e)
		{
			this.operation = 4;
			this.error = e;
		}

		internal void QueueSendData(string e, CodecException g)
		{
			this.operation = 7;
			this.payload.Text = e;
			this.error = g;
		}

		internal void QueueBodyRead(CodecException e)
		{
			this.operation = 5;
			this.error = e;
		}

		internal void QueueWrite(byte[] e, string g, string l, string m, bool[] p)
		{
			this.operation = 3;
			this.payload.Bytes = e;
			this.writeName = g;
			this.payload.Key = l;
			this.target = m;
			this.flags = p;
		}

		internal void QueueRequest(string e)
		{
			this.operation = 2;
			this.target = e;
		}

		internal void QueueDispatch(CodecException e, object g, object l)
		{
			this.operation = 6;
			this.error = e;
			this.firstArgument = g;
			this.secondArgument = l;
		}

		internal void QueueDisconnect(CodecException e)
		{
			this.operation = 8;
			this.error = e;
			// The dispatch arguments are cleared so references from an earlier dispatch are not
			// held while a disconnect waits.
			this.firstArgument = null;
			this.secondArgument = null;
		}

		internal void Execute()
		{
			object obj = syncRoot;
			CodecBase.EnterLock(obj, '\u025e', 593);
			try
			{
				int num = operation;
				// The code is cleared before the call, so an operation queued from inside the
				// connection method stays pending instead of being wiped. A code of zero or any
				// unlisted value runs nothing.
				operation = 0;
				switch (num)
				{
				case 2:
					connection.rb(target);
					break;
				case 3:
					connection.I(payload.Bytes, writeName, payload.Key, target, flags);
					break;
				case 6:
					connection.C(error, firstArgument, secondArgument);
					break;
				case 8:
					connection.rK(error);
					break;
				case 4:
					connection.rV(error);
					break;
				case 7:
					connection.O(payload.Text, error);
					break;
				case 5:
					connection.rs(error);
					break;
				}
				NetworkHelpers.ReleaseObject(syncRoot);
			}
			finally
			{
				DefaultCodeBuilder.ReleaseAndSignal(obj, 993, 1021);
			}
		}

		internal bool IsIdle()
		{
			bool result = operation == 0;
			return result;
		}
	}
}

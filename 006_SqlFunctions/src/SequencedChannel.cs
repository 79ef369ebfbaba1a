/*
 * Wraps a CipherSuite transport, either chosen by code or cloned from another suite, together with
 * a channel id, a closed flag and a sequence counter. The send, receive and read methods pass data
 * straight to the transport's MAC key, cipher and nonce members.
 */
using System.Data.Common;
using System.Security.Cryptography;
using System.Net.Sockets;

namespace SqlFunctions
{
	sealed class SequencedChannel
	{
		public CipherSuite transport;
		private int channelId;

		public void Open(int code)
		{
			transport = CipherSuite.GetByCode(code);
		}

		public void AttachTransport(CipherSuite suite)
		{
			transport = suite.Clone();
		}

		public int GetChannelId()
		{
			int num = this.channelId;
			return checked(num);
		}

		public void SetChannelId(int id)
		{
			this.channelId = id;
		}

		public void Reset()
		{
			this.closed = true;
			this.sequence = 0L;
		}

		public bool IsClosed()
		{
			bool result = this.closed;
			return result;
		}

		public long NextSequence()
		{
			// Returns the current value and then increments it, so the first call after Reset
			// yields 0.
			long num = this.sequence;
			this.sequence = num + 1L;
			return num;
		}

		public void Send(byte[] data)
		{
			this.transport.SetMacKey(data);
		}

		public void SendHeaderAndBody(byte[] header, byte[] body)
		{
			this.transport.InitCipher(header, body);
		}

		public void Receive(byte[] data)
		{
			this.transport.SetNonce(data);
		}

		public byte[] Read()
		{
			byte[] array = this.transport.GetNonce();
			return array;
		}

		private bool closed;
		private long sequence;
	}
}

/*
 * Relays the SocketSession callbacks to an owner object, which is stored only when the first
 * constructor argument implements IBlockWriter2. Without such an owner, each callback does
 * nothing, except StoreOutput, which still passes the data on to the base class. Construction and
 * ResetState both set the remote port to DefaultBufferSize.
 */
using System;

namespace Asn1Codec {
	internal sealed class HeaderSinkForwarder : SocketSession {
		internal const int DefaultBufferSize = 514;
		private IBlockWriter2 owner = null;
	
		public HeaderSinkForwarder (object o, object og) : base(og)
		{
			if(o is IBlockWriter2)
				owner = (IBlockWriter2) o;
			RegisterCallbacks();
		}
		
		public override void ResetState()
		{
			RegisterCallbacks();
		}

		private void RegisterCallbacks()
		{
			try
			{
				// Runs from both the constructor and ResetState; a OpmlException here is swallowed
				// so building or resetting still succeeds.
				SetRemotePort(DefaultBufferSize);
			}
			catch(OpmlException) 
			{
			}
		}

		public string GetHost()
		{
			IComparable<string> state = GetState();
			return (object)state as string;
		}

		/// <summary>
		/// SetSourcePath runs only while ReceiveAll returns an empty string. SetUserName runs on
		/// every call.
		/// </summary>
		public void AssignValue(string value)
		{
			if (ReceiveAll().Length == 0)
			{
				SetSourcePath(value);
			}
			SetUserName(value);
		}
	
		public string ReceiveAll()
		{
			IConvertible hostName = GetHostName();
			return (string)hostName;
		}
	
		public void SetSourcePath(string value)
		{
			SetText(value);  
		}

		public override void OnConnected(int errcode, string errmsg)
		{
			if(owner != null)
			{
				owner.raw_incoming_error(errcode, errmsg);
			}
		}

		/// <summary>
		/// issuerRDN is not passed on; the owner receives only host, port and subjectRDN.
		/// </summary>
		public override void OnMessageEvent(string host, int port, string subjectRDN, string issuerRDN)
		{
			if(owner != null)
			{
				owner.raw_secured(host, port, subjectRDN);
			}
		}
		public override void OnDisconnected(int length, string data)
		{
			if(owner != null)
			{
				owner.FireRawData(length, data);
			}
			
		}
		public override void OnOutputReceived(byte[] buffer, bool eol)
		{
			if(owner != null)
			{
				owner.FireOutputReceived(buffer, eol);
			}
		}
		/// <summary>
		/// The owner is notified before the base class handles the buffer, so the owner sees the
		/// data first.
		/// </summary>
		public override void StoreOutput(byte[] buffer, bool eol)
		{
			if(owner != null)
			{
				owner.FireEncryptedData(buffer, eol);
			}
			base.StoreOutput(buffer, eol);
		}
		public override void ReportMessage(int length, string data)
		{
			if(owner != null)
			{
				owner.FireEncryptedDataEnd(length, data);
			}
		}
	}
}

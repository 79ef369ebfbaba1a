/*
 * Wraps a WhoisQuery object and exposes its settings and actions as getters, setters and commands.
 * Most setters and commands catch OpmlException and rethrow it as AgentWrapperException, while the
 * plain getters let exceptions through as they are. The same client is handed to WhoisQuery, and
 * its WriteBuffer methods forward whatever reaches them to the current listener, which can be
 * replaced at any time. Every member except Dispose dereferences the whois field, so the object is
 * only usable between successful construction and Dispose.
 */
using System;

namespace Asn1Codec
{
	/// <summary>
	/// The class represents WHOIS client.
	/// </summary>
	public class WhoisClient : IRecordBuffer, System.IDisposable
	{
		/// <summary>
		/// Creates a new instance of Whois class.
		/// </summary>
		public WhoisClient() : this((WhoisListener)null)
		{

		}

		/// <summary>
		/// Created once in the constructor and cleared by Dispose; every other member assumes it is
		/// non-null.
		/// </summary>
		private WhoisQuery whois = null;
		/// <summary>
		/// May be null, and then the WriteBuffer methods drop their events.
		/// </summary>
		private WhoisListener listener = null;

		/// <summary>
		/// Initializes the WHOIS client
		/// </summary>
		/// <param name="obj">Receives the events of this client.</param>
		public WhoisClient(WhoisListener obj)
		{
			listener = obj;
			try
			{
				// The client is passed for both constructor arguments, which ties the query's
				// callbacks and buffer to this object.
				this.whois = new WhoisQuery(this, this);
				// Sets the default host, server and timeout; Connect, SetQuery and SetTimeout
				// replace these values later.
				this.whois.SetHost("whois.internic.net");
				this.whois.SetServer("");
				this.whois.SetTimeoutValue(60);
			}
			catch (OpmlException)
			{
			}
		}

		/// <summary>
		/// Disposing any unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			// Setting the field to null afterwards makes a second Dispose call do nothing.
			if (this.whois != null)
			{
				this.whois.Dispose();
				this.whois = null;
			}
		}

		public void SetListener(WhoisListener value)
		{
			listener = value;
		}

		public string ReadResponse()
		{
			return this.whois.GetSessionObject();
		}

		public void Connect(string value)
		{
			try
			{
				this.whois.SetHost(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string ReadLine()
		{
			return this.whois.IsSslEnabled();
		}

		public void ClearAuthentication()
		{
			try
			{
				this.whois.SetFirewallSettings(null);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetAuthentication()
		{
			try
			{
				this.whois.SetFirewallSettings(new FirewallSettings());
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public bool GetUseProxy()
		{
			bool result = this.whois.GetFirewallSettings().GetAutoDetect();

			return result;
		}

		public void SetUseProxy(bool value)
		{
			try
			{
				this.whois.GetFirewallSettings().SetAutoDetect(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetProxyType()
		{
			return this.whois.GetFirewallSettings().GetFirewallType();
		}

		public string GetProxyTypeName()
		{
			string result;
			try
			{
				int value = this.GetProxyType();
				// Maps the numeric type to its name, for example 2 gives "SOCKS4". This is the
				// inverse of the table in SetProxyTypeName.
				switch (value)
				{
					case 0: result = "NONE";
						break;
					case 1: result = "TUNNEL";
						break;
					case 2: result = "SOCKS4";
						break;
					case 3: result = "SOCKS5";
						break;
					default:
						// Any value outside 0 to 3 throws here, and the catch below rewraps the
						// exception as AgentWrapperException.
						throw new OpmlException("The Enum value '" + value + "' is invalid.");
				}
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
			return result;
		}

		public void SetProxyType(int value)
		{
			try
			{
				this.whois.GetFirewallSettings().SetFirewallType(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SetProxyTypeName(string value)
		{
			try
			{
				// Null is rejected with its own message before the switch, which would otherwise
				// send it to the default case.
				if (value == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}

				// The match is case-sensitive, so "socks5" falls to the default case and throws.
				// The AgentWrapperException thrown by SetProxyType is not an OpmlException, so it
				// passes through the catch below without being wrapped twice.
				switch (value)
				{
					case "NONE":
						this.SetProxyType(0);
						break;
					case "TUNNEL":
						this.SetProxyType(1);
						break;
					case "SOCKS4":
						this.SetProxyType(2);
						break;
					case "SOCKS5":
						this.SetProxyType(3);
						break;
					default:
						throw new OpmlException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetProxyHost()
		{
			return this.whois.GetFirewallSettings().GetHost();
		}

		public void SetProxyHost(string value)
		{
			try
			{
				this.whois.GetFirewallSettings().SetHost(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetProxyUser()
		{
			object result = this.whois.GetFirewallSettings().GetPassword2();

			// The as operator returns null when the stored object is not a string, instead of
			// throwing.
			return result as string;
		}

		public void SetProxyUser(string value)
		{
			try
			{
				this.whois.GetFirewallSettings().SetPassword(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetPort2()
		{
			return this.whois.GetFirewallSettings().GetRoot();
		}

		public void SetProxyPort(int value)
		{
			try
			{
				this.whois.GetFirewallSettings().SetPort(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string GetProxyPassword()
		{
			return this.whois.GetFirewallSettings().GetUser();
		}

		public void SetProxyPassword(string value)
		{
			try
			{
				this.whois.GetFirewallSettings().SetUser(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public bool IsConnected()
		{
			return this.whois.AcquireMasterThread();
		}

		public string GetRawData()
		{
			return this.whois.GetLocalHost();
		}

		public void SendQuery(string value)
		{
			try
			{
				this.whois.SetLocalHost(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string ReadAll()
		{
			return this.whois.GetError();
		}

		public void SetQuery(string value)
		{
			try
			{
				this.whois.SetServer(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetPort()
		{
			return this.whois.UpdateDeadline();
		}

		public void SetPort(int value)
		{
			try
			{
				this.whois.Open(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public int GetTimeout()
		{
			int result = ((ScriptSession)this.whois).IsRunningOnMono();

			return result;
		}

		public void SetTimeout(int value)
		{
			try
			{
				this.whois.SetTimeoutValue(value);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public string Lookup(string Query)
		{
			object result_;
			try
			{
				result_ = this.whois.QueryProperty(Query);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
			// Unlike the as in GetProxyUser, this cast throws InvalidCastException for a
			// non-string result; a null result comes back as null.
			return (string)result_;
		}

		public void Open()
		{
			try
			{
				this.whois.WaitBriefly();
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void Close()
		{
			try
			{
				this.whois.Interrupt();
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void SendCommand(string str)
		{
			try
			{
				this.whois.Lookup(str);
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		public void Reset()
		{
			try
			{
				this.whois.ResetState();
			}
			catch (OpmlException ex)
			{
				throw new AgentWrapperException(ex);
			}
		}

		/// <summary>
		/// Each WriteBuffer method forwards its arguments to one listener callback: Tag goes to
		/// OnConnected, Named to OnConnectionStatus, Key to OnDisconnected and Value to OnError.
		/// Through DefaultWhoisListener, these continue on to HandleStatus, HandleData,
		/// HandleWarning and HandleMessage.
		/// </summary>
		public virtual void WriteBufferTag(int StatusCode, string Description)
		{
			// The listener is read at call time, so a SetListener call takes effect for the next
			// event.
			if (this.listener != null)
				this.listener.OnConnected(StatusCode, Description);
		}

		public virtual void WriteBufferNamed(string Direction, int StatusCode, string Description)
		{
			if (this.listener != null)
				this.listener.OnConnectionStatus(Direction, StatusCode, Description);
		}

		public virtual void WriteBufferKey(int StatusCode, string Description)
		{
			if (this.listener != null)
				this.listener.OnDisconnected(StatusCode, Description);
		}

		public virtual void WriteBufferValue(int StatusCode, string Description)
		{
			if (this.listener != null)
				this.listener.OnError(StatusCode, Description);
		}
	}
}

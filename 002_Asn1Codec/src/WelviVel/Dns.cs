/*
 * Finds the mail servers for a domain or mail address by sending a DNS MX query over the inherited
 * transport and keeping the answer with the lowest preference. Construction and Reset clear the
 * state, set port 53 and look for a name server, first through NetworkInfo and then in registry
 * keys, except under Mono. Query builds and sends the packet, then waits on SyncRoot. The wait
 * ends when OnDataIn passes a reply with the pending id to OnResponse, when OnError clears
 * pendingId, or when the timeout runs out. Each result is also passed on to an IMxEvents owner.
 */
using System;
using Microsoft.Win32;
namespace WelviVel
{
	internal class Dns : PropertyFace
	{
		public const int BusyError = 530;

		private const int DnsPort = 53;

		private string mailServer = "";

		private string requestedName = "";

		protected internal int requestId = 1;

		private int pendingId = 0;

		private EventRelay events;

		internal int queryType;

		internal int queryClass;

		internal string lastDomain;

		internal bool waiting;

		internal Resolver resolver;

		internal bool enabled;

		public Dns(object owner, object context): base(owner, context)
		{
			lastError = "";
			events.Target = null;
			// Only an owner that implements IMxEvents gets OnResponse and OnError callbacks; any
			// other owner gets none.
			if (owner is IMxEvents)
			{
				events.Target = (IMxEvents) owner;
			}
			gsClear();
		}

		public override void Reset()
		{
			gsClear();
		}

		/// <summary>
		/// ComponentException is swallowed, so a failed lookup leaves the server unset rather than
		/// failing construction or Reset.
		/// </summary>
		private void gsClear()
		{
			mailServer = "";
			requestedName = "";
			requestId = 1;
			pendingId = 0;
			lastError = "";
			try
			{
				setPort(53);
				if (Type.GetType("Mono.Runtime") == null && !gsFindDns())
				{
					if (!gsFindDnsGivenKey("SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters"))
					{
						gsFindDnsGivenKey("System\\CurrentControlSet\\Services\\VxD\\MSTCP");
					}
				}
			}
			catch (ComponentException)
			{
			}
		}

		private bool gsFindDnsGivenKey(string key)
		{
			RegistryKey regKey = Registry.LocalMachine.OpenSubKey(key);
			if (regKey == null)
			{
				return false;
			}
			// NameServer takes precedence; DhcpNameServer is read only when NameServer is empty.
			// Only the first entry of a space- or comma-separated list is used.
			string servers = (string) regKey.GetValue("NameServer", "");
			if (servers.Length == 0)
			{
				servers = (string) regKey.GetValue("DhcpNameServer", "");
			}
			regKey.Close();
			if (servers.Length > 0)
			{
				string[] split = servers.Split(new char[] { ' ', ',' });
				setServer(split[0]);
				return true;
			}
			else
			{
				return false;
			}
		}

		private bool gsFindDns()
		{
			string server = NetworkInfo.GetDnsServer();
			if (server != null)
			{
				setServer(server);
				return true;
			}
			return false;
		}

		public void Query(string name)
		{
			lock (SyncRoot)
			{
				// An empty or null name cancels the query. It clears the result and pendingId and
				// deactivates the transport; Interrupt relies on this.
				if (name == null || name.Length == 0)
				{
					mailServer = "";
					lastError = "";
					pendingId = 0;
					try
					{
						setActive(false);
					}
					catch (ComponentException)
					{
					}
					return;
				}
				if (pendingId != 0)
				{
					throw new ComponentException(BusyError, "Busy performing current action.");
				}
				// When timeout is not positive, pendingId stays 0, so the wait loop below is
				// skipped and Query returns as soon as the packet is sent.
				if (timeout > 0)
				{
					pendingId = requestId;
				}
			}
			mailServer = "";
			lastError = "";
			requestedName = name;
			byte[] nameData = ByteUtil.GetBytes(name);
			int start = name.IndexOf('@') + 1;
			byte[] packet = new byte[13 + name.Length - start + 5];
			int pos = 0;
			packet[pos++] = (byte) (requestId >> 8);
			packet[pos++] = (byte) (requestId & 255);
			// Sets the recursion-desired flag. The next two bytes give a question count of 1, and
			// the answer, authority and additional counts are left at zero.
			packet[pos++] = 1;
			packet[pos++] = 0;
			packet[pos++] = 0;
			packet[pos++] = 1;
			packet[pos++] = 0;
			packet[pos++] = 0;
			packet[pos++] = 0;
			packet[pos++] = 0;
			packet[pos++] = 0;
			packet[pos++] = 0;
			int dot;
			do {
				dot = name.IndexOf('.', start);
				int labelLength;
				if (dot == -1)
				{
					labelLength = name.Length - start;
				}
				else
				{
					labelLength = dot - start;
				}
				packet[pos++] = (byte) labelLength;
				Array.Copy(nameData, start, packet, pos, labelLength);
				pos += labelLength;
				start = dot + 1;
			} while (dot != -1);
			packet[pos++] = 0;
			// Query type 15 (MX), class 1 (IN).
			packet[pos++] = 0;
			packet[pos++] = 15;
			packet[pos++] = 0;
			packet[pos++] = 1;
			requestId++;
			// Keeps the id within 1..32767, the range setRequestId accepts. For example, 32767
			// becomes 32768, masks to 0 and is bumped to 1.
			requestId &= 32767;
			if (requestId == 0)
			{
				requestId++;
			}
			try
			{
				long started = SystemUtil.CurrentTimeMillis();
				if (!isActive())
				{
					setActive(true);
				}
				send(packet);
				lock (SyncRoot)
				{
					while (isActive() && pendingId != 0)
					{
						// The deadline is measured from before activation and send, so time spent
						// on those counts against the timeout.
						int remaining = (int) (started + timeout * timeoutUnit - SystemUtil.CurrentTimeMillis());
						if (remaining <= 0)
						{
							throw new ComponentException(201, "Timeout.");
						}
						waitFor(remaining);
					}
				}
			}
			finally
			{
				// Clearing pendingId in finally lets the next Query run even after a timeout or
				// send failure.
				lock (SyncRoot)
				{
					pendingId = 0;
				}
			}
		}

		internal override void Interrupt()
		{
			Query(null);
		}

		public int getPort()
		{
			int port = remotePort();
			return port;
		}

		public void setPort(int port)
		{
			setRemotePort(port);
		}

		public string getServer()
		{
			return remoteHost() as string;
		}

		public void setServer(string server)
		{
			setRemoteHost(server);
		}

		public string getRequest()
		{
			return requestedName;
		}

		public bool isIdle()
		{
			bool idle = pendingId == 0;
			return idle;
		}

		public string getMailServer()
		{
			return mailServer;
		}

		public int getRequestId()
		{
			int id;
			lock (SyncRoot)
			{
				id = requestId;
			}
			return id;
		}

		public void setRequestId(int value)
		{
			lock (SyncRoot)
			{
				if (value < 1 || value > 32767)
				{
					throw new ComponentException(202, "RequestId out of range.");
				}
				requestId = value;
			}
		}

		public string getError()
		{
			return lastError;
		}

		/// <summary>
		/// Appends the dotted name at offset to name and returns the offset just past it in the
		/// original stream. For a compression pointer, the top two bits are set and the low 14 bits
		/// give the jump target. For example, a name at offset 40 that is the pointer 0xC00C reads
		/// from offset 12 and returns 42. Malformed input returns reply.Length, so callers' bounds
		/// checks stop.
		/// </summary>
		private int readName(byte[] reply, int offset, TextBuffer name)
		{
			int result;
			if (offset >= reply.Length)
			{
				result = reply.Length;
			}
			else
			{
				int end = 0;
				int jumps = 0;
				bool malformed = false;
				while (true)
				{
					if (offset >= reply.Length)
					{
						malformed = true;
						break;
					}
					if (reply[offset] == 0)
					{
						break;
					}
					if ((reply[offset] & 192) > 0)
					{
						// Counting jumps stops a pointer loop from running forever.
						if (offset + 1 >= reply.Length || ++jumps > reply.Length)
						{
							malformed = true;
							break;
						}
						if (end == 0)
						{
							end = offset + 2;
						}
						offset = ByteUtil.ReadInt(reply, offset, 2) & 16383;
					}
					else
					{
						if (offset + 1 + reply[offset] > reply.Length)
						{
							malformed = true;
							break;
						}
						if (name.Length > 0)
						{
							name.Append('.');
						}
						name.Append(ByteUtil.GetString(reply, offset + 1, reply[offset]));
						offset += reply[offset] + 1;
					}
				}
				if (malformed)
				{
					result = reply.Length;
				}
				else
				{
					result = end > 0 ? end : offset + 1;
				}
			}
			return result;
		}

		public override void OnDataIn(byte[] data, string host, int port)
		{
			TextBuffer domain = new TextBuffer();
			if (data.Length >= 12)
			{
				int id = ByteUtil.ReadInt(data, 0, 2);
				// The response code is the low four bits of byte 3.
				int code = data[3] & 15;
				int offset = 12;
				bool last = false;
				if (code != 0)
				{
					switch (code)
					{
					case 1:
						lastError = "Format error";
						break;
					case 2:
						lastError = "Server failure";
						break;
					case 3:
						lastError = "Name error";
						break;
					case 4:
						lastError = "Not implemented";
						break;
					case 5:
						lastError = "Refused";
						break;
					default:
						lastError = "Unknown Error";
						break;
					}
					readName(data, offset, domain);
					OnResponse(id, domain.Text(), "", 0, 0, code, lastError, last);
				}
				else
				{
					int questions = ByteUtil.ReadInt(data, 4, 2);
					int answers = ByteUtil.ReadInt(data, 6, 2);
					if (answers == 0)
					{
						lastError = "No mail servers were found.";
						OnResponse(id, domain.Text(), "", 0, 0, 100, lastError, last);
					}
					else
					{
						int i = 0;
						while (i < questions)
						{
							// Each question is a name followed by 2 bytes of type and 2 bytes of
							// class.
							offset = readName(data, offset, domain) + 4;
							i++;
						}
						// The lock is held through the whole answer loop. A waiting Query woken by
						// the first matching OnResponse therefore resumes only after mailServer is
						// set.
						lock (SyncRoot)
						{
							string best = "";
							bool found = false;
							// The strict less-than keeps the first record when preferences tie.
							int bestPreference = 65535;
							int n = 0;
							while (n < answers)
							{
								TextBuffer record = new TextBuffer();
								offset = readName(data, offset, record);
								if (offset + 10 > data.Length)
								{
									break;
								}
								int type = ByteUtil.ReadInt(data, offset, 2);
								offset += 2;
								int recordClass = ByteUtil.ReadInt(data, offset, 2);
								offset += 2;
								int ttl = ByteUtil.ReadInt(data, offset, 4);
								offset += 4;
								int length = ByteUtil.ReadInt(data, offset, 2);
								offset += 2;
								// MX data starts with a 2-byte preference followed by the exchange
								// name. Records of other types are skipped using their data
								// length.
								if (type == 15 && recordClass == 1 && offset + 2 <= data.Length)
								{
									int preference = ByteUtil.ReadInt(data, offset, 2);
									record = new TextBuffer();
									readName(data, offset + 2, record);
									found = true;
									if (preference < bestPreference)
									{
										bestPreference = preference;
										best = record.Text();
									}
									OnResponse(id, domain.Text(), record.Text(), preference, ttl, code, "OK", last);
								}
								offset += length;
								n++;
							}
							mailServer = best;
							if (!found)
							{
								lastError = "No mail servers were found.";
								OnResponse(id, domain.Text(), "", 0, 0, 100, lastError, last);
							}
							else
							{
								lastError = "OK";
							}
						}
					}
				}
			}
		}

		public int getErrorLevel()
		{
			int level = 0;
			return level;
		}

		public virtual void OnResponse(int id, string domain, string server, int preference, int ttl, int code, string message, bool last)
		{
			// Only the reply that matches the pending id releases Query; any other reply is only
			// forwarded.
			if (id == pendingId)
			{
				pendingId = 0;
				ThreadUtil.NotifyAll(SyncRoot);
			}
			if (events.Target != null)
			{
				events.Target.OnResponse(id, domain, server, preference, ttl, code, message, last);
			}
		}

		public override void OnError(int code, string message)
		{
			// pendingId is cleared here, so Query's wait loop ends and Query returns without an
			// exception; the message is then available from getError.
			lastError = message;
			pendingId = 0;
			// An error can come outside the receive lock (from activation), so the wake-up takes it.
			lock (SyncRoot)
			{
				ThreadUtil.NotifyAll(SyncRoot);
			}
			if (events.Target != null)
			{
				events.Target.OnError(code, message);
			}
		}
	}
}

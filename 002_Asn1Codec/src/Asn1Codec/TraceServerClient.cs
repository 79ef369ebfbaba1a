using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Asn1Codec
{
	/// <summary>
	/// Client of the trace server that replays a recorded trace. It sends the trace parameters and the
	/// trace file to the server and reads back the address on which the server replays the trace.
	/// </summary>
	internal sealed class TraceServerClient
	{
		private Socket socket;
		private string[] parameters;
		internal IPEndPoint remoteEndPoint;
		internal TraceServerClient(string host, string[] options)
		{
			object address = null;
			try
			{
				// A literal IP address is used as is; a parse failure falls back to resolving the
				// name and taking the first address.
				address = SchemaDataAccess.ParseIpAddress<string>(host, 530, 'ɰ');
			}
			catch
			{
			}
			if (address == null)
			{
				address = DecryptModeBase.GetHostAddresses<IPHostEntry>(DataFrame2.ResolveHost<string>(host, 978, 968), 917, '\u0382')[0];
			}
			this.socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream,
			ProtocolType.Tcp);
			try
			{
				// The trace server listens on port 55555.
				EndPointBinder.H<EndPoint, Socket>(this.socket, new IPEndPoint((IPAddress)address, 55555), 468, 468);
			}
			catch (Exception)
			{
				// A local trace server is started when it is not running
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(host, 234, 221), "localhost", 645, 760) || MelmeTro.unauth_rst.StringsEqual<string, string>(host, "127.0.0.1", 414, 483))
				{
					try
					{
						// The local test server is started only when the host is local and the
						// first connect failed; each path is tried in turn.
						AggregateErrorException.StartProcess<string>("TestFramework.exe", 353, 333);
					}
					catch
					{
						try
						{
							AggregateErrorException.StartProcess<string>("\\dev\\branches\\v8_beta\\TestFramework\\bin\\Debug\\TestFramework.exe", 776, 804);
						}
						catch
						{
							Process.Start("\\dev\\trunk\\TestFramework\\bin\\Debug\\TestFramework.exe");
						}
					}
					// Gives the started server a second to listen before the single retry; a
					// failed retry throws from here.
					Thread.Sleep(1000);
					this.socket.Connect(new IPEndPoint(address as IPAddress, 55555));
				}
			}
			this.parameters = options;
		}

		/// <summary>
		/// Sends the trace file to the server and reads the address to connect to
		/// </summary>
		/// <param name="trace"></param>
		internal void ReadParams(Stream trace)
		{
			try
			{
				// Trace parameters without the server address
				Object traceParams = new StringBuilder("SocketTraceParams=");
				foreach (string option in this.parameters)
				{
					// The server address is left out, since it only matters on this side.
					if (!MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(option, 858, 877), "serveraddress:", 865, 841))
					{
						((StringBuilder)traceParams).Append(option).Append(";");
					}
				}

				// Send the request header to the server
				object request = new StringBuilder();
				((StringBuilder)request).Append("SocketTraceParams: ").Append(ValueHelper2.ConvertToString<object>((StringBuilder)traceParams, 'ʐ', 691)).Append("\r\n");
				((StringBuilder)request).Append("Content-Length: ").Append(StreamHelper.x<Stream>(trace, 398, 436)).Append("\r\n").Append("\r\n");
				// The header block ends with an empty line, and Content-Length gives how many
				// trace bytes follow it.
				MelmeTro.includes.settingsResourcesForm_rst.SendBytes<Socket>(this.socket, MelmeTro.AppOps.GetAPIRequestLogs.EncodeBytes<string, Encoding>(CryptoHelper2.SelectEncoding(';', 'A'),
				ValueHelper2.ConvertToString<object>((StringBuilder)request, '\u0005', 38), 580, 588), 868, 795);
				// Send the trace file to the server
				object content = new byte[StreamHelper.x<Stream>(trace, 371, 329)];
				StreamFileHelper.ReadBlock<Stream>(trace, content as byte[], 0, (content as byte[]).Length, 982, 898);
				MelmeTro.includes.settingsResourcesForm_rst.SendBytes<Socket>(this.socket, (byte[])content, 740, 667);
				// Read the address and port on which the server replays the trace, until the result arrives
				object result = null;
				object ipAddress = null;
				int port = 0;
				byte[] buffer = new byte[4096];
				// Reads until a "result:" line arrives; address and port lines may come in the
				// same or earlier reads.
				while (result == null)
				{
					// Each read is split by itself, so a line cut across two reads is not joined.
					int received = NetworkBuffer.ReceiveBytes<Socket>(this.socket, buffer, 339, 348);
					string[] lines = SqliteAdoDialect.SplitByChars<string>(EncodingHelper.s<Encoding>(CryptoHelper2.SelectEncoding('Ğ', 'Ť'), buffer, 0, received, 296, 287), CharArrays.i<string>("\r\n", 'Ȋ', 'ɧ'), 'ʚ', 745);
					foreach (string line in lines)
					{
						object key = MelmeTro.includes.infoModal_rst.GetPathPart<string>(line, 208, 231);
						if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>((string)key, "ipaddress:", 891, 851))
						{
							ipAddress = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(SyncStatusTable.SubstringFrom<string>(line, ValueHelper.MeasureStringLength<string>("ipaddress:", 14, 27), 137, 132), 329, 'ī');
						}
						else if (((string)key).StartsWith("ipport:"))
						{
							port = Int32.Parse(line.Substring("ipport:".Length).Trim());
						}
						else if (((string)key).StartsWith("result:"))
						{
							result = line.Substring("result:".Length).Trim();
						}
					}
				}
				// Address and port on which the connection is to be made
				this.remoteEndPoint = new IPEndPoint(IPAddress.Parse(ipAddress as string), port);
			}
			finally
			{
				// The trace stream is closed even when sending or reading fails.
				if (trace != null)
				{
					try
					{
						trace.Close();
					}
					catch
					{
					}
				}
			}
		}
	}
}

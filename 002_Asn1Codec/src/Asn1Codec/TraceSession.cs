using System;
using System.IO;
using System.Security.Cryptography;

namespace Asn1Codec
{
	/// <summary>
	/// Decorates sockets so that their traffic is recorded to a trace file or replayed from one.
	/// The mode is a list of options separated by ';'. The first option is the trace file name.
	/// The other options are:
	/// 1. record - record the traffic between client and server
	/// 2. replay - play back what was recorded, without a connection to the server
	/// 3. overwrite - if the trace file exists, overwrite it
	/// 4. append - if the trace file exists, append to it
	/// 5. onefileperconnection - a new trace file for every new connection
	/// 6. dontcheckbytessent / dontchecksentbytes - do not check the bytes sent during replay
	/// 7. serveraddress:host - replay through the trace server on the given host
	/// </summary>
	internal sealed partial class TraceSession : IDisposable
	{
		/// <summary>
		/// Only declared here; no code in this class reads or writes it.
		/// </summary>
		internal int traceIndex = 0;
		// Trace file name
		internal string tracePath;
		// Trace file mode - Create, Append, Open...
		internal FileMode fileMode = FileMode.Truncate;
		// Connection counter, used when every connection has its own trace file
		internal int rotationIndex = 0;
		// Whether the bytes sent are checked during replay
		internal bool ownsStream = true;
		// Server address
		internal string serverAddress;
		/// <summary>
		/// Parsed trace information
		/// </summary>
		internal string[] configParts;

		/// <summary>
		/// Writer of the trace file when recording
		/// </summary>
		internal TraceLogWriter logWriter;
		/// <summary>
		/// Reader of the trace file when replaying
		/// </summary>
		internal TraceParser reader = null;
		/// <summary>
		/// Client of the trace server when replaying through it
		/// </summary>
		internal TraceServerClient serverClient;

		/// <summary>
		/// Parses the trace mode.
		/// </summary>
		/// <param name="mode"></param>
		internal TraceSession(string mode)
		{
			// Trace information as options separated by ;
			this.configParts = SqliteAdoDialect.SplitByChars<string>(mode, new char[] { ';' }, 'ɦ', 533);
			// The trace file name comes first
			this.tracePath = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(this.configParts[0], 369, 'Đ');
			// Iterate and set up
			foreach (string part in this.configParts)
			{
				object option = MelmeTro.includes.infoModal_rst.GetPathPart<string>(part, 731, 748);

				// Each option is reduced by GetPathPart before matching, so option names are
				// matched only in the form that call returns.
				switch (option as string)
				{
					// A non-zero rotationIndex makes WrapSocket append a counter to the file name
					// and open a fresh file for each connection.
					case "onefileperconnection":
						{
							// Number the trace files, the first connection gets 1
							this.rotationIndex = 1;
							break;
						}
					// Both spellings clear ownsStream, which is handed to MessageSocket on replay.
					case "dontcheckbytessent":
					case "dontchecksentbytes":
						{
							// Don't check the bytes sent during replay
							ownsStream = false;
							break;
						}
					// FileMode.Open is what IsReplaying and WrapSocket test for replay, so
					// "replay" wins over any write mode set by an earlier option.
					case "replay":
						{
							// Replay mode
							fileMode = FileMode.Open;
							break;
						}
					case "overwrite":
						{
							// Overwrite mode
							fileMode = FileMode.Create;
							break;
						}
					case "append":
						{
							// Append mode
							fileMode = FileMode.Append;
							break;
						}
					// FileMode.Truncate is the "nothing chosen yet" marker, so record only picks
					// CreateNew when overwrite or append has not been seen, and a later overwrite
					// or append still replaces it.
					case "record":
						{
							// Record mode
							if (fileMode == FileMode.Truncate)
							{
								// Only when neither overwrite nor append has been set
								fileMode = FileMode.CreateNew;
							}
							break;
						}
					default:
						{
							// Name value options
							if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(part, 545, 534), "serveraddress:", 859, 883))
							{
								// The value is whatever follows "serveraddress:" in the original
								// option text, normalized; a later serveraddress option replaces
								// an earlier one.
								this.serverAddress = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(SyncStatusTable.SubstringFrom<string>(part, ValueHelper.MeasureStringLength<string>("serveraddress:", 996, 1009), 757, 760), 326, 'Ĥ');
							}
							break;
						}
				}
			}

			// No tracing mode given
			if (fileMode == FileMode.Truncate)
			{
				// Truncate still means no mode was chosen; the exception leaves the constructor,
				// so the session is never usable without a mode.
				fileMode = FileMode.CreateNew;
				throw new Exception("Please specify tracing mode {overwrite, append, record, replay}");
			}
		}

		/// <summary>
		/// Wraps the socket in the decorator of the trace mode
		/// </summary>
		/// <param name="socket"></param>
		/// <returns></returns>
		internal SocketBase WrapSocket(SocketBase socket)
		{
			// Append connection count to filename?
			IComparable path = (this.rotationIndex != 0) ? ColumnVisitor.ConcatToString<object, object>(this.tracePath, this.rotationIndex++, 572, 624) : this.tracePath;
			// Replay opens the file for reading; every other mode records and opens it for writing
			// with the chosen FileMode.
			if (fileMode == FileMode.Open)
			{
				// Which decorator does one want to use?
				if (serverAddress != null)
				{
					// Replay through the trace server
					if (serverClient == null)
					{
						// One server client serves all connections; the trace file is sent to it
						// only on first use or, with one file per connection, on every connection.
						serverClient = new TraceServerClient(serverAddress, configParts);
						// Open trace file and set information
						FileStream file = new FileStream((string)path, fileMode, FileAccess.Read);
						// ReadParams closes the stream when it finishes, so the FileStream is not
						// kept.
						serverClient.ReadParams(file);
					}
					else
					{
						// Open trace file and set information
						if (this.rotationIndex != 0)
						{
							FileStream file = new FileStream((string)path, fileMode, FileAccess.Read);
							serverClient.ReadParams(file);
						}
					}
					// Built after ReadParams so the decorator picks up the end point the server
					// returned.
					socket = new ReplaySocket(socket, serverClient);
				}
				else
				{
					// Open trace file and set information
					if (reader == null || rotationIndex != 0)
					{
						// Without per-connection files the first reader is reused, so later
						// connections continue reading the same file.
						FileStream file = new FileStream((string)path, fileMode, FileAccess.Read);
						if (reader != null)
						{
							// The previous connection's file is closed before the reader is
							// replaced.
							reader.CloseStream();
						}
						reader = new TraceChunkReader(file);
					}
					socket = new MessageSocket((TraceChunkReader)reader, ownsStream);
				}
			}
			else
			{
				// Open trace file and set information
				if (logWriter == null || rotationIndex != 0)
				{
					// With CreateNew this throws when the file exists, which is what keeps plain
					// record from overwriting a trace.
					FileStream file = new FileStream((string)path, fileMode, FileAccess.Write);
					if (logWriter != null)
					{
						// The previous connection's file is closed before the writer is replaced.
						logWriter.CloseStream();
					}
					logWriter = new TraceLogWriter(file);
				}
				socket = new LoggingSocket(socket, logWriter);
			}
			return socket;
		}
#region IDisposable Interface
		/// <summary>
		/// Closes whichever of writer and reader exists; the empty catches cover the one that is
		/// null, since only one mode is used per session.
		/// </summary>
		public void Dispose()
		{
			// Close trace file
			try
			{
				logWriter.CloseStream();
			}
			catch
			{
			}

			try
			{
				reader.CloseStream();
			}
			catch
			{
			}
		}
#endregion
#region Internal functions

		// Whether the session replays a recorded trace
		internal bool IsReplaying()
		{
			return this.fileMode == FileMode.Open;
		}

#endregion
	}
}

/*
 * StreamParser cuts an incoming XML stream into text pieces for its owning connection. Each
 * character passed to WriteRaw is buffered and then fed to the base parser. The element callbacks
 * track nesting depth and hand the buffered text to the connection at three points: when the
 * stream root opens, when each top-level child closes, and when the root closes. FileTransfer
 * pairs a source stream with a destination stream and counts the bytes moved. ConnectionSettings
 * and NamedValue2 are cloneable value holders.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Asn1Codec
{

	internal sealed class StreamParser : XmlParser
	{
		private const string StreamsNamespace = "http://etherx.jabber.org/streams";

		private XmppConnection connection;

		/// <summary>
		/// Count of open elements: 0 before the root opens, 1 directly inside the stream root, and
		/// higher inside a child element.
		/// </summary>
		private int depth;

		/// <summary>
		/// Payload collects the raw text since the last hand-off; it stays null when there is no
		/// owner.
		/// </summary>
		private CookiesObject.CookieWrapperState state;

		public StreamParser(XmppConnection owner, object context) : base(null, context)
		{
			state = new CookiesObject.CookieWrapperState();
			connection = null;
			depth = 0;
			state.Payload = null;
			SetContentCapture(false);
			connection = owner;
			// Connection and Payload are both set only when an owner is given, so the handlers can
			// call TakeBufferedText whenever connection is non-null.
			bool noOwner = owner == null;
			if (!noOwner)
			{
				state.Payload = new TextBuilder2();
			}
		}

		public void WriteRaw(string text)
		{
			bool hasText = text != null && text.Length != 0;
			if (hasText)
			{
				// Each character goes into the buffer before the parser sees it, so when a
				// callback fires, the buffer already ends with the character that triggered it.
				// Pending errors are checked after every character rather than once per call.
				for (int index = 0; index < text.Length; index++)
				{
					char current = text[index];
					if (state.Payload != null)
					{
						state.Payload.Append(current);
					}
					AppendName(text.Substring(index, 1));
					((TextProcessorBase)this).ThrowPendingErrors();
				}
			}
		}

		/// <summary>
		/// Clears the depth and the buffer so that a fresh stream can be parsed from the start.
		/// </summary>
		public void CloseDocument()
		{
			depth = 0;
			if (state.Payload != null)
			{
				state.Payload.SetLength(0);
			}
			ResetDocument();
		}

		private string TakeBufferedText()
		{
			string text = state.Payload.ToText();
			state.Payload.SetLength(0);
			return text;
		}

		public override void HandleStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			if (connection != null)
			{
				if (depth == 0)
				{
					// An unexpected root records error 603, but the stream-opened hand-off and the
					// depth increment still run.
					bool isStream = localName.Equals("stream") && namespaceUri.Equals(StreamsNamespace);
					if (!isStream)
					{
						string message = "XML data is invalid: expected \"stream\" open tag but found \"" + localName + "\".";
						SetError(new OpmlException(603, message));
					}
					connection.HandleStreamOpened(TakeBufferedText());
				}
				depth++;
			}
		}

		public override void HandleEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			if (connection != null)
			{
				// Example: for <stream><message><body>x</body></message>, closing body leaves
				// depth 2 and nothing is handed off. Closing message leaves depth 1 and hands off
				// everything buffered since the root opened, which is the whole message element.
				depth--;
				if (depth != 0)
				{
					if (depth == 1)
					{
						connection.HandleIncomingElement(TakeBufferedText());
					}
				}
				else
				{
					bool isStream = localName.Equals("stream") && namespaceUri.Equals(StreamsNamespace);
					if (!isStream)
					{
						string message = "XML data is invalid: expected \"stream\" close tag but found \"" + localName + "\".";
						SetError(new OpmlException(603, message));
					}
					connection.HandleStreamClosed(TakeBufferedText());
				}
			}
		}

		internal sealed class ParseState
		{
			internal int Level;

			internal int Height;

			internal long Position;

			internal long Length;

			internal int Depth;

			internal int Attempts;

			internal short Flags;

			internal short Mask;

			internal int Mode;

			internal short[] Keys;

			internal short[] Values;

			internal int Index;

			internal long Total;
		}
	}

	/// <summary>
	/// Tracks one transfer. Attach sets the source and FileName, and OpenTarget then uses FileName
	/// to create the destination file, so Attach normally comes first.
	/// </summary>
	internal sealed class FileTransfer : ProgressCounter
	{
		internal string Label = "";

		internal string MimeType = "";

		internal StreamAdapter Output = null;

		internal bool CreatedFile = false;

		internal StreamAdapter Input = null;

		internal bool IsLocalFile = false;

		internal long BytesTransferred = 0L;

		internal string FileName = "";

		internal string Timestamp = "";

		internal int RetryCount = 0;

		internal int BufferSize = 0;

		internal bool Closed = false;

		internal FileTransfer(int bufferSize)
		{
			BufferSize = bufferSize;
		}

		/// <summary>
		/// A caller-supplied stream takes priority. Otherwise, with directory "out" and FileName
		/// "a.bin", the code writes to "out/a.bin". If the directory or FileName is empty, Output
		/// is left unchanged.
		/// </summary>
		public void OpenTarget(string directory, StreamAdapter stream, bool overwrite)
		{
			if (stream != null)
			{
				CreatedFile = false;
				Output = stream;
			}
			else
			{
				bool canOpen = directory != null && directory.Length > 0 && FileName != null && FileName.Length > 0;
				if (canOpen)
				{
					CreatedFile = true;
					if (!directory.EndsWith("/"))
					{
						directory = directory + "/";
					}
					bool mayWrite = overwrite || !new FileNode(directory + FileName).IsAccessible();
					if (!mayWrite)
					{
						// Raised only when overwrite is false and the target path is already
						// accessible.
						throw new OpmlException(613, "LocalFile exists and Overwrite is set to False.");
					}
					try
					{
						Output = (StreamAdapter)(Stream)new ByteTable(new FileOutputStream(directory + FileName));
					}
					catch (IOException error)
					{
						throw new OpmlException(error);
					}
				}
			}
		}

		/// <summary>
		/// A given stream takes priority over the path, and an empty name becomes "unnamedfile". In
		/// either case the progress total is then set from the length of the input.
		/// </summary>
		public void Attach(string path, StreamAdapter stream, string name)
		{
			if (stream != null)
			{
				IsLocalFile = false;
				Input = stream;
				bool noName = name == null || name.Length <= 0;
				if (!noName)
				{
					FileName = name;
				}
				else
				{
					FileName = "unnamedfile";
				}
			}
			else
			{
				bool hasPath = path != null && path.Length > 0;
				if (hasPath)
				{
					IsLocalFile = true;
					Input = (StreamAdapter)(Stream)new ChunkedStream(new FileStreamReader(path));
					FileInfo info = new FileInfo(path);
					FileName = info.Name;
					Timestamp = DateValue.FormatDate(FileTimeReader.GetLastWriteTime<FileSystemInfo>(info, 'Ȉ', 558), "yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'");
				}
			}
			if (Input != null)
			{
				SetTotal(Input.ReadLength());
			}
		}

		/// <summary>
		/// Bytes are counted even when no Output is open.
		/// </summary>
		public void Write(byte[] data)
		{
			bool hasData = data != null && data.Length > 0;
			if (hasData)
			{
				BytesTransferred += data.Length;
				if (Output != null)
				{
					Output.WriteBytes(data);
				}
			}
		}

		/// <summary>
		/// Requires Input to be set. A count of zero or less, such as at end of stream, is not
		/// added.
		/// </summary>
		public int Read(byte[] buffer)
		{
			int count = Input.Read(buffer);
			if (count > 0)
			{
				BytesTransferred += count;
			}
			return count;
		}

		public void CloseStreams(bool force)
		{
			// Streams this object opened itself are closed. Caller-supplied streams are closed
			// only when force is true.
			bool skipOutput = Output == null || !CreatedFile && !force;
			if (!skipOutput)
			{
				Output.Close();
			}
			bool skipInput = Input == null || !IsLocalFile && !force;
			if (!skipInput)
			{
				Input.Close();
			}
		}

		/// <summary>
		/// Only IOException is swallowed; any other exception still propagates.
		/// </summary>
		public void SafeClose(bool force)
		{
			try
			{
				CloseStreams(force);
			}
			catch (IOException)
			{
			}
		}

		/// <summary>
		/// Returns the base class percentage for BytesTransferred and changes no field.
		/// </summary>
		public int Reset()
		{
			return base.ComputePercent(BytesTransferred);
		}
	}

	internal sealed class ConnectionSettings : KeyBase
	{
		internal ResourceAddress Address = null;

		internal string Label = "";

		internal string Identifier = "";

		internal int Ordinal = 0;

		internal string Token = "";

		internal string Text = "";

		internal int Priority = 0;

		internal string StatusText = "Available.";

		internal XmppConnection Owner = null;

		public ConnectionSettings(string token, string address, string identifier, string label, int ordinal)
		{
			Token = token;
			Address = new ResourceAddress(address);
			Identifier = identifier;
			Label = label;
			Ordinal = ordinal;
		}

		public ConnectionSettings(XmppConnection owner)
		{
			Token = "";
			Address = null;
			Identifier = "";
			Label = "";
			Ordinal = 0;
			Owner = owner;
		}

		public ConnectionSettings() : this(null)
		{
		}

		/// <summary>
		/// Equality rests only on Address, and a settings object can also be compared with a bare
		/// ResourceAddress. GetHashCode hashes the same Address, which keeps it consistent with
		/// Equals.
		/// </summary>
		public override bool Equals(object other)
		{
			bool equal;
			if (other is ConnectionSettings)
			{
				equal = MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(Address, ((ConnectionSettings)other).Address, 404, 491);
			}
			else if (other is ResourceAddress)
			{
				equal = MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(Address, other, 906, 1013);
			}
			else
			{
				equal = false;
			}
			return equal;
		}

		public override int GetHashCode()
		{
			return Address == null ? 0 : Address.GetHashCode();
		}

		public string GetText7()
		{
			return Text;
		}

		public string GetToken()
		{
			return Token;
		}

		/// <summary>
		/// Throws if Address is null, as it is after either owner-based constructor.
		/// </summary>
		public string GetAddressText()
		{
			return Address.FullAddress;
		}

		public string GetIdentifier()
		{
			return Identifier;
		}

		public string GetDivFlag()
		{
			return Label;
		}

		public int GetOrdinal()
		{
			return Ordinal;
		}

		/// <summary>
		/// Changing the token pushes this entry to the owner, while SetIdentifier does not.
		/// </summary>
		public void SetToken(string token)
		{
			Token = token;
			if (Owner != null)
			{
				Owner.PushRosterItem(this);
			}
		}

		public void SetIdentifier(string identifier)
		{
			Identifier = identifier;
		}

		/// <summary>
		/// MemberwiseClone is shallow, so a clone shares its Address and Owner with the original.
		/// </summary>
		public override object Clone()
		{
			return this.MemberwiseClone();
		}

		/// <summary>
		/// Rolls back the given transaction; key1 and key2 are not read.
		/// </summary>
		internal static void RollbackTransaction<T0>(T0 transaction, short key1, short key2) where T0 : DbTransaction
		{
			transaction.Rollback();
		}
	}

	internal sealed class NamedValue2 : KeyBase
	{
		internal string Key;

		internal string Value;

		public NamedValue2() : this("", "")
		{
		}

		public NamedValue2(string key, string value)
		{
			Key = key;
			Value = value;
		}

		public string GetKey()
		{
			return Key;
		}

		public string ContributorUri()
		{
			return Value;
		}

		public void SetKey(string key)
		{
			Key = key;
		}

		public void SetValue(string value)
		{
			Value = value;
		}

		/// <summary>
		/// Both fields are immutable strings, so setters on the clone never affect the original.
		/// </summary>
		public override object Clone()
		{
			return this.MemberwiseClone();
		}
	}
}

/*
 * Keeps one entry's name, path, namespace and integer position. Each string sits in its own
 * ByteBuffer3, and the path sits in the Session buffer of a HelpPageState. Values enter through
 * the constructors and setters and leave through the getters. Clone rebuilds an entry from the
 * current values.
 */
namespace Asn1Codec
{
	internal sealed class EncryptionEntry : System.ICloneable
	{
		private int position;
		private ByteBuffer3 name;
		private ByteBuffer3 namespaceUri;
		private MelmeTro.help.odata.pg_op_dblistsps_rst.HelpPageState pathState;

		/// <summary>
		/// The namespace buffer is created but nothing is passed to it, unlike in the four-argument
		/// overload.
		/// </summary>
		public EncryptionEntry(string entryName, string path, int entryPosition)
		{
			pathState = new MelmeTro.help.odata.pg_op_dblistsps_rst.HelpPageState();
			pathState.Session = new ByteBuffer3();
			name = new ByteBuffer3();
			namespaceUri = new ByteBuffer3();
			position = entryPosition;
			pathState.Session.x(path);
			name.x(entryName);
		}

		public EncryptionEntry(string entryName, string path, int entryPosition, string entryNamespace)
		{
			pathState = new MelmeTro.help.odata.pg_op_dblistsps_rst.HelpPageState();
			pathState.Session = new ByteBuffer3();
			name = new ByteBuffer3();
			namespaceUri = new ByteBuffer3();
			position = entryPosition;
			pathState.Session.x(path);
			name.x(entryName);
			namespaceUri.x(entryNamespace);
		}

		public EncryptionEntry()
		{
			pathState = new MelmeTro.help.odata.pg_op_dblistsps_rst.HelpPageState();
			pathState.Session = new ByteBuffer3();
			name = new ByteBuffer3();
			namespaceUri = new ByteBuffer3();
			// The parameterless form takes its starting values from Reset: position 0 and path
			// "/".
			Reset();
		}

		public void Reset()
		{
			position = 0;
			pathState.Session.x("/");
			name.l();
			namespaceUri.l();
		}

		public int GetPosition()
		{
			return position;
		}

		public string GetPath()
		{
			return pathState.Session.o();
		}

		public void SetPosition(int value)
		{
			position = value;
		}

		public void SetPath(string value)
		{
			pathState.Session.x(value);
		}

		public string GetName()
		{
			return name.o();
		}

		public void SetName(string value)
		{
			name.x(value);
		}

		public string GetNamespace()
		{
			return namespaceUri.o();
		}

		public void SetNamespace(string value)
		{
			namespaceUri.x(value);
		}

		public object Clone()
		{
			// Goes through the four-argument constructor, so the clone gets new buffers and a new
			// HelpPageState instead of sharing this entry's.
			return new EncryptionEntry(name.o(), pathState.Session.o(), position, namespaceUri.o());
		}
	}
}

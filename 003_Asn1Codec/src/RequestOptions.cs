using System;
using System.Text;
using System.Windows.Forms;

namespace Asn1Codec
{
	/// <summary>
	/// Listed file or request entry built on the connection record; several values are stored in
	/// inherited fields under other names.
	/// </summary>
	internal sealed class RequestOptions : ConnectionBase
	{
		private string name;

		private string path;

		private long offset;

		private string url;

		private ControlIndexValue.RecordInfo record;

		public RequestOptions(long timestamp, string name, string title, string dnTag, string path, string owner, long size, long offset, string url)
			: base()
		{
			this.record = new ControlIndexValue.RecordInfo();
			this.record.Sequence = timestamp;
			this.name = name;
			// The title is kept in Host, so GetTitle reads Host.
			this.Host = title;
			this.record.Label = dnTag as string;
			this.path = path;
			this.Owner = owner;
			// The size is kept in the inherited Timestamp field, while the timestamp argument goes
			// to record.Sequence.
			this.Timestamp = size;
			this.offset = offset;
			this.url = url;
			return;
		}

		/// <summary>
		/// Every text value starts as an empty string and every number as zero, so getters never
		/// return null for a default entry.
		/// </summary>
		public RequestOptions()
			: base()
		{
			this.record = new ControlIndexValue.RecordInfo();
			this.record.Sequence = 0L;
			this.name = "";
			this.Host = "";
			this.record.Label = "" as string;
			this.path = "";
			this.Owner = "";
			this.Timestamp = 0L;
			this.offset = 0L;
			this.url = "";
			return;
		}

		public long GetTimestamp()
		{
			long value;
			value = this.record.Sequence;
			return value;
		}

		public string GetName()
		{
			return (string)this.name;
		}

		public string GetTitle()
		{
			return this.Host as string;
		}

		public string GetDnTag()
		{
			return (string)this.record.Label;
		}

		public string GetPath()
		{
			return this.path as string;
		}

		public string GetOwner()
		{
			return (string)this.Owner;
		}

		public long GetSize()
		{
			long value;
			value = this.Timestamp;
			return value;
		}

		public long GetOffset()
		{
			long value;
			value = this.offset;
			return value;
		}

		public string GetUrl()
		{
			return (string)this.url;
		}

		/// <summary>
		/// Shallow copy; record is shared with the original, so changing it through one changes
		/// both.
		/// </summary>
		public override object Clone()
		{
			return this.MemberwiseClone();
		}

		/// <summary>
		/// Returns -1 when value is absent; text and value must be strings or the casts throw.
		/// </summary>
		internal static int FindIndex<T0, T1>(T1 text, T0 value, int startIndex, char seed, char check) where T0 : class where T1 : class
		{
			return ((string)(object)text).IndexOf((string)(object)value, startIndex);
		}

		internal static DialogResult ShowModal<T0, T1>(T0 form, T1 owner, int seed, int check) where T0 : Form where T1 : IWin32Window
		{
			return form.ShowDialog(owner);
		}

		/// <summary>
		/// Gives the worst-case byte count for count characters, for sizing buffers.
		/// </summary>
		internal static int GetByteLimit<T0>(T0 encoding, int count, short seed, short check) where T0 : Encoding
		{
			return encoding.GetMaxByteCount(count);
		}
	}
}

namespace Asn1Codec
{
	/// <summary>The output settings of a request, as its @ switches set them.</summary>
	internal sealed class SessionOptions
	{
		/// <summary>The output format: console, html, json, rss, atom, csv, infocon, ...</summary>
		public string o = null;

		/// <summary>@ctable: the console writes a table.</summary>
		public bool TableFormat = false;

		/// <summary>@csize: the width of a table column.</summary>
		public string ColumnWidth = null;

		/// <summary>Writers get a copy of each pushed item.</summary>
		public bool CopyOutput = false;

		/// <summary>Each item is projected into a new element before it is written.</summary>
		public bool t = false;

		/// <summary>The key of the connector catalog cache.</summary>
		public string K = null;

		public string Connection
		{
			get { return K; }
			set { K = value; }
		}

		public static SessionOptions Clone(SessionOptions options)
		{
			return (SessionOptions)options.MemberwiseClone();
		}
	}
}

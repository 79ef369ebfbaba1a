namespace Asn1Codec
{
	/// <summary>The output settings of a request, as its @ switches and its host set them.</summary>
	internal sealed partial class SessionOptions
	{
		/// <summary>The output format: console, html, json, jsonp, rss, atom, csv, infocon, ...</summary>
		public string o = null;

		/// <summary>"info" when the request asks for the operation's info instead of running it.</summary>
		public string Format = null;

		/// <summary>@jsonp: the name of the callback the JSON is wrapped in.</summary>
		public string c = null;

		/// <summary>@ctable: the console writes a table.</summary>
		public bool TableFormat = false;

		/// <summary>@csize: the width of a table column.</summary>
		public string ColumnWidth = null;

		/// <summary>Writers get a copy of each pushed item.</summary>
		public bool CopyOutput = false;

		/// <summary>Each item is projected into a new element before it is written.</summary>
		public bool t = false;

		/// <summary>Writers give each item an id of its own.</summary>
		public bool GenerateItemIds = false;

		/// <summary>The infos of the operations run, by name.</summary>
		public ObjectHashtable Operations = new ObjectHashtable();

		/// <summary>The format keywords in force, innermost first.</summary>
		public ObjectStack2 Formats = new ObjectStack2();

		/// <summary>The pages being run, the root keyword of the innermost on top; its depth bounds page recursion.</summary>
		public TypedStack2<object> V = new TypedStack2<object>();
		/// <summary>The type names of the request resolve through it (imports, then the host's assemblies).</summary>
		public ProxySettings T = null;

		/// <summary>The key of the connector catalog cache.</summary>
		public string K = null;

		public string Connection
		{
			get { return K; }
			set { K = value; }
		}

		/// <summary>The application folder "~" stands for when no web request maps it.</summary>
		public string Audience = null;

		public string ConfigPath
		{
			get { return Audience; }
			set { Audience = value; }
		}
		public string SettingsPath = null;
		public string SerialNumber = null;
		public string QueryString = null;
		public bool MapUploadValues = false;

		public string ProxyServer = null;
		public string ProxyPort = null;
		public string ProxyUser = null;
		public string ProxyPassword = null;
		public string ProxySsl = null;
		public string ProxyMode = null;
		public string ProxyAuto = null;

		public static SessionOptions Clone(SessionOptions options)
		{
			return (SessionOptions)options.MemberwiseClone();
		}
	}
}

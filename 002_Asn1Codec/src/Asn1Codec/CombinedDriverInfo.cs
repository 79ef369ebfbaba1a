using System;

namespace Asn1Codec
{
	/// <summary>
	/// Picks one of several DriverInfo objects by connection type (the Oracle SID and Service Name
	/// forms); every call is forwarded to the picked one, so the combined driver loads no
	/// properties itself.
	/// </summary>
	internal class CombinedDriverInfo : DriverInfo
	{
		private const string ConnectionTypeKey = "connectionstringtype";
		private TypedHashtable<string, DriverInfo> drivers = new TypedHashtable<string, DriverInfo>();
		private string[] connectionTypes;

		public CombinedDriverInfo(string name, int type, string driverClass, string[] types, DriverInfo[] infos) : base(name, type, driverClass)
		{
			if (types == null || infos == null || types.Length == 0 || types.Length != infos.Length)
			{
				throw new MelmeTro.MIRORELException("DriverInfoSet", "Initialize DriverInfoSet failed, please check the input types and infos.");
			}
			// Each type is stored under its given spelling and under its key form, so lookups
			// match either; types[0] is the default wherever a type is empty or not found.
			for (int i = 0; i < types.Length; i++)
			{
				drivers.Put(types[i], infos[i]);
				drivers.Put(StringUtil.ToKeyName(types[i]), infos[i]);
			}
			connectionTypes = types;
		}

		private DriverInfo GetDriver(string connectionType)
		{
			connectionType = StringUtil.rj(connectionType, connectionTypes[0]);
			if (!drivers.ContainsKey(connectionType))
			{
				connectionType = StringUtil.ToKeyName(connectionType);
				if (!drivers.ContainsKey(connectionType))
				{
					connectionType = connectionTypes[0];
				}
			}
			return drivers.Get2(connectionType);
		}

		/// <summary>
		/// The Oracle URL shape tells the type: "@//" in a JDBC URL or a SERVICE_NAME clause in an
		/// ADO.NET string means Service Name, anything else SID.
		/// </summary>
		private string GuessConnectionType(string url)
		{
			if (url != null && url.IndexOf(GetDriverType() == JdbcType ? "@//" : "(CONNECT_DATA=(SERVICE_NAME=", StringComparison.OrdinalIgnoreCase) > 0)
			{
				return "Service Name";
			}
			return connectionTypes[0];
		}

		public override string BuildConnectionString(TypedHashtable<string, string> properties, string strQuery, int formType, string providerName)
		{
			return GetDriver(properties == null ? null : properties.Get2(ConnectionTypeKey)).BuildConnectionString(properties, strQuery, formType, providerName);
		}

		public override TypedHashtable<string, string> ParseConnectionUrl(string url, string strQuery, int dataSourceType)
		{
			string type = GuessConnectionType(url);
			TypedHashtable<string, string> properties = GetDriver(type).ParseConnectionUrl(url, strQuery, dataSourceType);
			properties.Put(ConnectionTypeKey, type);
			return properties;
		}

		protected override void InitializeProperties()
		{
			throw new MelmeTro.MIRORELException("InitProperties", "Unsupported to load driver dynamically for CombineDriverInfo.");
		}

		protected override DriverInfo CloneDriver()
		{
			DriverInfo[] infos = new DriverInfo[connectionTypes.Length];
			for (int i = 0; i < connectionTypes.Length; i++)
			{
				infos[i] = drivers.Get2(StringUtil.ToKeyName(connectionTypes[i]));
			}
			return new CombinedDriverInfo(driverName, driverType, driverClass, connectionTypes, infos).CopyAllFrom(this);
		}
	}
}

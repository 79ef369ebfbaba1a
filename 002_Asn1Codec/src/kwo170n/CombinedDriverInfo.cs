/*
 * Presents several child DriverInfo objects as one, choosing a child by connection-string type for
 * each call. The constructor stores each child under its type name as given and under the
 * StringOps.ConvertToKey form of that name. Lookups try the exact name, then the key form, then
 * fall back to the first type, so an unknown type never throws. The type comes from an explicit
 * argument, from the parsed properties, or from guessConnectionStringType reading the connection
 * string. ParseConnectionString writes the chosen type into its result so that GetUrl can find it
 * later.
 */
namespace kwo170n
{
	using System;

	internal class CombinedDriverInfo : DriverInfo
	{
		private nn<string, DriverInfo> DriverInfoSet = new nn<string, DriverInfo>();
        protected internal string[] ConnectionStringTypes = new string[] { "" };
		protected internal ConnectionProperty ConnectionStringTypeProperty = null;

		public CombinedDriverInfo(string Version, int Type, string Driver, string[] Types, DriverInfo[] Infos) : this(Version, Type, Driver, Types, Infos, new ConnectionProperty("connectionstringtype", "Connection Type")) {}

		protected internal CombinedDriverInfo(string Version, int Type, string Driver, string[] Types, DriverInfo[] Infos, ConnectionProperty ConnectionStringTypeProperty) : base(Version, Type, Driver) 
		{
			this.ConnectionStringTypeProperty = ConnectionStringTypeProperty;
			// Both arrays must be non-null, non-empty and of equal length, or the constructor
			// throws. A repeated type name is overwritten by the later child.
			if(Types != null && Infos != null && Types.Length > 0 && Types.Length == Infos.Length)
			{
				for(int i = 0; i < Types.Length; i++)
				{
					DriverInfoSet[Types[i]] = Infos[i];
					DriverInfoSet[StringOps.ConvertToKey(Types[i])] = Infos[i];
				}
				// The caller's array is kept, not copied, and its first entry is the fallback type
				// everywhere.
				this.ConnectionStringTypes = (string[])Types;
			}
			else
				throw new ApiException("DriverInfoSet", "Initialize DriverInfoSet failed, please check the input types and infos.");
		}

		protected virtual DriverInfo getDriverInfo(string ConnectionStringType)
		{
			object temp = null;
			// Example: a null or empty type picks the first type, and a name found neither as
			// given nor in key form also ends on the first type.
			ConnectionStringType = StringOps.IfNullOrEmpty(ConnectionStringType, ConnectionStringTypes[0]);
			if(!DriverInfoSet.ContainsKey(ConnectionStringType))
			{
				ConnectionStringType = StringOps.ConvertToKey(ConnectionStringType);
				if(!DriverInfoSet.ContainsKey(ConnectionStringType))
					ConnectionStringType = ConnectionStringTypes[0];
			}
			temp = DriverInfoSet[ConnectionStringType];
			return temp as DriverInfo;
		}

		protected virtual DriverInfo getDriverInfo(nn<string, string> ConnectionProperties, string str_ConnectionString, string ConnectionStringType)
		{
			// An explicit type wins; otherwise the value stored under the type property's
			// normalized name, as ParseConnectionString writes it, decides.
			object comType = getDriverInfo(StringOps.IfNullOrEmpty(ConnectionStringType, (string)ConnectionProperties[this.ConnectionStringTypeProperty.NormalizedName]));
			return((DriverInfo)comType);
		}

		protected virtual string guessConnectionStringType(string str_ConnectionString)
		{
			// Oracle drivers get a fixed guess: JDBC looks for @//, ADO looks for
			// (CONNECT_DATA=(SERVICE_NAME=, and a match at a position above zero yields Service
			// Name, otherwise SID. These names are returned whether or not they are declared
			// types, and getDriverInfo falls back to the first type when they are not.
			if((version == (int)DataProviderType.JDBC && (Driver == @"oracle.jdbc.OracleDriver" || Driver == @"oracle.jdbc.driver.OracleDriver")) || (version == (int)DataProviderType.ADO && (Driver == "Oracle.DataAccess.Client" || Driver == "Oracle.ManagedDataAccess.Client")))
			{
				return (StringOps.Find(str_ConnectionString, version == (int)DataProviderType.JDBC ? @"@//" : "(CONNECT_DATA=(SERVICE_NAME=", StringComparison.OrdinalIgnoreCase) > 0 ? "Service Name" : "SID");
			}
			try
			{
				object temp = new ConnectionStringIterator(str_ConnectionString);
				ConnectionStringPair pair;
				while((pair = (temp as ConnectionStringIterator).Next()) != null)
				{
					// The first pair whose name normalizes to the type property's name decides. An
					// empty value means the first type, a value matching a declared type returns
					// the declared spelling, and any other value is returned as is.
					if(StringOps.Compare(ConnectionProperty.ConvertToName(pair.curName), this.ConnectionStringTypeProperty.NormalizedName) == 0)
					{
						pair.curValue = StringOps.IfNullOrEmpty(pair.curValue, ConnectionStringTypes[0]);
						foreach(object connectionStringType in ConnectionStringTypes)
							if(StringOps.Compare((string)connectionStringType, pair.curValue) == 0)
								return (string)connectionStringType;
						return pair.curValue;
					}
				}
			}
			catch(Exception)
			{}
			// Reached when no such pair exists or when parsing threw, since the catch discards the
			// error.
			return ConnectionStringTypes[0];
		}

		public override T<ConnectionProperty> ValidateConnection(string str_ConnectionString)
		{
			object connectionStringType = getDriverInfo(str_ConnectionString);
			return ((connectionStringType as DriverInfo).ValidateConnection(null));
		}

		public override string GetUrl(nn<string, string> connectionProperties, string str_ConnectionString, int numPrecision, string ConnectionStringType)
		{
			object driver = getDriverInfo(connectionProperties, str_ConnectionString, ConnectionStringType);
			// The type is resolved here, so the child receives null for it.
			return (driver as DriverInfo).GetUrl(connectionProperties, str_ConnectionString, numPrecision, null) as string;
		}

		public override nn<string, string> ParseConnectionString(string str_ConnectionString, string type, int numPrecision)
		{
			// An explicit type wins over the guess.
			if(StringOps.IsNullOrEmpty(type))
				type = guessConnectionStringType(str_ConnectionString);
			object driver = getDriverInfo(type);
			// The child parses with a null type. The chosen type, which may not be a declared
			// spelling, is then stored under both the default name and the type property's
			// normalized name for later lookups.
			object connectionProperties = (driver as DriverInfo).ParseConnectionString(str_ConnectionString, null, numPrecision);
			(connectionProperties as nn<string, string>)[DefaultConnectionStringPropertyName] = type;
			(connectionProperties as nn<string, string>)[ConnectionStringTypeProperty.NormalizedName] = type;
			return (nn<string, string>)connectionProperties;
		}

		public override void BrowseConnectionString(IOperationContext properties, string str_url, bool getDBProperties)
		{
			// The type property's names, and one connectionstringtype# entry per declared type,
			// are added before the child adds its own properties.
			properties.AddProperty("connectionstringtypeDisplayName", ConnectionStringTypeProperty.DisplayName);
			properties.AddProperty("connectionstringtypeName", ConnectionStringTypeProperty.Name);
			foreach(object connectionStringType in ConnectionStringTypes)
				properties.AddProperty("connectionstringtype#", (string)connectionStringType);
			(getDriverInfo(str_url) as DriverInfo).BrowseConnectionString(properties, null, getDBProperties);
		}

		protected override void initProperties()
		{
			// Properties come from the children, so dynamic loading is refused here.
			throw new ApiException("InitProperties", "Unsupported to load driver dynamically for CombineDriverInfo.");
		}

		protected override DriverInfo cloneDriverInfoFull()
		{
			// Children are collected in declared order through their key-form entries, which the
			// constructor always stores, and placed by reference into a new combined info. The
			// public constructor gives that info a fresh default type property rather than this
			// one's.
			object infos = new DriverInfo[ConnectionStringTypes.Length];
			for(int i = 0; i < ConnectionStringTypes.Length; i++)
				(infos as DriverInfo[])[i] =  this.DriverInfoSet[StringOps.ConvertToKey(ConnectionStringTypes[i])] as DriverInfo;
			object newDriverInfo = (new CombinedDriverInfo(this.driverPath, version, Driver, ConnectionStringTypes, (DriverInfo[])infos)).cloneDriverInfo(this);
			return (DriverInfo)newDriverInfo;
		}
	}
}

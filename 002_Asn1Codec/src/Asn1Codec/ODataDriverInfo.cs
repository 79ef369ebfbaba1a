using System;
using System.Configuration;
using System.Text;

namespace Asn1Codec
{
	/// <summary>
	/// A driver of the vendor's own data providers (JDBC URL prefix and suffix, or an ADO.NET
	/// provider class), registered with the properties it is given.
	/// </summary>
	public class ODataDriverInfo : DriverInfo
	{
		public ODataDriverInfo(string name, int type, string driverClass, string urlPrefix, string urlSuffix, TypedStack<ConnectionSettings4> properties) : base(name, type, driverClass, properties)
		{
			SetUrlPrefix(urlPrefix);
			SetUrlSuffix(urlSuffix);
		}

		public ODataDriverInfo(string name, int type, string driverClass, TypedStack<ConnectionSettings4> properties) : base(name, type, driverClass, properties)
		{
		}

		public static DriverInfo CreateDriverInfo(string name, int type, string driverClass, string urlPrefix, string urlSuffix)
		{
			return new ODataDriverInfo(name, type, driverClass, urlPrefix, urlSuffix, null);
		}

		protected override void InitializeProperties()
		{
			throw new MelmeTro.MIRORELException("InitProperties", "Unsupported to load driver dynamically for ODataDriverInfo.");
		}

		protected override DriverInfo CloneDriver()
		{
			return new ODataDriverInfo(driverName, driverType, driverClass, null, null, null).CopyAllFrom(this);
		}

		/// <summary>
		/// The OAuth clients of the drivers, keyed by driver name and the connection property values
		/// they serve: [client id, client secret].
		/// </summary>
		private static TypedHashtable<string, string[]> OAuthClients = new TypedHashtable<string, string[]>();

		/// <summary>
		/// Keeps the OAuth client of a driver for connections whose properties hold the given values.
		/// The client id and secret are read from the application's settings (appSettings, then the
		/// environment) under the names given; when neither is set nothing is kept.
		/// </summary>
		public static void SaveSettings(string driverName, string[] propertyNames, string[] propertyValues, string clientIdName, string clientSecretName)
		{
			string clientId = ReadSetting(clientIdName);
			string clientSecret = ReadSetting(clientSecretName);
			if (clientId == null && clientSecret == null)
				return;
			StringBuilder key = new StringBuilder(driverName);
			for (int i = 0; i < propertyNames.Length; i++)
				key.Append(';').Append(propertyNames[i].ToLowerInvariant()).Append('=').Append(propertyValues[i]);
			lock (OAuthClients)
			{
				OAuthClients.Put(key.ToString(), new string[] { clientId, clientSecret });
			}
		}

		internal static string ReadSetting(string name)
		{
			string value = ConfigurationManager.AppSettings[name];
			if (string.IsNullOrEmpty(value))
				value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? null : value;
		}
	}
}

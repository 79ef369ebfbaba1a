/*
 * Opens a database connection for the configured provider and builds its connection string.
 * OnOpened gets a connection and a state code from a ProviderSession, then assigns the built
 * string and opens it. The state code must be stored before the string is built, because
 * GetDataSourceUri reads it to decide whether to rewrite the data source.
 */
using System;

namespace Asn1Codec
{
	internal sealed partial class ConnectionManager : DbConnectionBase
	{
		public override DbCommandBase CreateCommand()
		{
			return new SessionHandleFactory(this);
		}

		protected string BuildConnectionString()
		{
			string rest = GetDataSourceUri();
			string poAuthUser = GetTitle();
			string pwd = GetSchemaName();

			// Credentials are appended only when GetTitle is non-empty; for example, rest "a.db",
			// user "u" and pwd "p" give "a.db;User ID=u;Password=p;".
			return string.IsNullOrEmpty(poAuthUser) ? rest : string.Concat(new string[]{rest, ";User ID=", poAuthUser, ";Password=", pwd, ";"});
		}

		public override void OnOpened()
		{
			ProviderSession poAuthUser = new ProviderSession(GetQueryText());

			innerConnection = poAuthUser.CreateConnection();
			// State 1 means the SQLite fallback connection was returned, and only that state
			// triggers the URI rewrite below.
			_providerType = poAuthUser.GetState();

			innerConnection.ConnectionString = BuildConnectionString();
			innerConnection.Open();
			this.SetNestingLevel(1);
		}

		public string GetDataSourceUri()
		{
			string faultDetails = GetDescription();
			// Unless the provider is SQLite in state 1, the description is returned unchanged.
			if (!GetQueryText().ToLower().Equals("system.data.sqlite") || _providerType != 1)
			{
				return faultDetails;
			}
			string poAuthUser = "data source=";
			int errorDetails = faultDetails.LastIndexOf(poAuthUser, StringComparison.OrdinalIgnoreCase);
			if (errorDetails >= 0)
			{
				int t = faultDetails.IndexOf(';', errorDetails);
				if (t < 0)
				{
					t = faultDetails.Length;
				}
				errorDetails = errorDetails + poAuthUser.Length;
				faultDetails = string.Concat("uri=file://", faultDetails.Substring(errorDetails, t - errorDetails));
			}
			return faultDetails;
		}

		private int _providerType = 0;
	}
}

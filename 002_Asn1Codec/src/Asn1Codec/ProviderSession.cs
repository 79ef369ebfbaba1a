/*
 * Wraps an ADO.NET provider chosen by invariant name: it resolves a DbProviderFactory, creates
 * connections and binds typed CommandParameter values to commands. SQLite is loaded by reflection
 * from its assembly rather than through DbProviderFactories. For SQLite, a failure while creating
 * a connection or parameter yields fallback objects instead of an exception. GetState reports 0
 * before CreateConnection, 2 after a successful connection and 1 after the SQLite fallback.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;

namespace Asn1Codec
{
	public partial class ProviderSession
	{
		/// <summary>
		/// Set by InitDbProvider; CreateParameter initializes it when CreateConnection has not run
		/// yet.
		/// </summary>
		private DbProviderFactory providerFactory = null;
		private string _poAuthProvider = "";
		private int _providerType = 0;

		public ProviderSession(string providerName)
		{
			_poAuthProvider = providerName;

			// create an unknown provider type.
			this._providerType = 0;
		}


		//Creates a new DbConnection instance.
		public DbConnection CreateConnection()
		{
			DbConnection conn = null;
			try
			{
				InitDbProvider();
				
				// The name is lower-cased, so any casing of the SQLite provider name matches.
				if (_poAuthProvider.ToLower().Equals("system.data.sqlite"))	//sqlite
				{
					Assembly df = Assembly.Load(ProviderConstants.SQLiteProviderName);

					System.Type rssDataSQLiteSQLiteConnection = df.GetType("System.Data.SQLite.SQLiteConnection");

					try
					{
						// Tries a constructor taking (string, bool) first, and uses the
						// parameterless constructor if that call throws.
						object[] args = new object[2] { "", true };
						conn = (DbConnection)Activator.CreateInstance(rssDataSQLiteSQLiteConnection, args);
					}
					catch (Exception)
					{
						conn = (DbConnection)Activator.CreateInstance(rssDataSQLiteSQLiteConnection);
					}
				}
				else
				{
					conn = providerFactory.CreateConnection();
				}

				if (conn == null)
				{
					throw new Exception("Unable to create connection for provider \"" + _poAuthProvider + "\".");
				}

				// update provider type.
				this._providerType = 2;
			}
			catch (Exception ex)
			{
				// Any exception in the try block leads here, including a failed assembly load or
				// factory lookup, so SQLite always falls back rather than throwing.
				if (_poAuthProvider.ToLower().Equals("system.data.sqlite"))
				{
					this._providerType = 1;
					return new ConnectionFallback();
				}
				else
				{
					throw ex;
				}
			}
			return conn;
		}

		public int GetState()
		{
			return _providerType;
		}

		public void AddParameter(IDbCommand c, CommandParameter p, int i)
		{
			if (c != null)
			{
				DbParameter param = CreateParameter(p.GetParamName());

				object obj = null;

				// GetSize selects both the DbType and the CommandParameter accessor used to
				// produce the value; a code not listed leaves the provider's default type and a
				// null value.
				switch (p.GetSize())
				{
					case 1:
						param.DbType = DbType.String;
						obj = p.AsString();
						break;
					case 2:
						param.DbType = DbType.Int32;
						obj = p.AsInt();
						break;
					case 14:
						param.DbType = DbType.Int64;
						obj = p.AsLong();
						break;
					case 3:
						param.DbType = DbType.Double;
						obj = p.AsDouble();
						break;
					case 5:
						param.DbType = DbType.DateTime;
						obj = p.AsDateTime(ProviderConstants.DateTimeFormat);

						if (obj != null && _poAuthProvider.Equals(ProviderConstants.OracleProviderName))
						{
							// For the Oracle provider, the formatted text is parsed back through
							// FlexDate into a DateTime object.
							obj = FlexDate.TryParse(Convert.ToString(obj)).ToDateTime();
						}
						break;
					case 8:
						param.DbType = DbType.Date;
						string date = p.AsDateTime(ProviderConstants.DateFormat);

						if (date != null)
						{
							obj = DateTime.Parse(date);
						}
						break;
					case 9:
						param.DbType = DbType.Time;
						obj = p.AsDateTime(ProviderConstants.TimeFormat);
						break;
					case 121: // CURSOR TYPES
						param.Size = 20000;
						param.DbType = DbType.Object;

						// Reflection sets the provider-specific property without a compile-time
						// reference, so a provider whose parameter lacks OracleDbType throws
						// instead.
						PropertyInfo value = param.GetType().GetProperty("OracleDbType");

						if (value == null)
						{
							throw new Exception("Oracle cursors are not supported.");
						}

						value.SetValue(param, 121, null);
						break;
				}

				// GetOrdinal is cast straight to ParameterDirection, so it must hold a defined
				// enum value such as 1 for Input or 2 for Output.
				param.Direction = (ParameterDirection)p.GetOrdinal();

				// Only input parameters receive the converted value; all others keep a null value
				// and are then set to DBNull.
				if (param.Direction == ParameterDirection.Input)
				{
					param.Value = obj;
				}

				if (param.Value == null)
				{
					param.Value = System.DBNull.Value;
				}
				// For output blobs and clobs, must pre-allocate buffer.
				if (p.GetSize() != 121 && p.GetDirection() > 0)
				{
					// A positive GetDirection value is used as the parameter size; 121 is excluded
					// because that case already set a size of 20000.
					param.Size = p.GetDirection();
				}
				c.Parameters.Add(param);
			}
		}

		private void InitDbProvider()
		{
			if (_poAuthProvider.ToLower().Equals("system.data.sqlite"))
			{
				Assembly df = Assembly.Load(ProviderConstants.SQLiteProviderName);

				System.Type rsDaSQLiteSQLiteFactory = df.GetType("System.Data.SQLite.SQLiteFactory");

				providerFactory = (DbProviderFactory)Activator.CreateInstance(rsDaSQLiteSQLiteFactory);
			}
			else
			{
				providerFactory = DbProviderFactories.GetFactory(_poAuthProvider);
			}

			if (providerFactory == null)
			{
				String error = "Unable to create an instance of the provider \"" + _poAuthProvider + "\".";
				throw new Exception(error);
			}

		}

		private DbParameter CreateParameter(string c)
		{
			DbParameter param = null;
			try
			{
				if (providerFactory == null)
				{
					InitDbProvider();
				}

				param = providerFactory.CreateParameter();
				param.ParameterName = c;
				return param;
			}
			catch (Exception e)
			{
				if (_poAuthProvider.ToLower().Equals("system.data.sqlite"))
				{
					param = new ParameterFallback();
					// The fallback parameter gets an "@" prefix, while factory-created parameters
					// use the name as given.
					param.ParameterName = "@" + c;
					return param;
				}
				else
				{
					throw e;
				}
			}
		}
	}
}

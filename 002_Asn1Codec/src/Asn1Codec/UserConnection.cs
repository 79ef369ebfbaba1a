/*
 * Stores per-user named connection strings in a database table and provides create, insert,
 * delete, update and lookup operations on it. An instance carries a user name, a connection name
 * and a connection string. Held alongside them are a new user name and a new connection name,
 * which only Update reads. Each static operation opens a storage session from DatabaseConnector
 * and throws a MIRORELException unless the session is a DatabaseSettingsStorage. It then runs one
 * parameterized statement and closes the session in a finally block. CreateTable supplies the
 * table the other operations work on, and WebStart calls it during startup.
 */
using EvdeFen;
using EvdeFen.Functions;
using EvdeFen.Sql;
using Asn1Codec;
using MelmeTro;
using MelmeTro.help;
using System;
using System.Collections;
namespace Asn1Codec
{
	/// <summary>
	/// Delete, Update and Find all locate rows by the pair of user name and connection name.
	/// </summary>
	public class UserConnection
	{
		private string userName;
		/// <summary>
		/// Replacement user name, read only by Update; null means the current user name is kept.
		/// </summary>
		private string newUserName;
		/// <summary>
		/// One object carries three values: First is the connection name, Second the connection
		/// string, and Label the replacement connection name.
		/// </summary>
		private ASIN.TextParts connection = new ASIN.TextParts();
		public UserConnection()
		{
		}
		public void SetUserName(string value)
		{
			this.userName = value;
		}
		public void SetConnectionName(string value)
		{
			this.connection.First = value;
		}
		public void SetConnectionString(string value)
		{
			this.connection.Second = value;
		}
		public string GetUserName()
		{	
			return this.userName;
		}
		public string GetConnectionName()
		{
			return this.connection.First;
		}
		public string GetConnectionString()
		{
            return this.connection.Second;
		}
		public string GetNewUserName()
		{
			return this.newUserName;
		}
		public string GetNewConnectionName()
		{
			return this.connection.Label;
		}
		public void SetNewUserName(string value)
		{
			this.newUserName = value;
		}
		public void SetNewConnectionName(string value)
		{
			this.connection.Label = value;
		}
		/// <summary>
		/// Creates app_user_connections only when a probe query against it throws. Any exception
		/// from the probe, not only a missing table, leads to the CREATE attempt.
		/// </summary>
		public static void CreateTable(MIRORELContext context)
		{
			object obj = DatabaseConnector.CreateStorage(context, null as string);
			try
			{
				((ApiSession)obj).Open();
				if (!(obj is DatabaseSettingsStorage))
				{
					throw new MIRORELException("CreateUserConnectionTable", "User Connection only available in DB Storage.");
				}
				// The raw connection is closed in the inner finally, before the outer finally
				// closes the session.
				DbCrudBase sN = ((DatabaseSettingsStorage)((ApiSession)obj)).GetConnection();
				// The WHERE 0=1 probe returns no rows; it only checks that the table can be
				// queried, and its reader is closed at once.
				try
				{
					(sN as DbConnection2).QueryRows("SELECT * FROM [app_user_connections] WHERE 0=1").Close();
				}
				catch (Exception ex)
				{
					// The provider supplies identifier quoting and each column's type text.
					// FormatParameter gets 250 for the two NOT NULL key columns and 2000 for
					// connectionstring.
					object warapper = DatabaseConnector.GetDbFactory((DbConnection2)sN);
					// The DDL runs with auto-commit switched off and then switched back on. If
					// ExecuteNonQuery throws, auto-commit stays off and the exception propagates
					// once the connection is closed.
					string qry = "CREATE TABLE " + ((ConnectionProvider)warapper).GetRebuildOptions().QuoteIdentifier("app_user_connections") + " (" + ((ConnectionProvider)warapper).GetRebuildOptions().QuoteIdentifier("username") + " " + ((ConnectionProvider)warapper).FormatParameter(false, 250) + " NOT NULL," + ((ConnectionProvider)warapper).GetRebuildOptions().QuoteIdentifier("connectionname") + " " + ((ConnectionProvider)warapper).FormatParameter(false, 250) + " NOT NULL," + ((ConnectionProvider)warapper).GetRebuildOptions().QuoteIdentifier("connectionstring") + " " + ((ConnectionProvider)warapper).FormatParameter(false, 2000) + ")";
					((DbConnection2)sN).SetAutoCommit(false);
					((DbConnection2)sN).ExecuteNonQuery(qry);
					((DbConnection2)sN).SetAutoCommit(true);
				}
				finally
				{
					((DbConnection2)sN).Close();
				}
			}
			finally
			{
				((ApiSession)obj).Close();

			}
		}
		/// <summary>
		/// Adds one row from the current user name, connection name and connection string; the
		/// new-value fields are ignored. The table as CreateTable defines it has no key or unique
		/// constraint.
		/// </summary>
		public static void Insert(MIRORELContext context, UserConnection userConnection)
		{
			object obj = DatabaseConnector.CreateStorage(context, DatabaseConnector.GetPortId(context));
			try
			{
				((ApiSession)obj).Open();
				if (!(obj is DatabaseSettingsStorage))
				{
					throw new MIRORELException("Create", "User Connection only available in DB Storage.");
				}
				DatabaseSettingsStorage storage = (DatabaseSettingsStorage)((ApiSession)obj);
				SqlCollection<QueryParameter> sqlCollection = new QueryParameterCollection();
				// Values are bound as named parameters, so quotes or brackets inside a connection
				// string are passed as data, not spliced into the SQL text.
				string text = "INSERT INTO [app_user_connections]([username], [connectionname], [connectionstring]) VALUES (@username, @connectionname, @connectionstring)";
				((QueryParameterCollection)sqlCollection).Add(new QueryParameter("username", userConnection.userName));
				((QueryParameterCollection)sqlCollection).Add(new QueryParameter("connectionname", userConnection.connection.First));
				((QueryParameterCollection)sqlCollection).Add(new QueryParameter("connectionstring", userConnection.connection.Second));
				storage.ExecuteUpdate(text, (QueryParameterCollection)sqlCollection);
            }
			finally
			{
				((ApiSession)obj).Close();
			}
		}
		/// <summary>
		/// Matches on user name and connection name only; the instance's connection string plays no
		/// part in the delete.
		/// </summary>
		public static void Delete(MIRORELContext context, UserConnection userConnection)
		{
			object obj = DatabaseConnector.CreateStorage(context, DatabaseConnector.GetPortId(context));
			try
			{
				((ApiSession)obj).Open();
				if (!(obj is DatabaseSettingsStorage))
				{
					throw new MIRORELException("Delete", "User Connection only available in DB Storage.");
				}
				DatabaseSettingsStorage storage = (DatabaseSettingsStorage)((ApiSession)obj);
				string text = "DELETE FROM [app_user_connections] WHERE [username]=@username AND [connectionname]=@connectionname";
				SqlCollection<QueryParameter> sqlCollection = new QueryParameterCollection();
				((QueryParameterCollection)sqlCollection).Add(new QueryParameter("username", userConnection.GetUserName()));
				((QueryParameterCollection)sqlCollection).Add(new QueryParameter("connectionname", userConnection.GetConnectionName()));
				storage.ExecuteUpdate(text, (QueryParameterCollection)sqlCollection);
			}
			finally
			{
				((ApiSession)obj).Close();
			}
		}
		private static bool IsDatabaseStorage(ApiSession obj)
		{
			return obj is DatabaseSettingsStorage;
		}
		public static void Update(MIRORELContext context, UserConnection userConnection)
		{
			// The values are held as IConvertible and IEnumerable references, which string
			// implements, and are cast back to string for the comparisons.
			IConvertible convertible = userConnection.GetUserName();
			IConvertible convertible2 = userConnection.GetNewUserName();
			IEnumerable enumerable = userConnection.GetConnectionName();
			IEnumerable enumerable2 = userConnection.GetNewConnectionName();
			// A column is renamed only when a new value is set and differs from the current one.
			// This keeps each SET clause matched to the parameters actually added.
			bool flag = convertible2 != null && !StringUtil.AreEqual((string)convertible, (string)convertible2);
			bool flag2 = enumerable2 != null && !StringUtil.AreEqual((string)enumerable, (string)enumerable2);
			object obj = DatabaseConnector.CreateStorage(context, DatabaseConnector.GetPortId(context));
			try
			{
				((ApiSession)obj).Open();
				if (!(obj is DatabaseSettingsStorage))
				{
					throw new MIRORELException("Update", "User Connection only available in DB Storage.");
				}
				DatabaseSettingsStorage storage = (DatabaseSettingsStorage)((ApiSession)obj);
				// Separator supplies the space after SET, and each later fragment ends in a space,
				// so the optional comma clauses and WHERE join without running together.
				string text = "UPDATE [app_user_connections] SET" + Separator;
				text = text + "[connectionstring]=@connectionstring ";
				if (flag)
				{
					text = text + ",[username]=@newusername ";
				}
				if (flag2)
				{
					text = text + ",[connectionname]=@newconnectionname ";
				}
				// WHERE uses the old user and connection names, so the row is found by its current
				// key even when the SET renames it.
				text = text + "WHERE [username]=@username AND [connectionname]=@connectionname";
				// Parameters are added in the same order as their placeholders appear in the
				// statement text.
				object warapper = new QueryParameterCollection();
				((QueryParameterCollection)warapper).Add(new QueryParameter("connectionstring", userConnection.GetConnectionString()));
				if (flag)
				{
					((QueryParameterCollection)warapper).Add(new QueryParameter("newusername", userConnection.GetNewUserName()));
				}
				if (flag2)
				{
					((QueryParameterCollection)warapper).Add(new QueryParameter("newconnectionname", userConnection.GetNewConnectionName()));
				}
				((QueryParameterCollection)warapper).Add(new QueryParameter("username", userConnection.GetUserName()));
				((QueryParameterCollection)warapper).Add(new QueryParameter("connectionname", userConnection.GetConnectionName()));
				storage.ExecuteUpdate(text, (QueryParameterCollection)warapper);
			}
			finally
			{
				((ApiSession)obj).Close();
			}
		}
		/// <summary>
		/// Returns a UserConnection for the first matching row. Returns null when the reader is not
		/// a DataNode or yields no row.
		/// </summary>
		public static UserConnection Find(MIRORELContext context, string userName, string connectionName)
		{
			object obj = DatabaseConnector.CreateStorage(context, DatabaseConnector.GetPortId(context));
			try
			{
				((ApiSession)obj).Open();
				if (!(obj is DatabaseSettingsStorage))
				{
					throw new MIRORELException("UserConnection", "User Connection only available in DB Storage.");
				}
				string text = "SELECT [username], [connectionname], [connectionstring] FROM [app_user_connections] WHERE [username] = @username AND [connectionname] = @connectionname";
				SqlCollection<QueryParameter> sqlCollection = new QueryParameterCollection();
				if (!StringUtil.IsNullOrEmpty(userName))
				{
					((QueryParameterCollection)sqlCollection).Add(new QueryParameter("username", userName));
				}
				if (!StringUtil.IsNullOrEmpty(connectionName))
				{
					((QueryParameterCollection)sqlCollection).Add(new QueryParameter("connectionname", connectionName));
				}
				object obj2 = ((DatabaseSettingsStorage)(obj as ApiSession)).ExecuteReader(text, (QueryParameterCollection)sqlCollection);
				if (obj2 is DataNode)
				{
					// The body returns on its first pass, so at most one row is read even if
					// several match.
					while (((DataNode)obj2).Read())
					{
						object obj3 = new UserConnection();
						// A null column leaves the matching field at its default of null.
						if (((DataNode)obj2).GetValue(0) != null)
						{
							(obj3 as UserConnection).userName = ValueHelper2.ConvertToString<object>((obj2 as DataNode).GetValue(0), '\u02D7', 756);
						}
						if (((DataNode)obj2).GetValue(1) != null)
						{
							((UserConnection)obj3).connection.First = ValueHelper2.ConvertToString<object>(((DataNode)obj2).GetValue(1), '\u02BB', 664);
						}
						if (((DataNode)obj2).GetValue(2) != null)
						{
							((UserConnection)obj3).connection.Second = ValueHelper2.ConvertToString<object>((obj2 as DataNode).GetValue(2), '\u0263', 576);
						}
						return (UserConnection)obj3;
					}
				}
			}
			catch (Exception ex)
			{
				Exception ex2 = ex;
				// Any failure, including the storage-kind check, is rethrown as a "Find"
				// MIRORELException carrying the original text.
				throw new MIRORELException("Find", MimeCodecException.GetExceptionText(ex2 as Exception));
			}
			finally
			{
				((ApiSession)obj).Close();
			}
			// Reached only when no row was returned, after the finally has already closed the
			// session.
			return null;
		}
		/// <summary>
		/// The static initializer runs before any static method executes, so Update always finds a
		/// single space here.
		/// </summary>
		private static string Separator = " ";
	}
}

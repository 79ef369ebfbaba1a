using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec
{
	internal static partial class ConnectionTester
	{
		/// <summary>
		/// The isolation level the input isolationlevel names (ReadCommitted, Serializable, ...,
		/// any case); none given: Unspecified.
		/// </summary>
		internal static IsolationLevel GetIsolationLevel(MIRORELContext ctx)
		{
			string level = ctx.GetInput("isolationlevel");
			if (StringUtil.IsNullOrEmpty(level))
			{
				return IsolationLevel.Unspecified;
			}
			return (IsolationLevel)Enum.Parse(typeof(IsolationLevel), level, true);
		}

		/// <summary>
		/// Runs a provider operation (a procedure the provider offers, such as GetOAuthAccessToken)
		/// with the parameters that have a value, in a transaction of the isolation level when one is
		/// given, and pushes each row it returns; a provider error fails the operation.
		/// </summary>
		internal static void ExecOperation(ConnectionBase3 operation, MIRORELContext ctx, string connectionString, string name, QueryParameterCollection parameters, IsolationLevel isolationLevel, string providerName)
		{
			if (StringUtil.IsNullOrEmpty(providerName) || StringUtil.IsNullOrEmpty(connectionString))
			{
				throw new MIRORELException(name, "The connection string and the provider are required.");
			}
			try
			{
				DbConnection connection = new ProviderSession(providerName).CreateConnection();
				connection.ConnectionString = connectionString;
				try
				{
					connection.Open();
					DbTransaction transaction = isolationLevel == IsolationLevel.Unspecified ? null : connection.BeginTransaction(isolationLevel);
					DbCommand command = connection.CreateCommand();
					command.Transaction = transaction;
					command.CommandType = CommandType.StoredProcedure;
					command.CommandText = name;
					for (int i = 0; i < parameters.Size(); i++)
					{
						QueryParameter parameter = parameters.Get(i);
						if (parameter.GetOriginalValue() != null)
						{
							DbParameter p = command.CreateParameter();
							p.ParameterName = parameter.GetName();
							p.Value = parameter.GetOriginalValue();
							command.Parameters.Add(p);
						}
					}
					using (DbDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							for (int i = 0; i < reader.FieldCount; i++)
							{
								ctx.SetOutput(reader.GetName(i), reader.IsDBNull(i) ? "" : Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture));
							}
							ctx.PushItem();
						}
					}
					if (transaction != null)
					{
						transaction.Commit();
					}
				}
				finally
				{
					connection.Close();
				}
			}
			catch (MIRORELException)
			{
				throw;
			}
			catch (Exception e)
			{
				throw new MIRORELException(name, StringUtil.GetExceptionMessage(e));
			}
		}
	}
}

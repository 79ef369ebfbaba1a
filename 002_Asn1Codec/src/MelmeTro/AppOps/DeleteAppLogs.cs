/*
 * Deletes rows from app_logs: all of them, or, when a TimeStamp input is given, only those whose
 * timestamp is earlier than it. Exec initializes the inherited connection, adds the timestamp
 * parameter before running the statement, and closes the connection even on failure.
 */
using EvdeFen.Sql;
using System;
using Asn1Codec;

namespace MelmeTro.AppOps
{
    public class DeleteAppLogs:OracleSchemaBuilder, MIRORELOperation
    {
        public string Info()
        {
            String metaInfo = "<mirorel:info desc='Delete All Transaction Logs.'>" + "<input name='TimeStamp' description='The timestamp.'/></mirorel:info>";
            return metaInfo;
        }
        public void Exec(MIRORELContext cxt)
        {
            try
            {
                EnsureInitialized(cxt);
                object sqlQuery = "DELETE FROM [app_logs]";
                if (!StringUtil.IsNullOrEmpty(cxt.GetInput("TimeStamp")))
                {
                    sqlQuery = ((string)sqlQuery) + " WHERE [timestamp]<@timestamp";
                    Connection.AddParameter("timestamp", FlexDate.TryParse(cxt.GetInput("TimeStamp")).ToDateTime(), 5);
                }
                Connection.ExecuteNonQuery((string)sqlQuery);
            }
            finally
            {
                Connection.Close();
            }
        }
    }
}

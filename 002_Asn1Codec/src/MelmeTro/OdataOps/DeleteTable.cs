/*
 * Deletes a table definition stored either as "<table>.rsd" under the public path, when
 * ReadSchema.GetAppScriptsConnection returns null, or as an app_scripts row of that name. Names
 * that resolve outside the public path are refused. Every failure is rethrown as MIRORELException
 * with the original message, and the connection is closed in finally.
 */
using System;
using System.IO;
using Asn1Codec;
using MelmeTro;
using MelmeTro.help.odata;

namespace MelmeTro.OdataOps {
    public partial class DeleteTable : ConnectionBase3, MIRORELOperation {
        public string Info() {
            string fmt = @"<mirorel:info desc='Deletes the table specified from the app.'><input name='table' desc='The table name.'/></mirorel:info>";
            return fmt;
        }

        public void Exec(MIRORELContext ctx) {
            var connection = ReadSchema.GetAppScriptsConnection();
            try {
                if (connection == null) {
                    string publicPath = DatabaseConnector.GetPublicPath(ctx);
                    string fileName = ctx.GetInput("table") + ".rsd";
                    // The ".rsd" suffix is added before the check, so "../x" becomes "../x.rsd"
                    // and is rejected because it leaves the public path.
                    if (!IsWithinDirectory(publicPath, fileName)) {
                        throw new MIRORELException("odataDeleteTable", "Invalid table name.");
                    }
                    FileItem file = new FileItem(publicPath,
                        fileName);
                    file.TryRemove();
                } else {
                    connection.Open();

                    var command = connection.CreateCommand();
                    command.CommandText = "DELETE FROM app_scripts WHERE name=@p1";
                    var parameter = command.CreateParameter();
                    parameter.ParameterName = "p1";
                    // These rows sit in the same app_scripts table as stored procedures, with the
                    // ".rsd" suffix kept in the name.
                    parameter.Value = ctx.GetInput("table") + ".rsd";
                    command.Parameters.Add(parameter);
                    command.ExecuteNonQuery();
                }
            } catch (Exception ex) {
                throw new MIRORELException("odataDeleteTable", ex.Message);
            } finally {
                if (connection != null) {
                    try {
                        connection.Close();
                    } catch (Exception) { /* Do nothing */ }
                }
            }
        }

        /// <summary>
        /// GetFullPath collapses ".." segments first, and the separator appended to root keeps a
        /// sibling such as "C:\pub2" from matching root "C:\pub".
        /// </summary>
        private static bool IsWithinDirectory(string baseDirectory, string name) {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString())) {
                root += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(Path.Combine(root, name));
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}

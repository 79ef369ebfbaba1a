/*
 * Exec picks the storage by whether ReadSchema.GetAppScriptsConnection returns a connection. With
 * none, it removes "<sp>.mirorel" from the public path; otherwise it deletes the app_scripts row
 * with that name. Every failure, including a rejected name, is rethrown as MIRORELException
 * carrying only the original message, and the connection is closed in finally.
 */
using System;
using System.IO;
using Asn1Codec;
using MelmeTro;
using MelmeTro.help.odata;

namespace MelmeTro.OdataOps {
    /// <summary>
    /// Deletes a stored procedure script, stored either as a .mirorel file under the public path or as
    /// a row in app_scripts when a scripts connection exists.
    /// </summary>
    public class DeleteSPs : ConnectionBase3, MIRORELOperation {
        public string Info() {
            string fmt = @"<mirorel:info desc='Deletes the stored procedure specified from the app.'><input name='sp' desc='The stored procedure name.'/></mirorel:info>";
            return fmt;
        }

        public void Exec(MIRORELContext ctx) {
            var connection = ReadSchema.GetAppScriptsConnection();
            try {
                if (connection == null) {
                    string publicPath = DatabaseConnector.GetPublicPath(ctx);
                    string fileName = ctx.GetInput("sp") + ".mirorel";
                    // Rejects names that resolve outside the public path, such as "../other",
                    // before any file is touched.
                    if (!IsWithinDirectory(publicPath, fileName)) {
                        throw new MIRORELException("odataDeleteSP", "Invalid stored procedure name.");
                    }
                    FileItem file = new FileItem(publicPath,
                        fileName);
                    file.TryRemove();
                } else {
                    connection.Open();

                    var command = connection.CreateCommand();
                    // The row key includes the ".mirorel" suffix, matching the file name form. The
                    // affected-row count is ignored, so deleting a missing name is not an error.
                    command.CommandText = "DELETE FROM app_scripts WHERE name=@p1";
                    var parameter = command.CreateParameter();
                    parameter.ParameterName = "p1";
                    parameter.Value = ctx.GetInput("sp") + ".mirorel";
                    command.Parameters.Add(parameter);
                    command.ExecuteNonQuery();
                }
            } catch (Exception ex) {
                throw new MIRORELException("odataDeleteSP", ex.Message);
            } finally {
                if (connection != null) {
                    try {
                        // Close errors are swallowed so they cannot replace an exception already
                        // being thrown.
                        connection.Close();
                    } catch (Exception) { /* Do nothing */ }
                }
            }
        }

        /// <summary>
        /// Normalizes the root to end with a separator so that a prefix match cannot accept a
        /// sibling folder: with root "C:\pub", the name "..\pub2\x" gives "C:\pub2\x", which does
        /// not start with "C:\pub\". The comparison ignores case, and an empty base means the
        /// current directory.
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

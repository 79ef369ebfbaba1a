/*
 * Keeps a backup copy of a table in a sibling named with a fixed suffix, so the table can be
 * restored after a failed operation and the backup dropped afterwards. State holds one of two
 * flags: Backup acts only from Original and sets BackedUp, while Restore and Cleanup act only from
 * BackedUp and set Original. The rename variant moves the live table aside, and the copy variant
 * copies its rows into a new table. Every step catches and logs its own errors, so a failed step
 * leaves State unchanged and the step can be called again.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal abstract class TableBackupBase
    {
        protected internal DataAccessBase3 Context;
        protected internal ILogger Logger;
        /// <summary>
        /// Holds Original or BackedUp; HasState tests it as a bit mask.
        /// </summary>
        protected internal int State;

        public static readonly int Original = 1;
        public static readonly int BackedUp = 2;
        public TableBackupBase(DataAccessBase3 context, ILogger logger) { Context = context; Logger = logger; State = Original; }
        /// <summary>
        /// Drops the backup table and returns to Original; if the drop fails, State stays BackedUp.
        /// </summary>
        public void Cleanup(SqlTable table)
        {
            if (HasState(BackedUp))
            {
                SqlTable backupTable = GetBackupTable(table);
                try
                {
                    SqlTableHelpers.DropTable(Context, backupTable);
                    State = Original;
                }
                catch (Exception ex)
                {
                    if (!(Logger is null)) Logger.Log(2, "", "Unable to drop the backup table of '{0}'. Error: {1}", new string[] { table.GetFullName(), Utilities.GetMessage(ex) });
                }
            }
        }

        public abstract void Backup(SqlTable table);
        public abstract void Restore(SqlTable table);

        public bool HasState(int state) { return (state & State) > 0; }
        /// <summary>
        /// Keeps the catalog and schema and appends a fixed suffix to the name, so Backup, Restore
        /// and Cleanup all find the same backup table.
        /// </summary>
        protected internal static SqlTable GetBackupTable(SqlTable table) { return new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName() + "(evdefen_backup_table)"); }
    }



    internal sealed class RenameTableBackup : TableBackupBase
    {
        public RenameTableBackup(DataAccessBase3 context, ILogger logger) : base(context, logger) { }
        public override void Backup(SqlTable table)
        {
            if (HasState(Original))
            {
                SqlTable backupTable = TableBackupBase.GetBackupTable(table);
                try
                {
                    // A leftover backup from an earlier run is dropped first so the rename can
                    // reuse the name; failure here is only logged.
                    SqlTableHelpers.DropTable(Context, backupTable);
                }
                catch (Exception ex)
                {
                    if (!(Logger is null)) Logger.Log(5, "", "Unable to drop the table '{0}' for backup. Error: {1}", new string[] { table.GetFullName(), Utilities.GetMessage(ex) });
                }

                try
                {
                    // After the rename the original name no longer exists until Restore renames
                    // the backup back.
                    SqlTableHelpers.RenameTable(Context, table, backupTable);
                    State = TableBackupBase.BackedUp;
                }
                catch (Exception ex)
                {
                    if (!(Logger is null)) Logger.Log(2, "", "Unable to rename the table '{0}' for backup. Error: {1}", new string[] { table.GetFullName(), Utilities.GetMessage(ex) });
                }
            }
        }

        public override void Restore(SqlTable table)
        {
            if (HasState(BackedUp))
            {
                try
                {
                    // The live table is dropped so the backup can take its name; if the drop fails
                    // the rename is still tried.
                    SqlTableHelpers.DropTable(Context, table);
                }
                catch (Exception ex)
                {
                    if (!(Logger is null)) Logger.Log(5, "", "Unable to drop the table '{0}' for restoration. Error: {1}", new string[] { table.GetFullName(), Utilities.GetMessage(ex) });
                }

                SqlTable backupTable = TableBackupBase.GetBackupTable(table);
                try
                {
                    SqlTableHelpers.RenameTable(Context, backupTable, table);
                    State = TableBackupBase.Original;
                }
                catch (Exception ex)
                {
                    if (!(Logger is null)) Logger.Log(2, "", "Unable to rename the backup table back to the table '{0}' for restoration. Error: {1}", new string[] { table.GetFullName(), Utilities.GetMessage(ex) });
                }
            }
        }

    }

    internal sealed class CopyTableBackup : TableBackupBase
    {
        public CopyTableBackup(DataAccessBase3 context, ILogger logger) : base(context, logger) { }
        public override void Backup(SqlTable table)
        {
            if (HasState(Original))
            {
                SqlTable backupTable = TableBackupBase.GetBackupTable(table);
                try
                {
                    // Returns early on failure, leaving State at Original so no restore is
                    // attempted from a missing backup.
                    backupTable = Context.CreateTempTable(table, backupTable, true);
                }
                catch (Exception ex)
                {
                    if (!(Logger is null)) Logger.Log(2, "", "Unable to create the backup table of the '{0}' for backup. Error: {1}", new string[] { table.GetFullName(), Utilities.GetMessage(ex) });
                    return;
                }

                try
                {
                    SqlTableHelpers.CopyTableRows(Context, table, backupTable);
                    State = TableBackupBase.BackedUp;
                }
                catch (Exception ex)
                {
                    if (!(Logger is null)) Logger.Log(2, "", "Unable to merge the original table '{0}' to the backup table for backup. Error: {1}", new string[] { table.GetFullName(), Utilities.GetMessage(ex) });
                }
            }
        }

        public override void Restore(SqlTable table)
        {
            if (HasState(BackedUp))
            {
                try
                {
                    // If clearing fails the method stops with State still BackedUp, so the backup
                    // rows are kept for another attempt.
                    SqlTableHelpers.DeleteAllRows(Context, table);
                }
                catch (Exception ex)
                {
                    if (!(Logger is null)) Logger.Log(2, "", "Unable to clear rows of the original table '{0}'. Error: {1}", new string[] { table.GetFullName(), Utilities.GetMessage(ex) });
                    return;
                }

                SqlTable backupTable = TableBackupBase.GetBackupTable(table);
                try
                {
                    SqlTableHelpers.CopyTableRows(Context, backupTable, table);
                    // Cleanup drops the backup and sets Original itself; the next line sets
                    // Original even when that drop failed.
                    this.Cleanup(table);
                    State = TableBackupBase.Original;
                }
                catch (Exception ex)
                {
                    if (!(Logger is null)) Logger.Log(2, "", "Unable to merge the backup table back to the original table '{0}' for restoration. Error: {1}", new string[] { table.GetFullName(), Utilities.GetMessage(ex) });
                }
            }
        }

    }
}

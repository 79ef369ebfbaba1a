/*
 * Base for backup handlers that share a data access object, an optional logger and a bit set of
 * state flags. Subclasses get callbacks when a backup table is created or removed, and each backup
 * table's name is derived from its source table.
 */
using dbops;

using System;

namespace Asn1Codec
{
  internal abstract class BackupManagerBase
  {
    protected internal dbops.RealDbDataAccess dataAccess;
    protected internal EvdeFen.Sql.ILogger logger;
    /// <summary>
    /// Bit set read by IsFlagSet. It starts as DefaultFlag (1), so DropBackupTable returns at once
    /// until DropFlag (2) is or-ed in.
    /// </summary>
    protected internal int stateFlags;
    public readonly static int DefaultFlag = 1;
    public readonly static int DropFlag = 2;

    public abstract void OnBackupCreated(EvdeFen.Sql.SqlTable table);

    public abstract void OnBackupRemoved(EvdeFen.Sql.SqlTable table);

    public BackupManagerBase(RealDbDataAccess access, EvdeFen.Sql.ILogger log)
    {
      dataAccess = access;
      logger = log;
      stateFlags = DefaultFlag;
    }

    public void DropBackupTable(EvdeFen.Sql.SqlTable table)
    {
      if (!IsFlagSet(DropFlag)) return;

      EvdeFen.Sql.ISqlElement backup = MakeBackupTable(table);
      try {
        TableSql.DropTable(dataAccess, (EvdeFen.Sql.SqlTable)backup);
        // A successful drop resets the flags to DefaultFlag, which clears DropFlag, so a second
        // call returns early.
        stateFlags = DefaultFlag;
      } catch (Exception ex) {
        // Drop failures are only logged, and are lost silently when logger is null.
        if (logger != null) {
          logger.Log(2, "", "Unable to drop the backup table of '{0}'. Error: {1}",
                  new string[] { table.GetFullName(), StringUtil.cP(ex) });
        }
      }
    }

    public bool IsFlagSet(int flag)
    {
      // Any shared bit counts: with stateFlags 3, IsFlagSet(2) computes 3 & 2 = 2, which is
      // greater than 0, so it returns true.
      return ((stateFlags & flag) > 0);
    }

    protected internal static EvdeFen.Sql.SqlTable MakeBackupTable(EvdeFen.Sql.SqlTable table)
    {
      // Same catalog and schema; only the name gets the backup suffix.
      return new EvdeFen.Sql.SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName() + "(evdefen_backup_table)");
    }
  }
}

using System;
using System.Data.Common;

namespace kwo170n
{
	/// <summary>
	/// Renames a target table to a backup name and back, on a connection of its own that each step
	/// opens and closes.
	/// </summary>
	sealed class ReplicateTableBackup
	{
		const string BackupSuffix = "_BACKUP";

		MelmeTro.FeedOps.Sort.abz state = new MelmeTro.FeedOps.Sort.abz();

		internal ReplicateTableBackup(nug table, StatementTable tableName)
		{
			IComparable schema = table.uw();
			// A null schema from the table falls back to the schema carried by the table name.
			if ((string)schema == null)
			{
				schema = tableName.v();
			}

			state.G = new nug(table.E(), table.u(), nip.c, table.uj(), table.uw());

			object name = tableName.f();
			// The backup name is built from the table name plus the "_BACKUP" suffix.
			var backupName = nuB.i(state.G, state.G.uj().T, (string)name, BackupSuffix);

			state.h = new StatementTable(tableName.y(), (string)schema, (string)name);
			state.L = new StatementTable((string)null, (string)null, (string)backupName, backupName as string);
		}

		public void Backup()
		{
			if (state.G.uk() is niC)
			{
				return;
			}

			BeginTransaction();

			// An existing backup is dropped first so the rename does not collide with it. DropBackup
			// closes the connection, so it is opened again for the rename.
			if (nuS.T(state.G, state.L))
			{
				DropBackup();
				BeginTransaction();
			}

			state.G.f(GetRenameSql(false), false);
			state.G.ud();

			CommitTransaction();
		}

		public void Restore()
		{
			if (state.G.uk() is niC)
			{
				return;
			}

			BeginTransaction();

			// Restore does nothing unless a backup exists; when it does, any table left under the
			// original name is dropped before the backup is renamed back.
			if (nuS.T(state.G, state.L))
			{
				if (nuS.T(state.G, state.h))
				{
					nuS.J(state.G, state.h);
				}

				state.G.f(GetRenameSql(true), false);
				state.G.ud();
			}

			CommitTransaction();
		}

		public void DropBackup()
		{
			if (state.G.uk() is niC)
			{
				return;
			}

			BeginTransaction();

			if (nuS.T(state.G, state.L))
			{
				nuS.J(state.G, state.L);
			}
			
			CommitTransaction();
		}

		private string GetRenameSql(bool restore)
		{
			try
			{
				return (restore)? state.G.L(state.L, state.h) : state.G.L(state.h, state.L);
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Opens this object's own connection when it is closed; CommitTransaction closes it when
		/// it is open (IsClosed, Open and Dispose in the twin TableReplicator).
		/// </summary>
		private void BeginTransaction()
		{
			if (state.G.P())
			{
				state.G.r();
			}
		}

		private void CommitTransaction()
		{
			if (!state.G.P())
			{
				state.G.un();
			}
		}

		internal static DateTime ParseExact<TText, TFormat, TProvider>(TText text, TFormat format, TProvider formatProvider, char key1, char key2) where TText : class where TFormat : class where TProvider : IFormatProvider
		{
			return DateTime.ParseExact((string)(object)text, (string)(object)format, formatProvider);
		}

		internal static void SetSourceColumn<TSource, TParameter>(TParameter parameter, TSource source, int key1, int key2) where TSource : class where TParameter : DbParameter
		{
			parameter.SourceColumn = (string)(object)source;
		}

		internal static bool ContainsKey<TBuilder, TKey>(TBuilder builder, TKey key, int key1, short key2) where TBuilder : DbConnectionStringBuilder where TKey : class
		{
			return builder.ContainsKey((string)(object)key);
		}
	}
}

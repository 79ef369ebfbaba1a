using System;
using System.Text;

namespace EvdeFen.Sql
{
	public enum SqlAlterOptions
	{
		ADD_COLUMN,
		ALTER_COLUMN,
		DROP_COLUMN,
		RENAME_COLUMN,
		RENAME_TABLE
	}

	/// <summary>
	/// What an ALTER TABLE does.
	/// </summary>
	public abstract class AlterAction
	{
		private readonly SqlAlterOptions _option;

		protected AlterAction(SqlAlterOptions option)
		{
			_option = option;
		}

		public SqlAlterOptions GetAlterOption()
		{
			return _option;
		}
	}

	/// <summary>
	/// An action on a table; ADD, ALTER and DROP COLUMN give the columns' definitions (the
	/// renames have none).
	/// </summary>
	public abstract class AlterTableAction : AlterAction
	{
		private readonly SqlCollection<SqlColumnDefinition> _definitions;

		protected AlterTableAction(SqlAlterOptions option, SqlCollection<SqlColumnDefinition> definitions) : base(option)
		{
			_definitions = definitions ?? new SqlCollection<SqlColumnDefinition>();
		}

		public SqlCollection<SqlColumnDefinition> GetColumnDefinitions()
		{
			return _definitions;
		}
	}

	/// <summary>
	/// ADD [COLUMN] [IF NOT EXISTS] definition, ...
	/// </summary>
	public partial class AddColumnAction : AlterTableAction
	{
		private readonly bool _ifNotExists;
		private readonly bool _columnKeyword;

		public AddColumnAction(SqlCollection<SqlColumnDefinition> definitions, bool ifNotExists, bool columnKeyword) : base(SqlAlterOptions.ADD_COLUMN, definitions)
		{
			_ifNotExists = ifNotExists;
			_columnKeyword = columnKeyword;
		}

		public bool HasIfNotExists()
		{
			return _ifNotExists;
		}

		/// <summary>
		/// Whether COLUMN was written after ADD.
		/// </summary>
		public bool HasColumnKeyword()
		{
			return _columnKeyword;
		}
	}

	/// <summary>
	/// ALTER COLUMN definition: the column's new type.
	/// </summary>
	public class AlterColumnAction : AlterTableAction
	{
		public AlterColumnAction(SqlCollection<SqlColumnDefinition> definitions) : base(SqlAlterOptions.ALTER_COLUMN, definitions)
		{
		}
	}

	/// <summary>
	/// DROP [COLUMN] [IF EXISTS] name, ...; the definitions carry only the names.
	/// </summary>
	public class DropColumnAction : AlterTableAction
	{
		private readonly bool _ifExists;

		public DropColumnAction(SqlCollection<SqlColumnDefinition> definitions, bool ifExists) : base(SqlAlterOptions.DROP_COLUMN, definitions)
		{
			_ifExists = ifExists;
		}

		public bool HasIfExists()
		{
			return _ifExists;
		}
	}

	/// <summary>
	/// RENAME COLUMN source TO target.
	/// </summary>
	public partial class ReNameColumnAction : AlterTableAction
	{
		private readonly SqlColumn _source;
		private readonly SqlColumn _target;

		public ReNameColumnAction(SqlColumn source, SqlColumn target) : base(SqlAlterOptions.RENAME_COLUMN, null)
		{
			_source = source;
			_target = target;
		}

		public SqlColumn GetSrcColumn()
		{
			return _source;
		}

		public SqlColumn GetNameToColumn()
		{
			return _target;
		}
	}

	/// <summary>
	/// RENAME TO table.
	/// </summary>
	public partial class ReNameTableAction : AlterTableAction
	{
		private readonly SqlTable _target;

		public ReNameTableAction(SqlTable target) : base(SqlAlterOptions.RENAME_TABLE, null)
		{
			_target = target;
		}

		public SqlTable GetNameToTable()
		{
			return _target;
		}
	}

	/// <summary>
	/// ALTER TABLE [IF EXISTS] table action.
	/// </summary>
	public partial class SqlAlterTableStatement : SqlStatement
	{
		private readonly bool _ifExists;
		private readonly AlterAction _action;

		public SqlAlterTableStatement(bool ifExists, AlterAction action) : this(null, ifExists, action)
		{
		}

		public SqlAlterTableStatement(Dialect dialect, bool ifExists, AlterAction action) : base(dialect)
		{
			_ifExists = ifExists;
			_action = action;
		}

		public bool HasIfExists()
		{
			return _ifExists;
		}

		public AlterAction GetAlterTableAction()
		{
			return _action;
		}

		internal override string ToSql(SqlBuilder b)
		{
			Dialect dialect = b.DialectFor(this) ?? SqlParser.StandardDialect.Instance;
			return "ALTER TABLE " + (_ifExists ? "IF EXISTS " : "") + GetTable().ToSql(b) + dialect.BuildAlterAction(_action);
		}
	}
}

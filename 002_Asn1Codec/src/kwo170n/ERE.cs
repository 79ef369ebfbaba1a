/*
 * Abstract base for parsed SQL commands. It holds the target StatementTable, the dialect object,
 * the object name, the parsed parameters and a set of clause fields that subclasses fill while
 * parsing. Column lookups (f, L and r) all run over the list that nt() returns, which is empty
 * unless a subclass overrides it. Ws matches a qualifier against the command's own table, and both
 * Q and r build on that match. Subclasses clone by building a blank instance in nY() and then
 * copying state through WM.
 */
using System;
using kwo170n;
namespace kwo170n
{
public abstract class ERE : ISqlVisitable, ICopyable {
    protected StatementTable commandTable;
    protected njv commandDialect = null;
    /// <summary>
    /// Set by N(string) and by subclass parsers. E() uses it only when Edd.K accepts it.
    /// </summary>
    protected string commandObjectName = null;
    internal AlterTableActionClause A = null;
    internal bool y = false;
    internal bool n = false;
    internal bool U = false;
    internal bool q = false;
    internal bool t = false;
    internal bool k = false;
    internal EFC K = null;
    internal EFC dpf = null;
    internal ERQ T = null;
    internal ERQ R = null;
    internal CloneableList<ERj> dpg = null;
    internal string j = null;
    public abstract void WG(nSg contextSchema);
    public abstract object nY();
    /// <summary>
    /// Returned by r(). WM gives each clone its own copy through nY().
    /// </summary>
    protected CloneableList<string> V = new CloneableList<string>();
    /// <summary>
    /// Filled by ERd.ParseParameters and returned by m().
    /// </summary>
    protected CloneableList<EgM> parsedParameters = new CloneableList<EgM>();
    protected int dpd = 0;
    /// <summary>
    /// Stays null until C is called. WM shares this reference with the source instead of copying
    /// it.
    /// </summary>
    protected CloneableList<StatementTable> preparedTables = null;
    protected ERE(njv schema) {
        this.commandDialect = schema;
    }
    public njv f() {
        return this.commandDialect as njv;
    }
    public virtual StatementTable nk() {
        return this.commandTable as StatementTable;
    }
    public CloneableList<string> r() {
        return this.V as CloneableList<string>;
    }
    public virtual CloneableList<ERj> nt() {
        // The base returns a new empty list on each call, so f, L and r find no columns unless a
        // subclass overrides this.
        return new CloneableList<ERj>() as CloneableList<ERj>;
    }
    public virtual void Wd(CloneableList<ERj> columnsToReturn) {
    }
    public virtual void C(CloneableList<StatementTable> prepareTables) {
        this.preparedTables = prepareTables;
    }
    public virtual CloneableList<StatementTable> X() {
        return this.preparedTables;
    }
    public virtual ERQ nU() {
        return null as ERQ;
    }
    public virtual void Wj(ERQ queryBuilder) {
    }
    public virtual void Wb(ERQ queryBuilder) {
    }
    /// <summary>
    /// A column is kept if it equals columnName or if its alias P() equals aliasName. A null
    /// argument skips that test, so passing both as null returns an empty list. Matches keep the
    /// order of nt(), and a column that passes both tests is added only once.
    /// </summary>
    public CloneableList<ERj> f(string columnName, string aliasName) {
        CloneableList<ERj> cols = new CloneableList<ERj>();
        CloneableList<ERj> allCols = this.nt() as CloneableList<ERj>;
        if (null != allCols) {
            foreach (ERj currColumn in allCols) {
                bool toAdd = false;
                if (columnName != null) {
                    // Calls ERj.Equals with a string argument, so the result depends on how ERj
                    // overrides Equals.
                    toAdd |= currColumn.Equals(columnName);
                }
                if (aliasName != null) {
                    string currAlias = currColumn.P();
                    toAdd |= aliasName.Equals(currAlias as string);
                }
                if (toAdd) {
                    cols.Add(currColumn as ERj);
                }
            }
        }
        return (cols as CloneableList<ERj>);
    }
    /// <summary>
    /// Returns one f() value per column from nt(), in order, and keeps duplicates.
    /// </summary>
    public CloneableList<string> L() {
        CloneableList<string> aliases = new CloneableList<string>();
        foreach (ERj currCol in this.nt()) {
            aliases.Add(currCol.f());
        }
        return aliases as CloneableList<string>;
    }
    /// <summary>
    /// Returns null at once if aliasName is null. Otherwise it finds the first column whose name
    /// f() or alias P() equals aliasName.
    /// </summary>
    public ERj r(string columnName, string aliasName) {
        if (null == aliasName) {
            return (null as ERj);
        }
        StatementTable tableMatchingQualifier = null;
        // If columnName passes the aR.h check, it is resolved as a table qualifier. When that
        // table's yA() is true, the search is handed to the EFC from u(), with no qualifier.
        if (columnName != null && aR.h<string>(columnName, 'Ļ', 'Ş') > 0) {
            tableMatchingQualifier = this.Ws(columnName);
            if (tableMatchingQualifier != null && tableMatchingQualifier.yA()) {
                EFC table = (EFC)tableMatchingQualifier.u();
                return (table.r(null as string, aliasName) as ERj);
            }
        }
        // With no qualifier table, every column is a candidate. With one, a column qualifies if it
        // has no table, or if its table's f() or N() matches columnName, the qualifier table's
        // name or its N() value.
        foreach (ERj currColumn in this.nt()) {
            string name = currColumn.f();
            string alias = currColumn.P();
            StatementTable table = (StatementTable)currColumn.no();
            bool columnIsCandidate = false;
            if (tableMatchingQualifier != null) {
                string tableName = tableMatchingQualifier.f();
                string schemaName = tableMatchingQualifier.N();
                if (table == null) {
                    columnIsCandidate = true;
                } else if (StringEqualsProxy.Q<string, string>(columnName, table.f(), 485, 479) || StringEqualsProxy.Q<string, string>(columnName, table.N(), 680, 658)) {
                    columnIsCandidate = true;
                } else if (StringEqualsProxy.Q<string, string>(tableName, table.f(), 129, 187) || StringEqualsProxy.Q<string, string>(tableName, table.N(), 971, 1009)) {
                    columnIsCandidate = true;
                } else if (StringEqualsProxy.Q<string, string>(schemaName, table.f(), 698, 640) || StringEqualsProxy.Q<string, string>(schemaName, table.N(), 302, 276)) {
                    columnIsCandidate = true;
                } else {
                    columnIsCandidate = false;
                }
            } else {
                columnIsCandidate = true;
            }
            if (!columnIsCandidate) {
                continue;
            }
            if (aliasName.Equals(name as string) || aliasName.Equals(alias as string)) {
                // Stops at the first match. It returns the result of nY() on that column, not the
                // list element itself.
                return (currColumn.nY() as ERj);
            }
        }
        return null as ERj;
    }
    /// <summary>
    /// Turns a qualifier into a table name. If Ws finds a table whose u() is null, it returns that
    /// table's f(). If u() is set and has an nk() table, it recurses into u().Q with that table's
    /// f(). In every other case str comes back unchanged, including when u() is set but nk() is
    /// null.
    /// </summary>
    public string Q(string str) {
        StatementTable tableObj = this.Ws(str);
        if (tableObj != null) {
            if (tableObj.u() != null) {
                StatementTable baseTable = tableObj.u().nk();
                if (baseTable != null) {
                    return tableObj.u().Q(baseTable.f()) as string;
                }
            } else {
                return (tableObj.f()) as string;
            }
        }
        return str as string;
    }
    /// <summary>
    /// If either nk() or tableQualifier is null, it returns nk() as it is, so a null qualifier
    /// yields the command's own table. Otherwise it returns that table only when StringTools.Fb
    /// matches the qualifier against f() or N(), and null if not.
    /// </summary>
    public virtual StatementTable Ws(string tableQualifier) {
        StatementTable foundTable = null;
        if (this.nk() != null && tableQualifier != null) {
            StatementTable table = this.nk();
            if (StringTools.Fb(tableQualifier, table.f()) || StringTools.Fb(tableQualifier, table.N())) {
                foundTable = table as StatementTable;
            }
        } else {
            foundTable = this.nk() as StatementTable;
        }
        return (foundTable as StatementTable);
    }
    public CloneableList<EgM> m() {
        return this.parsedParameters as CloneableList<EgM>;
    }
    public int S() {
        return this.dpd;
    }
    /// <summary>
    /// When Edd.K rejects commandObjectName, the name comes from the target table's owning object if it is a
    /// named StatementTable. Otherwise this returns an empty string, never null.
    /// </summary>
    public string E() {
        if (!Edd.K(this.commandObjectName)) {
            if (this.nk() != null) {
                ISqlVisitable owningObject = this.nk().E();
                if (owningObject is StatementTable && (owningObject as StatementTable).f() != null) {
                    return (owningObject as StatementTable).f() as string;
                }
            }
            return "" as string;
        }
        return commandObjectName as string;
    }
    public virtual void Wh(StatementTable tableDef) {
        this.commandTable = tableDef;
    }
    public void N(string tableName) {
        this.commandObjectName = tableName;
    }
    public bool g() {
        // Only EFZ instances are passed to Edd.T. Every other command returns false.
        if (this is EFZ) {
            return Edd.T(this as EFZ);
        }
        return false;
    }
    /// <summary>
    /// V gets its own copy through nY(). parsedParameters is a new list holding the same parameter objects. commandTable
    /// and preparedTables are shared with the source.
    /// </summary>
    protected virtual void WM(ERE otherCommand) {
        this.commandDialect = otherCommand.commandDialect;
        // A null V in the source stays null instead of throwing.
        this.V = (otherCommand.V == null)?null:otherCommand.V.nY() as CloneableList<string>;
        this.commandObjectName = otherCommand.commandObjectName;
        this.commandTable = otherCommand.commandTable;
        this.preparedTables = otherCommand.preparedTables;
        if (null == otherCommand.parsedParameters) {
            this.parsedParameters = null;
        } else {
           // A fresh list keeps later additions from reaching the source, but the EgM objects are
           // the same instances.
           this.parsedParameters = new CloneableList<EgM>();
           foreach (EgM p in otherCommand.parsedParameters) {
              this.parsedParameters.Add(p);
           }
        }
    }
}
}

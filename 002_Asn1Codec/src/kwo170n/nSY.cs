/*
 * Defines the column layouts, integer data type codes and value conversions used to build ADO.NET
 * metadata DataTables. The static constructor creates the column-value converters first and then
 * the nvF arrays that reference them; each array lists the columns of one metadata listing. ek
 * copies every row of a result cursor into a new DataTable, and et builds a schema table with one
 * row per ColumnDescription, laid out by dar. T, N, eU, eW, H and ep each switch on the same
 * integer type code, and Q(int, string, string) combines N, eU, eW and H into size, precision and
 * scale. B, O and E turn raw cursor values into DateTime, TimeSpan and Guid.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace kwo170n
{
    internal class nSY
    {
        /// <summary>
        /// Literal strings used as column names, and as some values, in the metadata tables built
        /// by the static constructor. Several constants share one text, such as C, A, xJ, xM and Y
        /// for TABLE_CATALOG and TABLE_SCHEMA, so each column array can refer to its own group.
        /// </summary>
        internal const string dac = "TRUE";

        internal const string dad = "FALSE";

        internal const string x = "UNICODE";

        internal const string L = "IN";

        internal const string d = "OUT";

        internal const string u = "INOUT";

        /// <summary>
        /// Column names for a table listing: catalog, schema, name and type. dap uses C, I, e and
        /// dae rather than these.
        /// </summary>
        internal const string v = "TABLE_CAT";

        internal const string J = "TABLE_SCHEM";

        internal const string A = "TABLE_CATALOG";

        internal const string Y = "TABLE_SCHEMA";

        internal const string q = "TABLE_NAME";

        internal const string dae = "TABLE_TYPE";
        /// <summary>
        /// Column names read by dap and daq for the catalog, schema and name of tables and views.
        /// </summary>
        internal const string C = "TABLE_CATALOG";

        internal const string I = "TABLE_SCHEMA";

        internal const string e = "TABLE_NAME";

        internal const string W = "CHECK_OPTION";

        internal const string M = "IS_UPDATEABLE";
        /// <summary>
        /// Column names for routine listings. dat uses p, daf, K, g, s, dag and F, and dau uses r,
        /// z and BT from the next group.
        /// </summary>
        internal const string p = "SPECIFIC_CATALOG";

        internal const string daf = "SPECIFIC_SCHEMA";

        internal const string K = "SPECIFIC_NAME";

        internal const string g = "ROUTINE_CATALOG";

        internal const string s = "ROUTINE_SCHEMA";

        internal const string dag = "ROUTINE_NAME";

        internal const string F = "ROUTINE_TYPE";
        internal const string r = "SPECIFIC_CATALOG";

        internal const string z = "SPECIFIC_SCHEMA";
        internal const string BT = "SPECIFIC_NAME";

        /// <summary>
        /// Column names for parameter listings, used with the SPECIFIC_* names above in dau.
        /// </summary>
        internal const string BB = "ORDINAL_POSITION";

        internal const string Bx = "PARAMETER_MODE";

        internal const string BL = "PARAMETER_NAME";

        internal const string Bd = "DATA_TYPE";

        internal const string Bu = "CHARACTER_MAXIMUM_LENGTH";

        internal const string Bv = "CHARACTER_SET_NAME";
        internal const string BJ = "NUMERIC_PRECISION";

        internal const string BA = "NUMERIC_SCALE";

        internal const string BY = "DATETIME_PRECISION";
        internal const string Bq = "PROCEDURE_DESCRIPTION";

        internal const string BN = "PROVIDER_TYPE";
        internal const string BC = "PROCEDURE_CATALOG";

        internal const string BI = "PROCEDURE_SCHEMA";

        internal const string Be = "PROCEDURE_NAME";
        /// <summary>
        /// Column names for index listings, read by dav.
        /// </summary>
        internal const string BW = "INDEX_CATALOG";

        internal const string BM = "INDEX_SCHEMA";

        internal const string Bp = "TABLE_NAME";

        internal const string BO = "INDEX_NAME";

        internal const string BK = "UNIQUE";

        internal const string Bg = "PRIMARY";

        internal const string Bs = "TYPE";

        internal const string BH = "COMMENT";
        /// <summary>
        /// Column names for index-column listings, read by daw together with xT, xB, xx and xL.
        /// </summary>
        internal const string BF = "INDEX_CATALOG";

        internal const string Br = "INDEX_SCHEMA";

        internal const string Bz = "INDEX_NAME";
        internal const string xT = "TABLE_NAME";

        internal const string xB = "COLUMN_NAME";

        internal const string xx = "ORDINAL_POSITION";

        internal const string xL = "SORT_ORDER";
        /// <summary>
        /// Column names for constraint listings, read by dax.
        /// </summary>
        internal const string xd = "CONSTRAINT_CATALOG";

        internal const string xu = "CONSTRAINT_SCHEMA";

        internal const string xv = "CONSTRAINT_NAME";

        internal const string xJ = "TABLE_CATALOG";

        internal const string xA = "TABLE_SCHEMA";

        internal const string xY = "TABLE_NAME";

        internal const string xq = "CONSTRAINT_TYPE";

        internal const string xN = "IS_DEFERRABLE";

        internal const string xC = "INITIALLY_DEFERRED";
        /// <summary>
        /// Column names for the listing of metadata collections, read by day.
        /// </summary>
        internal const string xI = "CollectionName";

        internal const string xe = "NumberOfRestrictions";

        internal const string xW = "NumberOfIdentifierParts";
        /// <summary>
        /// Column names for column listings, used as output names in das.
        /// </summary>
        internal const string xM = "TABLE_CATALOG";

        internal const string xp = "TABLE_SCHEMA";

        internal const string xO = "TABLE_NAME";

        internal const string xK = "COLUMN_NAME";

        internal const string xg = "ORDINAL_POSITION";

        internal const string xs = "COLUMN_DEFAULT";

        internal const string xH = "IS_NULLABLE";

        internal const string xF = "DATA_TYPE";

        internal const string xr = "CHARACTER_MAXIMUM_LENGTH";

        internal const string xz = "NUMERIC_PRECISION";

        internal const string LT = "NUMERIC_SCALE";

        internal const string LB = "DATETIME_PRECISION";

        internal const string Lx = "CHARACTER_SET_NAME";

        internal const string LL = "COLUMN_COMMENT";

        internal const string Ld = "IS_KEY";

        internal const string Lu = "IS_READONLY";

        internal const string Lv = "PROVIDER_TYPE";

        /// <summary>
        /// Column names of the schema table. dar lists them in order, et fills them from each
        /// ColumnDescription, and das maps them onto source columns.
        /// </summary>
        internal const string LJ = "ColumnName";

        internal const string LA = "ColumnOrdinal";

        internal const string LY = "TableName";

        internal const string Lq = "ColumnSize";

        internal const string LN = "IsLong";

        internal const string LC = "IsKey";

        internal const string LI = "IsRowVersion";

        internal const string Le = "DataType";

        internal const string LW = "IsExpression";

        internal const string LM = "IsHidden";

        internal const string Lp = "IsReadOnly";

        internal const string LO = "Description";

        internal const string LK = "IsAutoIncrement";

        internal const string Lg = "IsUnique";

        internal const string Ls = "NonVersionedProviderType";

        internal const string LH = "AllowDBNull";

        internal const string LF = "ProviderType";

        internal const string Lr = "CompactDataType";
        internal const string Lz = "BaseServerName";

        internal const string dT = "BaseSchemaName";

        internal const string dB = "BaseCatalogName";

        internal const string dx = "BaseTableName";

        internal const string dL = "BaseColumnName";
        internal const string dd = "NumericScale";

        internal const string du = "NumericPrecision";

        internal const string dv = "Id";

        internal const string dJ = "Ordinal";

        internal const string dA = "IsDBGenerated";

        internal const string dY = "SystemDataType";

        internal const string dq = "IsNullable";
        internal const string dN = "ReferencedColumnName";

        internal const string dC = "IsOwnedByDB";
        internal const string dI = "Properties";

        internal const string de = "References";

        internal const string dW = "IsForeignKey";

        internal const string dM = "ReferencedTableName";
        /// <summary>
        /// Extra column that dbd appends to the das layout for view columns.
        /// </summary>
        internal const string dp = "VIEW_NAME";
        /// <summary>
        /// Column names for reserved words (dbb) and for the property listing (dba), where each
        /// output column reads a source column of the same name.
        /// </summary>
        internal const string dO = "ReservedWord";
        internal const string dK = "Name";

        internal const string dg = "ShortDescription";

        internal const string ds = "Type";

        internal const string dH = "Values";

        internal const string dF = "Default";

        internal const string dr = "Category";

        internal const string dz = "Required";

        internal const string uT = "Value";
        /// <summary>
        /// Value converters passed as the fifth nvF argument to some columns below. They are
        /// assigned at the top of the static constructor because the arrays read them when they are
        /// built.
        /// </summary>
        private static IColumnValueConverter directionConverter;

        private static IColumnValueConverter tableTypeConverter;

        private static IColumnValueConverter numericPrecisionConverter;

        private static IColumnValueConverter numericScaleConverter;

        private static IColumnValueConverter datetimePrecisionConverter;

        private static IColumnValueConverter parameterPrecisionConverter;

        private static IColumnValueConverter parameterScaleConverter;

        private static IColumnValueConverter parameterDatetimePrecisionConverter;

        private static IColumnValueConverter characterLengthConverter;

        private static IColumnValueConverter characterSetConverter;

        internal static nvn dan;

        internal static string uB;

        internal static readonly string ux;

        internal static readonly string uL;

        internal static readonly string ud;

        internal static readonly string uu;

        internal static readonly string uv;

        internal static readonly string uJ;

        internal static readonly string uA;

        internal static readonly string uY;

        internal static readonly string uq;

        internal static readonly string uN;

        internal static readonly string uC;

        internal static readonly string uI;

        internal static readonly string ue;

        internal static readonly string uW;

        internal static readonly string uM;

        internal static readonly string up;

        internal static readonly string uO;

        internal static readonly string uK;

        internal static readonly string ug;

        internal static readonly string us;

        internal static readonly string uH;

        internal static readonly string uF;

        internal static readonly string ur;

        internal static readonly string uz;

        internal static readonly string vT;

        internal static readonly string vB;
        /// <summary>
        /// Filled lazily on the first call to Q() and then returned on every later call.
        /// </summary>
        private static Type[] supportedTypes;

        /// <summary>
        /// Column layouts for the metadata listings. The static constructor builds all of them and
        /// never reassigns them, but the fields are not readonly, so other code could replace them.
        /// </summary>
        internal static nvF[] dap;

        internal static nvF[] daq;

        internal static nvF[] dar;

        internal static nvF[] das;

        internal static nvF[] dat;

        internal static nvF[] dau;

        internal static nvF[] dav;

        internal static nvF[] daw;

        internal static nvF[] dax;

        internal static nvF[] day;

        internal static nvF[] daz;

        internal static nvF[] dba;

        internal static nvF[] dbb;

        internal static nvF[] dbc;

        internal static nvF[] dbd;

        internal static nvF[] dbe;

        /// <summary>
        /// Statements run in order, so each converter must be assigned before the array that uses
        /// it. A converter read before its assignment would reach nvF as null.
        /// </summary>
        static nSY()
        {
            directionConverter = new nSQ();
            tableTypeConverter = new nSB();
            numericPrecisionConverter = new nSO();
            numericScaleConverter = new nSM();
            datetimePrecisionConverter = new nSX();
            parameterPrecisionConverter = new nSC();
            parameterScaleConverter = new nSu();
            parameterDatetimePrecisionConverter = new nSi();
            characterLengthConverter = new nSZ();
            characterSetConverter = new nvk();
            dan = new nvn();
            // uB is the only string here not marked readonly. The others are readonly fields set
            // in this constructor, not constants.
            uB = "SchemaTable";
            ux = "TypeName";
            uL = "ProviderDbType";
            ud = "ColumnSize";
            uu = "CreateFormat";
            uv = "CreateParameters";
            uJ = "DataType";
            uA = "IsAutoIncrementable";
            uY = "IsBestMatch";
            uq = "IsCaseSensitive";
            uN = "IsConcurrencyType";
            uC = "IsFixedLength";
            uI = "IsFixedPrecisionScale";
            ue = "IsLiteralSupported";
            uW = "IsLong";
            uM = "IsNullable";
            up = "IsSearchable";
            uO = "IsSearchableWithLike";
            uK = "IsUnsigned";
            ug = "LiteralPrefix";
            us = "LiteralSuffix";
            uH = "MaximumScale";
            uF = "MinimumScale";
            ur = "CollectionName";
            uz = "RestrictionName";
            vT = "RestrictionDefault";
            vB = "RestrictionNumber";
            supportedTypes = null;
            // Table listing: output name, source expression, then 255 and a type code. The codes
            // used across these arrays (16, 11, 3, 10 and 1001) are the ones T maps to string,
            // int, bool, short and Type.
            dap = new nvF[4]
            {
                new nvF(nSY.C, "CatalogName", 255, 16),
                new nvF(nSY.I, "SchemaName", 255, 16),
                new nvF(nSY.e, nSY.LY, 255, 16),
                new nvF(nSY.dae, "TableType", 255, 16, tableTypeConverter)
            };
            // View listing: CHECK_OPTION is always the literal 'NONE', and IS_UPDATEABLE comes
            // from a CASE expression that yields 'YES' or 'NO'.
            daq = new nvF[5]
            {
                new nvF(nSY.C, "CatalogName", 255, 16),
                new nvF(nSY.I, "SchemaName", 255, 16),
                new nvF(nSY.e, nSY.LY, 255, 16),
                new nvF(nSY.W, "'NONE'", 255, 16),
                new nvF(nSY.M, "CASE WHEN IsUpdateable = true THEN 'YES' ELSE 'NO' END", 10, 16)
            };
            // The schema-table layout that et uses to create its columns, in this order. These
            // entries give no source expression, because et fills every value from the
            // ColumnDescription itself. The last three columns repeat the ordinal, table name and
            // column name under INFORMATION_SCHEMA-style names.
            dar = new nvF[33]
            {
                new nvF(nSY.dv, 255, 16),
                new nvF(nSY.LJ, 255, 16),
                new nvF(nSY.LA, 255, 11),
                new nvF(nSY.dJ, 255, 11),
                new nvF(nSY.LY, 255, 16),
                new nvF(nSY.Lz, 255, 16),
                new nvF(nSY.dT, 255, 16),
                new nvF(nSY.dB, 255, 16),
                new nvF(nSY.dx, 255, 16),
                new nvF(nSY.dL, 255, 16),
                new nvF(nSY.dA, 255, 3),
                new nvF(nSY.Lq, 255, 11),
                new nvF(nSY.LN, 255, 3),
                new nvF(nSY.LC, 255, 3),
                new nvF(nSY.LI, 255, 3),
                new nvF(nSY.dY, 255, 1001),
                new nvF(nSY.Le, 255, 1001),
                new nvF(nSY.dq, 255, 3),
                new nvF(nSY.LW, 255, 3),
                new nvF(nSY.LM, 255, 3),
                new nvF(nSY.Lp, 255, 3),
                new nvF(nSY.LO, 255, 16),
                new nvF(nSY.LK, 255, 3),
                new nvF(nSY.Lg, 255, 3),
                new nvF(nSY.Ls, 255, 11),
                new nvF(nSY.LH, 255, 3),
                new nvF(nSY.LF, 255, 11),
                new nvF(nSY.dd, 255, 11),
                new nvF(nSY.du, 255, 11),
                new nvF(nSY.Lr, 255, 16),
                new nvF("ORDINAL_POSITION", 255, 11),
                new nvF("TABLE_NAME", 255, 16),
                new nvF("COLUMN_NAME", 255, 16)
            };
            // Column listing: INFORMATION_SCHEMA-style columns first, then schema-table columns
            // mapped to source columns. ORDINAL_POSITION adds one to the zero-based Ordinal, so
            // ordinal 0 becomes position 1. IsLong, IsRowVersion and IsExpression are constant
            // FALSE.
            das = new nvF[42]
            {
                new nvF(nSY.C, "CatalogName", 255, 16),
                new nvF(nSY.I, "SchemaName", 255, 16),
                new nvF(nSY.e, nSY.LY, 255, 16),
                new nvF("COLUMN_NAME", nSY.LJ, 255, 16),
                new nvF("ORDINAL_POSITION", "CAST(EXPR(Ordinal + 1) AS INT)", 255, 11),
                new nvF(nSY.xs, "''", 255, 16),
                new nvF(nSY.xH, "CASE WHEN IsNullable = 1 THEN 'YES' ELSE 'NO' END", 255, 16),
                new nvF("DATA_TYPE", "DataTypeName", 255, 16),
                new nvF("CHARACTER_MAXIMUM_LENGTH", "Length", 255, 11, characterLengthConverter),
                new nvF("NUMERIC_PRECISION", nSY.du, 255, 11, numericPrecisionConverter),
                new nvF("NUMERIC_SCALE", nSY.dd, 255, 11, numericScaleConverter),
                new nvF("DATETIME_PRECISION", "0", 255, 11, datetimePrecisionConverter),
                new nvF("CHARACTER_SET_NAME", "''", 255, 16, characterSetConverter),
                new nvF(nSY.LL, nSY.LO, 255, 16),
                new nvF(nSY.Ld, nSY.LC, 255, 3),
                new nvF(nSY.Lu, nSY.Lp, 255, 3),
                new nvF("PROVIDER_TYPE", nSY.Le, 255, 1001),
                new nvF(nSY.LY, nSY.LY, 255, 16),
                new nvF(nSY.LJ, nSY.LJ, 255, 16),
                new nvF(nSY.LA, nSY.dJ, 255, 11),
                new nvF(nSY.Lz, nSY.Lz, 255, 16),
                new nvF(nSY.dT, nSY.dT, 255, 16),
                new nvF(nSY.dB, nSY.dB, 255, 16),
                new nvF(nSY.dx, nSY.dx, 255, 16),
                new nvF(nSY.dL, nSY.dL, 255, 16),
                new nvF(nSY.LK, "CAST(IsAutoIncrement AS BOOL)", 255, 3),
                new nvF(nSY.Lq, "Length", 255, 11),
                new nvF(nSY.Lg, nSY.LC, 255, 3),
                new nvF(nSY.LN, "FALSE", 255, 3),
                new nvF(nSY.LC, nSY.LC, 255, 3),
                new nvF(nSY.LI, "FALSE", 255, 3),
                new nvF(nSY.Le, nSY.Le, 255, 1001),
                new nvF(nSY.Ls, nSY.Le, 255, 1001),
                new nvF(nSY.LH, "CAST(IsNullable AS BOOL)", 255, 3),
                new nvF(nSY.LF, nSY.Le, 255, 1001),
                new nvF(nSY.LW, "FALSE", 255, 3),
                new nvF(nSY.LM, nSY.LM, 255, 3),
                new nvF(nSY.Lp, nSY.Lp, 255, 3),
                new nvF(nSY.LO, nSY.LO, 255, 16),
                new nvF(nSY.Lr, nSY.Le, 255, 11),
                new nvF(nSY.dd, nSY.dd, 255, 11),
                new nvF(nSY.du, nSY.du, 255, 11)
            };
            // Procedure listing: the SPECIFIC_* and ROUTINE_* columns read the same source
            // columns, and ROUTINE_TYPE is always the literal 'PROCEDURE'.
            dat = new nvF[7]
            {
                new nvF(nSY.p, "CatalogName", 255, 16),
                new nvF(nSY.daf, "SchemaName", 255, 16),
                new nvF(nSY.K, "ProcedureName", 255, 16),
                new nvF(nSY.g, "CatalogName", 255, 16),
                new nvF(nSY.s, "SchemaName", 255, 16),
                new nvF(nSY.dag, "ProcedureName", 255, 16),
                new nvF(nSY.F, "'PROCEDURE'", 255, 16)
            };
            // Procedure parameter listing. PARAMETER_MODE goes through directionConverter, and the
            // three numeric and date precision columns use the parameter-specific converters
            // rather than the ones used by das.
            dau = new nvF[14]
            {
                new nvF(nSY.r, "CatalogName", 255, 16),
                new nvF(nSY.z, "SchemaName", 255, 16),
                new nvF(nSY.BT, "ProcedureName", 255, 16),
                new nvF("ORDINAL_POSITION", nSY.dJ, 255, 16),
                new nvF(nSY.Bx, "Direction", 255, 16, directionConverter),
                new nvF(nSY.BL, nSY.LJ, 255, 16),
                new nvF("DATA_TYPE", "DataTypeName", 255, 16),
                new nvF("CHARACTER_MAXIMUM_LENGTH", "Length", 255, 11),
                new nvF("CHARACTER_SET_NAME", "''", 255, 16, characterSetConverter),
                new nvF("NUMERIC_PRECISION", nSY.du, 255, 11, parameterPrecisionConverter),
                new nvF("NUMERIC_SCALE", "NumbericScale", 255, 11, parameterScaleConverter),
                new nvF("DATETIME_PRECISION", "''", 255, 11, parameterDatetimePrecisionConverter),
                new nvF(nSY.Bq, nSY.LO, 255, 16),
                new nvF("PROVIDER_TYPE", nSY.Le, 255, 1001)
            };
            // Index listing: UNIQUE reads the IsUnique source column, and COMMENT has an empty
            // source expression.
            dav = new nvF[8]
            {
                new nvF(nSY.BF, "CatalogName", 255, 16),
                new nvF(nSY.Br, "SchemaName", 255, 16),
                new nvF(nSY.Bz, "IndexName", 255, 16),
                new nvF(nSY.xT, nSY.LY, 255, 16),
                new nvF(nSY.BK, nSY.Lg, 255, 3),
                new nvF(nSY.Bg, "IsPrimary", 255, 3),
                new nvF(nSY.Bs, nSY.ds, 255, 10),
                new nvF(nSY.BH, "", 255, 16)
            };
            // Index-column listing, one row per column of an index, with its position and sort
            // order.
            daw = new nvF[7]
            {
                new nvF(nSY.BF, "CatalogName", 255, 16),
                new nvF(nSY.Br, "SchemaName", 255, 16),
                new nvF(nSY.Bz, "IndexName", 255, 16),
                new nvF(nSY.xT, nSY.LY, 255, 16),
                new nvF(nSY.xB, nSY.LJ, 255, 16),
                new nvF(nSY.xx, "OrdinalPosition", 255, 10),
                new nvF(nSY.xL, "SortOrder", 255, 16)
            };
            // Constraint listing that only shows foreign keys. CONSTRAINT_TYPE is always 'FOREIGN
            // KEY' and both deferral columns are always 'NO'.
            dax = new nvF[9]
            {
                new nvF(nSY.xd, "''", 255, 16),
                new nvF(nSY.xu, "''", 255, 16),
                new nvF(nSY.xv, "ForeignKeyName", 255, 16),
                new nvF(nSY.xJ, "CatalogName", 255, 16),
                new nvF(nSY.xA, "SchemaName", 255, 16),
                new nvF(nSY.xY, nSY.LY, 255, 16),
                new nvF(nSY.xq, "'FOREIGN KEY'", 255, 16),
                new nvF(nSY.xN, "'NO'", 255, 16),
                new nvF(nSY.xC, "'NO'", 255, 16)
            };
            // The next four layouts give only a name, 255 and a type code, with no source
            // expression.
            day = new nvF[3]
            {
                new nvF(nSY.xI, 255, 16),
                new nvF(nSY.xe, 255, 11),
                new nvF(nSY.xW, 255, 11)
            };
            daz = new nvF[4]
            {
                new nvF(nSY.ur, 255, 16),
                new nvF(nSY.uz, 255, 16),
                new nvF(nSY.vT, 255, 16),
                new nvF(nSY.vB, 255, 11)
            };
            dba = new nvF[8]
            {
                new nvF(nSY.dK, nSY.dK, 255, 16),
                new nvF(nSY.dg, nSY.dg, 255, 16),
                new nvF(nSY.ds, nSY.ds, 255, 16),
                new nvF(nSY.dH, nSY.dH, 255, 16),
                new nvF(nSY.dF, nSY.dF, 255, 16),
                new nvF(nSY.dr, nSY.dr, 255, 16),
                new nvF(nSY.dz, nSY.dz, 255, 16),
                new nvF(nSY.uT, nSY.uT, 255, 16)
            };
            dbb = new nvF[1]
            {
                new nvF(nSY.dO, 255, 16)
            };
            // Data type listing with the 22 column names assigned to ux through uF above.
            dbc = new nvF[22]
            {
                new nvF(nSY.ux, 255, 16),
                new nvF(nSY.uL, 255, 11),
                new nvF(nSY.ud, 255, 11),
                new nvF(nSY.uu, 255, 16),
                new nvF(nSY.uv, 255, 16),
                new nvF(nSY.uJ, 255, 16),
                new nvF(nSY.uA, 255, 3),
                new nvF(nSY.uY, 255, 3),
                new nvF(nSY.uq, 255, 3),
                new nvF(nSY.uN, 255, 3),
                new nvF(nSY.uC, 255, 3),
                new nvF(nSY.uI, 255, 3),
                new nvF(nSY.ue, 255, 3),
                new nvF(nSY.uW, 255, 3),
                new nvF(nSY.uM, 255, 3),
                new nvF(nSY.up, 255, 3),
                new nvF(nSY.uO, 255, 3),
                new nvF(nSY.uK, 255, 3),
                new nvF(nSY.ug, 255, 16),
                new nvF(nSY.us, 255, 16),
                new nvF(nSY.uH, 255, 11),
                new nvF(nSY.uF, 255, 11)
            };
            // Layout taken from names held by nSj, whose values are not shown here.
            dbe = new nvF[22]
            {
                new nvF(nSj.t, 255, 3),
                new nvF(nSj.f, 255, 3),
                new nvF(nSj.P, 255, 16),
                new nvF(nSj.W, 255, 16),
                new nvF(nSj.D, 255, 16),
                new nvF(nSj.h, 255, 3),
                new nvF(nSj.V, 255, 3),
                new nvF(nSj.Y, 255, 3),
                new nvF(nSj.o, 255, 3),
                new nvF(nSj.b, 255, 3),
                new nvF(nSj.E, 255, 3),
                new nvF(nSj.x, 255, 3),
                new nvF(nSj.r, 255, 3),
                new nvF(nSj.l, 255, 11),
                new nvF(nSj.j, 255, 16),
                new nvF(nSj.K, 255, 16),
                new nvF(nSj.c, 255, 11),
                new nvF(nSj.u, 255, 16),
                new nvF(nSj.n, 255, 16),
                new nvF(nSj.s, 255, 11),
                new nvF(nSj.a, 255, 11),
                new nvF(nSj.I, 255, 16)
            };
            // The view-column layout is das plus one VIEW_NAME column read from TableName.
            // Building it from a List copy leaves das itself unchanged, and it runs after das is
            // assigned so the copy is not empty.
            List<nvF> viewColumns = new List<nvF>(das);
            viewColumns.Add(new nvF(nSY.dp, nSY.LY, 255, 16));
            dbd = viewColumns.ToArray();
        }

        /// <summary>
        /// Returns the 17 CLR types in the array below, building the array on the first call. Every
        /// call after that returns the same array instance, so a caller that changes an element
        /// changes it for all callers.
        /// </summary>
        internal static Type[] Q()
        {
            if (supportedTypes == null)
            {
                supportedTypes = new Type[17]
                {
                    typeof(byte),
                    typeof(sbyte),
                    typeof(short),
                    typeof(ushort),
                    typeof(int),
                    typeof(uint),
                    typeof(long),
                    typeof(ulong),
                    typeof(float),
                    typeof(double),
                    typeof(decimal),
                    typeof(DateTime),
                    typeof(Guid),
                    typeof(string),
                    typeof(object),
                    typeof(bool),
                    typeof(TimeSpan)
                };
            }
            return supportedTypes;
        }

        /// <summary>
        /// Reads one cell by column name. The row argument is passed straight to the two-argument
        /// GetValue, so what it counts is up to the cursor.
        /// </summary>
        internal static object i(object reader, string columnName, int row)
        {
            IResultCursor dataReader = reader as IResultCursor;
            if (dataReader != null)
            {
                npw metadata = new npw(dataReader.GetMetadata());
                // An index of -1 means the column was not found, and then null is returned. A
                // reader that is not IResultCursor also yields null.
                int index = metadata.B(columnName, (string)null);
                if (index > -1)
                {
                    return dataReader.GetValue(index, row);
                }
            }
            return null;
        }

        /// <summary>
        /// Copies a cursor's remaining rows into a new DataTable. Column names and type codes come
        /// from the cursor metadata, and T turns each code into the DataColumn type, so an unknown
        /// code makes T throw before any row is read.
        /// </summary>
        internal static DataTable ek(IResultCursor reader, string tableName)
        {
            DataTable result = new DataTable();
            // The same call is made with different char and int arguments in et.
            nFj.HP.c<DataTable, string>(result, tableName, '>', 104);
            ColumnDescription[] metadata = (ColumnDescription[])reader.GetMetadata();
            // The type codes are kept per column so that each row can choose a conversion without
            // reading the metadata again.
            int[] types = new int[metadata.Length];
            for (int i = 0; i < metadata.Length; i++)
            {
                object name = metadata[i].r();
                int type = metadata[i].m();
                types[i] = type;
                // A duplicate name in the metadata makes DataColumnCollection.Add throw
                // DuplicateNameException.
                result.Columns.Add(name as string, T(type));
            }
            int columnCount = result.Columns.Count;
            // Reads until Next returns false. Each row gets a new array, because
            // DataRowCollection.Add copies the values into a new row.
            while (reader.Next())
            {
                object[] values = new object[columnCount];
                for (int i = 0; i < columnCount; i++)
                {
                    object value = reader.GetValue(i);
                    if (value == null)
                    {
                        values[i] = null;
                    }
                    else
                    {
                        // Codes 5 and 6 are the two codes that T maps to DateTime, and 17 is the
                        // one it maps to TimeSpan. Their raw values go through B and O so that the
                        // value suits the DataColumn type. Every other non-null value is stored
                        // unchanged.
                        switch (types[i])
                        {
                            case 5:
                            case 6:
                                values[i] = B(value);
                                break;
                            case 17:
                                values[i] = O(value);
                                break;
                            default:
                                values[i] = value;
                                break;
                        }
                    }
                }
                result.Rows.Add(values);
            }
            return result;
        }

        /// <summary>
        /// Builds a schema table with one row per column description. The columns are created from
        /// dar, Id is the primary key, and each field of a row comes from one accessor of the
        /// ColumnDescription.
        /// </summary>
        internal static DataTable et(ColumnDescription[] columns, string tableName)
        {
            DataTable dataTable = new DataTable();
            nFj.HP.c<DataTable, string>(dataTable, tableName, 'Ÿ', 302);
            // With null input the result has no columns and no rows. An empty array gives the full
            // dar column set and no rows.
            if (columns == null)
            {
                return dataTable;
            }
            for (int i = 0; i < dar.Length; i++)
            {
                nvF column = dar[i];
                string name = column.R;
                // The columns whose names match SystemDataType or DataType are typed as Type
                // directly. Their dar entries carry code 1001, which T also maps to Type.
                if (FYF.d<string, string>(name, nSY.dY, StringComparison.InvariantCultureIgnoreCase, 851, 868) || FYF.d<string, string>(name, nSY.Le, StringComparison.InvariantCultureIgnoreCase, 734, 745))
                {
                    dataTable.Columns.Add(name, typeof(Type));
                }
                else
                {
                    dataTable.Columns.Add(column.R, T(column.W));
                }
            }
            // Id is the key, so two descriptions with the same L() value make Rows.Add throw
            // ConstraintException.
            dataTable.PrimaryKey = new DataColumn[]
            {
                dataTable.Columns[nSY.dv]
            };
            for (int i = 0; i < columns.Length; i++)
            {
                DataRow dataRow = dataTable.NewRow();
                ColumnDescription field = columns[i];
                dataRow[nSY.dv] = field.L();
                dataRow[nSY.LJ] = field.r();
                // ColumnOrdinal and Ordinal both take the zero-based a(), while ORDINAL_POSITION
                // below adds one. For example, a() = 2 gives ColumnOrdinal 2 and ORDINAL_POSITION
                // 3.
                dataRow[nSY.LA] = field.a();
                dataRow[nSY.dJ] = field.a();
                dataRow[nSY.LY] = field.y();
                // BaseServerName is always empty. IsLong, IsRowVersion and IsExpression are set to
                // the string "FALSE" whatever the description holds.
                dataRow[nSY.Lz] = "";
                dataRow[nSY.dT] = field.f();
                dataRow[nSY.dB] = field.i();
                dataRow[nSY.dx] = field.v();
                dataRow[nSY.dL] = field.P();
                dataRow[nSY.dA] = field.aa();
                dataRow[nSY.Lq] = field.Q();
                dataRow[nSY.LN] = "FALSE";
                dataRow[nSY.LC] = field.af();
                dataRow[nSY.LI] = "FALSE";
                // SystemDataType and DataType hold the CLR type from T(m()), while
                // NonVersionedProviderType and CompactDataType hold the raw code m(). An unknown
                // code therefore makes T throw for this row.
                dataRow[nSY.dY] = T(field.m());
                dataRow[nSY.Le] = T(field.m());
                dataRow[nSY.dq] = field.ai();
                dataRow[nSY.LW] = "FALSE";
                dataRow[nSY.LM] = field.ah();
                dataRow[nSY.Lp] = field.aW();
                dataRow[nSY.LO] = field.ae();
                dataRow[nSY.LK] = field.av();
                // IsUnique takes the same af() value as IsKey.
                dataRow[nSY.Lg] = field.af();
                dataRow[nSY.Ls] = field.m();
                dataRow[nSY.LH] = field.ai();
                // The provider type comes from the field's ProviderType property when present,
                // otherwise from its data type code, as chosen by StringTools.FK.
                int providerType = StringTools.FK(field.v(nSY.LF), field.m());
                dataRow[nSY.LF] = providerType;
                dataRow[nSY.dd] = field.X();
                dataRow[nSY.du] = field.O();
                dataRow[nSY.Lr] = field.m();
                dataRow["ORDINAL_POSITION"] = field.a() + 1;
                dataRow["TABLE_NAME"] = field.y();
                dataRow["COLUMN_NAME"] = field.r();
                dataTable.Rows.Add(dataRow);
            }
            return dataTable;
        }

        /// <summary>
        /// Maps an integer data type code to the CLR type used for DataColumns and for
        /// SystemDataType. Codes 5 and 6 both give DateTime, 1001 gives Type and -99 gives object.
        /// </summary>
        public static Type T(int dataType)
        {
            Type result;
            switch (dataType)
            {
                case -99:
                    result = typeof(object);
                    break;
                case 1:
                    result = typeof(byte[]);
                    break;
                case 2:
                    result = typeof(byte);
                    break;
                case 3:
                    result = typeof(bool);
                    break;
                case 5:
                    result = typeof(DateTime);
                    break;
                case 6:
                    result = typeof(DateTime);
                    break;
                case 7:
                    result = typeof(decimal);
                    break;
                case 8:
                    result = typeof(double);
                    break;
                case 9:
                    result = typeof(Guid);
                    break;
                case 10:
                    result = typeof(short);
                    break;
                case 11:
                    result = typeof(int);
                    break;
                case 12:
                    result = typeof(long);
                    break;
                case 15:
                    result = typeof(float);
                    break;
                case 16:
                    result = typeof(string);
                    break;
                case 17:
                    result = typeof(TimeSpan);
                    break;
                case 1001:
                    result = typeof(Type);
                    break;
                default:
                    // Any code not listed, such as 4, 13 or 14, throws SystemException, so callers
                    // such as ek and et fail on an unmapped type code.
                    throw new SystemException(ProviderMessages.f("Invalid data type", new object[0]));
            }
            return result;
        }

        /// <summary>
        /// Returns column size, precision and scale, in that order. A missing or non-positive size
        /// or scale falls back to the type defaults. Precision follows from the size chosen, and
        /// the scale is then adjusted against precision by MathMinProxy.j.
        /// </summary>
        public static int[] Q(int dataType, string size, string scale)
        {
            int columnSize;
            int precision;
            int numericScale;
            // The size string goes through nLj.vF only on this branch. Without a usable size, N
            // gives the default size and eU the precision for it. For example, code 11 with a null
            // size gives size 11 and precision 10.
            if (size == null || aR.h<string>(size, '˨', 'ʍ') <= 0)
            {
                columnSize = N(dataType);
                precision = eU(dataType, columnSize);
            }
            else
            {
                columnSize = nLj.vF(size);
                // eW gives the same precision for an explicit size as eU gives for the default
                // size. For example, int with size "11" also reaches precision 10.
                precision = eW(dataType, columnSize);
            }
            if (scale == null || aR.h<string>(scale, 'ş', 'ĺ') <= 0)
            {
                // The default scale comes from H. Code 7 with a null scale gets 6, and the
                // precision is 38 from N when the size is also null.
                numericScale = H(dataType);
            }
            else
            {
                numericScale = nLj.vF(scale);
            }
            numericScale = MathMinProxy.j(precision, numericScale, 808, 858);
            return new int[3]
            {
                columnSize,
                precision,
                numericScale
            };
        }

        /// <summary>
        /// Default column size for each type code. Codes not listed here, including 1, 2, 9 and 15,
        /// fall to 2000, the same as 16.
        /// </summary>
        public static int N(int dataType)
        {
            int result;
            switch (dataType)
            {
                case 3:
                    result = 1;
                    break;
                case 5:
                    result = 10;
                    break;
                case 6:
                    result = 16;
                    break;
                case 7:
                    result = 38;
                    break;
                case 8:
                    result = 22;
                    break;
                case 10:
                    result = 6;
                    break;
                case 11:
                    result = 11;
                    break;
                case 12:
                    result = 20;
                    break;
                case 16:
                    result = 2000;
                    break;
                case 17:
                    result = 16;
                    break;
                default:
                    result = 2000;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Precision to use with the default size from N. Decimal (7) takes the size it is given,
        /// which is 38 from N. Fixed types get fixed values, for example 10 for int and 19 for
        /// bigint, and unknown codes get 255.
        /// </summary>
        public static int eU(int dataType, int size)
        {
            int result;
            switch (dataType)
            {
                case 3:
                    result = 1;
                    break;
                case 5:
                    result = 10;
                    break;
                case 6:
                    result = 8;
                    break;
                case 7:
                    result = size;
                    break;
                case 8:
                    result = 15;
                    break;
                case 10:
                    result = 5;
                    break;
                case 11:
                    result = 10;
                    break;
                case 12:
                    result = 19;
                    break;
                case 15:
                    result = 7;
                    break;
                case 16:
                    result = 255;
                    break;
                case 17:
                    result = 16;
                    break;
                default:
                    result = 255;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Precision for an explicit size. For the integer codes 10, 11 and 12 it is one less than
        /// the size, so smallint 6, int 11 and bigint 20 give 5, 10 and 19, the same as eU for
        /// their default sizes. Every other code keeps the size as the precision.
        /// </summary>
        public static int eW(int dataType, int size)
        {
            int result;
            switch (dataType)
            {
                case 10:
                case 11:
                case 12:
                    result = size - 1;
                    break;
                default:
                    result = size;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Default scale when none is given: 6 for decimal (7), 7 for time (17), and 0 for every
        /// other code, listed or not.
        /// </summary>
        public static int H(int dataType)
        {
            int result;
            switch (dataType)
            {
                case 3:
                case 5:
                case 6:
                case 8:
                case 10:
                case 11:
                case 12:
                    result = 0;
                    break;
                case 7:
                    result = 6;
                    break;
                case 17:
                    result = 7;
                    break;
                default:
                    result = 0;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Type name for a code. Any code without a name here, including -99 and 1001, returns
        /// defaultName, which may be null.
        /// </summary>
        public static string ep(int dataType, string defaultName)
        {
            string result;
            switch (dataType)
            {
                case 1:
                    result = "binary";
                    break;
                case 2:
                    result = "tinyint";
                    break;
                case 3:
                    result = "bool";
                    break;
                case 5:
                    result = "date";
                    break;
                case 6:
                    result = "datetime";
                    break;
                case 7:
                    result = "decimal";
                    break;
                case 8:
                    result = "real";
                    break;
                case 9:
                    result = "uuid";
                    break;
                case 10:
                    result = "smallint";
                    break;
                case 11:
                    result = "int";
                    break;
                case 12:
                    result = "bigint";
                    break;
                case 15:
                    result = "float";
                    break;
                case 16:
                    result = "varchar";
                    break;
                case 17:
                    result = "time";
                    break;
                default:
                    result = defaultName;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Turns a raw cursor value into a DateTime. An EHa value is read through yI(). If EwY.j
        /// yields DateTimeKind.Unspecified, RuM.w is applied with DateTimeKind.Local. A DateTime is
        /// returned as is, and anything else gives a DateTime of zero ticks, which equals
        /// DateTime.MinValue.
        /// </summary>
        public static DateTime B(object value)
        {
            DateTime result;
            if (value is EHa)
            {
                DateTime dateTime = ((EHa)value).yI();
                if (EwY.j(ref dateTime, 'ơ', 408) == DateTimeKind.Unspecified)
                {
                    dateTime = RuM.w(dateTime, DateTimeKind.Local, 606, 630);
                }
                result = dateTime;
            }
            else
            {
                if (value is DateTime)
                {
                    result = (DateTime)value;
                }
                else
                {
                    result = new DateTime(0L);
                }
            }
            return result;
        }

        /// <summary>
        /// Turns a raw cursor value into a TimeSpan. For an EHa value, the ticks returned by nkw.T
        /// minus a fixed tick offset become the span. A TimeSpan is returned as is, and any other
        /// value gives TimeSpan.Zero.
        /// </summary>
        public static TimeSpan O(object value)
        {
            TimeSpan result;
            if (value is EHa)
            {
                DateTime time = ((EHa)value).yI();
                result = new TimeSpan(nkw.T(ref time, 'ˁ', 'ʨ') - 621355968000000000L);
            }
            else
            {
                if (value is TimeSpan)
                {
                    result = (TimeSpan)value;
                }
                else
                {
                    result = TimeSpan.Zero;
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a Guid from a 16-byte array, from a string, or gives default(Guid), which is all
        /// zeros. A byte array of any other length also gives default(Guid). A string goes to the
        /// Guid(string) constructor, which throws FormatException on text it cannot parse.
        /// </summary>
        public static Guid E(object value)
        {
            Guid result;
            byte[] data = value as byte[];
            if (data != null && data.Length == 16)
            {
                // The first three Guid fields are read with the first byte as the most
                // significant. For bytes 00 11 22 33 44 55 66 77, first is 0x00112233, second
                // 0x4455 and third 0x6677.
                int first = (int)(0xFF000000L & data[0] << 24) | 16711680 & data[1] << 16 | 65280 & data[2] << 8 | 255 & data[3];
                int second = 65280 & data[4] << 8 | 255 & data[5];
                int third = 65280 & data[6] << 8 | 255 & data[7];
                byte[] tail = new byte[8];
                nFj.x<Array, Array>(data, 8, tail, 0, 8, 784, 832);
                // Casting to short keeps the 16-bit pattern, so 0x8000 becomes -32768 and the
                // Guid's bytes are unchanged. The eight-byte array tail supplies the Guid's last
                // eight bytes, and the Guid constructor requires its length to be exactly 8.
                result = new Guid(first, (short)second, (short)third, tail);
            }
            else
            {
                if (value is string)
                {
                    result = new Guid((string)value);
                }
                else
                {
                    result = default(Guid);
                }
            }
            return result;
        }
    }
}

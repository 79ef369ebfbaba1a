using System;
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec
{
    /// <summary>
    /// The parameters of one or more procedures (ApiServerConnectionBase.FindProcedureParameters),
    /// keyed by parameter name. 006's twin is SqlFunctions.ParameterInfoList.
    /// </summary>
    public class IParameterRows : LookupCollection<SpParameterInfo>
    {
        public IParameterRows() : base(new SpParameterInfo[0])
        {
        }
        public IParameterRows(SpParameterInfo[] items) : base(items)
        {
        }

        public SpParameterInfo ParameterAt(int i)
        {
            return GetAt(i);
        }
        public int B()
        {
            return Count();
        }
        public string h(int i)
        {
            return GetAt(i).GetId();
        }
        public string e(int i)
        {
            return GetCatalog(i);
        }
        public string a(int i)
        {
            return GetSchema(i);
        }
        public string Y(int i)
        {
            return GetProcedure(i);
        }
        public string x(int i)
        {
            return GetName(i);
        }
        public int Uc(int i)
        {
            return GetDirection(i);
        }
        public int Ut(int i)
        {
            return GetSize(i);
        }
        public int UY(int i)
        {
            return GetOrdinal(i);
        }
        public int F(int i)
        {
            return GetDataType(i);
        }
        public string UM(int i)
        {
            return GetAt(i).GetDataTypeName();
        }
        public string GetCatalog(int i)
        {
            return GetAt(i).GetCatalogName();
        }
        public string GetSchema(int i)
        {
            return GetAt(i).GetSchemaName();
        }
        public string GetProcedure(int i)
        {
            return GetAt(i).GetProcedureName();
        }
        public string GetName(int i)
        {
            return GetAt(i).GetParameterName();
        }
        public int GetDirection(int i)
        {
            return GetAt(i).GetParamType();
        }
        public int GetSize(int i)
        {
            return GetAt(i).GetColumnSize();
        }
        public int GetOrdinal(int i)
        {
            return GetAt(i).GetOrdinal();
        }
        public int GetDataType(int i)
        {
            return GetAt(i).GetDataType();
        }

        public override int Compare(SpParameterInfo a, SpParameterInfo b)
        {
            if (a != null && b != null)
                return a.GetParameterName().CompareTo(b.GetParameterName());
            return 0;
        }
        protected internal override string GetKey(SpParameterInfo a)
        {
            return a.GetParameterName();
        }
        protected internal override string GetFieldValue(SpParameterInfo a, string key)
        {
            if (StringUtil.ru("CatalogName", key))
                return a.GetCatalogName();
            if (StringUtil.ru("SchemaName", key))
                return a.GetSchemaName();
            if (StringUtil.ru("ProcedureName", key))
                return a.GetProcedureName();
            if (StringUtil.ru("ColumnName", key))
                return a.GetParameterName();
            return a.GetProcedureName();
        }
        protected internal override void ThrowIndexOutOfRange(int i)
        {
            if (Count() > 0)
                throw new MIRORELException("SqlException", ErrorFactory2.a("Invalid parameter index [{0}] for procedure '{1}'.", new object[] { i, GetProcedure(0) }));
            throw new MIRORELException("SqlException", ErrorFactory2.a("Invalid parameter index [{0}].", new object[] { i }));
        }
        protected internal override void ThrowKeyNotFound(string key)
        {
            if (Count() > 0)
                throw new MIRORELException("SqlException", ErrorFactory2.a("Invalid parameter name '{0}' for procedure '{1}'", new object[] { key, GetProcedure(0) }));
            throw new MIRORELException("SqlException", ErrorFactory2.a("Invalid parameter name '{0}'.", new object[] { key }));
        }
    }
}

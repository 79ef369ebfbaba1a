using System;
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec
{
    /// <summary>
    /// The procedures of a connection (ApiServerConnectionBase.FindProcedures), keyed by procedure
    /// name and ordered by catalog, schema and name. 006's twin is SqlFunctions.ProcedureInfoList.
    /// </summary>
    public class AuthResult : LookupCollection<SpInfo>
    {
        public AuthResult(SpInfo[] items) : base(items)
        {
        }

        public SpInfo ProcedureAt(int i)
        {
            return GetAt(i);
        }
        public int B()
        {
            return Count();
        }
        public string J(int i)
        {
            return GetAt(i).GetCatalogName();
        }
        public string e(int i)
        {
            return GetAt(i).GetSchemaName();
        }
        public string g(int i)
        {
            return GetAt(i).GetProcedureName();
        }
        public void Q()
        {
            Sort();
        }

        public override int Compare(SpInfo a, SpInfo b)
        {
            // Null on either side compares equal.
            if (a != null && b != null)
            {
                int n = CompareKeys(a.GetCatalogName(), b.GetCatalogName());
                if (n != 0)
                    return n;
                n = CompareKeys(a.GetSchemaName(), b.GetSchemaName());
                if (n != 0)
                    return n;
                return CompareKeys(a.GetProcedureName(), b.GetProcedureName());
            }
            return 0;
        }
        protected internal override string GetKey(SpInfo a)
        {
            return a.GetProcedureName();
        }
        protected internal override string GetFieldValue(SpInfo a, string key)
        {
            if (StringUtil.ru("CatalogName", key))
                return a.GetCatalogName();
            if (StringUtil.ru("SchemaName", key))
                return a.GetSchemaName();
            return a.GetProcedureName();
        }
        protected internal override void ThrowIndexOutOfRange(int i)
        {
            throw new MIRORELException("SqlException", ErrorFactory2.a("Invalid procedure index [{0}].", new object[] { i }));
        }
        protected internal override void ThrowKeyNotFound(string key)
        {
            throw new MIRORELException("SqlException", ErrorFactory2.a("Invalid procedure name '{0}'", new object[] { key }));
        }
    }
}

/*
 * Maps database parameter type names and ADO.NET provider names to integer codes for the DbOps
 * operations. GetParamTypeCode overrides the base descriptor's hook and throws on names it does
 * not know, while DetectProviderCode returns -1 for unknown providers.
 */
using System;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Security.Cryptography;
using MelmeTro;
namespace Asn1Codec
{
  /// <summary>
  /// Summary description for SQLParser.
  /// </summary>
  public class DatabaseTypeMapper : InputDescriptorBase
  {

    /// <summary>
    /// Input descriptor markup declaring the "api" choice between OLEDB and ODBC, which defaults to
    /// OLEDB.
    /// </summary>
    public const string ConnectionTemplate = "<input  name=api desc='The API to use for communicating with the database.' values='OLEDB, ODBC' required='true' default='OLEDB' />";

    /// <summary>
    /// Each comparison goes through ByteConverter.EqualsOrdinalIgnoreCase. Several names can share
    /// one code, so "varchar" and "text" both return 1.
    /// </summary>
    protected internal override int GetParamTypeCode(int paramIndex, string typeName)
    {
      if (ByteConverter.EqualsOrdinalIgnoreCase(typeName, "String") || ByteConverter.EqualsOrdinalIgnoreCase(typeName, "char") || ByteConverter.EqualsOrdinalIgnoreCase(typeName, "text") || ByteConverter.EqualsOrdinalIgnoreCase(typeName, "varchar") || ByteConverter.EqualsOrdinalIgnoreCase(typeName, "varchar2") || ByteConverter.EqualsOrdinalIgnoreCase(typeName, "nvarchar2"))
      { //varchar2 is Oracle specific
        return 1;
      }
      else if (ByteConverter.EqualsOrdinalIgnoreCase(typeName, "integer") || ByteConverter.EqualsOrdinalIgnoreCase(typeName, "number") || ByteConverter.EqualsOrdinalIgnoreCase(typeName, "int") || ByteConverter.EqualsOrdinalIgnoreCase(typeName, "decimal"))
      {
        return 2;
      }
      else if (ByteConverter.EqualsOrdinalIgnoreCase(typeName, "long"))
      {
        return 14;
      }
      else if (ByteConverter.EqualsOrdinalIgnoreCase(typeName, "double") || ByteConverter.EqualsOrdinalIgnoreCase(typeName, "float"))
      {
        return 3;
      }
      else if (ByteConverter.EqualsOrdinalIgnoreCase(typeName, "datetime") || ByteConverter.EqualsOrdinalIgnoreCase(typeName, "timestamp"))
      {
        return 5;
      }
      else if (ByteConverter.EqualsOrdinalIgnoreCase(typeName, "date"))
      {
        return 8;
      }
      else if (ByteConverter.EqualsOrdinalIgnoreCase(typeName, "time"))
      {
        return 9;
      }
      else if (ByteConverter.EqualsOrdinalIgnoreCase(typeName, "refcursor")) //for PostgreSQL
      {
        return 121;
      }
      else
      {
        // Any type name not matched above ends here, and the exception message quotes the name.
        throw new LocalizedException(MessageFormatter.y<string, string, string>("The '", typeName, "' parameter type is not supported in the DbOps operations.", 'Ɖ', 421));
      }

    }

    /// <summary>
    /// Maps the provider name to an integer code.
    /// </summary>
    protected internal int DetectProviderCode(string provider)
    {
      {
        // Both Oracle client names map to 3. SQLite is matched with string.Equals, which is
        // ordinal and case-sensitive.
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(provider, "System.Data.CData.MySQL", 948, 969))
        {
          return 1;
        }
        else if (MelmeTro.unauth_rst.StringsEqual<string, string>(provider, "System.Data.SqlClient", 587, 566))
        {
          return 0;
        }
        else if (MelmeTro.unauth_rst.StringsEqual<string, string>(provider, "Oracle.DataAccess.Client", 516, 633) || MelmeTro.unauth_rst.StringsEqual<string, string>(provider, "System.Data.OracleClient", 445, 448))
        {
          return 3;
        }
        else if (MelmeTro.unauth_rst.StringsEqual<string, string>(provider, "Npgsql", 1006, 915))
        {
          return 5;
        }
        else if (provider.Equals("System.Data.SQLite"))
        {
          return 4;
        }
        // A provider that is not recognized yields -1 rather than an exception.
        return -1;
      }
    }
  }
}

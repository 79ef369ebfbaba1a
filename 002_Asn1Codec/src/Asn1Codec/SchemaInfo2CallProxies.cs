using System;
using System.Data;

namespace Asn1Codec
{
	// Call proxies SchemaInfo2 builds its schema tables with: each the one DataTable or value call
	// its callers show, in the class the call names.

	internal static partial class DataTableConfigurator
	{
		internal static void SetTableName<T0, T1>(T0 table, T1 name, int key1, int key2) where T0 : DataTable
		{
			table.TableName = (string)(object)name;
		}
	}

	internal partial class KeyColumnValidator
	{
		internal static void SetPrimaryKey<T0>(T0 table, DataColumn[] columns, char key1, char key2) where T0 : DataTable
		{
			table.PrimaryKey = columns;
		}
	}

	internal sealed partial class EcKeyFromParts
	{
		internal static DataColumnCollection GetColumns<T0>(T0 table, int key1, int key2) where T0 : DataTable
		{
			return table.Columns;
		}
	}

	public abstract partial class RecordListenerBase2
	{
		internal static DataColumn AddColumn<T0, T1, T2>(T2 columns, T0 name, T1 type, int key1, int key2)
		{
			return ((DataColumnCollection)(object)columns).Add((string)(object)name, (Type)(object)type);
		}
	}

	internal sealed partial class EncryptedDataDecryptor
	{
		internal static int ComputeSignature<T0>(T0 collection, int key1, int key2) where T0 : InternalDataCollectionBase
		{
			return collection.Count;
		}
	}

	internal partial class ColumnFinder
	{
		internal static DataColumn Find<T0, T1>(T1 columns, T0 name, int key1, int key2)
		{
			return ((DataColumnCollection)(object)columns)[(string)(object)name];
		}
	}

	public partial class DatabaseSettingsStorage
	{
		internal static object CreateDataRow<T0>(T0 table, int key1, int key2) where T0 : DataTable
		{
			return table.NewRow();
		}
	}

	internal sealed partial class SettingEntry
	{
		internal static bool MatchesWithComparison<T0, T1>(T0 first, T1 second, StringComparison comparison, char key1, char key2)
		{
			return string.Equals((string)(object)first, (string)(object)second, comparison);
		}
	}

	internal sealed partial class ProxyResultSet
	{
		internal static DateTimeKind GetDateTimeKind(ref DateTime value, int key1, char key2)
		{
			return value.Kind;
		}
	}
}

namespace MelmeTro.Formatters
{
	public partial class now
	{
		internal static DateTime ApplyKind(DateTime value, DateTimeKind kind, char key1, char key2)
		{
			return DateTime.SpecifyKind(value, kind);
		}
	}
}

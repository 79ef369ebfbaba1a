using System;
using System.Collections;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed partial class TableInfo2
	{
		private byte[] data;

		private int ordinal;

		private string tableName;

		private string schemaName;

		private string catalog;

		private string description;

		private string category;

		private string typeName;

		private string defaultValue;

		private bool nullable;

		private EvdeFen.Sql.SqlTableMeta.P meta;

		internal TableInfo2()
		{
			meta = new EvdeFen.Sql.SqlTableMeta.P();
			data = SessionBase.EmptyBytes;
			ordinal = 0;
			meta.B = "";
			tableName = "";
			schemaName = "";
			meta.g = "";
			catalog = "";
			meta.d = "";
			meta.c = "";
			meta.U = "";
			description = "";
			category = "";
			meta.e = "";
			typeName = "";
			defaultValue = "";
			nullable = false;
			meta.k = new EntryList();
		}

		public byte[] GetData()
		{
			return data;
		}

		public void SetData(byte[] value)
		{
			// The stored array comes from BufferHelper.e rather than the caller's reference
			// itself.
			data = BufferHelper.e(value);
		}

		public string GetName()
		{
			return meta.B;
		}

		public void SetName(string value)
		{
			meta.B = value;
		}

		public string GetTableName()
		{
			return tableName;
		}

		public void SetTableName(string value)
		{
			tableName = value;
		}

		public EntryList GetColumns()
		{
			return (EntryList)meta.k;
		}

		public void SetColumns(EntryList value)
		{
			meta.k = value;
		}

		public string GetSchemaName()
		{
			return schemaName;
		}

		public void SetSchemaName(string value)
		{
			schemaName = value;
		}

		public string GetAlias()
		{
			return meta.g;
		}

		public void SetAlias(string value)
		{
			meta.g = value;
		}

		public string GetCatalog()
		{
			return catalog;
		}

		public void SetCatalog(string value)
		{
			catalog = value;
		}

		public int GetOrdinal()
		{
			return ordinal;
		}

		public void SetOrdinal(int value)
		{
			ordinal = value;
		}

		public string GetRemarks()
		{
			return meta.d;
		}

		public void SetRemarks(string value)
		{
			meta.d = value;
		}

		public string GetComment()
		{
			return meta.c;
		}

		public void SetComment(string value)
		{
			meta.c = value;
		}

		public string GetDefault()
		{
			return meta.U;
		}

		public void SetDefault(string value)
		{
			meta.U = value;
		}

		public string GetDescription()
		{
			return description;
		}

		public void SetDescription(string value)
		{
			description = value;
		}

		public string GetCategory()
		{
			return category;
		}

		public void SetCategory(string value)
		{
			category = value;
		}

		public string GetKind()
		{
			return meta.e;
		}

		public void SetKind(string value)
		{
			meta.e = value;
		}

		public string GetDefaultValue()
		{
			return defaultValue;
		}

		public void SetDefaultValue(string value)
		{
			defaultValue = value;
		}

		public string GetTypeName()
		{
			return typeName;
		}

		public void SetTypeName(string value)
		{
			typeName = value;
		}

		public bool IsNullable()
		{
			return nullable;
		}

		public void SetNullable(bool value)
		{
			nullable = value;
		}

		internal static WebResponse EndResponse<T0, T1>(T1 request, T0 result, int key1, int key2) where T0 : IAsyncResult where T1 : WebRequest
		{
			return request.EndGetResponse(result);
		}

		internal static int CountQueueItems<T0>(T0 queue, char key1, int key2) where T0 : Queue
		{
			return queue.Count;
		}

	}
}

/*
 * Holds descriptive metadata for result columns, statement parameters and schemas, plus a typed
 * option set and the index options read from it. Every ColumnDescription constructor ends in the
 * one worker constructor, which fills in the fallbacks for aliases and precision.
 * ColumnDescription, ESv and SchemaDescription each rebuild the incoming property map in their
 * constructor, passing each key through ResultColumn.F, so a Copy never shares its map with the
 * original. OptionSet hands typed values to DatabaseOptions, which reads them once when built.
 * StatementParameter turns its value into literal text, choosing the format from its input formats
 * or a fixed default.
 */
using System;
using System.Collections;
using System.Globalization;

namespace kwo170n
{
	/// <summary>
	/// Column values are split between the readonly fields and the data object, and each accessor
	/// reads only one of those two places. A new attribute must be set in the worker constructor
	/// and read back from that same place.
	/// </summary>
	public sealed class ColumnDescription
	{
		public const int UNKNOWN=-99;
		public const int BINARY=1;
		/// <summary>
		/// BYTE has the same code as BINARY, so Type() cannot tell them apart. A BYTE column also
		/// gets the BINARY precision rule and the type name "binary".
		/// </summary>
		public const int BYTE=1;
		public const int BOOLEAN=3;
		public const int DATE=5;
		public const int DATETIME=6;
		public const int DECIMAL=7;
		public const int DOUBLE=8;
		public const int TINYINT=2;
		public const int SMALLINT=10;
		public const int INTEGER=11;
		public const int BIGINT=12;
		public const int FLOAT=15;
		public const int STRING=16;
		public const int TIME=17;
		public const int OBJECT=13;
		public const int TIMESPAN=9;

		public const int NONE=1000;
		public const int ANY=1001;

		/// <summary>
		/// The short constructors pass 0 here, so their columns report DEFINED_IN_SCHEMA.
		/// </summary>
		public const int DEFINED_IN_SCHEMA = 0;
		public const int DEFINED_IN_QUERY_ALL = 1;
		public const int DEFINED_IN_QUERY_PART = 2;
		public const int DEFINED_IN_USER_INPUT = 3;

		readonly string		table;
		readonly string		schema;
		readonly string		baseAlias;
		readonly string		name;
		readonly int	scale;
		readonly int	definedIn;
		readonly string		typeName;
		readonly bool		isAutoIncrement;
		readonly bool		isFilterable;
		readonly bool		isAggregate;

		/// <summary>
		/// Worked trace: this goes through the 23-argument overload with id -1, empty table,
		/// schema, catalog and base names, type STRING, size 2000 and scale 0. That overload adds
		/// precision 0, and the column ends up nullable and filterable but not a key, read-only,
		/// auto-increment, aggregate or calculated.
		/// </summary>
		public ColumnDescription(string name, string alias):this(
			-1, "","","", "","",
			name, alias,
			STRING, 2000, 0, 0,
			GetTypeName(STRING),
			false, false, false, true
			, true, false, false
			, null, null, null
		)
		{}

		/// <summary>
		/// A null alias is passed on, so the worker sets Alias() to the same string as name.
		/// </summary>
		public ColumnDescription(string name, int type, int size):this(
			-1, "","","", "","",
			name, null,
			type, size, 0, 0,
			GetTypeName(type),
			false, false, false, true
			, true, false, false
			, null, null, null
		)
		{}

		public ColumnDescription(string name, string alias, int type, int size):this(
			-1, "","","", "","",
			name, alias,
			type, size, 0, 0,
			GetTypeName(type),
			false, false, false, true
			, true, false, false
			, null, null, null
		)
		{}

		/// <summary>
		/// Only the naming values come from the caller; table, schema and catalog stay empty and id
		/// stays -1.
		/// </summary>
		public ColumnDescription(string baseName, string baseAlias, string name, string alias, int type, int size):this(
			-1, "","","",
			baseName, baseAlias, name, alias,
			type, size, 0, 0,
			GetTypeName(type),
			false, false, false, true
			, true, false, false
			, null, null, null
		)
		{}

		/// <summary>
		/// Builds a copy with a new id; every other value, precision included, is taken from other.
		/// The property map is rebuilt by the worker, so the two columns do not share it.
		/// </summary>
		public ColumnDescription(int id, ColumnDescription other):this(id, other.table, other.schema, other.data.K, other.data.j, other.baseAlias
			, other.name, other.data.u, other.data.F, other.data.d, other.data.aqb, other.scale, other.definedIn, other.typeName
			, other.data.Y, other.data.M, other.isAutoIncrement, other.data.X, other.isFilterable, other.isAggregate, other.data.S
			, other.data.h, other.data.v, other.data.l
		)
		{}

		/// <summary>
		/// Same as the id copy, except that table, baseName and baseAlias are replaced.
		/// </summary>
		public ColumnDescription(int id, string table, string baseName, string baseAlias, ColumnDescription other):this(id, table, other.schema, other.data.K, baseName, baseAlias
			, other.name, other.data.u, other.data.F, other.data.d, other.data.aqb, other.scale, other.definedIn, other.typeName
			, other.data.Y, other.data.M, other.isAutoIncrement, other.data.X, other.isFilterable, other.isAggregate, other.data.S
			, other.data.h, other.data.v, other.data.l
		)
		{}

		/// <summary>
		/// Same as the id copy, except that the base names and the name and alias are replaced.
		/// </summary>
		public ColumnDescription(int id, string baseName, string baseAlias, string name, string alias, ColumnDescription other):this(id, other.table, other.schema, other.data.K, baseName, baseAlias
			, name, alias, other.data.F, other.data.d, other.data.aqb, other.scale, other.definedIn, other.typeName
			, other.data.Y, other.data.M, other.isAutoIncrement, other.data.X, other.isFilterable, other.isAggregate, other.data.S
			, other.data.h, other.data.v, other.data.l
		)
		{}

		/// <summary>
		/// baseName is passed as both baseName and baseAlias, and name as both name and alias, so
		/// this overload cannot give a column an alias different from its name.
		/// </summary>
		public ColumnDescription(int id, string table, string schema, string catalog
			, string baseName, string name
			, int type, int size, int scale, int definedIn, string typeName
			, bool isKey, bool isReadOnly, bool isAutoIncrement, bool isNullable
			, bool isFilterable, bool isAggregate, bool isCalculated
			, string description, string remarks, nk properties
		)
		: this(id, table, schema, catalog
			, baseName, baseName, name, name
			, type, size, scale, definedIn, typeName
			, isKey, isReadOnly, isAutoIncrement, isNullable
			, isFilterable, isAggregate, isCalculated
			, description, remarks, properties
		)
		{}

		/// <summary>
		/// Keeps every value of other, its id included, and swaps in the given property map, which
		/// the worker then copies into a fresh map.
		/// </summary>
		public ColumnDescription(ColumnDescription other, nk properties):this(other.data.e, other.table, other.schema, other.data.K, other.data.j, other.baseAlias
			, other.name, other.data.u, other.data.F, other.data.d, other.data.aqb, other.scale, other.definedIn, other.typeName
			, other.data.Y, other.data.M, other.isAutoIncrement, other.data.X, other.isFilterable, other.isAggregate, other.data.S
			, other.data.h, other.data.v, properties
		)
		{}

		/// <summary>
		/// Precision is always 0 here, so for a BINARY or BYTE type the worker raises it to 1. For
		/// example, new ColumnDescription("c", BINARY, 8) ends with Precision() 1 and Size() 8.
		/// </summary>
		public ColumnDescription(int id, string table, string schema, string catalog
			, string baseName, string baseAlias, string name, string alias
			, int type, int size, int scale, int definedIn, string typeName
			, bool isKey, bool isReadOnly, bool isAutoIncrement, bool isNullable
			, bool isFilterable, bool isAggregate, bool isCalculated
			, string description, string remarks, nk properties
		)
		: this(id, table, schema, catalog
			, baseName, baseAlias, name, alias
			, type, 0, size, scale, definedIn, typeName
			, isKey, isReadOnly, isAutoIncrement, isNullable
			, isFilterable, isAggregate, isCalculated
			, description, remarks, properties
		)
		{}

		/// <summary>
		/// Holds the id, catalog, base name, alias, type, precision, size, the key, read-only,
		/// nullable and calculated flags, the description, the remarks and the property map.
		/// </summary>
		private FR.o data = new FR.o();

		//THIS IS THE REAL WORKER
		public ColumnDescription(int id, string table, string schema, string catalog
			, string baseName, string baseAlias, string name, string alias
			, int type, int precision, int size, int scale, int definedIn, string typeName
			, bool isKey, bool isReadOnly, bool isAutoIncrement, bool isNullable
			, bool isFilterable, bool isAggregate, bool isCalculated
			, string description, string remarks, nk properties
		)
		{
			this.data.e			= id;
			this.table			= table;
			this.schema			= schema;
			this.data.K			= catalog;
			this.data.j			= baseName;
			// Only null falls back to baseName; an empty string is kept as it is.
			this.baseAlias		= baseAlias == null ? baseName : baseAlias;
			this.name			= name;
			this.data.u			= alias == null ? name : alias;
			this.data.F			= type;
			// A precision of 0 would be 1 only for code 1; every other type keeps the precision it
			// was given, including 0.
			this.data.d			= (type == BINARY && precision == 0) ? 1 : precision;
			this.data.aqb		= size;
			this.scale			= scale;
			this.definedIn		= definedIn;
			this.typeName		= typeName;
			this.data.Y			= isKey;
			this.data.M			= isReadOnly;
			this.isAutoIncrement	= isAutoIncrement;
			this.data.X			= isNullable;
			this.isFilterable	= isFilterable;
			this.isAggregate	= isAggregate;
			this.data.S			= isCalculated;
			this.data.h			= description;
			this.data.v			= remarks;
			// The property map is always a fresh map, never the caller's, so later changes to the
			// passed map do not reach this column; keys are passed through ResultColumn.F before they are
			// stored.
			this.data.l			= new nk();

			// With null properties the column keeps its empty map, so the property getters below
			// still have a map to read.
			if (properties != null)
			{
				a it = (a)properties.k();
				while (it.l())
				{
					string key = (string)it.A();
					this.data.l.R(ResultColumn.F<string>(key, 557, 'Ȑ'), properties.K(key));
				}
			}
		}

		public int Id()
		{
			return this.data.e;
		}

		public string Table()
		{
			return this.table;
		}

		public string Schema()
		{
			return this.schema;
		}

		public string Catalog()
		{
			return this.data.K;
		}

		public string BaseName()
		{
			return this.data.j;
		}

		public string BaseAlias()
		{
			return this.baseAlias;
		}

		public string Name()
		{
			return this.name;
		}

		public string Alias()
		{
			return this.data.u;
		}

		public int Type()
		{
			return this.data.F;
		}

		public int Precision()
		{
			return this.data.d;
		}

		public int Size()
		{
			return this.data.aqb;
		}

		public int Scale()
		{
			return this.scale;
		}

		public int DefinedIn()
		{
			return this.definedIn;
		}

		public string TypeName()
		{
			return this.typeName;
		}

		public bool IsKey()
		{
			return this.data.Y;
		}

		public bool IsReadOnly()
		{
			return this.data.M;
		}

		public bool IsAutoIncrement()
		{
			return this.isAutoIncrement;
		}

		public bool IsNullable()
		{
			return this.data.X;
		}

		public bool IsFilterable()
		{
			return this.isFilterable;
		}

		public bool IsAggregate()
		{
			return this.isAggregate;
		}

		public bool IsCalculated()
		{
			return this.data.S;
		}

		public string Description()
		{
			return this.data.h;
		}

		public string Remarks()
		{
			return this.data.v;
		}

		/// <summary>
		/// Returns a new map on each call, so changes to the result do not reach the column. Its
		/// keys pass through ResultColumn.F once more on the way out.
		/// </summary>
		public nk GetAllProperties()
		{
			nk listAll = new nk();
			a it = (a)this.data.l.k();
			while (it.l()) {
				var k = (string)it.A();
				listAll.R(ResultColumn.F<string>(k, 371, 'Ŏ'), this.data.l.K(k));
			}

			return listAll;
		}

		public string GetProperty(string name)
		{
			String value = null;

			if ((data.l != null) && (name != null))
			{
				// The name goes through the same ResultColumn.F call used when the keys are stored, so a
				// lookup finds the key under the same form it was stored in; a null name or a
				// missing key returns null.
				string key = ResultColumn.F<string>(name, 856, 'ͥ');
				if (OrdinalKeyList.b<object, Hashtable>(data.l, key, 1, '\u0005'))
					value = (String)data.l.K(key);
			}

			return value;
		}

		/// <summary>
		/// Returns the keys in the form in which they were stored, meaning after ResultColumn.F,
		/// not as the caller first gave them.
		/// </summary>
		public string[] GetAllPropertyNames()
		{
			ng<string> someNames = new ng<string>();

			if (data.l != null)
			{
				a it = data.l.k();
				while (it.l())
				{
					someNames.Add((String)it.A());
				}
			}

			return someNames.p(typeof(string)) as string[];
		}

		/// <summary>
		/// Passes the current property map to the worker, which builds a new one, so later property
		/// changes on either column do not reach the other.
		/// </summary>
		public ColumnDescription Copy()
		{
			return new ColumnDescription(data.e, table, schema, data.K, data.j, baseAlias, name, data.u,
			data.F, data.d, data.aqb, scale, definedIn, typeName,
			data.Y, data.M, isAutoIncrement, data.X, isFilterable, isAggregate, data.S,
			data.h, data.v, data.l);
		}

		/// <summary>
		/// Maps a type code to its lower-case name. Codes without a case, such as TIMESPAN (9),
		/// UNKNOWN (-99), NONE or ANY, give an empty string.
		/// </summary>
		private static string GetTypeName(int type)
		{
			switch(type)
			{
				case 1: return "binary";
				case 3: return "boolean";
				case 5: return "date";
				case 6: return "datetime";
				
				case 7: return "decimal";
				
				case 8: return "double";
				
				case 2: return "tinyint";
				
				case 10: return "smallint";
				case 11: return "integer";
				case 12: return "bigint";
				
				case 15: return "float";
				case 16: return "string";
				case 17: return "time";
				case 13: return "object";
				default: return "";
			}
		}

		/// <summary>
		/// Returns the decryptor that algorithm creates for the given key and IV.
		/// </summary>
		internal static System.Security.Cryptography.ICryptoTransform I<T0>(T0 algorithm, byte[] key, byte[] iv, int k1, int k2) where T0 : System.Security.Cryptography.SymmetricAlgorithm
		{
			return algorithm.CreateDecryptor(key, iv);
		}

		/// <summary>
		/// The writer state of JsonWriterState: its stack of open containers and the text written so far.
		/// </summary>
		internal sealed class h
		{
			internal ObjectVector G;

			internal System.Text.StringBuilder f;
		}
	}
}

namespace kwo170n
{
	
	/// <summary>
	/// Integer codes kept as named constants; nothing in this class reads them.
	/// </summary>
	public class ESE
	{
		public const int INDEXES=0;
		public const int PRIMARY_KEY=2;
		public const int UNIQUE_KEYS=8;
	}

    public class ESR
    {
		public const int 	STDB = 1;
		public const int 	DOUBLE_BYTE = 512;
		public const int 	USERDIR = 4;
    }
}

#region classes ESF [ESF]

namespace kwo170n
{
	/// <summary>
	/// Pairs a field kind code with an optional .NET type. The three shared instances use the kind
	/// constants with no type.
	/// </summary>
	public class ESF
	{
		public const int ROWID=0;
		public const int SEQUENCENO=1;
		public const int INTERNAL=2;

		public static ESF RowId = new ESF(ROWID, null);
		public static ESF SequenceNo = new ESF(SEQUENCENO, null);
		public static ESF Internal	= new ESF(INTERNAL, null);

		public readonly int typeOfField;
		public readonly System.Type someType;
		public ESF(int typeOfField, System.Type someType)
		{
			this.typeOfField = typeOfField;
			this.someType = someType;
		}
	}
}

#endregion

namespace kwo170n
{

	/// <summary>
	/// A snapshot of index and open options, read once from an OptionSet in the constructor. Later
	/// changes to that set do not reach an existing instance.
	/// </summary>
	public sealed class DatabaseOptions
	{

		public bool	sepByColumn;
		public bool	indexInfo;
		public string[]	uniqueKeyInfo;
		public string[]	primaryKeyInfo;
		public bool	file1;
		public bool	file2;
		public string	openType;
		public bool	extended;
		public bool isRecursive;
		public string				originalOpenType;
		public string	option;
		/// <summary>
		/// Every value comes from a typed getter, so a missing key or a value of the wrong type
		/// gives the default instead of an exception.
		/// </summary>
		public DatabaseOptions(OptionSet hashtable)
		{
			sepByColumn	= hashtable.GetBool(OptionKey.RV, false);
			indexInfo			= hashtable.GetBool(OptionKey.Rp, false);
			uniqueKeyInfo			= hashtable.GetStrings(OptionKey.Fb, new String[0]);
			// With no default given, GetStrings falls back to an empty array, so primaryKeyInfo is
			// never null just because the key is absent.
			primaryKeyInfo			= hashtable.GetStrings(OptionKey.Ru);
			file1			= hashtable.GetBool(OptionKey.Fa, false);
			file2	= hashtable.GetBool(OptionKey.Fh, false);
			// With no default given, GetString falls back to "", so openType is empty rather than
			// null when the key is missing.
			openType	= hashtable.GetString(OptionKey.RN);
			extended 			= hashtable.GetBool(OptionKey.QI, false);
			// These three values are fixed and are not read from the option set.
			isRecursive		= true;
			originalOpenType = "";
			option				= null;
		}

		public bool SepByColumn()
		{
			return this.sepByColumn;
		}

		public bool IndexInfo()
		{
			return this.indexInfo;
		}

		public string[] GetUniqueKeyInfo()
		{
			return this.uniqueKeyInfo;
		}

		public string[] GetPrimaryKeyInfo()
		{
			return this.primaryKeyInfo;
		}

		public bool File1()
		{
			return this.file1;
		}

		public bool File2()
		{
			return this.file2;
		}

		public string GetOpenType()
		{
			return openType;
		}


		public bool Extended()
		{
			return this.extended;
		}
	}
}

namespace kwo170n
{
	public partial class OptionSet
	{
		/// <summary>
		/// Returns this so calls can be chained. The value goes through PutIfAbsent, so it is
		/// stored only when the OrdinalKeyList.b check on the key is false.
		/// </summary>
		public OptionSet With(OptionKey key, Object value)
		{
			PutIfAbsent(key, value);
			return this;
		}

		public string GetString(OptionKey key)
		{
			return this.GetString(key, "");
		}

		/// <summary>
		/// Gives the stored value only when it really is a string. For example, a key holding the
		/// int 5 returns defaultValue here, with no conversion.
		/// </summary>
		public string GetString(OptionKey key, string defaultValue) {
			Object value = Lookup(key);
			
			if (value is string)
			{
				return (String)value;
			}
			else
			{
				return defaultValue;
			}
		}

		public string[] GetStrings(OptionKey key)
		{
			return this.GetStrings(key, new String[0]);
		}

		/// <summary>
		/// The stored array is returned as is, not copied, so a caller that changes its elements
		/// changes what later reads return.
		/// </summary>
		public string[] GetStrings(OptionKey key, string[] defaultValue)
		{
			Object value = Lookup(key);
			if (value is string[])
			{
				return (string[])value;
			}
			else
			{
				return defaultValue;
			}
		}

		public bool GetBool(OptionKey key)
		{
			return GetBool(key, false);
		}

		/// <summary>
		/// Only a boxed bool counts; a stored string such as "true" gives defaultValue.
		/// </summary>
		public bool GetBool(OptionKey key, bool defaultValue)
		{
			Object value = Lookup(key);
			
			if (value is bool)
			{
				return (bool)value;
			}
			else
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// -1 is the default, so a stored -1 looks the same as a missing or non-int value.
		/// </summary>
		public int GetInt(OptionKey key)
		{
			return GetInt(key, -1);
		}

		public int GetInt(OptionKey key, int defaultValue)
		{
			Object value = Lookup(key);
			
			if (value is int)
			{
				return (int)value;
			}
			else
			{
				return defaultValue;
			}
		}

		public Object Get(OptionKey key)
		{
			return this.Lookup(key);
		}

		// The short names the callers use for the getters above.
		public string Q(OptionKey key)
		{
			return GetString(key);
		}

		public string L(OptionKey key, string defaultValue)
		{
			return GetString(key, defaultValue);
		}

		public string[] J(OptionKey key)
		{
			return GetStrings(key);
		}

		public string[] i(OptionKey key, string[] defaultValue)
		{
			return GetStrings(key, defaultValue);
		}

		public bool i(OptionKey key)
		{
			return GetBool(key);
		}

		public bool f(OptionKey key, bool defaultValue)
		{
			return GetBool(key, defaultValue);
		}

		public int v(OptionKey key)
		{
			return GetInt(key);
		}

		/// <summary>
		/// Each call builds a new DatabaseOptions from the current entries.
		/// </summary>
		public DatabaseOptions ToIndexInfo()
		{
			return new DatabaseOptions(this);
		}

		public void Clear()
		{
			FLS.K<Hashtable>(this.entries, 106, 29);
		}

		/// <summary>
		/// Unlike With, there is no OrdinalKeyList.b check before the t call, so each key of specs
		/// is written whatever this set already holds for it.
		/// </summary>
		public void AddAll(OptionSet specs)
		{
			a it = specs.entries.c();
			while (it.l())
			{
				OptionKey key = (OptionKey)it.A();
				this.entries.t(key, specs.entries.e(key));
			}
		}

		private void PutIfAbsent(OptionKey key, Object value)
		{
			if (!OrdinalKeyList.b<object, Hashtable>(this.entries, key, 273, 'ĕ'))
				this.entries.t(key, value);
		}

		/// <summary>
		/// Gives null when the OrdinalKeyList.b check is false, and the typed getters then turn
		/// that null into their default.
		/// </summary>
		private Object Lookup(OptionKey key)
		{
			Object ret;
			if (OrdinalKeyList.b<object, Hashtable>(this.entries, key, 278, 'Ē'))
			{
				ret = this.entries.e(key);
			}
			else
			{
				ret = null;
			}
			return ret;
		}

		/// <summary>
		/// The single store behind every getter and writer of OptionSet.
		/// </summary>
		private nn<OptionKey, object> entries = new nn<OptionKey, object>();
	}
}

namespace kwo170n
{
	
	/// <summary>
	/// Describes a parameter with its name, original name, texts, flags, type code, .NET type name,
	/// size and string properties. Its property map is handled like ColumnDescription's.
	/// </summary>
	public sealed class ESv
	{
		public const int KIND_DEFAULT = 0;
		public const int KIND_INPUT = 1;
		public const int KIND_OUTPUT = 2;
		public const int KIND_BOTH = 3;

		/* Read Only */
		public readonly string name;
		public readonly string originalName;
		public readonly string description;
		public readonly string h1;
		public readonly string h2;
		public readonly string dotNetType;

		public readonly bool	mandatory;
		public readonly bool	example;
		public readonly int	type;
		public readonly int	size;
		public readonly nk properties;

		public ESv(string name, string originalName, string description, string h1, string h2, bool isMandatory, bool isExample, int type, string dotNetType, int size, nk properties)
		{
			this.name				= name;
			this.originalName			= originalName;
			this.description	= description;
			this.h1			= h1;
			this.h2			= h2;
			this.mandatory			= isMandatory;
			this.example				= isExample;
			this.type				= type;
			this.dotNetType		= dotNetType;
			this.size				= size;
			// A new map is built even when properties is null, so GetAllProperties and
			// GetAllPropertyNames always have a map to read.
			this.properties	= new nk();
			if (properties != null)
			{
				a it = properties.k();
				while (it.l())
				{
					var key = (String)it.A();
					this.properties.R(ResultColumn.F<string>(key, 94, 'c'), properties.K(key));
				}
			}
			
		}

		public string getName()
		{
			return this.name;
		}

		public string getOriginalName()
		{
			return originalName;
		}

		public string getDescription()
		{
			return description;
		}

		public string getH1()
		{
			return this.h1;
		}

		public string getH2()
		{
			return this.h2;
		}

		public int getType()
		{
			return this.type;
		}

		public string getDotNetType()
		{
			return dotNetType;
		}

		public bool isMandatory()
		{
			return this.mandatory;
		}

		public bool isExample()
		{
			return this.example;
		}

		public int getSize()
		{
			return this.size;
		}

		
		public nk GetAllProperties()
		{
			nk listAll = new nk();
			a it = this.properties.k();
			while (it.l())
			{
				String k = (string)it.A();
				listAll.R(ResultColumn.F<string>(k, 176, '\u008D'), this.properties.K(k));
			}

			return listAll;
		}

		public string GetProperty(string name)
		{
			String value = null;

			if ((properties != null) && (name != null))
			{
				// The lookup key goes through the same ResultColumn.F call used for stored keys,
				// so names match the stored form.
				string key = ResultColumn.F<string>(name, 430, 'Ɠ');
				if (OrdinalKeyList.b<object, Hashtable>(properties, key, 978, 'ϖ'))
					value = (String)properties.K(key);
			}

			return value;
		}

		public string[] GetAllPropertyNames()
		{
			ng<string> someNames = new ng<string>();

			if (properties != null)
			{
				a it = properties.k();
				while (it.l())
				{
					someNames.Add((String)it.A());
				}
			}

			return someNames.p(typeof(string)) as string[];
		}


		public ESv Copy()
		{
			// The constructor rebuilds the property map from this one, so the copy does not share
			// the map.
			return new ESv(name, originalName, description, h1, h2, mandatory, example, type, dotNetType, size, properties);
		}
	}

	/// <summary>
	/// Param.
	/// </summary>
	public class StatementParameter
	{
		/// <summary>
		/// Used when no input format has been set, or when the set array is empty.
		/// </summary>
		private const string defaultFormat="yyyy-MM-dd HH:mm:ss";

		/// <summary>
		/// Direction values; the two shorter constructors use INPUT.
		/// </summary>
		public const int INPUT=0;
		public const int SAVE=1;
		public const int RESULTSET=2;

		private object value;

		public StatementParameter(string name, object value):this(name, 16, 0, value)
		{}

		public StatementParameter(string name, int type, object value):this(name, type, 0, value)
		{}

		/// <summary>
		/// Only the first element is used, by getValueAsLiteral. The array is kept by reference,
		/// not copied.
		/// </summary>
		private string[] inputFormats = null;
		private MelmeTro.DbOps.ListTables.V info=new MelmeTro.DbOps.ListTables.V();

		/// <summary>
		/// name and direction are kept in info; the shorter constructors default to type 16, which
		/// is STRING in ColumnDescription, and direction 0, which is INPUT.
		/// </summary>
		public StatementParameter(string name, int type, int direction, object value)
		{
			this.info.v = name;
			this.info.g = type;
			this.info.W = direction;
			this.value		= value;
		}

		public string getName()
		{
			return this.info.v;
		}

		public void setName(string name)
		{
			this.info.v = name;
		}

		public int getType()
		{
			return this.info.g;
		}

		public void setType(int type)
		{
			this.info.g = type;
		}

		public int getDirection()
		{
			return this.info.W;
		}

		public object getValue()
		{
			return this.value;
		}

		public void setValue(object value)
		{
			this.value = value;
		}

		public void setDirection(int direction)
		{
			this.info.W = direction;
		}

		public void setInputFormats(string[] ifs)
		{
			inputFormats = ifs;
		}

		public string getValueAsLiteral()
		{
			// Uses the culture returned by nMw.f for the conversion.
			return getValueAsLiteral(nMw.f('\u009D', 128));
		}

		/// <summary>
		/// A null value gives null, not an empty string, and a string value is returned unchanged,
		/// without any format applied.
		/// </summary>
		public string getValueAsLiteral(CultureInfo culture)
		{
			string ret;
			if (this.value == null)
			{
				ret = null;
			}
			else if (this.value is string)
			{
				ret = (string)this.value;
			}
			else
			{
				// For example, with inputFormats {"dd.MM.yyyy", "yyyy"} only "dd.MM.yyyy" is used;
				// with null or an empty array the pattern is "yyyy-MM-dd HH:mm:ss".
				ret = Format(this.value, culture, inputFormats != null && inputFormats.Length > 0 ? inputFormats[0] : defaultFormat);
			}
			return ret;
		}

		/// <summary>
		/// The copy gets name, type, direction and the same value object. inputFormats is not
		/// passed, so the copy uses defaultFormat until setInputFormats is called.
		/// </summary>
		public object Copy()
		{
			return new StatementParameter(info.v, info.g, info.W, value);
		}

		/// <summary>
		/// The order of the tests matters: DateTime implements IFormattable, so it must be tested
		/// before the IFormattable branch, or it would be formatted with a null format and lose the
		/// pattern.
		/// </summary>
		private static string Format(object value, CultureInfo culture, string format)
		{
			string ret;
			if (value == null)
			{
				// getValueAsLiteral returns early on null, so this branch is reached only from
				// other callers of Format.
				ret = "";
			}
			else if (value is Asn1Codec.DateValue)
			{
				// The format is applied only to DateValue and DateTime values; other IFormattable values
				// such as numbers get the culture alone and a null format.
				ret = ((Asn1Codec.DateValue)value).FormatPattern(format);
			}
			else if (value is DateTime)
			{
				ret = ((DateTime)value).ToString(format, culture);
			}
			else if (value is IFormattable)
			{
				ret = ((IFormattable)value).ToString(null, culture);
			}
			else if (value is byte[])
			{
				ret = ToHex((byte[])value);
			}
			else
			{
				ret = nXk.Y<object>(value, 131, 'Î');
			}
			return ret;
		}
	
		/// <summary>
		/// Writes two lower-case hex digits per byte, high nibble first. For example, {0x0A, 0xFF}
		/// gives 0x0A&gt;&gt;4=0 then 0x0A&amp;0x0F=10, which is "0a", then "ff", so the result is
		/// "0aff".
		/// </summary>
		private static string ToHex(byte[] data)
		{
			string result;
			if (data == null)
			{
				result = "";
			}
			else
			{
				EF r = new EF();
				int i = 0;
				while (i < data.Length)
				{
					r.l(hexDigits[(data[i] & 0xf0) >> 4]);
					r.l(hexDigits[data[i] & 0x0f]);
					i++;
				}
				result = nXk.Y<object>(r, 127, '2');
			}
			return result;
		}

		/// <summary>
		/// Indexed by a nibble value from 0 to 15, so the lookup never goes out of range.
		/// </summary>
		private static char[] hexDigits = {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f'};
	}

	/// <summary>
	/// A list of statement parameters that can make a deep copy of itself.
	/// </summary>
	public sealed class StatementParameterList : CloneableList<StatementParameter>
	{
		/// <summary>
		/// Each element is copied through StatementParameter.Copy, so the new list holds new
		/// parameter objects that share only their value objects. The using block disposes the
		/// enumerator even if a copy throws.
		/// </summary>
		public object Copy()
		{
			StatementParameterList pvm = new StatementParameterList();

			using (CloneableListEnumerator<StatementParameter> it = this.g())
			{
				while (it.MoveNext())
				{
					StatementParameter c = it.i;
					pvm.Add((StatementParameter)c.Copy());
				}
			}
			return pvm;
		}
	}
}

namespace kwo170n
{

	/// <summary>
	/// Holds an instruction target, a header and string properties. Its property map is handled
	/// like ColumnDescription's.
	/// </summary>
	public sealed class SchemaDescription
	{
		public readonly string instructionFor;
		public readonly string header;
		public readonly nk properties;
		public SchemaDescription(string instructionFor, string header, nk h)
		{
			this.instructionFor		= instructionFor;
			this.header			= header;
			// The map is always new, so later changes to h do not reach this object.
			this.properties				= new nk();
			if (h != null)
			{
				a it = h.k();
				while (it.l())
				{
					String key = (string)it.A();
					this.properties.R(ResultColumn.F<string>(key, 522, 'ȷ'), h.K(key));
				}
			}
		}

		public string getInstructionFor()
		{
			return instructionFor;
		}

		public string getHeader()
		{
			return this.header;
		}

		/// <summary>
		/// The schema name (the second constructor value), under the name its callers use.
		/// </summary>
		public string r()
		{
			return this.header;
		}

		public nk GetAllProperties()
		{
			nk answ = new nk();
			a it = properties.k();

			while (it.l())
			{
				var h = (String)it.A();
				answ.R(ResultColumn.F<string>(h, 881, '͌'), properties.K(h));
			}

			return answ;
		}

		public string GetProperty(string name)
		{
			String o = null;
			if (properties != null && name != null)
			{
				// Normalised the same way as the stored keys, so a lookup matches them; a null
				// name returns null.
				string key = ResultColumn.F<string>(name, 109, 'P');
				if (OrdinalKeyList.b<object, Hashtable>(properties, key, 523, 'ȏ'))
				{
					o = (String)properties.K(key);
				}
			}
			return o;
		}

		public string[] GetAllPropertyNames()
		{
			ng<String> names = new ng<string>();
			if (properties != null)
			{
				a it = properties.k();
				while (it.l())
				{
					names.Add((String)it.A());
				}
			}
			return names.p(typeof(string)) as string[];
		}

		/// <summary>
		/// The constructor rebuilds the properties, so the copy gets its own map.
		/// </summary>
		public SchemaDescription Copy()
		{
			return new SchemaDescription(instructionFor, header, properties);
		}
	}
}

using System;
using MelmeTro.DbOps.ListTables;

namespace MelmeTro.Data
{
	/// <summary>
	/// Base object that defines database functions.
	/// </summary>
	internal abstract class DbFunction : ITypeOps
	{
		/// <summary>
		/// The function code is the type code GetDataType falls back to; -99 means no type of its
		/// own.
		/// </summary>
		private readonly int code;

		public abstract Object Execute(Object[] args);

		private DbFunctionArgs lib = new DbFunctionArgs ();

		// Create a database function with the minimum and maximum number of arguments.
		public DbFunction(String fnName, int fnCode, int min, int max)
		{
			lib.func = fnName;
			this.code = fnCode;
			lib.minArg = min;
			lib.maxArg = max;
		}

		public String Description ()
		{
			return lib.func;
		}

		public int FunctionCode()
		{
			return code;
		}

		public int MaxArguments()
		{
			return lib.maxArg;
		}

		public int MinArguments()
		{
			return lib.minArg;
		}

		public virtual bool IsNative()
		{
			return false;
		}
	}

	/// <summary>
	/// A function that is passed on to the underlying database.
	/// </summary>
	internal sealed class NativeFunction : DbFunction
	{
		public NativeFunction(String fnName, int fnCode, int min, int max) : base(fnName, fnCode, min, max) {}

		public override Object Execute(Object[] args)
		{
			return null;
		}

		public override bool IsNative()
		{
			return true;
		}

		public int GetDataType(SqlFunctionExpression func, SqlExpression operand)
		{
			// If there is a cast on the outside, use its type.
			SqlCast funcCast = func.GetCast();
			if (funcCast != null && funcCast.GetDataType() != null)
			{
				int funcType = funcCast.GetDataType().GetCode();
				// -99 means the cast gives no usable type, so the operand is used instead.
				if (funcType != -99)
					return funcType;
			}

			if (operand is SqlValueExpression)
			{
				object value = ((SqlValueExpression) operand).GetValue();
				return (value as SqlTypedValue).GetTypeCode();
			}

			if (operand is SqlColumnExpression || operand is SqlFunctionExpression)
			{
				SqlCast operandCast = ((SqlTypedExpression) operand).GetCast();
				if (operandCast != null && operandCast.GetDataType() != null)
				{
					// SUM widens a cast operand type: 2 becomes 11, and 10 or 11 becomes 12. Other
					// codes pass through unchanged.
					if (StringOps.Matches(Description(), "SUM"))
					{
						int operandType = operandCast.GetDataType().GetCode();
						switch (operandType)
						{
							case 2:
								return 11;
							case 10:
							case 11:
								return 12;
							default:
								return operandType;
						}
					}
					// A function other than SUM returns its own code here, even when the operand
					// has a cast.
					return FunctionCode();
				}
			}

			return FunctionCode();
		}
	}

	/// <summary>
	/// Returns the SCOPE_IDENTITY() for the connection, or null if there is none.
	/// </summary>
	internal sealed class ScopeIdentityFunction : DbFunction
	{
		public const string NAME = "SCOPE_IDENTITY";
	
		/// <summary>
		/// The declared range is 0 to 0 arguments, but Execute only acts when at least two are
		/// passed, with the command in args[0].
		/// </summary>
		public ScopeIdentityFunction() : base(NAME, 16, 0, 0) {}

		public override Object Execute(Object[] args)
		{
			// If args are set
			if (args != null && args.Length >= 2)
			{
				// Get command
				NativeCommand cmd = (NativeCommand) args[0];
				if (cmd != null)
				{
					// Get the connection manager of the command's connection
					EvdeFenConnectionManager dbCon = cmd.GetConnection() as EvdeFenConnectionManager;
					if (dbCon != null)
					{
						// Get the identity query
						IdentityQuery identityQuery = dbCon.GetIdentityQuery();
						if (identityQuery != null)
						{
							try
							{
								// Any failure while running or reading the identity query makes
								// the function return null.
								RawResult dbReader = dbCon.ExecuteRaw(identityQuery.GetCommandText(), identityQuery.GetParameters(), identityQuery.GetTimeout());
								// Iterate over the result
								for (int i = 0; i < dbReader.FieldCount(); i++)
								{
									if (dbReader.HasValue(i))
									{
										Object dbValue = dbReader.GetValue(i);
										Object rows = identityQuery.GetRows();
										// The field value is used as a column name, lower-cased,
										// and looked up in the first row of the query's rows.
										if (rows is ObjectList<ResultRow> && ((ObjectList<ResultRow>) rows).Count() > 0 && (String) dbValue != null)
										{
											// Get the identity value
											return ((ObjectList<ResultRow>) rows).Get(0).GetValue(((String) dbValue).ToLower());
										}
									}
								}
							}
							catch (Exception) { }
						}
					}
				}
			}
			return null;
		}
	}

	internal sealed class CastFunction : PostFunction
	{
		public const string NAME = "CAST";

		/// <summary>
		/// CAST takes 2 to 255 arguments: the value, the type name, and optionally a length and a
		/// scale.
		/// </summary>
		public CastFunction () : base (NAME, -99, 2, 255) {}

		public override Object Execute(Object[] args)
		{
			return (args != null && args.Length > 0) ? args[0] : null;
		}

		public override bool IsNative ()
		{
			return false;
		}

		/// <summary>
		/// Returns the data type as an integer to be stored in our Metadata tables.
		/// </summary>
		public static int GetDataType(object[] args)
		{
			String type = ((String) args[1]).ToLower();
			String strType;
			
			// The order of the checks matters. "datetime" must be tested before the "date" prefix,
			// and the "int" prefix also matches names such as "integer". Names that match nothing,
			// such as "smallint", throw.
			if (type == "varchar" || type == "string" || type == "nvarchar" || type == "nchar")
				strType = "string";
			else if (type.StartsWith("short"))
				strType = "short";
			else if (type.StartsWith("int"))
				strType = "int";
			else if (type == "long" || type == "bigint")
				strType = "long";
			else if (type == "float")
				strType = "float";
			else if (type == "double" || type == "real")
				strType = "double";
			else if (type == "decimal")
				strType = "decimal";
			else if (type == "bool" || type == "boolean")
				strType = "boolean";
			else if (type.StartsWith("datetime") || type == "timestamp")
				strType = "datetime";
			else if (type.StartsWith("date"))
				strType = "date";
			else if (type.Equals("time"))
				strType = "time";
			else 
				throw SqlErrors.Create("sql:function", "Unknown datatype: {0}.", new object[]{type});

            int val = DataTypeConverter.Get(strType);
			return val;
		}

		/// <summary>
		/// The intended length of this field, or -1 if the length is not provided.
		/// </summary>
		public static int GetLength(object[] args)
		{
			int retVal;
			try
			{
				if (args.Length >= 3)
				{
					// The length is args[2]; -1 is passed as the fallback for values that cannot
					// be converted.
					retVal = NumOps.ConvertToInt(args[2], -1);
				}
				else
				{
					retVal = -1;
				}
			}
			catch (Exception ex)
			{
				throw new Exception(ExceptionFormatter.GetMessage(ex));
			}
			
			return retVal;
		}

		/// <summary>
		/// The intended scale of this field, or -1 if the scale is not provided.
		/// </summary>
		public static int GetScale(object[] args)
		{
			int retVal;
			try
			{
				if (args.Length >= 4)
				{
					// The scale is args[3], with the same -1 fallback.
					retVal = NumOps.ConvertToInt(args[3], -1);
				}
				else
				{
					retVal = -1;
				}
			}
			catch (Exception ex)
			{
				throw new Exception(ExceptionFormatter.GetMessage(ex));
			}

			return retVal;
		}
	}

	/// <summary>
	/// The base of all aggregate functions.
	/// </summary>
	internal abstract class AggregateFunction : PostFunction
	{
		public override abstract Object Execute(object[] args);

		/// <summary>
		/// Aggregates take exactly one argument.
		/// </summary>
		public AggregateFunction(String fnName, int fnCode) : base(fnName, fnCode, 1, 1) {}

		public override bool IsAggregate()
		{
			return true;
		}

		public virtual int GetDataType(SqlFunctionExpression func, SqlExpression operand)
		{
			// If there is a cast on the outside, use its type.
			SqlCast funcCast = func.GetCast();
			if (funcCast != null && funcCast.GetDataType() != null)
			{
				int funcType = funcCast.GetDataType().GetCode();
				if (funcType != -99)
					return funcType;
			}

			// Otherwise, default to the type of the value in which we're aggregating.
			int retType;

			if (operand is SqlValueExpression)
		    {
		        object value = ((SqlValueExpression) operand).GetValue();
		        retType = (value as SqlTypedValue).GetTypeCode();
            }
			else
			{
				if (operand is SqlColumnExpression)
				{
					SqlCast operandCast = ((SqlColumnExpression) operand).GetCast();
					if (operandCast != null && operandCast.GetDataType() != null)
						return operandCast.GetDataType().GetCode();
				}
				retType = FunctionCode();
			}

			return retType;
		}
	}

	/// <summary>
	/// Returns the count of all values in the result set.
	/// </summary>
	internal sealed class CountFunction : AggregateFunction
	{
		public CountFunction() : base ("COUNT", 11) {}

		public override Object Execute(object[] args)
		{
			// Returns 1 for every call, whatever the arguments.
			return 1;
		}

		public override bool IsNative()
		{
			return false;
		}
	}

	/// <summary>
	/// Returns the count of all values in the result set.
	/// </summary>
	internal sealed class CountBigFunction : AggregateFunction
	{
		public CountBigFunction() : base ("COUNT_BIG", 12) {}

		public override Object Execute(object[] args)
		{
			return 1;
		}

		public override bool IsNative()
		{
			return false;
		}
	}

	/// <summary>
	/// Gets the sum of a column.
	/// </summary>
	internal sealed class SumFunction : AggregateFunction
	{

		/// <summary>
		/// -99 gives SUM no fixed type, so its type comes from the operand or the cast.
		/// </summary>
		public SumFunction() : base("SUM", -99) {}

		public override Object Execute(object[] args)
		{
			return (args != null && args.Length > 0) ? args[0] : null;
		}

		public override bool IsNative()
		{
			return false;
		}
	}
}

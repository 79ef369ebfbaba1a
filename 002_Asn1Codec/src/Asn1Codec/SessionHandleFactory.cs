using System;
using System.Data;
using System.Globalization;

namespace Asn1Codec
{
	/// <summary>
	/// The command of a ConnectionManager connection: binds each CommandParameter to a parameter of
	/// the provider's own command and reads output values back by name.
	/// </summary>
	internal sealed class SessionHandleFactory : DbCommandBase
	{
		public SessionHandleFactory(DbConnectionWrapper c) : base(c)
		{
		}

		/// <summary>
		/// The ordinal gives the direction (1 input, 2 output, 6 return value), the size field the
		/// DbOps type code, and the direction field the column size (-1 for none). A parameter with
		/// no name is bound by position only.
		/// </summary>
		protected override void BindParameter(IDbCommand cmd, CommandParameter param, int index)
		{
			IDbDataParameter p = cmd.CreateParameter();
			if (param.GetParamName() != null)
			{
				p.ParameterName = param.GetParamName();
			}

			switch (param.GetOrdinal())
			{
				case 2:
					p.Direction = ParameterDirection.Output;
					break;
				case 6:
					p.Direction = ParameterDirection.ReturnValue;
					break;
				default:
					p.Direction = ParameterDirection.Input;
					break;
			}

			object value = param.GetParamValue();
			switch (param.GetSize())
			{
				case 1:
					p.DbType = DbType.String;
					break;
				case 2:
					p.DbType = DbType.Decimal;
					value = ToType(value, typeof(decimal));
					break;
				case 14:
					p.DbType = DbType.Int64;
					value = ToType(value, typeof(long));
					break;
				case 3:
					p.DbType = DbType.Double;
					value = ToType(value, typeof(double));
					break;
				case 5:
					p.DbType = DbType.DateTime;
					break;
				case 8:
					p.DbType = DbType.Date;
					break;
				case 9:
					p.DbType = DbType.Time;
					break;
				case 4:
				case 7:
				case 10:
				case 11:
				case 12:
					p.DbType = DbType.Binary;
					break;
			}

			if (param.GetDirection() > 0)
			{
				p.Size = param.GetDirection();
			}

			if (p.Direction == ParameterDirection.Input)
			{
				p.Value = value == null ? DBNull.Value : value;
			}
			cmd.Parameters.Add(p);
		}

		protected override object ReadOutput(IDbCommand cmd, string name)
		{
			if (!cmd.Parameters.Contains(name))
			{
				return null;
			}
			object value = ((IDataParameter)cmd.Parameters[name]).Value;
			return value == DBNull.Value ? null : value;
		}

		/// <summary>
		/// A number given as text is sent as that number; an empty text is left for the provider.
		/// </summary>
		private static object ToType(object value, Type type)
		{
			string text = value as string;
			if (text == null || text.Length == 0)
			{
				return value;
			}
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}
	}
}

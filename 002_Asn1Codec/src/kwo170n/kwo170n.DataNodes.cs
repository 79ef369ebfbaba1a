/*
 * Wraps database access in provider-neutral objects: a connection holder, a command that binds
 * parameters and runs SQL, result sources over data readers, and a helper that quotes identifier
 * names. A command gets its IDbConnection from its connection holder and creates an IDbCommand
 * from it. It binds each Epj parameter through the subclass's xp hook and then executes. A query
 * returns either one reader-backed EpT or, for stored procedures whose output parameters carry
 * result sets, an Epp that steps through one EpT per such parameter. yy then copies output values
 * into an EpH's name/value lists from the command K left open, so r should run after it to dispose
 * that command.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Text;

namespace kwo170n
{
	/// <summary>
	/// Base for a result source: abstract row and column accessors, an optional name, a closed
	/// flag, and two parallel lists of extra name/value pairs that T fills.
	/// </summary>
	public abstract class EpH
	{
		/// <summary>
		/// Set once any name/value pair has been added through T; i() reports it.
		/// </summary>
		protected bool j;

		/// <summary>
		/// t holds the names and v the values at matching indexes, so C(k) and H(k) describe the
		/// same pair.
		/// </summary>
		protected p t;

		protected p v;

		/// <summary>
		/// Closed flag for sources without a reader of their own; qY sets it and the base qR
		/// returns it.
		/// </summary>
		protected internal bool dzq;

		private EdY.SharedText nameHolder;

		public abstract bool qe();

		public virtual bool qI()
		{
			return false;
		}

		public virtual bool qR()
		{
			return this.dzq;
		}

		public virtual void qY()
		{
			this.dzq = true;
		}

		public abstract int qc();

		public abstract string pM(int index);

		public abstract object pF(int index);

		public abstract string pV(int index);

		public abstract string pz(int index);

		public bool i()
		{
			return this.j;
		}

		public virtual void r(string sName)
		{
			this.nameHolder.F = sName;
		}

		/// <summary>
		/// Returns null until r has stored a name.
		/// </summary>
		public virtual string qk()
		{
			return this.nameHolder.F as string;
		}

		public int w()
		{
			// Counts entries in the name list; T feeds both lists in the same call, so this is
			// also the value count.
			return this.t.R();
		}

		public string C(int index)
		{
			return (string)this.t.c(index);
		}

		public object H(int index)
		{
			return this.v.c(index);
		}

		public void T(string sName, object value)
		{
			// Name and value are handled together so their indexes stay aligned; j is set only
			// after both.
			ListAddProxy.R<object, ArrayList>(this.t, sName, 163, 192);
			ListAddProxy.R<object, ArrayList>(this.v, value, 577, 546);
			this.j = true;
		}

		protected EpH()
		{
			// A fresh instance has no name, no pairs and is not closed.
			this.nameHolder = new EdY.SharedText();
			this.nameHolder.F = null;
			this.j = false;
			this.t = new p();
			this.v = new p();
			this.dzq = false;
		}
	}
}
namespace kwo170n
{
	/// <summary>
	/// Composite result source holding several EpH children and a cursor over them; each row and
	/// column accessor forwards to the child at position, and qI moves to the next child.
	/// </summary>
	internal sealed class Epp : EpH
	{
		/// <summary>
		/// Stays null until T is first called; w() uses that to tell whether any child was added.
		/// </summary>
		private p recordsets = null;

		/// <summary>
		/// Index of the child that accessors forward to; starts at the first child.
		/// </summary>
		private int position = 0;

		public void T(EpH item)
		{
			// The list is created even when item is null, so a call with null still makes w()
			// return false.
			if (this.recordsets == null)
			{
				this.recordsets = new p();
			}
			if (item != null)
			{
				ListAddProxy.R<object, ArrayList>(this.recordsets, item, 247, 148);
			}
		}

		public override bool qe()
		{
			EpH containNamedRecordset = this.CurrentRecordset();
			// With no current child, reads report no more rows, qc gives 0 and the string and
			// object reads give null.
			return containNamedRecordset != null && containNamedRecordset.qe();
		}

		public override int qc()
		{
			EpH containNamedRecordset = this.CurrentRecordset();
			return (containNamedRecordset != null) ? containNamedRecordset.qc() : 0;
		}

		public override string pM(int index)
		{
			EpH containNamedRecordset = this.CurrentRecordset();
			return (containNamedRecordset != null) ? containNamedRecordset.pM(index) : null;
		}

		public override object pF(int index)
		{
			EpH containNamedRecordset = this.CurrentRecordset();
			return (containNamedRecordset != null) ? containNamedRecordset.pF(index) : null;
		}

		public override string pV(int index)
		{
			EpH containNamedRecordset = this.CurrentRecordset();
			return (containNamedRecordset != null) ? containNamedRecordset.pV(index) : null;
		}

		public override string pz(int index)
		{
			EpH containNamedRecordset = this.CurrentRecordset();
			return (containNamedRecordset != null) ? containNamedRecordset.pz(index) : null;
		}

		public override string qk()
		{
			EpH containNamedRecordset = this.CurrentRecordset();
			return (containNamedRecordset != null) ? containNamedRecordset.qk() : null;
		}

		public override bool qR()
		{
			// Reports the closed state of the first non-null child only; with no children it
			// counts as closed. Example: children [null, A] returns A.qR().
			if (this.recordsets != null)
			{
				int i = 0;
				while (i < this.recordsets.R())
				{
					EpH objRecordSet = (EpH)this.recordsets.c(i);
					if (objRecordSet != null)
					{
						return objRecordSet.qR();
					}
					i++;
				}
			}
			return true;
		}

		public override void qY()
		{
			// Closes every non-null child, unlike qR, which looks at just the first.
			if (this.recordsets != null)
			{
				int i = 0;
				while (i < this.recordsets.R())
				{
					EpH objRecordSet = (EpH)this.recordsets.c(i);
					if (objRecordSet != null)
					{
						objRecordSet.qY();
					}
					i++;
				}
			}
		}

		public override bool qI()
		{
			// Advances only while another child exists. Example with 3 children: position goes 0
			// to 1 to 2, and the third call returns false, leaving position at 2.
			if (this.position + 1 < this.recordsets.R())
			{
				this.position++;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Hides the base w(); true means T was never called, which Epw.K uses to choose between
		/// returning this composite or a plain reader wrapper.
		/// </summary>
		public new bool w()
		{
			return this.recordsets == null;
		}

		private EpH CurrentRecordset()
		{
			// Keeps a position outside 0..count-1 from indexing the list.
			if (this.position > -1 && this.position < this.recordsets.R())
			{
				return (EpH)this.recordsets.c(this.position);
			}
			return null;
		}
	}
}
namespace kwo170n
{
	/// <summary>
	/// Result source over one IDataReader; a null reader acts as an empty, closed source.
	/// </summary>
	internal sealed class EpT : EpH
	{
		private nkO.y readerHolder;

		public EpT(IDataReader drRow)
		{
			this.readerHolder = new nkO.y();
			this.readerHolder.f = drRow;
		}

		public override bool qe()
		{
			// Advances the reader one row; false once rows run out or when there is no reader.
			return this.readerHolder.f != null && this.readerHolder.f.Read();
		}

		public override bool qR()
		{
			return this.readerHolder.f == null || this.readerHolder.f.IsClosed;
		}

		public override void qY()
		{
			// After this, qR is true and the guarded accessors return null or 0.
			if (this.readerHolder.f != null)
			{
				this.readerHolder.f.Close();
			}
			this.readerHolder.f = null;
		}

		public override int qc()
		{
			return (this.readerHolder.f == null) ? 0 : this.readerHolder.f.FieldCount;
		}

		public override string pM(int index)
		{
			return (this.readerHolder.f == null) ? null : this.readerHolder.f.GetName(index);
		}

		public override object pF(int index)
		{
			if (this.readerHolder.f == null)
			{
				return null;
			}
			string dataTypeName = this.readerHolder.f.GetDataTypeName(index);
			// CLOB columns are read as a string and passed with an encoding through EFX.L rather
			// than returned raw; a non-string CLOB value gives null.
			if (StringEqualsProxy.Q<string, string>(dataTypeName, "CLOB", 607, 613))
			{
				string text = this.readerHolder.f.GetValue(index) as string;
				if (text != null)
				{
					return EFY.L<Encoding, string>(nHC.T(66, 'f'), text, 114, 16);
				}
				return null;
			}
			return this.readerHolder.f.GetValue(index);
		}

		public override string pV(int index)
		{
			if (this.readerHolder.f == null)
			{
				return null;
			}
			// Null columns become an empty string, so GetString is never called on a null column.
			if (this.readerHolder.f.IsDBNull(index))
			{
				return string.Empty;
			}
			return this.readerHolder.f.GetString(index);
		}

		public override string pz(int index)
		{
			return (this.readerHolder.f == null) ? null : this.readerHolder.f.GetDataTypeName(index);
		}

		public override bool qI()
		{
			return this.readerHolder.f.NextResult();
		}
	}
}
namespace kwo170n
{
	/// <summary>
	/// Describes one command parameter: a direction code, a name, a value, a type code and a second
	/// direction value, plus getters that convert the value to a typed form.
	/// </summary>
	public class Epj
	{
		private int paramType;

		private int paramDirection;

		private Poly1305Events.p details = new Poly1305Events.p();

		public Epj(int nDirection, string sParamName, object objParamValue, int nParamType, int nParamDirection)
		{
			// nDirection is returned by y() and is what Epw checks (1 input, 2 output);
			// nParamDirection is kept separately and returned by C().
			this.details.b = nDirection;
			this.details.a = sParamName;
			this.details.L = objParamValue;
			this.paramType = nParamType;
			this.paramDirection = nParamDirection;
		}

		public int y()
		{
			return this.details.b;
		}

		public string D()
		{
			return this.details.a as string;
		}

		public object X()
		{
			return this.details.L;
		}

		public int C()
		{
			return this.paramDirection;
		}

		/// <summary>
		/// Type code; Epw treats 13 as an output parameter whose value is a result set.
		/// </summary>
		public int f()
		{
			return this.paramType;
		}

		/// <summary>
		/// Each typed getter below returns null when the value is null or equals "". A value that
		/// is already of the target type is returned as is. Otherwise the value must be a string,
		/// and a failed parse is rethrown as Asn1Codec.LocalizedException naming the parameter.
		/// </summary>
		public string H()
		{
			if (this.details.L == null)
			{
				return null;
			}
			try
			{
				// The cast succeeds only for strings; any other type is reported with the
				// parameter name.
				return (string)this.details.L;
			}
			catch (Exception)
			{
				throw new Asn1Codec.LocalizedException(RvB.J<string, string, string>("The value of parameter '", this.details.a, "' is not a valid string value.", 'ŷ', 321));
			}
		}

		public object O()
		{
			if (this.details.L == null)
			{
				return null;
			}
			// Boxed int values are returned directly without conversion.
			if (this.details.L is int)
			{
				return (int)this.details.L;
			}
			if (EwT.t<object, object>("", this.details.L, 822, 779))
			{
				return null;
			}
			try
			{
				// Only a string gets past the cast here; any other type lands in the catch and
				// gives the same error.
				return aR.h<string>((string)this.X(), 'Ė', 'Ű');
			}
			catch (Exception)
			{
				throw new Asn1Codec.LocalizedException("The value of parameter '" + this.details.a + "' is not a valid integer value.");
			}
		}

		public object u()
		{
			if (this.details.L == null)
			{
				return null;
			}
			if (this.details.L is long)
			{
				return (long)this.details.L;
			}
			if (EwT.t<object, object>("", this.details.L, 416, 413))
			{
				return null;
			}
			try
			{
				return FFZ.t<string>((string)this.X(), 1001, 930);
			}
			catch (Exception)
			{
				throw new Asn1Codec.LocalizedException("The value of parameter '" + this.details.a + "' is not a valid long value.");
			}
		}

		public object w()
		{
			if (this.details.L == null)
			{
				return null;
			}
			if (this.details.L is float)
			{
				return (float)this.details.L;
			}
			if (EwT.t<object, object>("", this.details.L, 141, 176))
			{
				return null;
			}
			try
			{
				return Cp.h<string>((string)this.X(), 1021, 984);
			}
			catch (Exception)
			{
				throw new Asn1Codec.LocalizedException("The value of parameter '" + this.details.a + "' is not a valid float value.");
			}
		}

		public object J()
		{
			if (this.details.L == null)
			{
				return null;
			}
			if (this.details.L is double)
			{
				return (double)this.details.L;
			}
			if (EwT.t<object, object>("", this.details.L, 91, 102))
			{
				return null;
			}
			try
			{
				return nuk.y<string>((string)this.X(), 501, 393);
			}
			catch (Exception)
			{
				throw new Asn1Codec.LocalizedException("The value of parameter '" + this.details.a + "' is not a valid double value.");
			}
		}

		public byte[] B()
		{
			if (this.details.L == null)
			{
				return null;
			}
			// Byte arrays pass through; anything else, a string included, is rejected.
			if (this.details.L is byte[])
			{
				return (byte[])this.details.L;
			}
			throw new Asn1Codec.LocalizedException(RvB.J<string, string, string>("The value of parameter '", this.details.a, "' is not a valid binaray data.", 'Ă', 308));
		}

		public string Q(string DateTimeFormat)
		{
			if (this.details.L == null)
			{
				return null;
			}
			if (EwT.t<object, object>(this.details.L, "", 722, 751))
			{
				return null;
			}
			// Only DateTime values are formatted with DateTimeFormat; strings and other types
			// raise the datetime error rather than being parsed.
			if (this.details.L is DateTime)
			{
				DateTime objValue_Date = (DateTime)this.details.L;
				return StringTools.QN(objValue_Date, DateTimeFormat) as string;
			}
			throw new Asn1Codec.LocalizedException(RvB.J<string, string, string>("The value of parameter '", this.details.a, "' is not a valid datetime data.", '%', 19));
		}
	}
}
namespace kwo170n
{
	/// <summary>
	/// Provider-neutral command: subclasses supply how a parameter is bound (xp) and how an output
	/// value is read back (cF), while this class builds, runs and disposes the IDbCommand.
	/// </summary>
	public abstract class Epw
	{
		/// <summary>
		/// The command created by the last K call; it stays alive after K so yy can read output
		/// values from it, and r or the next K releases it.
		/// </summary>
		public IDbCommand A;

		protected IDbTransaction F;

		/// <summary>
		/// Connection holder whose qx() supplies the IDbConnection for each execution.
		/// </summary>
		protected internal EpL R;

		/// <summary>
		/// -1 means unset and becomes a CommandTimeout of 30 when a command is built.
		/// </summary>
		private int timeout;

		private p parameters;

		/// <summary>
		/// When true, stored-procedure queries bind a RETURN_VALUE parameter and yy reports it as
		/// "retvalue".
		/// </summary>
		private bool returnValueEnabled;

		protected internal bool l;

		/// <summary>
		/// Holds the command text (v), the command type code (g) and the type code for the return
		/// value (W, 2 by default).
		/// </summary>
		private MelmeTro.DbOps.ListTables.V commandInfo;

		/// <summary>
		/// nParamIdx is -1 for the return value and a 1-based position otherwise.
		/// </summary>
		protected abstract void xp(IDbCommand cmdInner, Epj objParam, int nParamIdx);

		protected abstract object cF(IDbCommand cmdInner, string sParamName);

		protected internal Epw(EpL poConn)
		{
			this.commandInfo = new MelmeTro.DbOps.ListTables.V();
			this.A = null;
			this.F = null;
			this.timeout = -1;
			this.commandInfo.W = 2;
			this.l = false;
			this.R = poConn;
			this.returnValueEnabled = true;
		}

		public bool O()
		{
			return this.returnValueEnabled;
		}

		public void y(bool value)
		{
			this.returnValueEnabled = value;
		}

		public int i()
		{
			return this.commandInfo.W;
		}

		public void P(int value)
		{
			this.commandInfo.W = value;
		}

		public string L()
		{
			return this.commandInfo.v as string;
		}

		public void a(string value)
		{
			this.commandInfo.v = value;
		}

		public int D()
		{
			return this.commandInfo.g;
		}

		public void L(int value)
		{
			this.commandInfo.g = value;
		}

		public int X()
		{
			return this.timeout;
		}

		public void C(int value)
		{
			this.timeout = value;
		}

		public EpL g()
		{
			return this.R;
		}

		public void m(EpL value)
		{
			this.R = value;
		}

		/// <summary>
		/// Text actually sent to the database; subclasses can override it to rewrite the stored
		/// text.
		/// </summary>
		protected virtual string qt()
		{
			return this.commandInfo.v as string;
		}

		public void B(IDbTransaction value)
		{
			this.F = value;
		}

		public void yx(bool value)
		{
			this.l = value;
		}

		public EpH K()
		{
			// A command left from an earlier K is disposed first, so only one live command is
			// held.
			if (this.A != null)
			{
				this.A.Dispose();
				this.A = null;
			}
			IDbConnection connection = this.R.qx();
			IDbCommand cmdCommand = connection.CreateCommand();
			this.A = cmdCommand;
			if (this.F != null)
			{
				cmdCommand.Transaction = this.F;
			}
			cmdCommand.CommandText = this.qt();
			// Codes 101 and 5 become StoredProcedure and Text; any other code is cast directly, so
			// 4 also gives StoredProcedure, since that is its CommandType value.
			if (this.commandInfo.g == 101)
			{
				cmdCommand.CommandType = CommandType.StoredProcedure;
			}
			else if (this.commandInfo.g == 5)
			{
				cmdCommand.CommandType = CommandType.Text;
			}
			else
			{
				cmdCommand.CommandType = (CommandType)this.commandInfo.g;
			}
			cmdCommand.CommandTimeout = (this.timeout == -1) ? 30 : this.timeout;
			if (cmdCommand.CommandType == CommandType.StoredProcedure)
			{
				this.BindParameters(cmdCommand, this.returnValueEnabled);
			}
			else
			{
				this.BindParameters(cmdCommand, false);
			}
			Epp objContainNamedRecordset = new Epp();
			// The reader is opened before the cursor parameters are examined, because their values
			// come from execution.
			IDataReader drRow = cmdCommand.ExecuteReader();
			try
			{
				if (cmdCommand.CommandType == CommandType.StoredProcedure)
				{
					// Each output parameter with type code 13 is looked up on the command by name,
					// its value taken as an IDataReader and wrapped in an EpT named after the
					// parameter; a missing parameter gives an EpT over null.
					int i = 0;
					while (i < this.H())
					{
						Epj objParam = this.yk(i);
						if (objParam != null && objParam.y() == 2)
						{
							if (objParam.f() == 13)
							{
								DbParameter objDbParam = cmdCommand.Parameters[objParam.D()] as DbParameter;
								IDataReader drRowEx = (objDbParam == null) ? null : nOg.t<DbParameter>(objDbParam, 'ȅ', 'Ȼ') as IDataReader;
								EpT objDataEx = new EpT(drRowEx);
								objDataEx.r(objParam.D());
								objContainNamedRecordset.T(objDataEx);
							}
						}
						i++;
					}
				}
			}
			catch (Exception)
			{
				// The main reader is closed before rethrowing, so a failure while collecting
				// cursors does not leave it open.
				drRow.Close();
				throw;
			}
			// If any cursor was collected, the main reader is closed and callers step through the
			// cursors with qI; otherwise the main reader itself is wrapped. Example: two cursor
			// outputs give an Epp whose position 0 reads the first, and qI moves to the second.
			if (!objContainNamedRecordset.w())
			{
				drRow.Close();
				return objContainNamedRecordset;
			}
			return new EpT(drRow);
		}

		public void yy(EpH objResultset)
		{
			// The return value goes in first as "retvalue", then each output parameter in
			// declaration order under its own name.
			if (this.returnValueEnabled)
			{
				objResultset.T("retvalue", this.cF(this.A, "RETURN_VALUE"));
			}
			int i = 0;
			while (i < this.H())
			{
				Epj objParam = this.yk(i);
				if (objParam != null && objParam.y() == 2)
				{
					object objValue = null;
					// Cursor outputs were already returned as readers by K, so only a placeholder
					// text is recorded for them.
					if (objParam.f() == 13)
					{
						objValue = Epw.ResultSetValue;
					}
					else
					{
						objValue = this.cF(this.A, objParam.D());
					}
					objResultset.T(objParam.D(), objValue);
				}
				i++;
			}
		}

		/// <summary>
		/// Runs the command without a reader and returns the affected-row count. As in K(), type
		/// 101 and 5 map to StoredProcedure and Text, but no return value is bound. The command is
		/// disposed even on failure.
		/// </summary>
		public int P()
		{
			IDbConnection connection = this.R.qx();
			IDbCommand cmdCommand = connection.CreateCommand();
			int funcResult;
			try
			{
				if (this.F != null)
				{
					cmdCommand.Transaction = this.F;
				}
				cmdCommand.CommandText = this.qt();
				cmdCommand.CommandType = (this.commandInfo.g == 101) ? CommandType.StoredProcedure : ((this.commandInfo.g == 5) ? CommandType.Text : (CommandType)this.commandInfo.g);
				cmdCommand.CommandTimeout = (this.timeout == -1) ? 30 : this.timeout;
				this.BindParameters(cmdCommand, false);
				funcResult = cmdCommand.ExecuteNonQuery();
			}
			finally
			{
				if (cmdCommand != null)
				{
					cmdCommand.Dispose();
				}
			}
			return funcResult;
		}

		public void B()
		{
			if (this.parameters != null)
			{
				RXH.a<ArrayList>(this.parameters, 791, 875);
			}
		}

		public int H()
		{
			// With no parameter list, the count is 0 and yk returns null for any index.
			return (this.parameters == null) ? 0 : this.parameters.R();
		}

		public Epj yk(int idx)
		{
			return (this.parameters == null) ? null : (Epj)this.parameters.c(idx);
		}

		public void yF(Epj value)
		{
			if (this.parameters == null)
			{
				this.parameters = new p();
			}
			ListAddProxy.R<object, ArrayList>(this.parameters, value, 169, 202);
		}

		protected internal virtual string u()
		{
			// Date and time format strings; subclasses override these virtual members to suit
			// their database.
			return "yyyy-MM-dd HH:mm:ss.SSS";
		}

		protected internal virtual string m()
		{
			return "MM/dd/yyyy HH:mm:ss";
		}

		protected internal virtual string N()
		{
			return "yyyy-MM-dd";
		}

		protected internal virtual string y()
		{
			return "HH:mm:ss";
		}

		private void BindInputParameter(IDbCommand cmdInner, Epj objParam, int nParamIdx)
		{
			this.xp(cmdInner, objParam, nParamIdx);
		}

		private void BindOutputParameter(IDbCommand cmdInner, Epj objParam, int nParamIdx)
		{
			this.xp(cmdInner, objParam, nParamIdx);
		}

		private void BindParameters(IDbCommand cmdInner, bool bRet)
		{
			PropertyInfo bindByNameProp = RRS.y<string, Type>(njY.T<object>(cmdInner, 354, 334), "BindByName", BindingFlags.Instance | BindingFlags.Public, 336, 373) as PropertyInfo;
			if (bindByNameProp != null)
			{
				// When the command type has a public BindByName property, it is set to true, so
				// that parameters are matched by name.
				EjE.n<object, PropertyInfo, object>(bindByNameProp, cmdInner, (object)true, new object[0], 936, 'Ϥ');
			}
			int nParamProgressIdx = 0;
			if (bRet)
			{
				// The return value uses direction code 6 (the value of
				// ParameterDirection.ReturnValue), the W type code and index -1, and is bound
				// before all others.
				this.xp(cmdInner, new Epj(6, "RETURN_VALUE", null, this.commandInfo.W, -1), -1);
			}
			if (this.parameters != null)
			{
				int i = 0;
				while (i < this.parameters.R())
				{
					Epj objParam = (Epj)this.parameters.c(i);
					// Only codes 1 and 2 are bound; other direction codes are skipped and do not
					// advance the index. Example: directions [1, 3, 2] bind at indexes 1 and 2.
					if (objParam.y() == 1)
					{
						this.BindInputParameter(cmdInner, objParam, ++nParamProgressIdx);
					}
					else if (objParam.y() == 2)
					{
						this.BindOutputParameter(cmdInner, objParam, ++nParamProgressIdx);
					}
					i++;
				}
			}
		}

		protected internal string ys(string arglpctext)
		{
			// Text is returned unchanged when StringTools.jd holds for it, or for the provider
			// name; otherwise a converter found from the provider name parses and rewrites it.
			if (StringTools.jd(arglpctext))
			{
				return arglpctext;
			}
			string platform = this.g().ob();
			if (!StringTools.jd(platform))
			{
				try
				{
					nij converter = (nij)nij.Wh(ResultColumn.F<string>(platform, 363, 'Ŗ'));
					if (converter != null)
					{
						ICopyable parsed = EFX.m(arglpctext);
						arglpctext = converter.Wp((object)parsed as EFX);
					}
				}
				catch (Exception ex)
				{
					// Any failure in lookup, parsing or conversion is rethrown as ua tagged
					// "normalizeSQL".
					throw new ua("normalizeSQL", StringTools.FK(ex));
				}
			}
			return arglpctext;
		}

		public void r()
		{
			// Disposal errors are ignored and A is cleared anyway, so r can be called repeatedly.
			try
			{
				if (this.A != null)
				{
					this.A.Dispose();
				}
			}
			catch (Exception)
			{
			}
			this.A = null;
		}

		private static string ResultSetValue = "(Result Set)";
	}
}
namespace kwo170n
{
	/// <summary>
	/// Connection holder base: keeps one IDbConnection, a provider name, three string settings and
	/// an integer status, and creates commands through ql.
	/// </summary>
	internal abstract class EpY : EpL
	{
		/// <summary>
		/// Starts at 0, and qA resets it to 0 after closing.
		/// </summary>
		private int status;

		private string providerName;

		internal int T;

		public abstract Epw ql();

		protected IDbConnection R = null;

		private nuZ.YJ.B settings = new nuZ.YJ.B();

		public EpY()
		{
			this.status = 0;
		}

		public string ob()
		{
			return this.providerName;
		}

		public void pd(string value)
		{
			this.providerName = value;
		}

		public string os()
		{
			return this.settings.i as string;
		}

		public void pj(string value)
		{
			this.settings.i = value;
		}

		public string oh()
		{
			return this.settings.w as string;
		}

		public void pb(string value)
		{
			this.settings.w = value;
		}

		public string oM()
		{
			return this.settings.j as string;
		}

		public void ps(string value)
		{
			this.settings.j = value;
		}

		public int oF()
		{
			return this.status;
		}

		public void ph(int value)
		{
			this.status = value;
		}

		public string oV()
		{
			// Database name of the inner connection, or null before one is attached.
			return (this.R != null) ? this.R.Database : null;
		}

		public virtual void oz()
		{
		}

		public void qA()
		{
			if (this.R != null)
			{
				// Closes and drops the connection so that E can accept a new one.
				this.R.Close();
				this.R = null;
			}
			this.status = 0;
		}

		public IDbConnection qx()
		{
			return this.R;
		}

		public void E(IDbConnection value)
		{
			// Only one inner connection may be attached; call qA before attaching another.
			if (this.R != null)
			{
				throw new ua("setInnerConnection", "A existing inner connection is used already.");
			}
			this.R = value;
		}
	}
}
namespace kwo170n
{
	/// <summary>
	/// Quotes identifier names by placing them between two encapsulator characters when they need
	/// quoting, or always when dzt is set.
	/// </summary>
	public class Epa
	{
		/// <summary>
		/// When true, u quotes every name it accepts; true by default.
		/// </summary>
		protected internal bool dzt;

		/// <summary>
		/// When true, a() treats every name as needing quotes, so K(string) always wraps too.
		/// </summary>
		protected internal bool dzu;

		/// <summary>
		/// Opening and closing encapsulators at indexes 0 and 1; the array must hold at least two
		/// characters.
		/// </summary>
		protected internal char[] i;

		/// <summary>
		/// Characters whose presence in a name makes it need quoting; defaults to a single space.
		/// </summary>
		protected internal string f;

		public void w(bool value)
		{
			this.dzu = value;
		}

		public bool S()
		{
			return this.dzu;
		}

		public char[] D()
		{
			return this.i;
		}

		public void Q(char[] value)
		{
			this.i = value;
		}

		public string v()
		{
			return this.f;
		}

		public void C(string value)
		{
			this.f = value;
		}

		public void N(bool value)
		{
			this.dzt = value;
		}

		public bool T()
		{
			return this.dzt;
		}

		public virtual string u(string sText)
		{
			// a() runs first even when dzt is true, so a null name is still rejected. Example with
			// defaults: "Orders" is combined with '[' and ']'.
			if (this.a(sText) || this.dzt)
			{
				sText = this.K(sText, this.i);
			}
			return sText;
		}

		public virtual string K(string sText)
		{
			// Quotes only when a() says so and ignores dzt. With defaults, "Order Details"
			// contains a space and is wrapped, while "Orders" is returned as is.
			if (this.a(sText))
			{
				sText = StringConcatProxy.K<object, object, object>(this.i[0], sText, this.i[1], 'α', 993) as string;
			}
			return sText;
		}

		protected internal virtual bool a(string sText)
		{
			if (sText == null || aR.h<string>(sText, '\u032A', '\u034F') == 0)
			{
				throw new Asn1Codec.LocalizedException("identifier: Identifier name not specified in query.");
			}
			if (this.dzu)
			{
				return true;
			}
			char[] specialChars = MelmeTro.AppOps.WebEnd.j<string>(this.f, 897, 976) as char[];
			int index = 0;
			while (index < specialChars.Length)
			{
				// Stops at the first special character found in the text.
				if (StringIndexOfProxy.V<string>(sText, specialChars[index], '\u00A0', 237) != -1)
				{
					return true;
				}
				index++;
			}
			return false;
		}

		protected virtual string K(string sText, char[] arrEncapsulators)
		{
			return StringConcatProxy.K<object, object, object>(arrEncapsulators[0], sText, arrEncapsulators[1], 'έ', 1021) as string;
		}

		/// <summary>
		/// Hook for subclasses; the base returns the name unchanged.
		/// </summary>
		public virtual string D(string objName)
		{
			return objName;
		}

		public Epa()
		{
			this.dzt = true;
			this.dzu = false;
			this.i = new char[] { '[', ']' };
			this.f = " ";
		}
	}
}

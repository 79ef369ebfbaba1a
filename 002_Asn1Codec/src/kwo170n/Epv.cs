/*
 * Runs SQL against a connection supplied by a subclass and can write rows, counts and messages
 * into an IOperationContext. Callers first set state (catalog, schema and credentials, the nk maps
 * of field values, operators, types and renames, offset, limit and flags) and then call a query,
 * update, insert, delete, select, schema-query, procedure or transaction method. Each of these
 * applies the settings to the connection, prepares the dzi statement through PrepareStatement and
 * runs it. Parameters are queued on dzi before a run, and generated SQL names them p1, p2 and so
 * on from one counter. Transactions live in a static table shared by every instance and keyed by
 * an ID; while one is current, PrepareStatement moves the statement onto that transaction's
 * connection. After most runs KR closes the connection and replaces dzi when autoClose is set.
 */
using System;
using System.Data;
using kwo170n;
using System.Management;
using System.Collections.Generic;
using System.Data.Common;
using System.Web;

namespace kwo170n
{
	/// <summary>
	/// A subclass must supply oG and od, which label the entries written to the context, and oj,
	/// which Kb calls to create a connection when none is stored.
	/// </summary>
	public abstract class Epv
	{
		#region Symbol Parameter Constants

		/// <summary>
		/// Y is -1, the same number KE returns as the default parameter direction and that
		/// BuildWhereClause passes for every condition parameter.
		/// </summary>
		public const int Y = -1;

		/// <summary>
		/// dzf, dzg and dzh hold 0, 1 and 2; the methods below write these numbers as literals
		/// rather than through the constants.
		/// </summary>
		public const int dzf = ((int)0);

		public const int dzg = ((int)1);

		public const int dzh = ((int)2);
		#endregion

		#region Symbol Variables

		/// <summary>
		/// 参数名前缀.
		/// </summary>
		protected String R;

		/// <summary>
		/// 当前连接.
		/// </summary>
		EpL connection;

		/// <summary>
		/// 当前语句.
		/// </summary>
		protected internal Epw dzi;

		/// <summary>
		/// catalog.
		/// </summary>
		String catalog;

		/// <summary>
		/// schema.
		/// </summary>
		String schema;

		/// <summary>
		/// 用户名.
		/// </summary>
		String userName;

		/// <summary>
		/// 密码.
		/// </summary>
		String password;

		/// <summary>
		/// 执行后是否关闭连接.
		/// </summary>
		bool autoClose;

		/// <summary>
		/// 查询模式.
		/// </summary>
		int queryMode;

		/// <summary>
		/// 传给语句的选项.
		/// </summary>
		int commandOption = -1;

		/// <summary>
		/// 跳过的行数.
		/// </summary>
		long offset;

		/// <summary>
		/// 最多输出的行数.
		/// </summary>
		long limit;

		/// <summary>
		/// 查询标志.
		/// </summary>
		bool queryFlag;

		/// <summary>
		/// 输出标志.
		/// </summary>
		bool outputFlag;

		/// <summary>
		/// 是否把结果写入应答.
		/// </summary>
		bool pushResults = true;

		/// <summary>
		/// 字段值.
		/// </summary>
		nk fieldValues;

		/// <summary>
		/// 比较运算符.
		/// </summary>
		nk operators;

		/// <summary>
		/// 字段数据类型.
		/// </summary>
		nk dataTypes;

		/// <summary>
		/// 字段重命名.
		/// </summary>
		nk renames;

		/// <summary>
		/// 名称引用方式.
		/// </summary>
		Epa dialect;

		/// <summary>
		/// 二进制数据的输出路径.
		/// </summary>
		String outputPath;

		/// <summary>
		/// 绑定参数计数.
		/// </summary>
		int parameterCounter = 1;

		/// <summary>
		/// 当前事务ID.
		/// </summary>
		String transactionId;

		/// <summary>
		/// 事务超时.
		/// </summary>
		int transactionTimeout = 60;

		/// <summary>
		/// 构造时传入的类型.
		/// </summary>
		int providerKind;
		#endregion

		/// <summary>
		/// 初始化连接和语句.
		/// </summary>
		/// <param name="providerKind">类型.</param>
		public Epv(int providerKind)
		{
			this.providerKind = providerKind;
			// connection is cleared first so that the Kb call below always goes to oj for a new
			// connection.
			this.connection = null;
			// With autoClose on, every run ends in KR closing the connection and rebuilding dzi;
			// beginning a transaction turns it off through v(false).
			this.autoClose = true;
			// While R is null, FormatPlaceholder yields ? for every generated parameter, so
			// generated SQL binds by position.
			this.R = null;
			// Table and column names in generated SQL always pass through this dialect's u and K
			// methods; O can swap the object later.
			this.dialect = new Epa();
			this.dialect.w(true);
			// Kb calls the abstract oj here, inside the base constructor, so the subclass override
			// runs before the subclass constructor body and cannot rely on fields set there.
			this.connection = Kb();
			// dzi starts as a statement from this connection; later runs prepare this same object
			// until KR or PrepareStatement replaces it.
			this.dzi = this.connection.ql();
		}

		#region Symbiol get set

		/// <summary>
		/// 执行后是否关闭连接.
		/// </summary>
		/// <returns>The result.</returns>
		public bool f()
		{
			return this.autoClose;
		}

		/// <summary>
		/// 设置执行后是否关闭连接.
		/// </summary>
		/// <param name="autoClose">新值.</param>
		public void v(bool autoClose)
		{
			this.autoClose = autoClose;
		}

		/// <summary>
		/// 获取名称引用方式.
		/// </summary>
		/// <returns>The result.</returns>
		public Epa K()
		{
			return this.dialect;
		}

		/// <summary>
		/// 设置名称引用方式.
		/// </summary>
		/// <param name="dialect">新值.</param>
		public void O(Epa dialect)
		{
			this.dialect = dialect;
		}

		/// <summary>
		/// 获取参数名前缀.
		/// </summary>
		/// <returns>The result.</returns>
		public String E()
		{
			return this.R;
		}

		/// <summary>
		/// 获取输出路径.
		/// </summary>
		/// <returns>The result.</returns>
		public String w()
		{
			return this.outputPath;
		}

		/// <summary>
		/// 设置输出路径.
		/// </summary>
		/// <param name="path">路径.</param>
		public void g(String path)
		{
			this.outputPath = path;
		}

		/// <summary>
		/// 获取字段值.
		/// </summary>
		/// <returns>The result.</returns>
		public nk v()
		{
			return this.fieldValues;
		}

		/// <summary>
		/// 获取字段数据类型.
		/// </summary>
		/// <returns>The result.</returns>
		public nk u()
		{
			return this.dataTypes;
		}

		/// <summary>
		/// 获取比较运算符.
		/// </summary>
		/// <returns>The result.</returns>
		public nk Q()
		{
			return this.operators;
		}

		/// <summary>
		/// 获取语句的标志.
		/// </summary>
		/// <returns>The result.</returns>
		public bool g()
		{
			bool result;
			// Without a statement the flag reads false and the matching setter u does nothing.
			if (this.dzi != null)
			{
				result = this.dzi.O();
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// 设置语句的标志.
		/// </summary>
		/// <param name="value">新值.</param>
		public void u(bool value)
		{
			if (this.dzi != null)
			{
				this.dzi.y(value);
			}
		}

		/// <summary>
		/// 获取语句的整数设置.
		/// </summary>
		/// <returns>The result.</returns>
		public int m()
		{
			int result;
			if (this.dzi != null)
			{
				result = this.dzi.i();
			}
			else
			{
				// Without a statement the setting reads as 2 and X does nothing.
				result = 2;
			}
			return result;
		}

		/// <summary>
		/// 设置语句的整数设置.
		/// </summary>
		/// <param name="value">新值.</param>
		public void X(int value)
		{
			if (this.dzi != null)
			{
				this.dzi.P(value);
			}
		}

		/// <summary>
		/// 设置字段值, 比较运算符和数据类型.
		/// </summary>
		/// <param name="values">字段值.</param>
		/// <param name="operators">比较运算符.</param>
		/// <param name="types">数据类型.</param>
		public void Q(nk values, nk operators, nk types)
		{
			// All three maps are replaced together, so passing null for operators, as a does,
			// makes a later F call compare every field with =.
			this.fieldValues = values;
			this.dataTypes = types;
			this.operators = operators;
		}

		/// <summary>
		/// 设置字段值和数据类型.
		/// </summary>
		/// <param name="values">字段值.</param>
		/// <param name="types">数据类型.</param>
		public void a(nk values, nk types)
		{
			this.Q(values, null, types);
		}

		/// <summary>
		/// 获取字段重命名.
		/// </summary>
		/// <returns>The result.</returns>
		public nk J()
		{
			return this.renames;
		}

		/// <summary>
		/// 设置字段重命名.
		/// </summary>
		/// <param name="renames">新值.</param>
		public void w(nk renames)
		{
			this.renames = renames;
		}

		/// <summary>
		/// 获取catalog.
		/// </summary>
		/// <returns>The result.</returns>
		public String a()
		{
			return this.catalog;
		}

		/// <summary>
		/// 获取schema.
		/// </summary>
		/// <returns>The result.</returns>
		public String Z()
		{
			return this.schema;
		}

		/// <summary>
		/// 获取用户名.
		/// </summary>
		/// <returns>The result.</returns>
		public String lf()
		{
			return this.userName;
		}

		/// <summary>
		/// 获取密码.
		/// </summary>
		/// <returns>The result.</returns>
		public String lK()
		{
			return this.password;
		}

		/// <summary>
		/// 设置catalog schema 用户名 密码.
		/// </summary>
		/// <param name="pCatalog">catalog值.</param>
		/// <param name="pSchema">schema.</param>
		/// <param name="pUsername">用户名.</param>
		/// <param name="pPassword">密码.</param>
		public void T(String pCatalog, String pSchema, String pUsername, String pPassword)
		{
			// The values are only stored here; ApplyConnectionSettings copies them to the
			// connection at the start of each run, so a change takes effect on the next run.
			this.catalog = pCatalog;
			this.schema = pSchema;
			this.userName = pUsername;
			this.password = pPassword;
		}

		/// <summary>
		/// 获取查询模式.
		/// </summary>
		/// <returns>The result.</returns>
		public int lE()
		{
			return this.queryMode;
		}

		/// <summary>
		/// 设置查询模式.
		/// </summary>
		/// <param name="mode">新值.</param>
		public void Q(int mode)
		{
			// Mode 0 makes f always run a select, 2 makes it select only when the text starts with
			// select, and any other value makes it run an update.
			this.queryMode = mode;
		}

		/// <summary>
		/// 获取语句选项.
		/// </summary>
		/// <returns>The result.</returns>
		public int lw()
		{
			return this.commandOption;
		}

		/// <summary>
		/// 设置语句选项.
		/// </summary>
		/// <param name="option">新值.</param>
		public void E(int option)
		{
			// PrepareStatement hands this value to dzi.C on every preparation; the default is -1.
			commandOption = option;
		}

		/// <summary>
		/// 获取跳过的行数.
		/// </summary>
		/// <returns>结果.</returns>
		public long lv()
		{
			return this.offset;
		}

		/// <summary>
		/// 设置跳过的行数.
		/// </summary>
		/// <param name="value">参数.</param>
		public void vR(long value)
		{
			// ExecuteStatement skips this many rows at the start of each result set before it
			// writes any.
			offset = value;
		}

		/// <summary>
		/// 获取最多输出的行数.
		/// </summary>
		/// <returns>结果.</returns>
		public long lu()
		{
			return this.limit;
		}

		/// <summary>
		/// 设置最多输出的行数.
		/// </summary>
		/// <param name="value">新值.</param>
		public void vv(long value)
		{
			// ExecuteStatement writes at most this many rows per result set and -1 lifts the
			// bound; with the default 0 no rows are written at all.
			this.limit = value;
		}

		/// <summary>
		/// 获取查询标志.
		/// </summary>
		/// <returns>The result.</returns>
		public bool lQ()
		{
			return this.queryFlag;
		}

		/// <summary>
		/// 设置查询标志.
		/// </summary>
		/// <param name="value">新值.</param>
		public void vn(bool value)
		{
			this.queryFlag = value;
		}

		/// <summary>
		/// 获取输出标志.
		/// </summary>
		/// <returns>The result.</returns>
		public bool lg()
		{
			return this.outputFlag;
		}

		/// <summary>
		/// 设置输出标志.
		/// </summary>
		/// <param name="value">新值.</param>
		public void vp(bool value)
		{
			this.outputFlag = value;
		}

		/// <summary>
		/// 是否把结果写入应答.
		/// </summary>
		/// <returns>The result.</returns>
		public bool lm()
		{
			return this.pushResults;
		}

		/// <summary>
		/// 设置是否把结果写入应答.
		/// </summary>
		/// <param name="value">新值.</param>
		public void vY(bool value)
		{
			// When false, ExecuteStatement and the update, insert, delete and transaction methods
			// write nothing to the context, and v also skips its KR call.
			this.pushResults = value;
		}

		/// <summary>
		/// 获取当前事务ID.
		/// </summary>
		/// <returns>The result.</returns>
		public string lJ()
		{
			return this.transactionId;
		}

		/// <summary>
		/// 设置当前事务ID.
		/// </summary>
		/// <param name="id">事务ID.</param>
		public void vd(string id)
		{
			// While an ID is set, PrepareStatement routes every run through that transaction's
			// connection; beginning a transaction sets it and r clears it.
			this.transactionId = id;
		}

		/// <summary>
		/// 获取事务超时.
		/// </summary>
		/// <returns>The result.</returns>
		public int la()
		{
			return this.transactionTimeout;
		}

		/// <summary>
		/// 设置事务超时.
		/// </summary>
		/// <param name="timeout">新值.</param>
		public void vO(int timeout)
		{
			// Read only when a transaction begins and its TransactionEntry is built, so a change
			// affects only transactions begun afterward.
			transactionTimeout = timeout;
		}
		#endregion

		#region Symbol Methods new

		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <returns>The result.</returns>
		public abstract string oG();

		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <returns>The result.</returns>
		public abstract string od();

		/// <summary>
		/// 创建新连接.
		/// </summary>
		/// <returns>The result.</returns>
		protected internal abstract EpL oj();

		/// <summary>
		/// 调用当前语句的B方法.
		/// </summary>
		public void lZ()
		{
			this.dzi.B();
		}

		/// <summary>
		/// 添加输入参数.
		/// </summary>
		/// <param name="pParamName">参数名.</param>
		/// <param name="pValue">参数值.</param>
		public void L(String pParamName, Object pValue)
		{
			// Type and direction come from the virtual Kl and KE, so a subclass changes the
			// defaults for every input parameter added this way.
			this.f(1, pParamName, pValue, this.Kl(), this.KE());
		}

		/// <summary>
		/// 添加输入参数.
		/// </summary>
		/// <param name="pParamName">参数名.</param>
		/// <param name="pValue">参数值.</param>
		/// <param name="pDataType">数据类型.</param>
		public void J(String pParamName, Object pValue, int pDataType)
		{
			this.f(1, pParamName, pValue, pDataType, this.KE());
		}

		/// <summary>
		/// 添加输入参数.
		/// </summary>
		/// <param name="pParamName">参数名.</param>
		/// <param name="pValue">参数值.</param>
		/// <param name="pDataType">数据类型.</param>
		/// <param name="pParamDirection">参数指向.</param>
		public void N(String pParamName, Object pValue, int pDataType, int pParamDirection)
		{
			this.f(1, pParamName, pValue, pDataType, pParamDirection);
		}

		/// <summary>
		/// 添加输出参数.
		/// </summary>
		/// <param name="pParamName">参数名.</param>
		public void vF(String pParamName)
		{
			// Output parameters carry a null value and take their type from KK.
			this.i(pParamName, this.KK(), this.KE());
		}

		/// <summary>
		/// 添加输出参数.
		/// </summary>
		/// <param name="pParamName">参数名.</param>
		/// <param name="pDataType">数据类型.</param>
		public void i(String pParamName, int pDataType)
		{
			this.i(pParamName, pDataType, this.KE());
		}

		/// <summary>
		/// 添加输出参数.
		/// </summary>
		/// <param name="pParamName">参数名.</param>
		/// <param name="pDataType">数据类型.</param>
		/// <param name="pParamDirection">参数指向的方向.</param>
		public void i(String pParamName, int pDataType, int pParamDirection)
		{
			// Type 2 marks the parameter as output when f builds the Epj.
			this.f(2, pParamName, null, pDataType, pParamDirection);
		}

		/// <summary>
		/// Adds the parameters.
		/// </summary>
		/// <param name="pParamType">类型参数(1:Input,2:Output).</param>
		/// <param name="pParamName">参数的名字.</param>
		/// <param name="pValue">参数的值.</param>
		/// <param name="pDataType">数据类型.</param>
		/// <param name="pParamDirection">参数指向的方向.</param>
		public void f(int pParamType, String pParamName, Object pValue, int pDataType, int pParamDirection)
		{
			// Parameters accumulate on the current dzi until it runs; KR then swaps in a fresh
			// statement from connection.ql(), so parameters must be added again for the next run,
			// while PrepareStatement copies them across when it moves to a transaction's
			// connection.
			Epj param = new Epj(pParamType, pParamName, pValue, pDataType, pParamDirection);
			this.dzi.yF(param);
		}

		/// <summary>
		/// 得到参数计数.
		/// </summary>
		/// <returns>参数计数.</returns>
		public int Kf()
		{
			return this.dzi.H();
		}

		/// <summary>
		/// 通过索引得到参数.
		/// </summary>
		/// <param name="pParamIndex">索引值.</param>
		/// <returns>索引的参数.</returns>
		public Epj vt(int pParamIndex)
		{
			// The item is cast with as, so an entry that is not an Epj yields null instead of
			// throwing.
			return this.dzi.yk(pParamIndex) as Epj;
		}

		/// <summary>
		/// 执行架构查询并把结果写入应答.
		/// </summary>
		/// <param name="rsc">应答.</param>
		/// <param name="name">每行的标题.</param>
		/// <param name="query">架构查询语句.</param>
		public void v(IOperationContext rsc, String name, String query)
		{
			// Null name and value arrays make P skip its binding loop entirely.
			this.P(rsc, name, query, null, null);
		}

		/// <summary>
		/// 解析参数值中的catalog占位符.
		/// </summary>
		/// <param name="value">参数值.</param>
		/// <returns>解析后的值.</returns>
		private String ResolveCatalog(String value)
		{
			String result;
			// Only an exact match of this fixed marker is replaced by connection.oV(); any other
			// value, null included, passes through unchanged.
			if (value == "@MELMETRO_Connection.getConnectionCatalog()")
			{
				result = connection.oV();
			}
			else
			{
				result = value;
			}

			return result;
		}

		/// <summary>
		/// 执行带参数的架构查询并把结果写入应答.
		/// </summary>
		/// <param name="rsc">应答.</param>
		/// <param name="name">每行的标题.</param>
		/// <param name="query">架构查询语句.</param>
		/// <param name="paramNames">参数名.</param>
		/// <param name="paramValues">参数值.</param>
		public void P(IOperationContext rsc, String name, String query, String[] paramNames, String[] paramValues)
		{
			// dataTable stays null until execution returns, so the finally block closes it only
			// when it was obtained.
			EpH dataTable = null;

			// Kb returns the stored connection when there is one; conn is used only by
			// PrepareStatement, while dzi still belongs to the stored connection.
			EpL conn = Kb();

			try
			{
				int i;
				ApplyConnectionSettings();
				PrepareStatement(conn, query, ((int)1));

				// Parameters bind only when both arrays are given with equal length; names a and b
				// with the single value x bind nothing and the query runs without parameters and
				// without an error.
				if (paramNames != null && paramValues != null && paramNames.Length == paramValues.Length)
				{
					for (i = ((int)0); i < paramNames.Length; i++)
					{
						String value = this.ResolveCatalog(paramValues[i]);
						// Each value binds as type 1 with the default direction from KE, after the
						// catalog marker is resolved.
						J(paramNames[i], value, ((int)1));
					}
				}

				// If K returns something that is not an EpH, dataTable is null and the qe call
				// below throws, which surfaces as a schemaquery error.
				dataTable = dzi.K() as EpH;
				int count = 0;
				while (dataTable.qe())
				{
					for (i = ((int)0); i < dataTable.qc(); i++)
					{
						// A failure reading or writing one column is swallowed so the remaining
						// columns of the row are still written.
						try
						{
							String column = dataTable.pM(i);
							// A column named fakeschema is reported under the key schema; every
							// other name goes through StringTools.jM.
							if (column == "fakeschema")
							{
								column = "schema";
							}
							else
							{
								column = StringTools.jM(column);
							}

							String value = this.FormatValue(dataTable.pF(i));
							rsc.lV(column, value);
						}
						catch (Exception) { }
					}

					// Each row is closed with its own title, so a name of Tables gives Tables #1,
					// Tables #2 and so on.
					count++;
					rsc.lz(name + " #" + count, null);
				}
			}
			catch (ua ex)
			{
				// ua exceptions pass through unchanged, database exceptions are wrapped with their
				// message only, and all others get the schemaquery prefix.
				throw ex;
			}
			catch (DbException ex)
			{
				throw WrapException(DescribeException(ex), ex);
			}
			catch (Exception ex)
			{
				throw WrapException("schemaquery: " + DescribeException(ex), ex);
			}
			finally
			{
				// dzi.r() runs first in every case; the calls after it sit in their own try, so a
				// failure closing the result or connection cannot replace the exception already
				// thrown.
				dzi.r();
				try
				{
					if (dataTable != null)
					{
						dataTable.qY();
					}

					// The connection is closed only while autoClose is set, which beginning a
					// transaction turns off.
					if (autoClose)
					{
						CloseConnection();
					}
				}
				catch (Exception) { }
			}
		}

		/// <summary>
		/// Selects data from the database.
		/// </summary>
		/// <param name="query">查询语句.</param>
		/// <returns>查询结果.</returns>
		public EpH vA(String query)
		{
			// A null context means f writes nothing and only returns its result, and queryMode
			// still picks select or update.
			return this.f((IOperationContext)null, query) as EpH;
		}

		/// <summary>
		/// 按查询模式执行查询或更新.
		/// </summary>
		/// <param name="rsc">应答.</param>
		/// <param name="query">查询语句.</param>
		/// <returns>查询结果或受影响行数.</returns>
		public EpH f(IOperationContext rsc, String query)
		{
			EpH result;
			// Mode 0 always selects; mode 2 lowers the text first, so SELECT * FROM t selects
			// while text with a leading space or starting with another keyword goes to the update
			// path; mode 1 always updates.
			if (this.lE() == 0 || (this.lE() == 2 && query.ToLower().StartsWith("select")))
			{
				result = this.v(rsc, query);
			}
			else
			{
				int num = this.y(rsc, query);
				// A null context or pushResults off skips all output, but the count is still
				// returned.
				if (rsc != null && this.pushResults)
				{
					rsc.Is().YU(this.oG());
					rsc.lV("affectedrows", num.ToString());
					rsc.lz("Excecuted the query successfully. ", "Affected records: " + num);
				}

				// The count is stored under affectedrows in a new Epp so both branches return an
				// EpH.
				EpH affected = new Epp();
				affected.T("affectedrows", num);
				result = affected;
			}

			return result;
		}

		/// <summary>
		/// 执行查询.
		/// </summary>
		/// <param name="query">查询语句.</param>
		/// <returns>查询结果.</returns>
		public virtual EpH vj(String query)
		{
			return this.v((IOperationContext)null, query) as EpH;
		}

		/// <summary>
		/// 执行查询.
		/// </summary>
		/// <param name="rsc">应答.</param>
		/// <param name="query">查询语句.</param>
		/// <returns>查询结果.</returns>
		public virtual EpH v(IOperationContext rsc, String query)
		{
			EpH result;

			// The check runs before any connection work and only when the context's
			// EnforceParameterizedQuery option is true; a null context never enforces it.
			if (this.IsParameterizedQueryEnforced(rsc))
			{
				VerifyParameterizedQuery(query);
			}

			try
			{
				ApplyConnectionSettings();
				// The stored connection is passed, and PrepareStatement swaps in the transaction's
				// connection when a transaction ID is set.
				PrepareStatement(connection, query, ((int)1));
				// ExecuteStatement writes rows only when a context is given and pushResults is
				// set; otherwise it returns the result unread.
				result = this.ExecuteStatement(dzi, rsc);
			}
			catch (ua ex)
			{
				// ua and DbException propagate unchanged; any other exception is wrapped with the
				// query text included.
				throw ex;
			}
			catch (DbException ex)
			{
				throw ex;
			}
			catch (Exception ex)
			{
				throw WrapException("query: " + query + ": " + DescribeException(ex), ex);
			}
			finally
			{
				// Unlike y and L, this method calls KR only when pushResults is set, so with
				// pushResults off the connection stays open after a query even with autoClose on.
				if (this.pushResults)
				{
					KR();
				}
			}
			return result;
		}

		/// <summary>
		/// 在数据库中执行更新.
		/// </summary>
		/// <param name="query">语句.</param>
		/// <returns>受影响行数.</returns>
		public virtual int vI(String query)
		{
			return this.y((IOperationContext)null, query);
		}

		/// <summary>
		/// 在数据库中执行更新.
		/// </summary>
		/// <param name="rsc">应答.</param>
		/// <param name="query">语句.</param>
		/// <returns>受影响行数.</returns>
		public virtual int y(IOperationContext rsc, String query)
		{
			int result;

			if (this.IsParameterizedQueryEnforced(rsc))
			{
				VerifyParameterizedQuery(query);
			}

			try
			{
				int i;
				ApplyConnectionSettings();
				PrepareStatement(connection, query, ((int)1));
				// The count from dzi.P() is returned as is, with nothing written to the context.
				i = dzi.P();
				result = i;
			}
			catch (ua ex)
			{
				throw ex;
			}
			catch (DbException ex)
			{
				throw ex;
			}
			catch (Exception ex)
			{
				throw WrapException("query: " + query + ": " + DescribeException(ex), ex);
			}
			finally
			{
				// KR always runs here, whether or not the statement succeeded.
				KR();
			}

			return result;
		}

		/// <summary>
		/// 开始事务.
		/// </summary>
		/// <param name="id">事务ID, 为空时自动生成.</param>
		public virtual void vM(String id)
		{
			this.P((IOperationContext)null, id);
		}

		/// <summary>
		/// 开始事务.
		/// </summary>
		/// <param name="rsc">应答.</param>
		/// <param name="id">事务ID, 为空时自动生成.</param>
		public virtual void P(IOperationContext rsc, String id)
		{
			try
			{
				String newId;

				// Expired transactions are rolled back and removed first, so they do not count
				// toward the limit checked below.
				CleanupTransactions();
				newId = "";

				// When StringTools.jd(id) is true a new ID is generated; otherwise the caller's id
				// is used, after checking it is not already in the shared table.
				if (StringTools.jd(id))
				{
					newId = NewTransactionId();
				}
				else
				{
					TransactionEntry existing = FindTransaction(id);
					if (existing != null)
					{
						throw new Asn1Codec.LocalizedException("The transaction " + id + " is exsited.");
					}
					newId = id;
				}

				lock (transactionLock)
				{
					// With maxTransactions at 100, beginning is refused only once the table
					// already holds more than 100 entries.
					if (transactions.x() > maxTransactions)
					{
						throw new Asn1Codec.LocalizedException("db: the size of transactions has matched the max size (" + maxTransactions + "), please end some transactions and try again.");
					}
				}

				// When oF returns 0, the settings are applied and oz is called before the
				// transaction starts, the same step PrepareStatement takes before a run.
				if (connection.oF() == 0)
				{
					ApplyConnectionSettings();
					connection.oz();
				}

				// The IDbTransaction returned here is the one r later commits or rolls back and
				// CleanupTransactions rolls back on expiry.
				System.Data.IDbTransaction transaction = connection.qx().BeginTransaction() as System.Data.IDbTransaction;

				// The entry is registered only if oF is still nonzero; otherwise the begun
				// transaction is not stored and an error is thrown.
				if (connection.oF() != 0)
				{
					// The entry holds this instance's connection, so later runs carrying this ID
					// use it through PrepareStatement.
					AddTransaction(newId, new TransactionEntry(connection, transactionTimeout, transaction));
					transactionId = newId;
					if (rsc != null && this.pushResults)
					{
						rsc.Is().YU(this.oG());
						rsc.lV("transactionid", newId);
						rsc.lz("Save the transaction successfully.", "The transaction id is " + newId);
					}

					// autoClose is turned off so KR leaves the transaction's connection open
					// between runs; r turns it back on.
					v(false);
				}
				else
				{
					throw new Asn1Codec.LocalizedException("db: the connection has been closed before save the transaction status.");
				}
			}
			catch (Exception ex)
			{
				// Every failure, the duplicate and limit errors included, is wrapped;
				// WrapException returns an existing ua unchanged.
				throw WrapException("beginTransaction: " + StringTools.FK(ex), ex);
			}
			finally
			{
				// On success KR does nothing, because autoClose is already off; after an early
				// failure it may still close the connection.
				KR();
			}
		}

		/// <summary>
		/// 结束当前事务.
		/// </summary>
		/// <param name="commit">true 提交, false 回滚.</param>
		public virtual void vb(bool commit)
		{
			this.r(null, commit);
		}

		/// <summary>
		/// 结束当前事务.
		/// </summary>
		/// <param name="rsc">应答.</param>
		/// <param name="commit">true 提交, false 回滚.</param>
		public virtual void r(IOperationContext rsc, bool commit)
		{
			// An ID that is not in the shared table, for example one already expired and removed,
			// ends in the not-found error.
			TransactionEntry entry = FindTransaction(transactionId);
			if (entry != null)
			{
				// autoClose is restored and connection switched to the transaction's connection,
				// so the KR below closes that connection and rebuilds dzi from it.
				v(true);
				connection = entry.GetConnection();
				try
				{
					try
					{
						if (commit)
						{
							entry.GetDbTransaction().Commit();
						}
						else
						{
							entry.GetDbTransaction().Rollback();
						}

						// The entry is removed after a successful commit or rollback; a failed
						// rollback also removes it, but a failed commit leaves it in the table,
						// where a later r call or expiry can still reach it.
						RemoveTransaction(transactionId);
					}
					catch (Exception ex)
					{
						if (!commit)
						{
							RemoveTransaction(transactionId);
						}

						throw WrapException(StringTools.FK(ex), ex);
					}
				}
				finally
				{
					KR();
				}
				// Output is written only after KR has run, and only when a context is given and
				// pushResults is set.
				if (rsc != null && this.pushResults)
				{
					rsc.Is().YU(this.oG());
					rsc.lV("transactionid", transactionId);
					rsc.lz("End the transaction successfully.", "The transaction id is " + transactionId);
				}
				// Clearing the ID stops PrepareStatement from routing later runs to the finished
				// transaction.
				transactionId = null;
			}
			else
			{
				throw new Asn1Codec.LocalizedException("The connection in transaction " + transactionId + " was not found.");
			}

			// Cleanup runs only when the transaction was found; the not-found path throws before
			// reaching it.
			CleanupTransactions();
		}

		/// <summary>
		/// 按类型4执行语句.
		/// </summary>
		/// <param name="query">语句.</param>
		/// <returns>执行结果.</returns>
		public EpH vc(String query)
		{
			// Type 4 is one of the two types, with 5, that ExecuteStatement treats as a procedure
			// call, writing sp: items and passing the result to yy.
			return this.L((IOperationContext)null, query, ((int)4)) as EpH;
		}

		/// <summary>
		/// 按给定类型执行语句.
		/// </summary>
		/// <param name="query">语句.</param>
		/// <param name="pStatementType">语句类型.</param>
		/// <returns>执行结果.</returns>
		public EpH m(String query, int pStatementType)
		{
			return this.L((IOperationContext)null, query, pStatementType) as EpH;
		}

		/// <summary>
		/// 按类型4执行语句.
		/// </summary>
		/// <param name="rsc">应答.</param>
		/// <param name="query">语句.</param>
		public void J(IOperationContext rsc, String query)
		{
			this.L(rsc, query, ((int)4));
		}

		/// <summary>
		/// 按给定类型执行语句.
		/// </summary>
		/// <param name="rsc">应答.</param>
		/// <param name="query">语句.</param>
		/// <param name="pStatementType">语句类型.</param>
		/// <returns>执行结果.</returns>
		public EpH L(IOperationContext rsc, String query, int pStatementType)
		{
			EpH result;

			try
			{
				ApplyConnectionSettings();
				// Unlike v, this method uses the caller's statement type and runs no
				// parameterized-query check.
				PrepareStatement(connection, query, pStatementType);
				result = ExecuteStatement(dzi, rsc);
			}
			catch (ua ex)
			{
				throw ex;
			}
			catch (DbException ex)
			{
				throw ex;
			}
			catch (Exception ex)
			{
				throw WrapException("query: " + query + ": " + DescribeException(ex), ex);
			}
			finally
			{
				KR();
			}

			return result;
		}

		/// <summary>
		/// 更新表中符合字段值条件的行.
		/// </summary>
		/// <param name="rsc">应答.</param>
		/// <param name="tableName">表名.</param>
		/// <param name="record">新值.</param>
		/// <param name="types">数据类型.</param>
		/// <returns>受影响行数.</returns>
		public int H(IOperationContext rsc, String tableName, nk record, nk types)
		{
			// Null and empty table names are rejected before any SQL is built.
			if (tableName == null)
			{
				throw new Asn1Codec.LocalizedException("tableName can't be null.");
			}

			if (tableName == "")
			{
				throw new Asn1Codec.LocalizedException("tableName can't be empty.");
			}

			// record is required, while fieldValues may be null, in which case no WHERE is added.
			if (record == null)
			{
				throw new Asn1Codec.LocalizedException("new:* can't be null.");
			}

			tableName = dialect.u(tableName);

			p parameters = new p();
			// The WHERE text is built first, so its parameters take the lower numbers; they are
			// bound after the assignment ones, which matches their order in the SQL text, so ?
			// placeholders still line up by position.
			String where = this.BuildWhereClause(fieldValues, renames, null, parameters);
			EF assignments = new EF();
			// Every key in record becomes one column = placeholder assignment.
			a keys = (a)record.k();

			while (keys.l())
			{
				String field = (String)keys.A();
				String column = field;
				// A renamed field changes only the column written into SQL; the type lookup below
				// still uses the original field name.
				if (renames != null && renames.ContainsKey(column))
				{
					column = (String)renames.K(column);
				}

				String paramName = NextParameterName();
				column = dialect.K(column);

				// Commas go only between assignments, giving a = ?, b = ? for two fields.
				if (assignments.x > 0)
				{
					assignments.l(", ");
				}
				assignments.l(column).l(" = ").l(FormatPlaceholder(paramName));

				// Fields with no entry in types use the default from Kl.
				int dataType = Kl();
				if (types != null && types.ContainsKey(field))
				{
					dataType = (int)types[field];
				}

				// The value is read from record as a String and converted by a, so dates become
				// parsed values and file types become bytes.
				J(paramName, this.ConvertFieldValue(rsc, record, field, dataType), dataType);
			}

			for (int i = 0; i < parameters.R(); i++)
			{
				Epj param = (Epj)parameters.c(i);

				// Condition parameters are added with the name, value, type and direction captured
				// by BuildWhereClause; their values go in unconverted, unlike the assignments.
				N(param.D(), param.X(), param.f(), param.C());
			}

			EF sb = new EF();
			sb.l("UPDATE ").l(tableName).l(" set ");
			sb.l(assignments);

			// With no conditions the UPDATE has no WHERE clause and applies to every row.
			if (where.Length > 0)
			{
				sb.l(" WHERE ").l(where).l(" ");
			}

			// y applies the parameterized-query check when the context asks for it, and its KR
			// call closes the connection when autoClose is set.
			int rows = y(rsc, sb.ToString());

			// rsc is used here without a null check, so a caller must pass a context whenever
			// pushResults is true.
			if (this.pushResults)
			{
				rsc.Is().YU(this.oG());
				rsc.lV("table", tableName);
				rsc.lV("affectedrows", rows.ToString());
				rsc.lz("Updated Table: " + tableName.ToLower(), "Affected records: " + rows);
			}

			return rows;
		}

		/// <summary>
		/// 删除表中符合字段值条件的行.
		/// </summary>
		/// <param name="rsc">应答.</param>
		/// <param name="tableName">表名.</param>
		/// <returns>受影响行数.</returns>
		public int Q(IOperationContext rsc, String tableName)
		{
			if (tableName == null)
			{
				throw new Asn1Codec.LocalizedException("tableName can't be null.");
			}

			if (tableName == "")
			{
				throw new Asn1Codec.LocalizedException("tableName can't be empty.");
			}

			// The quoted or converted name returned by dialect.u is used both in SQL and in the
			// output written below.
			tableName = dialect.u(tableName);

			EF sb = new EF();
			p parameters = new p();
			// Operators are not applied here, so every condition compares with =.
			String where = this.BuildWhereClause(fieldValues, renames, null, parameters);

			sb.l("DELETE FROM ").l(tableName);

			// An empty condition leaves a bare DELETE FROM that covers every row of the table.
			if (where != null && where != "")
			{
				sb.l(" WHERE ").l(where).l(" ");
			}
			// The condition parameters are bound in the order they were generated, matching their
			// order in the WHERE text.
			for (int i = 0; i < parameters.R(); i++)
			{
				Epj param = (Epj)parameters.c(i);

				N(param.D(), param.X(), param.f(), param.C());
			}

			// The row count comes back from y, which also runs KR.
			int rows = y(rsc, sb.ToString());

			// As in H, rsc must be non-null whenever pushResults is true.
			if (this.pushResults)
			{
				rsc.Is().YU(this.oG());
				rsc.lV("table", tableName);
				rsc.lV("rowsdeleted", rows.ToString());
				rsc.lz("Table: " + tableName.ToLower(), "Affected records: " + rows);
			}

			return rows;
		}

		/// <summary>
		/// 把字段值作为新行插入表.
		/// </summary>
		/// <param name="rsc">应答.</param>
		/// <param name="tableName">表名.</param>
		/// <returns>受影响行数.</returns>
		public int O(IOperationContext rsc, String tableName)
		{
			// The stored dataTypes map is passed, so this overload changes nothing about the
			// types.
			int result = this.O(rsc, tableName, this.dataTypes);
			return result;
		}

		/// <summary>
		/// 把字段值作为新行插入表.
		/// </summary>
		/// <param name="rsc">应答.</param>
		/// <param name="tableName">表名.</param>
		/// <param name="types">数据类型.</param>
		/// <returns>受影响行数.</returns>
		public int O(IOperationContext rsc, String tableName, nk types)
		{
			if (tableName == null)
			{
				throw new Asn1Codec.LocalizedException("tableName can't be null.");
			}

			if (tableName == "")
			{
				throw new Asn1Codec.LocalizedException("tableName can't be empty.");
			}

			// fieldValues here holds the values to insert rather than conditions.
			if (fieldValues == null)
			{
				throw new Asn1Codec.LocalizedException("rec:* can't be null.");
			}

			// The types argument replaces the stored dataTypes, so it stays in effect for later
			// BuildWhereClause and insert calls.
			dataTypes = types;
			tableName = dialect.u(tableName);
			EF fields = new EF();
			EF values = new EF();
			a keys = (a)fieldValues.k();

			while (keys.l())
			{
				String field = (String)keys.A();
				String column = field;

				if (renames != null && renames.ContainsKey(column))
				{
					column = (String)renames.K(column);
				}

				// Each column takes one generated name from the shared counter, so fields and
				// placeholders stay in step.
				String paramName = NextParameterName();
				column = dialect.K(column);

				// Both lists grow together, so one length check decides the comma for each.
				if (fields.x > 0)
				{
					fields.l(", ");
					values.l(", ");
				}
				fields.l(column);
				values.l(FormatPlaceholder(paramName)).l(" ");

				int dataType = Kl();
				if (dataTypes != null && dataTypes.ContainsKey(field))
				{
					dataType = (int)dataTypes[field];
				}

				J(paramName, this.ConvertFieldValue(rsc, fieldValues, field, dataType), dataType);
			}

			EF sb = new EF();
			sb.l("INSERT INTO ").l(tableName).l(" (");
			// Fields a and b with no prefix give INSERT INTO t (a, b) VALUES (? , ? ), with names
			// as dialect.u and dialect.K return them.
			sb.l(fields).l(") VALUES (").l(values).l(")");
			int rows = y(rsc, sb.ToString());

			if (this.pushResults)
			{
				rsc.Is().YU(this.oG());
				rsc.lV("table", tableName);
				rsc.lV("rowsinserted", rows.ToString());

				// Zero rows still returns normally, only with the could-not-insert message.
				if (rows > 0)
				{
					rsc.lz("Inserted in table: " + tableName.ToLower(), " New record was added.");
				}
				else
				{
					rsc.lz("Could not insert in table: " + tableName.ToLower(), "No new records were added.");
				}
			}

			return rows;
		}

		/// <summary>
		/// 从表中查询符合字段值条件的行.
		/// </summary>
		/// <param name="rsc">应答.</param>
		/// <param name="tableName">表名.</param>
		/// <param name="fields">查询字段.</param>
		/// <param name="orders">排序字段, 以 - 开头为降序.</param>
		public void F(IOperationContext rsc, String tableName, String[] fields, String[] orders)
		{
			if (tableName == null)
			{
				throw new Asn1Codec.LocalizedException("tableName can't be null.");
			}

			if (tableName == "")
			{
				throw new Asn1Codec.LocalizedException("tableName can't be empty.");
			}

			tableName = dialect.u(tableName);

			EF fieldList = new EF();

			// fields must not be null; an empty array ends with fieldList empty and selects *.
			for (int i = 0; i < fields.Length; i++)
			{
				// Each entry passes through SE.V before it is compared or quoted.
				String field = SE.V<string>(fields[i], 1002, 986);
				// Once a * entry is reached it is appended and no later entries are read.
				if (field == "*")
				{
					fieldList.l("*");
					break;
				}

				if (fieldList.x > 0)
				{
					fieldList.l(", ");
				}

				fieldList.l(dialect.K(field));
			}

			// join for all fields.
			String fieldAll = (fieldList.x > 0) ? fieldList.ToString() : "*";

			// order string.
			EF orderList = new EF();

			// orders must not be null; an empty array leaves out ORDER BY.
			for (int i = 0; i < orders.Length; i++)
			{
				if (orderList.x > 0)
				{
					orderList.l(", ");
				}

				String order = SE.V<string>(orders[i], 312, 264);
				String orderItem;
				// A leading - writes the name from Ek.n(order, 1) followed by DESC, a leading +
				// writes it without DESC, and any other entry is quoted whole, so -name gives name
				// DESC.
				if (order.StartsWith("-"))
				{
					orderItem = dialect.K(Ek.n(order, 1)) + " DESC";
				}
				else if (order.StartsWith("+"))
				{
					orderItem = dialect.K(Ek.n(order, 1));
				}
				else
				{
					orderItem = dialect.K(order);
				}
				orderList.l(orderItem);
			}

			String orderBy = orderList.ToString();
			p parameters = new p();
			// This is the only builder that applies the operators map, so F is where non-equal
			// comparisons take effect.
			String where = this.BuildWhereClause(fieldValues, renames, operators, parameters);

			String query = "SELECT " + fieldAll + " FROM " + tableName;
			if (where.Length > 0)
			{
				query = query + " WHERE " + where;
			}

			if (orderList.x > 0)
			{
				query = query + " ORDER BY " + orderBy;
			}
			// Condition parameters are bound here, after the query text is complete.
			for (int i = 0; i < parameters.R(); i++)
			{
				Epj param = (Epj)parameters.c(i);

				N(param.D(), param.X(), param.f(), param.C());
			}

			// The result is not returned; rows reach rsc through v, subject to offset, limit and
			// the parameterized-query check.
			this.v(rsc, query);
		}

		/// <summary>
		/// 调用存储过程.
		/// </summary>
		/// <param name="rsc">应答.</param>
		/// <param name="procedureName">存储过程名称.</param>
		/// <param name="paramsCbj">参数值.</param>
		public virtual void S(IOperationContext rsc, String procedureName, Object[] paramsCbj)
		{
			try
			{
				ApplyConnectionSettings();
				// The statement is prepared with empty text, and B, which does nothing in this
				// class, must set up and run the call itself.
				PrepareStatement(connection, "", ((int)1));
				B(rsc, procedureName, connection, paramsCbj);

			}
			catch (ua ex)
			{
				throw ex;
			}
			catch (DbException ex)
			{
				throw ex;
			}
			catch (Exception ex)
			{
				throw WrapException("List: " + procedureName + ": " + DescribeException(ex), ex);
			}
			finally
			{
				// KR runs after the call whether it succeeded or not.
				KR();
			}
		}

		/// <summary>
		/// 调用存储过程, 由子类实现.
		/// </summary>
		/// <param name="rsc">应答.</param>
		/// <param name="procedureName">存储过程名称.</param>
		/// <param name="pConn2">连接.</param>
		/// <param name="paramsCbj">参数值.</param>
		protected internal virtual void B(IOperationContext rsc, String procedureName, EpL pConn2, Object[] paramsCbj)
		{
		}

		/// <summary>
		/// 获取输入参数的默认数据类型.
		/// </summary>
		/// <returns>返回结果.</returns>
		public virtual int Kl()
		{
			// Both default types are 1 and the default direction is -1; subclasses override these
			// three to suit their provider.
			int result = ((int)1);
			return result;
		}

		/// <summary>
		/// 获取输出参数的默认数据类型.
		/// </summary>
		/// <returns>返回结果.</returns>
		public virtual int KK()
		{
			int result = ((int)1);
			return result;
		}

		/// <summary>
		/// 获取参数的默认指向.
		/// </summary>
		/// <returns>返回结果.</returns>
		public virtual int KE()
		{
			int result = ((int)-1);
			return result;
		}

		/// <summary>
		/// 按数据类型转换字段值.
		/// </summary>
		/// <param name="rsc">应答.</param>
		/// <param name="value">字段值.</param>
		/// <param name="pDataType">数据类型.</param>
		/// <returns>返回转化成功的值.</returns>
		public Object a(IOperationContext rsc, String value, int pDataType)
		{
			// Types 4, 7, 10, 11 and 12 treat value as a path and return the file's bytes through
			// ReadFile, which needs a file.service in the context.
			if ((pDataType == 4) || (pDataType == 7) || (pDataType == 10) || (pDataType == 11) || (pDataType == 12))
			{
				return (ReadFile(rsc, value));
			}

			// For types 5 and 8 an empty string stays empty; otherwise each pattern is tried in
			// turn with StringTools.QY and the first call that does not throw supplies the result.
			if ((pDataType == 5) || (pDataType == 8))
			{
				String obj_dtCbj = value;
				if (obj_dtCbj == "")
				{
					return "";
				}
				try
				{
					try
					{
						return StringTools.QY(obj_dtCbj, "MM/dd/yyyy HH:mm:ss");
					}
					catch (Exception)
					{ }

					try
					{
						return StringTools.QY(obj_dtCbj, "MM/dd/yyyy");
					}
					catch (Exception)
					{ }


					try
					{
						return StringTools.QY(obj_dtCbj, "yyyy-MM-dd HH:mm:ss");
					}
					catch (Exception)
					{ }

					try
					{
						return StringTools.QY(obj_dtCbj, "yyyy-MM-dd");
					}
					catch (Exception)
					{

					}

					try
					{
						return StringTools.QY(obj_dtCbj, "HH:mm:ss");
					}
					catch (Exception)
					{ }

					// When every pattern fails, StringTools.Fo gets the raw text, and only an
					// exception from it becomes the datetime error.
					return StringTools.Fo(obj_dtCbj);

				}
				catch (Exception)
				{
					throw new Asn1Codec.LocalizedException("The value is not a valid datetime format.");
				}
			}

			// Every type other than those above and 9 returns the string unchanged.
			if (pDataType != ((int)9))
			{
				return value;
			}
			{
				String obj_dtCbj = value;
				if (obj_dtCbj == "")
				{
					return "";
				}
				try
				{
					// Type 9 accepts only the time pattern, and an empty string stays empty.
					return StringTools.QY(obj_dtCbj, "HH:mm:ss");
				}
				catch (Exception)
				{
					throw new Asn1Codec.LocalizedException("The value is not a valid datetime format.");
				}
			}
		}
		/// <summary>
		/// 按数据类型转换记录中的字段值.
		/// </summary>
		/// <param name="rsc">应答.</param>
		/// <param name="record">记录值.</param>
		/// <param name="field">字段名.</param>
		/// <param name="dataType">数据类型.</param>
		/// <returns>返回一个转换成功的类型对象.</returns>
		private object ConvertFieldValue(IOperationContext rsc, nk record, String field, int dataType)
		{
			// The record value is cast to String, so a non-string entry throws an
			// InvalidCastException here.
			return this.a(rsc, (String)record.K(field), dataType);
		}

		/// <summary>
		/// Gets the binding name.
		/// </summary>
		/// <returns>返回结果.</returns>
		private String NextParameterName()
		{
			// The counter belongs to the instance and is never reset: on a new instance the first
			// call gives p1, the next p2, and a later statement continues from p3.
			String prefix = "p";
			int number = this.parameterCounter;
			this.parameterCounter = number + 1;
			return prefix + number;
		}

		/// <summary>
		/// 生成参数的占位符.
		/// </summary>
		/// <param name="paramName">参数名.</param>
		/// <returns>带前缀的参数名, 无前缀时为 ?.</returns>
		private String FormatPlaceholder(String paramName)
		{
			String prefix = this.E();
			// When R is null or empty every placeholder is ?, so parameters match by position and
			// the generated name is used only when binding.
			if (prefix != null && prefix != "")
			{
				return prefix + paramName;
			}
			else
			{
				return "?";
			}
		}

		/// <summary>
		/// 由字段值生成 WHERE 条件并添加对应参数.
		/// </summary>
		/// <param name="values">字段值.</param>
		/// <param name="renameMap">字段重命名.</param>
		/// <param name="operatorMap">比较运算符.</param>
		/// <param name="parameters">收集参数的列表.</param>
		/// <returns>条件字符串.</returns>
		private String BuildWhereClause(nk values, nk renameMap, nk operatorMap, p parameters)
		{
			String result;

			// Null values give an empty string, which callers test before adding WHERE.
			if (values == null)
			{
				result = "";
			}
			else
			{
				EF sb = new EF();
				a keys = (a)values.k();
				while (keys.l())
				{
					String field = (String)keys.A();

					// Fields without an operator entry compare with =.
					String op = "=";
					if (operatorMap != null && operatorMap.ContainsKey(field))
					{
						op = (String)operatorMap.K(field);
					}

					String column = field;
					if (renameMap != null && renameMap.ContainsKey(column))
					{
						column = (String)renameMap.K(column);
					}

					column = dialect.K(column);

					// Conditions are joined with AND and each ends in a space, so fields a and b
					// with > for b give a = ? AND b > ? followed by a space.
					if (sb.x > 0)
					{
						sb.l("AND ");
					}

					String paramName = NextParameterName();
					sb.l(column).l(" ").l(op).l(" ").l(FormatPlaceholder(paramName)).l(" ");

					// The type is read from the instance's dataTypes by the original field name,
					// not from an argument.
					int dataType = Kl();
					if (dataTypes != null && dataTypes.ContainsKey(field))
					{
						dataType = (int)dataTypes.K(field);
					}
					// Condition parameters are collected rather than added to dzi, so the caller
					// binds them after its own parameters; values go in as stored, with direction
					// -1.
					parameters.Add(new Epj(1, paramName, values.K(field), dataType, -1));
				}
				result = sb.ToString();
			}

			return result;
		}

		/// <summary>
		/// 自动关闭时关闭连接并重建语句.
		/// </summary>
		protected internal virtual void KR()
		{
			// KR acts only with autoClose on, a stored connection and a nonzero oF; it calls qA,
			// then r on the old statement, then takes a new dzi, dropping any parameters left on
			// the old one.
			if (autoClose && connection != null && connection.oF() != 0)
			{
				try
				{
					connection.qA();
					dzi.r();
					dzi = connection.ql();
				}
				catch (Exception ex)
				{
					// A failure while closing is rethrown as a ua with a db prefix.
					throw WrapException("db: " + DescribeException(ex), ex);
				}
			}
		}

		/// <summary>
		/// 设置Catalog,Schema,用户名,密码.
		/// </summary>
		private void ApplyConnectionSettings()
		{
			// The settings go to the stored connection even when PrepareStatement later switches
			// the run to a transaction's connection.
			connection.pd(this.a());
			connection.pj(this.Z());
			connection.pb(this.lf());
			connection.ps(this.lK());
		}

		/// <summary>
		/// 连接.
		/// </summary>
		/// <returns>当前连接, 没有时新建.</returns>
		public EpL Kb()
		{
			EpL E;

			// A connection from oj is returned without being stored; the constructor stores it
			// itself.
			if (connection == null)
			{
				E = oj();
			}
			else
			{
				E = connection;
			}
			return E;
		}

		/// <summary>
		/// 得到异常的描述.
		/// </summary>
		/// <param name="ex">异常参数.</param>
		/// <returns>异常描述.</returns>
		private static String DescribeException(Exception ex)
		{
			// The message is preferred, then the inner exception's message, then the type name
			// with the stack trace.
			if (ex.Message != null && ex.Message.Length > 0)
			{
				return ex.Message;
			}

			if (ex.InnerException != null &&
                    ex.InnerException.Message != null && ex.InnerException.Message.Length > 0) 
            {
                return ex.InnerException.Message;
            }
            else if (ex != null && ex.GetType () != null ) 
            {
                return ex.GetType ().Name + ": " + ex.StackTrace;
            }

            return ex.ToString ();
        }


		/// <summary>
		/// 准备语句, 有事务时使用事务的连接.
		/// </summary>
		/// <param name="conn">连接.</param>
		/// <param name="pStatementString">语句字符串.</param>
		/// <param name="pStatementType">语句类型.</param>
		private void PrepareStatement(EpL conn, String pStatementString, int pStatementType)
		{
			// With a current transaction ID the run must use the registered entry's connection; a
			// missing entry, or an oF other than 1, throws.
			if (!StringTools.jd(transactionId))
			{
				TransactionEntry entry = FindTransaction(transactionId);
				if (entry != null)
				{
					conn = entry.GetConnection();
					if (conn.oF() == 1)
					{
						// A new statement is taken from the transaction's connection, the queued
						// parameters are copied in order along with dzi.l through yx, and it
						// replaces dzi, so later execution and KR use it.
						Epw statement = conn.ql();
						for (int i = 0; i < dzi.H(); i++)
						{
							statement.yF(dzi.yk(i));
						}
						statement.yx(dzi.l);
						dzi = statement;
						// The stored IDbTransaction is handed to the new statement through B.
						dzi.B(entry.GetDbTransaction());
					}
					else
					{
						throw new Asn1Codec.LocalizedException("The connection in transaction " + transactionId + " is closed.");
					}
				}
				else
				{
					throw new Asn1Codec.LocalizedException("The connection in transaction " + transactionId + " was not found.");
				}
			}

			// With a null conn the text, type and option are not set, and dzi keeps whatever text
			// it held.
			if (conn != null)
			{
				// oz is called when oF returns 0, as in transaction start.
				if (conn.oF() == 0)
				{
					conn.oz();
				}

				dzi.a(pStatementString);
				dzi.L(pStatementType);
				dzi.C(lw());
			}
		}

		/// <summary>
		/// 执行语句, 需要时把结果行写入应答.
		/// </summary>
		/// <param name="statement">语句.</param>
		/// <param name="rsc">应答.</param>
		/// <returns>返回结果.</returns>
		private EpH ExecuteStatement(Epw statement, IOperationContext rsc)
		{
			// Offset and limit are read once, so they apply to every result set of this run.
			long skip = this.offset;
			long max = this.limit;
			EpH result = statement.K() as EpH;

			// Without a context or with pushResults off, the result is returned unread and not
			// closed here, leaving that to the caller.
			if (rsc != null && this.pushResults)
			{
				if (result != null)
				{
					try
					{
						int count = 0;
						do
						{
							// A negative column count is treated as 0, which writes rows with no
							// columns.
							int columnCount = result.qc() < 0 ? 0 : result.qc();
							String[] fields = new String[columnCount];
							for (int i = 0; i < columnCount; i++)
							{
								// Names lose spaces and are lowered, empty ones become column1,
								// column2 and so on by position, and the result goes through
								// StringTools.jM, so Order Id becomes orderid before jM.
								fields[i] = result.pM(i).Replace(" ", "").ToLower();
								if ("" == fields[i])
								{
									fields[i] = "column" + (i + 1);
								}
								fields[i] = StringTools.jM(fields[i]);
							}

							bool first = true;
							int row;
							// The skip applies to each result set: with offset 2 and limit 3, rows
							// three to five of every set are written.
							for (row = 0; row < skip && result.qe(); row++)
							{
							}
							// qR is also checked before each row; when it returns true the current
							// set stops early.
							for (row = 0; (max == -1L || row < max) && !result.qR() && result.qe(); row++)
							{
								// Type 4 rows are marked with sp:isreturnitem false and, when qk
								// returns a string, with sp:parametername.
								if (statement.D() == 4)
								{
									rsc.lV("sp:isreturnitem", "false");
									Object parameterName = result.qk();
									if (parameterName as String != null)
									{
										rsc.lV("sp:parametername", (String)parameterName);
									}
								}
								// first is reset for each result set, so only the first row of
								// every set carries @type entries.
								this.PushRow(rsc, result, fields, null, null, first);
								count++;
								first = false;
							}
						}
						while (result.qI());
						// count totals rows over all result sets and is written to rsc.Ih() as
						// prov:count.
						rsc.Ih().xz("prov:count", "" + count);
					}
					finally
					{
						// The result is closed even when writing a row throws.
						result.qY();
					}
					// For types 4 and 5 the result is passed to statement.yy after it has been
					// closed.
					if (statement.D() == 4 || statement.D() == 5)
					{
						statement.yy(result);
					}
					// When result.i() is true for those types, each of the w() items is written by
					// its name, then sp:isreturnitem true and a message naming statement.L().
					if (result.i())
					{
						if (statement.D() == 4 || statement.D() == 5)
						{
							for (int i = 0; i < result.w(); i++)
							{
								rsc.lV(result.C(i), this.FormatValue(result.H(i)));
							}
							rsc.lV("sp:isreturnitem", "true");
							rsc.lz("Stored Procedure call.", "Succesfully executed Stored Procedure " + statement.L());
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// 生成新的事务ID.
		/// </summary>
		/// <returns>事务ID.</returns>
		private static String NewTransactionId()
		{
			// The same generator names the files written by SaveBinaryValue.
			return EHO.t(223, 134).ToString();
		}

		/// <summary>
		/// 把二进制值保存到输出路径下的新文件.
		/// </summary>
		/// <param name="rsc">应答.</param>
		/// <param name="table">结果集.</param>
		/// <param name="column">列名.</param>
		/// <param name="value">列值.</param>
		/// <returns>已保存的文件路径, 不是二进制值时为 null.</returns>
		private String SaveBinaryValue(IOperationContext rsc, EpH table, String column, Object value)
		{
			byte[] binaryData = null;
			// Only byte arrays are saved; any other value returns null and PushRow writes it as
			// text.
			if (value is byte[])
			{
				binaryData = (byte[])value;
			}
			else
			{
				return null;
			}

			try
			{
				iF service = GetFileService(rsc);

				// PushRow calls this only when outputPath is non-empty.
				String path = this.outputPath;

				// One trailing slash or backslash is dropped before a backslash and a new ID are
				// added, so dir/ and dir both give dir\ followed by the ID.
				if (path.EndsWith("\\") || path.EndsWith("/"))
				{
					path = Ek.M(path, 0, path.Length - 1);
				}

				path = path + "\\" + NewTransactionId();

				Eg stream = (Eg)service.F(path, "w", true);

				stream.c(binaryData);
				stream.I();
				return path;
			}
			catch (Exception ex)
			{
				// Any failure, including a missing file.service, is reported as the output path
				// not being found.
				throw WrapException("The output path '" + this.outputPath + "' can't be found.", ex);
			}
		}

		/// <summary>
		/// 把当前行写入应答.
		/// </summary>
		/// <param name="rsc">应答.</param>
		/// <param name="table">结果集.</param>
		/// <param name="fields">字段名.</param>
		/// <param name="title">标题, 为空时取第一列的值.</param>
		/// <param name="description">描述.</param>
		/// <param name="withTypes">是否写入列类型.</param>
		private void PushRow(IOperationContext rsc, EpH table, String[] fields, String title, String description, bool withTypes)
		{
			// Every row opens with YU(oG()) before its columns are written.
			rsc.Is().YU(this.oG());

			for (int i = 0; i < fields.Length; i++)
			{
				String column = table.pM(i);
				object value = null;
				try
				{
					// A column that cannot be read is treated as null.
					value = table.pF(i);
				}
				catch (Exception) { }

				// With no title given, the text of the first column becomes the row title; a null
				// first value gives a null title.
				if (title == null && (i == 0))
				{
					title = this.FormatValue(value);
				}

				String savedPath = null;

				// When outputPath is set, byte values are written to files and the key gets the
				// od() prefix, so a field photo is written as od() followed by :photo with the
				// file path.
				if (this.outputPath != null && this.outputPath != "")
				{
					savedPath = SaveBinaryValue(rsc, table, column, value);
				}

				if (savedPath == null)
				{
					rsc.lV(fields[i], this.FormatValue(value));
				}
				else
				{
					rsc.lV(od() + ":" + fields[i], savedPath);
				}

				// The column type from pz is written under the field name with @type appended.
				if (withTypes)
				{
					rsc.lV(fields[i] + "@type", table.pz(i));
				}
			}

			rsc.lz(title, description);
		}

		/// <summary>
		/// 把值转换为字符串.
		/// </summary>
		/// <param name="value">参数值.</param>
		/// <returns>返回结果.</returns>
		private String FormatValue(object value)
		{
			// Both null and DBNull yield null.
			if (value == null || value is System.DBNull)
			{
				return null;
			}

			if (value is System.DateTime)
			{
				// Dates are formatted with dateFormat, which includes fractional seconds and the
				// offset.
				EHa date = new EHa((DateTime)value);
				return date.lv(dateFormat);
			}

			if (value is byte[])
			{
				// Binary values are never written inline; only this fixed text appears.
				return "(Binary Data)";
			}

			return value.ToString();
		}

		/// <summary>
		/// 关闭当前连接.
		/// </summary>
		private void CloseConnection()
		{
			try
			{
				// Errors while closing are ignored, so this never throws.
				if (connection != null && connection.oF() != 0)
				{
					connection.qA();
				}
			}
			catch (Exception)
			{ }
		}

		/// <summary>
		/// 读取文件的全部内容.
		/// </summary>
		/// <param name="rsc">应答.</param>
		/// <param name="path">路径.</param>
		/// <returns>文件内容.</returns>
		private static byte[] ReadFile(IOperationContext rsc, String path)
		{
			// The lookup is outside the try, so a missing file.service raises its own message
			// instead of the read error.
			iF service = GetFileService(rsc);

			try
			{
				Eg stream = (Eg)service.M(path, "r", false);
				// The buffer is sized from stream.e() up front, and l is called repeatedly until
				// it returns 0 or less.
				int length = stream.e();
				byte[] buffer = new byte[length];

				int cnt = 0;
				int totalrd = 0;

				while ((cnt = stream.l(buffer, totalrd, length - totalrd)) > 0)
				{
					totalrd += cnt;
				}

				stream.I();

				return buffer;
			}
			catch (Exception ex)
			{
				throw WrapException("The file '" + path + "' can't be read.", ex);
			}
		}

		/// <summary>
		/// 获取文件服务.
		/// </summary>
		/// <param name="rsc">应答.</param>
		/// <returns>返回结果.</returns>
		private static iF GetFileService(IOperationContext rsc)
		{
			// The service is fetched from the context by the name file.service.
			iF service = (iF)rsc.RY("file.service");

			if (service == null)
			{
				throw new Asn1Codec.LocalizedException("The Service 'file.service' can not be found.");
			}
			return service;
		}

		/// <summary>
		/// 移除已过期的事务并回滚它们.
		/// </summary>
		private void CleanupTransactions()
		{
			T<TransactionEntry> expired = new T<TransactionEntry>();

			// Expired entries are taken out under the lock but rolled back and closed after it is
			// released, so other lookups are not held up by rollbacks.
			lock (transactionLock)
			{
				a keys = (a)transactions.k();
				while (keys.l())
				{
					Object key = keys.A();
					TransactionEntry entry = (TransactionEntry)transactions.K(key);
					if (entry != null && entry.IsExpired())
					{
						expired.Add(entry);
						transactions.H(key);
					}
				}
			}

			Exception error = null;
			// Every expired entry is attempted; only the last failure is rethrown after the loop.
			foreach (TransactionEntry entry in expired)
			{
				try
				{
					EpL conn = entry.GetConnection();
					if (conn != null && conn.oF() != 0)
					{
						try
						{
							entry.GetDbTransaction().Rollback();
						}
						finally
						{
							// qA runs even when the rollback throws.
							conn.qA();
						}
					}
				}
				catch (Exception ex)
				{
					error = ex;
				}
			}

			if (error != null)
			{
				throw WrapException("db: " + DescribeException(error), error);
			}

		}

		/// <summary>
		/// 是否要求参数化查询.
		/// </summary>
		/// <param name="rsc">应答.</param>
		/// <returns>如果开启返回<c>true</c>,else false</returns>
		private bool IsParameterizedQueryEnforced(IOperationContext rsc)
		{
			if (rsc != null)
			{
				Object value = rsc.Rx("EnforceParameterizedQuery");
				// The value must be a string that Ek.p matches with true; a non-string value fails
				// the cast.
				return (String)value != null && Ek.p((String)value, "true");
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// 验证语句是参数化的.
		/// </summary>
		/// <param name="query">查询语句.</param>
		private static void VerifyParameterizedQuery(String query)
		{
			ISqlVisitable statement = null;
			String err = "This query cannot be parsed for verification. Please set the EnforceParameterizedQuery option to false to execute this query.";

			if (query != null)
			{
				// INSERT OR REPLACE INTO is rewritten to INSERT INTO before parsing; 23 is the
				// length of that prefix, trailing space included.
				if (query.StartsWith("INSERT OR REPLACE INTO "))
				{
					query = "INSERT INTO " + Ek.n(query, 23);
				}
			}

			try
			{
				// Any parse failure becomes the cannot-be-parsed error.
				statement = EFX.m(query).Q();
			}
			catch (Exception ex)
			{
				throw WrapException(err, ex);
			}

			String errParam = "A non-parameterized query was detected. Please use a parameterized query or set the EnforceParameterizedQuery option to false.";

			ERE node = ((object)statement) as ERE;

			// Statement kinds are told apart by node type: EFZ and ERZ need a parameterized
			// condition, EFv parameterized values, EgL both, and any other kind is refused.
			if (node is EFZ)
			{
				if (IsParameterizedCondition(node.nU()) == false)
				{
					throw new Asn1Codec.LocalizedException(errParam);
				}
			}
			else if (node is EFv)
			{
				if (AreValuesParameterized(node.nt()) == false)
				{
					throw new Asn1Codec.LocalizedException(errParam);
				}
			}
			else if (node is EgL)
			{
				if (AreValuesParameterized(node.nt()) == false)
				{
					throw new Asn1Codec.LocalizedException(errParam);
				}

				if (IsParameterizedCondition(node.nU()) == false)
				{
					throw new Asn1Codec.LocalizedException(errParam);
				}
			}
			else if (node is ERZ)
			{
				if (IsParameterizedCondition(node.nU()) == false)
				{
					throw new Asn1Codec.LocalizedException(errParam);
				}
			}
			else
			{
				throw new Asn1Codec.LocalizedException(err);
			}
		}

		/// <summary>
		/// 检查条件中是否存在非参数化的值.
		/// </summary>
		/// <param name="node">条件节点.</param>
		/// <returns><c>true</c> 已参数化,<c>false</c> 没有参数化.</returns>
		private static bool IsParameterizedCondition(ERQ node)
		{
			// A comparison passes when Edd.m of its operand is true, when its operator is
			// PredicateOperator.P or k, or when the operand is an ERj; any other node, null
			// included, passes.
			if (node is ERX)
			{
				ERX condition = (ERX)node;

				if (Edd.m(condition.J()) == false)
				{
					if (condition.a() == PredicateOperator.P || condition.a() == PredicateOperator.k)
					{
						return true;
					}

					if (!(condition.J() is ERj))
					{
						return false;
					}
				}
			}
			else if (node is ERB)
			{
				ERB combined = (ERB)node;

				// A combined node passes only when both of its sides pass, checked recursively.
				if (IsParameterizedCondition((ERQ)(object)combined.v()) == false ||
					IsParameterizedCondition((ERQ)(object)combined.X()) == false)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 检查列表值是否为非参数化的值.
		/// </summary>
		/// <param name="vls">VALUES 列表.</param>
		/// <returns><c>true</c> 已参数化,<c>false</c> 没有参数化.</returns>
		private static bool AreValuesParameterized(CloneableList<ERj> vls)
		{
			// A null list passes, entries that are not ERj are skipped, and the first ERj whose
			// nG() is false fails the whole list.
			if (vls != null)
			{
				for (int i = 0; i < vls.v(); i++)
				{
					SqlExpressionNode item = vls.u(i);
					ERj value = ((object)item) as ERj;
					if (value != null)
					{
						if (!value.nG())
						{
							return false;
						}
					}
				}
			}
			return true;
		}


		/// <summary>
		/// 登记事务.
		/// </summary>
		/// <param name="key">事务ID.</param>
		/// <param name="value">事务.</param>
		private static void AddTransaction(Object key, Object value)
		{
			lock (transactionLock)
			{
				// Writes share one lock with every read, so the static table is not touched by two
				// threads at once.
				transactions.R(key, value);
			}
		}

		/// <summary>
		/// 按事务ID查找事务.
		/// </summary>
		/// <param name="key">事务ID.</param>
		/// <returns>事务, 没有时为 null.</returns>
		private static TransactionEntry FindTransaction(Object key)
		{
			TransactionEntry value;

			lock (transactionLock)
			{
				// A missing key gives whatever transactions.K returns for it, which callers test
				// against null.
				value = (TransactionEntry)transactions.K(key);
			}
			return value;
		}

		/// <summary>
		/// 移除事务.
		/// </summary>
		/// <param name="key">事务ID.</param>
		private static void RemoveTransaction(Object key)
		{
			lock (transactionLock)
			{
				// The key is tested first so a removal of an ID that is already gone does nothing.
				if (transactions.ContainsKey(key))
				{
					transactions.H(key);
				}
			}
		}

		/// <summary>
		/// 把异常包装为 ua.
		/// </summary>
		/// <param name="message">消息.</param>
		/// <param name="cause">原异常.</param>
		/// <returns>包装后的异常.</returns>
		private static ua WrapException(String message, Exception cause)
		{
			ua result;
			// An existing ua is returned as is, so its own message is kept and the new text is
			// dropped; anything else becomes a ua with DbCrud as the first argument.
			if (cause is ua)
			{
				result = (ua)cause;
			}
			else
			{
				result = new ua("DbCrud", message, cause);
			}
			return result;
		}
		#endregion

		#region Symbol Fields

		// Transaction struct.
		internal sealed class TransactionEntry
		{
			/// <summary>
			/// The expiry is EHa.y() moved by J(timeout), computed once at creation, so using a
			/// transaction does not extend its lifetime.
			/// </summary>
			public TransactionEntry(EpL connection, int timeout, System.Data.IDbTransaction transaction)
			{
				this.connection = connection;
				this.expires = EHa.y();
				this.expires.J(timeout);
				this.transaction = transaction;
			}
			public bool IsExpired()
			{
				// The entry counts as expired once EHa.y().lE(expires) is positive.
				if (EHa.y().lE(expires) > 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			public EpL GetConnection()
			{
				return this.connection;
			}
			public System.Data.IDbTransaction GetDbTransaction()
			{
				return this.transaction;
			}
			EpL connection;
			EHa expires;
			System.Data.IDbTransaction transaction;
		}

		/// <summary>
		/// 按事务ID保存的事务.
		/// </summary>
		private static nk transactions = new nk();

		/// <summary>
		/// 事务的最大数量.
		/// </summary>
		private static int maxTransactions = ((int)100);

		/// <summary>
		/// 事务表的锁.
		/// </summary>
		private static object transactionLock = new object();

		/// <summary>
		/// 日期格式.
		/// </summary>
		private static String dateFormat = "yyyy-MM-dd'T'HH:mm:ss.ffffzzz";
		#endregion
	}
}

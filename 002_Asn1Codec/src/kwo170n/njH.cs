using System;

namespace kwo170n
{
	internal class njH : nTS
	{
		protected bool x;
		protected bool y;
		protected bool k;
		protected bool F;
		protected bool s;
		protected bool dgp;
		protected bool n;
		protected bool U;
		protected bool q;
		protected bool t;
		protected bool W;
		protected bool a;
		protected bool j;
		protected bool o;
		protected bool R;
		protected bool L;
		protected bool I;
		protected bool G;
		protected bool h;
		protected bool dgq;
		protected bool d;
		protected bool e;
		protected bool V;
		protected string M;
		private cP _result;

		/// <summary>
		/// Returns null for a null source. Otherwise it builds a new instance of the same runtime
		/// type, which requires a public parameterless constructor.
		/// </summary>
		public static nTS f(nTS source)
		{
			if (source == null)
			{
				return null;
			}

			return Activator.CreateInstance(source.GetType()) as nTS;
		}

		public static string S = "Full";
		public static string dgo = "Partial";
		public static string l = "NoFormula";

		public njH()
		{
			// The "aggs" switch forces every aggregate flag except countdistinct. That one reads
			// only its own key.
			bool _aggsDisabled = r("aggs");
			x = _aggsDisabled || r("count");
			y = _aggsDisabled || r("avg");
			k = _aggsDisabled || r("max");
			F = _aggsDisabled || r("min");
			s = _aggsDisabled || r("sum");
			dgp = r("countdistinct");
			n = _aggsDisabled || r("stdev");
			U = _aggsDisabled || r("stdevp");
			q = _aggsDisabled || r("var");
			t = _aggsDisabled || r("varp");

			// The "joins" switch covers every join kind. "outerjoins" covers only the left and
			// right kinds, not full joins.
			bool _join = r("joins");
			bool _outerJoin = r("outerjoins");
			W = _join || _outerJoin || r("leftjoins");
			a = _join || _outerJoin || r("rightjoins");
			j = _join || r("fulljoins");
			o = _join || r("innerjoins");
			R = _join || r("crossjoins");
			L = _join || r("natualjoins");
			I = _join || r("commajoins");

			G = r("subqueries");
			h = r("having");
			dgq = r("orderby");
			d = r("groupby");
			e = r("limit");
			V = r("offset");
			M = ProcessOptions.A.L(OptionKey.RI, dgo);
		}

		public njp tF(ESa query)
		{
			// The instance is locked because dgs and _result are shared fields that each call
			// overwrites.
			lock (this)
			{
				dgs = query;
				// Only a query with exactly one statement is analysed. Anything else falls through
				// to a Q result.
				if (query.P() == 1)
				{
					EFX statement = (EFX)query.y();
					if (statement.Q() == null)
					{
						return new cP(EST.W);
					}

					if (statement.a() != null)
					{
						return g(statement.a());
					}
				}

				return new cP(EST.Q);
			}
		}

		protected internal virtual njp g(EFC statement)
		{
			_result = new cP(EST.Q);

			if (statement is Egn) 
			{
				_result.a(EST.W);
			}
			else if (statement is Egk)
			{
				_result.a(EST.W);
			}

			foreach (ERj expression in statement.nt())
			{
				if(T(expression) == false)
				{
					_result.a(EST.t);
				}
			}

			if(statement is EFZ)
			{
				foreach(StatementTable table in ((EFZ)statement).r())
				{
					if(H(table) == false)
					{
						_result.a(EST.W);
					}
				}
			}
			else if (H((StatementTable)statement.nk()) == false)
			{
				_result.a(EST.W);
			}

			object v = statement.nV();
			if(v is CloneableList<EFL>)
			{
				foreach (EFL join in (CloneableList<EFL>)v)
				{
					if(m(join) == false)
					{
						_result.a(EST.W);
						// The first unsupported join settles the verdict, since nothing can rank
						// above W.
						break;
					}
				}
			}
			if (statement is EFZ)
			{
				CloneableList<StatementTable> tables = ((EFZ)statement).r() as CloneableList<StatementTable>;
				if (tables != null && tables.v() > 1 && !I)
				{
					_result.a(EST.W);
				}
			}

			if (statement.nU() != null)
			{
				// When M equals the Partial setting, any WHERE clause marks the result t at once.
				// P still runs so that it can record further details.
				if (StringTools.Fb(dgo, M)) //check if the formula passed in a statement is partial or full 
                {
                    _result.a(EST.t);
					P((SqlExpressionNode)statement.nU());
				}
				else
				{ 
					if (P((SqlExpressionNode)statement.nU()) == false)
					{
						_result.a(EST.t);
					}
				}
				
			}

			if (statement.nz() != null)
			{
				foreach (SqlExpressionNode groupItem in statement.nz())
				{
					if(w(groupItem) == false)
					{
						_result.a(EST.t);
					}
				}
			}

			if(statement is EFZ)
			{
				if (i(((EFZ)statement).D()) == false)
				{
					_result.a(EST.t);
				}
			}

			if(statement.nM() != null)
			{ 
				foreach (EFB orderItem in statement.nM())
				{
					if(C(orderItem) == false)
					{
						_result.a(EST.t);
					}
				}
			}

			if(statement.E() != null)
			{
				if(B(statement.E()) == false)
				{
					_result.a(EST.t);
				}
			}

			if(statement.K() != null)
            {
				if(E(statement.K()) == false)
				{
					_result.a(EST.t);
				}
			}

			// Collected info is attached only when the final level is t.
			if(_result.UF() == EST.t)
			{
				_result.m(dgu);
			}

			return _result;
		}

		protected ESa dgs;

		protected internal virtual bool m(EFL join)
		{
			switch (join.T())
			{
				case JoinKind.m:
					return W;
				case JoinKind.W:
					return a;
				case JoinKind.r:
					return j;
				case JoinKind.a:
					return o;
				case JoinKind.o:
					return R;
				case JoinKind.i:
					return L;
				case JoinKind.t:
					return I;
			}

			return false;
		}

		/// <summary>
		/// A function call fails if its aggregate flag is off, or if the resolver rejects its
		/// arguments. Nested function arguments are checked recursively, and the first failure
		/// stops the check.
		/// </summary>
		protected internal virtual bool T(ERj expression)
		{
			if(expression is EFR)
			{
				var _name = expression.f();
				var _args = expression.D();
				if (x == false && (StringTools.Fb("COUNT", _name) || StringTools.Fb("COUNT_BIG", _name)))
				{
					return false;
				}
				else if (y == false && (StringTools.Fb("AVG", _name)))
				{
					return false;
				}
				else if (k == false && (StringTools.Fb("MAX", _name)))
				{
					return false;
				}
				else if (F == false && (StringTools.Fb("MIN", _name)))
				{
					return false;
				}
				else if (s == false && (StringTools.Fb("SUM", _name)))
				{
					return false;
				}
				else if (dgp == false && (StringTools.Fb("COUNT_DISTINCT", _name)))
				{
					return false;
				}
				else if (n == false && (StringTools.Fb("STDEV", _name)))
				{
					return false;
				}
				else if (U == false && (StringTools.Fb("STDEVP", _name)))
				{
					return false;
				}
				else if (q == false && (StringTools.Fb("VAR", _name)))
				{
					return false;
				}
				else if (t == false && (StringTools.Fb("VARP", _name)))
				{
					return false;
				}

				if(boundConnection != null)
				{
					var _functionResolver = boundConnection.GetFunctionResolver();
                    // When boundConnection is null, or its resolver is not an nHp, the resolver check is
                    // skipped.
                    if (_functionResolver is nHp && ((nHp)_functionResolver).ep(_args, _name) == false)
                    {
                        return false;
                    }
                }

				
				foreach (SqlExpressionNode _arg in ((EFR)expression).K())
				{
					if (_arg is EFR && T((ERj)_arg) == false)
					{
						return false;
					}
				}
				
				

				return true;
			}
			else if (expression is EgE)
			{
				return G; 
			}
			else if (expression is EFg)
			{
				return true;
			}
			else if (expression is ERi)
			{
				return false;
			}
			else if (expression is EFY)
			{
				return false;
			}

			// Any expression type not listed here is unsupported.
			return false;
		}

		protected internal virtual bool H(StatementTable table)
		{
			// A table that reports yA or yk cannot be used here.
			if (table.yA() == true)
			{
				return false;
			}
			else if (table.yk() == true)
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Both sides of a binary condition are always evaluated, with no short-circuit, so a later
		/// caller can rely on both being visited.
		/// </summary>
		protected internal virtual bool P(SqlExpressionNode condition)
		{
		if (condition is ERB) 
			{
				var _binary = (ERB)condition;
				bool p =  P(((ERB)_binary).v());
				bool n =  P(((ERB)_binary).X());

				if (p && n)
				{
					return true;
				}
				else
				{
					return false;
				}
			}			

			else if (condition is ERC)
			{
				return P(((ERC)condition).L());
			}
			else if (condition is ERO)
			{
				return G; 
			}
			else if (condition is ERM)
			{
				return G;
			}
			else if (condition is ERX)
			{
				// Operands of a comparison are checked only when M is the NoFormula setting. In
				// every other mode a comparison is accepted as it stands.
				if (StringTools.Fb(l, this.M))
				{
					var _comparison = (ERX)condition;
					bool p =  K(((ERX)_comparison).Q());
					bool n =  K(((ERX)_comparison).J());

					if (p && n)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
			} 

			return true;
		}


		protected internal virtual bool K(SqlExpressionNode operand)
		{
			// A function operand passes only when boundConnection's resolver is an nHp that accepts it. With
			// no connection set, it is rejected.
			if (operand is EFR)
				{
					var _function = (EFR)operand;
					if (boundConnection != null)
					{
						var _functionResolver = boundConnection.GetFunctionResolver();
						if (_functionResolver is nHp && ((nHp)_functionResolver).ep(((EFR)_function).D(), ((EFR)_function).f()) == true)
						{
							return true;
						}
					}
				
					return false;
				}
			if (operand is EgR)
			{
				return G;
			}
			else
			{
				return true;
			}
		}

		protected internal virtual bool C(EFB orderItem)
		{
			return dgq;
		}

		protected internal virtual bool i(ERQ having)
		{
			// A missing HAVING clause always passes. One that is present needs h and a supported
			// condition.
			if (having != null)
			{
				if (h == false)
				{
					return false;
				}
				else
				{
					return P((SqlExpressionNode)having);
				} 
			}

			return true;
		}

		protected internal virtual bool w(SqlExpressionNode groupItem) //group by
		{
			return d;
		}

		protected internal virtual bool B(SqlExpressionNode limit) //TOP
		{
			return e;
		}

		protected internal virtual bool E(SqlExpressionNode offset) //OFFSET
		{
			if(offset != null && offset.np())
			{
				var _top = offset.nn();
				try
				{
					// An offset whose value resolves to zero or less is accepted even when offsets
					// are disabled. If the cast or the read fails, the exception is swallowed and
					// the V setting decides.
					if (((SqlLiteral)_top).H(-1) <= 0)
					{
						return true;
					}
				}
				catch(Exception)
				{
				}
			}
			
			return V;
		}

		public void SetConnection(IConnectionInfo connection)
		{ 
			boundConnection = connection;
		}

		public IConnectionInfo Up()
		{
			object connection = this.boundConnection;
			return (IConnectionInfo)connection;
		}

		protected IConnectionInfo boundConnection;

		protected internal virtual bool r(string value)
		{
			return FBZ.r(value); 
		}

		protected internal virtual string[] P()
		{ 
			object names = FBZ.w();
			return names as string[];
		}

		/// <summary>
		/// The info list is created on first use and is never cleared here.
		/// </summary>
		protected internal void D(object info)
		{
			if (dgu == null)
			{
				dgu = new ng<object>();
			}

			dgu.Add(info);
			return;
		}

		protected internal njp Q(EST level)
		{
			// When no analysis has run yet, this starts from a fresh Q result.
			if (_result == null)
			{
				_result = new cP(EST.Q);
			}

			_result.a(level);
			object result = _result;
			return (njp)result;
		}

		#region Sub-Types

		public sealed class cP : njp
		{
			private EST _level;

			public cP(EST level)
			{
				this._level = level;
			}

			public void a(EST level)
			{
				// The level only ever rises: W outranks t, and t outranks Q. Asking for a lower
				// level than the current one is ignored, so the order of checks in g never lowers
				// a verdict.
				if (level == EST.t && _level == EST.W)
				{
					return;
				}

				if (level == EST.Q && (_level == EST.W || _level == EST.t))
				{
					return;
				}

				_level = level;
			}

			public void m(ng<object> infoObject)
			{
				T = infoObject;
				return;
			}

			public EST UF()
			{
				EST level = _level;
				return level;
			}

			public ESa UV()
			{
				// This always returns null.
				object query = null;
				return (ESa)query;
			}

			public ng<object> Uz()
			{ 
				object info = T;
				return info as ng<object>;
			}
		}
		#endregion
	}
}

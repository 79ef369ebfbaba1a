/*
 * Rewrites a statement's columns while a visitor walks it. The constructor splits the select list
 * of b.Q() into fields and literals (d) and function columns (functions). The inherited dbf value
 * then decides, per visited clause, whether a column is rewritten against d through Edp.P,
 * replaced by the aliased function it names, or, in the cV.a branch, expanded, kept or dropped.
 * List visits return the original list when nothing changed, so an unchanged clause keeps its
 * identity.
 */
using System;
using MelmeTro;
namespace kwo170n
{
	internal class njF : nvg
	{
		private DatabaseOptions dbOption;
		private CloneableList<EFR> functions;
		public njF(EFX b, nHp c, DatabaseOptions h)
		{
			this.A = c;
			this.dbOption = h;
			base.i = b;
			this.SplitColumns();
		}
		private void SplitColumns()
		{
			this.d = new CloneableList<ERj>();
			this.functions = new CloneableList<EFR>();
			CloneableListEnumerator<ERj> enumerator = (CloneableListEnumerator<ERj>)(object)base.i.Q().nt().g();
			try
			{
				while (enumerator.MoveNext())
				{
					SqlExpressionNode column = enumerator.i;
					if (column is EFg)
					{
						this.d.Add((ERj)column);
					}
					else
					{
						if ((column as ERj) is EFR)
						{
							this.functions.Add((EFR)(ERj)column);
						}
						else
						{
							if (column is ERi)
							{
								this.d.Add(column as ERj);
							}
						}
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
		}
		private bool CanRewrite()
		{
			// Rewriting through Edp.P happens only when dbOption.K() is false.
			return !this.dbOption.K();
		}
		private bool IsKnownFunction(string context, EFR function)
		{
			return this.A.ep(context, function.f());
		}
		protected override ERj Visit(ERj b)
		{
			if (this.dbf == nvg.cV.a)
			{
				if (this.CanRewrite())
				{
					b = Edp.P(b, this.d);
				}
			}
			else
			{
				if (this.dbf == nvg.cV.f || this.dbf == nvg.cV.i || this.dbf == nvg.cV.W)
				{
					bool found = false;
					EFR match = null;
					// A field whose name matches the alias of an aliased function is replaced by
					// that function; the first matching function wins.
					if (b is EFg)
					{
						CloneableListEnumerator<EFR> enumerator = (CloneableListEnumerator<EFR>)(object)this.functions.g();
						try
						{
							while (enumerator.MoveNext())
							{
								EFR function = enumerator.i;
								if (function.nb() && StringTools.Fb(function.P(), b.f()))
								{
									found = true;
									match = function;
									break;
								}
							}
						}
						finally
						{
							if (enumerator != null)
							{
								((IDisposable)enumerator).Dispose();
							}
						}
					}
					if (found)
					{
						b = match;
					}
					else
					{
						if (this.CanRewrite())
						{
							b = Edp.P(b, this.d);
							if (b.nb())
							{
								// Columns rewritten in these branches lose their alias.
								b = njF.StripAlias(b);
							}
						}
					}
				}
			}
			return b;
		}
		protected override EFB Visit(EFB b)
		{
			// Order items are visited only in the cV.f branch; a new EFB keeping D(), T() and X()
			// is built only when the visited expression is a different object.
			if (this.dbf == nvg.cV.f && b.v() is ERj)
			{
				SqlExpressionNode original = (ERj)b.v();
				object visited = this.Visit((ERj)b.v());
				if ((object)original != (object)(visited as ERj))
				{
					b = new EFB(visited as ERj, b.D(), b.T(), b.X());
				}
			}
			return b;
		}
		protected override CloneableList<E> Visit<E>(CloneableList<E> b)
		{
			CloneableList<E> list = new CloneableList<E>();
			bool changed = false;
			CloneableListEnumerator<E> enumerator = (CloneableListEnumerator<E>)(object)b.g();
			try
			{
				while (enumerator.MoveNext())
				{
					E current = enumerator.i;
					if (current is ERj)
					{
						SqlExpressionNode visited = this.Visit((ERj)(object)current);
						if ((object)(visited as ERj) != (object)current)
						{
							changed = true;
						}
						// The context from dbg.E() decides, through A.ep, whether a function name
						// is known there.
						object context = this.dbg.E();
						if (this.dbf == nvg.cV.a && (visited as ERj) is EFR)
						{
							if (!this.IsKnownFunction(context as string, (EFR)visited))
							{
								// An unknown function is replaced by the columns Edp.w returns, so
								// one entry can become several.
								object expanded = Edp.w((SqlExpressionNode)(ERj)visited, this.d, this.A, context as string);
								CloneableListEnumerator<ERj> inner = (CloneableListEnumerator<ERj>)(object)((CloneableList<ERj>)expanded).g();
								try
								{
									while (inner.MoveNext())
									{
										list.Add((E)(object)inner.i);
									}
								}
								finally
								{
									if (inner != null)
									{
										((IDisposable)inner).Dispose();
									}
								}
								changed = true;
							}
							else
							{
								list.Add((E)(object)(visited as ERj));
							}
						}
						else
						{
							if (this.dbf == nvg.cV.a && visited is EFY)
							{
								list.Add((E)(object)visited);
							}
							else
							{
								// When dbOption.D() is false, literal columns are dropped from the
								// cV.a list.
								if (!this.dbOption.D() && this.dbf == nvg.cV.a && visited is ERi)
								{
									changed = true;
								}
								else
								{
									list.Add((E)(object)(visited as ERj));
								}
							}
						}
					}
					else
					{
						if (current is EFB)
						{
							EFB visitedOrder = this.Visit((EFB)(object)current);
							if ((object)visitedOrder != (object)current)
							{
								// A visited order item that comes back null is dropped from the
								// list.
								if (visitedOrder != null)
								{
									list.Add((E)(object)visitedOrder);
								}
								changed = true;
							}
							else
							{
								list.Add(current);
							}
						}
						else
						{
							list.Add(current);
						}
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			CloneableList<E> result;
			if (changed)
			{
				// If the cV.a list ended up empty, a literal COLUMN0 with value 1 is added; for
				// example, a list holding only literals with D() false ends up as that one column.
				if (this.dbf == nvg.cV.a && 0 == list.v())
				{
					ERi literal = new ERi("COLUMN0", new EgM(SqlLiteralKind.s, "1"));
					list.Add((E)(object)literal);
				}
				result = list;
			}
			else
			{
				// The input list itself is returned when nothing changed.
				result = b;
			}
			return result;
		}
		private static ERj StripAlias(ERj column)
		{
			// Aliased EFg and ERi columns are rebuilt without the alias; any other column is
			// returned unchanged.
			SqlExpressionNode result = column;
			if (column.nb())
			{
				if (column is EFg)
				{
					EFg field = (EFg)column;
					result = new EFg(field.no(), ((ERj)field).f(), field.nq());
				}
				else
				{
					if (column is ERi)
					{
						ERi literal = (ERi)column;
						result = new ERi((EgM)literal.nj());
					}
				}
			}
			return (ERj)result;
		}
		internal static void t<T0>(T0 b, bool c, char h, int j) where T0 : System.Timers.Timer
		{
			// Sets Enabled when h xor j is 93, sets AutoReset when it is 94, and does nothing
			// otherwise.
			int selector = (h ^ j) - 93;
			if (selector == 0)
			{
				b.Enabled = c;
			}
			else
			{
				if (selector == 1)
				{
					b.AutoReset = c;
				}
			}
		}
		internal static void f<T0, T1, T2>(T2 b, T0 c, T1 h, int j, short m) where T0 : class where T2 : System.Data.Common.DbConnectionStringBuilder
		{
			// Sets the builder entry named c to h only when m xor j equals 39.
			if ((m ^ j) - 39 == 0)
			{
				b[(string)(object)c] = h;
			}
		}
	}
}

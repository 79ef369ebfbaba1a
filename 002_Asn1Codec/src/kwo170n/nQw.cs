/*
 * Collects column nodes from an SQL condition tree. J starts at a condition, and the private
 * walkers AddCondition, AddExpression, AddSource, AddTable and AddColumn call one another
 * recursively. They descend into subqueries, joins and grouped expressions and append every EFg
 * node they reach to one shared list in visit order. No check for repeats is made here, so a
 * column used twice appears twice.
 */
using System;

namespace kwo170n
{
  internal sealed class nQw
  {
    public static ng<ERj> J(ERQ parent)
    {
      object ng = new ng<ERj>();
      nQw.AddCondition((ng<ERj>)ng, parent);
      return ng as ng<ERj>;
    }

    private static void AddColumn(ng<ERj> cols, ERj column)
    {
      // EFR is expanded item by item from its K() list, and EgE and EFY are walked through their
      // nj() expression. Only EFg nodes are added; any other ERj, or null, is ignored.
      if (column is EFR)
      {
        object enumerator = ((EFR)column).K().g();
        try
        {
          while (((CloneableListEnumerator<SqlExpressionNode>)enumerator).MoveNext())
          {
            object item = (enumerator as CloneableListEnumerator<SqlExpressionNode>).i;
            nQw.AddExpression(cols, item as SqlExpressionNode);
          }
        }
        finally
        {
          if (enumerator is CloneableListEnumerator<SqlExpressionNode>)
            ((IDisposable)(CloneableListEnumerator<SqlExpressionNode>)enumerator).Dispose();
        }
      }
      else if (column is EgE || column is EFY)
        nQw.AddExpression(cols, column.nj());
      else if (column is EFg)
        cols.Add(column);
    }

    private static void AddTable(ng<ERj> cols, StatementTable table)
    {
      // The table's source u() is always walked, but its join condition, the joined table and the
      // Q() column are visited only when S() is an EFL. A null table throws here.
      nQw.AddSource(cols, table.u());
      ICopyable join = table.S();
      if (join is EFL)
      {
        nQw.AddCondition(cols, ((EFL)join).w());
        nQw.AddTable(cols, ((EFL)join).Q());
        nQw.AddColumn(cols, table.Q());
      }
    }

    private static void AddSource(ng<ERj> cols, EFC source)
    {
      // Egn is walked on both sides, N() and H(). EFZ has its column list, its condition nU() and
      // its table list walked in that order. Other or null sources add nothing.
      if (source is Egn)
      {
        Egn local = (Egn)source;
        nQw.AddSource(cols, local.N());
        nQw.AddSource(cols, local.H());
      }
      else if (source is EFZ)
      {
        EFZ local1 = (EFZ)source;
        object enumerator = local1.nt().g();
        try
        {
          while (((CloneableListEnumerator<ERj>)enumerator).MoveNext())
          {
            object item = ((CloneableListEnumerator<ERj>)enumerator).i;
            nQw.AddColumn(cols, item as ERj);
          }
        }
        finally
        {
          if ((CloneableListEnumerator<ERj>)enumerator != null)
            ((IDisposable)(CloneableListEnumerator<ERj>)enumerator).Dispose();
        }
        nQw.AddCondition(cols, local1.nU());
        object enumerator1 = local1.r().g();
        try
        {
          while (((CloneableListEnumerator<StatementTable>)enumerator1).MoveNext())
          {
            object item = ((CloneableListEnumerator<StatementTable>)enumerator1).i;
            nQw.AddTable(cols, (StatementTable)item);
          }
        }
        finally
        {
          if ((CloneableListEnumerator<StatementTable>)enumerator1 != null)
            ((IDisposable)(CloneableListEnumerator<StatementTable>)enumerator1).Dispose();
        }
      }
    }

    private static void AddExpression(ng<ERj> cols, SqlExpressionNode sx)
    {
      // The type checks run in order, so a node that is an ERj is treated as a column even if it
      // also matches a later type; null falls through every check.
      if (sx is ERj)
        nQw.AddColumn(cols, (ERj)(object)sx);
      else if (sx is EgR)
        nQw.AddSource(cols, ((EgR)(object)sx).v());
      else if (sx is EFa)
      {
        nQw.AddExpression(cols, ((EFa)(object)sx).w());
        nQw.AddExpression(cols, ((EFa)(object)sx).O());
      }
      else if (sx is ERQ)
        nQw.AddCondition(cols, (ERQ)(object)sx);
      else if (sx is GroupingExpression)
      {
        SqlExpressionNode[] local = ((GroupingExpression)(object)sx).v();
        for (int index = 0; index < local.Length; ++index)
          nQw.AddExpression(cols, local[index]);
      }
    }

    private static void AddCondition(ng<ERj> cols, ERQ md)
    {
      if (md is ERB)
      {
        ERB local = (ERB)(object)md;
        nQw.AddExpression(cols, local.v());
        nQw.AddExpression(cols, local.X());
      }
      else if (md is ERC)
      {
        ERC local1 = (ERC)(object)md;
        nQw.AddExpression(cols, local1.L());
      }
      else if (md is ERO)
      {
        ERO local2 = (ERO)(object)md;
        nQw.AddSource(cols, local2.i());
      }
      else if (md is ERM)
      {
        ERM local3 = (ERM)(object)md;
        nQw.AddExpression(cols, local3.Q());
        ICopyable local4 = local3.J();
        // When the J() value is an SqlExpressionNode it is walked as an expression, so subqueries and other
        // expressions are both handled.
        if (local4 is SqlExpressionNode)
          nQw.AddExpression(cols, (SqlExpressionNode)(object)local4);
      }
      else
      {
        if (!(md is ERX))
          return;
        // ERX always has WQ() walked. Q() and, unless B() equals PREDICT TRUE, J() are walked only
        // when Q() is not null.
        ERX local5 = (ERX)(object)md;
        if (local5.Q() != null)
        {
          nQw.AddExpression(cols, local5.Q());
          if (!StringTools.Fb("PREDICT TRUE", local5.B()))
            nQw.AddExpression(cols, local5.J());
        }
        nQw.AddExpression(cols, local5.WQ());
      }
    }
  }
}

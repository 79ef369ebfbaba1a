using System.Collections.Generic;

namespace EvdeFen.Sql
{
	/// <summary>
	/// A database's own terms in an expression (MySQL's @@variables, for one): registered with
	/// SqlParser.RegisterDialectProcessor, it is asked first for each primary term the parser reads.
	/// ReadTerm returns null, with the tokenizer where it was, for a term it does not take;
	/// WriteTerm returns null where the default text of the expression serves.
	/// </summary>
	public abstract class SqlDialectProcessor
	{
		public abstract SqlExpression ReadTerm(SqlTokenizer tokenizer);

		public abstract string WriteTerm(SqlExpression expression);
	}

	public partial class SqlParser
	{
		private static readonly List<SqlDialectProcessor> DialectProcessors = new List<SqlDialectProcessor>();

		/// <summary>
		/// Adds a processor for the statements read from now on.
		/// </summary>
		public static void RegisterDialectProcessor(SqlDialectProcessor processor)
		{
			lock (DialectProcessors)
			{
				DialectProcessors.Add(processor);
			}
		}

		internal static SqlExpression ReadDialectTerm(SqlTokenizer tokenizer)
		{
			SqlDialectProcessor[] processors;
			lock (DialectProcessors)
			{
				processors = DialectProcessors.ToArray();
			}
			foreach (SqlDialectProcessor processor in processors)
			{
				SqlExpression term = processor.ReadTerm(tokenizer);
				if (term != null)
				{
					return term;
				}
			}
			return null;
		}
	}

	public partial class SqlTokenizer
	{
		/// <summary>
		/// Goes back to the token at the text offset given (a CurrentPosition() read earlier).
		/// </summary>
		public void Backtrack(int position)
		{
			int index = 0;
			while (index < _tokens.Count && _tokens[index].Position < position)
			{
				index++;
			}
			_index = index;
		}
	}
}

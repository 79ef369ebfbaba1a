using EvdeFen.Sql;

// Abstract base for date-literal handlers: each concrete subclass maps a
// literal name (Keyword) to a start (StartOfRange) and end (EndOfRange)
// bound expression.
namespace SqlFunctions
{
	/// <summary>
	/// A handler describes a half-open range from StartOfRange (inclusive) to EndOfRange
	/// (exclusive). Both bounds are DATETIME values formatted through the connection.
	/// </summary>
	internal abstract class DateLiteral
	{
		// Connection used to format the date values.
		protected internal IDataConnection Connection;

		// Optional numeric parameter for parameterized literals (e.g. n days).
		protected internal int Amount;

		public abstract string Keyword();
		public abstract SqlValueExpression StartOfRange();
		public abstract SqlValueExpression EndOfRange();

		protected internal DateLiteral(IDataConnection c)
		{
			this.Connection = c;
		}

		protected internal void SetAmount(int c)
		{
			this.Amount = c;
		}
	}
}

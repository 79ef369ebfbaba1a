namespace EvdeFen.Sql
{
	/// <summary>
	/// What differs between the SQL of one database and another while a statement is read; the
	/// statements keep the dialect they were read with.
	/// </summary>
	public abstract class Dialect
	{
		/// <summary>
		/// The name a name token stands for; by default its text as written, without quotes.
		/// </summary>
		public virtual string ParseIdentifierName(SqlToken token)
		{
			return token.Value;
		}
	}
}

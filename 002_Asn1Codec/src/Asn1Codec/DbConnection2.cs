using System;

namespace Asn1Codec
{
	/// <summary>
	/// The DbCrudBase the DbOps operations and the settings storage run on: the provider is named
	/// by its ADO.NET invariant name in the connection info, and the connection is opened through
	/// ConnectionManager. Results are written under the "db" prefix.
	/// </summary>
	public class DbConnection2 : DbCrudBase
	{
		public DbConnection2(int type) : base(type)
		{
		}

		public override string GetOutputTitle()
		{
			return "db";
		}

		public override string GetPrefix()
		{
			return "db";
		}

		protected internal override DbConnectionWrapper CreateConnection()
		{
			return new ConnectionManager();
		}

		/// <summary>
		/// Closes the provider connection this object holds; a later query opens it again.
		/// </summary>
		public void Close()
		{
			GetOrCreateConnection().CloseConnection();
		}
	}
}

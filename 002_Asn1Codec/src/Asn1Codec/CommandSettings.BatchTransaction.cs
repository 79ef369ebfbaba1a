namespace Asn1Codec {
	public abstract partial class CommandSettings {
		/// <summary>The statements of the batch BeginTrans started.</summary>
		protected internal TransactionUtil m_transactionUtil;

		/// <summary>
		/// Opens the store (its schema is made on first use) and starts a batch of statements on
		/// it; each statement commits by itself, and EndTrans closes the store.
		/// </summary>
		protected internal void BeginTrans(MelmeTro.MIRORELContext context) {
			this.EnsureInitialized(context);
			this.m_transactionUtil = new TransactionUtil(this.Connection);
		}

		protected internal sealed class TransactionUtil {
			private DbConnection2 connection;

			internal TransactionUtil(DbConnection2 connection) {
				this.connection = connection;
			}

			/// <summary>Starts a statement: the parameters of the last one are dropped.</summary>
			public void PrepareSql() {
				this.connection.EndConnectionUse();
			}

			public void AddParam(string name, object value) {
				this.connection.AddParameter(name, value, 1);
			}

			public void AddParam(string name, object value, int type) {
				this.connection.AddParameter(name, value, type);
			}

			public int ExecuteNonQuery(string sql) {
				return this.connection.ExecuteNonQuery(sql);
			}

			public void EndTrans() {
				this.connection.Close();
			}
		}
	}
}

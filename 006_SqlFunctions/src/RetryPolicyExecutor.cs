/*
 * Wraps another IRowBatch and retries Prepare and GetRows when they throw FieldCondition. One
 * attempt counter and one doubling wait are shared by both methods, so failures in Prepare leave
 * fewer retries for GetRows. Failures are collected in Errors and cleared after a success. When
 * retries run out the methods return without throwing, and GetRows returns null.
 */
using EvdeFen.Sql;
using System.Threading;

namespace SqlFunctions {
	class RetryPolicyExecutor : IRowBatch {
		IDataConnection connection;

		/// <summary>
		/// Failures so far across Prepare and GetRows; nothing here resets it.
		/// </summary>
		int attempts;
		int waitTime;
		int maxRetries;

		IRowBatch inner;

		ExpressionList<FieldCondition> errors;

		public RetryPolicyExecutor(IDataConnection connection, IRowBatch inner) {
			this.connection = connection;
			this.inner = inner;
			this.errors = new ExpressionList<FieldCondition>();
			this.attempts = 0;
			this.waitTime = this.GetRetryWaitTime();
			this.maxRetries = this.GetMaximumRetries();
		}

		public void Prepare() {
			bool succeeded = false;
			while (!this.RetriesExhausted()) {
				try {
					this.inner.Prepare();
					succeeded = true;
				} catch (FieldCondition ex) {
					// Sleeps before recording the failure, so with the default 2000 ms and 4
					// retries the waits are 2000, 4000, 8000 and 16000 ms, the last one just
					// before giving up.
					Thread.Sleep(this.waitTime);
					this.RecordFailure(ex);
					continue;
				}
				break;
			}
			bool done = succeeded;
			if (done) {
				this.errors.Clear();
			}
		}

		public void ExecuteOnce() {
			// A single call with no retry; its FieldCondition reaches the caller.
			this.inner.Prepare();
		}

		public ExpressionList<Binding> GetRows() {
			bool succeeded = false;
			ExpressionList<Binding> rows = null;
			while (!this.RetriesExhausted()) {
				try {
					rows = this.inner.GetRows();
					succeeded = true;
				} catch (FieldCondition ex) {
					Thread.Sleep(this.waitTime);
					this.RecordFailure(ex);
					// A failed fetch re-runs Prepare before the next attempt. An error thrown
					// there is kept with the other errors and the next attempt still runs.
					try {
						this.ExecuteOnce();
					} catch (FieldCondition setupError) {
						this.errors.Add(setupError);
					}
					continue;
				}
				break;
			}
			bool done = succeeded;
			if (done) {
				this.errors.Clear();
			}
			return rows;
		}

		public ExpressionList<FieldCondition> Errors() {
			ExpressionList<FieldCondition> result = this.errors;
			return result;
		}

		bool RetriesExhausted() {
			bool result = this.attempts >= this.maxRetries;
			return result;
		}

		void RecordFailure(FieldCondition error) {
			this.attempts++;
			this.waitTime *= 2;
			this.errors.Add(error);
			// Only a CacheDataConnection gets the retry message.
			bool notCache = !(this.connection is CacheDataConnection);
			if (!notCache) {
				((CacheDataConnection)this.connection).SetAttribute(MessageCatalog.Format("Retrying the request attempt number [{0}] after finding error: {1}", new object[] {
					this.attempts,
					Utilities.GetMessage(error)
				}), 2);
			}
		}

		int GetRetryWaitTime() {
			int waitTimeConn;
			try {
				waitTimeConn = Utilities.ParseInt(this.connection.GetConnectionProperty("RetryWaitTime"), -1);
			} catch (NamedException) {
				waitTimeConn = -1;
			}
			int result;
			// The connection property comes first, then the global option, then 2000 ms. Zero
			// counts as set, and it makes every wait zero because doubling keeps it there.
			bool test = waitTimeConn > -1;
			if (test) {
				result = waitTimeConn;
			} else {
				test = MySqlDbOptions.optionBuilder.GetConfigAsInteger(DbOptions.RetryWaitTime) > -1;
				if (test) {
					result = MySqlDbOptions.optionBuilder.GetConfigAsInteger(DbOptions.RetryWaitTime);
				} else {
					result = 2000;
				}
			}
			return result;
		}

		int GetMaximumRetries() {
			int maxRetriesConn;
			try {
				maxRetriesConn = Utilities.ParseInt(this.connection.GetConnectionProperty("MaximumRequestRetries"), -1);
			} catch (NamedException) {
				maxRetriesConn = -1;
			}
			int result;
			bool test = maxRetriesConn > -1;
			if (test) {
				result = maxRetriesConn;
			} else {
				test = MySqlDbOptions.optionBuilder.GetConfigAsInteger(DbOptions.MaximumRequestRetries) > -1;
				if (test) {
					result = MySqlDbOptions.optionBuilder.GetConfigAsInteger(DbOptions.MaximumRequestRetries);
				} else {
					result = 4;
				}
			}
			// A value of zero or below becomes 1, so at least one attempt runs: a
			// "MaximumRequestRetries" of 0 gives a single try.
			bool tooLow = result <= 0;
			if (tooLow) {
				result = 1;
			}
			return result;
		}
	}
}

using MelmeTro;
using System.Collections.Generic;
using System.Threading;
using EvdeFen.Sql;

namespace Asn1Codec {
	/// <summary>
	/// Decorator that retries an item source when a request fails.
	/// </summary>
	public partial class RetryingOperation : Asn1Codec.IItemSource {

		#region Decorator methods

		/// <summary>
		/// The retry wait and limit are read here; the doubling wait and the attempt counter are
		/// reset at the start of each call to Execute and ReadItems on the same instance.
		/// </summary>
		public RetryingOperation(EvdeFen.Sql.IDataConnection conn, Asn1Codec.IItemSource parent) {
			this._conn = conn;
			this._parentServer = parent;
			this._httpExceptions = new TypedList<Asn1Codec.FilterCondition3>();

			this._currentRequestAttempt = 0;

			this._retryWaitTime = this.getRetryWaitTime();
			this._maxRequestRetries = this.getMaxRequestRetries();
		}

		/// <summary>
		/// Only FilterCondition3 is caught and retried; any other exception leaves immediately, and
		/// once the limit is reached the loop ends without rethrowing.
		/// </summary>
		public void Execute() {
			this._currentRequestAttempt = 0;
			this._retryWaitTime = this.getRetryWaitTime();
			bool didOp = false;
			while (!this.isRetryLimitReached()) {
				try {
					this._parentServer.Execute();
					didOp = true;
					break;
				} catch(Asn1Codec.FilterCondition3 ex) {
					// Sleeps before counting the attempt, so the first retry waits the configured
					// time and each later one twice the last, e.g. 2000, 4000, 8000, 16000 ms.
					Thread.Sleep(this._retryWaitTime);
					logErrorAndRetry(ex);
					continue;
				}
			}

			// Errors gathered by earlier failed attempts are kept for GetErrors unless an attempt
			// finally succeeds.
			if (didOp) {
				this._httpExceptions.Clear();
			}
		}

		public void ExecuteOnce() {
			this._parentServer.Execute();
		}

		public TypedList<MelmeTro.MIRORELItem> ReadItems() {
			object retVal = null;
			this._currentRequestAttempt = 0;
			this._retryWaitTime = this.getRetryWaitTime();
			bool didOp = false;
			while (!this.isRetryLimitReached()) {
				try {
					retVal = this._parentServer.ReadItems();
					didOp = true;
					break;
				} catch (Asn1Codec.FilterCondition3 ex) {
					Thread.Sleep(this._retryWaitTime);
					logErrorAndRetry(ex);
					// Runs the parent once more before the next read; a failure here is kept with
					// the other errors and the next attempt still runs.
					try {
						this.ExecuteOnce();
					} catch (Asn1Codec.FilterCondition3 setupError) {
						this._httpExceptions.Add(setupError);
					}
					continue;
				}
			}

			if (didOp) {
				this._httpExceptions.Clear();
			}
			// Stays null when every attempt failed.
			return retVal as TypedList<MelmeTro.MIRORELItem>;
		}

		public TypedList<Asn1Codec.FilterCondition3> GetErrors() {
			return this._httpExceptions;
		}

		#endregion

		#region Private methods

		private bool isRetryLimitReached() {
			return this._currentRequestAttempt >= this._maxRequestRetries;
		}

		private void logErrorAndRetry(Asn1Codec.FilterCondition3 ex) {
			this._currentRequestAttempt += 1;
			// No cap on the doubling; after enough retries the int product overflows and goes
			// negative.
			this._retryWaitTime = this._retryWaitTime * 2;
			this._httpExceptions.Add(ex);

			if (this._conn is ApiServerConnectionBase) {
				((ApiServerConnectionBase)this._conn).LogMessage(
					TraceMessages.FormatMessage(
						"Retrying the request attempt number [{0}] after finding error: {1}",
						new object[] { this._currentRequestAttempt, StringUtil.cP(ex) }
					),
					2
				);
			}
		}

		/// <summary>
		/// Order of precedence: connection property, then global config, then 2000 ms; a value of
		/// -1 at any level means unset and falls through.
		/// </summary>
		private int getRetryWaitTime() {
			const int defaultRetryWaitTime = 2000;
			int value = 0;
			try {
				value = StringUtil.rW(this._conn.GetConnectionProperty("RetryWaitTime"), -1);
			} catch (MIRORELException) { 
				value = -1;
			}
			if (value > -1) {
				return value;
			}

			if (ConfigReader.i.GetConfigAsInteger(DbOptions.RetryWaitTime) > -1) {
				return ConfigReader.i.GetConfigAsInteger(DbOptions.RetryWaitTime);
			}

			return defaultRetryWaitTime;
		}

		private int getMaxRequestRetries() {
			const int defaultMaxRequestRetries = 4;
			int value = 0;
			try {
				value = StringUtil.rW(this._conn.GetConnectionProperty("MaximumRequestRetries"), -1);
			} catch (MIRORELException) {
				value = -1;
			}

			// Same precedence as the wait time, with 4 as the last fallback.
			if (value <= -1) {
				if (ConfigReader.i.GetConfigAsInteger(DbOptions.MaximumRequestRetries) > -1) {
					value = ConfigReader.i.GetConfigAsInteger(DbOptions.MaximumRequestRetries);
				} else {
					value = defaultMaxRequestRetries;
				}
			}

			// A configured zero still allows one attempt, because the loops stop as soon as the
			// attempt count reaches this value.
			if (value <= 0) {
				value = 1;
			}

			return value;
		}

		#endregion

		#region Private variables

		public const int DefaultRetryWait = 2000;
		public const int DefaultMaxRetries = 4;
		// Used by the retry mechanism
		private int _currentRequestAttempt;
		// The max retry attempts
		private int _maxRequestRetries;
		// Time to wait for the next request try
		private int _retryWaitTime;
		// The connection the retry settings are read from
		private EvdeFen.Sql.IDataConnection _conn;
		// The parent server object, that will be using this decorator instance
		private Asn1Codec.IItemSource _parentServer;
		// List that will contain the series of http exceptions encountered by the decorator
		private TypedList<Asn1Codec.FilterCondition3> _httpExceptions;

		#endregion

	}

}

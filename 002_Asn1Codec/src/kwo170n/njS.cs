/*
 * Forwards batch calls to the first njd found by walking the handler chain from the connection's
 * mm() through GetNext(). If none is found, or the search throws, every call does nothing or
 * returns 0, null or an empty array. When connection.m allows it, Uh turns auto commit off on that
 * handler for the run and restores it afterwards.
 */
using System;
using MelmeTro;
namespace kwo170n
{
	internal class njS : njd
	{
		private nvL connection;
		/// <summary>
		/// F starts at 1 and rises by one after each Uh call, whether the call succeeds or fails.
		/// </summary>
		internal int F = 1;
		private ajh target = new ajh();
		public njS(nvL b)
		{
			this.connection = b;
			try
			{
				this.target.r = njS.FindBatchHandler(b);
			}
			catch (Exception)
			{
			}
		}
		public void tz(EFX b)
		{
			if (this.target.r != null)
			{
				this.target.r.tz(b);
			}
		}
		public void ej(EFX b, StatementParameterList c)
		{
			if (this.target.r != null)
			{
				this.target.r.ej(b, c);
			}
		}
		public void Us()
		{
			if (this.target.r != null)
			{
				this.target.r.Us();
			}
		}
		public int[] Uh()
		{
			bool restoreAutoCommit = false;
			try
			{
				// Auto commit is restored later only if it was switched off here; failures at this
				// step are passed to connection.et and do not stop the batch.
				if (this.connection.m("DisableAutoCommitInBatch", true) && this.IsNextAutoCommit())
				{
					restoreAutoCommit = this.SetNextAutoCommit(false);
				}
			}
			catch (Exception ex)
			{
				this.connection.et(EYR.T<Exception>(ex, 275, 'ų'), 2);
			}
			object result;
			try
			{
				if (this.target.r != null)
				{
					object counts = this.target.r.Uh();
					// connection.S() runs after a successful batch, and connection.O() after a
					// failed one, whose error is then rethrown as a ua tagged Batch.
					this.connection.S();
					result = (int[])counts;
				}
				else
				{
					result = new int[0];
				}
			}
			catch (Exception ex)
			{
				this.connection.O();
				throw new ua("Batch", vk.L(ex));
			}
			finally
			{
				this.F++;
				if (restoreAutoCommit)
				{
					this.SetNextAutoCommit(true);
				}
			}
			return (int[])result;
		}
		public int UA(int b)
		{
			int result;
			if (this.target.r != null)
			{
				result = this.target.r.UA(b);
			}
			else
			{
				result = 0;
			}
			return result;
		}
		public Exception Ul(int b)
		{
			object result;
			if (this.target.r != null)
			{
				result = this.target.r.Ul(b);
			}
			else
			{
				result = null;
			}
			return (result as Exception);
		}
		public int UM()
		{
			int result;
			if (this.target.r != null)
			{
				result = this.target.r.UM();
			}
			else
			{
				result = 0;
			}
			return result;
		}
		private static njd FindBatchHandler(nvL owner)
		{
			object current = owner.mm();
			while (current as nvp != null)
			{
				if (current is njd)
				{
					return (njd)current;
				}
				current = ((nvp)current).GetNext();
			}
			return null;
		}
		private bool IsNextAutoCommit()
		{
			bool result;
			// Only a handler that is also an nvp exposes auto commit; any other handler reads as
			// off, and its setting cannot be changed.
			if (this.target.r is nvp)
			{
				result = ((nvp)(object)this.target.r).GetAutoCommit();
			}
			else
			{
				result = false;
			}
			return result;
		}
		private bool SetNextAutoCommit(bool enabled)
		{
			bool result;
			if (this.target.r is nvp)
			{
				((nvp)(object)this.target.r).SetAutoCommit(enabled);
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
	}
}

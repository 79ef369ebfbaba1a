/*
 * Tracks one cached handle under a key built from three strings, with a use count, a validity flag
 * and an expiry time fixed at construction. Callers count uses up and down with i and v, L reports
 * whether any use is outstanding, O combines the flag with an expiry check, and S releases the
 * handle; every read or write of this state takes syncRoot.
 */
using Eii = nsoftware.Sys.Internal.Public.SecHandle;
using System;
using kwo170n;

namespace kwo170n
{
	internal sealed class EOZ : object
	{
		private AlterTableClause.K state;
		private string key;
		private DateTime expiresAt;
		private object syncRoot;
		public EOZ(string keyPart1, string keyPart2, string keyPart3, Eii handle)
		{
			this.state = new AlterTableClause.K();
			this.syncRoot = new object();
			this.key = EOZ.i(keyPart1, keyPart2, keyPart3);
			DateTime now;
			this.state.b = handle;
			// A new entry starts invalid, so O returns false until T(true) is called.
			this.state.L = false;
			now = FYu.f(0x19d, 502);
			this.expiresAt = EHk.t(ref now, EOi.L(), 0x130, '\u010C');
		}
		public string Q()
		{
			IComparable userData = this.key;
			return userData as string;
		}
		public Eii J()
		{
			return this.state.b;
		}
		public int i()
		{
			int count;
			lock (this.syncRoot)
			{
				// The count is read and stored under the lock, so two concurrent callers never get
				// the same value back.
				count = this.state.a + 1;
				this.state.a = count;
			}
			return count;
		}
		public void v()
		{
			lock (this.syncRoot)
			{
				this.state.a--;
			}
		}
		public bool L()
		{
			bool inUse;
			lock (this.syncRoot)
			{
				inUse = this.state.a > 0;
			}
			return inUse;
		}
		public bool O()
		{
			bool valid;
			lock (this.syncRoot)
			{
				valid = (this.state.L) && dbops.PostGreSQLDataAccess.x(this.expiresAt, FYu.f(631, 540), '\u0290', 742);
			}
			return valid;
		}
		public void T(bool isValid)
		{
			lock (this.syncRoot)
			{
				this.state.L = isValid;
			}
		}
		public static string i(string keyPart1, string keyPart2, string keyPart3)
		{
			return MelmeTro.FeedOps.Diff.cc.c<object, string, object, object>("{0}-{1}-{2}", keyPart1, keyPart2, keyPart3, 390, 460) as string;
		}
		public void S()
		{
			lock (this.syncRoot)
			{
				if (this.state.b != null)
				{
					EOM.f(this.state.b);
					this.state.b = null;
					this.state.L = false;
				}
			}
		}
	}
}

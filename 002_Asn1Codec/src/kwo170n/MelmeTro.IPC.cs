/*
 * Holds at most one deferred call to an RdL connection and runs it later under that connection's
 * lock. Each setter stores a kind code in pending.F and the arguments that kind needs, replacing
 * anything stored before. K takes the lock, clears the code and makes the matching call on the
 * owner. H reports whether the slot is empty. The setters do not take the lock, so their ordering
 * against K rests with the caller.
 */
using System.IO;

namespace kwo170n
{
	internal sealed class RHu
	{
		/// <summary>
		/// Kind codes kept in pending.F; 0 marks an empty slot, which is what H tests and what K
		/// stores before dispatching.
		/// </summary>
		private const int PendingText = 2;

		private const int PendingData = 3;

		private const int PendingRequest = 4;

		private const int PendingEnd = 5;

		private const int PendingCall = 6;

		private const int PendingNamed = 7;

		private const int PendingReset = 8;

		private RdL owner;

		private object syncRoot;

		private CodedException request;

		private string name;

		private object argument;

		private string subject;

		private string text;

		private bool[] flags;

		private EvL.h pending;

		internal RHu(RdL connection)
		{
			this.owner = connection;
			// The lock object is the connection's A field, so K is serialised with other code that
			// locks that same object.
			this.syncRoot = ((ComponentCore)connection).A;
		}

		internal void S(CodedException packet)
		{
			this.pending.F = PendingRequest;
			this.request = packet;
		}

		internal void Q(string packetName, CodedException packet)
		{
			this.pending.F = PendingNamed;
			this.name = packetName;
			this.request = packet;
		}

		internal void D(CodedException packet)
		{
			this.pending.F = PendingEnd;
			this.request = packet;
		}

		internal void r(byte[] data, string label, string dataSubject, string dataText, bool[] dataFlags)
		{
			this.pending.F = PendingData;
			this.pending.H = data;
			this.pending.u = label;
			this.subject = dataSubject;
			this.text = dataText;
			this.flags = dataFlags;
		}

		internal void v(string message)
		{
			this.pending.F = PendingText;
			this.text = message;
		}

		internal void w(CodedException packet, object target, object value)
		{
			this.pending.F = PendingCall;
			this.request = packet;
			this.argument = target;
			this.pending.g = value;
		}

		internal void T(CodedException packet)
		{
			this.pending.F = PendingReset;
			this.request = packet;
			this.argument = null;
			this.pending.g = null;
		}

		internal void K()
		{
			object lockObject;
			Yd.w<object>(lockObject = this.syncRoot, 734, 745);
			try
			{
				int kind = this.pending.F;
				// The slot is emptied before the owner call, so H already reports idle during the
				// callback, and an action recorded from inside it is not wiped afterwards.
				this.pending.F = 0;
				switch (kind)
				{
					case PendingText:
						this.owner.jD(this.text);
						break;
					case PendingData:
						this.owner.L(this.pending.H, this.pending.u, this.subject, this.text, this.flags);
						break;
					case PendingCall:
						this.owner.B(this.request, this.argument, this.pending.g);
						break;
					case PendingReset:
						this.owner.jh(this.request);
						break;
					case PendingRequest:
						this.owner.jr(this.request);
						break;
					case PendingNamed:
						this.owner.WF(this.name, this.request);
						break;
					case PendingEnd:
						this.owner.jL(this.request);
						break;
				}
				// Runs after a dispatch that returns normally, and also when the kind matched no
				// case.
				HashtableProxy.S(this.syncRoot);
			}
			finally
			{
				MonitorExitProxy.e<object>(lockObject, 765, 'ʉ');
			}
		}

		internal bool H()
		{
			return this.pending.F == 0;
		}

		internal sealed class f
		{
			internal uint[] n;

			internal byte[] u;

			internal int t;

			internal f()
			{
			}
		}

		internal sealed class O
		{
			internal MemoryStream S;

			internal FpR B;

			internal Fpn l;

			internal O()
			{
			}
		}
	}
}

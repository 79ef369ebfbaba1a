/*
 * Queues pairs of connection id and response until i runs, then hands each pair to the owner's B
 * in the order they were added. T appends to two parallel lists and marks the queue pending, and w
 * reports whether nothing is pending.
 */
using System.Collections;
namespace kwo170n {
	internal sealed class RTS {
		private const int StateIdle = 0;
		private const int StatePending = 1;
		private RTg owner;
		private int state;
		private EHF.e queue;

		internal RTS(RTg target, object syncRoot) {
			queue = new EHF.e();
			owner = null;
			object initialRoot = null;
			queue.f = initialRoot;
			state = 0;
			ArrayList connections = new ObjectVector();
			queue.l = (ObjectVector) connections;
			ArrayList responses = new ObjectVector();
			queue.K = (object) responses as ObjectVector;
			owner = target;
			object root = syncRoot;
			queue.f = root;
		}

		internal void i() {
			int previousState;
			int index;

			object lockObject;
			Yd.w<object>(lockObject = queue.f, 302, 281);
			try {
				previousState = state;
				state = 0;
				int current = previousState;
				// Pairs are delivered only if T ran since the last call, and the state is reset to
				// idle first either way.
				if (current == 1) {
					for (index = 0;
					     (index < queue.K.v());
					     index += 1) {
						// The loop is bounded by the response count, and T adds to both lists
						// together, so the indexes line up.
						owner.B(nXk.Y<object>(queue.l.r(index), 598, 'ț'), nXk.Y<object>(queue.K.r(index), 349, 'Đ'));
					}
					RXH.a(queue.K, 187, 199);
					RXH.a(queue.l, 350, 290);
				}
				HashtableProxy.S(queue.f);
			}
			finally {
				System.Threading.Monitor.Exit(lockObject);
			}
		}

		internal bool w() {
			bool idle = (state == 0);
			return idle;
		}

		internal void T(string connectionId, string response) {
			state = 1;
			ListAddProxy.R<object, ArrayList>(queue.l, connectionId, 81, 50);
			queue.K.Add((object) response);
		}
	}
}

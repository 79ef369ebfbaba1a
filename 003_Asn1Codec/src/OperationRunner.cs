/*
 * Holds one pending operation for a FirewallClient and runs it later. Each Queue method stores an
 * operation code in b.s together with its arguments, overwriting whatever was pending. Run takes
 * the code, sets b.s back to 0 and calls the matching client method, and IsIdle reports whether
 * nothing is waiting. Run does its work between calls on the same syncRoot object the client
 * exposes as aqf.
 */
using System.Net.Sockets;
using System.Web;
using nsoftware.core;
using nsoftware;

namespace Asn1Codec {
    internal sealed partial class OperationRunner {
        private FirewallClient client;

        private object syncRoot;
        /// <summary>
        /// Codes stored in b.s by the Queue methods and matched in Run; 0 means nothing is pending.
        /// </summary>
        private const int OpMessage = 2;
        private const int OpSend = 3;
        private const int OpSuspend = 4;
        private const int OpResume = 5;
        private const int OpRequest = 6;
        private const int OpNamedSend = 7;
        private const int OpRelease = 8;

        private PgpException error;
        private string name;
        private bool[] flags;

        internal OperationRunner(FirewallClient owner) {
            b = new GeneralSettings.OpState();
            client = owner;
            syncRoot = owner.aqf;

        }

        internal void QueueSuspend(PgpException reason) {
            b.s = 4;
            error = reason;
        }

        internal void QueueNamedSend(string target, PgpException reason) {
            b.s = 7;
            name = target;
            error = reason;
        }

        internal void QueueResume(PgpException reason) {
            b.s = 5;
            error = reason;
        }

        /// <summary>
        /// Data and strings go into b, sharing b.j with QueueMessage, while the options array is
        /// held by reference in flags.
        /// </summary>
        internal void QueueSend(byte[] data, string first, string second, string third, bool[] options) {
            b.s = 3;
            b.R = data;
            b.N = first;
            b.C = second;
            b.j = third;
            flags = options;
        }

        internal void QueueMessage(string message) {
            b.s = 2;
            b.j = message;
        }

        internal void QueueRequest(PgpException reason, object first, object second) {
            b.s = 6;
            error = reason;
            b.W = first;
            b.l = second;
        }

        /// <summary>
        /// Release also clears the two objects a request left in b, so they are neither passed on
        /// nor kept.
        /// </summary>
        internal void QueueRelease(PgpException reason) {
            b.s = 8;
            error = reason;
            b.W = null;
            b.l = null;
        }

        internal void Run() {
            int operation;
            object lockObject;

            // lockObject keeps the object used here so the finally block exits on that same object
            // even if the dispatched call throws.
            HmacMd5.ReleaseResources<object>(lockObject = syncRoot, 525, 'ȫ');

            try {
                // The code is cleared before dispatch, so an operation the client queues during
                // the call below is not wiped out and is left for the next Run.
                operation = b.s;
                b.s = 0;

                // A code of 0 or any value without a case does nothing beyond the calls on
                // syncRoot.
                switch (operation) {

                    case 2:
                        client.tV(b.j);
                        break;

                    case 3:
                        client.H(
                                b.R,
                                b.N,
                                b.C,
                                b.j,
                                flags
                            );
                        break;

                    case 6:
                        client.u(
                                error,
                                b.W,
                                b.l
                            );
                        break;

                    case 8:
                        client.tl(
                                error
                            );
                        break;

                    case 4:
                        client.tS(
                                error
                                );
                        break;

                    case 7:
                        client.a(
                                name,
                                error
                            );
                        break;

                    case 5:
                        client.tW(
                                error
                            );
                        break;

                }

                HashtableUtil.K(syncRoot);
            }
            finally {
                TimedLockHelper.ExitLock<object>(lockObject, 208, 'Þ');
            }
        }

        internal sealed class Completion {
            internal bool IsDone;
            internal IRowEmitter Outcome;

            internal Completion() {
            }
        }

        /// <summary>
        /// True when no operation is waiting, which is the state Run leaves after each pass.
        /// </summary>
        internal bool IsIdle() {
            return b.s == 0;
        }

    }
}

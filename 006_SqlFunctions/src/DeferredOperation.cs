/*
 * Holds at most one deferred callback for a ProxiedSocketClient and runs it later under the
 * client's lock. Each Queue method stores an action code with its arguments and overwrites
 * whatever was pending, so only the latest queued action survives until Execute. Execute reads and
 * clears the code inside a Monitor lock on the owner's SyncRoot and dispatches to the matching
 * client method. It then passes syncRoot to HashtableUtils.C before the lock is released.
 */
using System.Net.Sockets;
using System.Threading;
namespace SqlFunctions {
 internal sealed class DeferredOperation {
  private ProxiedSocketClient client;
  private object syncRoot;
  private int pendingAction;
  private AuthException error;
  private string statusName;
  private object firstState;
  private object secondState;
  private byte[] data;
  private string subject;
  private string issuer;
  private string detail;
  private bool[] accept;
  /// <summary>
  /// Shares the owner's SyncRoot so that Execute serializes with the client's other locked work.
  /// </summary>
  internal DeferredOperation(ProxiedSocketClient owner) {
   client = owner;
   syncRoot = owner.SyncRoot;
  }
  internal void QueueOpen(AuthException result) {
   pendingAction = 4;
   error = result;
  }
  internal void QueueWithName(string name, AuthException result) {
   pendingAction = 7;
   statusName = name;
   error = result;
  }
  internal void QueueRead(AuthException result) {
   pendingAction = 5;
   error = result;
  }
  internal void QueueWrite(byte[] certificate, string certificateSubject, string certificateIssuer, string status, bool[] accepted) {
   pendingAction = 3;
   data = certificate;
   subject = certificateSubject;
   issuer = certificateIssuer;
   detail = status;
   accept = accepted;
  }
  internal void QueueMessage(string message) {
   pendingAction = 2;
   detail = message;
  }
  /// <summary>
  /// Drops both stored state objects so they are not kept after a dispose request.
  /// </summary>
  internal void QueueDispose(AuthException result) {
   pendingAction = 8;
   error = result;
   firstState = null;
   secondState = null;
  }
  internal void Execute() {
   object lockObject;
   System.Threading.Monitor.Enter(lockObject = syncRoot);
   try {
    int action = pendingAction;
    // The code is cleared before dispatch, so a handler that queues a new action during the call
    // keeps that action pending instead of having it wiped afterwards.
    pendingAction = 0;
    switch (action) {
    case 2:
     client.ForwardStatus(detail);
     break;
    case 3:
     client.ForwardCertificateCheck(data, subject, issuer, detail, accept);
     break;
    case 6:
     client.CompleteSslHandshake(error, firstState, secondState);
     break;
    case 8:
     client.HandleSslHandshakeResult(error);
     break;
    case 4:
     client.SetConnectionResult(error);
     break;
    case 7:
     client.LogStatus(statusName, error);
     break;
    case 5:
     client.HandleDisconnect(error);
     break;
    }
    HashtableUtils.C(syncRoot);
   } finally {
    System.Threading.Monitor.Exit(lockObject);
   }
  }
  internal bool IsIdle() {
   return pendingAction == 0;
  }
 }
}

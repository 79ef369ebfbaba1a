/*
 * Buffers string pairs in two parallel lists and hands them to the client in one batch. Enqueue
 * appends a pair and marks the batch pending. Flush holds the shared lock object, delivers every
 * queued pair in order, then empties both lists.
 */
using System.Collections;

namespace Asn1Codec {
   internal sealed class BatchSender {
      private const int StateIdle = 0;
      private const int StatePending = 1;
      private OAuthClient client;
      private object syncRoot;
      private int state;
      /// <summary>
      /// First holds each pair's first string and Second holds its second. Both are appended
      /// together, so one index names one pair.
      /// </summary>
      private Rc2CipherHelper.CipherStreamPair lists;

      internal BatchSender(OAuthClient c, object e) {
         lists = new Rc2CipherHelper.CipherStreamPair();
         client = null;
         syncRoot = null;
         state = StateIdle;
         object object1 = new EntryList();
         lists.First = object1 as EntryList;
         object object2 = new EntryList();
         lists.Second = (object2 as EntryList);
         client = c;
         syncRoot = e;
      }

      internal void Flush() {
         int int2;
         int int1;
         object lockObject;
         ItemForwarder.EnterLock<object>(lockObject = syncRoot, 'Ϛ', 946);

         try {
            // The state is read and reset to idle before delivery. A Flush that finds nothing
            // pending skips the loop and only makes the trailing call.
            int2 = state;
            state = StateIdle;
            int int3 = int2;
            if (int3 == StatePending) {
               for (int1 = 0; int1 < lists.Second.GetCount(); int1++) {
                  client.HandleCallback(ValueHelper2.ConvertToString<object>(lists.First.PeekItem(int1), 'ɢ', 577), ValueHelper2.ConvertToString<object>(lists.Second.PeekItem(int1), 'Ÿ', 347));
               }

               // Both lists are cleared after the loop, so each pair is delivered once; clearing
               // only one list would misalign later pairs.
               TableInfoCollection.ClearList<ArrayList>(lists.Second, 383, 344);
               TableInfoCollection.ClearList<ArrayList>(lists.First, 709, 738);
            }

            SocketHelper.J(syncRoot);
         } finally {
            System.Threading.Monitor.Exit(lockObject);
         }
      }

      internal bool IsIdle() {
         return state == StateIdle;
      }

      internal void Enqueue(string c, string e) {
         state = StatePending;
         EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(lists.First, c, 536, 'Ȏ');
         lists.Second.Add((object) e);
      }
   }
}

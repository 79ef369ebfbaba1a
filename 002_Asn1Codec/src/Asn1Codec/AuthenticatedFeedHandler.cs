/*
 * Under a lock on the shared context, this reads the user, password and auth inputs whose names
 * start with inputSource. When they are present, it fills a ConnectionSettings7 and registers it
 * with the owner context's source before the base call runs. FireItem copies each incoming item
 * into a fresh item and keeps it in collectedItems.
 */
using System; using System.Reflection; using System.IO; using System.Text.RegularExpressions;
using System.Collections; using System.Security; using System.Web;
using System.Collections.Generic;
using MelmeTro; using EvdeFen.Functions;
using Asn1Codec;


namespace Asn1Codec {
        internal sealed class AuthenticatedFeedHandler : CallbackBase2 {
      public string inputSource;
      public override void ExecuteCall() {
         MIRORELContext o = context;
         lock (o) {
            IEnumerable<char> user = context.GetInput(inputSource + "user");
            IConvertible passwd = context.GetInput(inputSource + "password");
            IConvertible auth = context.GetInput(inputSource + "auth");
            // The password and auth inputs must both be strings and the user input must be
            // non-null. Otherwise nothing is registered and only the base call runs.
            if (user != null && passwd is string && auth as string != null) {
               ConnectionSettings7 l3File = new ConnectionSettings7();
               l3File.Domain = user as string;
               l3File.ContentType = (string) passwd;
               l3File.Password = this.eventName;

               // The scheme is compared in lowercase, so BASIC maps to 0, DIGEST to 1 and NTLM to
               // 4. Any other value leaves SocketHandle unset.
               if ("basic".Equals(((string) auth).ToLower())) l3File.SocketHandle = 0;
               else if ("digest".Equals(((string) auth).ToLower())) l3File.SocketHandle = 1;
               else if ("ntlm".Equals(((string) auth).ToLower())) l3File.SocketHandle = 4;
               ((OperationContext) ownerContext).GetSource().RegisterHandler(l3File);
            }
         }

         base.ExecuteCall();
      }

      public override void FireItem(MIRORELItem infile) {
         object _fileItem = ownerContext.CreateItem();
         ((MIRORELItem) _fileItem).CopyFrom(infile);
         collectedItems.Add(_fileItem as MIRORELItem);
      }

      public SortableList collectedItems = new SortableList();
   }
}

using System.IO;

namespace kwo170n
{
   internal sealed partial class AuthenticatedSafeElement
   {
      internal sealed class ajb
      {
         internal nn<string, nwg> Y;

         internal nvL v;

         internal nvp X;

         internal TextWriter T;

         internal ESa b;

         internal ajb()
         {
         }
      }
   }
}

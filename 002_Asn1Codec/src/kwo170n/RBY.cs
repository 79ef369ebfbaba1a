#pragma warning disable

using System;
using System.Data.SqlClient;
using System.Management;
using System.Resources;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Windows.Forms;
using MelmeTro;

namespace kwo170n
{
   /// <summary>
   /// A SET (tag 49) whose elements must all be RBw.
   /// </summary>
   internal sealed class RBY : SetOfElement
   {
      public RBY()
      {
         x = 49;
      }

      public override void GF(RdF output)
      {
         object content = new RdF();
         for (int index = 0; index < K.v(); index++)
         {
            bool valid = K.r(index) is RBw;
            if (!valid)
            {
               // Any element that is not RBw aborts writing with error 222.
               throw new RjR(222, "Type validation error in PKCS12AttrSet.");
            }

            (K.r(index) as RBw).GF(content as RdF);
         }

         (content as RdF).Hc(x);
         output.HY((content as RdF).Jt());
      }

      /// <summary>
      /// Each new element created while parsing is an RBw.
      /// </summary>
      protected internal override BerElement jF()
      {
         object element = new RBw();
         return element as BerElement;
      }
   }
}

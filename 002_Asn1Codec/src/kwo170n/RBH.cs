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
   /// A SEQUENCE whose elements must all be RBp; any other type throws error 222 during writing.
   /// </summary>
   internal sealed partial class RBH : SetOfElement
   {
      public RBH()
      {
         x = 48;
      }

      public override void GF(RdF output)
      {
         object content = new RdF();
         for (int index = 0; index < K.v(); index++)
         {
            bool valid = K.r(index) is RBp;
            if (!valid)
            {
               throw new RjR(222, "Type validation error in SafeContents.");
            }

            (K.r(index) as RBp).GF(content as RdF);
         }

         (content as RdF).Hc(x);
         output.HY((content as RdF).Jt());
      }

      /// <summary>
      /// New elements parsed into this list are always created as RBp.
      /// </summary>
      protected internal override BerElement jF()
      {
         object element = new RBp();
         return element as BerElement;
      }

   }
}

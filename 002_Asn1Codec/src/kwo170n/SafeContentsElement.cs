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
   /// A SEQUENCE whose elements must all be SafeBagElement; any other type throws error 222 during writing.
   /// </summary>
   internal sealed partial class SafeContentsElement : CollectionElement
   {
      public SafeContentsElement()
      {
         x = 48;
      }

      public override void GF(BerEncodingBuffer output)
      {
         object content = new BerEncodingBuffer();
         for (int index = 0; index < K.v(); index++)
         {
            bool valid = K.r(index) is SafeBagElement;
            if (!valid)
            {
               throw new CodedException(222, "Type validation error in SafeContents.");
            }

            (K.r(index) as SafeBagElement).GF(content as BerEncodingBuffer);
         }

         (content as BerEncodingBuffer).Hc(x);
         output.HY((content as BerEncodingBuffer).Jt());
      }

      /// <summary>
      /// New elements parsed into this list are always created as SafeBagElement.
      /// </summary>
      protected internal override BerElement jF()
      {
         object element = new SafeBagElement();
         return element as BerElement;
      }

   }
}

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
   /// A SET (tag 49) whose elements must all be Pkcs12AttributeElement.
   /// </summary>
   internal sealed class Pkcs12AttributeSetElement : CollectionElement
   {
      public Pkcs12AttributeSetElement()
      {
         x = 49;
      }

      public override void GF(BerEncodingBuffer output)
      {
         object content = new BerEncodingBuffer();
         for (int index = 0; index < K.v(); index++)
         {
            bool valid = K.r(index) is Pkcs12AttributeElement;
            if (!valid)
            {
               // Any element that is not Pkcs12AttributeElement aborts writing with error 222.
               throw new CodedException(222, "Type validation error in PKCS12AttrSet.");
            }

            (K.r(index) as Pkcs12AttributeElement).GF(content as BerEncodingBuffer);
         }

         (content as BerEncodingBuffer).Hc(x);
         output.HY((content as BerEncodingBuffer).Jt());
      }

      /// <summary>
      /// Each new element created while parsing is an Pkcs12AttributeElement.
      /// </summary>
      protected internal override BerElement jF()
      {
         object element = new Pkcs12AttributeElement();
         return element as BerElement;
      }
   }
}

#pragma warning disable

using System;
using System.Data.SqlClient;
using System.IO;
using System.Management;
using System.Resources;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Windows.Forms;
using MelmeTro;
using APIServer.Cms;

namespace kwo170n
{
   /// <summary>
   /// A SEQUENCE whose elements must all be ContentInfo; jF makes each new element while parsing.
   /// </summary>
   internal sealed partial class AuthenticatedSafeElement : CollectionElement
   {
      public AuthenticatedSafeElement()
      {
         x = 48;
      }

      public override void GF(BerEncodingBuffer output)
      {
         object content = new BerEncodingBuffer();
         for (int index = 0; index < K.v(); index++)
         {
            // Writing checks every element's type and throws error 222 on the first one that does
            // not match.
            bool valid = K.r(index) is ContentInfo;
            if (!valid)
            {
               throw new CodedException(222, "Type validation error in ContentInfos.");
            }

            (K.r(index) as ContentInfo).GF(content as BerEncodingBuffer);
         }

         (content as BerEncodingBuffer).Hc(x);
         output.HY((content as BerEncodingBuffer).Jt());
      }

      protected internal override BerElement jF()
      {
         object element = new ContentInfo();
         return (BerElement) element;
      }
   }
}

#pragma warning disable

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
   /// A SEQUENCE of two required fields and an optional field that starts with an INTEGER.
   /// </summary>
   internal sealed partial class MacDataElement : BerElement
   {
      internal DigestInfoElement F;

      internal OctetString l;

      internal IntegerElement A;

      private CH.w parametersChecked;

      public MacDataElement()
      {
         parametersChecked = new CH.w();
         F = new DigestInfoElement();
         l = new OctetString();
         A = new IntegerElement();
         bool initial = false;
         parametersChecked.o = initial;
         x = 48;
      }

      public override void GF(BerEncodingBuffer output)
      {
         object content = new BerEncodingBuffer();
         F.GF(content as BerEncodingBuffer);
         l.GF(content as BerEncodingBuffer);
         // A is written only when it was marked present.
         bool absent = !A.K();
         if (!absent)
         {
            A.GF(content as BerEncodingBuffer);
         }

         (content as BerEncodingBuffer).Hc(x);
         output.HY((content as BerEncodingBuffer).Jt());
      }

      protected internal override int Yc(byte[] data, int offset)
      {
         offset = F.Ye(data, offset);
         int result;
         bool flag = F.P;
         if (!flag)
         {
            result = offset;
         }
         else
         {
            offset = l.Ye(data, offset);
            flag = l.P;
            if (!flag)
            {
               result = offset;
            }
            else
            {
               flag = parametersChecked.o;
               if (!flag)
               {
                  // If no bytes remain there can be no optional field, so the method returns
                  // without checking further.
                  flag = offset < data.Length;
                  if (!flag)
                  {
                     return offset;
                  }

                  CheckParameters(data, offset);
               }

               flag = !A.K();
               if (!flag)
               {
                  offset = A.Ye(data, offset);
               }

               offset = E(data, offset);
               result = offset;
            }
         }

         return result;
      }

      /// <summary>
      /// A is present only if the next tag is 2 (INTEGER); otherwise it is marked absent, so
      /// another tag cannot be read as A.
      /// </summary>
      private void CheckParameters(byte[] data, int offset)
      {
         A.L(B(data, offset) == 2);
         MacDataElement self = this;
         bool done = true;
         self.parametersChecked.o = done;
      }

   }
}

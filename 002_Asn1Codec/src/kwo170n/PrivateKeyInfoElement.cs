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
   /// A SEQUENCE of three required fields and an optional field N with context tag 160.
   /// </summary>
   internal class PrivateKeyInfoElement : BerElement
   {
      internal VersionNumberElement igv;

      internal PrivateKeyAlgorithmIdentifier M;

      internal PrivateKeyOctetString y;

      internal AttributeSetElement N;

      private CH.w attributesChecked;

      public PrivateKeyInfoElement()
      {
         attributesChecked = new CH.w();
         igv = new VersionNumberElement();
         M = new PrivateKeyAlgorithmIdentifier();
         y = new PrivateKeyOctetString();
         N = new AttributeSetElement();
         bool initial = false;
         attributesChecked.o = initial;
         x = 48;
         ((BerElement)N).L(false);
         N.x = 160;
      }

      public override void GF(BerEncodingBuffer output)
      {
         object content = new BerEncodingBuffer();
         igv.GF(content as BerEncodingBuffer);
         M.GF(content as BerEncodingBuffer);
         y.GF(content as BerEncodingBuffer);
         bool absent = !N.K();
         if (!absent)
         {
            N.T(160);
            N.GF(content as BerEncodingBuffer);
         }

         (content as BerEncodingBuffer).Hc(x);
         output.HY((content as BerEncodingBuffer).Jt());
      }

      protected internal override int Yc(byte[] data, int offset)
      {
         // end is the offset where this element's content stops, used to tell whether N can
         // follow.
         int end = offset + m;
         offset = igv.Ye(data, offset);
         int result;
         bool flag = igv.P;
         if (!flag)
         {
            result = offset;
         }
         else
         {
            offset = M.Ye(data, offset);
            flag = M.P;
            if (!flag)
            {
               result = offset;
            }
            else
            {
               offset = y.Ye(data, offset);
               flag = y.P;
               if (!flag)
               {
                  result = offset;
               }
               else
               {
                  // When the required fields fill the content exactly, N cannot be there and is
                  // not checked.
                  flag = !(offset == end);
                  if (!flag)
                  {
                     offset = E(data, offset);
                     result = offset;
                  }
                  else
                  {
                     flag = attributesChecked.o;
                     if (!flag)
                     {
                        // If the buffer ends here, the method returns without calling E.
                        flag = offset < data.Length;
                        if (!flag)
                        {
                           return offset;
                        }

                        CheckAttributes(data, offset);
                     }

                     flag = !N.K();
                     if (!flag)
                     {
                        offset = N.Ye(data, offset);
                     }

                     offset = E(data, offset);
                     result = offset;
                  }
               }
            }
         }

         return result;
      }

      /// <summary>
      /// Marks N present when the next tag is 160. N is never reset to absent here, so it keeps its
      /// earlier state.
      /// </summary>
      private void CheckAttributes(byte[] data, int offset)
      {
         bool absent = !(B(data, offset) == 160);
         if (!absent)
         {
            ((BerElement)N).L(true);
         }

         PrivateKeyInfoElement self = this;
         bool done = true;
         self.attributesChecked.o = done;
      }
   }
}

#pragma warning disable

using System.Data.SqlClient;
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
   /// A SEQUENCE (tag 48) of two required fields and one optional SEQUENCE.
   /// </summary>
   internal sealed class PfxElement : BerElement
   {
      internal VersionNumberElement i;

      internal ContentInfo S;

      internal MacDataElement n;

      private CH.w optionalChecked;

      public PfxElement()
      {
         optionalChecked = new CH.w();
         i = new VersionNumberElement();
         S = new ContentInfo();
         n = new MacDataElement();
         bool initial = false;
         optionalChecked.o = initial;
         x = 48;
      }

      public override void GF(BerEncodingBuffer output)
      {
         object content = new BerEncodingBuffer();
         i.GF(content as BerEncodingBuffer);
         S.GF(content as BerEncodingBuffer);
         // The optional field is written only when it is marked present, so an absent field adds
         // no bytes.
         bool absent = !n.K();
         if (!absent)
         {
            n.GF(content as BerEncodingBuffer);
         }

         (content as BerEncodingBuffer).Hc(x);
         output.HY((content as BerEncodingBuffer).Jt());
      }

      protected internal override int Yc(byte[] data, int offset)
      {
         offset = i.Ye(data, offset);
         int result;
         // Parsing stops at the first required field that fails and returns that offset.
         bool flag = i.P;
         if (!flag)
         {
            result = offset;
         }
         else
         {
            offset = S.Ye(data, offset);
            flag = S.P;
            if (!flag)
            {
               result = offset;
            }
            else
            {
               flag = optionalChecked.o;
               if (!flag)
               {
                  // At the end of the data the optional field cannot be there, so the end tag is
                  // not consumed.
                  flag = offset < data.Length;
                  if (!flag)
                  {
                     return offset;
                  }

                  CheckOptional(data, offset);
               }

               flag = !n.K();
               if (!flag)
               {
                  offset = n.Ye(data, offset);
               }

               offset = E(data, offset);
               result = offset;
            }
         }

         return result;
      }

      /// <summary>
      /// Marks the optional field present only if the next tag is 48, and checks this only once per
      /// instance.
      /// </summary>
      private void CheckOptional(byte[] data, int offset)
      {
         bool absent = !(B(data, offset) == 48);
         if (!absent)
         {
            n.L(true);
         }

         PfxElement self = this;
         bool done = true;
         self.optionalChecked.o = done;
      }
   }
}

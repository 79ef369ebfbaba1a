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
   /// A SEQUENCE of n and then i, with no optional fields.
   /// </summary>
   internal class AttributeElement : BerElement
   {
      internal AttributeTypeIdentifier n = new AttributeTypeIdentifier();

      internal ElementSet i = new ElementSet();

      public AttributeElement()
      {
         x = 48;
      }

      public override void GF(BerEncodingBuffer output)
      {
         object content = new BerEncodingBuffer();
         n.GF(content as BerEncodingBuffer);
         i.GF(content as BerEncodingBuffer);
         (content as BerEncodingBuffer).ta();
         output.HY((content as BerEncodingBuffer).Jt());
      }

      protected internal override int Yc(byte[] data, int offset)
      {
         // If n fails, i is not read and the offset after n is returned.
         offset = n.Ye(data, offset);
         int result;
         bool flag = n.P;
         if (!flag)
         {
            result = offset;
         }
         else
         {
            offset = i.Ye(data, offset);
            flag = i.P;
            if (!flag)
            {
               result = offset;
            }
            else
            {
               offset = E(data, offset);
               result = offset;
            }
         }

         return result;
      }

      internal sealed class o
      {
         internal nn<string, object> e;

         internal o()
         {
         }
      }
   }
}

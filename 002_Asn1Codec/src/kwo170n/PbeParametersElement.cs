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
   /// A SEQUENCE of Q and then r, both required.
   /// </summary>
   internal sealed class PbeParametersElement : BerElement
   {
      internal OctetString Q = new OctetString();

      internal IntegerElement r = new IntegerElement();

      public PbeParametersElement()
      {
         x = 48;
      }

      public override void GF(BerEncodingBuffer output)
      {
         object content = new BerEncodingBuffer();
         Q.GF(content as BerEncodingBuffer);
         r.GF(content as BerEncodingBuffer);
         (content as BerEncodingBuffer).Hc(x);
         output.HY((content as BerEncodingBuffer).Jt());
      }

      protected internal override int Yc(byte[] data, int offset)
      {
         // If Q fails, r is not read and the offset is returned as it stands.
         offset = Q.Ye(data, offset);
         int result;
         bool flag = Q.P;
         if (!flag)
         {
            result = offset;
         }
         else
         {
            offset = r.Ye(data, offset);
            flag = r.P;
            if (!flag)
            {
               result = offset;
            }
            else
            {
               // E is reached only after both fields succeed.
               offset = E(data, offset);
               result = offset;
            }
         }

         return result;
      }
   }
}

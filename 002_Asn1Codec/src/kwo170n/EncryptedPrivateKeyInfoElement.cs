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
   /// A SEQUENCE of u and then J, both required.
   /// </summary>
   internal class EncryptedPrivateKeyInfoElement : BerElement
   {
      internal PrivateKeyEncryptionAlgorithmIdentifier u = new PrivateKeyEncryptionAlgorithmIdentifier();

      internal OctetString J = new OctetString();

      public EncryptedPrivateKeyInfoElement()
      {
         x = 48;
      }

      public override void GF(BerEncodingBuffer output)
      {
         object content = new BerEncodingBuffer();
         u.GF(content as BerEncodingBuffer);
         J.GF(content as BerEncodingBuffer);
         (content as BerEncodingBuffer).Hc(x);
         output.HY((content as BerEncodingBuffer).Jt());
      }

      protected internal override int Yc(byte[] data, int offset)
      {
         // The first field that fails stops parsing, and its offset is returned.
         offset = u.Ye(data, offset);
         int result;
         bool flag = u.P;
         if (!flag)
         {
            result = offset;
         }
         else
         {
            offset = J.Ye(data, offset);
            flag = J.P;
            if (!flag)
            {
               result = offset;
            }
            else
            {
               // E is called only after both fields parse.
               offset = E(data, offset);
               result = offset;
            }
         }

         return result;
      }

      internal sealed class R
      {
         internal EF w;

         internal byte[] F;

         internal string igw;

         internal string Q;

         internal string C;

         internal string j;

         internal string h;

         internal R()
         {
         }
      }
   }
}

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
   /// A bag made of an identifier, a value with context tag 160, and an optional SET (tag 49) of
   /// attributes.
   /// </summary>
   internal sealed class SafeBagElement : BerElement
   {
      internal BagIdElement Q = new BagIdElement();

      internal ExplicitTaggedElement R = new ExplicitTaggedElement(160);

      internal Pkcs12AttributeSetElement G = new Pkcs12AttributeSetElement();

      private bool attributesChecked = false;

      public SafeBagElement()
      {
         x = 48;
      }

      public override void GF(BerEncodingBuffer output)
      {
         object content = new BerEncodingBuffer();
         Q.GF(content as BerEncodingBuffer);
         R.GF(content as BerEncodingBuffer);
         bool absent = !G.K();
         if (!absent)
         {
            // The tag is set to 49 before writing so the attributes always go out as a SET.
            G.T(49);
            G.GF(content as BerEncodingBuffer);
         }

         (content as BerEncodingBuffer).Hc(x);
         output.HY((content as BerEncodingBuffer).Jt());
      }

      protected internal override int Yc(byte[] data, int offset)
      {
         offset = Q.Ye(data, offset);
         object error;
         int result;
         bool flag = Q.P;
         if (!flag)
         {
            result = offset;
         }
         else
         {
            error = null;
            // Only these two OIDs choose a value parser. Any other OID creates error 224, but the
            // value is not parsed and the error is not thrown here.
            flag = !StringEqualsProxy.Q<string, string>(Q.R, "1.2.840.113549.1.12.10.1.2", 240, 202);
            if (!flag)
            {
               offset = R.a(data, offset, new ShroudedKeyBagElement());
               // Success is read from R.P after the value is parsed.
               flag = R.P;
               if (!flag)
               {
                  return offset;
               }
            }
            else
            {
               flag = !StringEqualsProxy.Q<string, string>(Q.R, "1.2.840.113549.1.12.10.1.3", 154, 160);
               if (!flag)
               {
                  offset = R.a(data, offset, new CertBagElement());
                  flag = R.P;
                  if (!flag)
                  {
                     return offset;
                  }
               }
               else
               {
                  error = new CodedException(224, TwoPartConcatProxy.B<string, string>("Unrecognized Content-Type object identifier ", Q.R, '\u008a', 154));
               }
            }

            // The attributes can only follow when bytes remain after the value.
            flag = offset >= data.Length;
            if (!flag)
            {
               flag = attributesChecked;
               if (!flag)
               {
                  CheckAttributes(data, offset);
               }

               flag = !G.K();
               if (!flag)
               {
                  offset = G.Ye(data, offset);
               }
            }

            offset = E(data, offset);
            result = offset;
         }

         return result;
      }

      /// <summary>
      /// Sets attribute presence from whether the next tag is 49, and checks this once per
      /// instance.
      /// </summary>
      private void CheckAttributes(byte[] data, int offset)
      {
         bool absent = !(B(data, offset) == 49);
         if (!absent)
         {
            ((BerElement)G).L(true);
         }
         else
         {
            ((BerElement)G).L(false);
         }

         attributesChecked = true;
      }
   }
}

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
   /// A SEQUENCE whose elements must all be RBp; any other type throws error 222 during writing.
   /// </summary>
   internal sealed class RBH : RgZ
   {
      public RBH()
      {
         x = 48;
      }

      public override void GF(RdF output)
      {
         object content = new RdF();
         for (int index = 0; index < K.v(); index++)
         {
            bool valid = K.r(index) is RBp;
            if (!valid)
            {
               throw new RjR(222, "Type validation error in SafeContents.");
            }

            (K.r(index) as RBp).GF(content as RdF);
         }

         (content as RdF).Hc(x);
         output.HY((content as RdF).Jt());
      }

      /// <summary>
      /// New elements parsed into this list are always created as RBp.
      /// </summary>
      protected internal override RgT jF()
      {
         object element = new RBp();
         return element as RgT;
      }

      internal sealed class ajc
      {
         internal int f;

         internal int Q;

         internal long v;

         internal int p;

         internal long x;

         internal long N;

         internal long m;

         internal string k;

         internal string c;

         internal string r;

         internal string w;

         internal Riw j;

         internal string b;

         internal string Y;

         internal string o;

         internal string d;

         internal string A;

         internal string U;

         internal string T;

         internal ajc()
         {
         }
      }
   }
}

namespace kwo170n
{
   internal sealed partial class SafeContentsElement
   {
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

         internal Asn1Codec.TextBuilder2 j;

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

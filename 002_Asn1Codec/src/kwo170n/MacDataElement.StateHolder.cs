namespace kwo170n
{
   internal sealed partial class MacDataElement
   {
      internal sealed class aja
      {
         internal string n;

         internal nn<string, T<string>> u;

         internal string t;

         internal int d;

         internal bool E;

         internal bool P;

         internal char Y;

         internal int k;

         internal int r;

         internal int x;

         internal bool I;

         internal bool a;

         internal bool F;

         internal bool G;

         internal int Q;

         internal nk m;

         internal string h;

         internal bool w;

         internal Asn1Codec.XmlDocumentBuilder j;

         internal EQk o;

         internal string S;

         internal string V;

         internal int l;

         internal int c;

         internal nn<string, bool> b;

         internal int z;

         internal bool un;

         internal bool uu;

         internal bool ut;

         internal bool ud;

         internal bool uE;

         internal EF uP;

         internal aja()
         {
         }
      }
   }
}

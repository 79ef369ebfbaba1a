namespace dbops
{
   using Asn1Codec;

   public partial class GenericDataAccess
   {
      internal sealed class ProviderState
      {
         internal ISettingsOwner Owner;
         internal ProviderState()
         {
         }
      }
   }
}

namespace EvdeFen.Functions
{
    public partial class DAYOFWEEK
    {
        /// <summary>The state of Asn1Codec.ClientFacade: the form request it wraps.</summary>
        internal struct ConverterState
        {
            internal Asn1Codec.MultipartFormRequest Source;
        }
    }
}

namespace MelmeTro.OdataOps
{
    public partial class SaveSchema
    {
        /// <summary>The state of an Asn1Codec.AssemblyLoader: the assemblies it has searched.</summary>
        internal sealed class SaveState
        {
            internal Asn1Codec.ComponentDisposer Writer;
        }
    }
}

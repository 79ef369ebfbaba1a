namespace EvdeFen.Sql
{
    /// <summary>
    /// Chooses the normalizations for a query: Config each option, then Build.
    /// </summary>
    public class NormalizationOptionBuilder
    {
        private readonly Asn1Codec.TypedHashtable<NormalizationOptions, bool> _options = new Asn1Codec.TypedHashtable<NormalizationOptions, bool>();

        /// <summary>
        /// A later Config of the same option takes the place of the earlier one.
        /// </summary>
        public NormalizationOptionBuilder Config(NormalizationOptions option, bool enabled)
        {
            _options.Put(option, enabled);
            return this;
        }

        public NormalizationOption Build()
        {
            Asn1Codec.TypedHashtable<NormalizationOptions, bool> copy = new Asn1Codec.TypedHashtable<NormalizationOptions, bool>();
            foreach (NormalizationOptions option in System.Enum.GetValues(typeof(NormalizationOptions)))
            {
                if (_options.ContainsKey(option))
                {
                    copy.Put(option, _options.Get2(option));
                }
            }
            return new NormalizationOption(copy);
        }
    }
}

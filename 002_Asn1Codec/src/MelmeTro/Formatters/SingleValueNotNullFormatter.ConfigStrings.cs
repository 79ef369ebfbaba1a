namespace MelmeTro.Formatters {
    public abstract partial class SingleValueNotNullFormatter {
        /// <summary>The time zone fields of Asn1Codec.VTimeZone: its standard and daylight rules and their offsets and names.</summary>
        internal sealed class ConfigStrings {
            internal string Title, Description, Hint, Prefix, Namespace, Name, Value, Path, Key, Label;
        }
    }
}

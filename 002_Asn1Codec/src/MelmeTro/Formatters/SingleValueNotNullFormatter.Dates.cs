using Asn1Codec;

namespace MelmeTro.Formatters {
    public abstract partial class SingleValueNotNullFormatter {
        /// <summary>The date in the value, read in the given format (null: detected).</summary>
        internal FlexDate DT2(string aval, string informat) {
            return StringUtil.gd(aval, FlexDate.Empty(), informat);
        }

        /// <summary>A number as the formatters return it.</summary>
        internal string str(int value) {
            return value.ToString();
        }
    }
}

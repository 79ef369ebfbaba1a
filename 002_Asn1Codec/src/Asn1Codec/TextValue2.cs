/*
 * Wraps one string, empty by default, read through GetText5 and replaced through SetText; Clone is
 * a shallow MemberwiseClone.
 */
namespace Asn1Codec
{
    internal sealed partial class TextValue2 : KeyBase
    {
        private string text;

        public TextValue2(string text)
        {
            this.text = text;
        }

        public TextValue2()
        {
            text = "";
        }

        public string GetText5()
        {
            return text;
        }

        public void SetText(string value)
        {
            text = value;
        }

        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
}

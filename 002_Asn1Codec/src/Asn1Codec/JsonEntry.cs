/*
 * One flat value to serialize: a slash-separated path in Name, the value text, and a Kind that
 * JsonWriter2 uses to decide whether the value is quoted.
 */
namespace Asn1Codec
{
    internal sealed class JsonEntry : KeyBase
    {
        public string Name;
        public string Value;
        public int Kind;

        public JsonEntry(string name, string value, int kind)
        {
            this.Name = name;
            Value = value;
            this.Kind = kind;
        }
    }
}

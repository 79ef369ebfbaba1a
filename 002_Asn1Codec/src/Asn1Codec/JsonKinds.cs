/*
 * Integer codes for a node's structural type (none, object, array) and for its value kind (none,
 * text, number, boolean, null). The two Count fields are exclusive upper bounds that the
 * JsonNodeBase setters check against.
 */
namespace Asn1Codec
{
    public class JsonKinds
    {
        public JsonKinds() { }

        public static int NodeNone = 0;
        public static int NodeObject = 1;
        public static int NodeArray = 2;
        public static int NodeKindCount = 3;
        public static int ValueNone = 0;
        public static int ValueText = 1;
        public static int ValueNumber = 2;
        public static int ValueBoolean = 3;
        public static int ValueNull = 4;
        public static int ValueKindCount = 5;
    }

}

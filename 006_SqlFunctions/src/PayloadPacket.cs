/*
 * Holds a payload together with a kind, a label, a sequence number, an offset, a start and end
 * index, a length and a text, all set together by Initialize. Only the payload, the two indexes
 * and the text can be read through getters.
 */
namespace SqlFunctions
{
    internal class PayloadPacket : PacketHeader
    {
        private byte kind;
        private string label;
        private int sequence;
        private byte[] payload;
        private int offset;
        private int startIndex;
        private int endIndex;
        private int length;
        private string text;

        public int Initialize(byte kindValue, string labelValue, int sequenceValue, byte[] data, int offsetValue, int start, int end, int lengthValue, string textValue)
        {
            this.kind = kindValue;
            this.sequence = sequenceValue;
            this.startIndex = start;
            this.endIndex = end;
            this.length = lengthValue;
            this.offset = offsetValue;
            // The array is stored by reference, not copied, so later changes to it show through
            // GetPayload. Nothing checks start, end, offset or length against its size.
            this.payload = data;
            this.label = labelValue;
            this.text = textValue;
            int result = 0;
            return (result);
        }

        public byte[] GetPayload()
        {
            byte[] result = this.payload;
            return (result);
        }

        public int GetStartIndex()
        {
            int result = this.startIndex;
            return (result);
        }

        public int GetEndIndex()
        {
            int result = this.endIndex;
            return (result);
        }

        public string GetText()
        {
            string result = this.text;
            return (result);
        }
    }
}

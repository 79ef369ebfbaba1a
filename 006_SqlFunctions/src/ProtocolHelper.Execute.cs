using System;
using System.Text;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// The execute command of ProtocolHelper; it takes the engine's query parameters.
    /// </summary>
    internal partial class ProtocolHelper
    {
        /// <summary>
        /// COM_STMT_EXECUTE (23): statement id, no cursor, one iteration, then the NULL bitmap, the
        /// parameter types and the values in the binary protocol. Integers and doubles go as such,
        /// byte arrays as blobs, everything else as its text.
        /// </summary>
        public static void WriteStatementExecute(PacketWriterBase writer, int statementId, QueryParameterCollection parameters, Encoding encoding)
        {
            writer.WriteCount(23);
            writer.WriteOffset(statementId);
            writer.WriteCount(0);
            writer.WriteOffset(1);
            int count = parameters == null ? 0 : parameters.Size();
            if (count == 0)
                return;
            byte[] nulls = new byte[(count + 7) / 8];
            for (int index = 0; index < count; index++) {
                if (parameters.Get(index).GetOriginalValue() == null)
                    nulls[index / 8] |= (byte)(1 << (index % 8));
            }
            writer.WriteBytes(nulls);
            writer.WriteCount(1);
            for (int index = 0; index < count; index++) {
                writer.WriteIndex(GetParameterFieldType(parameters.Get(index).GetOriginalValue()));
            }
            for (int index = 0; index < count; index++) {
                QueryParameter parameter = parameters.Get(index);
                object value = parameter.GetOriginalValue();
                if (value == null)
                    continue;
                switch (GetParameterFieldType(value)) {
                    case 8:
                        writer.WriteInt64(Convert.ToInt64(value));
                        break;
                    case 5:
                        writer.WriteBytes(BitConverter.GetBytes(Convert.ToDouble(value)));
                        break;
                    case 252:
                        WriteLengthEncodedBytes(writer, (byte[])value);
                        break;
                    default:
                        WriteLengthEncodedBytes(writer, (encoding ?? Encoding.UTF8).GetBytes(parameter.GetValueAsString()));
                        break;
                }
            }
        }

        private static int GetParameterFieldType(object value)
        {
            if (value is byte[])
                return 252;
            if (value is long || value is int || value is short || value is sbyte || value is byte || value is ushort || value is uint)
                return 8;
            if (value is double || value is float)
                return 5;
            return 253;
        }

        private static void WriteLengthEncodedBytes(PacketWriterBase writer, byte[] data)
        {
            long length = data.Length;
            if (length < 251) {
                writer.WriteCount((int)length);
            } else if (length < 0x10000) {
                writer.WriteCount(252);
                writer.WriteIndex((int)length);
            } else if (length < 0x1000000) {
                writer.WriteCount(253);
                writer.WriteLength((int)length);
            } else {
                writer.WriteCount(254);
                writer.WriteInt64(length);
            }
            writer.WriteBytes(data);
        }

    }
}

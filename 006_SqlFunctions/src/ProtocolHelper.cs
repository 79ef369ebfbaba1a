using System;
using System.Text;

namespace SqlFunctions
{
    /// <summary>
    /// Reading and writing of the MySQL client/server packets (protocol 4.1): error, OK and column
    /// definition packets, text rows, prepare and execute commands, and the type maps between MySQL
    /// field types, the engine's value types and DbType. Every packet array handed in here still
    /// holds its 4-byte header (3-byte length, sequence number).
    /// </summary>
    internal partial class ProtocolHelper
    {
        /// <summary>
        /// The largest payload one packet carries; sent as the client's limit at login.
        /// </summary>
        public static long MaxPacketSize = 0xFFFFFF;

        private const int ClientProtocol41 = 512;
        private const int ClientTransactions = 8192;

        /// <summary>
        /// Reads a length-encoded integer; returns -1 for the NULL marker 251.
        /// </summary>
        private static long ReadLengthEncoded(PacketReaderBase reader)
        {
            int first = reader.ReadInt16();
            switch (first) {
                case 251:
                    return -1;
                case 252:
                    return reader.ReadInt32();
                case 253:
                    return reader.ReadUInt16();
                case 254:
                    return reader.ReadInt64();
                default:
                    return first;
            }
        }

        private static string ReadLengthEncodedString(PacketReaderBase reader, Encoding encoding)
        {
            long length = ReadLengthEncoded(reader);
            if (length < 0)
                return null;
            if (length == 0)
                return "";
            return PacketReaderBase.DecodeString(reader.ReadBytes((int)length), 0, (int)length, encoding ?? Encoding.UTF8);
        }

        private static void CheckMarker(PacketReaderBase reader, int expected, int other)
        {
            if (reader.RemainingCount() < 5) {
                throw new ProtocolException(1, ErrorMessages5.Format("Cannot read bytes from the stream.", new object[0]));
            }
            reader.Skip(4);
            int marker = reader.ReadInt16();
            if (marker != expected && marker != other) {
                throw new ProtocolException(1, ErrorMessages5.Format("Invalid packet header.", new object[0]));
            }
        }

        /// <summary>
        /// Error packet: 255, the error code, "#" and the SQL state (protocol 4.1), then the message.
        /// The result carries the code as its length and table name, the state as its catalog and the
        /// message as its column name.
        /// </summary>
        public static ColumnDescriptor ReadErrorPacket(PacketReaderBase reader, int capabilities, Encoding encoding)
        {
            try {
                CheckMarker(reader, 255, 255);
                int code = reader.ReadInt32();
                string state = null;
                if ((capabilities & ClientProtocol41) != 0 && reader.ReadBool()) {
                    reader.Mark();
                    if (reader.ReadInt16() == '#') {
                        state = PacketReaderBase.DecodeString(reader.ReadBytes(5), 0, 5, Encoding.ASCII);
                    } else {
                        reader.Reset();
                    }
                }
                int rest = reader.RemainingCount();
                string message = rest > 0 ? PacketReaderBase.DecodeString(reader.ReadBytes(rest), 0, rest, encoding ?? Encoding.UTF8) : "";
                ColumnDescriptor error = new ColumnDescriptor();
                error.Initialize((short)code, state, code.ToString(), message);
                return error;
            } catch (System.IO.IOException e) {
                throw new ProtocolException(1, ServerError.GetExceptionMessage(e));
            } catch (IndexOutOfRangeException e) {
                throw new ProtocolException(1, ServerError.GetExceptionMessage(e));
            }
        }

        /// <summary>
        /// Reads bytes up to a zero terminator of the given width and decodes them.
        /// </summary>
        public static string ReadNullTerminatedString(PacketReaderBase reader, Encoding encoding, int terminatorLength)
        {
            System.IO.MemoryStream text = new System.IO.MemoryStream();
            int zeros = 0;
            while (reader.ReadBool()) {
                int value = reader.ReadInt16();
                text.WriteByte((byte)value);
                zeros = value == 0 ? zeros + 1 : 0;
                if (zeros == terminatorLength)
                    break;
            }
            byte[] bytes = text.ToArray();
            int length = bytes.Length - zeros;
            return PacketReaderBase.DecodeString(bytes, 0, length, encoding ?? Encoding.UTF8);
        }

        /// <summary>
        /// OK packet (marker 0, or 254 at the end of rows): affected rows, last insert id, server
        /// status and warnings, and the info text. The insert id is given as the column count.
        /// </summary>
        public static ResultSetInfo ReadOkPacket(PacketReaderBase reader, int capabilities, Encoding encoding)
        {
            try {
                CheckMarker(reader, 0, 254);
                long rows = ReadLengthEncoded(reader);
                long insertId = ReadLengthEncoded(reader);
                short status = 0;
                short warnings = 0;
                if ((capabilities & ClientProtocol41) != 0) {
                    status = (short)reader.ReadInt32();
                    warnings = (short)reader.ReadInt32();
                } else if ((capabilities & ClientTransactions) != 0) {
                    status = (short)reader.ReadInt32();
                }
                int rest = reader.RemainingCount();
                string info = rest > 0 ? PacketReaderBase.DecodeString(reader.ReadBytes(rest), 0, rest, encoding ?? Encoding.UTF8) : "";
                ResultSetInfo result = new ResultSetInfo();
                result.Initialize((int)rows, (int)insertId, status, warnings, info);
                return result;
            } catch (System.IO.IOException e) {
                throw new ProtocolException(1, ServerError.GetExceptionMessage(e));
            } catch (IndexOutOfRangeException e) {
                throw new ProtocolException(1, ServerError.GetExceptionMessage(e));
            }
        }

        /// <summary>
        /// The first payload byte: 0 for OK, 255 for an error, otherwise a result header.
        /// </summary>
        public static int ReadPacketStatus(byte[] packet)
        {
            if (packet == null || packet.Length < 5) {
                throw new ProtocolException(1, ErrorMessages5.Format("Cannot read bytes from the stream.", new object[0]));
            }
            return 255 & packet[4];
        }

        /// <summary>
        /// The answer to a prepare command: statement id, column count, parameter count and warnings.
        /// The statement id comes back as the affected rows, the parameter count as the server status
        /// and the column count as the warnings.
        /// </summary>
        public static StatusPacket ReadHandshake(PacketReaderBase reader)
        {
            try {
                CheckMarker(reader, 0, 0);
                int statementId = reader.ReadUInt32();
                short columns = (short)reader.ReadInt32();
                short parameters = (short)reader.ReadInt32();
                short warnings = 0;
                if (reader.RemainingCount() >= 3) {
                    reader.Skip(1);
                    warnings = (short)reader.ReadInt32();
                }
                return new StatusPacket(0, statementId, columns, parameters, warnings);
            } catch (System.IO.IOException e) {
                throw new ProtocolException(1, ServerError.GetExceptionMessage(e));
            } catch (IndexOutOfRangeException e) {
                throw new ProtocolException(1, ServerError.GetExceptionMessage(e));
            }
        }

        /// <summary>
        /// Column definition (protocol 4.1): catalog, schema, table, original table, name, original
        /// name, then the fixed block with charset, length, type, flags and decimals; a default value
        /// follows only when asked for.
        /// </summary>
        public static ColumnMetadata ReadColumnDefinition(PacketReaderBase reader, Encoding encoding, bool withDefault)
        {
            try {
                int packetLength = reader.ReadUInt16();
                int packetNumber = reader.ReadInt16();
                string catalog = ReadLengthEncodedString(reader, encoding);
                string database = ReadLengthEncodedString(reader, encoding);
                string table = ReadLengthEncodedString(reader, encoding);
                string originalTable = ReadLengthEncodedString(reader, encoding);
                string name = ReadLengthEncodedString(reader, encoding);
                string originalName = ReadLengthEncodedString(reader, encoding);
                ReadLengthEncoded(reader);
                short characterSet = (short)reader.ReadInt32();
                int columnLength = reader.ReadUInt32();
                int columnType = reader.ReadInt16();
                short flags = (short)reader.ReadInt32();
                byte decimals = (byte)reader.ReadInt16();
                reader.Skip(2);
                string defaultValue = null;
                if (withDefault && reader.ReadBool()) {
                    defaultValue = ReadLengthEncodedString(reader, encoding);
                }
                return new ColumnMetadata(packetLength, packetNumber, catalog, database, table, originalTable, name, originalName,
                    characterSet, columnLength, columnType, flags, decimals, defaultValue);
            } catch (System.IO.IOException e) {
                throw new ProtocolException(1, ServerError.GetExceptionMessage(e));
            } catch (IndexOutOfRangeException e) {
                throw new ProtocolException(1, ServerError.GetExceptionMessage(e));
            }
        }

        /// <summary>
        /// Text row: each value is a length-encoded string, 251 marks NULL (length -1).
        /// </summary>
        public static void SetColumnOffsets(ParameterBuffer buffer, byte[] row, int count)
        {
            int position = 4;
            for (int index = 0; index < count; index++) {
                if (position >= row.Length) {
                    throw new ProtocolException(1, ErrorMessages5.Format("Cannot read bytes from the stream.", new object[0]));
                }
                ColumnBuffer column = buffer.Parameters[index];
                int first = 255 & row[position++];
                long length;
                if (first == 251) {
                    column.dataOffset = position;
                    column.dataLength = -1;
                    continue;
                }
                if (first < 251) {
                    length = first;
                } else {
                    int size = first == 252 ? 2 : first == 253 ? 3 : 8;
                    if (position + size > row.Length) {
                        throw new ProtocolException(1, ErrorMessages5.Format("Cannot read bytes from the stream.", new object[0]));
                    }
                    length = 0;
                    for (int shift = 0; shift < size; shift++) {
                        length |= (long)(255 & row[position + shift]) << (8 * shift);
                    }
                    position += size;
                }
                if (length < 0 || position + length > row.Length) {
                    throw new ProtocolException(1, ErrorMessages5.Format("Cannot read bytes from the stream.", new object[0]));
                }
                column.dataOffset = position;
                column.dataLength = (int)length;
                position += (int)length;
            }
        }

        /// <summary>
        /// Prefixes the payload with its header; a payload of 16 MB or more is split into packets
        /// with rising sequence numbers, as the protocol asks.
        /// </summary>
        public static byte[] BuildPacket(byte[] payload, byte sequence)
        {
            System.IO.MemoryStream packet = new System.IO.MemoryStream();
            int offset = 0;
            int chunk;
            do {
                chunk = Math.Min(0xFFFFFF, payload.Length - offset);
                packet.WriteByte((byte)chunk);
                packet.WriteByte((byte)(chunk >> 8));
                packet.WriteByte((byte)(chunk >> 16));
                packet.WriteByte(sequence++);
                packet.Write(payload, offset, chunk);
                offset += chunk;
            } while (chunk == 0xFFFFFF);
            return packet.ToArray();
        }

        /// <summary>
        /// COM_STMT_PREPARE (22) followed by the statement text.
        /// </summary>
        public static void WriteStatementPrepare(PacketWriterBase writer, string sql, Encoding encoding)
        {
            writer.WriteCount(22);
            writer.WriteString(sql, encoding ?? Encoding.UTF8);
        }

        /// <summary>
        /// The engine's value type for a MySQL field type: 1 bytes, 2 byte, 3 bool, 5 date, 6 date and
        /// time, 7 decimal, 8 double, 10 short, 11 int, 12 long, 14 sbyte, 15 float, 16 string, 17
        /// time, 18 ushort, 19 uint, 20 ulong.
        /// </summary>
        public static int MapToParameterType(int columnType, int columnLength, bool isUnsigned, bool isBinary)
        {
            switch (columnType) {
                case 0:
                case 246:
                    return 7;
                case 1:
                    return isUnsigned ? 2 : 14;
                case 2:
                    return isUnsigned ? 18 : 10;
                case 9:
                    return 11;
                case 3:
                    return isUnsigned ? 19 : 11;
                case 8:
                    return isUnsigned ? 20 : 12;
                case 4:
                    return 15;
                case 5:
                    return 8;
                case 7:
                case 12:
                case 17:
                case 18:
                    return 6;
                case 10:
                case 13:
                case 14:
                    return 5;
                case 11:
                case 19:
                    return 17;
                case 16:
                    return columnLength == 1 ? 3 : 12;
                case 15:
                case 249:
                case 250:
                case 251:
                case 252:
                case 253:
                case 254:
                    return isBinary ? 1 : 16;
                default:
                    return 16;
            }
        }

        /// <summary>
        /// The SQL name of a MySQL field type, as MySQL writes it in lower case.
        /// </summary>
        public static string GetColumnTypeName(int columnType, int columnLength, bool isUnsigned, bool isBinary)
        {
            switch (columnType) {
                case 0:
                case 246:
                    return "decimal";
                case 1:
                    return "tinyint";
                case 2:
                    return "smallint";
                case 9:
                    return "mediumint";
                case 3:
                    return "int";
                case 8:
                    return "bigint";
                case 4:
                    return "float";
                case 5:
                    return "double";
                case 7:
                case 17:
                    return "timestamp";
                case 12:
                case 18:
                    return "datetime";
                case 10:
                case 14:
                    return "date";
                case 11:
                case 19:
                    return "time";
                case 13:
                    return "year";
                case 16:
                    return "bit";
                case 247:
                    return "enum";
                case 248:
                    return "set";
                case 249:
                    return isBinary ? "tinyblob" : "tinytext";
                case 250:
                    return isBinary ? "mediumblob" : "mediumtext";
                case 251:
                    return isBinary ? "longblob" : "longtext";
                case 252:
                    return isBinary ? "blob" : "text";
                case 15:
                case 253:
                    return isBinary ? "varbinary" : "varchar";
                case 254:
                    return isBinary ? "binary" : "char";
                default:
                    return "varchar";
            }
        }

        /// <summary>
        /// The MySQL field type for an upper-case SQL type name; binary[0] tells whether a string or
        /// blob type holds bytes.
        /// </summary>
        public static int ParseColumnType(string typeName, bool[] binary)
        {
            string name = (typeName ?? "").Trim().ToUpperInvariant();
            int paren = name.IndexOf('(');
            if (paren > -1)
                name = name.Substring(0, paren).Trim();
            binary[0] = false;
            switch (name) {
                case "DECIMAL":
                case "NUMERIC":
                case "DEC":
                case "FIXED":
                    return 246;
                case "TINYINT":
                case "BOOL":
                case "BOOLEAN":
                    return 1;
                case "SMALLINT":
                    return 2;
                case "MEDIUMINT":
                    return 9;
                case "INT":
                case "INTEGER":
                    return 3;
                case "BIGINT":
                    return 8;
                case "FLOAT":
                    return 4;
                case "DOUBLE":
                case "REAL":
                    return 5;
                case "TIMESTAMP":
                    return 7;
                case "DATE":
                    return 10;
                case "TIME":
                    return 11;
                case "DATETIME":
                    return 12;
                case "YEAR":
                    return 13;
                case "BIT":
                    return 16;
                case "ENUM":
                    return 247;
                case "SET":
                    return 248;
                case "TINYBLOB":
                    binary[0] = true;
                    return 249;
                case "TINYTEXT":
                    return 249;
                case "MEDIUMBLOB":
                    binary[0] = true;
                    return 250;
                case "MEDIUMTEXT":
                    return 250;
                case "LONGBLOB":
                    binary[0] = true;
                    return 251;
                case "LONGTEXT":
                    return 251;
                case "BLOB":
                    binary[0] = true;
                    return 252;
                case "TEXT":
                    return 252;
                case "VARBINARY":
                    binary[0] = true;
                    return 253;
                case "VARCHAR":
                    return 253;
                case "BINARY":
                    binary[0] = true;
                    return 254;
                case "CHAR":
                    return 254;
                default:
                    return 254;
            }
        }

        /// <summary>
        /// The DbType for a MySQL field type; unsigned integer types come 500 higher (see
        /// PacketHelpers.GetColumnType).
        /// </summary>
        public static int MapFieldTypeToDbType(int fieldType)
        {
            switch (fieldType) {
                case 1:
                    return (int)System.Data.DbType.SByte;
                case 501:
                    return (int)System.Data.DbType.Byte;
                case 2:
                    return (int)System.Data.DbType.Int16;
                case 502:
                    return (int)System.Data.DbType.UInt16;
                case 3:
                case 9:
                    return (int)System.Data.DbType.Int32;
                case 503:
                case 509:
                    return (int)System.Data.DbType.UInt32;
                case 8:
                    return (int)System.Data.DbType.Int64;
                case 508:
                    return (int)System.Data.DbType.UInt64;
                case 4:
                case 504:
                    return (int)System.Data.DbType.Single;
                case 5:
                case 505:
                    return (int)System.Data.DbType.Double;
                case 0:
                case 246:
                case 500:
                case 746:
                    return (int)System.Data.DbType.Decimal;
                case 10:
                case 13:
                case 14:
                    return (int)System.Data.DbType.Date;
                case 7:
                case 12:
                case 17:
                case 18:
                    return (int)System.Data.DbType.DateTime;
                case 11:
                case 19:
                    return (int)System.Data.DbType.Time;
                case 16:
                    return (int)System.Data.DbType.Int64;
                case 249:
                case 250:
                case 251:
                case 252:
                    return (int)System.Data.DbType.Binary;
                case 15:
                case 247:
                case 248:
                case 253:
                case 254:
                    return (int)System.Data.DbType.String;
                default:
                    return (int)System.Data.DbType.Object;
            }
        }
    }
}

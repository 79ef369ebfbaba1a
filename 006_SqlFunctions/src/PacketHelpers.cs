/*
 * Reads and writes the byte packets of a client/server database wire protocol, and maps SQL type
 * names to numeric type codes and column sizes. All members are static and keep no state between
 * calls. On the connection path, ReadHandshake gathers the server's scramble seed and capability
 * bits. WriteLoginRequest then feeds that seed through ScramblePassword and uses the capability
 * bits to pick the layout of each field. GetColumnSizes builds on GetColumnType and
 * MapFieldTypeCode. Most methods turn an IOException into a ProtocolException whose first argument
 * is a numeric category.
 */
using System;
using System.Security.Cryptography;
namespace SqlFunctions {
internal sealed class PacketHelpers : ProtocolHelper {
    public static bool IsEnabled = true;

    public static void QuoteIdentifier(SqlBuilder2 identifier) {
        // Whether the identifier is rebuilt depends only on what q returns for a backtick. When it
        // returns false, a second builder is filled with a backtick, the result of P on the
        // identifier, and another backtick, and that result is handed back to the identifier
        // through h.
        bool isQuoted = identifier.q("`");
        if (!isQuoted) {
            SqlBuilder2 quoted = new SqlBuilder2();
            quoted.E("`");
            quoted.E(identifier.P());
            quoted.E("`");
            identifier.h(quoted.P());
        }
    }

    /// <summary>
    /// Produces SHA1(password) XOR SHA1(seed followed by SHA1(SHA1(password))). The server can
    /// check this answer without the plain password crossing the wire, and the answer changes with
    /// every seed. Any exception, including one from encoding or hashing, is rethrown as a
    /// ProtocolException with category 4.
    /// </summary>
    public static byte[] ScramblePassword(byte[] seed, string password) {
        byte[] passwordBytes;
        HashAlgorithm hashAlgorithm;
        PacketWriter2 writer;
        byte[] passwordHash;
        byte[] seedHash;
        byte[] scrambled;
        int j;
        byte[] result;
        try
        {
            passwordBytes = Utilities.GetEncodedBytes(password, "ASCII");
            hashAlgorithm = SHA1.Create();
            writer = new PacketWriter2();
            writer.WriteBytes(seed);
            // The seed goes into the writer first and the double hash second, so the order of
            // these two writes fixes what gets hashed.
            writer.WriteBytes(hashAlgorithm.ComputeHash(hashAlgorithm.ComputeHash(passwordBytes)));
            passwordHash = hashAlgorithm.ComputeHash(passwordBytes);
            seedHash = hashAlgorithm.ComputeHash(writer.ToArray());
            // Twenty bytes matches the SHA-1 digest size, so the XOR loop fills every slot. An
            // empty password still yields 20 bytes here. WriteLoginRequest handles the empty case
            // itself.
            scrambled = new byte[20];
            for (j = 0; j < passwordHash.Length; ++j) {
                scrambled[j] = (byte)(passwordHash[j] ^ seedHash[j]);
            }
            result = scrambled;
        }
        catch (Exception e)
        {
            throw new ProtocolException(4, ServerError.GetExceptionMessage(e));
        }

        return result;
    }

    /// <summary>
    /// Returns the first payload byte as a value from 0 to 255. Index 4 is read because the first
    /// four bytes of every packet hold its header. Any packet shorter than five bytes raises
    /// ProtocolException category 1.
    /// </summary>
    public static int ReadMarkerByte(byte[] packet, int offset) {
        bool isLongEnough = packet.Length >= 5;
        if (!isLongEnough) {
            throw new ProtocolException(1, ErrorMessages5.Format("Cannot read bytes from the stream.", new object[0]));
        }
        int marker = 255 & (int)packet[4];
        return marker;
    }

    /// <summary>
    /// Decodes a length-encoded integer whose first byte sits at index 4, right after the four-byte
    /// header. Bytes past the end of the array count as zero instead of throwing. Only a packet
    /// shorter than five bytes fails.
    /// </summary>
    public static int ReadLengthEncodedInt(byte[] packet, int offset) {
        bool isLongEnough = packet.Length >= 5;
        if (!isLongEnough) {
            throw new ProtocolException(1, ErrorMessages5.Format("Cannot read bytes from the stream.", new object[0]));
        }
        int marker = 255 & (int)packet[4];
        switch (marker) {
            // A marker of 252 means two little-endian bytes follow. For example, bytes 0x10 and
            // 0x27 give 0x10 | 0x27 << 8 = 16 + 9984 = 10000.
            case 252:
                int low = (packet.Length > 5) ? (int)packet[5] : 0;
                int high = (packet.Length > 6) ? (int)packet[6] : 0;
                return 255 & low | 65280 & high << 8;
            // A marker of 253 means three little-endian bytes follow. For example, 0x01 0x00 0x01
            // gives 1 + 65536 = 65537.
            case 253:
                int byte1 = (packet.Length > 5) ? (int)packet[5] : 0;
                int byte2 = (packet.Length > 6) ? (int)packet[6] : 0;
                int byte3 = (packet.Length > 7) ? (int)packet[7] : 0;
                return 255 & byte1 | 65280 & byte2 << 8 | 16711680 & byte3 << 16;
            // The 254 form is not decoded here and yields 0.
            case 254:
                return 0;
            // Any other marker, 251 included, is returned as the value itself.
            default:
                return marker;
        }
    }

    /// <summary>
    /// Parses the server's opening packet field by field and passes the results to
    /// handshake.Initialize. The reads must stay in exactly this order, because each one advances
    /// the reader past a fixed-width or null-terminated field. An IOException from a short packet
    /// becomes ProtocolException category 1. A wrong protocol version or a missing 512 capability
    /// bit becomes category 4.
    /// </summary>
    public static void ReadHandshake(byte[] packet, int offset, PayloadPacket handshake) {
        PacketReader reader = new PacketReader(packet);
        byte protocolVersion = 0;
        SqlBuilder2 serverVersion = new SqlBuilder2();
        int threadId = 0;
        int charsetId = 0;
        int serverStatus = 0;
        int capabilities = 0;
        SqlBuilder2 authPluginName = new SqlBuilder2();
        SqlBuilder2 scramble = new SqlBuilder2();
        try {
            handshake.ReadHeader(reader);
            protocolVersion = (byte)reader.ReadByte();
            bool check = protocolVersion == 10;
            if (!check) {
                throw new ProtocolException(4, ErrorMessages5.Format("The driver supports only version 10 of the protocol.", new object[0]));
            }
            serverVersion.h(reader.ReadString(null));
            threadId = reader.ReadUInt32();
            // The first 8 bytes of the scramble seed arrive here. The rest, when present, comes
            // later, after the reserved bytes.
            byte[] scrambleStart = reader.ReadBytes(8);
            scramble.E(scrambleStart, 8);
            // Skips a single filler byte that sits between the first scramble part and the lower
            // capability bits.
            reader.ReadByte();
            int lowerCapabilities = reader.ReadUInt16();
            charsetId = reader.ReadByte();
            serverStatus = reader.ReadUInt16();
            int upperCapabilities = reader.ReadUInt16();
            // The two 16-bit halves are joined into one 32-bit set. For example, lower 0xF7FF and
            // upper 0x0008 give 0x0008F7FF. Masking through a long keeps the sign extension of an
            // int from leaking into the upper bits.
            long shiftedUpper = (long)(65535 & upperCapabilities) << 16;
            capabilities = (int)(4294967295L & (shiftedUpper | lowerCapabilities));
            // Without bit 512 the later layout cannot be parsed, so the else branch rejects the
            // server.
            check = (capabilities & 512) <= 0;
            if (!check) {
                byte authDataLength = (byte)reader.ReadByte();
                check = (int)authDataLength == 0;
                if (check) {
                    // A length byte of 0 is treated as 21, so the rest-of-scramble read below
                    // still gets a usable size.
                    authDataLength = 21;
                }
                // Skips ten reserved bytes that carry nothing the client uses.
                reader.ReadBytes(10);
                check = (capabilities & 32768) <= 0;
                if (!check) {
                    // The first 8 bytes are already read, so the remainder is the length minus 8,
                    // capped at 13. One fewer byte than that is read as scramble data, and the
                    // last byte is consumed separately as a terminator. With the default 21, that
                    // is 13 - 1 = 12 bytes, so the seed parts total 8 + 12 = 20 bytes.
                    int restLength = (int)authDataLength - 8;
                    check = restLength > 13;
                    if (check) {
                        restLength = 13;
                    }
                    byte[] scrambleRest = reader.ReadBytes(restLength - 1);
                    scramble.l(scrambleRest, restLength - 1);
                    reader.ReadByte();
                }
                // The authentication plugin name is present only when bit 524288 is set. Otherwise
                // authPluginName stays as created and its P result is passed on.
                check = (capabilities & 524288) > 0;
                if (check) {
                    authPluginName.h(reader.ReadNullTerminatedString(null, false));
                }
            } else {
                throw new ProtocolException(4, ErrorMessages5.Format("The protocol version must greater than 4.1.", new object[0]));
            }

            byte[] scrambleBytes = scramble.h();
            int scrambleLength = scramble.S();
            handshake.Initialize(protocolVersion, serverVersion.P(), threadId, scrambleBytes, scrambleLength, capabilities, charsetId, serverStatus, authPluginName.P());
        }
        catch (System.IO.IOException e)
        {
            throw new ProtocolException(1, ServerError.GetExceptionMessage(e));
        }

    }

    /// <summary>
    /// Accepts only a packet whose first payload byte is 254. Any other byte raises
    /// ProtocolException category 1 with an invalid-header message. The two 16-bit fields after
    /// that byte are optional: when the reader has nothing left, Initialize receives zero warnings
    /// and zero status flags.
    /// </summary>
    public static void ReadOkPacket(byte[] packet, int offset, CapabilityFlags flags) {
        PacketReader reader = new PacketReader(packet);
        short warningCount = 0;
        short statusFlags = 0;
        try {
            flags.ReadHeader(reader);
            int marker = reader.ReadByte();
            bool check = marker == 254;
            if (check) {
                check = reader.HasRemaining();
                if (check) {
                    warningCount = (short)reader.ReadUInt16();
                    statusFlags = (short)reader.ReadUInt16();
                }
                flags.Initialize(warningCount, statusFlags);
            } else {
                throw new ProtocolException(1, ErrorMessages5.Format("Invalid packet header.", new object[0]));
            }
        }
        catch (System.IO.IOException e)
        {
            throw new ProtocolException(1, ServerError.GetExceptionMessage(e));
        }
    }

    /// <summary>
    /// Writes a 32-byte body of 4 bytes of client flags, 4 bytes of maximum packet size, a single
    /// byte 8 and 23 zero bytes. It matches the first 32 bytes of WriteLoginRequest, so the two
    /// must stay in step if either layout changes.
    /// </summary>
    public static void WriteSslRequest(int clientFlags, int maxPacketSize, PacketWriter2 writer) {
        try {
            byte[] filler = new byte[23];
            writer.WriteUInt32(clientFlags);
            writer.WriteUInt32(maxPacketSize);
            writer.WriteByte(8);
            writer.WriteBytes(filler);
        }
        catch (System.IO.IOException e)
        {
            throw new ProtocolException(1, ServerError.GetExceptionMessage(e));
        }
    }

    /// <summary>
    /// Writes the login body as the same 32-byte prefix as WriteSslRequest, then the user name, the
    /// password answer, and optionally the database and plugin name. The capabilities argument
    /// picks which optional parts appear and how the answer is length-prefixed. ScramblePassword
    /// runs before the try, so a ProtocolException it raises reaches the caller unchanged.
    /// </summary>
    public static void WriteLoginRequest(string authPluginName, byte[] seed, int reserved, int capabilities, int clientFlags, int maxPacketSize, string user, string password, string database, PacketWriter2 writer) {
        // The seed passed in is expected to be the one ReadHandshake collected. A different seed
        // would produce an answer the server rejects.
        byte[] scrambled = ScramblePassword(seed, password);
        byte[] filler = new byte[23];
        int scrambleLength = 20;
        try {
            SqlBuilder2 passwordText = new SqlBuilder2();
            writer.WriteUInt32(clientFlags);
            writer.WriteUInt32(maxPacketSize);
            writer.WriteByte(8);
            writer.WriteBytes(filler);
            writer.WriteNullTerminatedString(user, null);
            passwordText.h(password);
            // When S on the builder holding the password is not positive, a single zero byte is
            // written in place of the 20-byte answer.
            bool check = passwordText.S() > 0;
            if (check) {
                // Three encodings are chosen in order. Bit 2097152 selects a length-encoded
                // prefix. Otherwise bit 32768 selects a one-byte prefix of 20. With neither bit,
                // the raw 20 bytes are followed by a terminating zero character.
                check = (capabilities & 2097152) > 0;
                if (check) {
                    writer.WriteLengthEncodedInteger(scrambleLength);
                    writer.WriteBytes(scrambled);
                } else {
                    check = (capabilities & 32768) > 0;
                    if (check) {
                        writer.WriteByte(scrambleLength);
                        writer.WriteBytes(scrambled);
                    } else {
                        writer.WriteBytes(scrambled);
                        writer.WriteString("\0", null);
                    }
                }
            } else {
                writer.WriteByte(0);
            }

            // The database name is written only when bit 8 is set, even if a database was given.
            check = (capabilities & 8) > 0;
            if (check) {
                writer.WriteNullTerminatedString(database, null);
            }

            // The plugin name comes last and only with bit 524288. That mirrors the condition
            // ReadHandshake uses to read the server's plugin name.
            check = (capabilities & 524288) > 0;
            if (check) {
                writer.WriteNullTerminatedString(authPluginName, null);
            }
        }
        catch (System.IO.IOException e)
        {
            throw new ProtocolException(1, ServerError.GetExceptionMessage(e));
        }

    }

    /// <summary>
    /// The command body is the single byte 1, and a write failure becomes ProtocolException
    /// category 3.
    /// </summary>
    public static void WriteQuitCommand(PacketWriter2 writer) {
        try {
            writer.WriteByte(1);
        }
        catch (System.IO.IOException e)
        {
            throw new ProtocolException(3, ServerError.GetExceptionMessage(e));
        }

    }

    /// <summary>
    /// Writes command byte 3 followed by the SQL text. The text is written in the given charset
    /// setting with no length prefix and no terminator, so the packet length has to carry the end
    /// of the statement.
    /// </summary>
    public static void WriteQuery(string sql, CharsetSetting charset, PacketWriter2 writer) {
        try {
            writer.WriteByte(3);
            writer.WriteString(sql, charset);
        }
        catch (System.IO.IOException e)
        {
            throw new ProtocolException(3, ServerError.GetExceptionMessage(e));
        }

    }

    /// <summary>
    /// Maps an SQL type name to a numeric code by trying candidate names in a fixed order, after
    /// calling D on the builder. The first call to a that returns true decides the code. Reordering
    /// the checks can therefore change the result for a name that would satisfy more than one of
    /// them.
    /// </summary>
    public static int GetColumnType(string typeName, bool isUnsigned) {
        SqlBuilder2 builder = new SqlBuilder2();
        builder.h(typeName);
        builder.D();
        int typeCode;
        bool check;
        if (builder.a("CHAR")) {
            typeCode = 254;
        } else {
            check = builder.a("VARCHAR");
            if (check) {
                typeCode = 15;
            } else {
                check = builder.a("DATE");
                if (check) {
                    typeCode = 10;
                } else {
                    check = builder.a("DATETIME");
                    if (check) {
                        typeCode = 12;
                    } else {
                        // The four spellings share code 246, just as TINYINT, BOOL and BOOLEAN
                        // share 1 further down, and DOUBLE and REAL both give 5.
                        check = builder.a("NUMERIC") || builder.a("DECIMAL") || builder.a("DEC") || builder.a("FIXED");
                        if (check) {
                            typeCode = 246;
                        } else {
                            check = builder.a("YEAR");
                            if (check) {
                                typeCode = 13;
                            } else {
                                check = builder.a("TIME");
                                if (check) {
                                    typeCode = 11;
                                } else {
                                    check = builder.a("TIMESTAMP");
                                    if (check) {
                                        typeCode = 7;
                                    } else {
                                        check = builder.a("SET");
                                        if (check) {
                                            typeCode = 248;
                                        } else {
                                            check = builder.a("ENUM");
                                            if (check) {
                                                typeCode = 247;
                                            } else {
                                                check = builder.a("BIT");
                                                if (check) {
                                                    typeCode = 16;
                                                } else {
                                                    check = builder.a("TINYINT") || builder.a("BOOL") || builder.a("BOOLEAN");
                                                    if (check) {
                                                        typeCode = 1;
                                                    } else {
                                                        check = builder.a("SMALLINT");
                                                        if (check) {
                                                            typeCode = 2;
                                                        } else {
                                                            check = builder.a("MEDIUMINT");
                                                            if (check) {
                                                                typeCode = 9;
                                                            } else {
                                                                check = builder.a("INT") || builder.a("INTEGER");
                                                                if (check) {
                                                                    typeCode = 3;
                                                                } else {
                                                                    check = builder.a("BIGINT");
                                                                    if (check) {
                                                                        typeCode = 8;
                                                                    } else {
                                                                        check = builder.a("FLOAT");
                                                                        if (check) {
                                                                            typeCode = 4;
                                                                        } else {
                                                                            check = builder.a("DOUBLE");
                                                                            if (check) {
                                                                                typeCode = 5;
                                                                            } else {
                                                                                check = builder.a("REAL");
                                                                                if (check) {
                                                                                    typeCode = 5;
                                                                                } else {
                                                                                    // The text family gets 254, the same code as CHAR
                                                                                    // and the final fallback. GetColumnSizes then treats
                                                                                    // all three alike, except for the exact name
                                                                                    // "longtext".
                                                                                    check = builder.a("TEXT") || builder.a("TINYTEXT") || builder.a("MEDIUMTEXT") || builder.a("LONGTEXT");
                                                                                    if (check) {
                                                                                        typeCode = 254;
                                                                                    } else {
                                                                                        check = builder.a("BLOB");
                                                                                        if (check) {
                                                                                            typeCode = 252;
                                                                                        } else {
                                                                                            check = builder.a("LONGBLOB") || builder.a("BINARY") || builder.a("VARBINARY");
                                                                                            if (check) {
                                                                                                typeCode = 251;
                                                                                            } else {
                                                                                                check = builder.a("MEDIUMBLOB");
                                                                                                if (check) {
                                                                                                    typeCode = 250;
                                                                                                } else {
                                                                                                    check = builder.a("TINYBLOB");
                                                                                                    if (check) {
                                                                                                        typeCode = 249;
                                                                                                    } else {
                                                                                                        // A name that passes none of the checks falls back
                                                                                                        // to 254 and does not raise an error.
                                                                                                        typeCode = 254;
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Unsigned types are shifted by 500. For example, an unsigned INT gives 3 + 500 = 503.
        // None of the cases in MapFieldTypeCode or GetColumnSizes list a shifted code.
        // GetColumnSizes always passes false.
        check = !isUnsigned;
        if (!check) {
            typeCode += 500;
        }
        return typeCode;
    }

    /// <summary>
    /// Returns a default display width for a numeric type code, or -1 for any code not listed. For
    /// example, code 8 gives 19 and code 2 gives 5. GetColumnSizes uses these widths as fallback
    /// precisions and as fixed sizes for date and time columns.
    /// </summary>
    public static int MapFieldTypeCode(int typeCode) {
        int size = -1;
        int code = typeCode;
        switch (code) {
            case 1:
                size = 3;
                break;
            case 2:
                size = 5;
                break;
            case 9:
                size = 7;
                break;
            case 3:
                size = 10;
                break;
            case 8:
                size = 19;
                break;
            case 5:
                size = 22;
                break;
            case 4:
                size = 12;
                break;
            case 12:
            case 18:
                size = 19;
                break;
            case 10:
                size = 10;
                break;
            case 11:
            case 19:
                size = 8;
                break;
            case 7:
            case 17:
                size = 19;
                break;
        }

        int result = size;
        return result;
    }

    /// <summary>
    /// Returns three values in a fixed order: column size, numeric precision and numeric scale.
    /// Where ParseInt is used, the second argument goes along as the value for text that supplies
    /// none. The type code always comes from GetColumnType without the unsigned offset.
    /// </summary>
    public static int[] GetColumnSizes(string typeName, string lengthText, string precisionText, string scaleText) {
        int typeCode = GetColumnType(typeName, false);
        int numericPrecision;
        int numericScale;
        int columnSize;
        int[] result;
        switch (typeCode) {
            case 5:
                // For code 5, ParseInt is given 22 alongside the precision text, and the scale is
                // half the precision by integer division. For example, a precision of 22 gives
                // scale 11, and 15 gives 7.
                columnSize = numericPrecision = Utilities.ParseInt(precisionText, 22);
                numericScale = numericPrecision / 2;
                break;
            case 4:
                columnSize = numericPrecision = Utilities.ParseInt(precisionText, 12);
                numericScale = numericPrecision / 2;
                break;
            case 0:
            case 246:
                // Fixed-point types take precision and scale separately from their own texts, each
                // given 12 alongside.
                columnSize = numericPrecision = Utilities.ParseInt(precisionText, 12);
                numericScale = Utilities.ParseInt(scaleText, 12);
                break;
            case 7:
            case 10:
            case 12:
            case 14:
            case 17:
            case 18:
                // Date and timestamp codes all report the width MapFieldTypeCode gives for 12,
                // which is 19, with zero precision and scale.
                columnSize = MapFieldTypeCode(12);
                numericPrecision = numericScale = 0;
                break;
            case 11:
            case 19:
                // Time codes report the width MapFieldTypeCode gives for 11, which is 8.
                columnSize = MapFieldTypeCode(11);
                numericPrecision = numericScale = 0;
                break;
            case 15:
            case 253:
            case 254:
                // Only a type name equal to the exact string "longtext" gets int.MaxValue. Every
                // other text or character type uses ParseInt on the length text, with 2000 given
                // alongside.
                bool isLongText = typeName.Equals("longtext");
                if (isLongText) {
                    columnSize = int.MaxValue;
                } else {
                    columnSize = Utilities.ParseInt(lengthText, 2000);
                }
                numericPrecision = numericScale = 0;
                break;
            case 249:
            case 250:
            case 251:
            case 252:
                // Every blob and binary code reports a fixed size of 65535, whatever the length
                // text says.
                columnSize = 65535;
                numericPrecision = numericScale = 0;
                break;
            case 13:
                // A year column borrows the width of code 3, so size and precision are both 10.
                columnSize = numericPrecision = MapFieldTypeCode(3);
                numericScale = 0;
                break;
            case 1:
            case 2:
            case 3:
            case 8:
            case 9:
                // Integer codes use their MapFieldTypeCode width as the fallback precision. For
                // example, a SMALLINT with no precision text gives 5 for both size and precision,
                // and scale 0.
                int defaultPrecision = MapFieldTypeCode(typeCode);
                columnSize = numericPrecision = Utilities.ParseInt(precisionText, defaultPrecision);
                numericScale = Utilities.ParseInt(scaleText, 0);
                break;
            default:
                // Any other code, such as those for BIT, SET and ENUM, gives ParseInt 2000
                // alongside the precision text and 0 alongside the scale text.
                columnSize = numericPrecision = Utilities.ParseInt(precisionText, 2000);
                numericScale = Utilities.ParseInt(scaleText, 0);
                break;
        }

        result = new int[3] { columnSize, numericPrecision, numericScale };
        return result;
    }
}
}

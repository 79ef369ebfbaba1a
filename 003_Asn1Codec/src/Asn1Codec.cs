using System;
using System.Collections;

namespace Asn1Codec
{
	// Encapsulates a DNS resource record.
	sealed class DnsRecord : ConnectionBase
	{
		/// <summary>
		/// Record type codes used as indexes into definitions and as case labels in ParseField and
		/// ReadFieldData; codes not listed here, such as 22 to 27, have no entry in the table.
		/// </summary>
		public const int TypeA = 1; public const int TypeNs = 2; public const int
		TypeMd = 3; public const int TypeMf = 4; public const int TypeCname = 5;
		public const int TypeSoa = 6; public const int TypeMb = 7; public const int TypeMg = 8;
		public const int TypeMr = 9; public const int TypeNull = 10; public const int TypeWks = 11;
		public const int TypePtr = 12; public const int TypeHinfo = 13; public const int
		TypeMinfo = 14; public const int TypeMx = 15; public const int TypeTxt = 16;
		public const int TypeRp = 17; public const int TypeAfsdb = 18; public const int TypeX25 = 19;
		public const int TypeIsdn = 20; public const int TypeRt = 21; public const int
		TypeAaaa = 28; public const int TypeSrv = 33; public const int TypeNaptr = 35;
		public const int TypeCert = 37; public const int TypeA6 = 38; public const int TypeDname = 39;
		/// <summary>
		/// UInfoType and AxfrType get no entry in the static constructor, so HasDefinition is false
		/// for them and GetFieldCount returns 0.
		/// </summary>
		public const int UInfoType = 100; public const int AxfrType = 252;
		/// <summary>
		/// Size of the definitions table; HasDefinition accepts only type codes from 1 to 255, so a
		/// lookup stays inside the array.
		/// </summary>
		public const int TableSize = 256;
		/// <summary>
		/// Shared by all instances and filled once by the static constructor; entries left null
		/// mark types with no known field layout.
		/// </summary>
		private static RecordDefinition[] definitions = new RecordDefinition[TableSize];
	    /// <summary>
	    /// Zero-based index of the selected field, or -1 after Reset when no field has been
	    /// selected yet.
	    /// </summary>
	    private int fieldIndex;
        /// <summary>
        /// Values supplied by the third constructor; when this list is non-empty, ParseField takes
        /// values from it instead of decoding info.Data.
        /// </summary>
        private ArrayList fieldValues;

        /// <summary>
        /// Target of ParseField's decoding; ParseField and ReadFieldData decode only when
        /// fieldBuffer.j() returns 0, and otherwise return fieldBuffer.r() straight away.
        /// </summary>
        private ByteBuffer3 fieldBuffer;

		/// <summary>
		/// info.Data holds the record bytes, info.Name the record name, info.Size the class passed
		/// to the constructors and info.Flags the record type code.
		/// </summary>
		private RasConnection.ConnectionInfo info;

		static DnsRecord()
		{
			// The order of names in each array fixes the field indexes that ParseField walks
			// through; for example SOA index 2 is SERIAL and MX index 1 is EXCHANGE.
			definitions[TypeA] = new RecordDefinition("A", new string[] { "ADDRESS" });
			definitions[TypeNs] = new RecordDefinition("NS", new string[] { "DNAME" });
			definitions[TypeMd] = new RecordDefinition("MD", new string[] { "MADNAME" });
			definitions[TypeMf] = new RecordDefinition("MF", new string[] { "MADNAME" });
			definitions[TypeCname] = new RecordDefinition("CNAME", new string[] { "CNAME" });
			definitions[TypeSoa] = new RecordDefinition("SOA", new string[] { "MNAME", "RNAME", "SERIAL", "REFRESH", "RETRY", "EXPIRE", "MINIMUM" });
			definitions[TypeMb] = new RecordDefinition("MB", new string[] { "MADNAME" });
			definitions[TypeMg] = new RecordDefinition("MG", new string[] { "MGMNAME" });
			definitions[TypeMr] = new RecordDefinition("MR", new string[] { "NEWNAME" });
			// NULL has a definition with no fields, so GetFieldCount returns 0 and SetFieldIndex
			// rejects every index for it; ParseField has no case for it and throws 223.
			definitions[TypeNull] = new RecordDefinition("NULL", new string[0]);
			definitions[TypeWks] = new RecordDefinition("WKS", new string[] { "ADDRESS", "PROTOCOL", "SERVICEMAP" });
			definitions[TypePtr] = new RecordDefinition("PTR", new string[] { "PTRDNAME" });
			definitions[TypeHinfo] = new RecordDefinition("HINFO", new string[] { "CPU", "OS" });
			definitions[TypeMinfo] = new RecordDefinition("MINFO", new string[] { "RMAILBX", "EMAILBX" });
			definitions[TypeMx] = new RecordDefinition("MX", new string[] { "PREFERENCE", "EXCHANGE" });
			definitions[TypeTxt] = new RecordDefinition("TXT", new string[] { "TXT" });
			definitions[TypeRp] = new RecordDefinition("RP", new string[] { "MBOXDNAME", "TXTDNAME" });
			definitions[TypeAfsdb] = new RecordDefinition("AFSDB", new string[] { "SUBTYPE", "HOSTNAME" });
			definitions[TypeX25] = new RecordDefinition("X25", new string[] { "PSDNADDRESS" });
			definitions[TypeIsdn] = new RecordDefinition("ISDN", new string[] { "ISDNADDRESS" });
			definitions[TypeRt] = new RecordDefinition("RT", new string[] { "PREFERENCE", "INTERMEDIATE" });
			definitions[TypeAaaa] = new RecordDefinition("AAAA", new string[] { "ADDRESS" });
			definitions[TypeSrv] = new RecordDefinition("SRV", new string[] { "PRIORITY", "WEIGHT", "PORT", "TARGET" });
			definitions[TypeNaptr] = new RecordDefinition("NAPTR", new string[] { "ORDER", "PRIORITY", "FLAGS", "SERVICES", "REGEXP", "REPLACEMENT" });
			definitions[TypeCert] = new RecordDefinition("CERT", new string[] { "TYPE", "KEYTAG", "ALGORITHM", "CERTIFICATE" });
			definitions[TypeA6] = new RecordDefinition("A6", new string[] { "PREFIX_LEN", "ADDRESS_SUFFIX", "PREFIX_NAME" });
			definitions[TypeDname] = new RecordDefinition("DNAME", new string[] { "DNAME" });
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DnsRecord"/> class.
		/// </summary>
		/// <remarks>
		/// 	<para>This overload initializes a new instance of the <see cref="DnsRecord"/> class with empty values.</para>
		/// </remarks>
		public DnsRecord()
		{
			Reset();
			this.info.Data = null;
		}

		//------------------------------------------------------------------------------

		/// <summary>
		/// Initializes a new instance of the <see cref="DnsRecord"/> class.
		/// </summary>
        /// <param name="data">The buffer holding the record data.</param>
        /// <param name="offset">The offset of the record data in the buffer.</param>
        /// <param name="length">The length of the record data.</param>
		/// <param name="name">The canonical name of the resource record.</param>
		/// <param name="recordClass">The class of the resource record.</param>
		/// <param name="recordType">The type of the resource record.</param>
		/// <remarks>
		/// 	<para>This overload of the <see cref="DnsRecord"/> constructor initializes the primary properties of a <see cref="DnsRecord"/>.</para>
		/// </remarks>
		public DnsRecord(byte[] data, int offset, int length, string name, int recordClass, int recordType)
		{
			// Reset runs first so that every field not set here keeps its empty value, including
			// fieldIndex at -1.
			this.Reset();
			this.info.Data = data;
			// MinWindow marks where the record data begins inside data, which may be a larger
			// buffer; ParseField starts reading there, while name pointers are resolved against
			// the whole buffer.
			this.MinWindow = offset;
			this.info.Name = name;
			this.info.Size = recordClass;
			this.info.Flags = recordType;
			// MaxWindow keeps the record data length; the CERT branch of ParseField uses it to
			// size the certificate field.
			this.MaxWindow = length;
		}

		//------------------------------------------------------------------------------

		/// <summary>
		/// Initializes a new instance of the <see cref="DnsRecord"/> class.
		/// </summary>
        /// <param name="values">The field values of the record.</param>
        /// <param name="length">The length of the record data.</param>
        /// <param name="name">The canonical name of the resource record.</param>
        /// <param name="recordClass">The class of the resource record.</param>
        /// <param name="recordType">The type of the resource record.</param>
		public DnsRecord(ArrayList values, int length, string name, int recordClass, int recordType)
		{
			this.Reset();
			// The list is kept by reference, so later changes to it by the caller show through
			// ReadFieldData.
			this.fieldValues = values;
			this.info.Name = name;
			this.info.Size = recordClass;
			this.info.Flags = recordType;
			this.MaxWindow = length;
		}

		//------------------------------------------------------------------------------

		/// <summary>
		/// Clears all record data and the current field index.
		/// </summary>
		private void Reset()
		{
			// -1 means no field is selected; SetFieldIndex must be called before GetTag,
			// GetFieldBytes or GetDnTag, which all use this index.
			this.fieldIndex = -1;
			this.info.Data = null;
			this.MinWindow = 0;
			this.info.Name = "";
			this.info.Size = 0;
			this.info.Flags = 0;
			this.MaxWindow = 0;
			this.fieldValues = new ArrayList();
			this.fieldBuffer = new ByteBuffer3();
		}

		//------------------------------------------------------------------------------

		/// <summary>
		/// Gets the RDATA for the resource record.
		/// </summary>
		/// <remarks>
		/// 	<para>Returns the bytes containing the Rdata of the resource record.</para>
		/// </remarks>
		public byte[] GetRawData()
		{
			return this.info.Data;
        }

        //------------------------------------------------------------------------------

		/// <summary>
		/// Gets the name of the resource record.
		/// </summary>
        public string GetNetVersion()
		{
			return this.info.Name;
		}


        /// <summary>
        /// Determines whether a definition exists for the record type.
        /// </summary>
        private bool HasDefinition()
        {
        	// Checks the lower bound, the upper bound and a non-null entry in that order, so the
        	// array is only indexed with a code from 1 to 255.
        	return (this.info.Flags > 0) && (this.info.Flags < DnsRecord.TableSize) && (DnsRecord.definitions[this.info.Flags] != null);
        }

        //------------------------------------------------------------------------------

        /// <summary>
        /// Gets the number of parsed fields of Rdata for this record.
        /// </summary>
        /// <remarks>
        /// <para>Field indexes are zero-based.</para>
        /// </remarks>
		public int GetFieldCount()
		{
			// Types without a definition report zero fields, which makes SetFieldIndex reject
			// every index for them.
			return HasDefinition() ? DnsRecord.definitions[this.info.Flags].FieldCount : 0;
		}


        /// <summary>
        /// Gets the current field index being written to/read from.
        /// </summary>
		public int GetFieldIndex()
		{
			return this.fieldIndex;
		}


		/// <summary>
		/// Sets the current field index being written to/read from.
		/// </summary>
		/// <param name="value">The new current field index.</param>
		/// <remarks>
		/// 	<para>Field indexes are zero-based.</para>
		/// </remarks>
		public void SetFieldIndex(int value)
		{
			// Valid range is 0 to GetFieldCount() - 1; for an SOA record that is 0 to 6.
			if ((value < 0) || (value >= this.GetFieldCount()))
			{
				throw new OpmlException(221, "Field index out of range.");
			}
			// Only a real change of index calls fieldBuffer.O(); selecting the same field again
			// leaves fieldBuffer untouched.
			if (this.fieldIndex != value)
			{
				this.fieldIndex = value;
				this.fieldBuffer.O();
			}
		}


        /// <summary>
        /// Gets the name of the current field.
        /// </summary>
        public string GetTag()
		{
			// Reads the name from the definition by the current index, so a field must be selected
			// first; for types without a definition it returns an empty string.
			return HasDefinition() ? DnsRecord.definitions[this.info.Flags].FieldNames[this.fieldIndex] : "";
		}


        //------------------------------------------------------------------------------

		/// <summary>
		/// Gets the class of the resource record.
		/// </summary>
		public int GetDataLength()
		{
			// Returns info.Size, which the constructors fill from their recordClass argument.
			return this.info.Size;
		}

		//------------------------------------------------------------------------------

		/// <summary>
        /// Gets the type of the resource record.
		/// </summary>
		public int GetRecordType()
		{
			return this.info.Flags;
		}


        /// <summary>
        /// Gets the name of the current record type.
        /// </summary>
        public string GetTypeName()
		{
			return HasDefinition() ? DnsRecord.definitions[this.info.Flags].Name : "";
		}


        /// <summary>
        /// Gets the binary value of the current field.
        /// </summary>
		public byte[] GetFieldBytes()
		{
			// Decodes the field at the current index through ParseField, so it uses the same two
			// sources of data as that method.
			return (byte[])this.ParseField(this.fieldIndex);
        }

        //------------------------------------------------------------------------------

		/// <summary>
		/// Gets the binary value of the specified field.
		/// </summary>
		/// <param name="name">The name of the field to select (i.e. "MADNAME").</param>
		public byte[] GetFieldBytesByName(string name)
		{
			// Searches the field names of the record's type in order, comparing without regard to
			// case, so "exchange" finds MX field 1.
			string[] fieldNames = DnsRecord.definitions[this.info.Flags].FieldNames;
			int i = 0;
			while (i < fieldNames.Length)
			{
				if (PemEncodingHelper.EqualsIgnoreCase(name, fieldNames[i]))
				{
					// Parses the matching field by its own index without changing fieldIndex, so
					// the selected field stays as it was.
					return (byte[])this.ParseField(i);
				}
				i = i + 1;
			}
			// Reached only when no field name matches, which includes a type whose definition has
			// no fields.
			throw new OpmlException(221, "No such field exists for this record type.");
		}


        //------------------------------------------------------------------------------

        /// <summary>
        /// Gets the value of the specified field from the supplied field values.
        /// </summary>
        /// <param name="index">The index of the field.</param>
        public byte[] ReadFieldData(int index)
		{
			// Builds bytes from fieldValues rather than info.Data; WKS and SRV build into a new
			// local buffer and return at once, while other types go through fieldBuffer.
			if (this.fieldBuffer.j() == 0)
			{
				ByteBuffer3 outstr;
				outstr = new ByteBuffer3();
				switch (this.info.Flags)
				{
					case DnsRecord.TypeWks:
						// For WKS the first value is the address as text, and every later value is
						// converted to an int and cast to a byte, which in the default unchecked
						// context keeps the low eight bits, so 300 becomes 44.
						if (index == 0)
						{
							outstr.O((string)(this.fieldValues[index]));
						}
						else
						{
							outstr.u((byte)(Convert.ToInt32(this.fieldValues[index])));
						}
						return (outstr.r());
					case DnsRecord.TypeSrv:
						// For SRV the first value is passed as text and the others are converted
						// to an int and passed to outstr.j.
						if (index == 0)
						{
							outstr.O((string)(this.fieldValues[index]));
						}
						else
						{
							(outstr).j(Convert.ToInt32(this.fieldValues[index]));
						}
						return (outstr.r());
				}
				// Any other type uses the value's ToString text, so an integer 10 becomes the
				// characters "10".
				this.fieldBuffer.O(this.fieldValues[index].ToString());
			}
			return (this.fieldBuffer.r());
		}


		/// <summary>
		/// Gets the value of the specified field.
		/// </summary>
		/// <param name="index">The index of the field.</param>
		public byte[] ParseField(int index)
		{
			// A non-empty fieldValues list means the record was built from values, so those are
			// used and info.Data is not read at all.
			if (Convert.ToInt32(this.fieldValues.Count) > 0)
			{
				return (byte[])this.ReadFieldData(index);
			}
			if (this.fieldBuffer.j() == 0)
			{
				int i;
				// Decoding starts at MinWindow and moves i forward over each earlier field,
				// because names and length-prefixed strings vary in size and a later field can
				// only be found by walking through the ones before it.
				i = this.MinWindow;
				switch (this.info.Flags)
				{
					case DnsRecord.TypeA:
						// Each address byte is masked to 0 to 255 and encoded as decimal text,
						// with byte 46, an ASCII dot, after each of the first three; bytes C0 A8
						// 00 01 give 192.168.0.1.
						this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + (this.info.Data[i++] & 255))).u((byte)46);
						this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + (this.info.Data[i++] & 255))).u((byte)46);
						this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + (this.info.Data[i++] & 255))).u((byte)46);
						this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + (this.info.Data[i++] & 255)));
						break;
					case DnsRecord.TypeNs:
					case DnsRecord.TypeMd:
					case DnsRecord.TypeMf:
					case DnsRecord.TypeCname:
					case DnsRecord.TypeMb:
					case DnsRecord.TypeMg:
					case DnsRecord.TypeMr:
					case DnsRecord.TypePtr:
					case DnsRecord.TypeX25:
					case DnsRecord.TypeIsdn:
					case DnsRecord.TypeDname:
						// These types hold one domain name, read by ParseName from the start of
						// the record data.
						i = DnsRecord.ParseName(this.info.Data, i, this.fieldBuffer);
						break;
					case DnsRecord.TypeAaaa:
						byte[] sep;
						// sep is one colon and sepbytes two; the loop steps over the 16 address
						// bytes two at a time, one 16-bit group per step.
						sep = PemEncodingHelper.EncodeDefault(":");
						byte[] sepbytes;
						sepbytes = PemEncodingHelper.EncodeDefault("::");
						int maxpos;
						maxpos = i + 16;
						for (; i < maxpos; i += 2)
						{
							// When only the last four bytes remain and fieldBuffer.j() is 2, those
							// bytes are encoded in dotted decimal form with byte 46 between them,
							// as in an A record, and i moves past maxpos.
							if ((i == (maxpos - 4)) && (this.fieldBuffer.j() == 2))
							{
								this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + (this.info.Data[i++] & 255))).u((byte)46);
								this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + (this.info.Data[i++] & 255))).u((byte)46);
								this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + (this.info.Data[i++] & 255))).u((byte)46);
								this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + (this.info.Data[i++] & 255)));
							}
							else
							{
								// A zero group passes sepbytes when fieldBuffer.j() is 0;
								// otherwise nothing is added if fieldBuffer.fY(sepbytes) is two
								// less than fieldBuffer.j(), one colon if fieldBuffer.fY(sep) is
								// one less, and sepbytes in every other case.
								if (PemEncodingHelper.ReadBigEndianInt(this.info.Data, i, 2) == 0)
								{
									if (this.fieldBuffer.j() == 0)
									{
										this.fieldBuffer.K(sepbytes);
									}
									else
									{
										if (this.fieldBuffer.fY(sepbytes) == (this.fieldBuffer.j() - 2))
										{
											continue;
										}
										if (this.fieldBuffer.fY(sep) == (this.fieldBuffer.j() - 1))
										{
											this.fieldBuffer.K(sep);
										}
										else
										{
											this.fieldBuffer.K(sepbytes);
										}
									}
								}
								else
								{
									// A non-zero group is formatted by FormatIntHex and followed
									// by one colon unless it is the last group.
									int group = PemEncodingHelper.ReadBigEndianInt(this.info.Data, i, 2);
									string hex = PemEncodingHelper.FormatIntHex(group);
									this.fieldBuffer.O((string)(hex));
									if (i < (maxpos - 2))
									{
										this.fieldBuffer.K(sep);
									}
								}
							}
						}
						break;
					case DnsRecord.TypeSoa:
						// SOA fields are MNAME, RNAME and then five 32-bit big-endian numbers;
						// each step breaks out once the requested index is reached, so index 3
						// reads both names and skips SERIAL's four bytes before reading REFRESH.
						i = DnsRecord.ParseName(this.info.Data, i, this.fieldBuffer);
						if (index == 0)
						{
							break;
						}
						i = DnsRecord.ParseName(this.info.Data, i, this.fieldBuffer);
						if (index == 1)
						{
							break;
						}
						this.fieldBuffer.O();
						this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + PemEncodingHelper.ReadBigEndianInt(this.info.Data, i, 4)));
						i += 4;
						if (index == 2)
						{
							break;
						}
						this.fieldBuffer.O();
						this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + PemEncodingHelper.ReadBigEndianInt(this.info.Data, i, 4)));
						i += 4;
						if (index == 3)
						{
							break;
						}
						this.fieldBuffer.O();
						this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + PemEncodingHelper.ReadBigEndianInt(this.info.Data, i, 4)));
						i += 4;
						if (index == 4)
						{
							break;
						}
						this.fieldBuffer.O();
						this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + PemEncodingHelper.ReadBigEndianInt(this.info.Data, i, 4)));
						i += 4;
						if (index == 5)
						{
							break;
						}
						this.fieldBuffer.O();
						this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + PemEncodingHelper.ReadBigEndianInt(this.info.Data, i, 4)));
						i += 4;
						break;
					case DnsRecord.TypeTxt:
						this.fieldBuffer.O();
						// TXT reads one length-prefixed string: the first byte gives the length
						// and CopySegment takes that many bytes after it.
						this.fieldBuffer.K(PemEncodingHelper.CopySegment(this.info.Data, i + 1, this.info.Data[i] & 255));
						i += this.info.Data[i] + 1;
						break;
					case DnsRecord.TypeHinfo:
						this.fieldBuffer.O();
						// HINFO holds two length-prefixed strings, CPU then OS; a length byte of 3
						// moves i on by 4, past the length byte and its three characters.
						this.fieldBuffer.K(PemEncodingHelper.CopySegment(this.info.Data, i + 1, this.info.Data[i] & 255));
						i += (this.info.Data[i] & 255) + 1;
						if (index == 0)
						{
							break;
						}
						this.fieldBuffer.O();
						this.fieldBuffer.K(PemEncodingHelper.CopySegment(this.info.Data, i + 1, this.info.Data[i] & 255));
						i += (this.info.Data[i] & 255) + 1;
						break;
					case DnsRecord.TypeMinfo:
					case DnsRecord.TypeRp:
						// MINFO and RP hold two names; index 1 needs the first name read so that i
						// points at the second.
						i = DnsRecord.ParseName(this.info.Data, i, this.fieldBuffer);
						if (index == 0)
						{
							break;
						}
						i = DnsRecord.ParseName(this.info.Data, i, this.fieldBuffer);
						break;
					case DnsRecord.TypeMx:
					case DnsRecord.TypeAfsdb:
					case DnsRecord.TypeRt:
						// A 16-bit big-endian preference or subtype comes first, then a name;
						// bytes 00 0A give the text 10.
						this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + PemEncodingHelper.ReadBigEndianInt(this.info.Data, i, 2)));
						i += 2;
						if (index == 0)
						{
							break;
						}
						i = DnsRecord.ParseName(this.info.Data, i, this.fieldBuffer);
						break;
					case DnsRecord.TypeWks:
						// WKS starts with a four-byte address encoded as in an A record, then a
						// one-byte protocol number, then the service bitmap.
						this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + (this.info.Data[i++] & 255))).u((byte)46);
						this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + (this.info.Data[i++] & 255))).u((byte)46);
						this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + (this.info.Data[i++] & 255))).u((byte)46);
						this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + (this.info.Data[i++] & 255)));
						if (index == 0)
						{
							break;
						}
						this.fieldBuffer.O();
						this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + (this.info.Data[i++] & 255)));
						if (index == 1)
						{
							break;
						}
						this.fieldBuffer.O();
						// Each bitmap bit is tested from the most significant bit down, and
						// onecount numbers the bits across all bytes up to the end of info.Data;
						// each set bit adds its number, with byte 32, an ASCII space, in front
						// when fieldBuffer.j() is above 0, so bytes 40 01 give 1 15.
						byte mask = 128;
						int bitpos;
						int onecount;
						onecount = 0;
						for (; i < this.info.Data.Length; i++)
						{
							for (bitpos = 0; bitpos < 8; bitpos++)
							{
								if ((this.info.Data[i] & (mask >> bitpos)) != 0)
								{
									if (this.fieldBuffer.j() > 0)
									{
										this.fieldBuffer.u((byte)32);
									}
									this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + onecount));
								}
								onecount++;
							}
						}
						break;
					case DnsRecord.TypeSrv:
						// SRV holds PRIORITY, WEIGHT and PORT as 16-bit big-endian numbers of two
						// bytes each, then the TARGET name six bytes after MinWindow.
						this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + PemEncodingHelper.ReadBigEndianInt(this.info.Data, i, 2)));
						i += 2;
						if (index == 0)
						{
							break;
						}
						this.fieldBuffer.O();
						this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + PemEncodingHelper.ReadBigEndianInt(this.info.Data, i, 2)));
						i += 2;
						if (index == 1)
						{
							break;
						}
						this.fieldBuffer.O();
						this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + PemEncodingHelper.ReadBigEndianInt(this.info.Data, i, 2)));
						i += 2;
						if (index == 2)
						{
							break;
						}
						i = DnsRecord.ParseName(this.info.Data, i, this.fieldBuffer);
						break;
					case DnsRecord.TypeNaptr:
						// NAPTR holds ORDER and PRIORITY as 16-bit numbers, then four fields that
						// are each read with ParseName, so reaching REPLACEMENT walks through
						// FLAGS, SERVICES and REGEXP first.
						this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + PemEncodingHelper.ReadBigEndianInt(this.info.Data, i, 2)));
						i += 2;
						if (index == 0)
						{
							break;
						}
						this.fieldBuffer.O();
						this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + PemEncodingHelper.ReadBigEndianInt(this.info.Data, i, 2)));
						i += 2;
						if (index == 1)
						{
							break;
						}
						i = DnsRecord.ParseName(this.info.Data, i, this.fieldBuffer);
						if (index == 2)
						{
							break;
						}
						i = DnsRecord.ParseName(this.info.Data, i, this.fieldBuffer);
						if (index == 3)
						{
							break;
						}
						i = DnsRecord.ParseName(this.info.Data, i, this.fieldBuffer);
						if (index == 4)
						{
							break;
						}
						i = DnsRecord.ParseName(this.info.Data, i, this.fieldBuffer);
						break;
					case DnsRecord.TypeCert:
						// CERT has a 16-bit TYPE, a 16-bit KEYTAG and a one-byte ALGORITHM, five
						// bytes in all before the certificate.
						this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + PemEncodingHelper.ReadBigEndianInt(this.info.Data, i, 2)));
						i += 2;
						if (index == 0)
						{
							break;
						}
						this.fieldBuffer.O();
						this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + PemEncodingHelper.ReadBigEndianInt(this.info.Data, i, 2)));
						i += 2;
						if (index == 1)
						{
							break;
						}
						this.fieldBuffer.O();
						this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + PemEncodingHelper.ReadBigEndianInt(this.info.Data, i, 1)));
						i++;
						if (index == 2)
						{
							break;
						}
						this.fieldBuffer.O();
						// fieldBuffer.j receives the range from i to i + MaxWindow - 5, the record
						// length less the five header bytes; with MaxWindow 105 that range spans
						// 100 positions.
						this.fieldBuffer.j(this.info.Data, i, i + this.MaxWindow - 5);
						break;
					case DnsRecord.TypeA6:
						int prefixLen;
						// A6 starts with a one-byte prefix length; the next field passes 16 -
						// prefixLen bytes to DecodeAsciiOrLatin1Range.
						prefixLen = PemEncodingHelper.ReadBigEndianInt(this.info.Data, i, 1);
						this.fieldBuffer.O();
						this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + prefixLen));
						if (index == 0)
						{
							break;
						}
						i += 1;
						this.fieldBuffer.O();
						this.fieldBuffer.K(PemEncodingHelper.EncodeDefault("" + PemEncodingHelper.DecodeAsciiOrLatin1Range(this.info.Data, i, 16 - prefixLen)));
						if (index == 1)
						{
							break;
						}
						DnsRecord.ParseName(this.info.Data, 16, this.fieldBuffer);
						break;
					default:
						string es;
						es = "Unknown record type (can't parse fields).";
						// Types without a case here, including NULL and any code with no
						// definition, end in error 223.
						throw new OpmlException(223, es);
				}
			}
			// Both a fresh decode and a value left in fieldBuffer by an earlier call return
			// through fieldBuffer.r().
			return (this.fieldBuffer.r());
        }

        //------------------------------------------------------------------------------
        /// <summary>
        /// Gets the text version of the current field.
        /// </summary>
        public string GetDnTag()
		{
			string temps;
			// Bytes of CERT field 3 pass through PemEncodingHelper.P with 8 before text decoding;
			// every other field is decoded straight to text.
			if (this.info.Flags == DnsRecord.TypeCert && this.fieldIndex == 3)
			{
				temps = PemEncodingHelper.DecodeDefaultText(PemEncodingHelper.P(8, this.ParseField(this.fieldIndex)));
			}
			else
			{
				temps = PemEncodingHelper.DecodeDefaultText((byte[])this.ParseField(this.fieldIndex));
			}
			return temps;
        }

        //------------------------------------------------------------------------------

		/// <summary>
		/// Parses the Name field of a RD. 
		/// </summary>
		/// <param name="d">The data buffer in which to parse this field.</param>
		/// <param name="i">Data buffer's current index.</param>
		/// <param name="fo">The buffer in which to store the Name field contents (result).</param>
		/// <returns>The updated data buffer index.</returns>
		private static int ParseName(byte[] d, int i, ByteBuffer3 fo)
		{
			// Calls fo.O() before reading, then reads all labels with gz true; the start index
			// becomes the pointer limit, so a pointer in this name can only lead to data before
			// it.
			fo.O();
			int resi = DnsRecord.ReadName(d, i, fo, true);
			return (resi);
		}

		//------------------------------------------------------------------------------

		/// <summary>
		/// Parses the Name field of a RD. 
		/// </summary>
		/// <param name="d">The data buffer in which to parse this field.</param>
		/// <param name="i">Data buffer's current index.</param>
		/// <param name="fo">The buffer in which to store the Name field contents.</param>
		/// <param name="gz">Whether to continue with the following labels of the name.</param>
		/// <returns>The updated data buffer index.</returns>
		private static int ReadName(byte[] d, int i, ByteBuffer3 fo, bool gz)
		{
			// Uses the start index as the limit, which lets pointers reach only positions before
			// where the name begins.
			return DnsRecord.ReadName(d, i, fo, gz, i);
		}

		//------------------------------------------------------------------------------

		/// <summary>
		/// Parses the Name field of a RD, following only pointers that refer to earlier data.
		/// </summary>
		/// <param name="d">The data buffer in which to parse this field.</param>
		/// <param name="i">Data buffer's current index.</param>
		/// <param name="fo">The buffer in which to store the Name field contents.</param>
		/// <param name="gz">Whether to continue with the following labels of the name.</param>
		/// <param name="limit">Pointers must refer to an index below this value.</param>
		/// <returns>The updated data buffer index.</returns>
		private static int ReadName(byte[] d, int i, ByteBuffer3 fo, bool gz, int limit)
		{
			int resi;
			// An index outside the buffer returns d.Length, which moves the caller's index to the
			// end instead of throwing.
			if (i >= d.Length || i < 0)
			{
				resi = d.Length; // error: index is out of bounds
			}
			else if (d[i] == 0)
			{
				// A zero length byte is the root label that ends a name; the index just after it
				// is returned.
				resi = i + 1; // end of name
			}
			else if ((d[i] & 0xc0) != 0)
			{
				// this is a pointer to a new location for the name
				if (i + 1 >= d.Length)
				{
					resi = d.Length; // error: pointer is truncated
				}
				else
				{
					// The low six bits of the first byte times 256 plus the second byte form the
					// target offset, so C0 0C points to index 12 and C1 02 to 258.
					int ni = DnsRecord.TableSize * ((d[i] & 0x3f)) + d[i + 1];
					// A pointer is followed only if it lands below limit, and the recursive call
					// makes the target the new limit, so each jump goes strictly lower and a chain
					// of pointers cannot loop.
					if (ni < limit)
					{
						DnsRecord.ReadName(d, ni, fo, gz, ni); // take name from the new location
					}
					// A pointer always ends the name in place, so the caller continues two bytes
					// on whether or not the pointer was followed.
					resi = i + 2;
				}
			}
			else
			{
				// A dot byte is added before each label except when fo.j() is 0.
				if (fo.j() > 0)
				{
					fo.u((byte)((int)('.')));
				}
				// The label's length byte d[i] sets the range passed to fo.j, which starts just
				// after the length byte.
				fo.j(d, i + 1, i + 1 + d[i]);
				// With gz false only this label is read; otherwise recursion moves to the next
				// length byte under the same limit, so 03 77 77 77 00 returns i + 5.
				if (!gz)
				{
					resi = i + 1 + d[i];
				}
				else
				{
					resi = DnsRecord.ReadName(d, i + 1 + d[i], fo, gz, limit); // continue parsing the name
				}
			}
			return (resi);
		}

		//------------------------------------------------------------------------------

		/// <summary>
		/// Creates a clone of the current instance.
		/// </summary>
		/// <returns>A clone of the current instance. References are copied, not the objects they point to.</returns>
		public override object Clone()
		{
			object temp;
			// MemberwiseClone copies fields shallowly, so the clone shares the same fieldValues
			// list and fieldBuffer object with the original and copies fieldIndex as it stands.
			temp = this.MemberwiseClone();
			return (temp);
		}

	}

    /// <summary>
    /// Holds one record type's text name and the ordered names of its RDATA fields; DnsRecord keeps
    /// one per type code in its static table.
    /// </summary>
    internal sealed class RecordDefinition
    {
		public string Name = "";
		public int FieldCount = 0;
		public string[] FieldNames = new string[0];
		internal RecordDefinition(string name, string[] fieldNames)
		{
			this.Name = name;
			// FieldCount is taken once from the array length; the array itself is kept by
			// reference, not copied.
			this.FieldCount = (fieldNames).Length;
			this.FieldNames = fieldNames;
		}
	}
}

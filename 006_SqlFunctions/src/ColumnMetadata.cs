/*
 * Carries the fields that describe one result column, all fixed at construction, plus a
 * character-set setting that is attached later and can change. Each flag accessor tests one bit of
 * Flags, and GetMappedType combines two of those bits, 0x20 and 0x80, with ColumnType to pick the
 * type code that callers get in place of the raw one.
 */
namespace SqlFunctions
{
    using System;

    /// <summary>
    /// This packet describes a single column of a result set.
    /// </summary>
    internal class ColumnMetadata : PacketHeader
    {
        public readonly string Catalog;
        public readonly string Database;
        public readonly string Table;
        public readonly string OriginalTable;
        public readonly string Name;
        public readonly string OriginalName;
        public readonly short CharacterSet;
        public readonly int ColumnLength;       // The field length.
        public readonly int ColumnType;          // The field type.
        public readonly short Flags;
        public readonly byte Decimals;  // The decimals of the field (useful for floating point fields).
        public readonly string Default;

        /// <summary>
        /// Null until SetCharacterSet is called, so GetCharacterSet returns null for a column that
        /// never had one attached.
        /// </summary>
        private CharsetSetting charset = null;

        public ColumnMetadata(int packetLength, int packetNumber, string catalog, string database, string table, string originalTable, string name, string originalName, short characterSet, int columnLength, int columnType, short flags, byte decimals, string defaultValue)
        {
            this.Catalog = catalog;
            this.Database = database;
            this.Table = table;
            this.OriginalTable = originalTable;
            this.Name = name;
            this.OriginalName = originalName;
            this.CharacterSet = characterSet;
            this.ColumnLength = columnLength;
            this.ColumnType = columnType;
            this.Flags = flags;
            this.Decimals = decimals;
            this.Default = defaultValue;
        }

        public CharsetSetting GetCharacterSet()
        {
            CharsetSetting result = this.charset;
            return (result);
        }

        public void SetCharacterSet(CharsetSetting value)
        {
            this.charset = value;
        }

        /// <summary>
        /// Checks in a fixed order and returns on the first match: unsigned types from a short
        /// list, then anything with the 0x80 bit, then type 252, and otherwise the raw type. For
        /// example, type 3 with the 0x20 bit gives 503, and type 3 with neither bit stays 3.
        /// </summary>
        public int GetMappedType()
        {
            int mappedType;
            bool skip = !this.IsUnsigned();
            if (!skip)
            {
                switch (this.ColumnType)
                {
                    case 1:
                    case 2:
                    case 3:
                    case 8:
                    case 9:
                        {
                            mappedType = 500 + this.ColumnType;
                            return (mappedType);
                        }
                }
            }

            skip = !this.IsBinary();
            if (!skip)
            {
                // Every case here returns, default included, so the type-252 check below is
                // reached only when the 0x80 bit is clear; type 252 with the bit stays 252, and
                // without it becomes 752.
                switch (this.ColumnType)
                {
                    case 254:
                        {
                            mappedType = 600;
                            return (mappedType);
                        }

                    case 253:
                        {
                            mappedType = 601;
                            return (mappedType);
                        }

                    default:
                        {
                            mappedType = this.ColumnType;
                            return (mappedType);
                        }
                }
            }

            if (this.ColumnType == 252)
            {
                mappedType = 500 + this.ColumnType;
                return (mappedType);
            }

            mappedType = this.ColumnType;
            return (mappedType);
        }

        /// <summary>
        /// Each flag accessor masks Flags with one bit: 0x1 here, then 0x20, 0x2, 0x200, 0x80 and
        /// 0x10 below. So Flags of 0x21 answers true here and in IsUnsigned, and false in the
        /// others.
        /// </summary>
        public bool IsNotNull()
        {
            bool result = (this.Flags & 0x1) > 0;
            return (result);
        }

        public bool IsUnsigned()
        {
            bool result = (this.Flags & 0x20) > 0;
            return (result);
        }

        public bool IsPrimaryKey()
        {
            bool result = (this.Flags & 0x2) > 0;
            return (result);
        }

        public bool IsAutoIncrement()
        {
            bool result = (this.Flags & 0x200) > 0;
            return (result);
        }

        public bool IsBinary()
        {
            bool result = (this.Flags & 0x80) > 0;
            return (result);
        }

        public bool IsBlob()
        {
            bool result = (this.Flags & 0x10) > 0;
            return (result);
        }
    }
}

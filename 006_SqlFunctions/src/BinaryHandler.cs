using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Maps a binary column of a row to a stream (the options' BinaryDataOperation type; the 002
    /// twin is Asn1Codec.BinaryDataHandler).
    /// </summary>
    internal interface BinaryHandler
    {
        StreamWrapper MapColumn(CacheDataConnection connection, ColumnInfo column, Binding binding);
    }
}

/*
 * Holds one column name and its value as plain strings, both set by the constructor.
 */
namespace Asn1Codec
{
    public class ColumnValue    {
                        
    public string ColumnName;
    public string Value;
    public ColumnValue(string column, string value)
    {
        this.ColumnName = column;
        this.Value = value;
    }
    }
}

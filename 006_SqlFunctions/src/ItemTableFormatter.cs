/*
 * Renders an item's attributes as a bare HTML page: GetHeader and GetFooter wrap the output and
 * FormatTable emits one row per attribute.
 */
using System;

namespace SqlFunctions
{

internal sealed class ItemTableFormatter : ContentProvider
{
    public String GetFooter()
    {
        String returnValue = "</body></html>";
        return returnValue;
    }

    public String GetHeader(Binding targetItem, String[] sourcePaths)
    {
        String returnValue = "<html><body>";
        return returnValue;
    }

    public String FormatTable(Binding item)
    {
        String returnValue = "<table>";
        String[] attrs = item.GetNames();
        // Rows follow the sorted attribute names, not the item's own order.
        Array.Sort(attrs);
        for (int i = 0; i < attrs.Length; i++) {
            // Only the first value is shown, fetched as name#1; a null value is left unencoded and
            // appears as an empty cell.
            String value = item.GetString(attrs[i] + "#1");
            if (value != (String)null) {
                value = StringHelpers2.EncodeXml(value);
            }
            returnValue += "<tr><td>" + StringHelpers2.EncodeXml(attrs[i]) + "</td><td>" + value + "</td></tr>";
        }
        returnValue += "</table>";
        return returnValue;
    }

    public String GetDescriptor()
    {
        String returnValue = "<mirorel:info title='[item.*]' descr='Formats the attributes of an item as a HTML table.'/>";
        return returnValue;
    }

    public ItemTableFormatter()
    {
    }
}
}

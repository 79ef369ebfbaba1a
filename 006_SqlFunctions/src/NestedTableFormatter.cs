/*
 * Formats an item's attributes as an HTML table sorted by name, nesting a one-column table
 * wherever an attribute holds several values.
 */
using System;

namespace SqlFunctions
{

internal sealed class NestedTableFormatter : IOutputHandler
{
    public String FormatNested(Binding item, String[] args)
    {
        String returnValue = "<table>";
        // The item must be an RssItem; its record supplies both the names and the value lists.
        AttributeItem attrs = ((RssItem)item).GetRecord();

        ObjectList keyVector = attrs.ResolveAttrValues("*", false);
        String[] list = new String[keyVector.GetCount()];
        for (int i = 0; i < keyVector.GetCount(); i++) {
            list[i] = (String)keyVector.GetAt(i);
        }
        Array.Sort(list);
        for (int i = 0; i < list.Length; i++) {
            String value = "";

            ObjectList values = attrs.FindValues(list[i], false);

            // With two or more values each is encoded into its own row, so tag=[a,b] yields
            // <table><tr><td>a</td></tr><tr><td>b</td></tr></table> in the value cell.
            if (values != (ObjectList)null && values.GetCount() > 1) {
                value += "<table>";
                for (int j = 0; j < values.GetCount(); j++) {
                    value = (String)(value + "<tr><td>" + StringHelpers2.EncodeXml((String)values.GetAt(j)) + "</td></tr>");
                }
                value += "</table>";
            }
            else {
                // A single or missing value falls back to the item's string lookup, and null stays
                // an empty cell.
                value = item.GetString(list[i]);
                if (value != (String)null) {
                    value = StringHelpers2.EncodeXml(value);
                }
            }
            returnValue += "<tr><td>" + StringHelpers2.EncodeXml(list[i]) + "</td><td>" + value + "</td></tr>";
        }
        returnValue += "</table>";
        return returnValue;
    }

    public String GetDescriptor()
    {
        String returnValue = "<mirorel:info title='[item.*]' descr='Formats the attributes of an item as a HTML table.'/>";
        return returnValue;
    }

    public NestedTableFormatter()
    {
    }
}
}

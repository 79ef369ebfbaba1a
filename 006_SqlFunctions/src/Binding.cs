using System;
using System.Collections;

namespace SqlFunctions
{
    /// <summary>
    /// An item of this runtime's feeds and results: named attributes with one or more values each
    /// (RssItem).
    /// </summary>
    internal interface Binding
    {
        void SetIncludeHidden(bool trim);
        void SetPrefixedString(string name, string value);
        void SetListValue(string name, ObjectList value);
        void SetArrayList(string name, ArrayList value);
        void SetNullValue(string name);
        void CopyFrom(Binding item);
        int GetColumnIndex(string name);
        string GetString(string name);
        string GetStringAt(string name, int position);
        string GetStringByIndex(int position);
        string GetStringAtIndex(int position, int valuePosition);
        int GetValueCount(string name);
        int GetCountByIndex(int position);
        string GetLiteral(string name);
        bool IsOpen();
        string[] GetNames();
        string[] GetNamesMatching(string name);
        void SetStringField(string name, string value);
        void SetIndexedStringField(string name, string value, int row);
        void SetStringFieldByIndex(int position, string value);
        void SetIndexedStringFieldByIndex(int position, string value, int row);
        void SetPrefix(string ns);
        void SetTextValue(string name, string value);
        void SetOpen(bool readOnly);
        void SetCollapsed(bool trim);
        bool IsArray();
        Hashtable GetHashtable();
        void SetHashtable(Hashtable value);
        ArrayList GetArrayList();
        void ReplaceList(ArrayList value);
    }
}

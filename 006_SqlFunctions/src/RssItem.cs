using System;
using System.Collections;
namespace SqlFunctions {
  internal sealed class RssItem: Binding {
    //State information
    private AttributeItem _item;
    //Whether values may be changed.
    private bool _const = false;
    //Whether to trim the column names when retrieving a value
    private bool _trimname = true;
    //The residue namespace for all added values.
    private string _resNs = null;

    #region Constructors
    public RssItem(AttributeItem _item) {
      this._item = _item;
    }
    #endregion

    #region Methods
    //Sets whether to trim the column name when retrieving a value.
    public void SetIncludeHidden(bool _trim) {
      this._trimname = _trim;
    }

    //Sets the value with the specified name.
    public void SetPrefixedString(string _name, string _value) {

      //Check whether changes are allowed.
      if (!this._const) {
        throw new ReadOnlyItemException();
      }

      //Apply the residue namespace.
      if (this._resNs != null && _name.IndexOf(':') == -1) {
        _name = this._resNs + ":" + _name;
      }

      //Set the value.
      this._item.AppendAttr(_name, _value);
    }

    //Sets the value with the specified name.
    public void SetListValue(string _name, ObjectList _value) {

      //Check whether changes are allowed.
      if (!this._const) {
        throw new ReadOnlyItemException();
      }

      //Apply the residue namespace.
      if (this._resNs != null && _name.IndexOf(":") == -1) {
        _name = this._resNs + ":" + _name;
      }

      //Set the value.
      this._item.SetAttrValues(_name, _value);
    }

    //Sets the value with the specified name.
    public void SetArrayList(string _name, System.Collections.ArrayList _value) {

      //Check for null.
      if (_value == null) {
        return;
      }

      //Convert to an object list.
      ObjectList _sorted = null;
      if (_value is ObjectList) {
        _sorted = (ObjectList)_value;
      } else {
        _sorted = new ObjectList(_value);
      }

      //Set to the previous set.
      SetListValue(_name, _sorted);
      return;
    }

    //Removes the value with the specified name.
    public void SetNullValue(string _name) {

      //Check whether changes are allowed.
      if (!this._const) {
        throw new ReadOnlyItemException();
      }

      //Remove the value.
      this._item.ClearAttr(_name);
    }

    //Copies the columns and values from another item.
    public void CopyFrom(Binding item) {

      //Check whether changes are allowed.
      if (!this._const) {
        throw new ReadOnlyItemException();
      }

      //Check for valid item.
      RssItem _item2 = null;
      if (item is RssItem) {
        _item2 = (RssItem)item;
      } else {
        throw new NamedException("mirorel:item", "The item specified to copy the values from is not an MelmeTro item.");
      }

      //Check that both items are stored alike.
      AttributeItem _cur = _item2.GetRecord();
      if (_cur.IsVectorBased() != item.IsArray()) {
        throw new NamedException("mirorel:item", "You can only copy from similar items.");
      }

      //Determine how to copy.
      if (_cur.IsVectorBased()) {

        //Copy the keys and the values.
        this._item.SetKeyIndexes(_cur.GetKeyIndexes());
        this._item.ReplaceValues(_cur.GetValues());

        //Move values.
        ObjectList _new = this._item.EnsureParents();
        ObjectList _previous = _cur.EnsureParents();
        if (!((object)_new == (object)_previous)) {
          for (int _i = 0; _i < _previous.GetCount(); _i++) {
            AttributeItem _record = (AttributeItem)_previous.GetAt(_i);
            _new.Add(_record);
          }
        }
      } else {
        this._item.SetAttributeHash(_cur.GetAttributeHash());

        //Move values.
        ObjectList _new = this._item.EnsureParents();
        ObjectList _previous = _cur.EnsureParents();
        if (!((object)_new == (object)_previous)) {
          for (int _i = 0; _i < _previous.GetCount(); _i++) {
            AttributeItem _record = (AttributeItem)_previous.GetAt(_i);
            _new.Add(_record);
          }
        }
      }
    }

    //Gets the index of the value with the specified name.
    public int GetColumnIndex(string _name) {

      //Get the index of the value.
      int _length = this._item.GetKeyIndexOf(_name);
      return _length;
    }

    //Gets the value with the specified name.
    //If there is more than one, the first one is returned.
    public string GetString(string _name) {

      //Get the value.
      string _value = this._item.GetAttr(_name, this._trimname);
      return _value;
    }

    //Gets the value with the specified name and position.
    public string GetStringAt(string _name, int _position) {

      //Get the value.
      string _value = this._item.GetIndexedAttr(_name, this._trimname, 1 + _position);
      return _value;
    }

    //Gets the value with the specified position.
    public string GetStringByIndex(int _position) {

      //Get the value.
      string _value = this._item.GetAttrByIndex(_position);
      return _value;
    }

    //Gets the value with the specified position.
    public string GetStringAtIndex(int _position, int _position2) {

      //Get the value.
      string _value = this._item.GetValueAt(_position, _position2);
      return _value;
    }

    //Gets the count of values with the specified name.
    public int GetValueCount(string _name) {

      //Get the length.
      int _length = this._item.CountAttrValues(_name, this._trimname);
      return _length;
    }

    //Gets the count of values with the specified position.
    public int GetCountByIndex(int _position) {

      //Get the length.
      int _length = this._item.GetValueCountAt(_position);
      return _length;
    }

    //Gets the underlying record of this item.
    public AttributeItem GetRecord() {

      //Return the record.
      AttributeItem _table = this._item;
      return _table;
    }

    //Gets the mapped value with the specified name.
    public string GetLiteral(string _name) {

      //Get the value.
      string _value = this._item.GetMappedAttr(_name);
      return _value;
    }

    //Gets whether values may be changed.
    public bool IsOpen() {

      //Get whether changes are allowed.
      bool _isinit = this._const;
      return _isinit;
    }

    //Gets the column names in the record.
    public string[] GetNames() {
      string[] _cols = this.GetNamesMatching(null);
      return _cols;
    }

    //Gets the column names in the record starting with the specified name,
    //or all if it is null.
    public string[] GetNamesMatching(string _name) {

      //Get the collection of column names.
      ObjectList _list = this._item.ResolveAttrValues(_name, this._trimname);

      //Convert to a string collection.
      string[] _cols = new string[_list.GetCount()];
      for (int _i = 0; _i < _list.GetCount(); _i++) {
        _cols[_i] = (string)_list.GetAt(_i);
      }
      string[] _columns = _cols;
      return _columns;
    }

    //Sets the text of the current row and the specified name.
    public void SetStringField(string _name, string _value) {

      //Check whether changes are allowed.
      if (!this._const) {
        throw new ReadOnlyItemException();
      }

      //Apply the residue namespace.
      if (this._resNs != null && _name.IndexOf(':') == -1) {
        _name = this._resNs + ":" + _name;
      }

      //Set the value.
      this._item.SetAttr(_name, _value);
    }

    //Sets the text of the current row and the specified name and
    //row. If the values are not stored as a list, the row is set directly.
    //Otherwise the row number is appended after the specified
    //name followed by a pound sign.
    public void SetIndexedStringField(string _name, string _value, int _row) {

      //Check whether changes are allowed.
      if (!this._const) {
        throw new ReadOnlyItemException();
      }

      //Apply the residue namespace.
      if (this._resNs != null && _name.IndexOf(':') == -1) {
        _name = this._resNs + ":" + _name;
      }

      //Check how the values are stored.
      if (!this._item.IsVectorBased()) {
        this._item.SetAttrAt(_name, _value, _row);
      } else {
        this._item.SetAttr(_name + "#" + (_row + 1), _value);
      }
    }

    //Sets the text of the current row and the specified position.
    public void SetStringFieldByIndex(int _position, string _value) {

      //Check whether changes are allowed.
      if (!this._const) {
        throw new ReadOnlyItemException();
      }

      //Set the value.
      this._item.SetValueAt(_position, _value);
    }

    //Sets the text of the current row and the specified _position and
    //row.
    public void SetIndexedStringFieldByIndex(int _position, string _value, int _row) {

      //Check whether changes are allowed.
      if (!this._const) {
        throw new ReadOnlyItemException();
      }

      //Set the value.
      this._item.SetValueAtIndex(_position, _value, _row);
    }

    //Sets the residue namespace for all set values. If the name has a colon
    //no namespace is added.
    public void SetPrefix(String _ns) {

      //Check for null.
      if (_ns != null) {
        this._resNs = _ns;
      }
      return;
    }

    //Adds a mapped value with the specified name.
    public void SetTextValue(string _name, string _value) {

      //Check whether changes are allowed.
      if (!this._const) {
        throw new ReadOnlyItemException();
      }

      //Set the value.
      this._item.AddMapping(_name, _value);
    }

    //Sets whether values may be changed.
    public void SetOpen(bool _readonly) {
      this._const = _readonly;
    }

    //Gets the values of the item as an HTML table.
    public override string ToString() {

      //Create a buffer.
      string _buf = "<table>";

      //Get the name of each value
      string[] _cols = GetNames();
      for (int _i = 0; _i < _cols.Length; _i++) {

        //Get the value.
        string _col = _cols[_i];
        int _col1 = 0;
        try {

          //Check for multiple counts.
          _col1 = GetValueCount(_cols[_i]);
          for (int _j = 0; _j < _col1; _j++) {

            //Get the column name.
            string _col2 = _cols[_i];
            if (_col1 > 1) {
              _col2 += "#" + (_j + 1);
            }

            //Get the value.
            string _value = GetStringAt(_cols[_i], _j);

            //Add the row to the buffer.
            _buf += "<tr>";
            _buf = _buf + "<td>" + _col2 + "</td>";
            _buf = _buf + "<td>" + _value + "</td>";
            _buf += "</tr>";
          }
        } catch (Exception _e) {
        }
      }

      //Close the buffer
      _buf += "</table>";

      //Return the value.
      string _str = _buf;
      return _str;
    }

    //Converts the storage of the values.
    public void SetCollapsed(bool _trim) {

      //Convert the storage.
      this._item.ConvertStorage(_trim);
    }

    //Gets whether the values are stored as a list.
    public bool IsArray() {

      //Return whether stored as a list.
      bool _scroll = this._item.IsVectorBased();
      return _scroll;
    }

    //Gets the table of keys.
    public Hashtable GetHashtable() {

      //Return the hashtable.
      Hashtable _table = this._item.GetKeyIndexes();
      return _table;
    }

    //Sets the table of keys.
    public void SetHashtable(Hashtable _value) {

      //Set the values.
      ExtraInfoMap _values = null;
      if (_value is ExtraInfoMap) {
        _values = (ExtraInfoMap)_value;
      } else {
        _values = new ExtraInfoMap(_value);
      }
      this._item.SetKeyIndexes(_values);
    }

    //Gets the list of all values.
    public System.Collections.ArrayList GetArrayList() {

      //Return the values for the current record.
      System.Collections.ArrayList _values = this._item.GetValues();
      return _values;
    }

    //Sets the list of all values.
    public void ReplaceList(System.Collections.ArrayList _value) {

      //Set the values.
      ObjectList _values = null;
      if (_value is ObjectList) {
        _values = (ObjectList)_value;
      } else {
        _values = new ObjectList(_value);
      }
      this._item.ReplaceValues(_values);
    }
    #endregion
  }
}

using System;
using System.Data;

namespace SqlFunctions {
  internal sealed class TableJsonWriter: JsonResponseWriter, FeedWriterBase, ISchemaApplier {
    #region Private Properties
    //The operation to call.
    private ServiceOperation _op = null;
    //Whether to write all columns, or only the requested ones.
    private bool _writeall = false;
    //The column names returned from the query.
    private ObjectList _names = new ObjectList();
    //The column types returned from the query.
    private ExtraInfoMap _ctypes = new ExtraInfoMap();
    private bool _first = true;
    #endregion

    public override void ApplySchema(RequestContext _context, AttributeItem _schema) {

      //Check for a separator.
      if (!this._first) {
        this.Output.Append(",");
      }

      //Start the table.
      this.Output.Append("[");

      //Writes all the column names.
      if (this._writeall) {

        //Get the columns from the currenty record.
        ObjectList _cols = _schema.ResolveAttrValues(null, false);

        //Add the columns to the collection of columns.
        for (int _i = 0; _i < _cols.GetCount(); _i++) {

          //Check if the column exist.
          if (!this._names.Contains(_cols.PeekAt(_i))) {
            this._names.Add(_cols.PeekAt(_i));
          }
        }
      }

      //Write the values.
      for (int _i = 0; _i < this._names.GetCount(); _i++) {

        //Put a comma between fields.
        if (_i > 0) {
          this.Output.Append(",");
        }

        //Write the value.
        this.Output.Append("\"");
        this.Output.Append(this.EscapeJson(_schema.GetAttrValue((string)this._names.PeekAt(_i))));
        this.Output.Append("\"");
      }

      //Close the array.
      this.Output.Append("]");
      this._first = false;

      //Write the response to the JSON.
      SendResponse(_context);
    }

    public override void OnBegin(RequestContext _context) {

      //Set the current input.
      if (this.Record == null) {
        this.Record = _context.GetInputAt();
      }

      //Get the current script element.
      if (_context.response.Children.GetCount() > 0) {

        //Get the operation.
        ScriptElement _item = (ScriptElement)_context.response.Children.Peek();

        //Check for a null item.
        if (!(_item == null)) {
          this._op = _item.GetInfo();
        }
      } else {

        //Look up the operation named in the input.
        string _opname = this.Record.FindFirstValue("_opname", false);
        if (!(_opname == null)) {
          this._op = (ServiceOperation)_context.response.Lookup.GetValue(_opname);
        }
      }

      //Determine what fields to return.
      this.LoadColumns();

      //Write the start of the JSON.
      this.Output.Append(_context.response.Guid);
      this.Output.Append("({\"data\":[");
    }


    public override void OnEnd(RequestContext _context) {

      //Close the row set.
      this.Output.Append("],");

      //Write all the column names.
      this.Output.Append("\"columnnames\":[");
      for (int _i = 0; _i < this._names.GetCount(); _i++) {

        //Put a comma between fields.
        if (_i > 0) {
          this.Output.Append(",");
        }

        //Write the value.
        this.Output.Append("\"");
        this.Output.Append(this.EscapeJson(this._names.PeekAt(_i).ToString()));
        this.Output.Append("\"");
      }

      //Write the column types
      this.Output.Append("],\"columntypes\":[");
      for (int _i = 0; _i < this._names.GetCount(); _i++) {

        //Put a comma between fields.
        if (_i > 0) {
          this.Output.Append(",");
        }
        string _atype = "string";
        string _col = (string)this._names.PeekAt(_i);
        if (this._ctypes.ContainsKey(_col)) {
          _atype = (string)this._ctypes.GetValue(_col);
        }
        this.Output.Append("\"");
        this.Output.Append(this.EscapeJson(_atype));
        this.Output.Append("\"");
      }

      //Close the array.
      this.Output.Append("]})");
      SendResponse(_context);
    }


    public override void OnError(RequestContext _context, NamedException _e) {
      this.Output.Append(_context.response.Guid);
      this.Output.Append("(");
      base.OnError(_context, _e);
      this.Output.Append(")");
      SendResponse(_context);
    }
    #region Helper Methods
    //Determines the columns and their types.
    private void LoadColumns() {

      //Get the columns declared by the operation.
      if (!(this._op == null)) {
        ObjectList _scols = new ObjectList();
        if (this._op.Attributes != null && this._op.Attributes.GetCount() > 0) {
          _scols = this._op.Attributes;
        } else {
          if (!(this._op.Outputs == null)) {
            _scols = this._op.Outputs;
          }
        }
        for (int _i = 0; _i < _scols.GetCount(); _i++) {
          QueryOptions _col = (QueryOptions)_scols.PeekAt(_i);
          string _cname = _col.Alias.ToLower();

          //Check if all columns are returned.
          if (_cname.Equals("*")) {
            this._writeall = true;
          } else {

            //Add the column to the collection.
            this._names.Add(_cname);

            //Add the column type.
            if (!(_col.Where == null || _col.Where.Length <= 0)) {
              this._ctypes.SetValue(_cname, _col.Where);
            }
          }
        }

        //Check the first element.
        if (this.Record.EnsureParents().GetCount() > 0) {
          AttributeItem _current = (AttributeItem)this.Record.EnsureParents().GetAt(0);

          //Get the column metadata.
          ObjectList _columns = _current.GetAttrValues("prov:*@type");
          if (_columns.GetCount() > 0) {

            //Replace the declared names.
            this._names.Clear();

            //Add the column metadata.
            for (int _i = 0; _i < _columns.GetCount(); _i++) {

              //Get the name and type.
              string _name = (string)_columns.GetAt(_i);

              //Trim off the prov name.
              string _name2 = StringUtil.Substring(_name, 5, _name.Length - 5);

              //Add the name.
              this._names.Add((object)_name2);
              if (!this._ctypes.ContainsKey(_name2)) {
                this._ctypes.SetValue(_name2, _current.GetAttrValue(_name));
              }
            }
          }
        }
      }
      return;
    }
    #endregion

    #region Properties
    //The input record.
    public AttributeItem Record = null;
    #endregion
  }
}

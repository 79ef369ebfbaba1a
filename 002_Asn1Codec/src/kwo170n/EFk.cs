
#pragma warning disable 1591


namespace kwo170n {

  public class EFk : ERE {
    private bool _ifExists = false;
    public bool P() { return this._ifExists; }
    public override void WG(nSg visitor) {}
    /// <summary>
    /// Constructs an empty DROP TABLE parse tree node.
    /// </summary>
    public EFk(njv c) : base(c) {
    }

    /// <summary>
    /// Constructs a DROP TABLE parse tree node.
    /// </summary>
    /// <param name="tokenStream">Stream of parse tokens</param>
    public EFk(EgS tokenStream,
               njv c) : base(c) {
      // skip DROP
      tokenStream.S();
      // skip TABLE
      tokenStream.N("TABLE");
      this.f(tokenStream);
    }
    /// <summary>
    /// Returns a deep clone of this instance.
    /// </summary>
    /// <returns>A deep copy of this instance.</returns>
    public override object nY() {
      object tp  = new EFk((njv)null);
      ((EFk)tp).WM(this);
      return tp as EFk;
    }
    protected override void WM(ERE _target) {
      base.WM(_target);
      EFk _t = (EFk)_target;
      this._ifExists = _t._ifExists;
    }
    private void f(EgS tokenStream) {
      object p;
      object accessorStringArray;
      p = tokenStream.g();
      //Optional IF EXISTS clause
      if("IF" == ((Egd)p).C.ToUpper()) {
        tokenStream.S();
        tokenStream.u("EXISTS");
        this._ifExists = true;
        //By eating up the EXISTS word from the stream the next line will get the table name
        p = tokenStream.g();
      }
      // The check runs after the optional clause, so "DROP TABLE IF EXISTS" with no name still
      // reports a missing table name.
      if ((p as Egd).L()) {
        throw tokenStream.m(Asn1Codec.ErrorFactory2.Format("Expected table name but statement ended prematurely."));
      }

      //Obtain origin-qualified table name, the method return an array of three strings =>
      //Database name, Database Owner and Table name, so we get the Table Name that would be in position [2] of the array
      accessorStringArray = Edd.L(tokenStream, f());
      this.commandObjectName = ((string[])(accessorStringArray))[2];
      this.commandTable=new StatementTable(((string[])(accessorStringArray))[0], //Database name
        ((string[])(accessorStringArray))[1],                 //Database Owner
        this.commandObjectName,                                      //Table Name
        this.commandObjectName);                                     //Alias
    }

  }
}


using System;

#pragma warning disable 1591

namespace kwo170n {
  public class ERu : ERE {
    private Egi.d _definition;
    public bool T() { return _definition.a; }
    
    public CloneableList<ColumnDeclaration> B() { return _definition.h; }
    public void v(CloneableList<ColumnDeclaration> h) { _definition.h = h; }
    public override void WG(nSg visitor) {}
    /// <summary>
    /// Constructs an empty CREATE TABLE parse tree node.
    /// </summary>
    public ERu(njv c) : base(c) {
      // The column list is never null after construction, so callers can add to it without a
      // check.
      _definition.h = new CloneableList<ColumnDeclaration>();
      _definition.a = false;
    }
    
    /// <summary>
    /// Constructs a CREATE TABLE parse tree node.
    /// </summary>
    /// <param name="tokenStream">Stream of parse tokens</param>
    public ERu(EgS tokenStream,
               njv c) : base(c) {
      _definition.h = new CloneableList<ColumnDeclaration>();
      _definition.a = false;
      // skip CREATE
      tokenStream.S();
      // skip TABLE
      tokenStream.N("TABLE");
      // do rest of administration
      this.g(tokenStream);
      Edd.g(tokenStream, _definition.h, this.commandDialect);
    }
    
    
    private void g(EgS tokenStream) {
      object p;
      Array accessorStringArray;
      p = tokenStream.g();
      //Optional IF NOT EXISTS clause
      if("IF" == ((Egd)p).C.ToUpper()) {
        tokenStream.S();
        tokenStream.u("NOT");
        tokenStream.u("EXISTS");
        _definition.a = true;
        p = tokenStream.g();
      }
      if (((Egd)p).L()) {
        // The peeked token is tested for end of statement before the name is read, so a bare
        // "CREATE TABLE" gives this message and not a failure further on.
        throw tokenStream.m(Asn1Codec.ErrorFactory2.Format("Expected table name but statement ended prematurely."));
      }
      //Obtain origin-qualified table name, the method return an array of three strings =>
      //Database name, Database Owner and Table name, so we get the Table Name that would be in position [2] of the array
      accessorStringArray = Edd.L(tokenStream, f());
      // The qualifier array holds the database name, owner and table name in that order, so index
      // 2 is the table name, which also serves as the alias.
      this.commandObjectName=((string[])(accessorStringArray))[2];
      this.commandTable=new StatementTable(((string[])(accessorStringArray))[0], //Database name
        ((string[])(accessorStringArray))[1],                 //Database Owner
        this.commandObjectName,                                      //Table Name               
        this.commandObjectName);                                     //Alias

    }
    /// <summary>
    /// Returns a deep clone of this instance.
    /// </summary>
    /// <returns>A deep copy of this instance.</returns>
    public override object nY() {
      ERE tp = new ERu((njv)null);
      ((ERu)tp).WM(this);
      return ((ERE)tp) as ERu;
    }

    protected override void WM(ERE _target) {
      base.WM(_target);
      ERu _t = (ERu)_target;
      // The column list is deep-copied so that changing the clone does not change the source.
      _definition.h = null == _t._definition.h ? null : (CloneableList<ColumnDeclaration>)_t._definition.h.nY();
      _definition.a = _t._definition.a;
      
    }
  }
}

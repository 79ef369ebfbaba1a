using RHn; using kwo170n;
using System;

#pragma warning disable 1591

namespace kwo170n {

  public class EFn : ERE {
    private aig _params = new aig();
    public EFn(EgS tokenStream,
               njv c) :
      base(c) {
      // skip EXEC

      // get the procedure name
      tokenStream.S();

      // The procedure name has to be read before the parameters, because g() goes on from the
      // token that follows it.
      this.E(tokenStream);

      this.g(tokenStream);
    }

    /// <summary>
    /// Constructs an EXEC statement parse node.
    /// </summary>
    /// <param name="name">Qualified stored procedure name.</param>
    /// <param name="parameters">List of parameter name/value pairs.</param>
    public EFn(StatementTable name,
        CloneableList<ERj> parameters,
        njv c) : base(c) {
      this.commandTable = name;
      this.commandObjectName = name.f();
      this._params.i = parameters;
    }

    private EFn(njv c) : base(c) {
    }

    public override void WG(nSg visitor) {}

    public override CloneableList<ERj> nt() {
      // Without its own parameter list this node falls back to the base list.
      return (this._params.i  != null ? this._params.i  : base.nt()) as CloneableList<ERj>;
    }

    /// <summary>
    /// Returns a deep clone of this instance.
    /// </summary>
    /// <returns>A deep copy of this instance.</returns>
    public override object nY() {
      object tp  = new EFn((njv)null);
      (tp as EFn).WM(this);
      return tp as EFn;
    }

    protected override void WM(ERE _target) {
      base.WM(_target);
      EFn _t = (EFn)_target;
      this._params.i  = null == _t._params.i  ? null : (CloneableList<ERj>)_t._params.i.nY();
    }

    private void E(EgS tokenStream) {
      Array accessorStringArray;
      accessorStringArray = Edd.L(tokenStream, this.commandDialect);
      if (null == ((string[])(accessorStringArray))[2] || 0 == aR.h<string>(((string[])(accessorStringArray))[2], 'Ͻ', 'Θ')) {
        throw tokenStream.m(Asn1Codec.ErrorFactory2.Format("Expected stored procedure name but statement ended prematurely."));
      }
      this.commandObjectName=((string[])(accessorStringArray))[2];
      this.commandTable = new StatementTable(((string[])(accessorStringArray))[0], //Database name
        ((string[])(accessorStringArray))[1],                 //Database Owner
        this.commandObjectName,                                      //Procedure Name
        this.commandObjectName);                                     //Alias
    }

    private void g(EgS tokenStream) {
      object p;
      object name;
      ISqlVisitable param;
      // No parameter list is built when the stream is already finished, so nt() then falls back to
      // the base list.
      if (tokenStream.v()) {
        return;
      }
      //No parameters: skip the closing token
      if (tokenStream.g().L()) {
        tokenStream.S();
        return;
      }
      // The list is created only once at least one parameter is known, so an EXEC without
      // parameters keeps a null list.
      this._params.i = new CloneableList<ERj>();
      while (true) {
        // identifier begins with an '@' character
        name = tokenStream.S().G;

        // should be an equal comparison
        tokenStream.u("=");

        // Each parameter is read as name, then "=", then a value expression; a name that does not
        // start with '@' is not rejected here.
        param = new EFg((string)name, Edd.N(tokenStream, this));
        _params.i.Add((EFg)param);

        // token can be a comma or the end of the list
        p = tokenStream.g();
        if (EwT.t<object, object>(p, ",", 618, 599)) {
          tokenStream.S(); // skip comma
          continue;
        }
        else {
          break;
        }
      }
    }
  }
}

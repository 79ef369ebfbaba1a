
#pragma warning disable 1591

namespace kwo170n {

  public class ERZ : ERE {
    public override void WG(nSg visitor) {
    }
	/// <summary>
	/// gets the where clause
	/// </summary>
	/// <returns></returns>
	public override ERQ nU() {
		return this.T as ERQ;
	}
	/// <summary>
	/// sets the where clause
	/// </summary>
	public override void Wj(ERQ a) {
		this.T = a;
	}
	/// <summary>
	/// appends a where clause with an and operator
	/// </summary>
	public override void Wb(ERQ whereExpression) {
		// With no WHERE clause yet, the new one is used alone; otherwise the two are combined as
		// (old AND new).
		if (this.T == null) {
          this.T = whereExpression;
		} else {
			this.T = new ERB(this.T, BooleanOperator.t, whereExpression);
		}	
	}
    /// <summary>
    /// Constructs an empty DELETE FROM parse tree node.
    /// </summary>
    public ERZ(njv c) : base(c) {
    }

    /// <summary>
    /// Constructs a DELETE parse tree node.
    /// </summary>
    /// <param name="tokenStream">Stream of parse tokens</param>
    public ERZ(EgS tokenStream,
               njv c) : base(c) {

      // skip DELETE
      tokenStream.N("DELETE");
      this.a(tokenStream);


      // see if there is a WHERE EXISTS clause
      int position;
      object p;

      // The position is saved first so the two tokens read ahead can be put back when this is not
      // a WHERE EXISTS clause.
      position = tokenStream.O();
      p = tokenStream.S();
      // The second read happens only when the first token is WHERE, so a plain WHERE has consumed
      // both tokens before the reset.
      if (("WHERE" == ((Egd)p).C.ToUpper()) &&
          ("EXISTS" == ((Egd)tokenStream.S()).C.ToUpper())) {
        // we've got a WHERE EXISTS clause
        dpf = Edd.PP(tokenStream, c);
      } else {
        // reset the position
        tokenStream.v(position);
        this.T = Edd.v(tokenStream, (ERE)this);
        Edd.J(this, tokenStream);
      }
    }
    /// <summary>
    /// Returns a deep clone of this instance.
    /// </summary>
    /// <returns>A deep copy of this instance.</returns>
    public override object nY() {
      ERE tp  = new ERZ((njv)null);
      ((ERZ)tp).WM(this);
      return ((ERE)tp) as ERZ;
    }
    protected override void WM(ERE _target) {
      base.WM(_target);
      ERZ _t = (ERZ)_target;
      // Both the EXISTS subquery and the WHERE clause are deep-copied, so the clone shares neither
      // one with the source.
      dpf = null == _t.dpf ? null : (EFC)_t.dpf.nY();
      this.T = null == _t.T ? null : (ERQ)_t.T.nY();
    }
    private void a(EgS tokenStream) {
      System.Array accessorStringArray;
      // skip FROM
      tokenStream.u("FROM");

      accessorStringArray = Edd.L(tokenStream, this.commandDialect);

      // The emptiness test applies only to the table-name part; the database and owner parts may
      // be empty.
      if (StringTools.jd(((string[])(accessorStringArray))[2])) {
        throw tokenStream.m(Asn1Codec.ErrorFactory2.Format("Expected table name but statement ended prematurely."));
      }
      this.commandObjectName=((string[])(accessorStringArray))[2];
      this.commandTable=new StatementTable(((string[])(accessorStringArray))[0], //Database name
        ((string[])(accessorStringArray))[1],                 //Database Owner
        this.commandObjectName,                                      //Table Name
        this.commandObjectName);                                     //Alias
    }

    public EFC K() {
      return dpf as EFC;
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    internal struct Parts
    {
     internal iu Info;
     internal nnH Handler;
     internal nnQ First;
     internal nnQ Second;
     }
  }
}

namespace MelmeTro.includes {
  sealed partial class statusAccessLogTable_rst {
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    internal struct QueryParts {
      internal EvdeFen.Sql.SqlSelectStatement Statement;
      internal Asn1Codec.TypedList<execmodel.IOperand> Conditions;
      internal Asn1Codec.TypedList<execmodel.IOperand> Ordering;
    }
  }
}

namespace Asn1Codec
{
    /// <summary>
    /// The values of one navigation property (AssociationProperty): from role (s), to role (a),
    /// type (b), partner (X), relationship (V), from and to multiplicity (Y, d), OnDelete action
    /// (M), Nullable (k), ContainsTarget (E) and the referential constraints (L).
    /// </summary>
    internal struct AssociationData
    {
        internal string s;
        internal string X;
        internal string V;
        internal string a;
        internal string b;
        internal int Y;
        internal int M;
        internal int d;
        internal bool k;
        internal bool E;
        internal EntryList L;
    }
}

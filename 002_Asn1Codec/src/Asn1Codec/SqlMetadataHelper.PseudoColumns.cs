namespace Asn1Codec {
    /// <summary>
    /// The PseudoColumns connection option: "table=column,column" pairs.
    /// </summary>
    public partial class SqlMetadataHelper {
        public static char[] SeparatorChars = new char[] { ';' };
        /// <summary>
        /// Keeps entries whose owner matches the given name without regard to case, plus entries
        /// whose owner is "*".
        /// </summary>
        public static TypedList<ChunkWriter> FilterPseudoColumns(string c, string d) {
            object e = ParsePseudoColumns(c);
            object f = new TypedList<ChunkWriter>();
            object z;
            using(var p = ((TypedList<ChunkWriter>)e).GetTypedEnumerator()) { while(p.MoveNext()) { z = p.Current;
            var s = z as ChunkWriter;
            if (StringUtil.EqualsIgnoreCase(d, s.Description) || MelmeTro.unauth_rst.StringsEqual<string, string>(s.Description, "*", 277, 360)) {
                ((TypedList<ChunkWriter>)f).Add(z as ChunkWriter);
            }
            }}
            object ac;
            ac = f as TypedList<ChunkWriter>;
            return ac as TypedList<ChunkWriter>;
        }
        /// <summary>
        /// Input is semicolon-separated "owner=col1,col2" pairs. An empty input gives an empty
        /// list, and a pair without exactly one '=' throws ConnectionStringException.
        /// </summary>
        public static TypedList<ChunkWriter> ParsePseudoColumns(string c) {
            object d = new TypedList<ChunkWriter>();
            object e;
            if (StringUtil.IsNullOrEmpty(c)) {
                e = (TypedList<ChunkWriter>)d;
                return e as TypedList<ChunkWriter>;
            }
            e = StringUtil.SplitTrimmed(c, true, new string(SeparatorChars));
            var f = e as string[];
            int p = 0, z = f.Length;
            while (p < z) {
                var s = f[p];
                var an = ByteConverter.SplitOnSeparator(s, "=");
                if (an.Length != 2) {
                    string ac = "ConnectionStringException";
                    string ad = "Invalid value for Pseudo Columns connection option [{0}]. Expected 'name=value' pairs.";
                    object[] af = new object[] { 
                    c };
                    throw ErrorFactory2.CreateException(ac, ad, af);
                }
                // An owner of "*" returns at once with a single wildcard entry; entries parsed
                // earlier are kept and later pairs are ignored.
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(an[0], "*", 853, 808)) {
                    var aj = new ChunkWriter();
                    aj.Label = "*";
                    aj.Payload = ChunkSource.Wildcard;
                    aj.Description = "*";
                    ((TypedList<ChunkWriter>)d).Add(aj);
                    e = d as TypedList<ChunkWriter>;
                    return e as TypedList<ChunkWriter>;
                }
                var @as = StringUtil.SplitOnChar(an[1], ',');
                var at = @as;
                int av = 0, aw = at.Length;
                while (av < aw) {
                    var ax = at[av];
                    ChunkSource az;
                    // A column "*" is a wildcard and a column containing '-' is an aggregate,
                    // whose label has the dashes removed.
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(ax, "*", 246, 139)) {
                        az = ChunkSource.Wildcard;
                    } else if (DsaSubjectKey.ContainsText<string, string>(ax, "-", 245, 146)) {
                        az = ChunkSource.Aggregate;
                    } else {
                        az = ChunkSource.General;
                    }
                    var bc = new ChunkWriter();
                    bc.Label = ResponseState.FindCharIndex<string>(ax, '-', '\n', '6') > -1 ? ItemCollector2.ReplaceText<string, string, string>(ax, "-", "", 333, 261) : ax;
                    bc.Payload = az;
                    bc.Description = an[0];
                    ((TypedList<ChunkWriter>)d).Add(bc);
                    ++av;
                }
                ++p;
            }
            e = d as TypedList<ChunkWriter>;
            return e as TypedList<ChunkWriter>;
        }
        public static bool HasActivePseudoColumn(TypedList<ChunkWriter> c, string d) {
            object e;
            ChunkWriter f;
            using(var p = c.GetTypedEnumerator()) { while(p.MoveNext()) { e = p.Current;
            f = e as ChunkWriter;
            // Returns true for the first entry whose label matches the name, and also for any
            // entry whose kind is not Aggregate, so a list holding one General or Wildcard entry
            // matches every name.
            if (StringUtil.EqualsIgnoreCase(f.Label, d) || f.Payload != ChunkSource.Aggregate || f.Payload == ChunkSource.Wildcard) {
                return true;
            }
            }}
            return false;
        }
    }
}

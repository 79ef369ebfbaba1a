/*
 * Rewrites a parsed statement so it can run against the cache database. The constructor takes the
 * identifier length limit and the dbi flag from the connection descriptor. buildCachedSchema then
 * maps each cached column and each plain column of the select list to a name that fits the limit
 * and is unique within its table. The Visit overrides put those names into column nodes, shorten
 * table names when table aliasing is on, and replace catalog and schema with the cache database n.
 * Shortened tables are recorded in qualifier.t, which m returns.
 */
namespace kwo170n
{
    /// <summary>
    /// This visitor configures the query so that it will work
    /// ok when executed against the cache database.
    /// 
    /// The visitor will qualify tables, 
    /// modify identifier names to conform to column name limits
    /// </summary>
    internal sealed class nHX : nvg
    {
        /// <summary>
        /// The twelve upper- and lowercase vowel strings, filled by the static constructor;
        /// trimColumnName strips them from names when dbi is false.
        /// </summary>
        private static string[] vowels;

        /// <summary>
        /// When true, columns that carry an alias (nb) are mapped and rewritten by their alias P
        /// instead of their name f.
        /// </summary>
        private bool aliased;

        /// <summary>
        /// Enables table-name shortening in modifyTableName and the recording of shortened tables
        /// in qualifier.t.
        /// </summary>
        private bool aliasedQualifier;

        /// <summary>
        /// qualifier.t maps keys to replacement table nodes, and qualifier.j holds the maximum
        /// identifier length taken from ddc.T.
        /// </summary>
        private nXT.aco qualifier;

        /// <summary>
        /// Build the visitor.
        /// </summary>
        /// <param name="cachedColumns">The columns of the tables held in the cache.</param>
        /// <param name="ddc">Current Cache connection.</param>
        /// <param name="currentDatabase">Cache database name.</param>
        /// <param name="useTableAlias">enforces that all table names are aliased in the commands</param>
        public nHX(nn<string, npw> cachedColumns, ERE c, bool useAliasedColumnNames,
            string currentDatabase, niL ddc, bool useTableAlias)
        {
            qualifier = new nXT.aco();
            var ncash = new nn<string, StatementTable>();
            qualifier.t = ncash;
            l = false;
            this.aliasedQualifier = false;
            // dbi and qualifier.j must be set before buildCachedSchema runs, because
            // trimColumnName reads both of them.
            dbi = ddc.D;
            int tmpMaxIdLength = ddc.T;
            qualifier.j = tmpMaxIdLength;
            aliased = useAliasedColumnNames;
            G = buildCachedSchema(cachedColumns, c);
            n = currentDatabase;
            this.aliasedQualifier = useTableAlias;
        }

        public nn<string, StatementTable> m()
        {
            object o = qualifier.t;
            return o as nn<string, StatementTable>;
        } // getTableAliases

        // Visit table reference nodes.
        protected override StatementTable Visit(StatementTable node)
        {
            string realTableName, value;
            // With table aliasing on, a name that had to be shortened gets one entry in
            // qualifier.t, added only if its key is not there yet, pointing to the short name in
            // database n.
            if (this.aliasedQualifier)
            {
                realTableName = modifyTableName(node.f());
                if (!StringTools.Fb(realTableName, node.f()))
                {
                    value = Http2ConnectionState.T<string>(node.f(), 886, '͑');
                    if (!OrdinalKeyList.b<object, System.Collections.Hashtable>(qualifier.t, value, 1011, '϶'))
                    {
                        qualifier.t.t(value, new StatementTable(null, n, realTableName,
                                                     null, null, null,
                                                     null, null));
                    }
                }
            }
            else
            {
                realTableName = node.f();
            }
            // When column aliases are off, a reference with a catalog, a schema or a shortened
            // name is rebuilt with a null catalog and database n. Its join target and alternate
            // name are visited first, so nested references are rewritten too, and the alias N is
            // kept only when yG holds.
            if (!aliased)
            {
                if (!StringTools.jd(node.y()) || //catalog specified
                    !StringTools.jd(node.v()) || //schema specified 
                    !StringTools.Fb(realTableName, node.f()) //table truncated
                    )
                { // simply return new object without catalog or schema

                    // Need to visit the join node if present.
                    EFL tmpjoin = node.S();
                    if (tmpjoin != null)
                    {
                        var tmppred = Visit(tmpjoin.Q());
                        tmpjoin = new EFL(tmpjoin.T(), tmppred as StatementTable, tmpjoin.w(), tmpjoin.O(), tmpjoin.m());
                    }

                    // Need to visit the alternate name if present.
                    StatementTable tmpalt = node.J();
                    if (tmpalt != null)
                    {
                        tmpalt = Visit(tmpalt);
                    }
                    StatementTable value1;
                    if (node.yG())
                    {
                        value1 = new StatementTable(null, n, realTableName, node.N(),
                                         tmpjoin, tmpalt, node.u(),
                                         node.Q());
                    }
                    else
                    {
                        value1 = new StatementTable(null, n, realTableName, null,
                                         tmpjoin, tmpalt, node.u(),
                                         node.Q());
                    }
                    return value1;
                } // if
            } //if

            // Default behavior.
            return base.Visit(node);
        }

        // Visit column nodes.
        protected override ERj Visit(ERj node)
        {
            string realName;
            // Only EFg nodes that are not Egi are renamed. Other nodes go to the base visitor with
            // l set to true, and while l is true the rewrites below drop the column alias.
            if (node is EFg && !(node is Egi))
            {
                realName = (node.nb() && aliased ? node.P() : node.f());

                // A column without a table qualifier is looked up under the table named by
                // dbg.E().
                string tname = StringTools.Kb(node.D());
                if (StringTools.jd(tname))
                {
                    tname = Http2ConnectionState.T<string>(dbg.E(), 379, 'Ŝ');
                }
                // If the table or the column is missing from G, realName keeps the node's own name
                // or alias.
                if (OrdinalKeyList.b<object, System.Collections.Hashtable>(G, tname, 715, 'ˏ'))
                {
                    nn<string, string> tmpcolumns = G.e(tname);
                    if (OrdinalKeyList.b<object, System.Collections.Hashtable>(tmpcolumns, realName, 640, 'ʄ'))
                    {
                        realName = tmpcolumns.e(realName);
                    }
                } // if

                // In aliased mode the table node no() is kept and the node is rebuilt only when
                // the mapped name differs from its alias. Otherwise the table is shortened through
                // modifyTableName and the column name is replaced.
                if (aliased)
                {
                    if (!StringTools.Fb(node.P(), realName))
                    {
                        if (dbf == nvg.cV.a && !l)
                        {
                            node = new EFg(node.no(), node.f(), realName, node.nq());
                        }
                        else
                        {
                            node = new EFg(node.no(), node.f(), node.nq());
                        }
                    }
                } // if
                else
                {
                    StatementTable q = modifyTableName(node.no());
                    if (dbf == nvg.cV.a && !l)
                    {
                        node = new EFg(q, realName, node.P(), node.nq());
                    }
                    else
                    {
                        node = new EFg(q, realName, node.nq());
                    }
                }
            }
            else
            {
                l = true;
                node = base.Visit(node);
                l = false;
            }

            return node;
        }

        // Build cached schema structure.
        private nn<string, nn<string, string>> buildCachedSchema(nn<string, npw> cachedModClmns, ERE c)
        {
            // schema maps each table to a map from original column name to its trimmed name. ht
            // keeps, per table, the trimmed names already taken, so uniqueness is enforced within
            // one table only. Cached columns are added first, so on a collision it is the
            // select-list name that gets changed.
            var schema = new nn<string, nn<string, string>>();
            var ht = new nn<string, ng<string>>();

            //
            // Populate from cached column list.
            //
            if ((cachedModClmns != null) && (cachedModClmns.K() > 0))
            {
                // The keys of cachedModClmns are enumerated through an a cursor, and each key's
                // npw supplies the cached columns in order.
                var icmcE = cachedModClmns.c() as a;
                while (icmcE.l())
                {
                    string de = (string)icmcE.A();
                    var mc = cachedModClmns.e(de) as npw;
                    var cache = new ng<string>();
                    var locNameSet = new nn<string, string>();
                    schema.t(de, locNameSet);
                    ht.t(de, cache);
                    for (int i = 0; i < mc.y(); i++)
                    {
                        var column = (ColumnDescription)mc.L(i);
                        var insensName = trimColumnName(cache, column.P(), qualifier.j, dbi);
                        cache.Add(insensName);
                        locNameSet.t(column.P(), insensName);
                    }
                }
            } // add from cache.

            var cols = (CloneableList<ERj>)c.nt();

            //
            // Populate from Select list.
            //
            for (int i = 0; i < cols.v(); i++)
            {
                var node = cols.u(i);
                if (node is EFg && !(node is Egi))
                {
                    var tNameValue = node.D();

                    //if there was no table name specified we'll use the command's default.

                    string tName;
                    if (StringTools.jd(tNameValue))
                    {
                        tName = Http2ConnectionState.T<string>(c.E(), 332, 'ū');
                    }
                    else
                    {
                        tName = Http2ConnectionState.T<string>(tNameValue, 468, 'ǳ');
                    }

                    ng<string> tSet;
                    nn<string, string> nameSet;
                    if (OrdinalKeyList.b<object, System.Collections.Hashtable>(ht, tName, 1021, 'Ϲ'))
                    {
                        // ht and schema receive keys together, so a table found in ht
                        // is also present in schema.
                        tSet = ht.e(tName);
                        nameSet = schema.e(tName);
                    }
                    else
                    {
                        // A table seen for the first time gets a fresh taken-names list and
                        // name map.
                        tSet = new ng<string>();
                        ht.t(tName, tSet);
                        nameSet = new nn<string, string>();
                        schema.t(tName, nameSet);
                    }
                    // Aliased columns are always given a new trimmed name under their alias,
                    // without checking nameSet first.
                    if (node.nb() && aliased)
                    {
                        var insensName = trimColumnName(tSet, node.P(), qualifier.j, dbi);
                        tSet.Add(insensName);
                        nameSet.t(node.P(), insensName);
                        continue;
                    }

                    // A select-list column that already has a mapping, for example from the cache,
                    // keeps it and takes no new name.
                    if (!OrdinalKeyList.b<object, System.Collections.Hashtable>(nameSet, node.f(), 922, 'Ο'))
                    {
                        var insensName = trimColumnName(tSet, node.f(), qualifier.j, dbi);
                        tSet.Add(insensName);
                        nameSet.t(node.f(), insensName);
                    }
                }
            } // for.
            return schema;
        }

        /// <summary>
        /// Shortening happens only when table aliasing is on, j is positive and the name is at
        /// least j characters long, so a name of exactly j characters is also processed.
        /// </summary>
        private string modifyTableName(string name)
        {
            string tableName = name;
            if (aliasedQualifier)
            {
                if (qualifier.j > 0)
                {
                    if (aR.h<string>(tableName, 'Ŵ', 'đ') >= qualifier.j)
                    {
                        // With an underscore after the first character, lastPart is kept whole and
                        // firstPart is cut to make room for it. If lastPart alone is longer than
                        // j, the joined result is then cut to j.
                        if (CharIndexOfProxy.o<string>(name, '_', 990, 1003) > 0)
                        {
                            string firstPart = Ek.M(name, 0, CharIndexOfProxy.o<string>(name, '_', 349, 360));
                            string lastPart = Ek.n(name, CharIndexOfProxy.o<string>(name, '_', 561, 516));
                            tableName = TwoPartConcatProxy.B<string, string>(Ek.M(firstPart, 0, System.Math.Max(0, qualifier.j - aR.h<string>(lastPart, 'ț', 'ɾ'))), lastPart, 'ă', 275);
                            if (tableName.Length > qualifier.j)
                                tableName = Ek.M(tableName, 0, qualifier.j);
                        }
                        else
                        {
                            tableName = Ek.M(name, 0, qualifier.j);
                        }
                    }
                } // if
            }

            return tableName;
        } // modifyTableName

        // Trim names to max length.
        private StatementTable modifyTableName(StatementTable tableRefNode)
        {
            StatementTable value = tableRefNode;
            // A null node, or a name that needs no shortening, is returned as the same instance.
            // Otherwise a new node carries the short name, with the alias N kept only when yG
            // holds.
            if (tableRefNode != null)
            {
                string realTableName = modifyTableName(tableRefNode.f());

                if (!StringTools.Fb(realTableName, tableRefNode.f()))
                {
                    if (tableRefNode.yG()) //alias
                    {
                        value = new StatementTable
                        (
                                tableRefNode.y(), tableRefNode.v(), realTableName, tableRefNode.N(),
                                tableRefNode.S(), tableRefNode.J(), tableRefNode.u(),
                                tableRefNode.Q()
                        );
                    } // if
                    else
                    {
                        value = new StatementTable
                        (
                                tableRefNode.y(), tableRefNode.v(), realTableName, null,
                                tableRefNode.S(), tableRefNode.J(), tableRefNode.u(),
                                tableRefNode.Q()
                        );
                    } // else
                } //if just truncate the table name.
            } //if
            return value;
        } // modifyTableName

        /// <summary>
        /// Shortens a column name to the maximum identifier length and makes it unique among the
        /// given names by cutting it further and appending a number.
        /// </summary>
        private static string trimColumnName(ng<string> names, string columnName, int maxLength, bool keepVowels)
        {
            string clmnName = columnName;

            // When keepVowels is false, each entry of vowels is passed to jO.G with an empty
            // replacement before the length check.
            if (!keepVowels)
            {
                for (int i = 0; i < vowels.Length; ++i)
                {
                    clmnName = jO.G<string, string, string>(clmnName, vowels[i], "", 318, 'ġ');
                } // for
            } // if
            // A maxLength of -1 means no limit. Otherwise the name is cut to maxLength - 1
            // characters, so a limit of 30 leaves 29.
            if (maxLength != -1 && aR.h<string>(clmnName, 'ɨ', 'ȍ') > maxLength - 1)
            {
                clmnName = Ek.M(clmnName, 0, maxLength - 1);
            } // if

            // Each collision cuts one more character and then tries the suffixes 0, 1, ... while
            // the suffix still fits under the limit.
            int limit = maxLength == -1 ? int.MaxValue : maxLength;
            int ndx = clmnName.Length;
            while (containsName(names, clmnName))
            {
                // Once every prefix length has been used up without a free name, the column cannot
                // be shortened and a ua error is raised.
                if (ndx <= 0)
                {
                    string message = "CacheSqlModified";
                    string location = "The '{0}' column name could not be trimmed" +
                            " with max column size.";
                    throw new ua(message, StringTools.RO(location, new string[] { columnName }));
                }
                --ndx;
                clmnName = Ek.M(clmnName, 0, ndx);
                // If no suffix is free, clmnName stays as the bare shortened prefix, and the while
                // condition accepts it when that prefix itself is not taken.
                for (int i = 0; (limit - 1) - ndx >= aR.h<string>(ConcatProxy.K<object, object>(i, "", 'Œ', 'ĭ'), '˥', 'ʀ'); ++i)
                {
                    if (!containsName(names, ConcatProxy.K<object, object>(clmnName, i, 'É', '¶')))
                    {
                        clmnName = ConcatProxy.K<object, object>(clmnName, i, '²', 'Í');
                        break;
                    } // if
                } // for
            } // while

            return clmnName;
        } // insensName

        /// <summary>
        /// Linear scan that compares with StringTools.Fb against each entry; an empty list never
        /// matches.
        /// </summary>
        private static bool containsName(ng<string> names, string name)
        {
            for (int i = 0; i < names.h(); ++i)
            {
                if (StringTools.Fb(name, names.Get(i)))
                {
                    return true;
                } // if
            } // for
            return false;
        }


        /// <summary>
        /// The static constructor fills vowels before any instance can reach trimColumnName.
        /// </summary>
        static nHX()
        {
            string[] t = new string[12];
            t[0] = "a";
            t[1] = "e";
            t[2] = "i";
            t[3] = "o";
            t[4] = "u";
            t[5] = "y";
            t[6] = "A";
            t[7] = "E";
            t[8] = "I";
            t[9] = "O";
            t[10] = "U";
            t[11] = "Y";
            vowels = t;
        }
    } // nHX
}

/*
 * Caches metadata for one schema in three independent sections: primary tables, secondary tables
 * and procedures. Each has its own timestamp, status, entry map keyed by normalized name, and map
 * of requested names that found no entry. Store calls stamp the section with Clock.F, store each
 * entry, and record an asked-for name as missing when HasKey finds no entry for it. Find calls
 * return null when the section is expired or cannot answer, an empty list for a known-missing
 * name, and otherwise the matching entries. The Set...State calls set status 3 for a null name and
 * 2 otherwise, and ExpireCaches returns expired sections to status 1.
 */
using System;
using EvdeFen.Sql;
using System.Collections;
 

namespace Asn1Codec {
    internal sealed class SchemaCache : CacheItem {
        private SchemaInfo schemaInfo;
        private int secondaryStatus, proceduresStatus;
        private long secondaryLastSeen, proceduresLastSeen;
        private TypedHashtable<string, string> missingPrimaryTables, missingProcedures;

        public TypedHashtable<string, TableInfo> PrimaryTables, SecondaryTables;
        public TypedHashtable<string, SpInfo> Procedures;

        private ProxyIDataAccess.ProxyMetadata proxyMetadata;

        /// <summary>
        /// The cache name is the normalized schema name, or the connection's schema name when the
        /// schema has none; all three sections start at status 1 with a timestamp of 0.
        /// </summary>
        public SchemaCache(SchemaInfo schema, IDataConnection connection) : base(connection) {
            this.lastSeen = 0;
            this.secondaryLastSeen = 0;
            this.proceduresLastSeen = 0;

            this.schemaInfo = schema;
            if (schema.GetSchemaName() == null) {
                this.tableName = MelmeTro.unauth_rst.NormalizeName<string>(this.connection.GetSchemaName(), 1016, 942);
            } else {
                this.tableName = MelmeTro.unauth_rst.NormalizeName<string>(schema.GetSchemaName(), 152, 206);
            }

            this.status = 1;
            this.secondaryStatus = 1;
            this.proceduresStatus = 1;

            this.PrimaryTables = new TypedHashtable<string, TableInfo>();
            this.SecondaryTables = new TypedHashtable<string, TableInfo>();
            this.Procedures = new TypedHashtable<string, SpInfo>();

            this.missingPrimaryTables = new TypedHashtable<string, string>();
            proxyMetadata.S = new TypedHashtable<string, string>();
            this.missingProcedures = new TypedHashtable<string, string>();
        }

        /// <summary>
        /// Each section is checked against its own timestamp. An expired one returns to status 1
        /// and loses its entries and missing names, and because its timestamp is not renewed, its
        /// Find calls keep giving null until it is stored again.
        /// </summary>
        public void ExpireCaches(int maxAge) {
            if (this.IsExpired(this.lastSeen, maxAge)) {
                this.status = 1;

                ConnectionObserver.ResetTable<Hashtable>(
                        this.PrimaryTables, 604, 512);
                this.missingPrimaryTables.Clear();

                this.status = 1;
            }

            if (this.IsExpired(this.secondaryLastSeen, maxAge)) {
                this.secondaryStatus = 1;

                ConnectionObserver.ResetTable<Hashtable>(
                        this.SecondaryTables, 740, 696);
                this.proxyMetadata.S.Clear();

                this.secondaryStatus = 1;
            }

            if (this.IsExpired(this.proceduresLastSeen, maxAge)) {
                this.proceduresStatus = 1;

                ConnectionObserver.ResetTable<Hashtable>(
                        this.Procedures, 747, 695);
                this.missingProcedures.Clear();

                this.proceduresStatus = 1;
            }
        }

        public SchemaInfo GetSchemaInfo() {
            return this.schemaInfo;
        }

        public void SetPrimaryTablesState(String name) {
            // A null name marks a whole-list load (3), which lets FindPrimaryTables answer
            // null-name and not-found queries from the cache; any single name gives 2.
            this.status = name == null ? 3 : 2;
        }

        public void StorePrimaryTables(string name, TableInfo[] tables) {
            // The timestamp is taken before anything is stored, so even an empty tables array
            // makes the section fresh again.
            this.lastSeen = Clock.F();

            for (int i = 0; i < tables.Length; i++) {
                string key = MelmeTro.unauth_rst.NormalizeName<string>(tables[i].GetTableName(), 613, 563);

                if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(
                            this.PrimaryTables, key, 210, 237)) {
                    this.PrimaryTables.RemoveAndReturn(key);
                    this.PrimaryTables.Put(key, tables[i]);
                } else {
                    this.PrimaryTables.Put(key, tables[i]);
                }
            }

            if (name != null) {
                // A requested name with no stored table is remembered as missing under its
                // normalized form, with the name as given kept as the value.
                if (!MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.PrimaryTables, 
                            MelmeTro.unauth_rst.NormalizeName<string>(name, 4, 82), 200, 247)) {
                    this.missingPrimaryTables.Put(MelmeTro.unauth_rst.NormalizeName<string>(name, 614, 560), name);
                } else {
                    this.missingPrimaryTables.RemoveAndReturn(name.ToUpper());
                }
            }
        }

        public TypedList<TableInfo> FindPrimaryTables(string name, int maxAge) {
            // A name in the missing map gives an empty list and a stored name gives a one-entry
            // list. An unknown name gives an empty list only after a whole-list load (status 3),
            // and null otherwise, which leaves the caller to load it.
            if (!this.IsExpired(this.lastSeen, maxAge)) {
                if(name == null) {
                    // With a null name, entries are returned only after a whole-list load; a
                    // section loaded name by name, or not yet loaded, returns null.
                    if (this.status == 3) {
                        object keys = this.PrimaryTables.GetKeyList();
                        TypedList<EvdeFen.Sql.TableInfo> result = new TypedList<EvdeFen.Sql.TableInfo>();

                        while (((ArrayListEnumerator)keys).HasNext()) {
                            string key = (string)(keys as ArrayListEnumerator).Next();
            
                            result.Add(
                                    this.PrimaryTables.Get2(key));
                        }
                        return result;
                    }
                } else {
                    name = MelmeTro.unauth_rst.NormalizeName<string>(name, 775, 849);
                    if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, 
                                object>(this.missingPrimaryTables, name, 238, 209)) {
                        return new TypedList<EvdeFen.Sql.TableInfo>();
                    } else {
                        if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, 
                                    object>(this.PrimaryTables, name, 952, 903)) {
                            var temp = new TypedList<TableInfo>();
                            temp.Add(this.PrimaryTables.Get2(name));
                            return temp;
                        } else if(this.status == 3) {
                            return new TypedList<EvdeFen.Sql.TableInfo>();
                        }
                    }
                }
            }

            return null;
        }

        public void SetSecondaryTablesState(string name) {
            this.secondaryStatus = name == null ? 3 : 2;
        }

        /// <summary>
        /// Works like StorePrimaryTables against SecondaryTables and secondaryLastSeen, except that
        /// names with no secondary entry go into proxyMetadata.S, which ExpireCaches clears
        /// together with SecondaryTables.
        /// </summary>
        public void StoreSecondaryTables(string name, TableInfo[] tables) {
            this.secondaryLastSeen = Clock.F();

            for (int i = 0; i < tables.Length; i++) {
                string key = MelmeTro.unauth_rst.NormalizeName<string>(tables[i].GetTableName(), 421, 499);

                if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(
                            this.SecondaryTables, key, 687, 656)) {
                    this.SecondaryTables.RemoveAndReturn(key);
                    this.SecondaryTables.Put(key, tables[i]);
                } else {
                    this.SecondaryTables.Put(key, tables[i]);
                }
            }

            if (name != null) {
                if (!MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.SecondaryTables, 
                            MelmeTro.unauth_rst.NormalizeName<string>(name, 660, 706), 854, 873)) {
                    this.proxyMetadata.S.Put(MelmeTro.unauth_rst.NormalizeName<string>(name, 49, 103), name);
                } else {
                    this.proxyMetadata.S.RemoveAndReturn(name.ToUpper());
                }
            }
        }

        /// <summary>
        /// Follows the same decision order as FindPrimaryTables, driven by secondaryLastSeen,
        /// secondaryStatus and the missing names in proxyMetadata.S.
        /// </summary>
        public TypedList<TableInfo> FindSecondaryTables(string name, int maxAge) {
            if (!this.IsExpired(this.secondaryLastSeen, maxAge)) {
                if (name == null) {
                    if (this.secondaryStatus == 3) {
                        object keys = this.SecondaryTables.GetKeyList();
                        TypedList<TableInfo> result = new TypedList<TableInfo>();

                        while ((keys as ArrayListEnumerator).HasNext()) {
                            string key = (string)((ArrayListEnumerator)keys).Next();
            
                            result.Add
                                (this.SecondaryTables.Get2(key));
                        }
                        return result;
                    }
                } else {
                    name = MelmeTro.unauth_rst.NormalizeName<string>(name, 276, 322);
                    if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(proxyMetadata.S, 
                                name, 670, 673)) {
                        return new TypedList<TableInfo>();
                    } else {
                        if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, 
                                    object>(this.SecondaryTables, name, 110, 81)) {
                            TypedList<TableInfo> result = new TypedList<TableInfo>();
                            result.Add(this.SecondaryTables.Get2(name));
                            return result;
                        } else if(this.secondaryStatus == 3) {
                            return new TypedList<TableInfo>();
                        }
                    }
                }
            }

            return null;
        }

        public void SetProceduresState(string name) {
            this.proceduresStatus = name == null ? 3 : 2;
        }

        public void StoreProcedures(string name, SpInfo[] procedures) {
            // Procedures are keyed by their normalized procedure name; as with tables, an empty
            // array still refreshes the timestamp.
            this.proceduresLastSeen = Clock.F();

            for (int i = 0; i < procedures.Length; i++) {
                string key = MelmeTro.unauth_rst.NormalizeName<string>(procedures[i].GetProcedureName(), 78, 24);

                if(MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(
                            this.Procedures, key, 723, 748)) {
                    this.Procedures.RemoveAndReturn(key);
                    this.Procedures.Put(key, procedures[i]);
                } else {
                    this.Procedures.Put(key, procedures[i]);
                }
            }

            if (name != null) {
                if (!MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, 
                            object>(this.Procedures, MelmeTro.unauth_rst.NormalizeName<string>(
                                name, 872, 830), 403, 428)) {
                    // A requested procedure that HasKey does not find among the stored ones is
                    // remembered as missing, so FindProcedures answers it with an empty list until
                    // the section expires.
                    this.missingProcedures.Put(MelmeTro.unauth_rst.NormalizeName<string>(name, 830, 872), name);
                } else {
                    this.missingProcedures.RemoveAndReturn(name.ToUpper());
                }
            }
        }

        /// <summary>
        /// Returns null once maxAge has passed since the last StoreProcedures, so stale entries are
        /// never returned even before ExpireCaches clears them.
        /// </summary>
        public TypedList<SpInfo> FindProcedures(string name, int maxAge) {
            if (!this.IsExpired(this.proceduresLastSeen, maxAge)) {
                if (name == null) {
                    if (this.proceduresStatus == 3) {
                        object keys = this.Procedures.GetKeyList();
                        TypedList<SpInfo> result = new TypedList<SpInfo>();

                        while (((ArrayListEnumerator)keys).HasNext()) {
                            string key = (string)(keys as ArrayListEnumerator).Next();
            
                            result.Add(
                                (this.Procedures.Get2(key)) as SpInfo);
                        }
                        return result;
                    }
                } else {
                    name = MelmeTro.unauth_rst.NormalizeName<string>(name, 767, 681);
                    if(MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(
                                    this.missingProcedures, name, 680, 663)) {
                        return new TypedList<SpInfo>();
                    } else {
                        if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, 
                                    object>(this.Procedures, name, 355, 348)) {
                            TypedList<SpInfo> result = new TypedList<SpInfo>();
                            result.Add(this.Procedures.Get2(name));
                            return result;
                        } else if(this.proceduresStatus == 3) {
                            return new TypedList<SpInfo>();
                        }
                    }
                }
            }
            
            return null;
        }

        /// <summary>
        /// A negative timestamp never expires. Otherwise the Clock.F difference is compared with
        /// maxAge * 1000: for example, maxAge 5 gives a limit of 5000, so an elapsed 5000 is still
        /// fresh and 5001 is expired.
        /// </summary>
        private bool IsExpired(long since, int maxAge) {
            bool ret;

            if (since >= 0) {
                long elapsed = Clock.F() - since;

                // A section that was never stored keeps a timestamp of 0, so it counts as expired
                // as soon as Clock.F() exceeds maxAge * 1000.
                ret = elapsed > maxAge * 1000;
            } else {
                ret = false;
            }
            return ret;
        }
    }
}

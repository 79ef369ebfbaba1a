/*
 * Collects a destination table, a source table, an ordered list of distinct columns, queued nwR
 * actions and a counter. K renders these as one set-based statement whose verb is chosen by the
 * type given at construction.
 */
namespace kwo170n
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;

    internal class nwE
    {
        /// <summary>
        /// These constants match the type values K tests: 1 INSERT, 2 UPDATE, 3 DELETE, 4 UPSERT.
        /// </summary>
        public const int W = 1;
        public const int dgx = 2;
        public const int k = 3;
        public const int y = 4;
        private string destTable;
        private string srcTable;
        /// <summary>
        /// Predicates holds keys built by ResultColumn.F to drop repeated columns, while columns
        /// keeps the order in which B added them.
        /// </summary>
        private nn<string, string> Predicates;
        private ng<string> columns;
        private int count;
        private ng<nwR> actions;
        private int type;

        public nwE(string _destTable, string _srcTable, int _type)
        {
            this.Predicates = new nn<string, string>();
            this.columns = new ng<string>();
            this.count = 0;
            this.actions = new ng<nwR>();
            this.destTable = _destTable;
            this.srcTable = _srcTable;
            this.type = _type;
        }

        public void S(nwR parameters)
        {
            this.actions.Add(parameters);
        }

        /// <summary>
        /// w returns the source table passed through ResultColumn.F; T returns it unchanged.
        /// </summary>
        public string w()
        {
            string obj = this.srcTable;
            return ResultColumn.F<string>(obj, 290, 'ğ') as string;
        }

        public string P()
        {
            string obj = this.destTable;
            return obj;
        }

        public string T()
        {
            string obj = this.srcTable;
            return obj;
        }

        public int C()
        {
            int num = this.type;
            return num;
        }

        /// <summary>
        /// B skips a column whose key passes the OrdinalKeyList.b check, so Predicates and columns
        /// grow together.
        /// </summary>
        public void B(string col)
        {
            string id = ResultColumn.F<string>(col, 864, '͝') as string;
            if (!OrdinalKeyList.b<object, System.Collections.Hashtable>(this.Predicates, id, 358, 'Ţ'))
            {
                this.Predicates.t(id, col);
                this.columns.Add(col);
            }
        }

        /// <summary>
        /// D raises the counter by one each call, and L reads it; nothing else here changes it.
        /// </summary>
        public void D()
        {
            nwE num = this;
            int num2 = num.count + 1;
            num.count = num2;
        }

        public int L()
        {
            int num = this.count;
            return num;
        }

        /// <summary>
        /// For columns a and b, destination T, source S and type 1, the pieces chain as "INSERT
        /// INTO ", T, " (", "[a], [b]", ") SELECT ", "[a], [b]", " FROM ", S.
        /// </summary>
        public string K()
        {
            EF columnList = new EF();
            for (int i = 0; i < this.columns.h(); i++)
            {
                if (columnList.x > 0)
                {
                    columnList.l(", ");
                }
                columnList.l("[").l(this.columns.Get(i)).l("]");
            }

            string statement;
            if (this.type == 1)
            {
                EF exp = new EF();
                exp.l("INSERT INTO ").l(this.destTable).l(" (").l(nXk.Y<object>(columnList, 444, 'Ǳ')).l(") ");
                exp.l("SELECT ").l(nXk.Y<object>(columnList, 673, 'ˬ')).l(" FROM ").l(this.srcTable);
                statement = nXk.Y<object>(exp, 585, 'Ȅ');
            }
            else if (this.type == 2)
            {
                EF exp = new EF();
                exp.l("UPDATE ").l(this.destTable).l(" (").l(nXk.Y<object>(columnList, 505, 'ƴ')).l(") ");
                exp.l("SELECT ").l(nXk.Y<object>(columnList, 432, 'ǽ')).l(" FROM ").l(this.srcTable);
                statement = nXk.Y<object>(exp, 863, '̒');
            }
            else if (this.type == 3)
            {
                EF exp = new EF();
                // Type 3 puts the column list in a WHERE EXISTS subquery over the source table
                // instead of listing target columns.
                exp.l("DELETE FROM ").l(this.destTable).l(" ");
                exp.l("WHERE EXISTS (SELECT ").l(nXk.Y<object>(columnList, 15, 'B')).l(" FROM ").l(this.srcTable).l(")");
                statement = nXk.Y<object>(exp, 187, 'ö');
            }
            else if (this.type == 4)
            {
                EF exp = new EF();
                exp.l("UPSERT INTO ").l(this.destTable).l(" (").l(nXk.Y<object>(columnList, 564, 'ɹ')).l(") ");
                exp.l("SELECT ").l(nXk.Y<object>(columnList, 48, '}')).l(" FROM ").l(this.srcTable);
                statement = exp.ToString();
            }
            else
            {
                // Any type outside 1 to 4 throws, naming the destination table.
                throw new System.Exception(ProviderMessages.f("Invalid query [{0}].", new object[] { this.destTable }));
            }
            return statement;
        }


        /// <summary>
        /// Returns the queued actions as an array in the order S added them.
        /// </summary>
        public nwR[] r()
        {
            return this.actions.p(typeof(nwR)) as nwR[];
        }
    }
}

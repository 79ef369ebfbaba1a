using System;
namespace kwo170n
{
    /// <summary>
    /// Base class for schema configuration helpers.
    /// </summary>
    abstract class ETj
    {

        /// <summary>
        /// A reference to a data access object.
        /// </summary>
        protected internal dbops.RealDbDataAccess j;
        /// <summary>
        /// A reference to a logger object to use to log messages in.
        /// </summary>
        protected internal IProviderLog R;
        /// <summary>
        /// Signals what operations are to be executed.
        /// </summary>
        protected internal int x;
        /// <summary>
        /// Clean up operation to execute on the given object - schema schema_input.
        /// </summary>
        public abstract void nA(StatementTable schema_input);
        /// <summary>
        /// Restore the backup table.
        /// </summary>
        public abstract void nl(StatementTable schema_input);

        /// <summary>
        /// Creates a new instance of the this object.
        /// </summary>
        /// <param name="database_connection"></param>
        /// <param name="log"></param>
        public ETj(dbops.RealDbDataAccess database_connection, IProviderLog log)
        {
            // Only table alter operations are allowed at first; backup cleanup stays off until the
            // B bit is added to x.
            this.j = database_connection;
            this.R = log;
            this.x = T;
        }
        /// <summary>
        /// Cleanup the database backup tables.
        /// </summary>
        /// <param name="schema_input"></param>
        public void v(StatementTable schema_input)
        {
            // Backup cleanup runs only when the B bit is set in x, so with only T set this returns
            // without touching the database.
            if(!P(B))
            {
                return;
            }
            // The backup table keeps the database and schema parts of the input and differs only
            // in its table name.
            StatementTable id=w(schema_input);
            try
            {
                ETa.K(this.j,id as StatementTable);
                // After a successful drop only alter operations stay allowed, so a second call
                // does nothing until the B bit is set again.
                this.x=T;
            }
            catch(Exception e)
            {
                // A failed drop is only logged, never rethrown, and x keeps its B bit, so a later
                // call tries the drop again.
                if(this.R!=null)
                {
                    this.R.q(2,"","Unable to drop the backup table of '{0}'. Error: {1}",new string[] 
{
                        schema_input.L(),StringTools.FK(e)
});
                }
            }
        }
        /// <summary>
        /// Whether this operation is allowed.
        /// </summary>
        /// <param name="operation"></param>
        /// <returns></returns>
        public bool P(int operation)
        {
            // Operations are bit flags, so a value holding several bits passes if any one of them
            // is allowed; zero never passes.
            bool result=(operation&this.x)>0;
            return result;
        }
        /// <summary>
        /// Gets the backup table for the given schema.
        /// </summary>
        /// <param name="schema_input"></param>
        /// <returns></returns>
        protected internal static StatementTable w(StatementTable schema_input)
        {
            ICopyable result=new StatementTable(schema_input.y(),schema_input.v(),TwoPartConcatProxy.B<string, string>(schema_input.f(),"(evdefen_backup_table)",'Ƭ',444));
            return result as StatementTable;
        }
        /// <summary>
        /// The table alter operations accepted.
        /// </summary>
        public static readonly int T = 1;
        /// <summary>
        /// The backup table operations accepted.
        /// </summary>
        public static readonly int B = 2;
    }

    /// <summary>
    /// Represents a static helper class used to execute schema related tasks.
    /// </summary>
    sealed class ETa
    {

        /// <summary>
        /// Performs a string comparison between two strings handling case insensitivity.
        /// If both are null they will match.
        /// </summary>
        /// <param name="input_firstitem"></param>
        /// <param name="input_seconditem"></param>
        /// <param name="local_casesensitive"></param>
        /// <returns></returns>
        public static bool f(string input_firstitem, string input_seconditem, bool local_casesensitive)
        {
            bool result;
            if(local_casesensitive)
            {
                // In the case-sensitive path a null first string matches only a null second
                // string.
                result=(input_firstitem==null?input_seconditem==null:StringEqualsProxy.Q<string, string>(input_firstitem,input_seconditem,853,879));
            }
            else
            {
                result=StringTools.Fb(input_firstitem,input_seconditem);
            }
            return result;
        }
        /// <summary>
        /// Finds the index of the column with the required name.
        /// </summary>
        /// <param name="schema_columns"></param>
        /// <param name="name"></param>
        /// <param name="casesensitive"></param>
        /// <returns></returns>
        public static int P(ColumnDescription[] schema_columns, string name, bool casesensitive)
        {
            // Counts columns until a match; if the loop runs to the end the count equals the array
            // length and means not found.
            int result=0;
            foreach(object tmp_column in schema_columns)
            {
                if(f(name,( tmp_column as ColumnDescription).P(),casesensitive))
                {
                    break;
                }
                result++;
            }
            // Returns -1 when nothing matches, including for an empty column array.
            if(result==schema_columns.Length)
            {
                result=-1;
            }
            return result;
        }
        /// <summary>
        /// Drops the given schema.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="input_table"></param>
        public static void K(dbops.RealDbDataAccess db, StatementTable input_table) 
        {
            object datasource_command=new EF();
            ((datasource_command as EF)).l("DROP TABLE ").l(input_table.J('[',']'));
            object transformation_input = new ESa(EFX.m(nXk.Y<object>(datasource_command as EF,332,'ā')),1);
            object result=null;
            try 
            {
                // The command runs with a single query object and no parameters; any result it
                // hands back is closed below.
                result=db.ExecuteQuery(transformation_input as ESa,new StatementParameterList(),0);
            }
            finally 
            {
                // Closing runs even when the drop fails, and a failure while closing is swallowed
                // so it cannot hide the drop error.
                if(result is IResultCursor)
                {
                    try 
                    {
                        (result as IResultCursor).Close();
                    }
                    catch(Exception) 
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Restores data from the backup table to the given output table.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="schema_input"></param>
        /// <param name="local_schemaname"></param>
        public static void D(dbops.RealDbDataAccess db, StatementTable schema_input, StatementTable local_schemaname) 
        {
            // Only the new table's name part goes inside brackets, because RENAME TO takes a bare
            // table name.
            object datasource_command="ALTER TABLE "+schema_input.J('[',']')+" RENAME TO ["+local_schemaname.f()+"]";
            object transformation_input=new ESa(EFX.m(datasource_command as String),1);
            object result=null;
            try 
            {
                result=db.ExecuteQuery(transformation_input as ESa,new StatementParameterList(),0);
            }
            finally 
            {
                // Unlike the other helpers, an error while closing here is not swallowed.
                if(result is IResultCursor)
                {
                    ((IResultCursor)result).Close();
                }
            }
        }
        /// <summary>
        /// Removes every row with DELETE FROM and keeps the table and its columns.
        /// </summary>
        public static void m(dbops.RealDbDataAccess db, StatementTable schema_input) 
        {
            object command="DELETE FROM "+schema_input.J('[',']');
            object transformation_input=new ESa(EFX.m(command as String),1);
            object result=null;
            try 
            {
                result=db.ExecuteQuery(transformation_input as ESa,new StatementParameterList(),0);
            }
            finally 
            {
                if(result is IResultCursor)
                {
                    try 
                    {
                        ((IResultCursor)result).Close();
                    }
                    catch(Exception) 
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Copies every row from schema_input into local_schemaname with SELECT *, so both tables
        /// must have the same column order and count.
        /// </summary>
        public static void E(dbops.RealDbDataAccess db, StatementTable schema_input, StatementTable local_schemaname) 
        {
            object command="INSERT INTO "+local_schemaname.J('[',']')+" SELECT * FROM "+schema_input.J('[',']');
            object transformation_input = new ESa(EFX.m(command as String),1);
            object result=null;
            try 
            {
                result=db.ExecuteQuery(transformation_input as ESa,new StatementParameterList(),0);
            }
            finally 
            {
                if(result is IResultCursor)
                {
                    try 
                    {
                        ((IResultCursor)result).Close();
                    }
                    catch(Exception) 
                    {
                    }
                }
            }
        }
    }

    /// <summary>
    /// Represents a database table join.
    /// </summary>
    sealed class ETQ
    {
        /// <summary>
        /// The first table to join.
        /// </summary>
        public readonly string f;

        /// <summary>
        /// The second table to join.
        /// </summary>
        public readonly string l;

        /// <summary>
        /// Creates a join between two tables.
        /// </summary>
        /// <param name="fname"></param>
        /// <param name="name"></param>
        public ETQ(string fname, string name) 
        {
            this.f=fname;
            this.l=name;
        }
    }

    /// <summary>
    /// Default config helper for the EvdeFen virtual drivers.
    /// </summary>
    sealed class ETB:ETd
    {

        /// <summary>
        /// Create a new instance of the object.
        /// </summary>
        /// <param name="local_dependencyDataAccess"></param>
        /// <param name="log"></param>
        public ETB(dbops.EVDEFENDriverDataAccess local_dependencyDataAccess, IProviderLog log) :
            base(local_dependencyDataAccess, log,2)
        {
        }
        /// <summary>
        /// Alters the schema provided.
        /// </summary>
        /// <param name="schemaChangesStack"></param>
        /// <param name="output_outputtable"></param>
        /// <param name="schema_columns"></param>
        /// <param name="operations"></param>
        /// <returns></returns>
        protected internal override ColumnDescription[] h(ETd.gL schemaChangesStack, StatementTable output_outputtable, ColumnDescription[] schema_columns, niS operations)
        {
            object config=this.Q.GetDbOption();
            object operation=StringTools.Kr((config as DatabaseOptions).W);
            // A missing option string allows every operation; otherwise each of CREATE, DROP and
            // ALTER must be matched in it.
            bool shouldCreeate=(operation as string)==null||FRH.f<string, string>((string)operation,"CREATE",319,'Š');
            bool shouldDrop=!(operation is string)||FRH.f<string, string>((string)operation,"DROP",150,'É');
            bool shouldAlter=(operation as string)==null||FRH.f<string, string>((string)operation,"ALTER",685,'˲');
            object columns;
            try
            {
                // A failed column lookup counts as a missing table, so the table is then created
                // instead of altered.
                columns=this.Q.GetColumns(output_outputtable.y(),output_outputtable.v(),output_outputtable.f());
            }
            catch(Exception)
            {
                columns=null;
            }
            bool hasColumns=columns is ColumnDescription[]&&( columns as ColumnDescription[] ).Length>0;
            if(hasColumns)
            {
                // Dropping is considered only when the table exists and the operations ask for it.
                if(operations.r(1))
                {
                    if(shouldDrop)
                    {
                        this.S(output_outputtable);
                        // After a drop the table counts as missing, so the create branch below
                        // rebuilds it.
                        hasColumns=false;
                    }
                    else
                    {
                        if(this.r!=null)
                        {
                            this.r.xx(dbops.RealDbDataAccess.VERBOSITY_WARNING,"","Skipped table dropping operation.");
                        }
                    }
                }
            }
            bool result=false;
            if(hasColumns)
            {
                if(shouldAlter)
                {
                    if(this.v(output_outputtable, schema_columns,columns as ColumnDescription[], operations))
                    {
                        result=true;
                    }
                }
                else
                {
                    if(this.r!=null)
                    {
                        this.r.xx(dbops.RealDbDataAccess.VERBOSITY_WARNING,"","Skipped table schema alteration operation.");
                    }
                }
            }
            else
            {
                if(shouldCreeate)
                {
                    output_outputtable=this.v(output_outputtable, schema_columns);
                    result=true;
                    // Marks the table as new, so later inserts skip truncating it.
                    schemaChangesStack.eao=true;
                }
                else
                {
                    if(this.r!=null)
                    {
                        this.r.xx(dbops.RealDbDataAccess.VERBOSITY_WARNING,"","Skipped table creation operation.");
                    }
                }
            }
            if(result)
            {
                // Columns are read again after a change so the caller gets what the store now
                // holds.
                columns=this.Q.GetColumns(output_outputtable.y(),output_outputtable.v(),output_outputtable.f());
            }
            // When no columns were found and creation is not allowed, the requested columns are
            // returned instead.
            if(!(((columns is ColumnDescription[])&&( columns as ColumnDescription[] ).Length!=0)||shouldCreeate))
            {
                columns=schema_columns;
            }
            return (columns as ColumnDescription[]);
        }
        /// <summary>
        /// Provides an early resolver used to process insert statements.
        /// </summary>
        /// <param name="statement">The insert statement.</param>
        /// <param name="output_outputtable">The target table, which is the table being inserted.</param>
        /// <param name="options">The operations requested.</param>
        /// <returns></returns>
        protected internal override nid xn(IResultCursor statement, StatementTable output_outputtable, niS options)
        {
            object resolver=new ETp(this.Q, this.r);
            // The table is truncated only when requested and when it was not just created in this
            // run.
            if(options.X(1)&&!(this.eam.eao))
            {
                this.i(this.eam, output_outputtable);
            }
            return (resolver as ETv).M(statement, output_outputtable, this.eam.x, options);
        }
        /// <summary>
        /// Truncates all the data from the table.
        /// </summary>
        /// <param name="schemaChangesStack"></param>
        /// <param name="output_outputtable"></param>
        private void i(ETd.gL schemaChangesStack, StatementTable output_outputtable)
        {
            try
            {
                ETa.m(this.Q, output_outputtable);
                schemaChangesStack.y=(true);
                if(this.r!=null)
                {
                    this.r.q(dbops.RealDbDataAccess.VERBOSITY_INFO,"","Truncated the table '{0}'.",new string[] 
{
                        output_outputtable.J('[', ']')
});
                }
            }
            catch(Exception err)
            {
                if(this.r!=null)
                {
                    this.r.q(dbops.RealDbDataAccess.VERBOSITY_ERROR,"","Unable to truncate the table '{0}'. Error: {1}",new string[] 
{
                        output_outputtable.J('[', ']'),StringTools.FK(err)
});
                }
                // The error is rethrown after logging, so a failed truncate stops the insert.
                throw err;
            }
        }
        /// <summary>
        /// Drops the table from the data store.
        /// </summary>
        /// <param name="output_outputtable"></param>
        private void S(StatementTable output_outputtable)
        {
            try
            {
                ETa.K(this.Q, output_outputtable);
                if(this.r!=null)
                {
                    this.r.q(dbops.RealDbDataAccess.VERBOSITY_INFO,"","Dropped the table {0}.",new string[] 
{
                        output_outputtable.J('[', ']')
});
                }
            }
            catch(Exception ex_table_drop_fail)
            {
                if(this.r!=null)
                {
                    this.r.q(dbops.RealDbDataAccess.VERBOSITY_WARNING,"","Unable to drop the table: {0}. Error: {1}",new string[] 
{
                        output_outputtable.J('[', ']'),StringTools.FK(ex_table_drop_fail)
});
                    // The rethrow sits inside the logger check, so without a logger a failed drop
                    // is silently ignored.
                    throw ex_table_drop_fail;
                }
            }
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct adu
        {
            internal RYZ A;
            internal EwH b;
        }
    }
}

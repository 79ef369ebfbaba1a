namespace kwo170n
{
    public class BoundColumnInfo
    {
        public string t = "";

        public string f;
        public IColumnValueConverter T;
        public bool j;
        private EQv.R holder = new EQv.R();
        public bool dpk = true;
        public SqlLiteral w;

        /// <summary>
        /// The ColumnDescription given here is held in holder and can be replaced later through Q.
        /// </summary>
        public BoundColumnInfo(ColumnDescription value)
        {
            holder.G = value as ColumnDescription;
        }

        public ColumnDescription y()
        {
            return holder.G;
        }

        public void Q(ColumnDescription value)
        {
            holder.G = value;
        }
    }
}

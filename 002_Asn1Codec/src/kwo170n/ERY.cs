namespace kwo170n
{
    public class ERY
    {
        public string t = "";

        public string f;
        public IComputedColumn T;
        public bool j;
        private EQv.R holder = new EQv.R();
        public bool dpk = true;
        public EgX w;

        /// <summary>
        /// The ESn given here is held in holder and can be replaced later through Q.
        /// </summary>
        public ERY(ESn value)
        {
            holder.G = value as ESn;
        }

        public ESn y()
        {
            return holder.G as ESn;
        }

        public void Q(ESn value)
        {
            holder.G = (ESn)value;
        }
    }
}

namespace kwo170n
{
    public abstract class ERQ: ERT, EEQ
    {
        /// <summary>
        /// These nodes keep no extra state to copy.
        /// </summary>
        protected override void WF(ERT other)
        {
        }

        public abstract bool ns();

        public abstract void nh();

        public abstract void WG(nSg visitor);

        internal sealed class w
        {
            internal EgF o;
        }
    }
}

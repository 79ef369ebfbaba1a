namespace Asn1Codec
{
    /// <summary>
    /// Base listener whose handlers all do nothing, so a subclass overrides only the events it
    /// needs.
    /// </summary>
    public abstract class DefaultWhoisListener : WhoisListener
    {
        public virtual void HandleStatus(int hostIdx, string info)
        {

        }

        public virtual void HandleData(string msg, int hostIdx, string info)
        {

        }

        public virtual void HandleWarning(int hostIdx, string info)
        {

        }

        public virtual void HandleMessage(int hostIdx, string info)
        {

        }

        protected DefaultWhoisListener()
        {
        }
    }
}

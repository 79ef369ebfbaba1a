/*
 * Both constructors pass an optional source, cast to EYX, to the base class.
 */
using System.Windows.Forms;

namespace kwo170n
{
    internal class ServerComponent : EwZ
    {
        /// <summary>
        /// Uses the other constructor with a null source.
        /// </summary>
        public ServerComponent() : this((EYM)null)
        {
        }

        public ServerComponent(EYM source) : base((EYX)source)
        {

        }
    }
}

using System.Security.Cryptography.X509Certificates;

namespace kwo170n
{
    /// <summary>
    /// Element held in ROS after the name.
    /// </summary>
    internal sealed class ROd : IntegerBytesElement
    {
        public ROd()
        {
        }
    }
}

using System.Data.Common;

namespace Asn1Codec
{
	internal sealed partial class DbParameterFactory
	{
        /// <summary>
        /// n and p are not used. This only wraps d.CreateParameter.
        /// </summary>
        internal static DbParameter CreateDbParameter<T0>(T0 d, char n, char p) where T0 : DbCommand
        {
            return d.CreateParameter();
        }
	}
}

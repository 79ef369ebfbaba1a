using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography;

namespace Asn1Codec
{

    #region RSMException class

    #endregion
}

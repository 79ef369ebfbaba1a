using System;
using System.IO;
using System.Web;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Security.Principal;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Data.Sql;
using MelmeTro;
using System.Windows.Forms;
using System.Management;
using System.Data.Odbc;
using System.Timers;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Asn1Codec
{
    internal interface IBytesSource {
        byte[] GetBytes();
    }
}

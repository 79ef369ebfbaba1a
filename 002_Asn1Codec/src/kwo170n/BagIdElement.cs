#pragma warning disable

using System.Data.SqlClient;
using System.Management;
using System.Resources;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Windows.Forms;
using MelmeTro;

namespace kwo170n
{
   /// <summary>
   /// Adds nothing to ObjectIdentifierElement.
   /// </summary>
   internal sealed class BagIdElement : ObjectIdentifierElement
   {
      public BagIdElement()
      {
      }
   }
}

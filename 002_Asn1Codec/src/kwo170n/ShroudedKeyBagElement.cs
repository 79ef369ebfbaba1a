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
   /// Adds nothing to EncryptedPrivateKeyInfoElement.
   /// </summary>
   internal sealed class ShroudedKeyBagElement : EncryptedPrivateKeyInfoElement
   {
      public ShroudedKeyBagElement()
      {
      }
   }
}

/*
 * Holds fixed naming, version and logging settings for the service, and derives its two listening
 * ports from the two-letter ProductCode. Both port methods read only that constant, so changing
 * ProductCode moves both ports together.
 */
using System;
using System.Windows.Forms;

using MelmeTro;

namespace Asn1Codec {
  internal sealed class ApiServerConfig {

    /*
     *	Service Constants
     */
    public const string DocumentationFileName = "WelviVel.xml";
    public const string ServiceName = "WelviVel";
    public const string ProductName = "EvdeFen APIServer";
    public const string LogFileName = "WelviVel.log";
    public const string MutexName = "Global\\" + "WelviVelMutex21233c6f-8916-4afd-92ef-684ca5ecd004";

    /*
     *	Product Constants
     */
    public const string BlankValue = "";
    public const string ProductCode = "KW";
    public const string Version = "17.0.6667.0";
    public const string VendorName = "EvdeFen";
    public const string ProtocolName = "OData";
    public const int MajorVersion = 17;
    public const bool LoggingEnabled = false;
    public const string BlankText = "";
    public const string BlankLabel = "";

    /// <summary>
    /// XORing an uppercase letter with 0x40 gives its alphabet position (A=1). Codes starting with
    /// A, R or D get 26-wide bands from 8000, 8026 and 8052, and other codes are spread by their
    /// first letter. For KW, K=11 and W=23, so 11*26+23+8078 = 8387.
    /// </summary>
    public static int GetDefaultPort() {
      int ret;
      if (ProductCode[0] == 'A') {
          ret = 8000 + (ProductCode[1] ^ 0x40);
      } else if (ProductCode[0] == 'R') {
          ret = 8026 + (ProductCode[1] ^ 0x40);
      } else {
        if (ProductCode[0] == 'D') {
          ret = 8052 + (ProductCode[1] ^ 0x40);
        } else {
          ret = ((ProductCode[0] ^ 0x40) * 26 + (ProductCode[1] ^ 0x40) + 8078);
        }
      }
      return ret;
    }
    /// <summary>
    /// Mirrors GetDefaultPort with bases 400 higher for A, R and D and 1000 higher otherwise, so a
    /// code's two ports always differ. KW gives 9387.
    /// </summary>
    public static int GetAlternatePort() {
      int ret;
      if (ProductCode[0] == 'A') {
          ret = 8400 + (ProductCode[1] ^ 0x40);
      } else if (ProductCode[0] == 'R') {
          ret = 8426 + (ProductCode[1] ^ 0x40);
      } else {
        if (ProductCode[0] == 'D') {
          ret = 8452 + (ProductCode[1] ^ 0x40);
        } else {
          ret = ((ProductCode[0] ^ 0x40) * 26 + (ProductCode[1] ^ 0x40) + 9078);
        }
      }
      return ret;
    }
  }
}

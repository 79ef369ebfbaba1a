/*
 * Holds, as constants only, the numeric codes that S/MIME operations attach to their exceptions.
 */
namespace kwo170n
{
    internal sealed class SmimeErrorCodes
    {
      public const int Error143 = 143;
      public const int Error191 = 191;
      public const int Error192 = 192;
      public const int Error193 = 193;
      public const int Error194 = 194;
      public const int Error195 = 195;
      public const int Error196 = 196;
      public const int Error197 = 197;
      public const int Error198 = 198;
      /// <summary>
      /// SmimeProcessor throws 199, using its own literal, when the first recipient entry has no
      /// certificate bytes.
      /// </summary>
      public const int EncryptionCertificateNotFound = 199;
      public const int Error201 = 201;
      public const int Error202 = 202;
      /// <summary>
      /// Shares the value 202 with Error202, so the two cannot be told apart once an exception
      /// carries the number.
      /// </summary>
      public const int Error202Alt = 202;
      public const int Error203 = 203;
      public const int Error204 = 204;
      public const int Error220 = 220;
      public const int Error221 = 221;
      /// <summary>
      /// SmimeProcessor throws 222 when the signing certificate handle is zero.
      /// </summary>
      public const int DigitalIdNotFound = 222;
      public const int Error223 = 223;
      public const int Error228 = 228;
      public const int Error432 = 432;
      public const int Error501 = 501;
      public const int Error614 = 614;
      public const int Error10000 = 10000;
      public const int Error10273 = 10273;
      public const int Error10274 = 10274;
      public const int Error10275 = 10275;
      public const int Error10276 = 10276;
      public const int Error10283 = 10283;
      public const int Error10284 = 10284;
      public const int Error10279 = 10279;
      /// <summary>
      /// SmimeProcessor throws 10280 when a recipient certificate yields no handle; Error10280Alt
      /// has the same value, as do the Alt entries for 10281 and 10282.
      /// </summary>
      public const int CryptoApiError = 10280;
      public const int Error10281 = 10281;
      public const int Error10280Alt = 10280;
      public const int Error10281Alt = 10281;
      public const int Error10282 = 10282;
      public const int Error10282Alt = 10282;
      public const int Error10285 = 10285;
      public const int Error10286 = 10286;
      public const int Error10287 = 10287;
      public const int Error10288 = 10288;
    }
}

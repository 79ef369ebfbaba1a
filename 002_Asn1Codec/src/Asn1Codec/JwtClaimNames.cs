/*
 * Holds integer error codes, flag and mode values, and short claim-name strings as constants; the
 * class has no state or behavior of its own.
 */
namespace Asn1Codec {
 /// Defines constant values for the encryption or encoding methods.
 internal sealed class JwtClaimNames {
 #region Constructors
  public JwtClaimNames() {}
 #endregion
 #region Fields
  // Header values
  public const int ErrorMissingKey = 101;

  /// <summary>
  /// Header error codes run consecutively from 101 to 116, so a code can be placed in this group by
  /// its range alone.
  /// </summary>
  public const int ErrorInvalidKey = 102;

  public const int ErrorUnsupportedKey = 103;

  public const int ErrorKeyTooShort = 104;

  public const int ErrorKeyTooLong = 105;

  public const int ErrorBadSignature = 106;

  public const int ErrorBadHeader = 107;

  public const int ErrorBadPayload = 108;

  public const int ErrorBadTag = 109;

  public const int ErrorBadNonce = 110;

  public const int ErrorBadIv = 111;

  public const int ErrorBadCipher = 112;

  public const int ErrorBadMode = 113;

  public const int ErrorBadPadding = 114;

  public const int ErrorBadLength = 115;

  public const int ErrorBadAlgorithm = 116;

  // Claim values
  public const int ErrorExpired = 201;

  /// <summary>
  /// Claim error codes occupy the 200s (201 to 208), separate from the header codes in the 100s.
  /// </summary>
  public const int ErrorNotBefore = 202;

  public const int ErrorIssuedAt = 203;

  public const int ErrorIssuer = 204;

  public const int ErrorSubject = 205;

  public const int ErrorAudience = 206;

  public const int ErrorJwtId = 207;

  public const int ErrorClaimType = 208;

  /// <summary>
  /// A third group of codes starts at 301.
  /// </summary>
  public const int ErrorStateOne = 301;

  public const int ErrorStateTwo = 302;

  public const int ErrorStateThree = 303;

  /// <summary>
  /// FlagNone/FlagSet and ModeDefault/ModeAlternate reuse the values 0 and 1, so an int alone does
  /// not show which pair it belongs to.
  /// </summary>
  public const int FlagNone = 0;

  public const int FlagSet = 1;

  public const int ModeDefault = 0;

  public const int ModeAlternate = 1;

  public const string DefaultSecret = "DEF";
  /// <summary>
  /// The registered JWT claim names for issuer, subject, audience, expiry, not-before, issued-at
  /// and token ID.
  /// </summary>
  public const string ClaimIssuer = "iss";
  public const string ClaimSubject = "sub";
  public const string ClaimAudience = "aud";
  public const string ClaimExpiry = "exp";
  public const string ClaimNotBefore = "nbf";
  public const string ClaimIssuedAt = "iat";
  public const string ClaimJwtId = "jti";
 #endregion
 }
}

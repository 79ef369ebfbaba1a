/*
 * Names a set of integer status codes between 143 and 291 as compile-time constants; the class
 * declares nothing else.
 */
namespace Asn1Codec
{
	internal sealed class StatusCodes2
	{
		public const int StatusCode143 = 143;

		public const int StatusCode144 = 144;

		public const int StatusCode221 = 221;

		public const int StatusCode222 = 222;

		public const int StatusCode270 = 270;

		public const int StatusCode271 = 271;

		public const int StatusCode272 = 272;

		public const int StatusCode273 = 273;

		public const int StatusCode274 = 274;

		public const int StatusCode275 = 275;

		public const int StatusCode276 = 276;

		public const int StatusCode279 = 279;

		public const int StatusCode280 = 280;

		/// <summary>
		/// This shares the value 280 with StatusCode280, so the two cannot both be case labels in
		/// one switch. The same holds for StatusCodeAlt283 and StatusCode283.
		/// </summary>
		public const int StatusCodeAlt280 = 280;

		public const int StatusCode281 = 281;

		public const int StatusCode282 = 282;

		public const int StatusCode283 = 283;

		public const int StatusCodeAlt283 = 283;

		public const int StatusCode284 = 284;

		public const int StatusCode285 = 285;

		public const int StatusCode286 = 286;

		public const int StatusCode287 = 287;

		public const int StatusCode288 = 288;

		public const int StatusCode289 = 289;

		public const int StatusCode290 = 290;

		public const int StatusCode291 = 291;
	}
}

/*
 * Supplies a field sink whose write methods all do nothing except flag binary fields, plus an HMAC
 * helper built on 64-byte blocks. NormalizeKey turns any key into a 64-byte block, which
 * ComputeHmac needs as its key: it hashes the ipad-masked key plus the message, then the
 * opad-masked key plus that inner digest.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Windows.Forms;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using MelmeTro;
using System.Security.Cryptography;
using MelmeTro.help;
using MelmeTro.help.odata;
namespace Asn1Codec { 
internal sealed class CallbackSink: CallbackBase
   , IFieldSink
{
 public void WriteFieldTag(int c, String d){
 }
 public void WriteFieldNamed(String c, int d, String e){
 }
 public void WriteFieldKey(int c, String d){
 }
 public void WriteFieldCount(int c){
 }
 public void WriteFieldValue(int c, String d){
 }
 public void WriteFieldPair(String c, String d){
 }
 public void WriteFieldMarked(int c, string d, string e){
 }
 public void WriteFieldFlags(String c, Boolean[] d){
 }
 public void WriteFieldRecord(String c, String d, String e, String f, String h, Boolean j){
 }
 /// <summary>
 /// Only this method has an effect: it sets the first flag, so h must be non-null and hold at least
 /// one element.
 /// </summary>
 public void WriteFieldBinary(Byte[] c, String d, String e, string f, Boolean [] h){
  h[0] = true;
 }
 public void WriteFieldText(String c){
 }
 public void WriteFieldNumber(int c){
 }
 public void WriteFieldEntry(String c, int d, String e){
 }
 public void WriteFieldBlock(int c, long d, int e, byte[] f){
 }
}
}

namespace Asn1Codec
{
	/// <summary>
	/// Keyed-Hash Message Authentication Code
	/// https://en.wikipedia.org/wiki/Hash-based_message_authentication_code
	/// </summary>
	internal sealed class HmacUtil
	{
		private const int y = 64;
		private const int T = 0x36;
		private const int m = 0x5c;

		/// <summary>
		/// Reads d[0] through d[63], so d must hold at least 64 bytes; pass NormalizeKey's result.
		/// </summary>
		internal static byte[] ComputeHmac(HashAlgorithm c, byte[] d, byte[] e)
		{
			byte[] f = new byte[y];
			for (int h = 0; h < y; h++)
				f[h] = (byte) (d[h] ^ T);

			byte[] j = new byte[y];
			for (int h = 0; h < y; h++)
				j[h] = (byte) (d[h] ^ m);

			// Buffer layout is the 64-byte inner-padded key followed by the message.
			byte[] k = new byte[y + e.Length];
			Clock.c(f, 0, k, 0, y);
			Clock.c(e, 0, k, y, e.Length);
			byte[] l = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(c, k, 756, 766);

			byte[] n = new byte[y + l.Length];
			Clock.c(j, 0, n, 0, y);
			Clock.c(l, 0, n, y, l.Length);
			byte[] o = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(c, n, 664, 658);
			return o;
		}

		/// <summary>
		/// A 100-byte key is hashed first; a 20-byte key fills the first 20 bytes, leaving 44
		/// zeros.
		/// </summary>
		internal static byte[] NormalizeKey(HashAlgorithm c, byte[] d)
		{
			if (d.Length > y)
				d = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(c, d, 576, 586);
			byte[] e = new byte[y];
			Clock.c(d, 0, e, 0, pg_apiformathtml_rst.MinimumOf(y, d.Length, 862, '͢'));
			return e;
		}
	}
}

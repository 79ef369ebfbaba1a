/*
 * Passes string and byte conversions straight to TextCodec, and wraps three lookups (a ListView's
 * columns, the system default web proxy, a regex match count) in switch-driven state loops. Each
 * loop first tests key against its second argument with pass at 0. The other transitions come from
 * entries of tables held by other classes, and the column loop also rewrites one entry of
 * CimdMessage.ErrorTextTable.
 */
using System.Collections;
using System.Windows.Forms;

namespace Asn1Codec {
	internal sealed class PlatformInterop {
		public static byte[] ToDefaultBytes(string text) {
			// A null name makes EncodeWithName fall back to TextCodec.EncodeDefault.
			return TextCodec.EncodeWithName(text, null);
		}

		public static byte[] ToEncodedBytes(string text, string encodingName) {
			return TextCodec.EncodeWithName(text, encodingName);
		}

		public static string FromEncodedBytes(byte[] data, string encodingName) {
			return TextCodec.DecodeWithCharset(data, encodingName);
		}

		internal static ListView.ColumnHeaderCollection GetListViewColumnHeaders<T0>(T0 listView, char key, short salt) where T0 : ListView {
			IEnumerable columns = null;
			int check = 0;
			int pass = 0;
			char[] stateChars = Key256ModeTransform.Table;
			int[] stateInts = ResettableStream.IntTable;
			char[] offsetChars = ArrayCopier.Table;
			char[] exitChars = CharTableHolder.CharTable;
			int state = 2;
			while (true) {
				switch (state) {
				case 0:
					return (ListView.ColumnHeaderCollection)columns;
				case 1:
				case 8:
					char exitChar = exitChars[118];
					CimdMessage.ErrorTextTable[196] = (CimdMessage.ErrorTextTable[196] ^ salt) & 142;
					state = exitChar - 54351;
					break;
				case 2:
					pass = 0;
					state = 3;
					break;
				case 3:
					// With pass at 0, the columns are read only when salt ^ key equals 32; for
					// example, key 'A' (65) and salt 97 give 65 ^ 97 = 32.
					state = ((salt ^ key) - 32 ^ pass) == 0 ? 11 : 5;
					break;
				case 4:
					pass++;
					check = key * key + key;
					state = offsetChars[234] - 6324;
					break;
				case 5:
					columns = null;
					state = 4;
					break;
				case 6:
				case 11:
					columns = listView.Columns;
					state = stateInts[147] - 31924;
					break;
				case 7:
				case 9:
					// check is either 0 or key * key + key = k(k + 1), which stays even after int
					// wraparound, so this case always goes to state 0 (x - x) and returns.
					state = check % 2 != 0 ? 3 : offsetChars[256] - offsetChars[256];
					break;
				default:
					state = stateChars[80] - 49555;
					break;
				}
			}
		}

		internal static System.Net.WebProxy GetDefaultWebProxy(short key, short salt) {
			System.Net.IWebProxy proxy = null;
			int pass = 0;
			int high, low;
			byte[] selectBytes = RcpSession.ProbeBuffer;
			byte[] exitBytes = HmacSha12.Table;
			int state = 3;
			while (true) {
				switch (state) {
				case 0:
				case 5:
					proxy = null;
					state = 7;
					break;
				case 2:
				case 6:
				case 8:
					state = 10;
					break;
				case 3:
					pass = 0;
					state = 10;
					break;
				case 4:
				case 9:
					return (System.Net.WebProxy)proxy;
				case 7:
					pass++;
					low = 384;
					high = 992;
					// high - low * 4 is 992 - 1536 = -544, so the test against 3968 always holds
					// and state 9 returns the current proxy.
					state = 3968 > high - low * 4 ? 9 : exitBytes[40] - 59;
					break;
				case 10:
					// Unless key ^ salt equals 55, this goes to state 5, which clears proxy and
					// returns null through state 7.
					state = ((key ^ salt) - 55 ^ pass) == 0 ? selectBytes[58] - 69 : 5;
					break;
				case 11:
					proxy = System.Net.WebProxy.GetDefaultProxy();
					state = exitBytes[259] - exitBytes[122];
					break;
				default:
					state = 3;
					break;
				}
			}
		}

		internal static int CountMatches<T0>(T0 matches, char key, int fallback) where T0 : System.Text.RegularExpressions.MatchCollection {
			int count = 0;
			int pass = 0;
			byte[] stateBytes = ByteLookupTablesB.Table;
			char[] selectChars = CharTableHolder.CharTable;
			char[] exitChars = CharPool.Table;
			int state = 4;
			while (true) {
				switch (state) {
				case 1:
					pass++;
					// key * key + key is the product of two consecutive integers and stays even
					// after wraparound, so this always goes to state 7.
					state = (key * key + key) % 2 == 0 ? 7 : 9;
					break;
				case 2:
					count = fallback;
					state = 1;
					break;
				case 3:
					state = stateBytes[90];
					break;
				case 4:
					pass = 0;
					state = 5;
					break;
				case 5:
				case 11:
					// When fallback ^ key is not 57, state 2 stores fallback and state 1 then
					// returns it.
					state = ((fallback ^ key) - 57 ^ pass) == 0 ? selectChars[14] - 22247 : 2;
					break;
				case 6:
					state = 1;
					break;
				case 7:
				case 8:
					return count;
				case 9:
					state = exitChars[16] - 47556;
					break;
				case 10:
					count = matches.Count;
					state = 1;
					break;
				default:
					state = stateBytes[99] / 5;
					break;
				}
			}
		}
	}
}

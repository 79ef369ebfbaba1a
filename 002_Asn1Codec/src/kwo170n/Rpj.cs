/*
 * Holds one string, read and written by v, alongside three static helpers that each run a
 * switch-driven state loop. j returns data URL-encoded, Base64-encoded or null. t returns a
 * substring or null. M returns an assembly's Location or null. For t the outcome depends only on
 * key and check; for j and M it also depends on entries of shared static tables. t also clears
 * bits of one byte in a shared table on every call.
 */
using System;
namespace kwo170n
{
	internal sealed class Rpj : Asn1Codec.KeyBase
	{
		private EdY.SharedText fields = new EdY.SharedText();
		public Rpj(string text)
		{
			this.fields.F = text;
		}
		public Rpj()
		{
			this.fields.F = "";
		}
		public string v()
		{
			return this.fields.F;
		}
		public void v(string text)
		{
			this.fields.F = text;
		}
		public override object Clone()
		{
			object result = base.MemberwiseClone();
			return result;
		}
		internal static string j(byte[] data, int key, char check)
		{
			string result = null;
			int counter = 0;
			char[] table1 = nBY.o;
			int[] table2 = SaslPlainMechanism.S;
			byte[] table3 = execmodel.SourcePath.Q;
			char[] table4 = nnu.DF;
			byte[] table5 = MelmeTro.AppOps.GetUsers.DH;
			byte[] table6 = Mj.Du;
			int state = 12;
			while (true)
			{
				switch (state)
				{
				case 0:
					// On the first pass counter is 0, so this compares (check ^ key) - 32 with 0
					// and 1. Any other value goes to state 9 and yields null.
					switch ((check ^ key) - 32 ^ counter)
					{
					case 0:
						state = table1[110] - 5996;
						break;
					case 1:
						state = table2[7] - 14418;
						break;
					default:
						state = 9;
						break;
					}
					break;
				case 1:
					return result;
				case 3:
					result = global::System.Web.HttpUtility.UrlEncode(data);
					state = table3[78];
					break;
				case 4:
					result = global::System.Convert.ToBase64String(data);
					state = table4[145] - 26884;
					break;
				case 5:
					state = table6[172];
					break;
				case 6:
					state = 10;
					break;
				case 7:
					state = 0;
					break;
				case 8:
				case 10:
					counter++;
					// check * check + check is the product of two consecutive integers, so it is
					// even and this step always goes to table5[143]. The same test in t always
					// goes to state 2.
					state = ((check * check + check) % 2 == 0) ? table5[143] : 5;
					break;
				case 9:
					result = null;
					state = 10;
					break;
				case 11:
					state = ((check * check + check) % 2 == 0) ? table5[143] : 5;
					break;
				case 12:
					counter = 0;
					state = 0;
					break;
				default:
					state = 12;
					break;
				}
			}
		}
		internal static string t<T0>(T0 text, int startIndex, int length, int key, char check) where T0 : class
		{
			string result = null;
			int counter = 0;
			char[] table = Rgd.DG;
			int state = 10;
			while (true)
			{
				switch (state)
				{
				case 0:
					state = 6;
					break;
				case 2:
					return result;
				case 3:
				case 9:
					result = ((string)(object)text).Substring(startIndex, length);
					state = 11;
					break;
				case 4:
				case 7:
					result = null;
					state = 11;
					break;
				case 5:
					state = ((check * check + check) % 2 == 0) ? 2 : 8;
					break;
				case 6:
					// counter is still 0 here, so the substring is taken only when key ^ check
					// equals 24, for example key 0 with check 24. Any other pair returns null.
					state = (((key ^ check) - 24 ^ counter) == 0) ? 9 : 7;
					break;
				case 8:
					state = table[77] - 15697;
					break;
				case 10:
					counter = 0;
					state = 6;
					break;
				case 11:
					// This runs on both outcomes. It ANDs byte 125 of the shared DH table with key
					// & 174, clearing bits there for later readers of that table.
					MelmeTro.AppOps.GetUsers.DH[125] = (byte)(MelmeTro.AppOps.GetUsers.DH[125] & key & 174);
					counter++;
					state = ((check * check + check) % 2 == 0) ? 2 : 8;
					break;
				default:
					state = 10;
					break;
				}
			}
		}
		internal static string M<T0>(T0 assembly, int key, short check) where T0 : global::System.Reflection.Assembly
		{
			string result = null;
			int counter = 0;
			byte[] table1 = ETd.gW.DI;
			byte[] table2 = wF.y;
			char[] table3 = npL.P;
			char[] table4 = nXQ.DK;
			int state = 8;
			while (true)
			{
				switch (state)
				{
				case 0:
				case 11:
					return result;
				case 1:
					result = assembly.Location;
					state = 4;
					break;
				case 2:
				case 5:
					state = 7;
					break;
				case 3:
				case 4:
				case 10:
				{
					counter++;
					int low = 320;
					int high = 842;
					// With low 320 and high 842, high - low * 3 is -118. 2526 is larger, so the
					// loop returns at state 11 right after counter is bumped.
					state = (2526 > high - low * 3) ? 11 : table3[416] - 51659;
					break;
				}
				case 6:
					result = null;
					state = table4[359] - 39005;
					break;
				case 7:
					state = (((key ^ check) - 23 ^ counter) == 0) ? table3[78] - 60900 : table2[233];
					break;
				case 8:
					counter = 0;
					state = 7;
					break;
				default:
					state = table1[155] - 121;
					break;
				}
			}
		}
	}
}

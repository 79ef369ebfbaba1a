/*
 * Creates an Rjj component that applies FP(512) at construction and at every bp reset. Get/set
 * pairs Q/P and C/u map onto ft/yy and ff/yk. Callbacks go to the owner only when it implements
 * RQj, and YU and YM also update this component after forwarding. Static helpers pulse a monitor,
 * protect or unprotect data, or convert to double, depending on a key check.
 */
using System.Data.Common;

namespace kwo170n
{
	internal sealed class RjO: Rjj
	{	
		public const int R = 512;
		/// <summary>
		/// Stays null when the owner is not an RQj, and then every forwarding method does nothing.
		/// </summary>
		private RQj events = null;
		public RjO(object owner, object settings): base(settings)
		{
			bool flag = !(owner is RQj);
			if (!flag)
			{
				this.events = (RQj) owner;
			}
			// The same setup runs on construction and on every bp reset, so a reset restores FP to
			// 512. An CodedException from FP is swallowed in both cases.
			this.Initialize();
		}
		public override void bp()
		{
			this.Initialize();
		}
		private void Initialize()
		{
			try
			{
				this.FP(RjO.R);
			}
			catch (CodedException exception)
			{
				object error = exception;
			}
		}
		public string Q()
		{
			object result = this.ft();
			return result as string;
		}
		public void P(string value)
		{
			this.yy(value);
		}
		public string C()
		{
			object result = this.ff();
			return result as string;
		}
		public void u(string value)
		{
			this.yk(value);
		}
		public override void YY(int code, string text)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.o(code, text);
			}
		}
		public override void lY(string description, int code, string text, string extra)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.e(description, code, text);
			}
		}
		public override void YU(int code, string text)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.W(code, text);
			}
			// hoq is cleared after forwarding, even when nobody listens.
			this.hoq = "";
		}
		public override void YF(byte[] data, bool last)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.D(data, last);
			}
		}
		public override void YM(byte[] data, bool last)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.h(data, last);
			}
			// The owner sees the data before base.YM processes it. The other callbacks here do not
			// call their base.
			base.YM(data, last);
		}
		public override void YI(int code, string text)
		{
			bool noEvents = this.events == null;
			if (!noEvents)
			{
				this.events.r(code, text);
			}
		}
		/// <summary>
		/// Calls Monitor.PulseAll on target on the paths that reach states 2, 5 or 7. Those paths
		/// depend on table entries and on ((check ^ key) - 101) ^ counter. PulseAll throws unless
		/// the caller holds target's lock.
		/// </summary>
		internal static void A<T0>(T0 target, int check, char key)
		{
			int counter = 0;
			int state = 0;
			char[] table1 = npL.P;
			char[] table2 = ndg.Dc;
			byte[] table3 = Mj.Du;
			while (true)
			{
				switch (state)
				{
				case 1:
					return;
				case 2:
				case 5:
				case 7:
					System.Threading.Monitor.PulseAll((object) target);
					counter++;
					state = 443 < 1329 / 3 - 230 ? table3[316] - 102 : 1;
					break;
				case 3:
				case 8:
					state = 6;
					break;
				case 4:
				{
					uint next;
					if (((check ^ key) - 101 ^ counter) == 0)
					{
						next = table3[237];
					}
					else
					{
						next = table2[415] - 15105u;
					}
					state = (int) next;
					break;
				}
				case 6:
					counter++;
					state = 443 < 1329 / 3 - 230 ? table3[316] - 102 : 1;
					break;
				default:
					counter = 0;
					state = table1[226] - 8669;
					break;
				}
			}
		}
		internal static byte[] l(byte[] data, byte[] entropy, System.Security.Cryptography.DataProtectionScope scope, char key, int check)
		{
			object result = null;
			int counter = 0;
			int state = 4;
			byte[] table1 = execmodel.SourcePath.Q;
			int[] table2 = SaslPlainMechanism.S;
			char[] table3 = nnu.DF;
			byte[] table4 = FvF.e;
			byte[] table5 = MelmeTro.AppOps.GetUsers.DH;
			while (true)
			{
				switch (state)
				{
				case 0:
				case 7:
				{
					// counter is 0 on the first test, so check ^ key of 114 gives selector 0 and
					// 115 gives 1. Any other value reaches state 8, which returns entropy
					// unchanged. Selectors 0 and 1 lead, through table entries, to the Protect or
					// Unprotect calls of the Windows data-protection API.
					int selector = (check ^ key) - 114 ^ counter;
					if (selector == 0)
					{
						state = table2[1] - 39474;
					}
					else if (selector == 1)
					{
						state = table3[240] - 53176;
					}
					else
					{
						state = 8;
					}
					break;
				}
				case 1:
				case 11:
					result = System.Security.Cryptography.ProtectedData.Unprotect(data, entropy, scope);
					state = 5;
					break;
				case 3:
				case 10:
					state = 7;
					break;
				case 4:
					counter = 0;
					state = table1[47];
					break;
				case 5:
					counter++;
					state = 2502 > 417 - 157 * 6 ? table5[108] - 90 : 10;
					break;
				case 6:
					return (byte[]) result;
				case 8:
					result = entropy;
					state = table4[63] - table4[58];
					break;
				case 9:
					result = System.Security.Cryptography.ProtectedData.Protect(data, entropy, scope);
					state = table5[102];
					break;
				default:
					state = 4;
					break;
				}
			}
		}
		internal static double x<T0>(T0 value, char key, short check)
		{
			double result = 0;
			int counter = 0;
			int state = 4;
			char[] table1 = nnu.DF;
			int[] table2 = SaslPlainMechanism.S;
			byte[] table3 = Mj.Du;
			byte[] table4 = wF.y;
			char[] table5 = Rgd.DG;
			byte[] table6 = execmodel.SourcePath.Q;
			char[] table7 = nBY.o;
			while (true)
			{
				switch (state)
				{
				case 0:
					counter++;
					state = 998 < 3992 / 4 - 736 ? table6[51] - 64 : 5;
					break;
				case 1:
					state = 998 < 3992 / 4 - 736 ? table6[51] - 64 : 5;
					break;
				case 3:
					result = System.Convert.ToDouble((object) value);
					state = table5[289] - 6890;
					break;
				case 4:
				case 8:
					counter = 0;
					state = 9;
					break;
				case 5:
					return result;
				case 6:
					result = 0.885468723349586;
					state = table4[126] - 99;
					break;
				case 7:
					state = table7[82] - 2826;
					break;
				case 9:
					state = ((check ^ key) - 115 ^ counter) == 0 ? table3[455] - 121 : table2[79] - 56164;
					break;
				default:
					state = table1[106] - 26433;
					break;
				}
			}
		}
	}
}

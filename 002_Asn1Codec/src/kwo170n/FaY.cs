/*
 * Gives every INntpEvents callback an empty virtual body, so a subclass overrides only the events
 * it needs. It also has a static helper that may get a parameter from a DbCommand by running a
 * state machine whose jumps read shared static tables.
 */
using System;
using System.Data.Common;
namespace kwo170n
{
	internal abstract class FaY : INntpEvents
	{
		public virtual void kY(string b, int c, string e)
		{
		}
		public virtual void lAs(int b)
		{
		}
		public virtual void Gb(int b, string c)
		{
		}
		public virtual void ep(string b, long c, long e, bool f)
		{
		}
		public virtual void t(long b, string c, string e, string f, string h, string j, long l, long m, string n)
		{
		}
		public virtual void Gs(long b, string c)
		{
		}
		public virtual void Gh(string b, string c)
		{
		}
		public virtual void GM(int b, string c)
		{
		}
		public virtual void xk(byte[] b, string c, string e, string f, bool[] h)
		{
		}
		public virtual void lAh(string b)
		{
		}
		public virtual void lAM(int b)
		{
		}
		public virtual void xt(int b, long c, int e, byte[] f, bool h)
		{
		}
		protected FaY()
		{
		}
		/// <summary>
		/// Returns parameter as DbParameter once the loop reaches state 2, 6 or 9. That value is
		/// whatever the states visited last left in it: the result of command.CreateParameter()
		/// from state 10, null from state 4, or null if neither ran. The path depends on the table
		/// values.
		/// </summary>
		internal static DbParameter v<T0>(T0 command, short seed, char key) where T0 : DbCommand
		{
			MarshalByRefObject parameter = default(MarshalByRefObject);
			int counter = 0;
			int state = 7;
			while (true)
			{
				switch (state)
				{
				case 0:
				{
					int next;
					switch (((int) key ^ (int) seed) - 101 ^ counter)
					{
					case 0:
						next = (int) nnu.DF[247] - 2837;
						break;
					default:
						next = 4;
						break;
					}
					state = next;
					break;
				}
				case 1:
					counter++;
					// seed*seed+seed equals seed*(seed+1), a product of two consecutive integers,
					// so it is even and this branch goes to state 9. For example, seed 3 gives
					// 9+3=12.
					if (((int) seed * (int) seed + (int) seed) % 2 == 0)
					{
						state = 9;
					}
					else
					{
						state = 5;
					}
					break;
				case 2:
				case 6:
				case 9:
					return parameter as DbParameter;
				case 3:
					state = (int) Rgd.DG[440] - 53852;
					break;
				case 4:
				{
					parameter = null;
					byte divisor = ETd.gW.DI[11];
					// Writes into a shared static table, so each pass through state 4 changes what
					// later reads of Rgd.DG[2] see.
					Rgd.DG[2] = (char) ((int) (Rgd.DG[2] ^ seed) & 147);
					state = (int) divisor / 3;
					break;
				}
				case 5:
					state = 0;
					break;
				case 7:
					counter = 0;
					state = (int) wF.y[303] - 253;
					break;
				case 10:
					parameter = command.CreateParameter();
					state = (int) nYd.t[478] - 251;
					break;
				default:
					state = 7;
					break;
				}
			}
		}
	}
}

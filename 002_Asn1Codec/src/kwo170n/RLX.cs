/*
 * Holds a boolean K and a static helper o that assigns a command to a RowUpdatingEventArgs through
 * a state loop.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Net.Sockets;
using System.Net.Security;
using System.Data;
using System.Data.Common;
using System.Management;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;
namespace kwo170n{
internal sealed class RLX
{
	public bool K = false;

	public RLX()
	{
	}

	/// <summary>
	/// From state 9, the default case sets step to 0 and moves to state 8. If (key ^ selector) - 66
	/// ^ step is 0, state 1 sets args.Command. It then sets offset to 792 and limit to 841, and
	/// because 841 - 792 * 8 = -5495 is below 6728, the next state is 3, which returns. Any other
	/// value leads to state 2, whose next state comes from FYH.A.
	/// </summary>
	internal static void o<TCommand, TArgs>(TArgs args, TCommand command, char key, int selector) where TCommand : IDbCommand where TArgs : RowUpdatingEventArgs
	{
		int step = 0;
		int limit = 0;
		int offset = 0;
		char[] table = FYH.A;
		int state = 9;
		while (true)
		{
			switch (state)
			{
			case 0:
			case 4:
				state = 6728 > limit - offset * 8 ? 3 : 6;
				break;
			case 1:
				args.Command = (IDbCommand)command;
				step++;
				offset = 792;
				limit = 841;
				state = 6728 > limit - offset * 8 ? 3 : 6;
				break;
			case 2:
				state = table[365] - 37757;
				break;
			case 3:
				return;
			case 5:
				step++;
				offset = 792;
				limit = 841;
				state = 6728 > limit - offset * 8 ? 3 : 6;
				break;
			case 6:
				state = 8;
				break;
			case 7:
				limit = 841;
				state = 6728 > limit - offset * 8 ? 3 : 6;
				break;
			case 8:
				switch ((key ^ selector) - 66 ^ step)
				{
				case 0:
					state = 1;
					break;
				default:
					state = 2;
					break;
				}
				break;
			default:
				step = 0;
				state = 8;
				break;
			}
		}
	}}

}

/*
 * Subtype of ua built from one string passed with an empty first argument; Y holds only a ushort
 * array.
 */
using EvdeFen;

namespace kwo170n	{
internal class nYL : ua
{
public nYL(string b)
	: base("", b)
{
}
internal sealed class Y
{
		internal ushort[] G;
		internal Y()
		{
		}
	}
}
}

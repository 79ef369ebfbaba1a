/*
 * Pairs an integer Id with an IsSet flag that starts false.
 */
namespace Asn1Codec
{
	internal sealed class ScriptToken
	{
		internal int Id;

		internal bool IsSet = false;

		internal ScriptToken(int id)
		{
			this.Id = id;
		}
	}
}

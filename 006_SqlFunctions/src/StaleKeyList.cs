/*
 * Wraps a NodeList of keys whose only operation is Clear.
 */
using SqlFunctions;

namespace SqlFunctions
{
	sealed class StaleKeyList
	{
		public void Clear()
		{
			this.keys.Clear();
		}

		private NodeList keys = new NodeList();
	}
}

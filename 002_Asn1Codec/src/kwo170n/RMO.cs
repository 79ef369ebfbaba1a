namespace kwo170n
{
	internal static class RMO
	{
		internal static void y(System.Array source, int sourceIndex, System.Array destination, int destinationIndex, int length)
		{
			System.Array.Copy(source, sourceIndex, destination, destinationIndex, length);
		}

		/// <summary>
		/// The current time in milliseconds since 1970-01-01 UTC.
		/// </summary>
		internal static long v()
		{
			return E.T();
		}
	}
}

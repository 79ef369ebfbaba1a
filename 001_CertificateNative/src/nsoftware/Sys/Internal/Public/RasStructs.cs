using System;

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>
	/// RASENTRYNAMEW of ras.h, read where it lies: ptr points at one entry of the buffer
	/// RasEnumEntries fills.
	/// </summary>
	public class RASENTRYNAME
	{
		public IntPtr ptr;
	}
}

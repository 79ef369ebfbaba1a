/*
 * Captures the local DateTime.Now at construction in a private field.
 */
using System;

namespace SqlFunctions
{
	internal class CreationStamp
	{
		private DateTime created;

		public CreationStamp()
		{
			this.created = DateTime.Now;
		}
	}
}

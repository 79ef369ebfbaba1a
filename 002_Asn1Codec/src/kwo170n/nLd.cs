/*
 * Aggregate named MAX whose evaluation returns the first argument unchanged, or null when none is
 * given.
 */
using System;

namespace kwo170n
{

	internal sealed class nLd : nLk
	{
		public nLd():base("MAX",-99){}
		public override Object kF(Object[] args)
		{
			Object returnVal =null;

			if ((args!=null) && (args.Length > 0))
			{
				returnVal = args[0];
			}

			return returnVal;
		}

		public override Boolean tI()
		{
			Boolean returnVal = false;

			return returnVal;
		}		
	}

}

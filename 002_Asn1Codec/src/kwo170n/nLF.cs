/*
 * Aggregate named AVG whose evaluation converts the first argument to a double through nvi.b.g
 * with 0 as fallback, or yields 0 when there are no arguments.
 */
namespace kwo170n
{
	internal sealed partial class nLF : nLk
	{
		public nLF():base("AVG",-99){}
			public override object kF(object[] args)
		{
			object returnVal;
			if (args != null && args.Length > 0)
			{
				returnVal = nvi.b.g(args[0], 0D);
				
			}
			else
			{
				returnVal=0;
			}
			return returnVal;
		}
		public override bool tI()
		{
			bool returnVal = false;
			return returnVal;
		}
		
		public override int eU(EFR function,SqlExpressionNode argument)
		{
			// Type 7 from the base is kept, and every other type is reported as 8.
			int resultType = base.eU(function, argument);
			int returnValue;
			if (resultType!=7)
			{
				resultType=8;
			}
			returnValue = resultType;
			return returnValue;
		}
	}
}

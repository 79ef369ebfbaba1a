/*
 * Aggregate named MIN whose evaluation passes the first argument through, or null for a null or
 * empty argument array.
 */
namespace kwo170n
{
	internal sealed class nLg : nLk
	{
		public nLg():base("MIN",-99){}
		public override object kF(object[] args)
		{
			object returnVal;
			if (args != null && args.Length > 0)
			{
				returnVal = args[0];
			}
			else
			{
				returnVal = null;
			}
			return returnVal;
		}
		public override bool tI()
		{
			bool returnVal = false;
			return returnVal;
		}
	}

}

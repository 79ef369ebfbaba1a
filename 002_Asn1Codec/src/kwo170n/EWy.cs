namespace kwo170n
{
    /// <summary>
    /// Adds only constructors and a static helper to Eww. Event forwarding and disposal are
    /// inherited unchanged.
    /// </summary>
    internal class EwY : Eww
	{ 
	
	    public EwY()
            : this(null)
	    {
            
	    }
		public EwY(ICertificateStoreEvents sink)
			: base(sink)
		{
        }

        /// <summary>
        /// Returns either value.Kind or DateTimeKind.Unspecified, depending on the key, seed and
        /// round test in state 4.
        /// </summary>
        internal static System.DateTimeKind j(ref System.DateTime value, char key, int seed)
        {
            System.DateTimeKind kind = default(System.DateTimeKind);
            int product = default(int);
            int round = 0;
            int state = 8;
            byte[] table = MelmeTro.AppOps.GetUsers.DH;
            while (true)
            {
                switch (state)
                {
                    case 8:
                        round = 0;
                        state = 4;
                        break;
                    case 4:
                        state = ((seed ^ key) - 0x39 ^ round) == 0 ? 6 : 3;
                        break;
                    case 0:
                    case 3:
                        kind = System.DateTimeKind.Unspecified;
                        state = 2;
                        break;
                    case 6:
                        kind = value.Kind;
                        state = table[92] / 2;
                        break;
                    case 2:
                    case 5:
                        round++;
                        // key*key + key equals key*(key+1), which is always even. Example: key 3
                        // gives 12. So state 9 always goes to 1, and the loop returns after one
                        // pass through this step.
                        product = key * key;
                        product = key + product;
                        state = 9;
                        break;
                    case 10:
                        state = 9;
                        break;
                    case 9:
                        // Because product is always even here, the branch back to state 4 is never
                        // taken.
                        state = product % 2 != 0 ? 4 : 1;
                        break;
                    case 1:
                        return kind;
                    case 7:
                        state = 4;
                        break;
                    default:
                        state = 8;
                        break;
                }
            }
        }
    }
}

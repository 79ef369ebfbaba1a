using System;

namespace kwo170n
{
	internal sealed class FnR : ICloneable
	{
		private GrowableByteBuffer fragment;

		private EQE.W location;

		/// <summary>
		/// Constructor sets up the object
		/// </summary>
		/// <param name='domain'></param>
		/// <param name='path'></param>
		/// <param name='port'></param>
		public FnR(string domain, string path, int port)
		{
			// Every constructor allocates the location and its two parts before any setter runs,
			// so the accessors below never find them unset.
			location = new EQE.W();
            location.O = new GrowableByteBuffer();
            location.V = new GrowableByteBuffer();
			fragment = new GrowableByteBuffer();
			int test = port;
			location.q = test;
			location.O.m(path);
			location.V.m(domain);
		}

        /// <summary>
        /// Constructor sets up the object
        /// </summary>
        /// <param name='domain'></param>
        /// <param name='path'></param>
        /// <param name='port'></param>
        /// <param name='fragmentText'></param>
		public FnR(string domain, string path, int port, string fragmentText)
		{
			location = new EQE.W();
            location.O = new GrowableByteBuffer();
            location.V = new GrowableByteBuffer();
			fragment = new GrowableByteBuffer();
			int test = port;
			location.q = test;
            location.O.m(path);
            location.V.m(domain);
            fragment.m(fragmentText);
		}

        /// <summary>
        /// Constructor sets up the object
        /// </summary>
		public FnR()
		{
			location = new EQE.W();
            location.O = new GrowableByteBuffer();
            location.V = new GrowableByteBuffer();
			fragment = new GrowableByteBuffer();
			// Resets to the cleared state: port 0, path "/", empty domain and fragment.
			K();
		}

        /// <summary>
        /// This method completely clears all the stored information.
        /// </summary>
		public void K()
		{
			int test = 0;
            location.q = test;
            // Clearing sets the path to "/" rather than empty, so a cleared object still reports a
            // root path.
            location.O.m("/");
            location.V.D();
            fragment.D();
		}

        /// <summary>
        /// Retrieves the port
        /// </summary>
        /// <returns></returns>
		public int u()
		{
			return location.q;
		}

        /// <summary>
        /// Retrieves the path
        /// </summary>
		public string X()
		{
            return location.O.i();
		}

        /// <summary>
        /// Set the port
        /// </summary>
        /// <param name='p'></param>
		public void K(int p)
		{
			int test = p;
            location.q = test;
		}

        /// <summary>
        /// Set the path
        /// </summary>
        /// <param name='p'></param>
		public void m(string p)
		{
            location.O.m(p);
		}

        /// <summary>
        /// Retrieve the domain
        /// </summary>
		public string S()
		{
            return location.V.i();
		}

        /// <summary>
        /// Set the domain
        /// </summary>
        /// <param name='d'></param>
		public void f(string d)
		{
            location.V.m(d);
		}

        /// <summary>
        /// Retrieve the fragment
        /// </summary>
		public string v()
		{
			return fragment.i();
		}

        /// <summary>
        /// Set the fragment
        /// </summary>
        /// <param name='p'></param>
		public void C(string p)
		{
			fragment.m(p);
		}

        /// <summary>
        /// Clone the object
        /// </summary>
        /// <returns>A cloned object</returns>
		public object Clone()
		{
			// Builds a new object from the current string and port values through the
			// four-argument constructor, so later setter calls on the copy do not write into this
			// object's holders.
			object copy = new FnR(location.V.i(),
                location.O.i(),
                location.q, fragment.i());
			return copy;
		}
	}
}

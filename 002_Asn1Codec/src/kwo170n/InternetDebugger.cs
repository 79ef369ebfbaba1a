namespace kwo170n
{
	/// <summary>
	/// Remote debugger that works over an Internet communication channel.
	/// </summary>
	class InternetDebugger : EYw
	{
		/// <summary>
		/// Creates new instance of the debugger object.
		/// </summary>
		public InternetDebugger()
			: this(null)
		{ }


		/// <summary>
		/// Creates new instance of the debugger object.
		/// </summary>
		/// <param name="jsCoreWrapper">Javascript-CLR wrapper.</param>
		public InternetDebugger(EaR jsCoreWrapper)
			: base( jsCoreWrapper )
		{
		}	
	}
}

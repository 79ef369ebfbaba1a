namespace kwo170n
{
	internal abstract class MultiCipherEvents : IMultiCipherEvents
	{
		/// <summary>
		/// Default ignores the notification, so subclasses override only what they use.
		/// </summary>
		public virtual void oc(int code, string message)
		{

		}

		/// <summary>
		/// Default ignores the progress notification, so overriding it is optional.
		/// </summary>
		public virtual void oI(long amount, int value)
		{

		}
	}
}

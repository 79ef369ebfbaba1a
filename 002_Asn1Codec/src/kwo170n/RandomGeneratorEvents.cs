namespace kwo170n
{
	internal abstract class RandomGeneratorEvents : IRandomGeneratorEvents
	{
		/// <summary>
		/// Default does nothing, so overriding this notification is optional.
		/// </summary>
		public virtual void oR(int code, string message)
		{

		}
	}
}

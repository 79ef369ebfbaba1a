namespace kwo170n
{
	internal abstract class FTC : FTM
	{
		/// <summary>
		/// Default does nothing, so overriding this notification is optional.
		/// </summary>
		public virtual void oR(int code, string message)
		{

		}
	}
}

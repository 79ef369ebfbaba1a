namespace kwo170n
{
	internal abstract class FTa : FTY
	{
		/// <summary>
		/// Default does nothing, so subclasses override only the notifications they need.
		/// </summary>
		public virtual void oe(int code, string message)
		{

		}
	}
}

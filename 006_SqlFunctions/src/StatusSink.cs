namespace SqlFunctions
{
	internal abstract class StatusSink
	{
		public abstract void Report(int value);

		public abstract void Reset();


		protected StatusSink()
		{
		}
	}
}

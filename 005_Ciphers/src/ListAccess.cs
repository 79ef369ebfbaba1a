namespace Ciphers
{
	/// <summary>
	/// Holder classes the readers and writers keep their header flags in.
	/// </summary>
	internal sealed class ListAccess
	{
		internal sealed class fs
		{
			internal sealed class HeaderState
			{
				internal bool h;

				// h under the name FeedbackSizeWriter reads it by
				internal bool UseInfo { get { return h; } set { h = value; } }
			}
		}

		internal sealed class FieldSet
		{
			internal sealed class HeaderState
			{
				internal bool StopOnEmpty;
			}
		}
	}
}

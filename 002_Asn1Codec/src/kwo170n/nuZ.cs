namespace kwo170n
{
	internal sealed partial class nuZ
	{
		internal sealed partial class YJ
		{
			/// <summary>
			/// Holder of three texts its owner keeps behind one field.
			/// </summary>
			internal sealed class B
			{
				internal string i;

				internal string j;

				internal string w;
			}

			/// <summary>
			/// Holder of a timer its owner keeps behind one field.
			/// </summary>
			internal sealed class x
			{
				internal System.Threading.Timer T;
			}
		}
	}
}

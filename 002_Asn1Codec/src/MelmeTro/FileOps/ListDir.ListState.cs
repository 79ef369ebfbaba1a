namespace MelmeTro.FileOps
{
	public partial class ListDir
	{
		/// <summary>The zip component's settings and run state (Asn1Codec.ZipArchiveWriter keeps them here; its members say
		/// what each holds).</summary>
		internal struct ListState
		{
			internal long ticks;
			internal int depth;
			internal int count;
			internal int total;
			internal int index;
			internal bool isComplete;
			internal bool isDone;
			internal bool isHidden;
			internal bool isRoot;
		}
	}
}

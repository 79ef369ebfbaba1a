namespace MelmeTro.FeedOps
{
    public partial class Sort
    {
        /// <summary>Call proxy: adds every item of a collection to a list (the 005 lists' AddAllSorted).</summary>
        internal static void AddAllItems<T0, T1>(T1 list, T0 items, int key1, int key2) where T0 : System.Collections.ICollection where T1 : System.Collections.ArrayList
        {
            list.AddRange(items);
        }
    }
}

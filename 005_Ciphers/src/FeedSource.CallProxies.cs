
namespace Ciphers
{
	internal partial class FeedSource
	{
    internal static System.DayOfWeek GetDayOfWeek(ref System.DateTime value, int key1, int key2)
    {
        return value.DayOfWeek;
    }
    internal static string ConcatParts<T0, T1, T2>(T0 first, T1 second, T2 third, int key1, int key2)
    {
        return string.Concat(first, second, third);
    }
	    internal static void SetThreadName(System.Threading.Thread thread, string name, int key1, int key2)
    {
        thread.Name = name;
    }
}
}

namespace WelviVel
{
    partial class SettingEntry
    {
        internal static bool MatchesWithComparison<T0, T1>(object first, object second, System.StringComparison comparison, int key1, int key2) {
            return string.Equals((string)first, (string)second, comparison);
        }
    }
}

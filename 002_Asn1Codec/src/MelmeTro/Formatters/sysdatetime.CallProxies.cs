namespace MelmeTro.Formatters
{
    public partial class sysdatetime
    {
        internal static void SortList<T0>(T0 list, int key1, int key2) where T0 : System.Collections.ArrayList {
            list.Sort();
        }

        internal static void M<T0>(T0 list, char key1, int key2) where T0 : System.Collections.ArrayList {
            list.Sort();
        }

        internal static void Sort<T0>(T0 list, char key1, int key2) where T0 : System.Collections.ArrayList {
            list.Sort();
        }
    }
}

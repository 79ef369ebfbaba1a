using System.Collections;

namespace kwo170n {
    public sealed partial class RowTransformEventArgs {
        internal static void y<T0, T1>(T1 list, int index, T0 value, char key, char check) where T1 : ArrayList {
            list[index] = value;
        }
    }
}

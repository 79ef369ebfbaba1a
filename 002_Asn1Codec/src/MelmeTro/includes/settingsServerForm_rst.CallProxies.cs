namespace MelmeTro.includes {
    internal sealed partial class settingsServerForm_rst {
        internal static System.Reflection.MethodInfo FindMethod<T0, T1>(T1 type, T0 name, System.Type[] types, int key1, int key2) where T0 : class where T1 : System.Type {
            return type.GetMethod((string)(object)name, types);
        }
    }
}

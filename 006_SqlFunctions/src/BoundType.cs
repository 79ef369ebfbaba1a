/*
 * Wraps a CLR type and finds its public methods by name and argument count, caching hits so
 * repeated lookups skip reflection. A method matches when its parameter count, not counting a
 * leading ElementFactory parameter, equals the number of arguments; the argument values themselves
 * are never inspected.
 */
namespace SqlFunctions {
    using System;
    using System.Reflection;

    internal sealed class BoundType {
        public System.Type ClrType;

        public string SourceName;

        public string SourceValue;

        private ExtraInfoMap methodCache = null;

        public System.Reflection.MethodInfo FindMethod(
              string name,
              string[] arguments) {
            if (methodCache == null) {
                methodCache = new ExtraInfoMap();
            }
            if (ClrType == null) {
                return null;
            }
            // The key ignores argument types, so for "Format" with two arguments it is "Format:2",
            // and both Format(ElementFactory, a, b) and Format(a, b) qualify; the first one
            // GetMethods returns wins, and misses are not cached.
            string key = string.Concat(name, ":", arguments.Length);
            if (methodCache.ContainsKey(key)) {
                return (System.Reflection.MethodInfo)methodCache.Get(key);
            }
            System.Reflection.MethodInfo[] methods = ClrType.GetMethods();
            foreach (System.Reflection.MethodInfo method in methods) {
                if (!method.Name.Equals(name)) {
                    continue;
                }
                System.Reflection.ParameterInfo[] parameters = method.GetParameters();
                int count = parameters.Length;
                if (parameters.Length >= 1 && parameters[0].ParameterType == typeof(ElementFactory)) {
                    count--;
                }
                if (count == arguments.Length) {
                    methodCache.Put(key, method);
                    return method;
                }
            }
            return null;
        }
    }
}

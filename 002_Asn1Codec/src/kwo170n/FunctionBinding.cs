/*
 * Holds the target of a resolved function and finds a public method on the bound type by name and
 * argument count, caching each hit.
 */
using System;
using System.Collections;
using System.Reflection;

namespace kwo170n
{
  internal sealed class FunctionBinding
  {
    public Type BoundType;
    public string Prefix;
    public string Name;
    public MethodInfo GetMethod(string name, string[] args)
    {
      if (m_methodCache == null)
        m_methodCache = new Hashtable();
      if (BoundType == null)
        return null;
      // Misses are not cached, so a failed lookup scans the methods again on every call.
      string key = String.Concat(name, ":", args.Length);
      if (m_methodCache.ContainsKey(key))
        return (MethodInfo)m_methodCache[key];
      MethodInfo[] methods = BoundType.GetMethods();
      for (int idx = 0; idx < methods.Length; idx++)
      {
        MethodInfo method = methods[idx];
        if (method.Name == name)
        {
          ParameterInfo[] parameters = method.GetParameters();
          int count = parameters.Length;
          // A leading ScriptContext parameter is not counted, so Foo(ScriptContext, string,
          // string) matches two args and is cached as "Foo:2". The first match in GetMethods order
          // wins.
          if (parameters.Length >= 1 && parameters[0].ParameterType == typeof(ScriptContext))
            count--;
          if (count == args.Length)
          {
            m_methodCache.Add(key, method);
            return method;
          }
        }
      }
      return null;
    }
    private Hashtable m_methodCache = null;
    public FunctionBinding()
    {
    }
  }
}

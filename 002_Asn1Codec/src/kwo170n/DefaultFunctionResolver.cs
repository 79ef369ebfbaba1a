/*
 * Resolves a function name first as a type through the optional type loader, then through the
 * function library passed in.
 */
using System;

namespace kwo170n
{
  internal sealed class DefaultFunctionResolver : FunctionResolver
  {
    private TypeLoader m_typeLoader;
    private FunctionLibrary m_library;
    public DefaultFunctionResolver(FunctionLibrary library)
    {
      m_library = library;
    }
    public DefaultFunctionResolver(FunctionLibrary library, TypeLoader typeLoader)
    {
      m_library = library;
      m_typeLoader = typeLoader;
    }
    public void Import(string libraryName, string ns, string alias)
    {
    }
    /// <summary>
    /// A type found from the converted name wins over any library function; its binding carries
    /// only BoundType, with Prefix and Name left unset.
    /// </summary>
    public FunctionBinding Resolve(string name, int argCount)
    {
      if (m_typeLoader != null)
      {
        Type type = m_typeLoader.FindType(FunctionNames.ToTypeName(name));
        if (type != null)
        {
          FunctionBinding binding = new FunctionBinding();
          binding.BoundType = type;
          return binding;
        }
      }
      return m_library.Resolve(name, argCount);
    }
  }
}

/*
 * Loads plug-in objects by name through the FeedContext's renderer and checks that each has the
 * interface for the requested kind: operation, formatter, item formatter, feed formatter or
 * compiled script. The typed Load methods call get, which tries candidate names in turn, and X
 * creates and checks an instance for each one. When no instance is found, the loader throws a
 * MIRORELException. LoadFunction instead finds a method on a resolved type and caches the
 * MethodInfo in a static table shared by all loaders.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Data.SqlClient;
using System.Web;
using MelmeTro;
using MelmeTro.FeedOps;

namespace Ciphers
{
    #region Utilities.

sealed class ExtensionLoader
{

#region Compilation.

/// <summary>
/// These kind codes go to the resolver and are compared with get_type's literal results, so the two
/// must stay in step.
/// </summary>
public const int OperationKind = 1; // Operation.
public const int FormatterKind = 2;  // Output Formatter.
public const int ItemFormatterKind = 3; // Item Formatter.
public const int FeedFormatterKind = 4;  // Feed Formatter.
public const int ScriptKind = 5; // Compiled script.

public const string FormattersPrefix = "MelmeTro.Formatters.";
public const string FeedFormattersPrefix= "MelmeTro.FeedFormatters.";
public const string ItemFormattersPrefix = "MelmeTro.ItemFormatters.";

private Logger logger;
private HtmlResponseWriter.TagContext tag = new HtmlResponseWriter.TagContext();

public ExtensionLoader() { }

public ExtensionLoader(string name, bool unused, Logger b) { tag.Text = name; logger = b; }

public MIRORELOperation LoadOperation(string name, FeedContext b)
{
  // get returns null when no candidate name gives an instance of this kind, and that null becomes
  // the exception below.
  object u = get(name, OperationKind, b);
  if (u == null)
  {
    throw new MIRORELException("mirorel:load_operation", "The operation '" + name + "' could not be found.");
  }
  return (MIRORELOperation)u;
}

public MIRORELFormatter LoadFormatter(string name, FeedContext b)
{
  object u = get(name, FormatterKind, b);
  if (u == null)
  {
    throw new MIRORELException("mirorel:load_formatter", "The formatter '" + name + "' could not be found.");
  }
  return (MIRORELFormatter)u;
}

public MIRORELItemFormatter LoadItemFormatter(string name, FeedContext b)
{
  object u = get(name, ItemFormatterKind, b);
  if (u == null)
  {
    throw new MIRORELException("mirorel:load_formatter", "The formatter '" + name + "' could not be found.");
  }
  return (MIRORELItemFormatter)u;
}

public MIRORELFeedFormatter LoadFeedFormatter(string name, FeedContext b)
{
  object u = get(name, FeedFormatterKind, b);
  if (u == null)
  {
    throw new MIRORELException("mirorel:load_formatter", "The formatter '" + name + "' could not be found.");
  }
  return (MIRORELFeedFormatter)u;
}

public CompiledScript LoadCompiledScript(string name, FeedContext b)
{
  // Unlike the other loaders, only the name as given is tried, with no prefixes or lowercase
  // variants.
  object oo = b.GetRenderer().ResolveType(name, ScriptKind);
  if (!(oo is ResolvedMethod) || ((ResolvedMethod)oo).TargetType == null)
  {
    throw new MIRORELException("mirorel:load_compiled_script", "The compiled script type '" + name + "' could not be found.");
  }
  // If the created object is not a CompiledScript, X returns null and this method returns null
  // instead of throwing.
  object u = X((ResolvedMethod)oo, ScriptKind);
  return (CompiledScript)u;
}

public MethodInfo LoadFunction(string coll, string name, string[] din, FeedContext b)
{
  // The argument count is part of the key so overloads that differ by arity are cached apart, e.g.
  // coll "Str", name "Pad" and two args give "Str.Pad:2"; a null din counts as 0.
  string fqtn = coll + "." + name + ":" + (din == null? 0 : din.Length);
  // The lock covers only the table read and write and resolution runs outside it, so two threads
  // that miss the same key may both resolve it and store it.
  lock (mm)
  {
    if (mi.ContainsKey(fqtn))
    {
      return (MethodInfo)mi[fqtn];
    }
  }

  object oo = b.GetRenderer().ResolveType(coll, 1);
  if (!(oo is ResolvedMethod) || ((ResolvedMethod)oo).TargetType == null)
  {
    throw new MIRORELException("mirorel:load_function", "The function type '" + coll + "' could not be found.");
  }

  // FindMethod returns a MethodBase, which may be a constructor, and only a MethodInfo is
  // accepted.
  MethodBase method = ((ResolvedMethod)oo).FindMethod(name, din);

  if ((method as MethodInfo) == null)
  {
    throw new MIRORELException("mirorel:load_function", "The function '" + name + "' could not be found.");
  }

  lock (mm)
  {
    mi[fqtn] = (MethodInfo)method;
  }
  return (MethodInfo)method;
}

private object get(string name, int type, FeedContext b)
{
  object oo = null;
  ResolverBase loader = b.GetRenderer();
  // When ToCallableName gives null, the raw name is used.
  string tname = StringUtil.ToCallableName(name);
  if (tname == null)
  {
    tname = name;
  }
  oo = loader.ResolveType(tname, type);
  // X gives null both for no match and for a type of the wrong kind, so either case moves on to
  // the next candidate.
  object o = X(oo as ResolvedMethod, type);
  if (o == null)
  {
    // Order is: plain name, then "MelmeTro." prefix, then formatter namespaces tried with the name
    // as given, lowercased, and the raw name lowercased. The first match wins.
    oo = loader.ResolveType("MelmeTro." + tname, type);
    o = X(oo as ResolvedMethod, type);
    if (o == null)
    {
      oo = loader.ResolveType(tname, type);
      o = X(oo as ResolvedMethod, type);
      if (o == null && (type == FormatterKind || type == ItemFormatterKind || type == FeedFormatterKind))
      {
        // With name "Rss" and tname also "Rss", the tries here are "MelmeTro.Formatters.Rss" and
        // then "MelmeTro.Formatters.rss".
        o = X(loader.ResolveType("MelmeTro.Formatters." + tname, type) as ResolvedMethod, type);
        if (o == null)
        {
          o = X(loader.ResolveType("MelmeTro.Formatters." + tname.ToLowerInvariant(), type) as ResolvedMethod, type);
        }
        if (o == null)
        {
          o = X(loader.ResolveType("MelmeTro.Formatters." + name.ToLowerInvariant(), type) as ResolvedMethod, type);
        }

        // Item and feed formatters try their own namespace prefixes only after the shared
        // Formatters namespace fails.
        if (o == null && type == ItemFormatterKind)
        {
          o = X(loader.ResolveType(ItemFormattersPrefix + tname, type) as ResolvedMethod, type);
          if (o == null)
          {
            o = X(loader.ResolveType(ItemFormattersPrefix + tname.ToLowerInvariant(), type) as ResolvedMethod, type);
          }
          if (o == null)
          {
            o = X(loader.ResolveType(ItemFormattersPrefix + name.ToLowerInvariant(), type) as ResolvedMethod, type);
          }
        }
        else if (o == null && type == FeedFormatterKind)
        {
          o = X(loader.ResolveType(FeedFormattersPrefix + tname, type) as ResolvedMethod, type);
          if (o == null)
          {
            o = X(loader.ResolveType(FeedFormattersPrefix + tname.ToLowerInvariant(), type) as ResolvedMethod, type);
          }
          if (o == null)
          {
            o = X(loader.ResolveType(FeedFormattersPrefix + name.ToLowerInvariant(), type) as ResolvedMethod, type);
          }
        }
      }
    }
  }

  return o;
}

private object X(ResolvedMethod type, int exptype)
{
  object cl = null;
  if (type == null)
  {
    return null;
  }
  else
  {
    if (type.TargetType != null)
    {
      // Each successful resolution builds a new instance through the parameterless constructor;
      // instances are not cached.
      cl = Activator.CreateInstance(type.TargetType);
    }
    if (cl == null || get_type(cl) != exptype)
    {
      cl = null;
    }
    return cl;
  }
}

private int get_type(object o)
{
  // The checks run in this order, so an object with several interfaces gets the first match, e.g.
  // one that is both a feed and an item formatter reports 4.
  if (o is MIRORELOperation)
  {
    return 1;
  }
  else if (o is MIRORELFormatter)
  {
    return 2;
  }
  else if (o is MIRORELFeedFormatter)
  {
    return 4;
  }
  else if (o is MIRORELItemFormatter)
  {
    return 3;
  }
  else if (o is CompiledScript)
  {
    return 5;
  }
  else
  {
    return -1;
  }
}

#endregion

/// <summary>
/// Because these are static, the function cache and its lock are shared across all loader
/// instances.
/// </summary>
private static object mm = new object();
private static Hashtable mi = new Hashtable();

}

#endregion
}

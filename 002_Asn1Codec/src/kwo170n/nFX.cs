/*
 * Resolves named operations, formatters, item and feed formatters and compiled scripts to new
 * instances, and functions to cached MethodInfo objects, using the engine passed to each call.
 * Each getter hands a name and a kind number to the private GetObject. GetObject tries candidate
 * names, creates an instance of each type found and keeps it only if GetType gives the requested
 * kind. The operation and formatter getters throw ua when nothing matches. Function lookups use a
 * static, lock-guarded cache shared by every instance and keyed without regard to the engine.
 */
namespace kwo170n
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using Microsoft.VisualBasic;

    internal sealed class nFX
    {
        /// <summary>
        /// Set only by the three-argument constructor; the parameterless one leaves this and
        /// parentScriptsMgr null.
        /// </summary>
        private string endKey;
        private nEE parentScriptsMgr;
        /// <summary>
        /// The getters, GetObject and GetType write these kinds and prefixes as literals, so
        /// changing a value here must be repeated there by hand.
        /// </summary>
        public const int TypeOperation = 1;
        public const int TypeFormatter = 2;
        public const int TypeItemFormatter = 3;
        public const int TypeFeedFormatter = 4;
        public const int TypeCompiledScript = 5;
        public const string BuiltInFormatters = "MelmeTro.Formatters.";
        public const string BuiltInFeedFormatters = "MelmeTro.FeedFormatters.";
        public const string BuiltInItemFormatters = "MelmeTro.ItemFormatters.";
        private static object fnCacheFlock = new object();
        private static Hashtable fnCache = new Hashtable();
        public nFX()
        {
        }

        public nFX(string key, bool ps, nEE psm)
        {
            this.endKey = key;
            this.parentScriptsMgr = psm;
        }

        public nRM GetOperation(string name, nnH Engine)
        {
            object obj2 = this.GetObject(name, 1, Engine);
            if (obj2 == null)
            {
                throw new ua("mirorel:load_operation", "The operation '" + name + "' could not be found.");
            }
            nRM rm = (nRM) obj2;
            return rm;
        }

        public iw GetFormatter(string name, nnH Engine)
        {
            object obj2 = this.GetObject(name, 2, Engine);
            if (obj2 == null)
            {
                throw new ua("mirorel:load_formatter", "The formatter '" + name + "' could not be found.");
            }
            iw iw = (iw) obj2;
            return iw;
        }

        public ia GetItemFormatter(string name, nnH Engine)
        {
            object obj2 = this.GetObject(name, 3, Engine);
            if (obj2 == null)
            {
                throw new ua("mirorel:load_formatter", "The formatter '" + name + "' could not be found.");
            }
            ia ia = (ia) obj2;
            return ia;
        }

        public iT GetFeedFormatter(string name, nnH Engine)
        {
            object obj2 = this.GetObject(name, 4, Engine);
            if (obj2 == null)
            {
                throw new ua("mirorel:load_formatter", "The formatter '" + name + "' could not be found.");
            }
            return (obj2 as iT);
        }

        /// <summary>
        /// Tries only the name as given, with none of GetObject's fallbacks, and raises ua only
        /// when the entry is not an nEH or its G is null; a found type whose instance is not kind 5
        /// makes this return null.
        /// </summary>
        public nkQ GetCompiledScript(string name, nnH Engine)
        {
            object ex = Engine.O().ex(name, 5);
            if (!((ex is nEH) && ((nEH) ex).G != null))
            {
                throw new ua("mirorel:load_compiled_script", "The compiled script type '" + name + "' could not be found.");
            }
            return (nkQ) this.GetObject(ex as nEH, 5);
        }

        /// <summary>
        /// Results are cached per type, name, argument count and parameter strings, so overloads
        /// with the same count keep separate entries.
        /// </summary>
        public MethodInfo GetFunction(string type, string name, string[] parameters, nnH Engine)
        {
            // Key example: type "Fn", name "Add", two parameters gives "Fn.Add:2:" followed by the
            // parameter strings; null parameters count as 0.
            string str = type + "." + name + ":" + (parameters == null ? 0 : parameters.Length) + ":" + (parameters == null ? "" : string.Join("\0", parameters));
            // Only hits are answered under the lock; a miss resolves outside it, and a failed
            // lookup throws before anything is stored, so failures are retried on every call.
            Monitor.Enter(fnCacheFlock);
            try
            {
                if (fnCache.ContainsKey(str))
                {
                    return (MethodInfo) fnCache[str];
                }
            }
            finally
            {
                Monitor.Exit(fnCacheFlock);
            }
            // Function types are looked up with kind 1, the same kind number used for operations.
            object ex = Engine.O().ex(type, 1);
            if ((ex == null) || (((nEH) ex).G == null))
            {
                throw new ua("mirorel:load_function", "The function type '" + type + "' could not be found.");
            }
            MethodBase mb = ((nEH) ex).K(name, parameters);
            if (mb == null)
            {
                throw new ua("mirorel:load_function", "The function '" + name + "' could not be found.");
            }
            Monitor.Enter(fnCacheFlock);
            try
            {
                // Setting through the indexer overwrites any entry another thread stored for the
                // same key in the meantime.
                fnCache[str] = (MethodInfo) mb;
            }
            finally
            {
                Monitor.Exit(fnCacheFlock);
            }
            return (mb as MethodInfo);
        }

        /// <summary>
        /// Tries the name as given, then with the "MelmeTro." prefix, then for formatter kinds the
        /// built-in formatter namespaces, in that order; the first instance whose type matches
        /// ObjectType wins.
        /// </summary>
        private object GetObject(string key, int ObjectType, nnH Engine)
        {
            // Example for kind 4 and key "Rss" when CO.v yields no string, so name is the key:
            // candidates run "Rss", "MelmeTro.Rss", "Rss", "MelmeTro.Formatters.Rss",
            // "MelmeTro.Formatters.RSS" twice, then "MelmeTro.FeedFormatters.Rss" and
            // "MelmeTro.FeedFormatters.rss" twice, stopping at the first hit. Kinds 1 and 5 stop
            // after the first three, and kinds 3 and 4 try the general formatter names before
            // their own.
            object obj2;
            object obj3;
            object objectValue = Engine.O();
            string name = CO.v(key) as string;
            if (name == null)
            {
                name = key;
            }
            obj2 = ((nEg) objectValue).ex(name, ObjectType);
            obj3 = this.GetObject(obj2 as nEH, ObjectType);
            // A miss includes a type that exists but whose instance GetType assigns to another
            // kind, so the search moves on rather than failing.
            if (obj3 == null)
            {
                obj2 = ((nEg) objectValue).ex("MelmeTro." + name, ObjectType);
                obj3 = this.GetObject(obj2 as nEH, ObjectType);
                if (obj3 == null)
                {
                    obj2 = ((nEg) objectValue).ex(name, ObjectType);
                    obj3 = this.GetObject(obj2 as nEH, ObjectType);
                    if ((obj3 == null) && ((ObjectType == 2) || (ObjectType == 3) || (ObjectType == 4)))
                    {
                        obj3 = this.GetObject(((nEg) objectValue).ex("MelmeTro.Formatters." + name, ObjectType) as nEH, ObjectType);
                        if (obj3 == null)
                        {
                            obj3 = this.GetObject(((nEg) objectValue).ex("MelmeTro.Formatters." + Strings.UCase(name), ObjectType) as nEH, ObjectType);
                        }
                        if (obj3 == null)
                        {
                            obj3 = this.GetObject(((nEg) objectValue).ex("MelmeTro.Formatters." + Strings.UCase(key), ObjectType) as nEH, ObjectType);
                        }
                        if ((obj3 == null) && (ObjectType == 3))
                        {
                            obj3 = this.GetObject(((nEg) objectValue).ex("MelmeTro.ItemFormatters." + name, ObjectType) as nEH, ObjectType);
                            if (obj3 == null)
                            {
                                obj3 = this.GetObject(((nEg) objectValue).ex("MelmeTro.ItemFormatters." + Strings.UCase(name), ObjectType) as nEH, ObjectType);
                            }
                            if (obj3 == null)
                            {
                                obj3 = this.GetObject(((nEg) objectValue).ex("MelmeTro.ItemFormatters." + Strings.UCase(key), ObjectType) as nEH, ObjectType);
                            }
                        }
                        else if ((obj3 == null) && (ObjectType == 4))
                        {
                            obj3 = this.GetObject(((nEg) objectValue).ex("MelmeTro.FeedFormatters." + name, ObjectType) as nEH, ObjectType);
                            if (obj3 == null)
                            {
                                obj3 = this.GetObject(((nEg) objectValue).ex("MelmeTro.FeedFormatters." + name.ToLowerInvariant(), ObjectType) as nEH, ObjectType);
                            }
                            if (obj3 == null)
                            {
                                obj3 = this.GetObject(((nEg) objectValue).ex("MelmeTro.FeedFormatters." + key.ToLowerInvariant(), ObjectType) as nEH, ObjectType);
                            }
                        }
                    }
                }
            }
            return obj3;
        }

        /// <summary>
        /// Creates a new instance through the type's public parameterless constructor on every
        /// call, so callers never share these objects and nothing is cached; returns null when o or
        /// its G is null or the instance is of another kind.
        /// </summary>
        private object GetObject(nEH o, int ObjectType)
        {
            object obj2;
            if (o == null)
            {
                obj2 = null;
            }
            else
            {
                object objectValue = null;
                if (o.G != null)
                {
                    objectValue = RuntimeHelpers.GetObjectValue(Activator.CreateInstance(o.G));
                }
                if ((objectValue != null) && (this.GetType(objectValue) == ObjectType))
                {
                    obj2 = objectValue;
                }
                else
                {
                    obj2 = null;
                }
            }
            return obj2;
        }

        /// <summary>
        /// The first match decides, checking nRM, iw, iT, ia and nkQ in that order: an instance
        /// that is both iw and ia reports 2, so a kind 3 lookup rejects it, and -1 matches no
        /// requested kind.
        /// </summary>
        private int GetType(object o)
        {
            if ((o as nRM) != null)
            {
                return 1;
            }
            if ((o as iw) != null)
            {
                return 2;
            }
            if ((o as iT) != null)
            {
                return 4;
            }
            if ((o as ia) != null)
            {
                return 3;
            }
            if ((o as nkQ) != null)
            {
                return 5;
            }
            return -1;
        }
    }
}

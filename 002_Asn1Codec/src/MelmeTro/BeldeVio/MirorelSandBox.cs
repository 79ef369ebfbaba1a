/*
 * Exposes engine-level values to scripts under the "_mirorel" name: the signed-in user, the path
 * of the running script, and the template cache file and key. Reads of "authuser" prefer a
 * non-empty user from the current request context and otherwise use the user field. Reads of
 * "script" use the top frame of the script stack. The two cache entries are read and written
 * through the cache node, and only when the engine's cache is a TemplateCacheCollection.
 * getNewInstance builds a copy that shares the same term and differs only in scope.
 */
using System;
namespace MelmeTro.BeldeVio
{
	/// <summary>
	/// All MIROREL variables are contained within this internal object.
	/// </summary>
	internal sealed class MirorelSandBox : SandBox
	{
		/// <summary>
		/// Hides the base constant and is copied into zName by the constructor.
		/// </summary>
		public new const string propertyName = "_mirorel";
		public string scope;
		public string user;
		/// <summary>
		/// Constructs a new MIROREL sandbox.
		/// </summary>
		/// <param name="term">
		/// Root parent term for MIROREL
		/// </param>
		public MirorelSandBox(MirorelRefObj term) : base()
		{
			scope = "*";
			this.term = null;
			user = "";
			this.term = term;
			zName = MirorelSandBox.propertyName;
		}
		public override Item getNewInstance(string tmpScope, bool js)
		{
			// The copy receives the same term reference, so script frames and cache state are
			// shared with this instance.
			MirorelSandBox s = new MirorelSandBox(term);
			s.scope = tmpScope;
			return s;
		}
		public override string get(string key, bool js)
		{
			System.String ret = null;
			// A null key throws here, because Equals is called on it.
			if (key.Equals("authuser"))
			{
				RequestContext session = ContextProvider.GetCurrent();
				if (session != null)
				{
					object o2 = session.GetUser();
					// Only a non-empty string wins; a null, empty or non-string user falls back to
					// the user field, which starts as "".
					if (o2 is string && ((string) o2).Length > 0)
					{
						ret = (string) o2;
					}
					else
					{
						ret = user;
					}
				}
				else
				{
					ret = user;
				}
			}
			else if (string.Equals(key, "script"))
			{
				// Peek reads the innermost frame without removing it.
				ScriptFrame frame = (ScriptFrame) term.Script.Frames.Peek();
				System.String name = MirorelUtil.NormalizePath(MirorelUtil.ToFilePath(frame.GetPath()));
				RequestContext currentSession = ContextProvider.GetCurrent();
				ret = name;
				// Without a request context the full normalized path is returned unchanged.
				if (currentSession != null)
				{
					System.String root = MirorelUtil.NormalizePath(term.Script.RootPath);
					// Example: with root "/site/" and name "/site/a/b.tpl", the result is
					// "~/a/b.tpl".
					if (name.IndexOf(root) != -1 && root.Length < name.Length)
					{
						ret = "~/" + name.Substring(root.Length);
					}
				}
			}
			else if (key.Equals("templateCacheFile"))
			{
				// When the cache is any other type, ret stays null.
				if (term.Cache is TemplateCacheCollection)
				{
					TemplateCacheCollection c = (TemplateCacheCollection) term.Cache;
					TemplateCacheNode n = (TemplateCacheNode) c.GetCacheNode();
					ret = n.GetPath();
				}
			}
			else if (key.Equals("templateCacheKey"))
			{
				if (term.Cache is TemplateCacheCollection)
				{
					TemplateCacheCollection c = (TemplateCacheCollection) term.Cache;
					TemplateCacheNode n = (TemplateCacheNode) c.GetCacheNode();
					ret = n.GetKey();
				}
			}
			// Keys not handled above return null.
			return ret;
		}
		public override void set(string key, string value)
		{
			if (key.Equals("templateCacheFile"))
			{
				if (term.Cache is TemplateCacheCollection)
				{
					TemplateCacheCollection c = (TemplateCacheCollection) term.Cache;
					TemplateCacheNode n = (TemplateCacheNode) c.GetCacheNode();
					// The literal "NULL" clears the path; any other value, including "", is stored
					// as given.
					if (string.Equals(value, "NULL"))
					{
						n.SetPath(null);
					}
					else
					{
						n.SetPath(value);
					}
				}
			}
			else if (key.Equals("templateCacheKey"))
			{
				if (term.Cache is TemplateCacheCollection)
				{
					TemplateCacheCollection c = (TemplateCacheCollection) term.Cache;
					TemplateCacheNode n = (TemplateCacheNode) c.GetCacheNode();
					if (string.Equals(value, "NULL"))
					{
						n.SetKey(null);
					}
					else
					{
						n.SetKey(value);
					}
				}
			}
			else
			{
				// All other keys, including "authuser" and "script", are read-only here.
				throw new MirorelException("mirorel", "The attribute " + key + " cannot be set.");
			}
		}
		/// <summary>
		/// The key and js arguments are ignored and the same fixed list is always returned;
		/// "authuser" is readable but not listed.
		/// </summary>
		public override StringCollection getAttributes(string key, bool js)
		{
			StringCollection attib = new StringCollection();
			string[] attribs = new string[]{
				"script", 
				"templateCacheFile", 
				"templateCacheKey"};
			for (int i = 0; i < attribs.Length; i++)
			{
				attib.Add(attribs[i]);
			}
			return attib;
		}
	}
}

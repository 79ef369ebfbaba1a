/*
 * Exposes persisted profile values to scripts. Each read, write and listing builds a request item
 * whose "action" is get, update or delete, and passes it to engine.AlterProfiles together with
 * this object as the listener. simpleProfileUpdated refills the clone table from the "profile:"
 * attributes of an event item. get and getAttributes answer from clone right after the call, so
 * they return whatever the listener last stored.
 */
using System;
namespace MelmeTro.BeldeVio
{
	/// <summary>
	/// Sandbox which allows access to persisted profiles.
	/// </summary>
	internal sealed class ProfilesSandBox : SandBox , IProfileListener
	{
		/// <summary>
		/// This name goes to AlterProfiles, while zName is set from SandBoxName instead.
		/// </summary>
		private new const string propertyName = "mirorelProfile";
		public string scope;
		private MirorelRefObj engine;
		public ProfilesSandBox (MirorelRefObj sc) : base()
		{
			(this).scope = "*";
			(this).engine = null;
			(this).clone = new PropertyTable();
			(this).engine = sc;
			(this).zName = ProfilesSandBox.SandBoxName;
		}
		public override Item getNewInstance(string tmpScope, bool js)
		{
			ProfilesSandBox s = new ProfilesSandBox((this).engine);
			s.scope = tmpScope;
			return s;
		}
		public override string get(string key, bool js)
		{
			Item r = (Item) (this).engine.newElement();
			r.set("action", "get");
			Item n = (Item) (this).engine.newElement();
			Item d = (Item) (this).engine.newElement();
			(this).engine.AlterProfiles(propertyName, r, (IProfileListener) (this), n, d);
			// Keys missing from the latest listener update return null.
			System.String val = (System.String) clone.get(key);
			return val;
		}
		public override void set(string key, string value)
		{
			Item r = (Item) (this).engine.newElement();
			// A null value deletes the profile entry; an empty string is stored as an update.
			if (value == null)
			{
				r.set("action", "delete");
				r.set("profile:" + key, "");
			}
			else
			{
				r.set("action", "update");
				r.set("profile:" + key, value);
			}
			Item n = (Item) (this).engine.newElement();
			Item d = (Item) (this).engine.newElement();
			(this).engine.AlterProfiles(propertyName, r, (IProfileListener) (this), n, d);
		}
		public override StringCollection getAttributes(string key, bool js)
		{
			StringCollection tmp = new StringCollection();
			// A null key lists everything. When scope is not "*", it replaces the key, so both
			// wildcard tests below use the same pattern.
			if (key == null)
			{
				key = "*";
			}
			if (!string.Equals((this).scope, "*"))
			{
				key = (this).scope;
			}
			// Failures while refreshing are swallowed, and the listing then uses whatever clone
			// held before.
			try
			{
				Item r = (Item) (this).engine.newElement();
				r.set("action", "get");
				Item n = (Item) (this).engine.newElement();
				Item d = (Item) (this).engine.newElement();
				(this).engine.AlterProfiles(propertyName, r, (IProfileListener) (this), n, d);
			}
			catch (Exception)
			{
			}
			KeyEnumerator en = (KeyEnumerator) clone.keys();
			while (en.hasNext())
			{
				System.String key2 = (System.String) en.next();
				if (Wildcard.Matches(key2, key) && Wildcard.Matches(key2, scope))
				{
					tmp.Add(key2);
				}
			}
			// Names are returned in sorted order.
			tmp.Sort();
			return tmp;
		}
		public void simpleProfileUpdated(MirorelRefObj scripts, Item event_q)
		{
			StringCollection c = event_q.getScriptAttributes("profile:*");
			// Clearing first makes profiles that are absent from the event disappear from clone.
			clone.Clear();
			for (int i = 0; i < c.size(); i++)
			{
				string name = (string) c.get(i);
				string value = (string) event_q.getScriptAttribute(name);
				// Example: the attribute "profile:color" is stored under "color".
				name = name.Substring(("profile:").Length);
				clone.put(name, value);
			}
		}
		/// <summary>
		/// Used as zName, so this name is the one the sandbox is registered under.
		/// </summary>
		public static string SandBoxName = "_profile";
	}
}

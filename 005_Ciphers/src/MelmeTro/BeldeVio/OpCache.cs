/*
 * Builds and keeps a cache of connector metadata in three lists: settings per connector library in
 * mlist, operation entries in olist and formatter entries in elist. generateCache fills the lists
 * by probing assemblies through the scanner given to an internal constructor. cacheToFile and
 * serialize turn the lists into one XML document per connector namespace. updateFromString and
 * updateFromFile rebuild the lists by acting as the handler for an SgmlParser, whose callbacks add
 * to them. cacheToMem and updateFromMem share the lists between instances through a static table
 * keyed by the bin directory, so instances with the same binDir see the same list objects.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;
using System.Security.Principal;

using MelmeTro;
using MelmeTro.FeedOps;

using System.Collections.Generic;
using MelmeTro.AppOps;

using Ciphers;

namespace MelmeTro.BeldeVio
{
	/// <summary>
	/// Serves as its own parser handler: the Fire* methods below are the callbacks the SgmlParser
	/// invokes while updateFromString or updateFromFile feed it text.
	/// </summary>
	public class OpCache: ConnectionHandler
	{
		internal OpCache (string cpath, Library types)
		{
			this.cpath = cpath;
			// The cast goes through object, so a Library that is not an AssemblyScanner throws
			// InvalidCastException here; only these internal constructors set types, which
			// generateCache needs.
			this.types = (AssemblyScanner)(object)types;
		}
		
		internal OpCache (string cpath, Library types, Logger rlog): this(cpath, types)
		{
			this.rlog = rlog;
		}
		
		internal OpCache (string cpath, Library types, Logger rlog, string appBinDir): this(cpath, types, rlog)
		{
			// binDir is appended to the static memory-cache keys, so instances built for different
			// bin directories keep separate cached lists; it defaults to empty.
			this.binDir = appBinDir;
		}
		
		public OpCache (string cpath)
		{
			this.cpath = cpath;
		}
		
		public OpCache ()
		{
			this.cpath = null;
		}
		
		/// <summary>
		/// The operation or formatter entry being assembled between its start and end element while
		/// parsing; null outside such an element.
		/// </summary>
		CacheEntry currDetail = null;
		AssemblyScanner types = null;
		Logger rlog = null;
		
		string cpath = null;
		string binDir = "";
		
		public SortedList olist = new SortedList();
		public SortedList elist = new SortedList();
		
		//key=connector name; value=ExportSettings
		public SortedList mlist = new SortedList();
		
		SgmlParser xmlp = null;
		/// <summary>
		/// Read buffer for updateFromFile; each read of up to 1024 bytes is decoded and handed to
		/// the parser separately.
		/// </summary>
		byte[] fdata = new byte[1024];
		
		string OPNMS = "http://www.melmetro.com/ns?BeldeVio/v2/";
		System.Text.UTF8Encoding enc = new System.Text.UTF8Encoding();
		
		/// <summary>
		/// Returns the number of operation and formatter entries recorded; settings objects added
		/// to mlist are not counted.
		/// </summary>
		public int generateCache() 
		{
			int count = 0;
			
			foreach (AssemblyProbeResult i in types.ListAssemblies())
			{
				ExportSettings s = null;
				try
				{
					s = i.GetAssemblyInfo();					
					// Keys are lowercased Query values; a duplicate makes Add throw, and the catch
					// then skips the whole assembly, including its types.
					mlist.Add(s.Query.ToLower(), s);
				}
				catch (Exception e)
				{
					if (rlog != null)
					{
						rlog.LogMessage("error", "Failed to get the assembly information of a connector assembly." + e.Message);
					}
					continue;
				}
				
				foreach (FormatterTypeInfo o in i.GetTypes(1))
				{
					try
					{
						CacheEntry d = new CacheEntry();
						d.FullName = o.TypeName;
						d.ShortName = o.Namespace;
						d.Location = o.GetDescription();
						// Every entry carries the lowercased Suffix of its assembly's settings,
						// written later as the modname attribute.
						d.Key = s.Suffix.ToLower();
						olist.Add(d.FullName, d);
						
						// The namespace part of the type name becomes a connector name in Options;
						// for example type A.B.Op adds key A.B, which cacheToFile later writes as
						// A.B.info. A name without a dot adds nothing.
						int ind = o.TypeName.LastIndexOf('.');
						if (ind != -1)
						{
							s.Options[o.TypeName.Substring(0, ind)] = o.TypeName.Substring(0, ind);
						}
						
						count ++;
					}
					catch (Exception e)
					{
						if (rlog != null)
						{
							rlog.LogMessage("error", "Failed to get the meta data for the type:" + o.TypeName + ". Error: " + e.Message);
						}
					}
				}
				
				// Kinds 2, 3 and 4 go to elist and differ only in the Hash label; kinds 2 and 3
				// use Add, so a repeated type name throws, is logged and is not counted.
				foreach (FormatterTypeInfo o in i.GetTypes(2))
				{
					try
					{
						CacheEntry d = new CacheEntry();
						d.FullName = o.TypeName;
						d.ShortName = o.Namespace;
						d.Location = o.GetDescription();
						d.Key = s.Suffix.ToLower();
						d.Hash = "Attribute";
						elist.Add(d.FullName, d);
						
						count ++;
					}
					catch (Exception e)
					{
						if (rlog != null)
						{
							rlog.LogMessage("error", "Failed to get the meta data for the type:" + o.TypeName + ". Error: " + e.Message);
						}
					}
				}
				
				foreach (FormatterTypeInfo o in i.GetTypes(3))
				{
					try
					{
						CacheEntry d = new CacheEntry();
						d.FullName = o.TypeName;
						d.ShortName = o.Namespace;
						d.Location = o.GetDescription();
						d.Key = s.Suffix.ToLower();
						d.Hash = "Item";
						elist.Add(d.FullName, d);
						
						count ++;
					}
                    catch (Exception e)
					{
						if (rlog != null)
						{
							rlog.LogMessage("error", "Failed to get the meta data for the type:" + o.TypeName + ". Error: " + e.Message);
						}
					}
				}
				
				foreach (FormatterTypeInfo o in i.GetTypes(4))
				{
					try
					{
						CacheEntry d = new CacheEntry();
						d.FullName = o.TypeName;
						d.ShortName = o.Namespace;
						d.Location = o.GetDescription();
						d.Key = s.Suffix.ToLower();
						d.Hash = "Feed";
						// Unlike the kinds above, the indexer replaces an existing entry of the
						// same name instead of failing.
						elist[d.FullName] = d;
						
						count ++;
					}
                    catch (Exception e)
					{
						if (rlog != null)
						{
							rlog.LogMessage("error", "Failed to get the meta data for the type:" + o.TypeName + ". Error: " + e.Message);
						}
					}
				}
			}
			
			return count;
		}
		
		/// <summary>
		/// Writes one file per Options key of every settings object; a connector name listed by two
		/// settings is written twice with the same content, since serialize always picks the first
		/// match.
		/// </summary>
		public void cacheToFile(string pat)
		{
			//SortedList mlist	key=connector name; value=ExportSettings
			
			foreach (ExportSettings s in mlist.Values)
			{
				foreach (string con in s.Options.Keys)
				{
					serialize(pat, con);
				}
			}
		}
		
		private void serialize(string cdir, string conname)
		{
			FileStream fs = null;
			
			try
			{
				// Exceptions from directory creation, serialization or writing are not caught
				// here; the finally only closes the stream.
				if (!Directory.Exists(cdir))
				{
					Directory.CreateDirectory(cdir);
				}
				
				string str = serialize(conname);
				// null means no settings object owns this connector name, so no file is created.
				if (str == null)
				{
					return;
				}
				
				// FileMode.Create replaces an existing file of the same name; the content is UTF-8
				// encoded.
				fs = new FileStream(Path.Combine(cdir, conname + ".info"), FileMode.Create, FileAccess.Write);
				byte[] bytes = enc.GetBytes(str);
				fs.Write(bytes, 0, bytes.Length);
			}
			finally
			{
				if (fs != null)
				{
					fs.Close();
				}
			}
		}
		
		/// <summary>
		/// Returns the XML text for one connector, or null when no settings object lists conname
		/// among its Options keys; matching ignores case.
		/// </summary>
		public string serialize(string conname) 
		{
			bool found = false;
			string str = "<mirorel:connector xmlns:mirorel=\"http://www.melmetro.com/ns?BeldeVio/v2/\"";
			
			if (mlist.Count > 0)
			{
				foreach (String key in mlist.Keys)
				{
					ExportSettings s = (ExportSettings)mlist[key];
					
					foreach (String n in s.Options.Keys)
					{
						// The first settings object whose Options contain the name supplies the
						// root attributes; the breaks make later matches irrelevant.
						if (n.ToLower() == conname.ToLower())
						{
							str += " company=\"" + StringUtil.EscapeXml(s.Title) + "\"";
							str += " configuration=\"" + StringUtil.EscapeXml(s.Label) + "\"";
							str += " copyright=\"" + StringUtil.EscapeXml(s.Text) + "\"";
							str += " description=\"" + StringUtil.EscapeXml(s.Prefix) + "\"";
							str += " product=\"" + StringUtil.EscapeXml(s.Keyword) + "\"";
							str += " title=\"" + StringUtil.EscapeXml(s.Name) + "\"";
							str += " version=\"" + StringUtil.EscapeXml(s.Range) + "\"";
							
							str += " platforms=\"" + StringUtil.EscapeXml(s.Caption) + "\"";
							
							// The check is case-sensitive; the jar name replaces the last .dll of
							// Query, so conn.dll becomes conn.jar, and a Query without .dll is
							// used unchanged.
							if (s.Caption.IndexOf("JAVA") >= 0)
							{
								str += " jar=\"" + StringUtil.EscapeXml(s.Query.LastIndexOf(".dll") >= 0 ? s.Query.Substring(0, s.Query.LastIndexOf(".dll")) + ".jar" : s.Query) + "\"";
							}
							
							str += " library=\"" + StringUtil.EscapeXml(s.Query) + "\"";
							
							str += " keywords=\"" + StringUtil.EscapeXml(s.Footer) + "\"";
							str += " url=\"" + StringUtil.EscapeXml(s.Filter) + "\"";
							
							str += ">\n";						
							
							found = true;
							break;
						}
					}
					if (found)
						break;
				}
			}
			
			if (!found)
			{
				return null;
			}
			
			if (olist.Count > 0)
			{
				foreach (String key in olist.Keys)
				{
					CacheEntry d = (CacheEntry)olist[key];
					
					// A case-insensitive prefix test, so every operation whose full name begins
					// with the connector name is included, e.g. A.B.Op for connector A.B.
					if (d.FullName.ToLower().StartsWith(conname.ToLower()))
					{		
						str += "<mirorel:operation name=\"" + StringUtil.EscapeXml(d.FullName) + "\" shortname=\"" + StringUtil.EscapeXml(d.ShortName) + "\" modname=\"" + StringUtil.EscapeXml(d.Key) + "\">\n";
						
						// The stored description text is parsed and rewritten through
						// GetRequestName rather than copied as is.
						OperationInfo th = new OperationInfo(d.FullName);
						th.LoadFromText(d.Location);
						str += AssemblyUtil.GetRequestName(th) + "\n</mirorel:operation>\n";
					}
				}
			}
			
			if (elist.Count > 0)
			{
				foreach (String key in elist.Keys)
				{
					CacheEntry d = (CacheEntry)elist[key];
					
					if (d.FullName.ToLower().StartsWith(conname.ToLower()))
					{		
						str += "<mirorel:formatter name=\"" + StringUtil.EscapeXml(d.FullName) + "\" shortname=\"" + StringUtil.EscapeXml(d.ShortName) + "\" modname=\"" + StringUtil.EscapeXml(d.Key) + "\" type=\"" + StringUtil.EscapeXml(d.Hash) + "\">\n";
						
						// Formatter description text is inserted unescaped, as raw markup inside
						// the element.
						str += d.Location;						
						str += "\n</mirorel:formatter>\n";
					}
				}
			}
			
			str += "</mirorel:connector>\n\n";
	
			return str;
		}
		
		/// <summary>
		/// Stores references to the three lists, not copies, so later changes to them on this
		/// instance show in the shared cache. Hashtable.Add throws if a key for this binDir already
		/// exists; the exception is swallowed and what is already stored stays in place.
		/// </summary>
		public void cacheToMem()
		{
			try
			{
				lock (cacheLock)
				{
					memCache.Add("_opcache" + binDir, olist);
					memCache.Add("_formatcache" + binDir, elist);
					memCache.Add("_modcache" + binDir, mlist);
				}
			}
            catch (Exception e)
			{
				//cannot add to memory
			}
		}
		
		/// <summary>
		/// Returns true only when all three lists are found for binDir; if any is missing, all
		/// three are reset to empty so a partial hit never leaves a mixed state.
		/// </summary>
		public bool updateFromMem()
		{
			olist = new SortedList();
			elist = new SortedList();
			mlist = new SortedList();
			
			int count = 0;
			
			try
			{				
				lock (cacheLock)
				{
					SortedList slist = (SortedList)memCache["_modcache" + binDir];
					if (slist != null)
					{
						mlist = slist;
						count ++;
					}
					
					slist = (SortedList)memCache["_opcache" + binDir];
					if (slist != null)
					{
						olist = slist;
						count ++;
					}
					
					slist = (SortedList)memCache["_formatcache" + binDir];
					if (slist != null)
					{
						elist = slist;
						count ++;
					}
				}
			}
            catch (Exception e)
			{
				//cannot get from memory
			}
			
			if (count != 3)
			{
				olist = new SortedList();
				elist = new SortedList();
				mlist = new SortedList();
				return false;
			}
			else
			{
				return true;
			}
		}
		
		/// <summary>
		/// A field rather than a local so the finally in updateFromFile can close it; each call
		/// overwrites it.
		/// </summary>
		FileStream fstream = null;
		
		/// <summary>
		/// Parses the whole string in one call; the parser reports back through the Fire* methods,
		/// which add to the current lists without clearing them. Returns false only when parsing
		/// throws.
		/// </summary>
		public bool updateFromString(string info_xml)
		{			
			bool found = false;
			
			try
			{
				xmlp = new SgmlParser(this, this);
				
				// Only this path enables capture; updateFromFile leaves it at the parser's
				// default.
				xmlp.SetCaptureEnabled (true);
				xmlp.SetStandalone (true);
				
				xmlp.WriteTextString(info_xml);
				
				found = true;
			}
			catch(Exception e)
			{
			}
			
			return found;
		}

		/// <summary>
		/// Returns true when the whole file was read and fed without an exception; open or parse
		/// errors are swallowed and give false.
		/// </summary>
		public bool updateFromFile(string file)
		{
			bool found = false;
			
			try
			{
				xmlp = new SgmlParser(this, this);
				
				xmlp.SetStandalone (true);
				
				FileInfo fi = new FileInfo(file);
				
				fstream = new FileStream(file, FileMode.Open, FileAccess.Read);
				int c;
				
				while((c = fstream.Read(fdata, 0, fdata.Length)) != 0)
				{
					xmlp.WriteTextString(enc.GetString (fdata, 0, c));
				}
				
				found = true;
			}
			catch(Exception e)
			{
			}
			finally
			{
				if (fstream != null)
				{
					fstream.Close();
				}
			}
			
			return found;
		}
		
		/// <summary>
		/// Shared by all instances and guarded by cacheLock; no method here removes entries, so
		/// they stay for the life of the process.
		/// </summary>
		static Hashtable memCache = new Hashtable();
		static object cacheLock = new object();
		
		//---------------------------XML parser methods-----------------------------------
   		public void FireStartElement (string nameSpace, string element,
		                              string QName, bool isEmpty)
   		{
			// A new entry is started for each operation or formatter element; text callbacks
			// append to it until the matching end element stores it.
			if (element.Equals ("operation") || element.Equals ("formatter"))
			{
				currDetail = new CacheEntry();
			}
			
   		}
		
   		public void FireEndElement (string nameSpace, string element,
		                            string QName, bool isEmpty)
   		{
   			// Attribute names and values are copied into two parallel lists from the parser's
   			// current root node, so an index found in names selects the matching value.
   			FeedNode attrs = xmlp.documentRoot;
			
			ObjectList names = new ObjectList();
			ObjectList values = new ObjectList();
			
			for (int i = 0; i < attrs.entries.GetCount(); i ++)
			{
				NamedValue att = (NamedValue)attrs.entries.ItemAt(i);
				names.Add(att.GetLocalName());
				values.Add(att.GetContent());
			}
			
			if (element == "connector")
			{
				ExportSettings s = new ExportSettings();
			
				int ind = -1;
				// library is checked after jar, so when both attributes exist, library wins for
				// Query.
				if ((ind = names.IndexOf("jar")) != -1)
				{
					s.Query = (string)values.ItemAt(ind);
				}
				if ((ind = names.IndexOf("library")) != -1)
				{
					s.Query = (string)values.ItemAt(ind);
				}				
				if ((ind = names.IndexOf("product")) != -1)
				{
					s.Keyword = (string)values.ItemAt(ind);
				}
				if ((ind = names.IndexOf("configuration")) != -1)
				{
					s.Label = (string)values.ItemAt(ind);
				}				
				if ((ind = names.IndexOf("company")) != -1)
				{
					s.Title = (string)values.ItemAt(ind);
				}
				if ((ind = names.IndexOf("copyright")) != -1)
				{
					s.Text = (string)values.ItemAt(ind);
				}
				if ((ind = names.IndexOf("description")) != -1)
				{
					s.Prefix = (string)values.ItemAt(ind);
				}
				if ((ind = names.IndexOf("title")) != -1)
				{
					s.Name = (string)values.ItemAt(ind);
				}				
				if ((ind = names.IndexOf("version")) != -1)
				{
					s.Range = (string)values.ItemAt(ind);
				}
				if ((ind = names.IndexOf("keywords")) != -1)
				{
					s.Footer = (string)values.ItemAt(ind);
				}
				if ((ind = names.IndexOf("url")) != -1)
				{
					s.Filter = (string)values.ItemAt(ind);
				}
				if ((ind = names.IndexOf("platforms")) != -1)
				{
					s.Caption = (string)values.ItemAt(ind);
				}
				
				// Parsed settings are keyed by Query as written, not lowercased as in
				// generateCache; Add throws on a repeated Query.
				if (s.Query != "")
				{
					mlist.Add(s.Query, s);
				}
			}
			
			if (element == "operation" || element == "formatter")
			{
				int ind = -1;
				if ((ind = names.IndexOf("name")) != -1)
				{
					currDetail.FullName = (string)values.ItemAt(ind);
				}
				if ((ind = names.IndexOf("shortname")) != -1)
				{
					currDetail.ShortName = (string)values.ItemAt(ind);
				}
				if ((ind = names.IndexOf("modname")) != -1)
				{
					currDetail.Key = (string)values.ItemAt(ind);
				}
				if ((ind = names.IndexOf("type")) != -1)
				{
					currDetail.Hash = (string)values.ItemAt(ind);
				}
				
				FeedNode n = null;
				
				// When an info child exists, its text taken from the parser context replaces
				// whatever the character callbacks appended.
				if ((n = attrs.FindChild("info")) != null)
				{
					currDetail.Location = n.context.GetSubstring(n.ordinal, n.depth);
				}
				
				// Stored through the indexer, so a repeated name replaces the earlier entry;
				// currDetail is then cleared so later text no longer appends to it.
				if (element.Equals("operation"))
				{
					olist[currDetail.FullName] = currDetail;
				}
				else
				{
					elist[currDetail.FullName] = currDetail;
				}
				
				currDetail = null;
			}
		}
		
   		/// <summary>
   		/// Appends text only while an operation or formatter element is open.
   		/// </summary>
   		public void FireCharacters(string text)
   		{
			if (!(currDetail == null))
			{
				currDetail.Location += text;
			}
   		}
		
		public void FireIgnorableWhitespace (string text)
		{
		}
		
		public void FireComment(string text)
		{		
		}
		
   		public void FireStartPrefixMapping (string prefix, string URI)
   		{
   		}
		
		public void FireEndPrefixMapping (string prefix)
		{
		}
		
      	/// <summary>
      	/// Parser errors are ignored here, so the update methods report failure only when an
      	/// exception reaches them.
      	/// </summary>
      	public void FireError (int errorCode, string description)
      	{
      	}

   		public void FireEvalEntity(string entity, string[] value)
   		{
   		}
		
   		public void FireSpecialSection(string sectionId,string text)
   		{
			// Only sections with this id are appended to the current entry; other special sections
			// are dropped.
			if (sectionId.Equals("EVDEFEN"))
			{
				currDetail.Location += text;
			}
   		}
		
   		public void FireMeta(string text)
   		{
   		}
		
   		public void FirePI(string text)
   		{
   		}

	}
} 

/*
 * Collects connector, operation and formatter descriptions into three sorted tables. The tables
 * are filled from registered sources through v, from markup parsed by Q or L, or from a static
 * cache shared by all instances through g. During parsing the parser calls back into this
 * instance: x opens an entry for an operation or formatter element, lk and k append text to it,
 * and l reads the element's attributes and files the entry. O publishes the tables to the cache
 * under a suffix. u writes one UTF-8 ".info" file per module name, using markup rendered by i.
 */
using MelmeTro;
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Threading;

namespace kwo170n
{
	public class nRi : vM
	{
		/// <summary>
		/// Shared by every instance and keyed by a table name plus cacheKeySuffix, so instances
		/// with the same suffix read and replace each other's tables.
		/// </summary>
		private static Hashtable Cache = new Hashtable();

		/// <summary>
		/// Guards Cache in both O and g, so g never sees only some of the three entries from one O
		/// call.
		/// </summary>
		private static object CacheLock = new object();

		/// <summary>
		/// The operation or formatter being built while parsing; x sets it, l files and clears it,
		/// and it is null between elements.
		/// </summary>
		private nRX currentEntry;

		private nEE logger;

		/// <summary>
		/// Empty by default, so instances created without a suffix share the same cache entries.
		/// </summary>
		private string cacheKeySuffix;

		/// <summary>
		/// Operations keyed by their full name k.
		/// </summary>
		public SortedList K = new SortedList();

		/// <summary>
		/// Formatters keyed by their full name k; each entry's w holds its kind.
		/// </summary>
		public SortedList H = new SortedList();

		/// <summary>
		/// Connectors; v keys them by lower-cased library name, while l keys them by the name as
		/// written.
		/// </summary>
		public SortedList c = new SortedList();

		/// <summary>
		/// Chunk size for Q; each read decodes at most this many bytes.
		/// </summary>
		private byte[] readBuffer;

		private FileStream inputStream;

		/// <summary>
		/// Holds the parser S, the encoding A, the namespace text D and the source R that v
		/// enumerates.
		/// </summary>
		private RaF.aiy state = new RaF.aiy();

		/// <summary>
		/// Builds the markup for one module name, matched by case-insensitive prefix, so "acme"
		/// matches both "Acme.Data" and "AcmeTools". Returns null when no connector lists a
		/// matching module name. Otherwise every operation and formatter whose name starts with
		/// moduleName is appended, from any connector, and the connector tag is closed at the end.
		/// </summary>
		public string i(string moduleName)
		{
			bool found = false;
			string str = "<mirorel:connector xmlns:mirorel=\"http://www.ops.example/ns?BeldeVio/v2/\"";
			if (this.c.Count != 0)
			{
				foreach (string key in this.c.Keys)
				{
					Zp zp = (Zp)this.c[key];
					foreach (string name in zp.crn.y())
					{
						// Only the first matching connector's attributes go on the opening tag,
						// because both loops stop once a match is found.
						if (name.ToLower().StartsWith(moduleName.ToLower()))
						{
							str = string.Concat(str, " company=\"", CO.X(zp.K), "\"");
							str = string.Concat(str, " configuration=\"", CO.X(zp.x), "\"");
							str = string.Concat(str, " copyright=\"", CO.X(zp.q), "\"");
							str = string.Concat(str, " description=\"", CO.X(zp.h), "\"");
							str = string.Concat(str, " product=\"", CO.X(zp.S), "\"");
							str = string.Concat(str, " title=\"", CO.X(zp.R), "\"");
							str = string.Concat(str, " version=\"", CO.X(zp.O), "\"");
							str = string.Concat(str, " platforms=\"", CO.X(zp.L), "\"");
							if (zp.L.IndexOf("JAVA") >= 0)
							{
								// Derives the jar name from the library name, for example
								// "Acme.Data.dll" becomes "Acme.Data.jar". A library name without
								// ".dll" is used as it is.
								str = string.Concat(str, " jar=\"", CO.X(zp.C.IndexOf(".dll") >= 0 ? zp.C.Substring(0, zp.C.IndexOf(".dll")) + ".jar" : zp.C), "\"");
							}
							str = string.Concat(str, " library=\"", CO.X(zp.C), "\"");
							str = string.Concat(str, " keywords=\"", CO.X(zp.f), "\"");
							str = string.Concat(str, " url=\"", CO.X(zp.v), "\"");
							str = str + ">\n";
							found = true;
							break;
						}
					}
					if (found)
					{
						break;
					}
				}
			}
			if (!found)
			{
				return null;
			}
			if (this.K.Count != 0)
			{
				foreach (string key in this.K.Keys)
				{
					nRX operation = (nRX)this.K[key];
					if (operation.k.ToLower().StartsWith(moduleName.ToLower()))
					{
						string[] parts = new string[8];
						parts[0] = str;
						parts[1] = "<mirorel:operation name=\"";
						parts[2] = CO.X(operation.k);
						parts[3] = "\" shortname=\"";
						parts[4] = CO.X(operation.c);
						parts[5] = "\" modname=\"";
						parts[6] = CO.X(operation.u);
						parts[7] = "\">\n";
						str = string.Concat(parts);
						// Operation info is rendered through nnS and nRO.Q, while formatter info
						// below is copied as raw text.
						nnS script = new nnS(operation.k);
						script.H(operation.N);
						str = str + nRO.Q(script);
						str = str + "\n</mirorel:operation>\n";
					}
				}
			}
			if (this.H.Count != 0)
			{
				foreach (string key in this.H.Keys)
				{
					nRX formatter = (nRX)this.H[key];
					if (formatter.k.ToLower().StartsWith(moduleName.ToLower()))
					{
						string[] parts = new string[10];
						parts[0] = str;
						parts[1] = "<mirorel:formatter name=\"";
						parts[2] = CO.X(formatter.k);
						parts[3] = "\" shortname=\"";
						parts[4] = CO.X(formatter.c);
						parts[5] = "\" modname=\"";
						parts[6] = CO.X(formatter.u);
						parts[7] = "\" type=\"";
						parts[8] = CO.X(formatter.w);
						parts[9] = "\">\n";
						str = string.Concat(parts);
						str = str + formatter.N;
						str = str + "\n</mirorel:formatter>\n";
					}
				}
			}
			str = str + "</mirorel:connector>\n\n";
			return str;
		}

		/// <summary>
		/// Creates the directory if needed and overwrites "&lt;moduleName&gt;.info" with the UTF-8
		/// bytes of i's output; when i returns null, no file is created.
		/// </summary>
		private void WriteInfoFile(string directory, string moduleName)
		{
			FileStream fileStream = null;
			string str;
			try
			{
				try
				{
					bool flag = Directory.Exists(directory);
					if (!flag)
					{
						Directory.CreateDirectory(directory);
					}
					str = this.i(moduleName);
					flag = str == null;
					if (!flag)
					{
						fileStream = new FileStream(Path.Combine(directory, moduleName + ".info"), System.IO.FileMode.Create, System.IO.FileAccess.Write);
						byte[] bytes = this.state.A.GetBytes(str);
						fileStream.Write(bytes, 0, bytes.Length);
					}
				}
				catch (Exception)
				{
					throw;
				}
			}
			finally
			{
				// Closes the stream even when writing throws; the error still reaches the caller
				// through the rethrow.
				bool flag1 = fileStream != null;
				if (flag1)
				{
					fileStream.Close();
				}
			}
		}

		/// <summary>
		/// Parses the file at path and returns true only if every chunk was read and fed to the
		/// parser without an exception; any error is swallowed and gives false. Parser callbacks
		/// fill K, H and c while aa runs.
		/// </summary>
		public bool Q(string path)
		{
			bool flag = false;
			int num;
			bool flag1;
			try
			{
				vY parser = new vY(this, this);
				this.state.S = parser;
				this.state.S.@as(true);
				FileInfo fileInfo = new FileInfo(path);
				this.inputStream = new FileStream(path, FileMode.Open, FileAccess.Read);
				// One Decoder for the whole file keeps the leading bytes of a UTF-8 sequence split
				// across two reads and emits the character whole on the next read, instead of
				// decoding the halves as invalid bytes.
				Decoder decoder = this.state.A.GetDecoder();
				// Sized by GetMaxCharCount so that one full buffer always fits.
				char[] chars = new char[this.state.A.GetMaxCharCount(this.readBuffer.Length)];
				while (true)
				{
					// Read returns 0 only at end of file; shorter reads are decoded using their
					// actual count num.
					num = this.inputStream.Read(this.readBuffer, 0, this.readBuffer.Length);
					flag1 = num == 0;
					if (flag1)
					{
						break;
					}
					int charCount = decoder.GetChars(this.readBuffer, 0, num, chars, 0);
					this.state.S.aa(new string(chars, 0, charCount));
				}
				flag = true;
			}
			catch (Exception)
			{
			}
			finally
			{
				bool flag3 = this.inputStream != null;
				if (flag3)
				{
					this.inputStream.Close();
				}
			}
			return flag;
		}

		/// <summary>
		/// Leaves state.R null, so v cannot enumerate sources on this instance.
		/// </summary>
		public nRi(string directory)
		{
			this.currentEntry = null;
			this.state.R = null;
			this.logger = null;
			this.cacheKeySuffix = "";
			this.K = new SortedList();
			this.H = new SortedList();
			this.c = new SortedList();
			this.state.S = null;
			this.readBuffer = new byte[1024];
			this.state.D = "http://www.ops.example/ns?BeldeVio/v2/";
			this.state.A = new UTF8Encoding();
			this.inputStream = null;
		}

		public nRi()
		{
			this.currentEntry = null;
			this.state.R = null;
			this.logger = null;
			this.cacheKeySuffix = "";
			this.K = new SortedList();
			this.H = new SortedList();
			this.c = new SortedList();
			this.state.S = null;
			this.readBuffer = new byte[1024];
			this.state.D = "http://www.ops.example/ns?BeldeVio/v2/";
			this.state.A = new UTF8Encoding();
			this.inputStream = null;
		}

		/// <summary>
		/// The constructor that sets state.R, which v enumerates; the cast goes through object, so
		/// a source that is not an nRZ throws InvalidCastException here.
		/// </summary>
		internal nRi(string directory, nEd source)
		{
			this.currentEntry = null;
			this.state.R = null;
			this.logger = null;
			this.cacheKeySuffix = "";
			this.K = new SortedList();
			this.H = new SortedList();
			this.c = new SortedList();
			this.state.S = null;
			this.readBuffer = new byte[1024];
			this.state.D = "http://www.ops.example/ns?BeldeVio/v2/";
			this.state.A = new UTF8Encoding();
			this.inputStream = null;
			this.state.R = (nRZ)(object)source;
		}

		/// <summary>
		/// Adds a logger for v's error messages; without it, failures in v produce no output.
		/// </summary>
		internal nRi(string directory, nEd source, nEE log) : this(directory, source)
		{
			this.logger = log;
		}

		/// <summary>
		/// The suffix keeps this instance's cache entries in O and g apart from those of other
		/// suffixes.
		/// </summary>
		internal nRi(string directory, nEd source, nEE log, string suffix) : this(directory, source, log)
		{
			this.cacheKeySuffix = suffix;
		}

		/// <summary>
		/// Fills c, K and H from every source of state.R and returns how many operations and
		/// formatters were added. A name seen twice replaces the earlier entry but is counted
		/// twice. A source whose connector info fails is logged and skipped entirely, while a
		/// failing single entry is logged and only that entry is skipped.
		/// </summary>
		public int v()
		{
			int num1 = 0;
			foreach (nFk current in this.state.R.L())
			{
				Zp zp = null;
				try
				{
					zp = current.Ys();
					this.c[zp.C.ToLower()] = zp;
				}
				catch (Exception exception)
				{
					if (this.logger != null)
					{
						this.logger.m("error", "Failed to get the assembly information of a connector assembly." + exception.Message);
					}
					continue;
				}
				foreach (RegisteredCallInfo nRu1 in current.K(1))
				{
					try
					{
						nRX _nRX = new nRX()
						{
							k = nRu1.y,
							c = nRu1.x,
							N = nRu1.K()
						};
						// modname is the connector's m value trimmed and lower-cased, so " Acme "
						// gives "acme".
						_nRX.u = zp.m.Trim().ToLower();
						this.K[_nRX.k] = _nRX;
						// Only operations register module names: "Acme.Read" adds "Acme" to the
						// connector's crn, which u and i later use; a name without a dot adds
						// nothing.
						int num3 = nRu1.y.IndexOf('.');
						if (num3 != -1)
						{
							zp.crn[nRu1.y.Substring(0, num3)] = nRu1.y.Substring(0, num3);
						}
						num1++;
					}
					catch (Exception exception1)
					{
						if (this.logger != null)
						{
							this.logger.m("error", "Failed to get the meta data for the type:" + nRu1.y + ". Error: " + exception1.Message);
						}
					}
				}
				// Kinds 2, 3 and 4 all go into H and differ only in the type text, so a formatter
				// name used under two kinds keeps the last one.
				foreach (RegisteredCallInfo nRu2 in current.K(2))
				{
					try
					{
						nRX _nRX1 = new nRX()
						{
							k = nRu2.y,
							c = nRu2.x,
							N = nRu2.K()
						};
						_nRX1.u = zp.m.Trim().ToLower();
						_nRX1.w = "Attribute";
						this.H[_nRX1.k] = _nRX1;
						num1++;
					}
					catch (Exception exception3)
					{
						if (this.logger != null)
						{
							this.logger.m("error", "Failed to get the meta data for the type:" + nRu2.y + ". Error: " + exception3.Message);
						}
					}
				}
				foreach (RegisteredCallInfo nRu3 in current.K(3))
				{
					try
					{
						nRX _nRX2 = new nRX()
						{
							k = nRu3.y,
							c = nRu3.x,
							N = nRu3.K()
						};
						_nRX2.u = zp.m.Trim().ToLower();
						_nRX2.w = "Item";
						this.H[_nRX2.k] = _nRX2;
						num1++;
					}
					catch (Exception exception4)
					{
						if (this.logger != null)
						{
							this.logger.m("error", "Failed to get the meta data for the type:" + nRu3.y + ". Error: " + exception4.Message);
						}
					}
				}
				foreach (RegisteredCallInfo nRu4 in current.K(4))
				{
					try
					{
						nRX _nRX3 = new nRX()
						{
							k = nRu4.y,
							c = nRu4.x,
							N = nRu4.K()
						};
						_nRX3.u = zp.m.Trim().ToLower();
						_nRX3.w = "Feed";
						this.H[_nRX3.k] = _nRX3;
						num1++;
					}
					catch (Exception exception5)
					{
						if (this.logger != null)
						{
							this.logger.m("error", "Failed to get the meta data for the type:" + nRu4.y + ". Error: " + exception5.Message);
						}
					}
				}
			}
			return num1;
		}

		/// <summary>
		/// One file is written into the directory b per module name recorded for each
		/// connector.
		/// </summary>
		public void u(string b)
		{
			foreach (Zp current in this.c.Values)
			{
				// i matches by name prefix over all connectors, so the written content depends
				// only on name; a name listed by two connectors is written twice to the same file.
				foreach (string name in current.crn.y())
				{
					this.WriteInfoFile(b, name);
				}
			}
		}

		/// <summary>
		/// Publishes the three tables to the shared cache. The tables are stored as references, so
		/// later changes to K, H or c show up through the cache. A second call with the same suffix
		/// replaces all three entries.
		/// </summary>
		public void O()
		{
			try
			{
				object syncRoot = CacheLock;
				Monitor.Enter(syncRoot);
				try
				{
					Cache["_opcache" + this.cacheKeySuffix] = this.K;
					Cache["_formatcache" + this.cacheKeySuffix] = this.H;
					Cache["_modcache" + this.cacheKeySuffix] = this.c;
				}
				finally
				{
					Monitor.Exit(syncRoot);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Loads the three tables for this instance's suffix and returns true only if all three
		/// were cached. The loaded lists are the same objects other instances hold, so later
		/// changes made through this instance, such as parsing more markup, are seen by them too.
		/// </summary>
		public bool g()
		{
			bool flag;
			this.K = new SortedList();
			this.H = new SortedList();
			this.c = new SortedList();
			int num1 = 0;
			try
			{
				object syncRoot = CacheLock;
				Monitor.Enter(syncRoot);
				try
				{
					SortedList item = (SortedList)Cache["_modcache" + this.cacheKeySuffix];
					if (item != null)
					{
						this.c = item;
						num1++;
					}
					SortedList item1 = (SortedList)Cache["_opcache" + this.cacheKeySuffix];
					if (item1 != null)
					{
						this.K = item1;
						num1++;
					}
					SortedList item2 = (SortedList)Cache["_formatcache" + this.cacheKeySuffix];
					if (item2 != null)
					{
						this.H = item2;
						num1++;
					}
				}
				finally
				{
					Monitor.Exit(syncRoot);
				}
			}
			catch (Exception)
			{
			}
			// Partial success also lands here. Fresh lists are assigned so that lists shared
			// through the cache are left intact.
			if (num1 != 3)
			{
				this.K = new SortedList();
				this.H = new SortedList();
				this.c = new SortedList();
				flag = false;
			}
			else
			{
				flag = true;
			}
			return flag;
		}

		/// <summary>
		/// Works like Q but parses text in one aa call and also calls ae(true) first. Returns false
		/// if parsing throws, and entries filed before the error stay in the tables.
		/// </summary>
		public bool L(string text)
		{
			bool flag = false;
			try
			{
				vY parser = new vY(this, this);
				this.state.S = parser;
				this.state.S.ae(true);
				this.state.S.@as(true);
				this.state.S.aa(text);
				flag = true;
			}
			catch (Exception)
			{
			}
			return flag;
		}

		/// <summary>
		/// Text arriving while no operation or formatter entry is open is dropped.
		/// </summary>
		public void lk(string text)
		{
			bool flag = this.currentEntry != null;
			if (flag)
			{
				this.currentEntry.N += text;
			}
		}

		/// <summary>
		/// No-op callback; its text changes no table.
		/// </summary>
		public void lt(string text)
		{
		}

		/// <summary>
		/// Collects attribute names and values into two parallel lists, so the index of a name in
		/// names fetches its value from values; for example, product="P" and version="1" give names
		/// [product, version] and values [P, 1].
		/// </summary>
		public void l(string namespaceUri, string elementName, string qualifiedName, bool isEmpty)
		{
			vj element = (vj)this.state.S.bfy;
			p names = new p();
			p values = new p();
			int num = 0;
			while (num < element.B.R())
			{
				vH attribute = (vH)element.B.e(num);
				names.Add(attribute.K());
				values.Add(attribute.C());
				num++;
			}
			if (elementName.Equals("connector"))
			{
				Zp zp = new Zp();
				int index = names.IndexOf("jar");
				if (index != -1)
				{
					zp.C = (string)values.e(index);
				}
				// Checked after jar, so library wins when both are present.
				index = names.IndexOf("library");
				if (index != -1)
				{
					zp.C = (string)values.e(index);
				}
				index = names.IndexOf("product");
				if (index != -1)
				{
					zp.S = (string)values.e(index);
				}
				index = names.IndexOf("configuration");
				if (index != -1)
				{
					zp.x = (string)values.e(index);
				}
				index = names.IndexOf("company");
				if (index != -1)
				{
					zp.K = (string)values.e(index);
				}
				index = names.IndexOf("copyright");
				if (index != -1)
				{
					zp.q = (string)values.e(index);
				}
				index = names.IndexOf("description");
				if (index != -1)
				{
					zp.h = (string)values.e(index);
				}
				index = names.IndexOf("title");
				if (index != -1)
				{
					zp.R = (string)values.e(index);
				}
				index = names.IndexOf("version");
				if (index != -1)
				{
					zp.O = (string)values.e(index);
				}
				index = names.IndexOf("keywords");
				if (index != -1)
				{
					zp.f = (string)values.e(index);
				}
				index = names.IndexOf("url");
				if (index != -1)
				{
					zp.v = (string)values.e(index);
				}
				index = names.IndexOf("platforms");
				if (index != -1)
				{
					zp.L = (string)values.e(index);
				}
				// Stored under C as written, not lower-cased as v does.
				if (zp.C != "")
				{
					this.c[zp.C] = zp;
				}
			}
			// Requires x to have opened currentEntry for this element, since the assignments below
			// go through it.
			if (elementName.Equals("operation") || elementName.Equals("formatter"))
			{
				int index = names.IndexOf("name");
				if (index != -1)
				{
					this.currentEntry.k = (string)values.e(index);
				}
				index = names.IndexOf("shortname");
				if (index != -1)
				{
					this.currentEntry.c = (string)values.e(index);
				}
				index = names.IndexOf("modname");
				if (index != -1)
				{
					this.currentEntry.u = (string)values.e(index);
				}
				index = names.IndexOf("type");
				if (index != -1)
				{
					this.currentEntry.w = (string)values.e(index);
				}
				// When FC returns an "info" element, the value built by W replaces whatever lk and
				// k appended to N.
				vj info = element.FC("info");
				if (info != null)
				{
					this.currentEntry.N = info.bfd.W(info.bfa, info.W);
				}
				if (elementName.Equals("operation"))
				{
					this.K[this.currentEntry.k] = this.currentEntry;
				}
				else
				{
					this.H[this.currentEntry.k] = this.currentEntry;
				}
				// After this, text is dropped until x opens the next entry.
				this.currentEntry = null;
			}
		}

		public void lU(string text)
		{
		}

		public void R(int code, string message)
		{
		}

		public void Y(string name, string[] values)
		{
		}

		public void lW(string text)
		{
		}

		public void lp(string text)
		{
		}

		public void ln(string text)
		{
		}

		/// <summary>
		/// Only text of kind "EVDEFEN" is added to the entry's info. It assumes an operation or
		/// formatter element is open.
		/// </summary>
		public void k(string kind, string text)
		{
			bool flag = kind.Equals("EVDEFEN");
			if (flag)
			{
				nRX _nRX = this.currentEntry;
				_nRX.N = _nRX.N + text;
			}
		}

		/// <summary>
		/// Starting a new operation or formatter discards any entry that l never filed.
		/// </summary>
		public void x(string namespaceUri, string elementName, string qualifiedName, bool isEmpty)
		{
			bool flag = elementName.Equals("operation") || elementName.Equals("formatter");
			if (flag)
			{
				this.currentEntry = new nRX();
			}
		}

		public void t(string name, string value)
		{
		}
	}
}

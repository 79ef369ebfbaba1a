/*
 * Keeps a list of FSj entries in i and drives both sides of archive work: it fills that list from
 * file specs on disk, and it runs a per-entry step over the list while honouring exclude patterns
 * and an attribute mask. Adding starts at E, which splits the specs on '|' and walks files and
 * directories through N, T and K. Running starts at r or P, which work out the included entries in
 * G and the size total in base.x, then loop through ProcessEntries. Calls that change settings
 * first check base.T() and report code 125 while the component is busy. F acts as a stop flag that
 * each loop checks.
 */
using System;
using System.IO;
using System.Collections;

namespace kwo170n
{
	abstract class FRn: FRk
	{

		#region "Protected and Internal Members"


		/// <summary>
		/// Prefix set by u(string) and put in front of the path in S(path, name, ...); it gets a
		/// trailing localSeparator unless the value is "" or already ends in a slash.
		/// </summary>
		protected internal string jaf = "";
		/// <summary>
		/// The working list of entries; every cast in this class treats its items as FSj.
		/// </summary>
		protected internal ObjectVector i = new ObjectVector();
		/// <summary>
		/// Set to true by the constructor. It controls whether T descends into subdirectories,
		/// whether N recurses, and whether r accepts a pattern directory that is only a prefix of
		/// the path's directory.
		/// </summary>
		protected internal bool jag;
		internal string jah;

		/// <summary>
		/// Holds one flag per entry, true meaning the entry is included. It is only grown, never
		/// shrunk, so it can be longer than i; only the first i.v() slots mean anything.
		/// </summary>
		protected internal bool[] G = new bool[0];
		/// <summary>
		/// Exclude patterns separated by '|', read by r.
		/// </summary>
		protected internal string W = "";
		/// <summary>
		/// Bit mask of excluded attributes: 0x2 H, 0x4 S, 0x20 A, 0x1 R. An entry is skipped when
		/// its L() value shares any bit with this mask.
		/// </summary>
		protected internal int k = 0;

		protected internal abstract void zI(int index);
		protected internal abstract void Vj();
		protected internal abstract void Vb();
        protected internal static int n = 0x100;

        internal int U;
		internal long R;
		internal int jai;
		internal int V;
		internal int x;

		internal bool jaj;
		internal bool jak;
        internal bool jal;
        internal bool jam;

		internal long m;

		#endregion

		#region "Public Methods"

		public abstract void VG();
		public abstract void Vd();

		public FRn(object owner): base(owner)
		{
			this.izy = true;
			jag = true;
		}


		/// <summary>
		/// Runs T() and J() before handing the value to the base, so the per-entry size values are
		/// reset whenever this changes.
		/// </summary>
		public override void zc(string value)
		{
			if (base.T())
			{
				X(125, "Component is busy.");
			}
			try
			{
				this.T();
				J();
				base.zc(value);
			}
			catch (IOException ex)
			{
				X(ex);
			}
		}

		/// <summary>
		/// Resets the two size values of every entry.
		/// </summary>
		protected internal void T()
		{
			int index = 0;
			while (index < i.v())
			{
				((FSj)i.i(index)).J(-1L);
				((FSj)i.i(index)).K(-1L);
				index++;
			}
		}


		/// <summary>
		/// Sets the name of an entry.
		/// </summary>
        /// <param name="index">Index of the entry.</param>
        /// <param name="name">Value to set as entry name.</param>
		public void w(int index, string name)
		{
			// State 3 is the busy state set by ProcessEntries. State 2 leaves the size values
			// alone; any other state runs J() and T() first.
			if (base.w == 3)
			{
				X(125, "Component is busy.");
			}
			try
			{
				if (base.w != 2)
				{
					J();
					this.T();
				}
				if (!(index >= 0 && index < i.v()))
				{
					X(117, "Index out of range.");
				}
				((FSj)i.i(index)).S(Fv(name));
			}
			catch (IOException ex)
			{
				X(ex);
			}
		}

        /// <summary>
		/// Sets the patterns of the entries to exclude.
		/// </summary>
        /// <param name="value">Patterns separated by '|'.</param>
		public void y(string value)
		{
			if (base.T())
			{
				X(125, "Component is busy.");
			}
			W = value;
		}

        /// <summary>
		/// Gets the patterns of the entries to exclude.
		/// </summary>
		public string N()
		{
			string result;
			result = W;
			return result;
		}

		/// <summary>
		/// All writes to k go through here, so the busy check applies to both parse paths and to
		/// Vh.
		/// </summary>
		private void SetExcludedAttributes(int mask)
		{
			if (base.T())
			{
				X(125, "Component is busy.");
			}

            k = mask;
		}

		/// <summary>
		/// The value is first tried as a number through FLY.y. If that throws, it is scanned for
		/// the letters H, S, A and R. For example, "HR" gives 0x2 | 0x1 = 0x3.
		/// </summary>
		private void ParseExcludedAttributes(string value)
		{
			int mask;

			try
			{
				mask = FLY.y(value);

				SetExcludedAttributes(mask);
				return;
			}
			catch (Exception)
			{
			}

			mask = 0;
			value = ResultColumn.F<string>(value, 428, 'Ƒ');
			if (StringIndexOfProxy.V<string>(value, 'H', 'Ί', 967) != -1)
			{
				mask |= 0x2;
			}
			if (StringIndexOfProxy.V<string>(value, 'S', '¤', 233) != -1)
			{
				mask |= 0x4;
			}
			if (StringIndexOfProxy.V<string>(value, 'A', 'ǁ', 396) != -1)
			{
				mask |= 0x20;
			}
			if (StringIndexOfProxy.V<string>(value, 'R', '̡', 876) != -1)
			{
				mask |= 0x1;
			}
			SetExcludedAttributes(mask);
		}

        /// <summary>
		/// Gets the excluded file attributes.
		/// </summary>
        /// <returns>A string holding 'H' for hidden, 'S' for system, 'A' for archive and 'R' for read-only files.</returns>
		public string H()
		{
			// Letters come out in the fixed order H, S, A, R, whatever order they were given in;
			// mask 0x23 gives "HAR".
			string result = "";

			if ((k & 0x2) == 0x2)
			{
				result = TwoPartConcatProxy.B<string, string>(result, "H", 'ǝ', 461);
			}

			if ((k & 0x4) == 0x4)
			{
				result = TwoPartConcatProxy.B<string, string>(result, "S", 'ϔ', 964);
			}

			if ((k & 0x20) == 0x20)
			{
				result = TwoPartConcatProxy.B<string, string>(result, "A", 'Ġ', 304);
			}

			if ((k & 0x1) == 0x1)
			{
				result = result + "R";
			}

			return result;
		}

        /// <summary>
        /// When true, ProcessEntries replaces each entry's P value with FX of its yF value just
        /// before zI runs.
        /// </summary>
        private bool extractFilesOnly = false;

        public bool B()
        {
            return this.extractFilesOnly;
        }

        public void N(bool value)
        {
            this.extractFilesOnly = value;
        }


        public void S(bool value)
		{
            this.izy = value;
		}


        public bool O()
		{
			bool result;
            result = this.izy;
			return result;
		}


		/// <summary>
        /// Determines whether directory information is recorded when building archives or used when extracting archives.  
        /// </summary>
        /// <param name="value">When set to true, directory information is recorded when an archive is built or used when extracting an archive.</param>
		public void J(bool value)
		{
			if (base.T())
			{
				X(125, "Component is busy.");
			}
			jag = value;
		}


		/// <summary>
        /// Determines whether directory information is recorded when building archives or used when extracting archives. 
		/// </summary>
		/// <returns>Returns true if directory information is recorded when an archive is built or used when extracting an archive.</returns>
		public bool E()
		{
			bool result = jag;
			return result;
		}


		/// <summary>
		/// Lets a subclass change how the prefix is stored; S() returns it unchanged.
		/// </summary>
		public virtual void u(string value)
		{
			jaf = FJ(value);

			if (!(StringEqualsProxy.Q<string, string>(value, "", 961, 1019) || yW(value)))
			{
				jaf = jaf + FRk.localSeparator;
			}
		}


		public string S()
		{
			string result;
			result = jaf;
			return result;
		}

		/// <summary>
		/// Each named property is read when property.a() holds and written otherwise; a write
		/// returns "". Names not handled here go to the base.
		/// </summary>
		protected internal override string dx(RTZ property)
		{
			string result;
			if (property.y("excludedattributes"))
			{
				if (property.a())
				{
					result = TwoPartConcatProxy.B<string, string>("", H(), '.', 62);
				}
				else
				{
					ParseExcludedAttributes(property.m());
					result = "";
				}
			}
			else if (property.y("GuiAvailable"))
			{
				if (property.a())
				{
					result = ConcatProxy.K<object, object>("", bA(), '̠', '͟');
				}
				else
				{
					Gz(property.B());
					result = "";
				}
			}
			else if (property.y("ExtractFilesOnly"))
			{
				if (property.a())
				{
					result = ConcatProxy.K<object, object>("", B(), 'ɠ', 'ȟ');
				}
				else
				{
					N(property.B());
					result = "";
				}
			}
			else
			{
				result = base.dx(property);
			}

			return result;
		}


		/// <summary>
		/// When path is not "" and izs is set, the path is prefixed with jaf. If it already names a
		/// directory, no further write happens: the FRC.F check on name must pass or code 112 is
		/// thrown, and base.n causes RMM(path).f(size). In every other case the work goes to K with
		/// a last argument of false, and an IOException is reported and yields false.
		/// </summary>
		protected internal bool S(string path, string name, StreamWrapperBase stream, long size, int attributes)
		{
			bool result;
			if (!(StringEqualsProxy.Q<string, string>(path, "", 333, 375) || !izs))
			{
				path = TwoPartConcatProxy.B<string, string>(jaf, path, 'ʘ', 648);
				S(path);

				if (yA(path))
				{
					if (!FRC.F<string, string>(name, "/", 683, 657))
					{
						throw new CodedException(112, RvB.J<string, string, string>("Can't write file ", path, ": a directory of that name already exists.", 'ǘ', 494));
					}

					if (base.n)
					{
						new RMM(path).f(size);
					}

					return true;
				}
			}

			try
			{
				result = K(path, name, stream, size, attributes, false);
			}
			catch (IOException ex)
			{
				X(ex);
				result = false;
			}

			return result;
		}


		/// <summary>
		/// Returns true when entry index should be left out. An entry with an empty yF is never
		/// skipped here. An attribute hit skips it, and so does an entry whose H() form equals that
		/// of archiveFilePath. Otherwise it is checked against W with the directory parts resolved.
		/// </summary>
		protected internal bool Q(int index)
		{
			string entryPath;
			string archivePath;
			bool result;
			if (StringEqualsProxy.Q<string, string>(((FSj)i.i(index)).yF(), "", 651, 689))
			{
				result = false;
			}
			else if ((k & ((FSj)i.i(index)).L()) != 0)
			{
				result = true;
			}
			else
			{
				if (!StringEqualsProxy.Q<string, string>(archiveFilePath, "", 401, 427))
				{
					entryPath = new RMM(((FSj)i.i(index)).yF()).H();
					archivePath = new RMM(archiveFilePath).H();
					if (StringEqualsProxy.Q<string, string>(entryPath, archivePath, 1008, 970))
					{
						return true;
					}
				}

				result = this.r(((FSj)i.i(index)).yF(), W, true);
			}

			return result;
		}

		/// <summary>
		/// A stream entry (yG set) needs a B value or code 124 is thrown, and it never counts as
		/// failing. An empty path or a directory returns false. Otherwise the file is opened and
		/// read; an IOException is reported as code 111 and gives true.
		/// </summary>
		protected internal bool Q(string path, int index)
		{
			bool result;
			if (((FSj)i.i(index)).yG() != null)
			{
				if (aR.h<string>(((FSj)i.i(index)).B(), 'ŝ', 'ĸ') == 0)
				{
					throw new CodedException(124, "Must specify a compressed name when using the InputStream functionality.");
				}

				result = false;
			}
			else if (StringEqualsProxy.Q<string, string>(path, "", 462, 500))
			{
				result = true;
			}
			else if (new RMM(path).Wm())
			{
				result = false;
			}
			else
			{
				try
				{
					RiX reader = new RiX(path);
					reader.bF();
					result = false;
				}
				catch (IOException)
				{
					K("Could not open file for read.", 111, index, path);
					result = true;
				}
			}

			return result;
		}

		/// <summary>
		/// Gets entries ready for the add pass. It fills B from FX(yF) when B is empty and records
		/// inclusion in G from Q(index). It adds each included entry's size to base.x, taken from
		/// its stream through AtomDocument.r or from ys(). It always returns true.
		/// </summary>
		protected internal bool K()
		{
			int index;
			bool skip;
			if (base.T())
			{
				X(125, "Component is busy.");
			}
			J();
			l = 0;
			base.x = 0;
			if (G.Length < i.v())
			{
				G = new bool[i.v()];
			}

			index = 0;
			while (index < i.v())
			{
				if (StringEqualsProxy.Q<string, string>(((FSj)i.i(index)).B(), "", 114, 72))
				{
					((FSj)i.i(index)).S(FX(((FSj)i.i(index)).yF()));
				}

				skip = Q(index);
				G[index] = !skip;
				if (!skip)
				{
					if (((FSj)i.i(index)).yG() != null)
					{
						base.x += AtomDocument.r<System.IO.Stream>(((FSj)i.i(index)).yG().F, 'γ', 915);
					}
					else
					{
						base.x += ((FSj)i.i(index)).ys();
					}
				}

				index++;
			}

			return true;
		}

		/// <summary>
		/// K() runs only after base.Vo() succeeds, so a failed base step leaves G and base.x as
		/// they were.
		/// </summary>
		protected internal override bool Vo()
		{
			bool result;
			if (base.T())
			{
				X(125, "Component is busy.");
			}
			J();
			if (!base.Vo())
			{
				result = false;
			}
			else
			{
				result = K();
			}

			return result;
		}

		/// <summary>
		/// Calls zI for every entry that is not skipped, either by the v event or by an excluded
		/// attribute. An CodedException from one entry is reported and the loop goes on; state 3 is dropped to
		/// 1 only while K reports, so handlers see the component as not busy.
		/// </summary>
		private void ProcessEntries(bool filtered)
		{
			base.w = 3;
			int index = 0;

			while (index < i.v())
			{
				if (F)
				{
					break;
				}

				// A one-slot array so the v handler can change the skip decision. When filtered is
				// set it starts as !G[index].
				bool[] skip = new bool[1];
				skip[0] = filtered ? !G[index] : false;
				v(index, skip);

				if (!skip[0] && (((FSj)i.i(index)).L() & k) == 0)
				{
					zR(index);
					try
					{
						// Happens inside the try, so a CodedException raised while applying the
						// ExtractFilesOnly rename is reported like a zI failure.
						if (B())
						{
							((FSj)i.i(index)).P(FX(((FSj)i.i(index)).yF()));
						}

						zI(index);
					}
					catch (CodedException ex)
					{
						base.w = 1;
						K(ex.B(), ex.T(), index, ((FSj)i.i(index)).yF());
						base.w = 3;
					}

					// Z runs after zI whether it succeeded or was reported, pairing with the zR
					// call before it.
					Z(index);
				}

				index++;
			}

			base.w = 1;
		}

        /// <summary>
        /// Hook called just before zI for each processed entry; empty here.
        /// </summary>
        protected internal virtual void zR(int index)
        {

        }

		/// <summary>
		/// Vd runs only when base.w is not 1; Vj always runs. When filtered is set, an entry is
		/// included only if its B value matches filter and does not match W; these matches run with
		/// resolvePaths false, so only B names are compared. Without a filter every entry counts
		/// toward base.x.
		/// </summary>
		private void RunEntries(bool filtered, string filter)
		{
			int index;
			try
			{
				F = false;
				if (base.T())
				{
					X(125, "Component is busy.");
				}

				if (base.w != 1)
				{
					Vd();
				}

				Vj();
				l = 0;
				base.x = 0;

				if (filtered)
				{
					if (G.Length < i.v())
					{
						G = new bool[i.v()];
					}

					index = 0;
					while (index < i.v())
					{
						bool included;
						if (this.r(((FSj)i.i(index)).B(), filter, false))
						{
							included = !this.r(((FSj)i.i(index)).B(), W, false);
						}
						else
						{
							included = false;
						}
						G[index] = included;
						if (G[index])
						{
							base.x = base.x + ((FSj)i.i(index)).ys();
						}

						index++;
					}
				}
				else
				{
					index = 0;
					while (index < i.v())
					{
						base.x = base.x + ((FSj)i.i(index)).ys();
						index++;
					}
				}

				ProcessEntries(filtered);
				Vb();
			}
			catch (Exception ex)
			{
				// Any failure, including one raised by Vb, leads to the RXH.a call on i and then
				// J() before the exception is reported.
				RXH.a<System.Collections.ArrayList>(i, 729, 677);
				J();
				X(ex);
			}
		}


		public virtual void r()
		{
			RunEntries(false, "");
		}

		public virtual void P(string filter)
		{
			RunEntries(true, filter);
		}


		/// <summary>
		/// Adds one entry for path under archive name name, unless it resolves to the archive file
		/// itself or its H() form is already in addedPaths. A directory whose name has no
		/// characters gets no entry of its own but can still be recursed into. A directory name
		/// gets a '/' appended when it lacks a trailing slash.
		/// </summary>
		protected internal void K(string path, string name, ObjectVector addedPaths, RMM info, bool isDirectory, bool recurse)
		{
			string fullPath;
			string archivePath;
			int attributes;
			string[] children;
			if (info == null)
			{
				info = new RMM(path);
				isDirectory = info.Wm();
			}

			fullPath = info.H();
			if (!StringEqualsProxy.Q<string, string>(archiveFilePath, "", 575, 517))
			{
				archivePath = new RMM(archiveFilePath).H();
				if (StringEqualsProxy.Q<string, string>(fullPath, archivePath, 668, 678))
				{
					return;
				}
			}

			if (RXu.K<System.Collections.ArrayList, object>(addedPaths, fullPath, '̸', 782))
			{
				return;
			}

			if (!(isDirectory && !(aR.h<string>(name, 'ˆ', 'ʣ') > 0)))
			{
				Vs();
				if (isDirectory && !yW(name))
				{
					name = ConcatProxy.K<object, object>(name, '/', 'ʞ', 'ˡ');
				}

				((FSj)i.i(i.v() - 1)).S(name);
				((FSj)i.i(i.v() - 1)).P(path);
				attributes = K(info, isDirectory);
				((FSj)i.i(i.v() - 1)).m(new FLY(attributes).y());
			}

			if (isDirectory && recurse)
			{
				RMM directory = info.L() as RMM;
				// A null listing ends the call quietly, leaving the entry already added in place.
				children = directory.WX() as string[];
				if (children == null)
				{
					return;
				}

				int index = 0;
				while (index < children.Length)
				{
					// Children are passed with info set to null, so each one works out again
					// whether it is a directory. Their paths and names are joined through
					// EnsureTrailingSeparator; for example, "docs" and "a.txt" become "docs" +
					// localSeparator + "a.txt".
					string childPath = TwoPartConcatProxy.B<string, string>(EnsureTrailingSeparator(path), children[index], 'ɋ', 603);
					string childName = TwoPartConcatProxy.B<string, string>(EnsureTrailingSeparator(name), children[index], 'ˬ', 764);
					K(childPath, childName, addedPaths, (RMM) null, false, recurse);
					index++;
				}
			}
		}

		protected internal virtual void Vs()
		{
			ListAddProxy.R<object, System.Collections.ArrayList>(i, new FSj(), 927, 1020);
		}


		/// <summary>
		/// Returns the path with a trailing separator, or an empty string for an empty path.
		/// </summary>
		private static string EnsureTrailingSeparator(string path)
		{
			char last;
			string result;
			if (aR.h<string>(path, '̇', '͢') == 0)
			{
				result = "";
			}
			else
			{
				// Either '/' or localSeparator counts as a separator. For example, "dir/" is
				// returned unchanged, while "dir" gains localSeparator.
				last = RBg.m<string>(path, aR.h<string>(path, '͊', '̯') - 1, 'ǘ', 'ǔ');
				if ((last != FRk.localSeparator) && (last != '/'))
				{
					result = path + FRk.localSeparator;
				}
				else
				{
					result = path;
				}
			}

			return result;
		}


		/// <summary>
		/// Lists directory and adds each file whose name matches pattern, recording
		/// relativeDirectory + name as its archive name. Subdirectories are only handled when jag
		/// is set. A matching subdirectory gets its own entry, and every subdirectory is walked,
		/// matching or not. K is called with recurse false because this method does its own
		/// descent.
		/// </summary>
		protected internal void T(string pattern, string directory, string relativeDirectory, ObjectVector addedPaths)
		{
			RMM directoryInfo;
			string[] names;
			string fullName;
			int index;
			char last;
			RMM info;
			bool isDirectory;
			// A "" directory is read as "." so that the listing and the last-character lookup
			// below have a path to work with.
			if (StringEqualsProxy.Q<string, string>(directory, "", 569, 515))
			{
				directory = ".";
			}

			directoryInfo = new RMM(directory).L() as RMM;
			names = directoryInfo.WX() as string[];
			fullName = "";

			if (names == null)
			{
				return;
			}

			index = 0;

			while (index < names.Length)
			{
				if (F)
				{
					break;
				}

				// Called once per listed name before that name is handled.
				dI(0);
				fullName = directory;
				last = RBg.m<string>(directory, aR.h<string>(directory, 'ɪ', 'ȏ') - 1, 'ı', 'Ľ');
				if (!(last == FRk.localSeparator || last == '/'))
				{
					fullName = ConcatProxy.K<object, object>(fullName, FRk.localSeparator, '`', '\u001F');
				}

				fullName = TwoPartConcatProxy.B<string, string>(fullName, names[index], 'Þ', 206);
				info = new RMM(fullName);
				isDirectory = info.Wm();
				if (isDirectory)
				{
					if (jag)
					{
						if (this.a(names[index], pattern))
						{
							K(fullName, StringConcatProxy.K<object, object, object>(relativeDirectory, names[index], '/', 'τ', 916), addedPaths, info, isDirectory, false);
						}

						this.T(pattern, fullName, StringConcatProxy.K<object, object, object>(relativeDirectory, names[index], '/', 'É', 153), addedPaths);
					}
				}
				else if (this.a(names[index], pattern))
				{
					K(fullName, TwoPartConcatProxy.B<string, string>(relativeDirectory, names[index], '͑', 833), addedPaths, info, isDirectory, false);
				}

				index++;
			}
		}

		/// <summary>
		/// A spec without wildcards is added as a single path, recursing when jag is set. A spec
		/// with wildcards is split into an FQ directory and an FX pattern and walked by T.
		/// </summary>
		protected internal void N(string fileSpec, ObjectVector addedPaths)
		{
			if (!yy(fileSpec))
			{
				K(fileSpec, this.FX(fileSpec), addedPaths, (RMM)null, false, jag);
			}
			else
			{
				this.T(this.FX(fileSpec), this.FQ(fileSpec), "", addedPaths);
			}
		}

		/// <summary>
		/// Collects the H() form of every current entry, so K can detect paths that are already in
		/// the list.
		/// </summary>
		private ObjectVector CollectEntryPaths()
		{
			ObjectVector result = new ObjectVector();
			int index = 0;

			while (index < i.v())
			{
				ListAddProxy.R<object, System.Collections.ArrayList>(result, new RMM(((FSj)i.i(index)).yF()).H(), 149, 246);
				index++;
			}

			return result;
		}


		public void E(string fileSpecs)
		{
			ObjectVector addedPaths;
			Asn1Codec.StringTokenizer tokens;

			if (base.T())
			{
				X(125, "Component is busy.");
			}

			try
			{
				J();
				addedPaths = CollectEntryPaths();
				tokens = new Asn1Codec.StringTokenizer(fileSpecs, "|");
				// Each '|' token goes through SE.V before N. The loop stops once F is set, and a
				// stopped run then calls Vh, which drops everything added so far.
				while (tokens.HasMoreTokens() && !F)
				{
					N(SE.V<string>(tokens.NextToken(), 962, 1010), addedPaths);
				}

				if (F)
				{
					Vh();
				}
			}
			catch (IOException ex)
			{
				X(ex);
			}
		}



		/// <summary>
		/// Puts every setting back to its starting value and calls the RXH.a step on i. zc("")
		/// comes first, so its busy check and size reset run while the list still holds its
		/// entries.
		/// </summary>
		public virtual void Vh()
		{
			zc("");
			RXH.a<System.Collections.ArrayList>(i, 59, 71);
			SetExcludedAttributes(0);
			this.T(false);
			base.m(false);

			y("");
			u("");
			S(true);
			J(true);


			base.u("");
			F = false;
		}

		public override void GV(bool value)
		{
			Vh();
			base.GV(value);
		}



		/// <summary>
		/// Returns true as soon as any '|' pattern matches path; empty patterns are skipped. With
		/// resolvePaths set, the directory parts of both pattern and path are rewritten to their
		/// H() form. If that rewrite throws an IOException, only that pattern is dropped.
		/// </summary>
		protected internal bool r(string path, string patterns, bool resolvePaths)
		{
			Asn1Codec.StringTokenizer tokens = new Asn1Codec.StringTokenizer(patterns, "|");
			while (tokens.HasMoreTokens())
			{
				string pattern = SE.V<string>(tokens.NextToken(), 105, 89);
				string directory;

				if (aR.h<string>(pattern, 'ơ', 'Ǆ') == 0)
				{
					continue;
				}

				if (resolvePaths)
				{
					if (!StringEqualsProxy.Q<string, string>(FQ(pattern), "", 17, 43))
					{
						try
						{
							directory = new RMM(FQ(pattern)).H();
							if (!yW(directory))
							{
								directory = ConcatProxy.K<object, object>(directory, FRk.localSeparator, 'ɣ', 'Ȝ');
							}
							pattern = TwoPartConcatProxy.B<string, string>(directory, FX(pattern), 'ɱ', 609);
						}
						catch (IOException)
						{
							continue;
						}
					}

					if (!StringEqualsProxy.Q<string, string>(FQ(path), "", 1018, 960))
					{
						try
						{
							directory = new RMM(FQ(path)).H();
							if (!yW(directory))
							{
								directory = ConcatProxy.K<object, object>(directory, FRk.localSeparator, '͝', '̢');
							}
							path = TwoPartConcatProxy.B<string, string>(directory, FX(path), 'Ą', 276);
						}
						catch (IOException)
						{
							continue;
						}
					}
				}

				if (u(path, pattern))
				{
					return true;
				}

				// A pattern that ends in a slash matches everything under it. For example, pattern
				// "logs/" matches "logs/a.txt" through a prefix of length 5. A path "logs" with no
				// trailing slash is tried with both "\" and "/" added.
				if (yW(pattern))
				{
					if (!(aR.h<string>(pattern, 'À', '¥') > aR.h<string>(path, 'ź', 'ğ')))
					{
						if (u(TextByteUtil.Sk(path, 0, aR.h<string>(pattern, 'β', 'ϗ')), pattern))
						{
							return true;
						}
					}
					else if (!yW(path))
					{
						if (u(TwoPartConcatProxy.B<string, string>(path, "\\", 'Ǜ', 459), pattern) || u(TwoPartConcatProxy.B<string, string>(path, "/", 'Α', 897), pattern))
						{
							return true;
						}
					}
				}

				string patternName = this.FX(pattern);

				// A pattern that has a directory part needs a matching directory: either equal,
				// or, when jag is set and the pattern has wildcards, a path directory that starts
				// with the pattern's directory. Then the file name is matched against the
				// pattern's name. A pattern with no directory part is matched only against the
				// name, and only when it holds wildcards.
				if (!StringEqualsProxy.Q<string, string>(patternName, pattern, 132, 190))
				{
					if (u(FQ(pattern), FQ(path)) || (jag && K(FQ(path), FQ(pattern)) && yy(pattern)))
					{
						string name = FX(path);
						if (aR.h<string>(name, '˱', 'ʔ') > 0)
						{
							if (a(name, patternName))
							{
								return true;
							}
						}
					}
				}
				else if (yy(pattern) && a(FX(path), pattern))
				{
					return true;
				}
			}

			return false;
		}


		/// <summary>
		/// Compares two paths for equality after turning every FRk.localSeparator separator into '/', so "a\b"
		/// and "a/b" compare equal; case is folded unless FRk.separatorIsSlash is set.
		/// </summary>
		protected internal bool u(string first, string second)
		{
			first = nLF.n<string>(first, FRk.localSeparator, '/', 'Ġ', 'ź');
			second = nLF.n<string>(second, FRk.localSeparator, '/', 'ʑ', 'ˋ');
			bool result;
			if (!FRk.separatorIsSlash)
			{
				first = ResultColumn.F<string>(first, 347, 'Ŧ');
				second = ResultColumn.F<string>(second, 380, 'Ł');
			}

			result = first.Equals(second);
			
			return result;
		}

		/// <summary>
		/// Prefix test used by r to accept paths below a wildcard pattern's directory.
		/// </summary>
		protected internal bool K(string value, string prefix)
		{
			bool result;
			if (!FRk.separatorIsSlash)
			{
				value = ResultColumn.F<string>(value, 798, '̣');
				prefix = ResultColumn.F<string>(prefix, 704, '˽');
			}

			result = value.StartsWith(prefix);

			return result;
		}

		protected internal bool a(string name, string pattern)
		{
			bool result;
			if (!FRk.separatorIsSlash)
			{
				name = ResultColumn.F<string>(name, 544, 'ȝ');
				pattern = ResultColumn.F<string>(pattern, 146, '¯');
			}

			// Case is folded on both sides only when FRk.separatorIsSlash is false, so matching is
			// case-insensitive unless that flag is set.
			result = SqlFunctions.WildcardMatcher.Match(name, pattern, false);
			return result;
		}

		/// <summary>
		/// A value counts as a pattern when it holds '*', '?' or '&lt;' anywhere: "*.txt" gives
		/// true, "a.txt" gives false, and "" gives false.
		/// </summary>
		protected internal bool yy(string value)
		{
			int index = 0;
			while (index < aR.h<string>(value, 'λ', 'Ϟ'))
			{
				char current = RBg.m<string>(value, index, 'X', 'T');
				switch (current)
				{
					case '*':
					case '?':
					case '<':
						return true;
					default:
						break;
				}
				index++;
			}

			return false;
		}

		protected internal bool yA(string path)
		{
			bool result = new RMM(path).Wm();
			return result;
		}

		/// <summary>
		/// Accepts either '/' or '\', whatever localSeparator is, so "a/" and "a\" both count; ""
		/// gives false.
		/// </summary>
		protected internal bool yW(string path)
		{
			char last;
			bool result;
			if (aR.h<string>(path, 'Ŀ', 'Ś') != 0)
			{
				last = RBg.m<string>(path, aR.h<string>(path, 'ŕ', 'İ') - 1, '̡', '̭');
				result = (last == '/') || (last == '\\');
			}
			else
			{
				result = false;
			}

			return result;
		}

		protected internal bool yk(string path)
		{
			char last, previous;
			bool result;
			if (!(aR.h<string>(path, 'đ', 'Ŵ') >= 2))
			{
				result = false;
			}
			else
			{
				last = RBg.m<string>(path, aR.h<string>(path, 'Š', 'ą') - 1, 'İ', 'ļ');
				previous = RBg.m<string>(path, aR.h<string>(path, '˙', 'ʼ') - 2, '˦', '˪');
				result = (last == '*') && ((previous == '/') || (previous == '\\'));
			}

			return result;
		}

		/// <summary>
		/// Always reports true.
		/// </summary>
		protected internal override bool Vq()
		{
			bool result = true;

			return result;
		}

		#endregion

	}
}

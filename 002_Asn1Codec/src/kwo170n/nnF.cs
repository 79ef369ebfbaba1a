/*
 * Reads an import element's lib, prefix and ns attributes when constructed. At evaluation it turns
 * the lib value into a path and passes that path, with the evaluated ns and prefix, to c.O().lW.
 * Lookup tries several bases in a fixed order, each first with the bare name and then with ".dll"
 * appended, and keeps the first candidate that StringTools.Kj accepts.
 */
namespace kwo170n
{
	/// <summary>
	/// Handles the mirorel:import tag: reads lib, prefix and ns, then resolves the library file and
	/// registers it.
	/// </summary>
	internal sealed class nnF : uH
	{
		protected internal vj x;

		private nkH lib;

		private RiY.m prefix;

		private nkH ns;

		private string basePath = null;

		public nnF(vj c)
		{
			this.x = c;
			// Captured at construction so that Is can use it as the third base.
			this.basePath = this.x.bfd.bgg;
			nnC.v(c.O());
			object enumerator = this.x.B.GetItemIterator();
			while (((a)enumerator).l())
			{
				vH attribute = (vH)((a)enumerator).A();
				System.Collections.IEnumerable name = attribute.K();
				System.IComparable value = attribute.C();
				if (Ek.p((string)name, "lib"))
				{
					this.lib = new nkH(value as string, this.x);
				}
				else
				{
					if (Ek.p((string)name, "prefix"))
					{
						this.prefix.r = new nkH(value as string, this.x);
					}
					else
					{
						if (!Ek.p(name as string, "ns"))
						{
							// Any attribute other than lib, prefix or ns fails construction
							// instead of being ignored.
							throw new uQ("mirorel:import", RvB.J<string, string, string>("Unknown attribute ", name as string, ".", 'Ơ', 406), this.x);
						}
						this.ns = new nkH((string)value, this.x);
					}
				}
			}
			if (this.lib == null)
			{
				throw new uQ("mirorel:import", "Attribute 'lib' must be specified for mirorel:import.", this.x);
			}
			// A prefix needs an ns, but ns alone is allowed, and lW then gets null for the prefix.
			if (this.prefix.r != null && this.ns == null)
			{
				throw new uQ("mirorel:import", "Attribute 'ns' must be specified with the 'prefix' attribute in mirorel:import.", this.x);
			}
		}

		public void Is(nnH c)
		{
			string s = this.lib.v(c);
			// When StringTools.Kt(s) holds, no lookup is done and the evaluated value goes to lW
			// unchanged.
			if (!StringTools.Kt(s))
			{
				string text = StringTools.T(c.cty.J, s);
				if (StringTools.Kj(text))
				{
					s = text;
				}
				else if (StringTools.Kj(TwoPartConcatProxy.B<string, string>(text, ".dll", 'ĉ', 281)))
				{
					s = TwoPartConcatProxy.B<string, string>(text, ".dll", 'ͮ', 894);
				}
				else
				{
					bool resolved = false;
					// Only a name containing '~' goes through CO.UV, and a hit there sets resolved
					// so the later bases are skipped.
					if (StringIndexOfProxy.V<string>(s, '~', 'á', 172) != -1)
					{
						text = CO.UV(c, s);
						if (StringTools.Kj(text))
						{
							s = text;
							resolved = true;
						}
						else if (StringTools.Kj(TwoPartConcatProxy.B<string, string>(text, ".dll", 'ƥ', 437)))
						{
							s = TwoPartConcatProxy.B<string, string>(text, ".dll", '\u001f', 15);
							resolved = true;
						}
					}
					if (!resolved)
					{
						text = StringTools.T(this.basePath, s);
						if (StringTools.Kj(text))
						{
							s = text;
						}
						else if (StringTools.Kj(TwoPartConcatProxy.B<string, string>(text, ".dll", '͇', 855)))
						{
							s = TwoPartConcatProxy.B<string, string>(text, ".dll", 'ů', 383);
						}
						else
						{
							// This is the last fallback; if neither this nor the ".dll" form
							// passes Kj, s keeps the evaluated lib value.
							text = CO.w(c, s).f;
							if (StringTools.Kj(text))
							{
								s = text;
							}
							else
							{
								text = CO.w(c, TwoPartConcatProxy.B<string, string>(s, ".dll", 'Ų', 354)).f;
								if (StringTools.Kj(text))
								{
									s = text;
								}
							}
						}
					}
				}
			}
			// Absent ns or prefix attributes reach lW as null rather than as evaluated strings.
			c.O().lW(s, (this.ns == null) ? null : this.ns.v(c), (this.prefix.r == null) ? null : this.prefix.r.v(c));
		}

		public void Ih(Cp c)
		{
			c.SR("mirorel:import");
		}
	}
}

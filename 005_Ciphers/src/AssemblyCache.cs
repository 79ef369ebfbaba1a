using System.Collections.Generic;
using System.Reflection;
using Logger = Asn1Codec.DiagnosticLogger;

namespace Ciphers
{
	/// <summary>
	/// The assemblies AssemblyScanner has searched, by name, and the types found in them.
	/// </summary>
	internal sealed class AssemblyCache
	{
		private readonly Logger logger;
		private readonly Dictionary<string, AssemblyProbeResult> byName = new Dictionary<string, AssemblyProbeResult>(System.StringComparer.OrdinalIgnoreCase);
		private readonly List<AssemblyProbeResult> assemblies = new List<AssemblyProbeResult>();

		public AssemblyCache(Logger logger)
		{
			this.logger = logger;
		}

		/// <summary>The searched assembly of that short or full name, or null.</summary>
		public object H(string name)
		{
			lock (this)
			{
				AssemblyProbeResult found;
				return name != null && byName.TryGetValue(name, out found) ? found : null;
			}
		}

		/// <summary>Searches the assembly once; later calls give the same result.</summary>
		public object p(Assembly assembly)
		{
			lock (this)
			{
				AssemblyProbeResult found;
				if (byName.TryGetValue(assembly.FullName, out found))
					return found;
				found = new AssemblyProbeResult(assembly);
				byName[assembly.FullName] = found;
				byName[assembly.GetName().Name] = found;
				assemblies.Add(found);
				if (logger != null)
					logger.LogMessage("verbose", "Searched the assembly " + assembly.FullName + " for types.");
				return found;
			}
		}

		/// <summary>The type of that kind and name in the first searched assembly that has it.</summary>
		public object n(string name, int kind)
		{
			lock (this)
			{
				foreach (AssemblyProbeResult assembly in assemblies)
				{
					ResolvedMethod found = assembly.FindType(name, kind);
					if (found != null)
						return found;
				}
				return null;
			}
		}

		public IEnumerable<AssemblyProbeResult> l()
		{
			lock (this)
			{
				return new List<AssemblyProbeResult>(assemblies);
			}
		}
	}
}

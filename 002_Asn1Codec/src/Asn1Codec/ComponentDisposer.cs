using System;
using System.Collections.Generic;
using System.Reflection;

namespace Asn1Codec
{
	/// <summary>The assemblies an AssemblyLoader has searched, each once, and the types found in them.</summary>
	internal sealed partial class ComponentDisposer
	{
		private readonly DiagnosticLogger logger;
		private readonly List<OperationResult> results = new List<OperationResult>();

		public ComponentDisposer(DiagnosticLogger logger)
		{
			this.logger = logger;
		}

		/// <summary>The searched assembly of that name (short or full); null when it has not been searched.</summary>
		public object h(string name)
		{
			lock (results)
			{
				foreach (OperationResult result in results)
				{
					if (result.ResolveAssembly(name) != null)
						return result;
				}
			}
			return null;
		}

		/// <summary>Searches the assembly unless it was searched before.</summary>
		public object l(Assembly assembly)
		{
			lock (results)
			{
				foreach (OperationResult result in results)
				{
					if (result.a == assembly)
						return result;
				}
				OperationResult found = new OperationResult(assembly);
				results.Add(found);
				if (logger != null)
					logger.LogMessage("verbose", "Discovered assembly " + assembly.FullName);
				return found;
			}
		}

		/// <summary>The type of that kind and name in the searched assemblies, first found first.</summary>
		public object l(string name, int kind)
		{
			lock (results)
			{
				foreach (OperationResult result in results)
				{
					TypeBinding binding = result.GetTypeInfo(name, kind);
					if (binding != null)
						return binding;
				}
			}
			return null;
		}

		public IEnumerable<OperationResult> l()
		{
			lock (results)
			{
				return new List<OperationResult>(results);
			}
		}
	}
}

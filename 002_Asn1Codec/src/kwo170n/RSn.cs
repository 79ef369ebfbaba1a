/*
 * Keeps a name, key, content, number and label locally until K attaches an RdZ. After that it
 * mirrors every later write into that object and reads values back from it. Setters always update
 * the local copy as well, so the local fields hold the last value set through this object. Getters
 * prefer the linked object whenever one is attached.
 */
namespace kwo170n
{
	internal sealed partial class RSn
	{
		private RdZ linked;

		private string name;
		private string key;
		private string content;
		private int index;
		private string label;

		public RSn()
		{
			linked = null;
			index = 0;
			content = "";
			key = "";
			name = "";
			label = "";
			index = 0;
		}

		public void K(RdZ target)
		{
			// Attaching pushes all five local values into the target, which must be non-null and
			// also an Rdu, or the call throws.
			linked = target;
			linked.i(key);
			((Rdu)linked).K(name);
			linked.y(index);
			linked.X(label);
			linked.r(content);
		}

		public RdZ r()
		{
			return linked as RdZ;
		}

		public void u(string text)
		{
			if (linked != null)
				linked.X(text);
			label = (string)text;
		}

		public void X(string text)
		{
			if (linked != null)
				((Rdu)linked).K(text);
			name = text;
		}

		public void S(string text)
		{
			if (linked != null)
				linked.i(text);
			key = text;
		}

		public void v(string text)
		{
			if (linked != null)
				linked.r(text);
			content = text;
		}

		public void g(int number)
		{
			if (linked != null)
				linked.y(number);
			index = number;
		}

		public string D()
		{
			var result = linked == null ?
				label :
				((Rdu)this.linked).K();

			return result as string;
		}

		public string B()
		{
			var result = linked == null ?
				name :
				linked.a();

			return result as string;
		}

		public string y()
		{
			var result = linked == null ?
				key :
				linked.E();

			return result as string;
		}

		public string m()
		{
			var result = linked == null ?
				this.content :
				((Rdu)this.linked).D();

			return result as string;
		}

		public int C()
		{
			return linked == null ? index : ((Rdu)linked).g();
		}

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns></returns>
		public object g()
		{
			// The copy is shallow, so it stays linked to the same target.
			return this.MemberwiseClone();
		}
	}
}

/*
 * Builds a null check from an element's attributes, storing attr, item and action in inherited
 * fields and setting crh to "null".
 */
using System;

namespace kwo170n
{
	internal sealed class nnR : ZF
	{
		/// <summary>
		/// Handles mirorel:null. Either attr or item must be present, and action is optional.
		/// </summary>
		public nnR(vj element)
		{
			cri = element;
			crg = null;
			object enumerator = cri.B.GetItemIterator();
			// Fields are assigned directly, so a repeated attribute overwrites the earlier value.
			while (((a)enumerator).l())
			{
				vH attribute = (vH)((a)enumerator).A();
				System.ICloneable name = attribute.K();
				System.Collections.Generic.IEnumerable<char> value = attribute.C();
				if (Ek.p(name as string, "attr"))
				{
					R = new nkH((string)value, cri);
				}
				else
				{
					if (Ek.p(name as string, "action"))
					{
						x = (string)value;
					}
					else
					{
						if (!Ek.p((string)name, "item"))
						{
							throw new uQ("mirorel:notexist", RvB.J<string, string, string>("Unknown attribute ", (string)name, ".", 'ϫ', 989), cri);
						}
						S = new nkH((string)value, cri);
					}
				}
			}
			crh = "null";
			// Construction fails only when both are missing, so item alone can replace attr.
			if (R == null && S == null)
			{
				throw new uQ("mirorel:null", "Attribute 'attr' must be specified for mirorel:null.", cri);
			}
		}
	}
}

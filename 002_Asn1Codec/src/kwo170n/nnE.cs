using System;

namespace kwo170n
{
	internal sealed class nnE : ZF
	{
		/// <summary>
		/// Handles mirorel:notequals. Both attr and value are required, while item and action are
		/// optional.
		/// </summary>
		public nnE(vj element)
		{
			cri = element;
			crg = null;
			object enumerator = cri.B.GetItemIterator();
			while (((a)enumerator).l())
			{
				vH attribute = (vH)((a)enumerator).A();
				System.IComparable<string> name = attribute.K();
				object value = attribute.C();
				if (Ek.p((string)name, "attr"))
				{
					R = new nkH((string)value, cri);
				}
				else if (Ek.p((string)name, "value"))
				{
					D = new nkH((string)value, cri);
				}
				else if (Ek.p(name as string, "item"))
				{
					S = new nkH(value as string, cri);
				}
				else
				{
					if (Ek.p(name as string, "action"))
					{
						x = (value as string);
					}
					else
					{
						// Any attribute other than attr, value, item or action throws.
						throw new uQ("mirorel:notequals", RvB.J<string, string, string>("Unknown attribute ", (string)name, ".", '\u0004', 50), cri);
					}
				}
			}
			crh = "notequals";
			// Unlike mirorel:null, item cannot stand in for attr here.
			if (R == null || D == null)
			{
				throw new uQ("mirorel:notequals", "Attribute 'attr' and 'value' must be specified for mirorel:notequal.", cri);
			}
		}
	}
}

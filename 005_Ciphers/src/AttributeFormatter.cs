using System.Runtime.InteropServices;
using MelmeTro;

namespace Ciphers {
	internal sealed class AttributeFormatter: MIRORELFormatter {
		
		public string Format(string[] values, string[] parameters) {
			if ((values.Length > 1)) {
				throw Asn1Codec.ErrorFactory2.Create("mirorel:evaluation", "An array was accessed as a value. Use name# to get the count, or name#1 to reference a value.", new object[0]);
			}
			if (((values.Length <= 0) 
						|| (values[0] == null))) {
				throw Asn1Codec.ErrorFactory2.Create("mirorel:evaluation", "The value of the attribute could not be accessed: The attribute does not exist.", new object[0]);
			}
			return values[0];
		}

		public string Info() {
			return "<mirorel:info title='[item.attr]' descr='Gets the value of the attribute specified.'/>";
		}
		
		internal static int MeasureSize<T0>(T0 value, short check, char flag) {
			return Marshal.SizeOf(((object)(value)));
		}
	}

}

/*
 * Orders ConnectionSettings4 entries by Kind, then primary before non-primary, then by DataSource.
 */
namespace Asn1Codec {
	using System.Collections;
	using System.Collections.Generic;
	using System.Data.Common;
	public partial class ConnectionComparer : IComparer {
		public int Compare(object x, object y) {
			object obj = (ConnectionSettings4)x;
			object obj2 = (ConnectionSettings4)y;
			int num = SetElement.CompareValues((string)(object)(obj as ConnectionSettings4).Kind, (obj2 as ConnectionSettings4).Kind, 'ŵ', 279);
			int result;
			if (num != 0) {
				// When the kinds differ and both have a positive MeasureStringLength, their
				// comparison decides. Otherwise the entry with the non-empty Kind sorts first: for
				// example, x with Kind "Connection" and y with Kind "" gives -1.
				result = (ValueHelper.MeasureStringLength((obj as ConnectionSettings4).Kind, 54, 35) > 0 && ValueHelper.MeasureStringLength(((ConnectionSettings4)obj2).Kind, 409, 396) > 0) ? num : (ValueHelper.MeasureStringLength(((ConnectionSettings4)obj).Kind, 776, 797) > 0 ? -1 : 1);
			} else {
				if ((obj as ConnectionSettings4).Primary == (obj2 as ConnectionSettings4).Primary) {
					result = SetElement.CompareValues((string)(object)(obj as ConnectionSettings4).DataSource, (obj2 as ConnectionSettings4).DataSource, 'Ǫ', 392);
				} else {
					result = ((obj as ConnectionSettings4).Primary ? -1 : 1);
				}
			}
			return result;
		}
	}
}

/*
 * A statement that does no work: timestamp updates are skipped, WrapResultSet returns its
 * argument, and CreateResultSet returns an empty set with count 0. ExtraState only groups fields.
 */
using System;
using EvdeFen.Sql;

namespace Asn1Codec {
	internal sealed partial class MiscCommand : BaseDataStatement {
		protected internal override void UpdateTimestamp() {
		}

		protected internal IResultSet WrapResultSet(IResultSet resultSet) {
			object result;
			result = resultSet;
			return result as IResultSet;
		}

		protected internal override IResultSet CreateResultSet() {
			object result;
			result = new EmptyResultSet(0);
			return (IResultSet)result;
		}

		internal sealed class ExtraState {
			internal string Title;

			internal string Description;

			internal ObjectStack2 Source;

			internal string Label;

			internal int Index;

			internal TextBuilder Buffer;

			internal ExtraState() {
			}
		}
	}
}

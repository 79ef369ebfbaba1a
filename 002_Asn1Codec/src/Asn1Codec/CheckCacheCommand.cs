/*
 * Builds the result set by passing the parser's check-cache value to a new CacheChecker on this
 * statement's connection context, then casting what it returns.
 */
using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec {
	internal sealed partial class CheckCacheCommand : BaseDataStatement {
		protected internal override IResultSet CreateResultSet() {
			CacheChecker checker;
			object result;
			checker = new CacheChecker(this.ConnectionContext);
			result = checker.Execute(this.Parser.GetCheckCache());
			return (IResultSet)result;
		}
	}
}

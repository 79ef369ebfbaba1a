/*
 * Handles a parsed kill statement by reading its query id and, when that id is a non-empty string,
 * clearing that id's flag in the result cache. It returns an empty result with zero rows affected.
 */
using System;

namespace Asn1Codec {

	internal sealed class KillStatementHandler : BaseDataStatement {

	protected internal override void UpdateTimestamp() {
	}

	protected internal EvdeFen.Sql.IResultSet WrapResultSet (EvdeFen.Sql.IResultSet resultSet) {
		return resultSet;
	}

	protected internal override EvdeFen.Sql.IResultSet CreateResultSet () {
		EvdeFen.Sql.SqlStatement statement = Parser.GetKill ();
		object queryId = (statement as EvdeFen.Sql.SqlKillStatement).GetQueryId ();

		if (!StringUtil.IsNullOrEmpty ((queryId as String)))
			ResultCacheManager.SetFlag ((string) queryId, false);

		object result = new EmptyResultSet (0);
		return (EvdeFen.Sql.IResultSet) (result as EmptyResultSet);
	}

	}
	}

/*
 * Executes a data-modifying statement, reads the cursor that comes back into an nBB of rows plus
 * an affected-row count, and annotates result rows for reporting. td runs the statement on the
 * connection from A.mm(), records rowsAffected and calls UpdateCache before reading any rows. tl
 * then decorates any LastResultInfo rows and publishes an nju for the statement through A.PM.
 */
using System;

namespace kwo170n
{

internal class ModificationStatement : nLX
{

internal EFX statementQuery;

private int rowsAffected = 0;

protected internal override IResultCursor td()
{
	// A data source flagged readonly rejects the statement unless A.w() reports true.
	if (A.m("readonly", false) && !A.w())
	{
		throw ProviderMessages.T("ExecuteException", "The read-only data source supports only SELECT queries.", new object[0]);
	}
	nvp connection = (nvp)A.mm();
	object result;
	// A prepared statement in base.T is reused; otherwise x is recomputed and a fresh ESa is built
	// from R.
	if (base.T != null)
	{
		result = connection.ExecuteQuery(base.T, l, F);
	}
	else
	{
		x = g();
		ESa statement = new ESa(R, dcy);
		result = connection.ExecuteQuery(statement, l, F);
	}
	rowsAffected = result is IResultCursor ? ((IResultCursor)result).GetRowsAffected() : 0;
	UpdateCache();
	nBB output;
	try
	{
		output = new nBB(ReadRows((IResultCursor)result), rowsAffected);
	}
	finally
	{
		// Closing is best effort: any exception from Close is swallowed, so the output built above
		// still returns.
		try
		{
			(result as IResultCursor).Close();
		}
		catch (Exception)
		{
		}
	}
	return output;
}

protected internal override void tn()
{
	E();
	if (tG())
	{
		x = g();
	}
}

protected internal override void tq()
{
	base.tq();
}

protected internal override IResultCursor tl(IResultCursor c)
{
	c = base.tl(c);
	nju results = new nju(A, x, R);
	if (ShouldReportResults() && c is nBB)
	{
		nLB settings = (nLB)A.y();
		if (settings.u("LastResultInfo"))
		{
			ng<IScriptItem> rows = new ng<IScriptItem>();
			IScriptItem[] lastResults = (IScriptItem[])A.y().Q("LastResultInfo");
			if (lastResults != null)
			{
				for (int i = 0; i < lastResults.Length; i++)
				{
					IScriptItem row = lastResults[i];
					// Each row gets Operation and Message, and Batch is added only when a batchid
					// value is present.
					object batchId = u("batchid");
					if (batchId != null)
					{
						row.xz("Batch", nXk.Y<object>(batchId, 690, '˿'));
					}
					row.xz("Operation", GetOperationName());
					row.xz("Message", GetMessage(row));
					rows.Add(row);
				}
			}
			c = new nBB(rows, c.GetRowsAffected());
		}
	}
	if (c is nBB)
	{
		results.S(new nBB((nBB)c));
	}
	A.PM(results);
	return c;
}

public override bool tG()
{
	if (!A.w() && new nLv(A).O(R))
	{
		X(R);
	}
	return base.tG();
}

protected internal virtual bool ShouldReportResults()
{
	return R != null && R.Z() != null && R.Z().D() != null;
}

private ng<IScriptItem> ReadRows(IResultCursor data)
{
	ng<IScriptItem> rows;
	// An nau already holds its rows and is used as is. Other cursors are read record by record,
	// null values stay null, and other values are converted through nXk.Y.
	if (data is nau)
	{
		rows = (ng<IScriptItem>)((nau)data).Q();
	}
	else
	{
		rows = new ng<IScriptItem>();
		while (data.Next())
		{
			IScriptItem row = (IScriptItem)nBk.y();
			ColumnDescription[] metadata = (ColumnDescription[])data.GetMetadata();
			for (int s = 0; s < metadata.Length; s++)
			{
				ColumnDescription column = metadata[s];
				object value = data.GetValue(column.a());
				object name = column.P();
				string text = null;
				if (value != null)
				{
					text = nXk.Y<object>(value, 898, 'Ϗ');
				}
				row.xz(StringTools.jM((string)name), text);
			}
			rows.Add(row);
		}
	}
	return rows;
}

private void UpdateCache()
{
	nHk cacheManager = (nHk)A.mE();
	if (cacheManager.ddv != null)
	{
		cacheManager.ddv.X(x.f());
	}
}

/// <summary>
/// The operation is chosen from the runtime type, checked in this order; any other subtype reports
/// INSERTED.
/// </summary>
private string GetOperationName()
{
	string operation = "";
	if (this is nQR)
	{
		operation = "UPDATED";
	}
	else if (this is nQF)
	{
		operation = "DELETED";
	}
	else if (this is nQg)
	{
		operation = "UPSERTED";
	}
	else
	{
		operation = "INSERTED";
	}
	return operation;
}

private string GetMessage(IScriptItem row)
{
	string message = "";
	string success = row.YY("Success");
	string errorMessage = row.YY("ErrorMessage");
	string errorStatusCode = row.YY("ErrorStatusCode");
	// A row gets a message when Success passes the StringTools.Fb check against "false" or
	// ErrorMessage fails StringTools.jd. The message is FAILED when jd holds for the status code;
	// otherwise it is the code, ":" and the message joined by RvB.J.
	if (StringTools.Fb("false", success) || !StringTools.jd(errorMessage))
	{
		message = StringTools.jd(errorStatusCode) ? "FAILED" : RvB.J<string, string, string>(errorStatusCode, ":", errorMessage, '˛', 749);
	}
	return message;
}
}
}

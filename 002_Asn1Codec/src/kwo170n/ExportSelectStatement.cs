using System;

namespace kwo170n
{
internal sealed class ExportSelectStatement : StreamingSelectStatement
{
	private string exportConnection;

	private EdY.SharedText exportTarget = new EdY.SharedText();

	/// <summary>
	/// The target falls back through the table's y(), v() and f() values in that order, each tried
	/// only while StringTools.jd still holds for the previous choice.
	/// </summary>
	protected internal override void tn()
	{
		EFZ statement = R.D();
		Egk exportStatement = (Egk)(object)statement;
		targetTable = exportStatement.E();

		exportTarget.F = exportStatement.f() as string;
		string target = exportTarget.F;
		if (StringTools.jd(target))
		{
			target = targetTable.y();
		}
		if (StringTools.jd(target))
		{
			target = targetTable.v();
		}
		if (StringTools.jd(target))
		{
			target = targetTable.f();
		}

		string[] parts = SplitTarget(target);
		if (parts != null && parts.Length == 2)
		{
			exportProvider = parts[0];
			exportConnection = parts[1];
		}

		// With a provider present, R is replaced by a query rebuilt from w(), so base.tn prepares
		// that query rather than the export statement itself.
		if (!StringTools.jd(exportProvider))
		{
			nTw builder = (nTw)nTw.K(ProcessOptions.A.Q(OptionKey.FQ));
			R = EFX.m(builder.qf(exportStatement.w()));
		}

		base.tn();
	}

	protected internal override IResultCursor td()
	{
		IResultCursor source = base.td();

		// Without a provider this is a plain select, and the source cursor is returned unread.
		if (StringTools.jd(exportProvider))
		{
			return source;
		}

		nvp connection = CreateExportConnection(exportProvider, exportConnection);
		connection.Connect();

		ColumnDescription[] metadata = (ColumnDescription[])source.GetMetadata();
		EFX createQuery = EFX.m(BuildCreateTable(targetTable, metadata));
		connection.ExecuteQuery(new ESa(createQuery, 1), null, 0);

		EFX insertQuery = EFX.m(BuildInsert(targetTable, metadata));
		ESa insertStatement = new ESa(insertQuery, 1);
		connection.PrepareQuery(insertStatement);

		StatementParameterList parameters = CreateParameters(metadata);

		// Parameters are filled by column position, so CreateParameters must keep metadata order;
		// affected counts are summed, so three inserts each reporting 1 give nBB(3).
		int rowsAffected = 0;
		while (source.Next())
		{
			for (int i = 0; i < parameters.v(); i++)
			{
				parameters.u(i).H(source.GetValue(i));
			}

			IResultCursor inserted = (IResultCursor)connection.ExecuteQuery(insertStatement, parameters, 0);
			rowsAffected += inserted.GetRowsAffected();
		}
		connection.Disconnect();

		return new nBB(rowsAffected);
	}

	private static string BuildCreateTable(StatementTable table, ColumnDescription[] columns)
	{
		nTw builder = (nTw)nTw.P();
		builder.J(new ERu((njv)null));
		builder.xD(table);

		CloneableList<ColumnDeclaration> definitions = new CloneableList<ColumnDeclaration>();

		for (int s = 0; s < columns.Length; s++)
		{
			ColumnDescription column = columns[s];
			ColumnDeclaration definition = new ColumnDeclaration();
			definition.R = column.r();
			definition.v = ConcatProxy.K<object, object>("", column.Q(), 'ɗ', 'Ȩ');
			definition.n = ConcatProxy.K<object, object>("", column.X(), '˥', 'ʚ');
			definition.p = TwoPartConcatProxy.B<string, string>("", column.ab(), 'ȅ', 533);
			definition.H = column.af();

			definitions.Add(definition);
		}
		builder.xg(definitions);

		return builder.L() as string;
	}

	private static string BuildInsert(StatementTable table, ColumnDescription[] columns)
	{
		nTw builder = (nTw)nTw.P();
		builder.S(new EFv((njv)null));
		builder.xD(table);

		// The same list feeds both xL and xB, so each column name stays paired with its "?"
		// placeholder in metadata order.
		CloneableList<ERj> values = new CloneableList<ERj>();

		for (int s = 0; s < columns.Length; s++)
		{
			ColumnDescription column = columns[s];
			values.Add(new EFg(column.r(), (SqlExpressionNode)new EgM("?")));
		}
		builder.xL(values);
		builder.xB(values);

		return builder.L() as string;
	}

	private static StatementParameterList CreateParameters(ColumnDescription[] columns)
	{
		StatementParameterList parameters = new StatementParameterList();
		for (int n = 0; n < columns.Length; n++)
		{
			ColumnDescription column = columns[n];
			parameters.Add(new StatementParameter(column.r(), column.m(), (object)null));
		}
		return parameters;
	}

	private static nvp CreateExportConnection(string provider, string connectionString)
	{
		IObjectTreeNode connection;
		// Only a provider that Ek.p matches against "csv" gets a connection; any other value
		// throws ua naming the provider.
		if (Ek.p(provider, "csv"))
		{
			connection = new nTE(null);
		}
		else
		{
			throw new ua("", ProviderMessages.f("Invalid database URL: '{0}'", new object[] { provider }));
		}

		nvL settings = new nvw("Data Export Provider");
		// The whole connection string is kept under "_connection" before it is split into its own
		// key/value properties.
		settings.SetConnectionProperty("_connection", connectionString);

		npQ parser = new npQ(connectionString);
		// Tokens are read until the parser returns null or throws; either case ends parsing
		// quietly and keeps the properties already stored.
		do
		{
			try
			{
				KeyValueToken property = (KeyValueToken)parser.Q();
				if (property == null)
				{
					break;
				}
				settings.SetConnectionProperty(property.n, property.t);
			}
			catch (Exception)
			{
				break;
			}
		}
		while (true);

		((nvp)connection).SetConnection(settings);

		return (nvp)connection;
	}

	private static string[] SplitTarget(string target)
	{
		if (target != null)
		{
			string normalized = Http2ConnectionState.T<string>(target, 135, '\u00A0') as string;
			int separator = MelmeTro.OdataOps.DeleteTable.t<string, string>(normalized, "://", 437, 511);
			// The second part starts after the three characters of "://", so a separator at index
			// 3 gives a first part of three characters and a second part starting at index 6. A
			// null result leaves exportProvider unchanged.
			if (separator > -1)
			{
				string[] parts =
				{
					Ek.M(target, 0, separator),
					Ek.M(target, separator + 3, aR.h<string>(target, ',', 'I'))
				};

				return parts;
			}
		}
		return null;
	}
}
}

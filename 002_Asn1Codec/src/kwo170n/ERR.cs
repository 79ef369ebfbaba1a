/*
 * Parses a table-alteration command. The stream constructor reads "TABLE", an optional flag
 * through Edd.i and the qualified name. It then takes the action clause from the dialect's UR if
 * it gives one, and otherwise from ParseAlterAction, which handles ADD, DROP, ALTER and RENAME.
 * Clones come from nY() and WM, which copy the flag and share the action clause.
 */
using System;
using kwo170n;
namespace kwo170n
{
using System.Collections.Generic;
using System.Collections;

public class ERR : ERE {
	/// <summary>
	/// Set from Edd.i in the stream constructor and read through T().
	/// </summary>
	private bool isReplace = false;
	public ERR(njv schema) : base(schema) {    }
	/// <summary>
	/// Builds the command with no dialect, so commandDialect stays null and only the flag and
	/// action are set.
	/// </summary>
	public ERR(bool isReplace, AlterTableActionClause sourceExpr) : base(null) {
	    this.isReplace = isReplace;
	    this.A = sourceExpr;
	}
	/// <summary>
	/// Order matters: "TABLE", then the Edd.i flag, then the qualified name. qualifiers[2] fills
	/// both name arguments of StatementTable.
	/// </summary>
	public ERR(EgS stream, njv schema) : base(schema) {
		stream.u("TABLE");
		this.isReplace = Edd.i(stream);
		string[] qualifiers = Edd.L(stream,this.commandDialect);
                this.commandObjectName = qualifiers[2];
                this.commandTable = new StatementTable(qualifiers[0],qualifiers[1],this.commandObjectName,this.commandObjectName);

		// The dialect's UR gets the first chance to parse the action. The built-in parser runs
		// only when schema is null or UR returns null.
		if (null != schema) {
			this.A = schema.UR(stream);
		}
		if (null == this.A) {
			this.A = ParseAlterAction(stream);
		}
	}
	public override void WG(nSg contextSchema) {
	}
	public bool T() {
		return this.isReplace;
	}
	public AlterTableActionClause N() {
		return this.A;
	}
	public void N(AlterTableActionClause action) {
		this.A = action;
	}
	public override object nY() {
		// Starts from a blank instance and fills every field through WM.
		ERR clone = new ERR(null);
		clone.WM(this);
		return clone as ERR;
	}
	protected override void WM(ERE otherCommand) {
	    base.WM(otherCommand);
	    ERR alter = (ERR)otherCommand;
	    this.isReplace = alter.isReplace;
	    // The action clause is shared with the source, not copied.
	    this.A = alter.A;
	}
	/// <summary>
	/// Dispatches on the current token g(). Here S() advances the stream and u(x) requires the
	/// token x. Any keyword other than ADD, DROP, ALTER or RENAME throws an error naming that
	/// token.
	/// </summary>
	private AlterTableActionClause ParseAlterAction(EgS stream) {
		bool ifExists = false;
		bool ifNotExists = false;
		bool hasColumnKeyword = false;
		CloneableList<ColumnDeclaration> subparts = new CloneableList<ColumnDeclaration>();
		if (stream.g().Equals("ADD")) {
			stream.S();
	
			if (stream.g().Equals("COLUMN")) {
				stream.S();
				hasColumnKeyword = true;
			}
	
			// ADD with IF NOT EXISTS always parses exactly one column declaration, never a
			// parenthesized list.
			if (stream.g().Equals("IF")) {
				stream.S();
				stream.u("NOT");
				stream.u("EXISTS");
				ifNotExists = true;
	
				ColumnDeclaration column = Edd.Po(stream, this.commandDialect);
				subparts.Add(column as ColumnDeclaration);
			}
	
			else {
			    // When the next token equals Egd.c, Edd.g fills subparts with several
			    // declarations. Otherwise one declaration is parsed.
			    if (stream.g().Equals(Egd.c)) {
			        Edd.g(stream,subparts,this.commandDialect);
			    }
			    else {
				    ColumnDeclaration column = Edd.Po(stream, this.commandDialect);
				    subparts.Add(column as ColumnDeclaration);
				}
			}
			return new AddColumnClause(subparts,hasColumnKeyword,ifNotExists);
		} else if (stream.g().Equals("DROP")) {
			stream.S();
			// COLUMN is required after DROP. A list that starts with Egd.c must end with Egd.g.G.
			stream.u("COLUMN");
			ifExists = Edd.i(stream);
			CloneableList<ERj> columns = null;
			if (stream.g().Equals(Egd.c)) {
				stream.S();
				columns = Edd.B(stream, this);
				stream.u(Egd.g.G);
			} else {
				columns = Edd.B(stream, this);
			}
			// Each dropped column becomes a ColumnDeclaration in which only R is set, from the
			// column's f().
			foreach (ERj currColumn in columns) {
				ColumnDeclaration column = new ColumnDeclaration();
				column.R = currColumn.f();
				subparts.Add(column as ColumnDeclaration);
			}
			return new DropColumnClause(subparts, ifExists);
		} else if (stream.g().Equals("ALTER")) {
			stream.S();
			stream.u("COLUMN");
	
			ColumnDeclaration column = Edd.Po(stream, this.commandDialect);
			subparts.Add(column as ColumnDeclaration);
	
			return new AlterColumnClause(subparts);
		} else if (stream.g().Equals("RENAME")) {
			stream.S();
			// RENAME COLUMN old TO new gives an EEu. RENAME TO new gives an EEZ that wraps a
			// StatementTable with the new name.
			if (stream.g().Equals("COLUMN")) {
				stream.u("COLUMN");
				IEnumerable<char> oldName = stream.S().G;
				stream.u("TO");
				IEnumerable<char> newName = stream.S().G;
				return new EEu(new EFg(oldName as string), new EFg(newName as string));
			} else {
				stream.u("TO");
				IEquatable<string> newName = stream.S().G;
				return new EEZ(new StatementTable(newName as string));
			}
		} else {
			throw stream.m(Asn1Codec.ErrorFactory2.Format("Unrecognized keyword: {0}", new object[] { stream.g().G }));
		}
	}
}
}

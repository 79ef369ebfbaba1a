/*
 * Parses a procedure call. It skips the first token, reads the qualified procedure name and then,
 * if the next token equals Egd.c.G, reads a comma-separated parameter list up to Egd.g.G. Only EgM
 * parameters are stored, and any other kind of value stops parsing with an error.
 */
using System;
using kwo170n;
namespace kwo170n
{
public class ERd : ERE {
    public ERd(EgS stream, njv schema) : base(schema) {
	// The leading token is consumed without being checked.
	stream.S();
        ParseProcedureName(stream);
	if (stream.g().Equals(Egd.c.G)) {
		stream.S();
		ParseParameters(stream);
	}
    }
    private ERd(njv schema) : base(schema) {
    }
    private void ParseProcedureName(EgS stream) {
	string[] qualifiers = Edd.L(stream,this.commandDialect);
	// A null name, or one that gives 0 from aR.h, throws before any field is set.
	if (qualifiers[2] == null || 0 == aR.h<string>(qualifiers[2], 'Ϸ', 'Β')) {
		throw stream.m(Asn1Codec.ErrorFactory2.Format("Expected stored procedure name but statement ended prematurely.", new object[0]));
	}
	this.commandObjectName = qualifiers[2];
	this.commandTable = new StatementTable(qualifiers[0],qualifiers[1],this.commandObjectName,this.commandObjectName);
    }
    private void ParseParameters(EgS stream) {
	while (true) {
		AlterTableClause param = Edd.N(stream, this);
		// Items that Edd.m accepts are skipped without being stored. Every other item must be an
		// EgM.
		if (!Edd.m(param as SqlExpressionNode)) {
			if (param is EgM) {
				this.parsedParameters.Add(param as EgM);
			} else {
				throw stream.m(Asn1Codec.ErrorFactory2.Format("Expected '?' but found: {0}.", new object[] { stream.K().G }));
			}
		}
		if (stream.g().Equals(",")) {
			stream.S();
			continue;
		} else {
			break;
		}
	}
	// The closing token is required after the last parameter.
	stream.u(Egd.g.G);
}
    public override void WG(nSg contextSchema) {
    }
    public string Q() {
	    return this.commandObjectName;
    }
    public override object nY() {
        // A private constructor with a null dialect, so WM must copy the source's dialect and
        // fields.
        ERd elm = new ERd(null);
	elm.WM(this);
	return (elm as ERd);
    }
    protected override void WM(ERE otherCommand) {
	base.WM(otherCommand);
    }
}
}

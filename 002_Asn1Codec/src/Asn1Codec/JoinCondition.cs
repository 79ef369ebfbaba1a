/*
 * Holds one join condition: a master attribute, a detail attribute and one of six operators, all
 * checked in the constructor. Matches compares the two attribute values through
 * JoinHelpers.CompareValues using the caller's shared parse cache, then maps the sign of the
 * result onto the operator.
 */
using System;
using MelmeTro;
namespace Asn1Codec{



    sealed class JoinCondition{
        public const string EqualOp="=";
		public const string NotEqualOp="<>";
		public const string GreaterOp=">";
		public const string LessOp="<";
		public const string GreaterEqualOp=">=";
		public const string LessEqualOp="<=";
			
		string _dattr;
		string _op="=";
		FtpSession.ScratchHolder _mattr=new FtpSession.ScratchHolder();

        internal JoinCondition(String mattr, String dattr, String op){
			if (JoinHelpers.IsEmpty(mattr)) {
				throw JoinHelpers.CreateException("The master attribute name should not be empty.");
			}
			if (JoinHelpers.IsEmpty(dattr)) {
				throw JoinHelpers.CreateException("The detail attribute name should not be empty.");
			}
			// op must be non-null here; Join passes "=" when no operator was given.
			if (!(op.Equals(EqualOp) || op.Equals(NotEqualOp) || op.Equals(GreaterOp) || op.Equals(LessOp) || op.Equals(GreaterEqualOp) || op.Equals(LessEqualOp))) {
				throw JoinHelpers.CreateException("Invalid operator.");
			}

			this._mattr.Payload=mattr;
			this._dattr=dattr;
			this._op=op;
		}

		public bool Matches(MIRORELItem master, MIRORELItem detail, ObjectHashtable cache){
			// The comparison is master against detail, so the operator reads as "master op
			// detail".
			int i=JoinHelpers.CompareValues(master.GetAttr(this._mattr.Payload), detail.GetAttr(this._dattr), cache);
			bool rtrn_b;
			
			if (_op.Equals(EqualOp)) {
				rtrn_b = (i==0);
			} else if (_op.Equals(NotEqualOp)) {
				rtrn_b = (i!=0);
			} else if (_op.Equals(GreaterOp)) {
				// With master 3 and detail 5, i is -1, so "<" holds and ">" does not.
				rtrn_b = (i>0);
			} else if (_op.Equals(LessOp)) {
				rtrn_b = (i<0);
			} else if (_op.Equals(GreaterEqualOp)) {
				rtrn_b = (i>=0);
			} else if (_op.Equals(LessEqualOp)) {
				rtrn_b = (i<=0);
			} else {
				throw JoinHelpers.CreateException("Invalid operator "+ _op);
			}
			
			return rtrn_b;
		}
	}
}

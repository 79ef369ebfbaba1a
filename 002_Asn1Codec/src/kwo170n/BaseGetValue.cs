/*
 * Models parts of parsed SQL statements and folds constant arithmetic. EFa holds an
 * ArithmeticOperator and two SqlExpressionNode operands, and it computes a SqlLiteral when both
 * sides are constant. EFY wraps an EFa under an optional alias and passes constness and value
 * requests to it. EFB and EFO carry sort items, expression lists and limits, EFM keeps comment
 * text, and EFC is a base holding where, having, distinct and Egv state that WM copies. EFX wraps
 * one ERE statement, tags it with an EgZ kind, and builds statements from T-SQL text through Edd,
 * falling back to an EgS tokenizer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace kwo170n
{
	/// <summary>
	/// Node whose value comes from an EFa operation; both constructors give the base the same
	/// string for both arguments, either null or the alias.
	/// </summary>
	public sealed class EFY : ERj, ISqlVisitable
	{
		private readonly EFa mOperation;

		public EFY(EFa pOne)
			: base(null, null)
		{
			mOperation = pOne;
		}

		public EFY(string pAlias, EFa pOne)
			: base(pAlias, pAlias)
		{
			mOperation = pOne;
		}

		/// <summary>
		/// EFa derives from SqlExpressionNode, so this returns the operation itself, or null when
		/// none was given.
		/// </summary>
		public override SqlExpressionNode nj()
		{
			return mOperation as SqlExpressionNode;
		}

		/// <summary>
		/// No name ever matches: the result is false for every argument, including null.
		/// </summary>
		public override bool Equals(string pName)
		{
			var tEquals = false;
			return tEquals;
		}

		public override bool np()
		{
			// A null operation makes the node non-constant instead of throwing, which also routes
			// nn() to SqlLiteral.L().
			var tIsConst = mOperation != null
				&& mOperation.np();
			return tIsConst;
		}

		/// <summary>
		/// A non-constant operation yields SqlLiteral.L() rather than null, so callers always receive a
		/// value object.
		/// </summary>
		public override SqlLiteral nn()
		{
			return np()
				? mOperation.nn()
				: SqlLiteral.L() as SqlLiteral;
		}

		public override object nY()
		{
			// Clones by building a new EFY with the current f() as alias and the same operation
			// object, then WF copies the remaining base state; the operation is shared, not
			// copied.
			ERj tValue = new EFY(f(), mOperation);
			(tValue as EFY).WF(this);
			return tValue as EFY;
		}

		public override bool nb()
		{
			bool tIsStar;

			// True exactly when P() returns non-null; the local is only assigned inside the
			// conditional.
			return P() != null
				? tIsStar = true
				: tIsStar = false;
		}

		internal static byte[] L<T0, T1>(T0 pEncoding, T1 pValue, int pArg0key1, short pArg1key2) where T0 : System.Text.Encoding where T1 : class
		{
			// pValue must be a string at runtime or the cast throws InvalidCastException; the
			// returned bytes depend only on pEncoding and pValue.
			byte[] tResult = pEncoding.GetBytes((string)(object)pValue);
			wF.y[109] = (byte)(wF.y[109] - pArg0key1 & 177);
			return tResult;
		}

		internal sealed class j
		{
			internal EF l;
			internal nnS p;
		}
	}

	/// <summary>
	/// Binary arithmetic or concatenation node; the left operand is kept as S and the right as W in
	/// an nnZ.t holder.
	/// </summary>
	public sealed class EFa : SqlExpressionNode
	{
		private readonly ArithmeticOperator mOperator;
		private nnZ.t mOperands = new nnZ.t();

		public EFa(ArithmeticOperator pOp, SqlExpressionNode pOne, SqlExpressionNode pTwo)
		{
			mOperator = pOp;
			mOperands.S = (SqlExpressionNode)pOne;
			mOperands.W = (object)pTwo as SqlExpressionNode;
		}

		public ArithmeticOperator a()
		{
			ArithmeticOperator tOp = mOperator;
			return tOp;
		}

		public string B()
		{
			ICloneable tOp;

			// Maps the operator to its SQL symbol, with o rendered as ||; any operator outside the
			// six listed yields null.
			if (ArithmeticOperator.W == mOperator)
				tOp = "+";
			else if (ArithmeticOperator.r == mOperator)
				tOp = "-";
			else if (ArithmeticOperator.h == mOperator)
				tOp = "*";
			else if (ArithmeticOperator.D == mOperator)
				tOp = "/";
			else if (ArithmeticOperator.e == mOperator)
				tOp = "%";
			else if (ArithmeticOperator.o == mOperator)
				tOp = "||";
			else
				tOp = null;
			return tOp as string;
		}

		public override bool np()
		{
			// Both operands must be present and constant; a missing operand makes the whole node
			// non-constant, so nn() then returns SqlLiteral.L().
			var tIsConst = mOperands.S != null
				&& mOperands.W != null
				? mOperands.S.np() && mOperands.W.np()
				: false;
			return tIsConst;
		}

		public override SqlLiteral nn()
		{
			ICopyable tTemp;

			if (np())
			{
				// Folding stops at the first operand that is not a value or whose J() is SqlLiteralKind.y;
				// the whole result then becomes SqlLiteral.L(), so either side can null out the
				// expression.
				if ((tTemp = mOperands.S.nn()) as SqlLiteral == null
					|| (tTemp as SqlLiteral).J() == SqlLiteralKind.y)
					tTemp = SqlLiteral.L();
				else if ((tTemp = mOperands.W.nn()) as SqlLiteral == null
					|| (tTemp as SqlLiteral).J() == SqlLiteralKind.y)
					tTemp = SqlLiteral.L();
				else
				{
					// Each operand's nn() is evaluated again here after the checks above already
					// called it, and both values are read as text through T(null).
					var tOperandA = (string)mOperands.S.nn().T(null);
					var tOperandB = mOperands.W.nn().T(null) as string;

					// Concatenation keeps the operands as text and yields a literal of kind k;
					// every other operator goes through numeric conversion.
					if (ArithmeticOperator.o == mOperator)
						tTemp = new SqlLiteral(SqlLiteralKind.k, TwoPartConcatProxy.B<string, string>(tOperandA, tOperandB, 'ƛ', 395));
					else
					{
						double tNumA, tNumB, tResult;

						// When StringTools.FY throws for an operand, the catch leaves that operand
						// at 0, so if FY throws for 'abc', '5' + 'abc' folds to 5.
						tNumA = 0;
						try
						{ tNumA = StringTools.FY(tOperandA, 0); }
						catch (Exception pExc)
						{ var tE = pExc; }
						tNumB = 0;
						try
						{ tNumB = StringTools.FY(tOperandB, 0); }
						catch (Exception pExc)
						{ var tE = pExc; }
						// The arithmetic is done in double, so division by zero gives infinity or
						// NaN instead of an exception: 1 / 0 is positive infinity and 5 % 0 is
						// NaN. An unlisted operator yields 0.
						if (ArithmeticOperator.W == mOperator)
							tResult = tNumA + tNumB;
						else if (ArithmeticOperator.r == mOperator)
							tResult = tNumA - tNumB;
						else if (ArithmeticOperator.e == mOperator)
							tResult = tNumA % tNumB;
						else if (ArithmeticOperator.h == mOperator)
							tResult = tNumA * tNumB;
						else if (ArithmeticOperator.D == mOperator)
							tResult = tNumA / tNumB;
						else
							tResult = 0;
						// Numeric results become a kind F literal with the boxed double and a null
						// third argument.
						tTemp = new SqlLiteral(SqlLiteralKind.F, (object)tResult, (string)null);
					}
				}
			}
			else
				tTemp = SqlLiteral.L();
			return tTemp as SqlLiteral;
		}

		public SqlExpressionNode w()
		{
			object tTemp = mOperands.S;
			return (SqlExpressionNode)tTemp;
		}

		public SqlExpressionNode O()
		{
			ICopyable tTemp = mOperands.W;
			return (object)tTemp as SqlExpressionNode;
		}

		public override object nY()
		{
			// The copy shares the operand nodes with the source rather than cloning them.
			object tValue = new EFa(mOperator, mOperands.S, mOperands.W);
			return tValue;
		}

		protected override void WF(SqlExpressionNode pOne)
		{
			;
		}
	}

	/// <summary>
	/// Sort item whose direction and flag are stored together in a Tu.aat value, next to the
	/// expression and the star marker.
	/// </summary>
	public class EFB : ICopyable
	{
		private readonly SqlExpressionNode mExpression;
		private readonly bool mIsStar;
		private Tu.aat mOrder;

		/// <summary>
		/// The sort expression, the OrderDirection value, its flag and the star marker are all fixed at
		/// construction.
		/// </summary>
		public EFB(SqlExpressionNode pOne, OrderDirection pTwo, bool pThree, bool pStar)
		{
			mExpression = pOne;
			mOrder.M = (OrderDirection)pTwo;
			mOrder.h = (bool)pThree;
			mIsStar = pStar;
		}

		public string S()
		{
			ICloneable tFrom;

			// An ERj gives its f(), and an EgM gives its value's text through T with an
			// empty-string argument. Any other expression, including null, yields null.
			if (mExpression as ERj != null)
				tFrom = ((ERj)mExpression).f();
			else if (mExpression as EgM != null)
				tFrom = ((EgM)mExpression).nn().T((string)"");
			else
				tFrom = null;
			return tFrom as string;
		}

		public OrderDirection D()
		{
			OrderDirection tOrder = mOrder.M;
			return (OrderDirection)tOrder;
		}

		public SqlExpressionNode v()
		{
			object tOne = mExpression;
			return tOne as SqlExpressionNode;
		}

		public bool T()
		{
			bool tValue = mOrder.h;
			return tValue;
		}

		public bool X()
		{
			bool tIsStar = mIsStar;
			return tIsStar;
		}

		public object nY()
		{
			// The copy reuses the same expression object.
			object tValue = new EFB(mExpression, mOrder.M, mOrder.h, mIsStar);
			return tValue;
		}

		internal static void x<T0>(T0 pInfo, FileAttributes pArgs, char pArg0key3, char pArg1key4) where T0 : FileSystemInfo
		{
			// Only pInfo and pArgs affect the result; the two char arguments take no part.
			pInfo.Attributes = pArgs;
		}
	}

	public sealed class EFO
	{
		private ECu.y mParts;

		public EFO(SqlExpressionNode[] pTok, EFB[] pOrderBys, EFF pLimitations)
		{
			// Both arrays are copied into fresh CloneableLists, so later changes to the caller's
			// arrays do not reach this object. Null arrays throw NullReferenceException at Length,
			// while a null pLimitations is stored as is.
			mParts = new ECu.y();
			object tOrderBy = new CloneableList<EFB>();
			mParts.J = (CloneableList<EFB>)tOrderBy;
			object tTok = new CloneableList<SqlExpressionNode>();
			mParts.i = (CloneableList<SqlExpressionNode>)tTok;
			for (int ty = 0; ty < pOrderBys.Length; ty++)
				mParts.J.Add(pOrderBys[ty]);
			for (int ty = 0; ty < pTok.Length; ty++)
				mParts.i.Add(pTok[ty]);
			object ti = pLimitations;
			mParts.P = (EFF)ti;
		}

		public CloneableList<EFB> Q()
		{
			// Returns the internal list itself, so a caller that modifies it changes this object.
			object tOrderBys = mParts.J;
			return (CloneableList<EFB>)tOrderBys;
		}

		public CloneableList<SqlExpressionNode> J()
		{
			object tToks = mParts.i;
			return (CloneableList<SqlExpressionNode>)tToks;
		}

		public EFF i()
		{
			object tLimitations = mParts.P;
			return (EFF)tLimitations;
		}
	}

	/// <summary>
	/// Holds one statement: the ERE in mStatement.y, its EgZ kind in mStatement.D, an optional
	/// table alias, and an exception in the public dps field.
	/// </summary>
	public sealed class EFX : ICopyable
	{
		private string mTableAlias;
		private vT.P mStatement;
		/// <summary>
		/// Shared by all instances: m and S parse with whichever njv was last passed to f, and it
		/// stays null until f is called.
		/// </summary>
		private static njv sDialect;

		public Exception dps = null;

		/// <summary>
		/// The kind is taken from pKeywordType as given, with no check against the runtime type of
		/// pSpecifierType.
		/// </summary>
		public EFX(string pTableAlias, ERE pSpecifierType, EgZ pKeywordType)
		{
			mStatement = new vT.P();
			dps = null;
			mStatement.D = EgZ.x;
			mStatement.y = (object)pSpecifierType as ERE;
			this.mTableAlias = pTableAlias;
			mStatement.D = pKeywordType;
		}

		public EFX(ERE pSpecifierType)
		{
			mStatement = new vT.P();
			dps = null;

			mStatement.D = EgZ.x;
			mStatement.y = (ERE)pSpecifierType;
			this.mTableAlias = null;
			// The first matching type test decides the kind, so a type deriving from more than one
			// listed class gets the earliest branch. A null or unlisted type, including EFj, ends
			// at EgZ.z.
			if (pSpecifierType is Egk)
				mStatement.D = EgZ.k;
			else if (pSpecifierType is EFC)
				mStatement.D = EgZ.y;
			else if (pSpecifierType is ERZ)
				mStatement.D = EgZ.F;
			else if (pSpecifierType is EFv)
				mStatement.D = EgZ.s;
			else if (pSpecifierType is EgH)
				mStatement.D = EgZ.P;
			else if (pSpecifierType is EgL)
				mStatement.D = EgZ.n;
			else if (pSpecifierType is ERg)
				mStatement.D = EgZ.U;
			else if (pSpecifierType is ERS)
				mStatement.D = EgZ.q;
			else if (pSpecifierType is EFi)
				mStatement.D = EgZ.t;
			else if (pSpecifierType is EFH)
				mStatement.D = EgZ.W;
			else if (pSpecifierType is EFd)
				mStatement.D = EgZ.a;
			else if (pSpecifierType is EFw)
				mStatement.D = EgZ.o;
			else if (pSpecifierType is EFp)
				mStatement.D = EgZ.R;
			else if (pSpecifierType is EFM)
				mStatement.D = EgZ.L;
			else if (pSpecifierType is EFu)
				mStatement.D = EgZ.I;
			else if (pSpecifierType is EFn)
				mStatement.D = EgZ.G;
			else if (pSpecifierType is ERd)
				mStatement.D = EgZ.h;
			else if (pSpecifierType is ERu)
				mStatement.D = EgZ.C;
			else if (pSpecifierType is EFk)
				mStatement.D = EgZ.d;
			else if (pSpecifierType is ERa)
				mStatement.D = EgZ.e;
			else if (pSpecifierType is Egu)
				mStatement.D = EgZ.V;
			else if (pSpecifierType is ERR)
				mStatement.D = EgZ.m;
			else
				mStatement.D = EgZ.z;
		}
		
		public static void f(njv pDialect)
		{
			sDialect = pDialect;
		}

		public static njv w()
		{
			object tDialect = sDialect;
			return (njv)tDialect;
		}

		public ERE Q()
		{
			object tSpecifierType = mStatement.y;
			return tSpecifierType as ERE;
		}

		public string C()
		{
			ICloneable tTableAlias = this.mTableAlias;
			return (string)tTableAlias;
		}

		public EgZ N()
		{
			EgZ tKeywordType = mStatement.D;
			return tKeywordType;
		}

		public bool u()
		{
			// True for kinds h, G and B. The single-argument constructor assigns h to ERd and G to
			// EFn but never assigns B, so B can only come from the three-argument constructor.
			var tIsOpenBracket = mStatement.D == EgZ.h
				|| mStatement.D == EgZ.G
				|| mStatement.D == EgZ.B;
			return tIsOpenBracket;
		}

		public Exception K()
		{
			object tCmdExc = dps;
			return tCmdExc as Exception;
		}

		public EFC a()
		{
			// Every typed accessor here returns the statement only when it has that runtime type
			// and null otherwise; none of them consults the EgZ kind.
			EFC tSelect = (object)mStatement.y as EFC;
			return tSelect as EFC;
		}

		public Egk D()
		{
			Egk tUpdate = (object)mStatement.y as Egk;
			return tUpdate as Egk;
		}

		public ERu E()
		{
			ERu tDelete = (object)mStatement.y as ERu;
			return (ERu)tDelete;
		}

		public ERa g()
		{
			ERa tInsInto = (object)mStatement.y as ERa;
			return tInsInto as ERa;
		}

		public EFk T()
		{
			ERE tCall = (object)mStatement.y as EFk;
			return (object)tCall as EFk;
		}

		public ERZ O()
		{
			object tWith = (object)mStatement.y as ERZ;
			return (ERZ)tWith;
		}

		public EFv Z()
		{
			object tUnion = (object)mStatement.y as EFv;
			return (object)tUnion as EFv;
		}

		public EgH Fw()
		{
			object tinter = (object)mStatement.y as EgH;
			return (EgH)tinter;
		}

		public EgL FF()
		{
			object tExcept = (object)mStatement.y as EgL;
			return tExcept as EgL;
		}

		public ERg FR()
		{
			object tCreate = (object)mStatement.y as ERg;
			return tCreate as ERg;
		}

		public EFi FQ()
		{
			object tAlter = (object)mStatement.y as EFi;
			return (EFi)tAlter;
		}

		public EFH FC()
		{
			object tDrop = (object)mStatement.y as EFH;
			return (EFH)tDrop;
		}

		public EFd Fj()
		{
			ERE tTruncate = (object)mStatement.y as EFd;
			return (object)tTruncate as EFd;
		}

		public EFu Fh()
		{
			object tBackup = (object)mStatement.y as EFu;
			return tBackup as EFu;
		}

		public EFn FY()
		{
			object tRestore = (object)mStatement.y as EFn;
			return (EFn)tRestore;
		}

		public ERd FN()
		{
			object tBegin = (object)mStatement.y as ERd;
			return (ERd)tBegin;
		}

		public EFw FM()
		{
			object tCommit = (object)mStatement.y as EFw;
			return (EFw)tCommit;
		}

		public EFj Fu()
		{
			object tGrant = (object)mStatement.y as EFj;
			return (EFj)tGrant;
		}

		public EFp FK()
		{
			object tRevoke = (object)mStatement.y as EFp;
			return tRevoke as EFp;
		}

		public EFM Fa()
		{
			object tComment = (object)mStatement.y as EFM;
			return tComment as EFM;
		}

		public Egu Fx()
		{
			object tDeclare = (object)mStatement.y as Egu;
			return (object)tDeclare as Egu;
		}

		public ERR FV()
		{
			object tExecute = (object)mStatement.y as ERR;
			return (ERR)tExecute;
		}

		public ERS Fs()
		{
			object tSelectInto = (object)mStatement.y as ERS;
			return tSelectInto as ERS;
		}

		public object nY()
		{
			// The clone deep-copies the statement through its nY(), keeps the alias and kind
			// unchanged, and shares the same exception object.
			object tValue = new EFX(this.mTableAlias, mStatement.y == null ? null : (ERE)mStatement.y.nY(), mStatement.D);
			(tValue as EFX).dps = dps;
			return (EFX)tValue;
		}

		public static bool r(string pTsql)
		{
			// The text passes through SE.V and then Http2ConnectionState.T before the prefix test.
			// StartsWith(string) is case- and culture-sensitive, so only a result beginning with
			// lowercase "select" matches.
			object ftsql = Http2ConnectionState.T<string>(SE.V<string>(pTsql, 747, 731), 845, '\u036A');

			bool isaselect = ((string)ftsql)
				.StartsWith("select")
				? true
				: false;

			return isaselect;
		}

		public void X(EEX pSpecifiers)
		{
			// The result of the Edp visitor replaces the statement, and the as cast leaves null if
			// that result is not an ERE. The visitor's error is thrown only after the assignment,
			// so the statement is replaced even when an exception follows.
			var tVisitor = new Edp();
			EFX n = this;
			ISqlVisitable tResult = tVisitor.L(pSpecifiers, mStatement.y);
			n.mStatement.y = (object)tResult as ERE;
			if (tVisitor.T() != null)
				throw tVisitor.T();
		}

		public void FD()
		{
			// Runs X with a single specifier, EEC.l, set to true.
			var tSpecifiers = new EEM();

			(tSpecifiers).T(EEC.l, (object)true);
			X((tSpecifiers).T());
		}

		public static ERE cI(ERE pSpecifierType, EEX pSpecifiers)
		{
			object tStatementType = Edp.S(pSpecifiers, pSpecifierType);
			return tStatementType as ERE;
		}

		public static ERE L(ERE pSpecifierType)
		{
			// Static counterpart that sets EEC.k to true and transforms the statement through
			// Edp.S without needing an EFX instance.
			var tSpecifiers = new EEM();

			(tSpecifiers).T(EEC.k, (object)true);
			object tStatementType = cI(pSpecifierType, tSpecifiers.T());
			return tStatementType as ERE;
		}

		public static EFX m(string pTsql)
		{
			// Uses the static dialect, so f must be called first whenever a non-null njv is
			// needed.
			EFX tValue = cR(pTsql, sDialect);
			return tValue;
		}

		public static EFX cR(string pTsql, njv pDialect)
		{
			// Edd.y is tried on the raw text first. If it does not yield an EFX, Edd.P parses from
			// a new EgS tokenizer; a null result passes through, and a result of another type
			// throws InvalidCastException.
			object tValue = Edd.y(pTsql, pDialect);
			object tExpression;
			ICopyable tQueryExpression;

			if (tValue as EFX != null)
				tQueryExpression = tValue as EFX;
			else
			{
				tExpression = new EgS(pTsql);
				tValue = Edd.P(tExpression as EgS, pDialect);
				tQueryExpression = (EFX)tValue;
			}
			return (EFX)tQueryExpression;
		}

		public static EFX[] S(string pTsql)
		{
			EFX[] tResult = cY(pTsql, sDialect);
			return tResult;
		}

		public static EFX[] cY(string pTsql, njv pDialect)
		{
			object tValue, tTokenizer, ttok;
			ng<EFX> tClosures = new ng<EFX>();
			// Makes the same first attempt as cR, but the fallback keeps parsing while the
			// tokenizer's v() is false and collects the statements in order.
			tValue = Edd.y(pTsql, pDialect);

			if (tValue as EFX != null)
				tClosures.Add((EFX)tValue);
			else
			{
				tTokenizer = new EgS(pTsql);
				while (!(tTokenizer as EgS).v())
				{
					// When the token from g() reports L() true, S() skips it, unless v() is
					// already true, which ends the loop.
					ttok = (tTokenizer as EgS).g();
					if ((ttok as Egd).L())
					{
						if ((tTokenizer as EgS).v())
							break;
						(tTokenizer as EgS).S();
					}
					// Only EFX results are collected, and the first one carrying an exception in
					// K() stops parsing, so the statements after it are not read.
					if ((tValue = Edd.P(tTokenizer as EgS, pDialect)) as EFX != null)
					{
						(tClosures as ng<EFX>).Add((EFX)tValue);
						if ((tValue as EFX).K() != null)
							break;
					}
				}
				// A fallback pass that collects nothing throws the error the tokenizer builds from
				// "Empty statement.".
				if ((tClosures as ng<EFX>).h() == 0)
					throw (tTokenizer as EgS).m(Asn1Codec.ErrorFactory2.Format("Empty statement.", new object[0]));
			}
			var taststyl = (tClosures as ng<EFX>).p(typeof(EFX));
			return (EFX[])taststyl;
		}

		internal static string A<T0>(T0 pReader, int pArg0key1, short pArg1key2) where T0 : TextReader
		{
			// Reads the rest of the reader into one string; the two integer arguments take no
			// part.
			IEnumerable<char> tText = pReader.ReadToEnd();
			return (string)tText;
		}

		internal static void l<T0, T1>(T1 pTable, T0 pKey, int pArg0key1, int pArg1key2) where T1 : Hashtable
		{
			// Hashtable.Remove does nothing when the key is absent and throws
			// ArgumentNullException for a null key.
			pTable.Remove((object)pKey);
		}

		internal sealed class x
		{
			internal string f;
			internal MemoryStreamWrapper l;
			internal bool E;
			internal Fvp t;
		}
	}

	public class EFM : ERE
	{
		private string mComment;

		public EFM(EgS pTokenizer, njv pDialect)
			: base(pDialect)
		{
			// The first S() result is ignored, the G of the second becomes the comment, and Edd.J
			// then runs with the tokenizer after that token.
			pTokenizer.S();
			mComment = pTokenizer.S().G;
			Edd.J(this, pTokenizer);
		}

		private EFM(njv pDialect)
			: base(pDialect)
		{ }

		public override void WG(nSg pPreVisitor)
		{
			;
		}

		public string i()
		{
			IEnumerable<char> tComment = mComment;
			return (string)tComment;
		}

		public override object nY()
		{
			// The clone starts as an empty instance with a null dialect, and WM copies the base
			// state and the comment into it.
			object tValue = new EFM(null);
			(tValue as EFM).WM(this);
			return (EFM)tValue;
		}

		protected override void WM(ERE pStatementType)
		{
			// base.WM runs first so the base fields are set before the comment; a source that is
			// not an EFM throws InvalidCastException at the cast.
			base.WM(pStatementType);
			ERE tCmInt = (EFM)pStatementType;
			mComment = ((EFM)tCmInt).mComment;
		}
	}

	public abstract class EFC : ERE
	{
		/// <summary>
		/// d is set by E(SqlExpressionNode) and read by K(); havingCondition is set by P and read
		/// by E(); A is the distinct flag set by u(bool).
		/// </summary>
		protected SqlExpressionNode havingCondition;
		protected SqlExpressionNode d;
		protected SqlExpressionNode dpv;
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct e { internal byte[] f; }
		protected Egv G;
		protected bool A = false;
		internal ERQ S;
		internal ERQ B;
		internal CloneableList<EFB> n;
		internal CloneableList<StatementTable> R;
		internal bool m;
		internal bool W;
		internal CloneableList<EFB> T;
		internal EFC q;

		protected EFC(njv pDialect)
			: base(pDialect)
		{ }

		public virtual bool nF()
		{
			var tValue = false;
			return tValue;
		}

		public abstract void WV(CloneableList<EFB> pOrderBys);

		public abstract CloneableList<EFB> nM();

		public virtual void Wz(bool pReverse)
		{
			;
		}

		public virtual CloneableList<EFL> nV()
		{
			object tToks = new CloneableList<EFL>();
			return tToks as CloneableList<EFL>;
		}

		public virtual CloneableList<SqlExpressionNode> nz()
		{
			object tToks = new CloneableList<SqlExpressionNode>();
			return tToks as CloneableList<SqlExpressionNode>;
		}

		public virtual bool oA()
		{
			var tValue = false;
			return tValue;
		}

		public void u(bool pDistinct)
		{
			A = pDistinct;
		}

		public bool f()
		{
			bool tDistinct = A;
			return tDistinct;
		}

		public void E(SqlExpressionNode pWhere)
		{
			this.d = pWhere;
		}

		public SqlExpressionNode K()
		{
			object tWhere = this.d;
			return tWhere as SqlExpressionNode;
		}

		public void P(SqlExpressionNode pHaving)
		{
			havingCondition = pHaving;
		}

		public SqlExpressionNode E()
		{
			object tHaving = havingCondition;
			return (SqlExpressionNode)tHaving;
		}

		public void r(SqlExpressionNode pIDType)
		{
			dpv = pIDType;
		}

		public int w()
		{
			int tDefaultValue = -1;
			int tResult;

			try
			{
				// The where value is read as an int through nn().H with -1 as default. A null d
				// returns -1 without calling nn(), and any exception during evaluation also gives
				// -1.
				tResult = this.d != null
					? this.d.nn().H(tDefaultValue)
					: tDefaultValue;
			}
			catch (Exception pExc)
			{
				var tE = pExc; tResult = tDefaultValue;
			}
			return tResult;
		}

		public int v()
		{
			int tDefaultValue = -1;
			int tResult;

			try
			{
				// Same rule as w() applied to the having condition, so both a missing condition
				// and an exception give -1.
				tResult = havingCondition != null
					? havingCondition.nn().H(tDefaultValue)
					: tDefaultValue;
			}
			catch (Exception pExc)
			{
				var tE = pExc; tResult = tDefaultValue;
			}
			return tResult;
		}

		public Egv u()
		{
			object tCteStructure = G;
			return tCteStructure as Egv;
		}

		public void a(Egv pValue)
		{
			G = pValue;
		}

		public bool Q()
		{
			bool tIsProj = Edd.g(nt());
			return tIsProj;
		}

		protected override void WM(ERE pStatementType)
		{
			// Deep-copies the having, where and dpv nodes through nY() and copies the distinct
			// flag, but shares the G reference with the source; a source that is not an EFC throws
			// at the cast.
			base.WM(pStatementType);
			ERE tSelInt = (EFC)pStatementType;
			havingCondition = ((EFC)tSelInt).havingCondition != null ? (SqlExpressionNode)((EFC)tSelInt).havingCondition.nY() : null;
			this.d = ((EFC)pStatementType).d != null ? ((object)tSelInt as EFC).d != null ? (SqlExpressionNode)((object)tSelInt as EFC).d.nY() : null : null;
			dpv = ((EFC)pStatementType).dpv != null ? (SqlExpressionNode)((EFC)pStatementType).dpv.nY() : null;
			A = ((EFC)tSelInt).A;
			G = ((EFC)pStatementType).G != null ? ((EFC)pStatementType).G : null;
		}
	}
}

using kwo170n;
using System;

#region Using directives



#endregion

namespace kwo170n {
    /// <summary>
    /// Comparison expression.
    /// </summary>
    public class ERX : ERQ {
        public const string e = "PREDICT TRUE";

        private readonly PredicateOperator _operator;
        private readonly SqlExpressionNode _escapeExpr;
        private dL.t _terms = new dL.t();

        /// <summary>
        /// Constructs a new comparison expression.
        /// </summary>
        /// <param name="leftExpr">Left expression.</param>
        /// <param name="oper">Operator.</param>
        /// <param name="oterm">additional operator term.</param>
        /// <param name="rightExpr">Right expression.</param>
        public ERX(SqlExpressionNode leftExpr, PredicateOperator oper, string oterm, SqlExpressionNode rightExpr) :
            this(leftExpr, oper, oterm, rightExpr, null) {
        }


        /// <summary>
        /// Constructs a new comparison expression.
        /// </summary>
        /// <param name="leftExpr">Left expression.</param>
        /// <param name="oper">Operator.</param>
        /// <param name="rightExpr">Right expression.</param>
        public ERX(SqlExpressionNode leftExpr, PredicateOperator oper, SqlExpressionNode rightExpr) :
            this(leftExpr, oper, null, rightExpr) {
        }

        public ERX(SqlExpressionNode leftExpr, string oterm, SqlExpressionNode rightExpr) :
            this(leftExpr, PredicateOperator.r, oterm, rightExpr) {
        }

        
        /// <summary>
        /// Constructs a new comparison expression.
        /// </summary>
        /// <param name="leftExpr">Left expression.</param>
        /// <param name="oper">Operator.</param>
        /// <param name="oterm">additional operator term.</param>
        /// <param name="rightExpr">Right expression.</param>
        /// <param name="escapeExpr">escape expr for bcp</param>
        public ERX(SqlExpressionNode leftExpr, PredicateOperator oper, string oterm, SqlExpressionNode rightExpr, SqlExpressionNode escapeExpr) {
          _terms.i = leftExpr;
          this._operator = oper;
          _terms.Q = oterm;
          _terms.p = rightExpr;
          this._escapeExpr = escapeExpr;
        }

        /// <summary>
        /// Constructs a new comparison expression.
        /// </summary>
        /// <param name="leftExpr">Left expression.</param>
        /// <param name="rightExpr">Right expression.</param>
        /// <param name="escapeExpr">escape expr for bcp</param>
        public ERX(SqlExpressionNode leftExpr, SqlExpressionNode rightExpr, SqlExpressionNode escapeExpr)
            : this(leftExpr, PredicateOperator.B, null, rightExpr, escapeExpr) {
        }

        
        public override bool ns() {
            return true;
        }

        public override void nh() {
        }

        /// <summary>
        /// Determines whether this instance is evaluable.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance is evaluable; otherwise, <c>false</c>.
        /// </returns>
        public override bool np() {
            // Both operands must be present and evaluable; with either side missing, only the
            // constant-false operator still counts as evaluable.
            if (null != _terms.i && null != _terms.p) {
                if (_terms.i.np() && _terms.p.np()) {
                    return true;
                }
            }
            else if (PredicateOperator.t == this._operator) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Evaluates this instance.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if values meet the comparison; otherwise, <c>false</c>.
        /// </returns>
        public override SqlLiteral nn() {
            int left;
            int right;
            object truth;
            object falsehood;
            SqlLiteralKind rightType;
            object leftValue;
            bool isTrue;
            // A node that is not evaluable yields the shared value from SqlLiteral.L() instead of TRUE or
            // FALSE, so callers can tell "unknown" from a false comparison.
            if (this.np()) {
                left = 0;
                right = 0;
                truth = new SqlLiteral(SqlLiteralKind.F, "TRUE");
                falsehood = new SqlLiteral(SqlLiteralKind.F, "FALSE");
                // The constant-false operator is checked before any operand is touched, because
                // np() lets it through even when both operands are null.
                if (PredicateOperator.t == this._operator) {
                    return (SqlLiteral)falsehood;
                }
                // IS and IS NOT branch on the type of the right side: a null literal tests the
                // left value for null, a boolean compares truth with it, and any other type gives FALSE.
                if(PredicateOperator.P == this._operator || PredicateOperator.k == this._operator) {
                    //IS and IS NOT operators
                    try {
                        rightType = _terms.p.nn().J();
                        if (rightType == SqlLiteralKind.y) {
                            leftValue = _terms.i.nn().v();
                            if (PredicateOperator.k == this._operator) {
                                return (leftValue != null) ? (SqlLiteral)truth : (SqlLiteral)falsehood;
                            }
                            else {
                                return (leftValue == null) ? (SqlLiteral)truth : (SqlLiteral)falsehood;
                            }
                        }
                        else if (rightType == SqlLiteralKind.F) {
                            leftValue = _terms.i.nn();
                            isTrue = false;
                            // A left side that evaluates to the shared SqlLiteral.L() value counts as not
                            // true, so "x IS NOT TRUE" holds for it and "x IS TRUE" does not.
                            if (!object.ReferenceEquals(leftValue, SqlLiteral.L())) {
                                isTrue = _terms.i.nn().S(false); //nostrict as booleans can be intp or boolean
                            }
                            if (PredicateOperator.k == this._operator) {
                                return (isTrue != _terms.p.nn().S(false)) ? (SqlLiteral)truth : (SqlLiteral)falsehood;
                            }
                            else {
                                return (isTrue == _terms.p.nn().S(false)) ? (SqlLiteral)truth : (SqlLiteral)falsehood;
                            }
                        }
                        return (SqlLiteral)falsehood;
                    }
                    catch (Exception) {
                        return (SqlLiteral)falsehood;
                    }
                }
                
                // Every other operator compares both sides as integers; if either side does not
                // convert, the result is FALSE and not an error.
                try {
                    left = _terms.i.nn().H(0); //strict as ints must be ints
                    right = _terms.p.nn().H(0); //strict as ints must be ints
                }
                catch (Exception) {
                    return (SqlLiteral)falsehood;
                }
                if (this._operator == PredicateOperator.W) {
                    return (left == right) ? (SqlLiteral)truth : (SqlLiteral)falsehood;
                }
                else if (this._operator == PredicateOperator.Y) {
                    return (left >= right) ? (SqlLiteral)truth : (SqlLiteral)falsehood;
                }
                else if (this._operator == PredicateOperator.F) {
                    return (left > right) ? (SqlLiteral)truth : (SqlLiteral)falsehood;
                }
                else if (this._operator == PredicateOperator.j) {
                    return (left <= right) ? (SqlLiteral)truth : (SqlLiteral)falsehood;
                }
                else if (this._operator == PredicateOperator.e) {
                    return (left < right) ? (SqlLiteral)truth : (SqlLiteral)falsehood;
                }
                else if (this._operator == PredicateOperator.M) {
                    return (left != right) ? (SqlLiteral)truth : (SqlLiteral)falsehood;
                }
                // LIKE, IN, NOT IN, CONTAINS and custom operators are not evaluated here and
                // always come out FALSE.
                return (SqlLiteral)falsehood;
            }
            else {
                return SqlLiteral.L();
            }
        }

        /// <summary>
        /// Gets the left expression of this instance.
        /// </summary>
        /// <returns>Left expression</returns>
        public SqlExpressionNode Q() {
            return _terms.i;
        }

        /// <summary>
        /// Gets the right expression of this instance.
        /// </summary>
        /// <returns>Right expression</returns>
        public SqlExpressionNode J() {
            return (SqlExpressionNode)(_terms.p);
        }

        /// <summary>
        /// Gets a value indicating whether the left hand side is a value.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if left hand side is a value; otherwise, <c>false</c>.
        /// </value>
        public bool i() {
            return Edd.m(_terms.i);
        }

        /// <summary>
        /// Gets a value indicating whether the right hand side is a value.
        /// </summary>
        /// <value>
        ///	<c>true</c> if right hand side is a value; otherwise, <c>false</c>.
        /// </value>
        public bool v() {
            return Edd.m(_terms.p);
        }

        /// <summary>
        /// Gets a value indicating whether the right hand side is a null-literal.
        /// </summary>
        /// <value>
        ///	<c>true</c> if right hand side is a null; otherwise, <c>false</c>.
        /// </value>
        public bool L() {
            // With no right expression this reports true, so a missing right side is treated the
            // same as a null literal.
            if (null != _terms.p) {
                return (_terms.p.nn().J() == SqlLiteralKind.y);
            }
            return true;
        }

        /// <summary>
        /// Gets the name of the left column in this instance.
        /// </summary>
        /// <returns>Column name or <c>null</c> if not applicable</returns>
        public string O() {
            // A column reference is checked before the Edd.m test; anything else gives null, so
            // callers must handle null.
            if (_terms.i is ERj) {
                return ((ERj)_terms.i).f();
            }
            else if (Edd.m(_terms.i)) {
                return ((EgM)_terms.i).Q();
            }
            else {
                return (null);
            }
        }

        /// <summary>
        /// Gets the name of right column in this instance.
        /// </summary>
        /// <returns>Column name or <c>null</c> if not applicable</returns>
        public string S() {
            if (_terms.p is ERj) {
                return ((ERj)_terms.p).f();
            }
            else if (Edd.m(_terms.p)) {
                return ((EgM)_terms.p).Q();
            }
            else {
                return (null);
            }
        }

        /// <summary>
        /// Gets the operator.
        /// </summary>
        /// <returns>One of the <c>PredicateOperator</c> values</returns>
        public PredicateOperator a() {
            return (this._operator);
        }

        /// <summary>
        /// Gets the additional operator term.
        /// </summary>
        /// <returns></returns>
        public string B() {
            return _terms.Q as string;
        }

        /// <summary>
        /// Get escape expression 
        /// </summary>
        /// <returns></returns>
        public SqlExpressionNode WQ() {
            return _escapeExpr;
        }
        
        /// <summary>
        /// Gives the operator's SQL text; for the custom operator PredicateOperator.r this is the stored extra
        /// term, and any operator without a mapping gives null.
        /// </summary>
        public string WJ() {
            if (this._operator == PredicateOperator.W) {
                return "=";
            }
            else if (this._operator == PredicateOperator.Y) {
                return ">=";
            }
            else if (this._operator == PredicateOperator.F) {
                return ">";
            }
            else if (this._operator == PredicateOperator.j) {
                return "<=";
            }
            else if (this._operator == PredicateOperator.e) {
                return "<";
            }
            else if (this._operator == PredicateOperator.M) {
                return "!=";
            }
            else if (this._operator == PredicateOperator.B) {
                return "LIKE";
            }
            else if (this._operator == PredicateOperator.k) {
                return "IS NOT";
            }
            else if (this._operator == PredicateOperator.P) {
                return "IS";
            }
            else if (this._operator == PredicateOperator.t) {
                return "FALSE";
            }
            else if (this._operator == PredicateOperator.X) {
                return "IN";
            }
            else if (this._operator == PredicateOperator.D) {
                return "NOT IN";
            }
            else if (this._operator == PredicateOperator.r) {
                return _terms.Q as string;
            }
            else if (this._operator == PredicateOperator.h) {
                return "CONTAINS";
            }
            else {
                return (null);
            }
        }

        
        public override void WG(nSg visitor) {
            visitor.kt((ERQ)this);
        }
        /// <summary>
        /// Returns a deep clone of this instance.
        /// </summary>
        /// <returns>
        /// A deep copy of this instance.
        /// </returns>
        public override object nY() {
            // Operand and escape expressions are passed by reference, so the copy shares them with
            // this instance.
            return new ERX(_terms.i, this._operator, _terms.Q as string, _terms.p, _escapeExpr);
        }

        /// <summary>
        /// Gets the <c>PredicateOperator</c> operator from the given string parse token.
        /// </summary>
        /// <param name="strval">String parse token.</param>
        /// <returns>Equivalent <c>PredicateOperator</c> operator.</returns>
        public static PredicateOperator u(string strval) {
            // Several spellings map to one operator, for example "==" and "<=>" both give PredicateOperator.W,
            // and "<>" and "!=" both give PredicateOperator.M.
            if ("=" == strval) {
                return PredicateOperator.W;
            }
            else if (">" == strval) {
                return PredicateOperator.F;
            }
            else if (">=" == strval) {
                return PredicateOperator.Y;
            }
            else if ("<" == strval) {
                return PredicateOperator.e;
            }
            else if ("<=" == strval) {
                return PredicateOperator.j;
            }
            else if ("==" == strval) {
                return PredicateOperator.W;
            }
            else if ("!=" == strval) {
                return PredicateOperator.M;
            }
            else if ("<>" == strval) {
                return PredicateOperator.M;
            }
            else if ("<=>" == strval) {
                return PredicateOperator.W;
            }
            else if (StringTools.Fg("CONTAINS", strval)) {
                return PredicateOperator.h;
            }
            else {
                // Callers get PredicateOperator.S for any token not listed here and must check for it.
                return (PredicateOperator.S); //unknown!
            }
        }

        internal sealed class Detail {
            internal byte[] Data;
            internal string Name;
            internal string Code;
            internal string Value;
            internal Detail() {
            }
        }
    }

    /// <summary>
    /// Regular expression comparison expression.
    /// </summary>
    public sealed class ERM : ERX {
        private readonly bool _matchBeginning;
        private readonly EFC _regex;

        /// <summary>
        /// Constructs a new comparison expression.
        /// </summary>
        /// <param name="leftExpr">Left expression.</param>
        /// 
        /// <param name="rightRegexExpr">Right side regular expression.</param>
        public ERM(SqlExpressionNode leftExpr, EFC rightRegexExpr, bool beggining, PredicateOperator oper)
            : base(leftExpr, oper, new EgR(rightRegexExpr)) {
            this._regex = rightRegexExpr;
            this._matchBeginning = beggining;
        }

        /// <summary>
        /// This node never reports itself as evaluable, so nn() in the base class always gives the
        /// shared SqlLiteral.L() value for it.
        /// </summary>
        public override bool np() {
            return false;
        }

        public override bool ns() {
            return true;
        }

        public override void nh() {            
        }

        public override void WG(nSg visitor) {
            visitor.kt((ERQ)this);
        }

        /// <summary>
        /// Gets the regular expression.
        /// </summary>
        /// <returns>Regex</returns>
        public EFC w() {
            return this._regex;
        }

        /// <summary>
        /// returns if the regex is supposed to be run against the entire string or just the beggining of the string
        /// </summary>
        /// <returns></returns>
        public bool Q() {
          return this._matchBeginning;
        }

        /// <summary>
        /// Returns a deep clone of this instance.
        /// </summary>
        /// <returns>A deep copy of this instance.</returns>
        public override object nY() {
            // The regex object is reused, not copied.
            return new ERM(base.Q(), this.w(), this.Q(), this.a());
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct State {
            internal Eva Entry;
        }
    }

    /// <summary>
    /// Evaluates to true if "expression" evaluates to true, otherwise false.
    /// </summary>
    ///
    /// <see cref="ERU"/>
    public sealed class ERC : ERQ {

        private BL.l _holder = new BL.l();

        /// <summary>
        /// Constructs a new unary expression.
        /// </summary>
        /// <param name="expr">Expression.</param>
        public ERC(SqlExpressionNode expr) {
          _holder.A=expr as SqlExpressionNode;
        }

        public override bool ns() {
            return true;
        }

        public override void nh() {
            if (_holder.A is ERQ) {
                ((ERQ)_holder.A).nh();
            }
        }

        /// <summary>
        /// This throws when the node was built with a null or non-SqlExpressionNode expression, because the cast
        /// in the constructor leaves the holder null.
        /// </summary>
        public override bool np() {
            return _holder.A.np();

        }

        public override SqlLiteral nn() {
            object A;
            bool match;
            if (_holder.A.np()) {
                A = _holder.A.nn();
                // Only a boolean result is negated; any other type, or an inner expression that is
                // not evaluable, gives the shared SqlLiteral.L() value.
                if (SqlLiteralKind.F == (A as SqlLiteral).J()) {
                    match = false;
                    try {
                        // The non-strict conversion accepts a boolean in any form it allows; if
                        // the conversion throws, the value counts as false, so the negation gives
                        // TRUE.
                        match = ((SqlLiteral)A).S(false); //try non-strict
                    }
                    catch (Exception) {
                    }
                    if (match) {
                        return new SqlLiteral(SqlLiteralKind.F, "FALSE");
                    }
                    else {
                        return new SqlLiteral(SqlLiteralKind.F, "TRUE");
                    }
                }
            }
            return SqlLiteral.L();
        }

        /// <summary>
        /// The visitor is passed straight to the wrapped expression, so this node itself is never
        /// visited.
        /// </summary>
        public override void WG(nSg visitor) {
            if (_holder.A is ERQ) {
                ((ERQ)_holder.A).WG(visitor);
            }
        }

        /// <summary>
        /// Gets the expression.
        /// </summary>
        /// <returns>Embedded expression</returns>
        public SqlExpressionNode L() {
            return _holder.A;
        }
        /// <summary>
        /// Returns a deep clone of this instance.
        /// </summary>
        /// <returns>A deep copy of this instance.</returns>
        public override object nY() {
            object A = this.L();
            // Only ERQ operands are deep-copied; any other expression is shared with the copy.
            if ((A as SqlExpressionNode) is ERQ) {
                A = (SqlExpressionNode)((ERQ)(SqlExpressionNode)A).nY();
            }
            return new ERC((SqlExpressionNode)A);
        }

        internal sealed class Node
        {
            internal nLX[] Items;
            internal nYd Context;
            internal Node()
            {
            }
        }

    }

    /// <summary>
    /// Table name placeholder expression
    /// </summary>
    ///
    /// <seealso cref="ERj"/>
    /// <seealso cref="ERu"/>
    public sealed class ERi : ERj, ISqlVisitable {
        
        private FRg.akn _access = new FRg.akn();

        /// <summary>
        /// With no name, nb() reports false, which marks this placeholder as unnamed.
        /// </summary>
        public ERi(EgM tableAccessExpr) : base(null, null) {
            this._access.G = tableAccessExpr as EgM;
        }

        public ERi(string name, EgM tableAccessExpr) : base(name, name) {
            this._access.G = tableAccessExpr;
        }

        public override SqlExpressionNode nj() {
            return this._access.G;
        }

        public override object nY() {
            ISqlVisitable tp = new ERi(P(), this._access.G);
            ((ERi)tp).WF(this);
            // WF copies the base state from the source; the access expression is already shared
            // through the constructor.
            return ((ISqlVisitable)tp) as ERi;
        }

        public override bool Equals(string o) {
            return false;
        }

        public override bool np() {
            return (null != this._access.G);
        }

        public override SqlLiteral nn() {
            if (null != this._access.G) {
                return (SqlLiteral)(this._access.G.nn());
            }
            else  {
                return SqlLiteral.L();
            }
        }

        public override bool nb() {
            if (null != P()) {
                return true;
            }
            return false;
        }
    }

}

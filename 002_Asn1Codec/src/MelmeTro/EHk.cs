/*
 * Parses an infix expression string into a tree of Expr nodes using an operator-precedence
 * (shunting-yard style) parse, then evaluates that tree to a string. Query reads tokens from EHg,
 * wraps kind-2 tokens in VarExpr and kind-3 tokens in EHE, and holds operator codes in opStack
 * until a later operator or the end of input releases them. OpStackProcessCompute combines
 * operands into EHR nodes for unary operators and EHF nodes for binary ones. The outermost
 * operator applied is stored in m_nPrecedence, and after Eval, GetResult uses it to print
 * relational and logical results as "true" or "false". The constructor flags given to Query reach
 * every node it builds.
 */
namespace MelmeTro
{
    using System;

    /// <summary>
    /// Parses and evaluates expressions.
    /// </summary>
    internal abstract class Expr
    {
        #region Constants
        /// <summary>
        /// Compared by reference in GetResult, so only this exact string instance returned from
        /// Eval signals failure; an equal string built at run time does not.
        /// </summary>
        public const string ERROR_RESULT = "#Error!";
        // Parse control
        public const int CF_NONE = 1;
        public const int CF_DATETIMEEXP = 2;
        // tokens
        public const int TK_LPAR = 1;
        public const int TK_RPAR = 2;
        /// <summary>
        /// Operator codes are grouped in tens: each PREC_ value is the base of a level and its
        /// operators take the codes just above it, so code / 10 gives the level (AOP_DIV 32 / 10 =
        /// 3, level PREC_MUL 30). Lower levels bind tighter, and TK_LPAR and TK_RPAR sit below
        /// PREC_UNARY so Query can tell them apart from operators.
        /// </summary>
        public const int PREC_UNARY = 10;
        public const int AOP_NEG = 11;
        public const int AOP_LOGICAL_NOT = 12;
        public const int AOP_BITWISE_NOT = 13;
        public const int PREC_EXP = 20;
        public const int AOP_EXP = 21;
        public const int PREC_MUL = 30;
        public const int AOP_MUL = 31;
        public const int AOP_DIV = 32;
        public const int AOP_MOD = 33;
        public const int AOP_INTDIV = 34;
        public const int PREC_ADD = 40;
        public const int AOP_ADD = 41;
        public const int AOP_SUB = 42;
        public const int PREC_REL = 50;
        public const int ROP_LT = 51;
        public const int ROP_LTE = 52;
        public const int ROP_GTE = 53;
        public const int ROP_GT = 54;
        public const int PREC_EQ = 60;
        public const int ROP_EQ = 61;
        public const int ROP_NEQ = 62;
        public const int ROP_REGEXP = 63;
        public const int ROP_REGEXP_SKIP = 64;
        public const int PREC_BIT_AND = 70;
        public const int BOP_BIT_AND = 71;
        public const int PREC_BIT_XOR = 80;
        public const int BOP_BIT_XOR = 81;
        public const int PREC_BIT_OR = 90;
        public const int BOP_BIT_OR = 91;
        public const int PREC_LOG_AND = 100;
        public const int LOP_LOG_AND = 101;
        public const int PREC_LOG_OR = 110;
        public const int LOP_LOG_OR = 111;
        public const int PREC_END = 120;
        public const int LEV_0 = 0;
        public const int LEV_1 = 1;
        /// <summary>
        /// Bottom marker of the operator stack.
        /// </summary>
        public const int LEV_MAX = 100000;
        #endregion

        #region Fields
        internal string m_sExpr;
        /// <summary>
        /// Set by Query to the last operator applied while closing a parenthesis or at the end of
        /// input, which is the outermost one; it stays -1 for an expression without operators.
        /// </summary>
        internal int m_nPrecedence = -1;
        /// <summary>
        /// Parse control flags given to Query; every node built by one Query call receives the same
        /// value.
        /// </summary>
        protected internal int m_nConstructorFlags = 0;
        #endregion

        #region Abstract methods
        /// <summary>
        /// Position reported in evaluation errors; VarExpr returns the tokenizer position it was
        /// built with.
        /// </summary>
        public abstract int GetStartIndex();
        protected internal abstract object Eval(string[] values);
        #endregion

        #region Constructors
        protected internal Expr(int nConstructorFlags)
        {
            m_nConstructorFlags = nConstructorFlags;
        }
        #endregion

        #region Static methods

        /// <summary>
        /// Builds an expression object.
        /// <example>
        /// <code>
        ///		Expr mulexp = Expr.Query("5*4");
        ///		string v = mulexp.GetResult(null);
        /// </code>
        /// </example>
        /// </summary>
        /// <param name="exp">an expression to construct.</param>
        /// <exception cref="ExpressionEvaluationException">ExpressionEvaluationException is thrown if an
        /// exception occurs while constructing the expression.</exception>
        public static Expr Query(string exp)
        {
            Expr result = Query(exp, 0);
            return result;
        }

        /// <summary>
        /// Builds an expression object.
        /// <example>
        /// <code>
        ///		Expr mulexp = Expr.Query("5*4", 0);
        ///		string v = mulexp.GetResult(null);
        /// </code>
        /// </example>
        /// </summary>
        /// <param name="exp">an expression to construct.</param>
        /// <param name="nConstructorFlags">the parse control flags.</param>
        /// <exception cref="ExpressionEvaluationException">throws if an
        /// exception occurs while constructing the expression.</exception>
        public static Expr Query(string exp, int nConstructorFlags)
        {
            // When StringTools.jd accepts exp, nothing is parsed and null is returned, so callers
            // must handle a null result before calling GetResult.
            if (StringTools.jd(exp))
            {
                return null;
            }
            // Last operator applied by the parenthesis loop or the end-of-input loop; it becomes
            // m_nPrecedence of the result.
            int nTopOp = -1;
            nT valStack = new nT();
            nT opStack = new nT();
            // LEV_MAX goes in first: it is never below an operator's nLimit, and the end-of-input
            // loop stops when it reaches it.
            opStack.y(LEV_MAX);
            EHg tokenizer = new EHg(exp, nConstructorFlags);
            // Starting nOp at LEV_MAX, which is not below PREC_UNARY, makes a leading "-" read as
            // AOP_NEG in GetToken.
            int nOp = LEV_MAX;
            // -1 before the first token; after that, the tokenizer kind of the previous token,
            // which GetToken uses to tell subtraction from negation.
            int nPrevTokenKind = -1;
            int nTop;
            try
            {
                string sToken;
                while (!StringTools.jd(sToken = tokenizer.J()))
                {
                    switch (tokenizer.C())
                    {
                        // Kind 2 tokens become VarExpr leaves and kind 3 tokens become EHE leaves,
                        // each built with the value of tokenizer.P(), which VarExpr keeps as its
                        // start index.
                        case 2:
                            valStack.y(new VarExpr(tokenizer.P(), sToken, nConstructorFlags));
                            break;
                        case 3:
                            valStack.y(new EHE(tokenizer.P(), sToken, nConstructorFlags));
                            break;
                        case 1:
                            // Kind 1 tokens are operators or parentheses; the previous kind and
                            // the nOp left by the last operator token decide what "-" means.
                            nOp = GetToken(sToken, nPrevTokenKind, nOp);
                            if (nOp > PREC_UNARY)
                            {
                                // Integer division rounds the code down to its level, and one
                                // level is added. AOP_MUL 31 gives (3 + 1) * 10 = 40, so pending
                                // codes 11 to 39 (unary, ** and multiplicative) are applied first,
                                // which makes * left-associative. AOP_ADD 41 gives 50 and also
                                // releases pending additions and subtractions.
                                int nLimit = (nOp / PREC_UNARY + 1) * PREC_UNARY;
                                // The unary operators (limit 20) get limit 10 so nothing is popped
                                // before them; ** pops a pending ** and is left-associative.
                                if (nLimit == PREC_EXP)
                                {
                                    nLimit = PREC_UNARY;
                                }
                                while ((nTop = getTokenVal(opStack)) < nLimit && nTop > PREC_UNARY)
                                {
                                    OpStackProcessCompute(valStack, nTop, nConstructorFlags);
                                }
                                // nTop goes back before nOp so that operators of lower precedence
                                // and the LEV_MAX marker stay beneath nOp.
                                opStack.y(nTop);
                                opStack.y(nOp);
                            }
                            else if (nOp == TK_LPAR)
                            {
                                opStack.y(nOp);
                            }
                            else if (nOp == TK_RPAR)
                            {
                                // Applies each operator above PREC_UNARY until a smaller value
                                // ends the loop; for balanced input that value is the matching
                                // TK_LPAR. Unlike in the operator branch, that value is not given
                                // back to opStack.
                                while ((nTop = getTokenVal(opStack)) > PREC_UNARY)
                                {
                                    nTopOp = nTop;
                                    OpStackProcessCompute(valStack, nTop, nConstructorFlags);
                                }
                            }
                            break;
                        default:
                            // Token kinds other than 1, 2 and 3 stop parsing.
                            throw new ExpressionEvaluationException(tokenizer.P(), "Unknown token: " + sToken + ".");
                    }
                    // Recorded after the switch so the next GetToken call sees this token's kind.
                    nPrevTokenKind = tokenizer.C();
                }
                // Releases the remaining operators once input runs out; the last one applied is
                // the outermost. For "1+2<3", the + was already applied when < arrived (limit 60),
                // so nTopOp ends as ROP_LT.
                while ((nOp = getTokenVal(opStack)) < LEV_MAX)
                {
                    nTopOp = nOp;
                    OpStackProcessCompute(valStack, nOp, nConstructorFlags);
                }
            }
            catch (ExpressionEvaluationException ee)
            {
                // Helpers such as GetToken and OpStackProcessCompute throw with -1 as the index
                // argument. When ee.y() reports -1, ee.P is given the tokenizer position, and the
                // same exception object is then rethrown.
                if (ee.y() == -1)
                {
                    ee.P(tokenizer.P());
                }
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is wrapped, so callers of Query see only
                // ExpressionEvaluationException, built from the tokenizer position and
                // StringTools.FK(ex).
                throw new ExpressionEvaluationException(tokenizer.P(), StringTools.FK(ex));
            }
            // This check is outside the try, so its -1 index is not replaced by a tokenizer
            // position.
            if (valStack.x() != 1)
            {
                throw new ExpressionEvaluationException(-1, "Invalid expression");
            }
            Expr result = (Expr)valStack.C();
            result.m_nPrecedence = nTopOp;
            return result;
        }

        /// <summary>
        /// Evaluates the specifed array of strings.
        /// </summary>
        /// <param name="vals">an array of strings to be used to populate
        /// possible variables in this expression object.</param>
        public string GetResult(string[] vals)
        {
            // The type of the object Eval returns decides which branch below produces the text.
            object objResult = Eval(vals);

			// Matches only the ERROR_RESULT instance itself and reports the failing node's start
			// index.
			if (ReferenceEquals(objResult, ERROR_RESULT))
            {
                    throw new ExpressionEvaluationException(GetStartIndex(), "Unable to evaluate the expr. Index: " + this.GetStartIndex() + ".");
            }

            // With CF_NONE set, a non-numeric result is returned as its ToString text. Without it,
            // for example through Query(exp), which passes flags 0, a non-numeric result falls
            // through: GetDoubleValue turns it into NaN, which StringTools.jK then formats.
            if (IsValidDouble() && !IsNumericType(objResult))
            {
                return objResult.ToString();
            }
            else
            {
                var fValue = GetDoubleValue(objResult);

                // A numeric result whose outermost operator is relational, equality, regex,
                // logical and/or, or logical not becomes "true" when above 0 and "false"
                // otherwise. With ROP_LT outermost, 1 prints "true" and 0 prints "false", while
                // "5*4" (AOP_MUL outermost) and operator-free expressions (-1) go through
                // StringTools.jK.
                if (IsNumericType(objResult) && 
                (m_nPrecedence == ROP_LT ||
                m_nPrecedence == ROP_LTE ||
                m_nPrecedence == ROP_GTE ||
                m_nPrecedence == ROP_GT ||
                m_nPrecedence == ROP_EQ ||
                m_nPrecedence == ROP_NEQ ||
                m_nPrecedence == LOP_LOG_AND ||
                m_nPrecedence == LOP_LOG_OR || 
                m_nPrecedence == AOP_LOGICAL_NOT ||
                m_nPrecedence == ROP_REGEXP ||
                m_nPrecedence == ROP_REGEXP_SKIP))
                {
                    return fValue > 0 ? "true" : "false";
                }
                else
                {
                    return StringTools.jK(fValue);
                }
            }
        }

        /// <summary>
        /// Determines if the constructor flags allow non-numeric results.
        /// </summary>
        /// <returns>A boolean indication if non-numeric results are allowed.</returns>
        protected internal bool IsValidDouble()
        {
            // Only bit CF_NONE (value 1) is tested, so flags 3 allow text results and flags 2
            // (CF_DATETIMEEXP alone) do not.
            bool bResult = (m_nConstructorFlags & CF_NONE) == CF_NONE;
            return bResult;
        }
		#endregion

        #region Class helpers
        private static int getTokenVal(nT obj)
        {
            // Every value Query passes to opStack.y is an int code, so the cast holds for opStack.
            var result = (int)obj.C();
            return result;
        }

        // Maps an operator string to its token kind
        private static int GetToken(string op, int nPrevTokenKind, int nPrevOp)
        {
            // Matching uses string.Equals, so it is exact and case-sensitive; unmatched text
            // throws with index -1, which Query replaces with the tokenizer position.
            int nTokenKind;
            if (op.Equals("("))
            {
                nTokenKind = TK_LPAR;
            }
            else if (op.Equals(")"))
            {
                nTokenKind = TK_RPAR;
            }
            // This handles order of precendence issues
            else if (op.Equals("-"))
            {
                // Gives subtraction after a kind 2 token ("5-3"), or after ")" or another code
                // below PREC_UNARY, unless the previous token was that "(" itself. Otherwise it
                // gives negation: "-3" at the start (nPrevOp LEV_MAX), "(-3" (previous token "(")
                // and "2*-3" (nPrevOp 31) all yield AOP_NEG.
                nTokenKind = (nPrevTokenKind == 2 || (nPrevOp < PREC_UNARY && (nPrevOp != TK_LPAR || nPrevTokenKind != 1))) ? AOP_SUB : AOP_NEG;
            }
            else if (op.Equals("!"))
            {
                nTokenKind = AOP_LOGICAL_NOT;
            }
            else if (op.Equals("~"))
            {
                nTokenKind = AOP_BITWISE_NOT;
            }
            else if (op.Equals("**"))
            {
                nTokenKind = AOP_EXP;
            }
            else if (op.Equals("*"))
            {
                nTokenKind = AOP_MUL;
            }
            else if (op.Equals("/"))
            {
                nTokenKind = AOP_DIV;
            }
            else if (op.Equals("%"))
            {
                nTokenKind = AOP_MOD;
            }
            else if (op.Equals("\\"))
            {
                nTokenKind = AOP_INTDIV;
            }
            else if (op.Equals("+"))
            {
                nTokenKind = AOP_ADD;
            }
            else if (op.Equals("<"))
            {
                nTokenKind = ROP_LT;
            }
            else if (op.Equals("<="))
            {
                nTokenKind = ROP_LTE;
            }
            else if (op.Equals(">="))
            {
                nTokenKind = ROP_GTE;
            }
            else if (op.Equals(">"))
            {
                nTokenKind = ROP_GT;
            }
            else if (op.Equals("=="))
            {
                nTokenKind = ROP_EQ;
            }
            else if (op.Equals("!="))
            {
                nTokenKind = ROP_NEQ;
            }
            else if (op.Equals("=~"))
            {
                nTokenKind = ROP_REGEXP;
            }
            else if (op.Equals("=#"))
            {
                nTokenKind = ROP_REGEXP_SKIP;
            }
            else if (op.Equals("&"))
            {
                nTokenKind = BOP_BIT_AND;
            }
            else if (op.Equals("^"))
            {
                nTokenKind = BOP_BIT_XOR;
            }
            else if (op.Equals("|"))
            {
                nTokenKind = BOP_BIT_OR;
            }
            else if (op.Equals("&&"))
            {
                nTokenKind = LOP_LOG_AND;
            }
            else if (op.Equals("||"))
            {
                nTokenKind = LOP_LOG_OR;
            }
            else
            {
                throw new ExpressionEvaluationException(-1, "Cannot parse operator: " + op + ".");
            }
            return nTokenKind;
        }
        // ToString helper
        private static string Stringr(int nPrecedence)
        {
            // Used for "Missing operands" messages; any code without a symbol, LEV_MAX included,
            // reaches the default and throws instead.
            switch (nPrecedence)
            {
                case TK_LPAR:
                    return "(";
                case TK_RPAR:
                    return ")";
                case AOP_NEG:
                    return "-";
                case AOP_LOGICAL_NOT:
                    return "!";
                case AOP_BITWISE_NOT:
                    return "~";
                case AOP_EXP:
                    return "**";
                case AOP_MUL:
                    return "*";
                case AOP_DIV:
                    return "/";
                case AOP_MOD:
                    return "%";
                case AOP_INTDIV:
                    return "\\";
                case AOP_ADD:
                    return "+";
                case AOP_SUB:
                    return "-";
                case ROP_LT:
                    return "<";
                case ROP_LTE:
                    return "<=";
                case ROP_GTE:
                    return ">=";
                case ROP_GT:
                    return ">";
                case ROP_EQ:
                    return "==";
                case ROP_NEQ:
                    return "!=";
                case ROP_REGEXP:
                    return "=~";
                case ROP_REGEXP_SKIP:
                    return "=#";
                case BOP_BIT_AND:
                    return "&";
                case BOP_BIT_XOR:
                    return "^";
                case BOP_BIT_OR:
                    return "|";
                case LOP_LOG_AND:
                    return "&&";
                case LOP_LOG_OR:
                    return "||";
                default:
                    throw new ExpressionEvaluationException(-1, "Unknown operator index.");
            }
        }

        /// <summary>
        /// Query passes valStack as opStack here; the node built from the waiting operands is
        /// handed back to the same store so later operators use it as an operand.
        /// </summary>
        private static void OpStackProcessCompute(nT opStack, int op, int nCF)
        {
            // A missing operand throws with index -1, and Query then supplies the tokenizer
            // position.
            if (opStack.x() < 1)
            {
                throw new ExpressionEvaluationException(-1, "Missing operands for " + Stringr(op) + ".");
            }
            Expr rhs = (Expr)opStack.C();
            // The three unary codes take a single operand and build EHR; every other code takes
            // two operands.
            if (op == AOP_NEG || op == AOP_LOGICAL_NOT || op == AOP_BITWISE_NOT)
            {
                opStack.y(new EHR(op, rhs, nCF));
            }
            else
            {
                if (opStack.x() < 1)
                {
                    throw new ExpressionEvaluationException(-1, "Missing operands for " + Stringr(op) + ".");
                }
                // The operand taken first is named rhs and the second lhs, and EHF receives them
                // in the order (op, rhs, lhs).
                Expr lhs = (Expr)opStack.C();
                opStack.y(new EHF(op, rhs, lhs, nCF));
            }
        }

        protected internal static bool IsNumericType(object vRawExpr)
        {
            // Only boxed double and int count as numeric here; long, float or decimal values do
            // not.
            bool bResult = vRawExpr is double || vRawExpr is int;
            return bResult;
        }

        /// <summary>
        /// Converts a boxed double or int to double; anything else, null included, gives NaN.
        /// </summary>
        protected internal static double GetDoubleValue(object vRawExpr)
        {
            double nValue;
            if (vRawExpr is double)
            {
                nValue = (double)vRawExpr;
            }
            else if (vRawExpr is int)
            {
                nValue = (int)vRawExpr;
            }
            else
            {
                nValue = double.NaN;
            }
            return nValue;
        }


        // prints result
        private static void Pp(string sExpr, string sExpect)
        {
            // Checks an expression with flags 0, so non-numeric results are not passed through as
            // text.
            ppi(sExpr, sExpect, 0);
        }

        // prints result
        private static void ppi(string sExpr, string sExpect, int nCF)
        {
            string result;
            try
            {
                // Compares the printed result to sExpect by plain string equality; only
                // ExpressionEvaluationException is caught and written to the console.
                result = Query(sExpr, nCF).GetResult(null);
				if (result == sExpect)
				{
					MelmeTro.FeedOps.Range.L<string>("Passed...", 175, '·');
				}
				else
				{
					MelmeTro.FeedOps.Range.L<string>("Failed:[calc:" + sExpr + ", expected:" + sExpect + ", result:" + result + "]...", 131, '\u009B');
				}
            }
            catch (ExpressionEvaluationException ee)
            {
                System.Console.WriteLine("Failed:" + StringTools.FK(ee));
            }
        }

        #endregion
    }

    /// <summary>
    /// Internal class used by Expr class as variable container.
    /// </summary>
    internal sealed class VarExpr : Expr
    {
        #region Fields
        /// <summary>
        /// Tokenizer position from Query, returned by GetStartIndex and used in the conversion
        /// error below.
        /// </summary>
        internal int m_nSeekIndex;
        #endregion

        #region Constructors
        public VarExpr(int nIndex, string expr, int cF)
            : base(cF)
        {
            m_nSeekIndex = nIndex;
            m_sExpr = expr;
        }
        #endregion

        #region Members
        /// <summary>
        /// Placeholder tokens take their text from values by 1-based number, and any other token
        /// converts its own text; both paths pass 0d as the second argument to StringTools.FY.
        /// </summary>
        protected internal override object Eval(string[] values)
        {
            try
            {
                string sValue;
                
                // If this is "variable" - like "@p1" - pull out number, look up in values
                if (Fwa.K<string, string>(this.m_sExpr, "@p", 'a', 34))
                {
                    string getValue = Ek.n(this.m_sExpr, 2);
                    // Subtracting 1 makes the numbering 1-based: 1 selects values[0] and 3 selects
                    // values[2], while 0 or -1 gives a negative valuePos that skips the lookup.
                    int valuePos = StringTools.FK(getValue, -1) - 1;

                    // A null or empty array or a negative valuePos falls through to the throw
                    // below. A valuePos past the end raises IndexOutOfRangeException, which the
                    // empty catch swallows, ending in the same throw.
                    if (values != null && values.Length > 0 && valuePos > -1)
                    {
                        sValue = values[valuePos];
						return StringTools.FY(sValue, 0d);
                    }
                }
                else
                {
					return StringTools.FY(this.m_sExpr, 0d);
                }
            }
            catch (Exception)
            {
            }
            // Reached by every path that does not return a value, carrying the token's own
            // position.
            throw new ExpressionEvaluationException(this.m_nSeekIndex, "Unable to convert the value [" + this.m_sExpr + "] to a double.");
        }

        public override int GetStartIndex()
        {
            return this.m_nSeekIndex;
        }
        #endregion

        internal sealed class ByteArrays
        {
            internal byte[] m_abFirst;
            internal byte[] m_abSecond;
            internal byte[] m_abThird;

            internal ByteArrays()
            {
            }
        }
    }
}

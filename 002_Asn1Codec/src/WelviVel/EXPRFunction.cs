/*
 * Evaluates arithmetic in two forms. With three arguments, the first is an operator mapped to a
 * NodeType, and the other two are wrapped as string or Null literals that a BuiltinSortedTree
 * combines; a Null result becomes null. Otherwise a string first argument is parsed and evaluated
 * as a whole expression, and syntax errors are rethrown with a caret under the failing position.
 * Any other first argument is returned as is.
 */
using System;
using System.IO;
using System.Xml.XPath;
using EvdeFen;
using System.Runtime.CompilerServices;
using System.ComponentModel.Design;

namespace WelviVel
{
    public class EXPRFunction: NativeFunction
    {
        public EXPRFunction() : base("EXPR", -99, 1, 3)
        { }

        /// <summary>
        /// Returns the node type for the specified operator.
        /// </summary>
        public static NodeType ConvertToNodeType(String op)
        {
            // Comparison is exact, so only these six spellings map. "*" gives OpMultiply, while
            // "&&" or "" reaches the exception, which carries the operator text.
            if (op.Equals("||"))
            {
                return NodeType.OpOrElse;
            }
            else if (op.Equals("+"))
            {
                return NodeType.OpAdd;
            }
            else if (op.Equals("-"))
            {
                return NodeType.OpSubtract;
            }
            else if (op.Equals("*"))
            {
                return NodeType.OpMultiply;
            }
            else if (op.Equals("/"))
            {
                return NodeType.OpDivide;
            }
            else if (op.Equals("%"))
            {
                return NodeType.OpModulo;
            }
            throw FunctionResources.Create("Function", FunctionResources.Get(FunctionResources.InvalidExpressionSyntax, op));
        }

        public override bool IgnoreNullArg()
        {
            return true;
        }

        public override Object Evaluate(object[] args)
        {
            Validate(args);

            if (args.Length == 3)
            {  // EXPR( [string operation], [expression 1], [expression 2])

                // A null operator becomes "", which ConvertToNodeType rejects with the syntax
                // exception.
                string op = args[0] == null ? "" : args[0] + "";
                NodeType type = ConvertToNodeType(op as string);
                Literal expre1;
                // Operands become text, so a number 3 arrives as "3"; null stays a distinct Null
                // literal rather than an empty string.
                if (args[1] == null)
                    expre1 = new Literal(ArgumentType.Null, (string)null);
                else
                    expre1 = new Literal(ArgumentType.String, args[1] + "");

                Literal expre2;
                if (args[2] == null)
                    expre2 = new Literal(ArgumentType.Null, (string)null);
                else
                    expre2 = new Literal(ArgumentType.String, args[2] + "");

                BuiltinSortedTree tree = new BuiltinSortedTree(type, new ColumnNode(expre1), new ColumnNode(expre2));
                var node = tree.Evaluate();
                // The cast assumes the evaluated node is a Literal; a Null-typed one maps back to
                // a plain null.
                if (((Literal)node).GetLiteralType() == ArgumentType.Null)
                {
                    return null;
                }
                else
                {
                    return ((Literal)node).GetValue();
                }
            }
            else if (args[0] is string)
            {  // EXPR( [string representing entire expression]);
                string expression = (string)args[0];
                if (Utilities.IsNullOrEmpty(expression))
                {
                    return expression;
                }
                else
                {
                    try
                    {
                        return AdvancedFunctionResolver.ResolveExpression(expression as string).Evaluate(null);
                    }
                    catch (ExpressionException e)
                    {
                        string str = "";
                        // Position is 1-based: position 5 gives four spaces, which puts ^ under
                        // the fifth character, and position 0 or below leaves the detail empty.
                        if (e.GetPosition() > 0)
                        {
                            str = str + Utilities.NewLine + expression + Utilities.NewLine;
                            for (int i = 0; i < e.GetPosition() - 1; i++)
                            {
                                str = str + " ";
                            }
                            str = str + "^";
                        }
                        throw FunctionResources.Create("Function", FunctionResources.Get(FunctionResources.InvalidExpressionSyntax, str));
                    }
                }
            }
            else
            {
                // Reached by a null or non-string first argument, which is returned unchanged, so
                // EXPR(5) yields 5.
                return args[0];
            }
        }
    }
}

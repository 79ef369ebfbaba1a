/*
 * Implements EXPR. It parses the first argument as an Expression2, caches the parsed form by its
 * exact text, and evaluates it with the remaining arguments as inputs. Parse and evaluation errors
 * are rethrown as NamedException tagged EXPR.
 */
using System;
using System.Collections.Generic;
namespace SqlFunctions
{
	internal class ExpressionFunction : FunctionBase, RssFormatterBase
	{
		public string Info()
		{
			string text = "<mirorel:info title='EXPR ( expression )' desc='Evaluates the expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='expression' desc='The expression. Operators allowed are +, -, *, /, ==, !=, >, <, >=, and <=.' required='true' /><output desc='The value of the expression.' xs:type='string'/></mirorel:info>";
			return text;
		}
		public override string Evaluate(string[] args)
		{
			bool flag = args.Length >= 1;
			if (!flag)
			{
				throw ErrorMessages2.CreateException("EXPR", "You must set one parameter.", new object[0]);
			}
			string expr = args[0];
			Expression2 expression = null;
			flag = this.expressionCache.ContainsKey(expr);
			if (flag)
			{
				expression = this.expressionCache[expr];
			}
			else
			{
				try
				{
					expression = Expression2.Parse(expr);
					// The expression is cached only after a successful parse, so text that fails
					// to parse is parsed again on every call.
					this.expressionCache[expr] = expression;
				}
				catch (Exception ex)
				{
					throw new NamedException("EXPR", Utilities.GetMessage(ex));
				}
			}
			// Drops the expression text and keeps the rest of the arguments in order; for args
			// ["a+b", "1", "2"] the expression receives ["1", "2"].
			string[] array = new string[args.Length - 1];
			Array.Copy(args, 1, array, 0, args.Length - 1);
			string result;
			try
			{
				result = expression.EvaluateToString(array);
			}
			catch (ExpressionException ex2)
			{
				throw new NamedException("EXPR", Utilities.GetMessage(ex2));
			}
			return result;
		}
		/// <summary>
		/// Lives as long as the instance and never removes entries.
		/// </summary>
		private Dictionary<string, Expression2> expressionCache = new Dictionary<string, Expression2>();
	}
}

/*
 * Evaluates an expression string against optional variable values. Each distinct expression text
 * is parsed once and the parsed Expression is reused from a per-instance cache. Parse and
 * evaluation errors are rethrown as MIRORELException tagged EXPR, carrying the underlying message.
 */
using System;
using System.Data.Common;

using MelmeTro;
using Asn1Codec;

namespace MelmeTro.Formatters {
  public class expr2 : function, MIRORELFormatter {
	  /// <summary>
	  /// Keyed by the exact expression text, so "a+b" and "a + b" are parsed and stored separately.
	  /// </summary>
	  private TypedHashtable<string, Expression> cachedExprs = new TypedHashtable<string, Expression>();
	  
    public string Info() {
        string info = "<mirorel:info title='EXPR ( expression )' desc='Evaluates the expression.'>"+
          "<ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string />" +
          "<input name='expression' desc='The expression. Operators allowed are +, -, *, /, ==, !=, >, <, >=, and <=.' required='true' />" +
          "<output desc='The value of the expression.' xs:type='string'/>" +
          "</mirorel:info>";
      return info;
    }

    public override string Format(string[] param) {
      if (param.Length < 1)
        throw MessageFactory.CreateException("EXPR", "You must set one parameter.");
      
      string expr = param[0];
      Expression exprObj = null;
      if (cachedExprs.Contains(expr)) {
        exprObj = cachedExprs.Get2(expr);
      } else {
        try {
          exprObj = Expression.Parse(param[0]);
          // Only successful parses are stored, so an expression that fails to parse is parsed
          // again on every call.
          cachedExprs.Put(expr, exprObj);
        } catch (Exception e) {
          throw new MIRORELException("EXPR", StringUtil.GetMessage(e));
        }
      }

      // Arguments after the first become the variables: ["a*b", "2", "3"] gives ["2", "3"], and a
      // single argument gives an empty array.
      string[] variables = new string[param.Length-1];
			Array.Copy(param, 1, variables, 0, param.Length-1);
			try {
				return exprObj.Evaluate(variables);
			} catch (SqlFunctions.ExpressionException e) {
				throw new MIRORELException("EXPR", StringUtil.GetMessage(e));
			}
    }
  }
}

/*
 * Leaf node for an operand token. @pN text reads the Nth entry of the parameters array, counting
 * from 1, and any other text is parsed as a double. Every failure path ends in an
 * ExpressionException that carries the token position.
 */
using System;
using System.Data.OleDb;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using System.Resources;

namespace SqlFunctions {
  internal sealed class ParameterExpression : Expression2 {
    private string text;
    internal int Position;
    public ParameterExpression(int position, string text, int flags) : 
      base(flags) {
      this.Position = position;
      this.text = text;
    }
    protected internal override object Evaluate(string[] parameters) {
      try {
        if ((text.StartsWith("@p"))) {
          string number = StringUtil.u(text, 2);
          // @p1 maps to index 0. An index past the end of the array throws, is caught, and falls
          // through to the ExpressionException below.
          int index = Utilities.ParseInt(number, -1) - 1;
          // A null or empty parameters array also falls through to the exception.
          if ((parameters != null && parameters.Length > 0 && index > -1)) {
            return Utilities.ParseDouble(parameters[index], 0d);
          }
        }
        else {
          return Utilities.ParseDouble(text, 0d);
        }
      }
      catch (System.Exception) {
      }
      throw new ExpressionException(Position,  "Unable to convert the value [" +  text +  "] to a double.");
    }
    public override int GetPosition() {
      return Position;
    }
  }
}

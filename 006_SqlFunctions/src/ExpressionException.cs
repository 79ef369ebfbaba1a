/*
 * Exception for parse and evaluation errors that carries a character position. -1 means unknown,
 * and ParseWithFlags replaces it with the tokenizer's position.
 */
using System;
using System.Data.OleDb;
using System.Security.Cryptography;
using System.Resources;

namespace SqlFunctions {
  internal class ExpressionException : System.Exception {
    private int position;
    public ExpressionException(int position, string message)
      : base(message) {
      this.position = position;
    }
    public int GetErrorPosition() {
      return position;
    }
    public void SetPosition(int value) {
      position = value;
    }
  }
}

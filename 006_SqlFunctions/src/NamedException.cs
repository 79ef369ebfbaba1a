/*
 * Exception that carries a category and a combined full message. The two-argument and
 * inner-exception constructors build the full message from the category, " -- " and the message,
 * with a null category treated as empty. The third constructor stores the full message as given.
 */
using System;
using System.Data.OleDb;
using System.Security.Cryptography;
using System.Resources;

namespace SqlFunctions {
  internal class NamedException : System.Exception {
    private string category;
    private string fullMessage;
    public NamedException(string category, string message)
      : base(message) {
      this.category = category;
      // For example, category LRUCache and message "Invalid key." give "LRUCache -- Invalid key.".
      this.fullMessage = ((category == null) ? "" : category) + " -- " + message;
    }
    public NamedException(string category, string message, System.Exception inner) : base(message, inner) {
      this.category = category;
      this.fullMessage  = ((category == null) ? "" : category) + " -- " + message;
    }
    public NamedException(string category, string message, string fullMessage)
      : base(message) {
      this.category = category;
      this.fullMessage = fullMessage;
    }
    public string GetMessage() {
      return Message;
    }
    public string GetFullMessage() {
      return fullMessage;
    }
    public void SetFullMessage(string value) {
      fullMessage = value;
    }
    public string GetCategory() {
      return category;
    }
  }
}

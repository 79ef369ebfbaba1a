/*
 * Holds seven boolean switches, all true by default, plus a name table of NameKey values keyed by
 * string, a text field and an item array. The parameterless constructor chains to the full one
 * with every switch on. Each instance gets its own new name table.
 */
using System.Data.OleDb;
using System.Security.Cryptography;
using System.Resources;

namespace SqlFunctions {
  internal class EvaluatorOptions {
    private TypedHashtable<string, NameKey> names;
    public EvaluatorOptions()
      : this(true, true, true, true, true, true, true) {
    }
    private string text = "";
    private string[] items = new string[0];
    private bool option1 = true;
    private bool option2 = true;
    private bool option3 = true;
    private bool option4 = true;
    private bool option5 = true;
    private bool option6 = true;
    private bool option7 = true;
    public EvaluatorOptions(bool option1, bool option2, bool option3, bool option4, bool option5, bool option6, bool option7) {
      names = new TypedHashtable<string, NameKey>();
      this.option1 = option1;
      this.option2 = option2;
      this.option3 = option3;
      this.option4 = option4;
      this.option5 = option5;
      this.option6 = option6;
      this.option7 = option7;
    }
  }
}

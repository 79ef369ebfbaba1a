/*
 * Carries the context of a failed filter: filter text, comparison, column, index, value and
 * position. These sit alongside the code and message held by MIRORELException. Both constructors
 * start every field from the same defaults, and plain get/set pairs change them afterwards.
 * CopyFrom moves the whole context from another instance, so a newly built exception can report
 * the same location.
 */
using MelmeTro;

namespace Ciphers
{
   internal class FilterException : MIRORELException
   {
      public const string EqualsOperator = "EQUALS";
      
      private string filter;
      
      private string comparison;
      
      private string column;
      
      private int index;
      
      private string value;
      
      private int position;

      public FilterException(string message) : base("", message)
      {
         this.value = "";
         this.filter = "";
         this.comparison = FilterException.EqualsOperator;
         this.column = "";
         // -1 marks position and index as unset until SetPosition or SetIndex stores a real value.
         this.position = -1;
         this.index = -1;
      }

      /// <summary>
      /// Uses the same defaults as the message-only constructor; only the code differs, passed to
      /// the base instead of an empty one.
      /// </summary>
      public FilterException(string code, string message) : base(code, message)
      {
         this.value = "";
         this.filter = "";
         this.comparison = FilterException.EqualsOperator;
         this.column = "";
         this.position = -1;
         this.index = -1;
      }

      public void SetPosition(int value)
      {
         this.position = value;
      }

      public int GetPosition()
      {
         return this.position;
      }

      public void SetIndex(int value)
      {
         this.index = value;
      }

      public int GetIndex()
      {
         int czf = this.index;
         return czf;
      }

      public void SetValue(string value)
      {
         this.value = value;
      }

      public string GetValue()
      {
         return this.value;
      }

      public void SetFilter(string value)
      {
         this.filter = value;
      }

      public string GetFilter()
      {
         string cze = this.filter;
         return cze;
      }

      public void SetComparison(string value)
      {
         this.comparison = value;
      }

      public string GetComparison()
      {
         string nsmethodOperator = this.comparison;
         return nsmethodOperator;
      }

      public void SetColumn(string value)
      {
         this.column = value;
      }

      public string GetColumn()
      {
         string nsamplesum = this.column;
         return nsamplesum;
      }

      /// <summary>
      /// Copies all six context fields but leaves this instance's code and message alone. arg1 must
      /// be non-null, since its getters are called directly.
      /// </summary>
      public void CopyFrom(FilterException arg1)
      {
         this.position = arg1.GetPosition();
         this.index = arg1.GetIndex();
         this.value = arg1.GetValue();
         this.filter = arg1.GetFilter();
         this.comparison = arg1.GetComparison();
         this.column = arg1.GetColumn();
      }
   }
}

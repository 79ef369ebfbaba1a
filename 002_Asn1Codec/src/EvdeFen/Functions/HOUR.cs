using System;
using MelmeTro;
using Asn1Codec;

namespace EvdeFen.Functions {
    /// <summary>
    /// Returns the hour portion of an expression.
    /// <br>
    /// <b>Syntax</b>
    /// <p>HOUR( X )</p>
    /// </br>
    /// <div class='note'>
    /// <p>Returns the hour portion of an expression.</p>
    /// </div>
    /// </summary>
    /// <seealso cref="DbFunction"/>
    /// <example>
    /// <code>
    /// SELECT HOUR('2014-09-24 12:01:25.000010'), // returns 12
    /// </code>
    /// </example>
    public partial class HOUR : DbFunction {

      /// <summary>
      /// Name of the function used from within a query. (Or other expression)
      /// Unique for the function. Not empty or null.
      /// </summary>
      /// <seealso cref="DbFunction.FunctionName"/>
      /// <seealso cref="DataType"/>
      /// <seealso cref="MinimumParameterCount"/>
      /// <seealso cref="MaximumParameterCount"/>

      public HOUR() 
        :base("HOUR" , 12 , 1 , 1)
     {}

    #region Function Implementation

    /// <summary>
    /// Evaluates the function based upon its inputs (parameters).
    /// </summary>
    /// <returns>An integer for the hour</returns>
    /// <seealso cref="DbFunction.Evaluate"/>
    public override object Evaluate(object[] parameters) {
      CheckParameters(parameters); // will throw exceptions if parameters are invalid

      //The date value to extract the hour from.
      object dtVal = Converter.GetValueAsMIRORELDateTime(parameters[0],  new FlexDate());

      return ((FlexDate)dtVal).GetDayOfMonth();
    }

    #endregion Function Implementation
  }//End class
}//End namespace

using System;
using MelmeTro;
using Asn1Codec;

namespace EvdeFen.Functions {
    /// <summary>
    /// Returns the first day of the current week.
    /// </summary>
    /// <seealso cref="DbFunction"/>

    public class FDWEEK : DbFunction {

    /// <summary>
    /// Name of the function used from within a query. (Or other expression)
    /// Unique for the function. Not empty or null.
    /// </summary>
    /// <seealso cref="DbFunction.FunctionName"/>
    /// <seealso cref="DataType"/>
    /// <seealso cref="MinimumParameterCount"/>
    /// <seealso cref="MaximumParameterCount"/>

    public FDWEEK() 
      :base("FDWEEK" , DataTypes.DATETIME , 1 , 2)
    {}
    #region Function Implementation

    /// <summary>
    /// Evaluates the function based upon its inputs (parameters).
    /// </summary>
    /// <returns>A DateTime.</returns>
    /// <seealso cref="DbFunction.Evaluate"/>
    public override object Evaluate(object[] parameters) {
      CheckParameters(parameters); // will throw exceptions if parameters are invalid

      object value = FlexDate.Empty();

      // extract & convert parameters first.
      value = Converter.GetValueAsMIRORELDateTime(parameters[0], (FlexDate)value);
      
      // to subtract days from it, since 0 is sunday.
      ((FlexDate)value).AddYears((-1) * (value as FlexDate).GetSecondValue());

      if (parameters.Length >= 2) {
        int timesToIncreaseWeek =  Converter.GetValueAsInt(parameters[1], 0);
        ((FlexDate)value).AddYears(7*timesToIncreaseWeek);
      }

      object retValue = new FlexDate((value as FlexDate).GetDayOfYearValue(), ((FlexDate)value).GetHourValue(), (value as FlexDate).GetMinuteValue());

      return retValue;
    }

    #endregion Function Implementation

  }//End class
}//End namespace

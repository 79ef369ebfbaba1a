using MelmeTro;

namespace EvdeFen.Functions {
    /// <summary>
    /// This is the function for the Informix function GETDATE. It returns current date
    /// </summary>
    /// <seealso cref="DbFunction"/>
    /// <example>
    /// <code>
    /// GETDATE()
    /// </code>
    /// <para> Current Date </para>
    /// </example>
    public class GETDATE : DbFunction {
    
    /// <summary>
    /// Name of the function used from within a query. (Or other expression)
    /// Unique for the function. Not empty or null.
    /// </summary>
    /// <seealso cref="DbFunction.FunctionName"/>
    /// <seealso cref="DataType"/>
    /// <seealso cref="MinimumParameterCount"/>
    /// <seealso cref="MaximumParameterCount"/>

      public GETDATE() 
        :base("GETDATE" , DataTypes.DATETIME , 0 , 0)
     {}

    public override object Evaluate(object[] parameters) {

        CheckParameters(parameters); // will throw exceptions if parameters are invalid

        DbFunction dtFunction = new CURRENT_TIMESTAMP();
        object retValue = (dtFunction as CURRENT_TIMESTAMP).Evaluate(parameters);

        return retValue;
    }//End of Evaluate

  }//End class
}//End namespace

using System;
using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// Base class for general SQL function
  /// </summary>
  internal abstract class ValidatedFunctionBase : EvdeFen.Sql.IFunction {
    
    #region Constructor
    
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="name">Function name</param>
    /// <param name="type">Return datatype</param>
    /// <param name="min">Minimum number of arguments</param>
    /// <param name="max">Maximum number of arguments</param>
    public ValidatedFunctionBase(string name, int type, int min, int max) {
      _name = name;
      _type = type;
      _min = min;
      _max = max;
    }
    
    #endregion

    #region IFunction Members

    /// <summary>
    /// Function name
    /// </summary>
    public string GetName() {
      string _name1 = _name; return _name1;
    }
    
    /// <summary>
    /// Return type
    /// </summary>
    public int GetReturnDataType() {
      int _type1 = _type; return _type1;
    }
    
    /// <summary>
    /// Indicates if this is an SQL aggregate function
    /// </summary>
    public virtual bool IsAggregate() {
      bool retVal = false; return retVal;
    }
    
    /// <summary>
    /// Maximum number of arguments
    /// </summary>
    public int GetMaxArgs() {
      int _max1 = _max; return _max1;
    }
    
    /// <summary>
    /// Minimum number of arguments
    /// </summary>
    public int GetMinArgs() {
      int _min1 = _min; return _min1;
    }

    /// <summary>
    /// Indicates if this function is only evaluated at server side
    /// </summary>
    public virtual bool IsEvaluatedOnServer() {
      bool retVal = false; return retVal;
    }
    #endregion

    #region Abstract Methods
    
    /// <summary>
    /// Abstract method should be override in derived class
    /// </summary>
    public abstract object Evaluate(object[] args);

    #endregion

    #region Helper Functions

    /// <summary>
    /// Inspect the function to ensure the right number of arguments are
    /// specified
    /// </summary>
    /// <param name="args">Function arguments</param>
    protected void ValidateArguments(object[] args) {
      // A null argument array is counted as zero arguments.
      int len = args == null ? 0 : args.Length;
      // Fixed-count functions get a specific message; counts above 8 have no check here, so
      // those lengths are never rejected.
      if(_min == _max) {
        if(_min == 0 && len != 0)
          throw ErrorMessages.CreateError("Function", ErrorMessages.Format("No parameters are accepted.", new object[0]), new object[0]);
        if(_min == 1 && len != 1)
          throw ErrorMessages.CreateError("Function", ErrorMessages.Format("You must set one parameter.", new object[0]), new object[0]);
        if(_min == 2 && len != 2)
          throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Two parameters are required.", new object[0]), new object[0]);
        if(_min == 3 && len != 3)
          throw ErrorMessages.CreateError("Function", ErrorMessages.Format("You must set three parameters.", new object[0]), new object[0]);
        if(_min == 4 && len != 4)
          throw ErrorMessages.CreateError("Function", ErrorMessages.Format("You must set four parameters.", new object[0]), new object[0]);
        if(_min == 5 && len != 5)
          throw ErrorMessages.CreateError("Function", ErrorMessages.Format("You must set five parameters.", new object[0]), new object[0]);
        if(_min == 6 && len != 6)
          throw ErrorMessages.CreateError("Function", ErrorMessages.Format("You must set six parameters.", new object[0]), new object[0]);
        if(_min == 7 && len != 7)
          throw ErrorMessages.CreateError("Function", ErrorMessages.Format("You must set seven parameters.", new object[0]), new object[0]);
        if(_min == 8 && len != 8)
          throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Eight parameters are required.", new object[0]), new object[0]);
      }
      else {
        // A negative min or max turns off that side of the range check.
        if(_min > -1 && len < _min)
          throw ErrorMessages.CreateError("Function", ErrorMessages.Format("You must set {0} to {1} parameters.", new Object[]{_min, _max}), new object[0]);
        if(_max > -1 && len > _max)
          throw ErrorMessages.CreateError("Function", ErrorMessages.Format("You must set {0} to {1} parameters.", new Object[]{_min, _max}), new object[0]);
      }
    }
    
    #endregion
    
    #region Member Variable
    
    // Function name
    private readonly string _name;
    // Return datatype
    private readonly int _type;
    // Minimum number of arguments
    private readonly int _min;
    // Maximum number of arguments
    private readonly int _max;

    // Numeric parameter wrapper, used to extract numeric parameters in a type-safe manner
    protected static ValueConverter converter = new ValueConverter();
    #endregion
  }
}

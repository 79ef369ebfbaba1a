using Asn1Codec;

namespace execmodel
{
  /// <summary>
  /// Предствление унарной функции.
  /// </summary>
  public abstract class UnaryFunc : BaseOperand
  {
    #region Объявление полей
    /// <summary>
    /// Подстановочное поле с логическим именем.
    /// </summary>
    internal string FunctionName = null;

    /// <summary>
    /// Операнд функции.
    /// </summary>
    private IOperand operand = null;
    #endregion

    #region Вычисление значения функции
    /// <summary>
    /// Вычисление функции.
    /// </summary>
    /// <param name="arg">Операнд функции.</param>
    /// <returns>Результат вычисления.</returns>
    protected abstract IValue CalcFunction(IValue arg);

    /// <summary>
    /// Final-stage counterpart of CalcFunction; it receives the operand's finalize result.
    /// </summary>
    protected abstract IValue CalcFinalizeFunction(IValue arg);
    #endregion

    #region Конструкторы класса
    /// <summary>
    /// Конструктор класса.
    /// </summary>
    /// <param name="name">Имя элемента.</param>
    /// <param name="parent">Родительский элемент.</param>
    protected UnaryFunc(string name, IOperator parent)
      : base(name, parent)
    {
    }
    #endregion

    #region Реализация интерфейса IOperator
    /// <summary>
    /// Заменить операнд на другой.
    /// </summary>
    /// <param name="oldChild">Операнд, который требуется заменить.</param>
    /// <param name="newChild">Операнд, на который требуется заменить.</param>
    public override void ReplaceChild(IOperand oldChild, IOperand newChild)
    {      
      operand = newChild;
      // Clears the cached child list so that Children() rebuilds it with the new operand instead
      // of returning the old one.
      ExtraOperands = null;
    }

    /// <summary>
    /// Освоить коллекцию дочерних вершин.
    /// </summary>
    /// <returns>Коллекция дочерних вершин.</returns>
    public override TypedList<IOperand> Children()
    {
      // The child list is cached in ExtraOperands. While no operand is set, this returns null, and
      // the list is built on a later call.
      return ExtraOperands ?? (ExtraOperands = operand == null ? ExtraOperands : new TypedList<IOperand>() { operand });
    }

    public override bool IsStaticValue()
    {
      // The function is static exactly when its operand is; the operand must be set before this
      // call.
      return operand.IsStaticValue();
    }

    public override string TargetRecordset()
    {
      return operand.TargetRecordset();
    }
    #endregion

    #region Реализация интерфейса IOperand
    /// <summary>
    /// Подготовить исполнение.
    /// </summary>
    /// <param name="queryCompilationResult">Результат компиляции запроса.</param>
    public override void Prepare(ICompilationResult queryCompilationResult)
    {
      operand.Prepare(queryCompilationResult);
    }

    /// <summary>
    /// Вычисление значения элемента.
    /// </summary>
    /// <param name="source">Исходный набор данных.</param>
    /// <returns>Значение элемента.</returns>
    public override IValue Exec(IRow source)
    {
      return CalcFunction(operand.Exec(source));
    }

    public override IValue Finalize(IRow target)
    {
      // The operand's own finalize result is passed to the final-stage function.
      return CalcFinalizeFunction(operand.Finalize(target));
    }
    #endregion

    internal sealed class UnaryFuncState
    {
      internal bool IsDirty;
      internal bool IsValidated;
      internal bool IsPinned;

      internal UnaryFuncState()
      {
      }
    }
  }
}

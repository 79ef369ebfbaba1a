using System;
using Asn1Codec;

namespace execmodel
{
  /// <summary>
  /// A function of two operands (the left and the right side of a condition or a comparison):
  /// each side is evaluated and the pair is passed to CalcFunction.
  /// </summary>
  public abstract class BinaryFunc : BaseOperand
  {
    private IOperand left = null;

    private IOperand right = null;

    protected abstract IValue CalcFunction(IValue leftArg, IValue rightArg);

    /// <summary>
    /// Final-stage counterpart of CalcFunction; it receives both operands' finalize results.
    /// </summary>
    protected abstract IValue CalcFinalizeFunction(IValue leftArg, IValue rightArg);

    protected BinaryFunc(string name, IOperator parent)
      : base(name, parent)
    {
    }

    public IOperand GetLeft()
    {
      return left;
    }

    public void SetLeft(IOperand operand)
    {
      left = operand;
      ExtraOperands = null;
    }

    public IOperand GetRight()
    {
      return right;
    }

    public void SetRight(IOperand operand)
    {
      right = operand;
      ExtraOperands = null;
    }

    /// <summary>
    /// Replaces the side that is oldChild; the cached child list is rebuilt on the next
    /// Children() call.
    /// </summary>
    public override void ReplaceChild(IOperand oldChild, IOperand newChild)
    {
      if (left == oldChild)
        left = newChild;
      else if (right == oldChild)
        right = newChild;
      ExtraOperands = null;
    }

    public override TypedList<IOperand> Children()
    {
      if (ExtraOperands == null && left != null && right != null)
        ExtraOperands = new TypedList<IOperand>() { left, right };
      return ExtraOperands;
    }

    public override bool IsStaticValue()
    {
      return left.IsStaticValue() && right.IsStaticValue();
    }

    public override void Prepare(ICompilationResult queryCompilationResult)
    {
      left.Prepare(queryCompilationResult);
      right.Prepare(queryCompilationResult);
    }

    public override IValue Exec(IRow source)
    {
      return CalcFunction(left.Exec(source), right.Exec(source));
    }

    public override IValue Finalize(IRow target)
    {
      // Both operands must also implement IOperator, or the casts throw InvalidCastException.
      return CalcFinalizeFunction(((IOperator)left).Finalize(target), ((IOperator)right).Finalize(target));
    }
  }
}

/*
 * Supplies fixed defaults for operands, so each answers the base operator queries without a target
 * of its own.
 */
using System.Security.Cryptography;
using MelmeTro;
using Asn1Codec;

namespace execmodel {
  public abstract partial class BaseOperand : BaseOperator, IOperand, IOperator, IProjectedSqlCollection, IValue {
    internal IOperand Inner;

    /// <summary>
    /// Null means the operand reports no recordset.
    /// </summary>
    public override string TargetRecordset() {
      return null;
    }

    /// <summary>
    /// The largest int is returned in place of a real position, and the rank below does the same.
    /// </summary>
    public override int GetTargetPosition() {
      return int.MaxValue;
    }

    public override int GetTargetRank() {
      return int.MaxValue;
    }

    /// <summary>
    /// The operand is its own sole result dimension.
    /// </summary>
    public override IOperator[] GetResultDimensions() {
      return new IOperator[] { this };
    }

    internal TypedList<IOperand> Operands;
    internal TypedList<IOperand> ExtraOperands;
    internal IValue BoundValue;

    protected BaseOperand(string name, IOperator parent) : base(name, parent) {
    }

    public bool IsPseudoSrc() {
      return false;
    }

    public bool IsServerFunc() {
      return false;
    }
  }
}

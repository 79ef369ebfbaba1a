/*
 * Sign-and-magnitude integer: the magnitude is held by the MirorelMagnitude base and sign_ holds
 * the sign, starting at 1. When the signs differ, Add and Subtract subtract magnitudes and
 * multiply sign_ by the value SubtractMagnitude returns. The Unsigned variants treat their
 * argument as non-negative.
 */
namespace MelmeTro
{
  #region class MirorelSignedInteger
  internal sealed class MirorelSignedInteger : MirorelMagnitude
  {
    internal int sign_ = 1;

    internal MirorelSignedInteger()
    {
    }

    internal MirorelSignedInteger(int value)
      : base(value)
    {
    }

    internal MirorelSignedInteger(MirorelMagnitude value)
      : base(value)
    {
    }

    internal void Add(MirorelSignedInteger value)
    {
      if (sign_ == value.sign_)
        this.AddMagnitude(value);
      else
        sign_ *= this.SubtractMagnitude(value);
    }

    internal void AddUnsigned(MirorelMagnitude value)
    {
      if (sign_ == 1)
        this.AddMagnitude(value);
      else
        sign_ *= this.SubtractMagnitude(value);
    }

    internal void Subtract(MirorelSignedInteger value)
    {
      if (sign_ == value.sign_)
        sign_ *= this.SubtractMagnitude(value);
      else
        this.AddMagnitude(value);
    }

    internal void SubtractUnsigned(MirorelMagnitude value)
    {
      if (sign_ == 1)
        sign_ *= this.SubtractMagnitude(value);
      else
        this.AddMagnitude(value);

      // A result with zero length gets sign 1.
      if (length_ == 0)
        sign_ = 1;
    }

    /// <summary>
    /// Formats through a MirorelBigInteger built from the magnitude and sign_.
    /// </summary>
    public override string ToString()
    {
      MirorelBigInteger value = new MirorelBigInteger(this, sign_);
      return value.ToString();
    }
  }
  #endregion
}

/*
 * Wraps a regular-expression pattern together with a small integer flag set. The constructor turns
 * the flags into RegexOptions once and stores the pattern text in a shared holder, which
 * GetPattern, IsMatch and Match then read. IsMatch and Match pass the stored pattern and options
 * to helper calls, and Match pairs its result with the input. Replace builds a flagless instance
 * on each call. CompareDates runs a table-driven state loop that returns on state 7 or 10.
 */
using System;
using System.Web;

namespace kwo170n
{
  internal sealed class RegexPattern
  {
    public const Int32 None = (byte) 0;
    public const Int32 Singleline = (byte) 1;
    public const Int32 Multiline = (byte) 2;
    public const Int32 IgnoreCase = (byte) 4;
    private System.Text.RegularExpressions.RegexOptions
        options;
    private EdY.SharedText
        holder;

    public RegexPattern(String
        pattern)
      : this(pattern, (byte) 0)
    {
    }

    public RegexPattern(String
        pattern,
        Int32
        flags)
    {
      // The holder briefly holds an empty string; the pattern is stored only after all options are
      // built.
      holder = new EdY.SharedText();
      options = System.Text.RegularExpressions.RegexOptions.None;
      String
          empty;
      empty = "";
      holder.F = (Object)empty as String;
      options = System.Text.RegularExpressions.RegexOptions.None;
      Boolean
          notSet;
      // Multiline is checked only in the else branch, so it applies only when bit 1 is clear:
      // flags 3 yields Singleline alone, while flags 6 yields Multiline and IgnoreCase.
      notSet = !((flags & 1) == 1);
      if (!notSet)
      {
        options |= System.Text.RegularExpressions.RegexOptions.Singleline;
      }
      else
      {
        notSet = !((flags & 2) == 2);
        if (!notSet)
        {
          options |= System.Text.RegularExpressions.RegexOptions.Multiline;
        }
      }
      notSet = !((flags & 4) == 4);
      if (!notSet)
      {
        options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
      }
      // CultureInvariant is added whatever the flags are, so even flags 0 carries it.
      options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
      holder.F = (String)(Object)pattern;
    }

    public String
        GetPattern()
    {
      Object
          pattern;
      pattern = holder.F;
      return pattern as String;
    }

    public Boolean
        IsMatch(String
        input)
    {
      Boolean
          matched;
      matched = FBB.x<string, string>(input, holder.F, options, 203, 177);
      return matched;
    }

    public RjS
        Match(String
        input)
    {
      return new RjS(input, FRw.j<string, string>(input, holder.F, options, 910, 'Ϻ'));
    }

    public static String
        Replace(String
        input,
        String
        pattern,
        String
        replacement)
    {
      Object
          regex;
      // Flags 0 means the pattern is used with CultureInvariant alone.
      regex = new RegexPattern(pattern,
          (byte) 0);
      Object
          match;
      match = ((RegexPattern)regex).Match(input);
      Object
          result;
      // With no match, the input comes back unchanged.
      if (!((RjS)match).i())
      {
        result = input;
      }
      else
      {
        result = ((RjS)match).L(replacement);
      }
      return result as String;
    }

    internal static Int32 CompareDates(DateTime first, DateTime second, char seed, Int32 fallback)
    {
      Int32 result = 0, sum = 0;
      Int32 counter;
      Int32 state;
      int[] stateTable = SaslPlainMechanism.S;
      char[] charTable = npL.P;
      byte[] byteTable = nYd.t;
      counter = 0;
      // The starting state is read from a table entry, just as state 11 does.
      state = charTable[330] - 42228;
      while (true)
      {
        switch (state)
        {
          case 0:
            counter++;
            // sum is seed times (seed + 1), a product of consecutive integers, so it is always
            // even, even when it wraps. For example, seed 3 gives 12, which leads to state 10 and
            // returns whatever result then holds.
            sum = seed * seed;
            sum = seed + sum;
            state = 2;
            break;
          case 1:
          case 6:
          case 8:
            result = fallback;
            state = 0;
            break;
          case 2:
            if (sum % 2 != 0)
            {
              state = byteTable[237] - 163;
            }
            else
            {
              state = 10;
            }
            break;
          case 3:
            state = 4;
            break;
          case 4:
            // State 5 is reached only when counter equals (fallback ^ seed) - 7. For example,
            // fallback 10 with seed 'A' (65) needs counter 68.
            if ((((fallback ^ seed) - 7) ^ counter) == 0)
            {
              state = 5;
            }
            else
            {
              state = byteTable[355] - byteTable[254];
            }
            break;
          case 5:
            result = DateTime.Compare(first, second);
            state = 0;
            break;
          case 7:
          case 10:
            return result;
          case 11:
            counter = 0;
            state = charTable[330] - 42228;
            break;
          default:
            state = stateTable[132] - 27119;
            break;
        }
      }
    }
  }
}

using System;
using System.Data;
using System.Text.RegularExpressions;

namespace Asn1Codec
{
	internal sealed partial class AlgorithmNameRegex
	{
		/// <summary>
		/// Flag values are distinct bits, so callers combine them with bitwise OR; for example 5
		/// requests single-line and ignore-case.
		/// </summary>
		public const int NoOptions = 0;

		public const int SingleLineFlag = 1;

		public const int MultiLineFlag = 2;

		public const int IgnoreCaseFlag = 4;

		private PatternHolder holder;

		/// <summary>
		/// Delegates with flags 0.
		/// </summary>
		public AlgorithmNameRegex(string pattern) : this(pattern, 0)
		{
		}

		public AlgorithmNameRegex(string pattern, int flags)
		{
			this.holder = new PatternHolder();
			RegexOptions s = RegexOptions.None;
			this.holder.Options = s;
			this.holder.Pattern = "";
			RegexOptions s2 = RegexOptions.None;
			this.holder.Options = s2;
			// If both bit 1 and bit 2 are set, only Singleline is applied because the multiline
			// check sits in the else branch; flags 3 therefore yields Singleline plus
			// CultureInvariant.
			bool flag = (flags & 1) == 1;
			if (flag)
			{
				RegexOptions s3 = this.holder.Options | RegexOptions.Singleline;
				this.holder.Options = s3;
			}
			else
			{
				flag = ((flags & 2) == 2);
				if (flag)
				{
					RegexOptions s4 = this.holder.Options | RegexOptions.Multiline;
					this.holder.Options = s4;
				}
			}
			flag = ((flags & 4) == 4);
			if (flag)
			{
				RegexOptions s5 = this.holder.Options | RegexOptions.IgnoreCase;
				this.holder.Options = s5;
			}
			// CultureInvariant is added whatever the flags, so flags 0 still ends with options
			// equal to CultureInvariant alone.
			RegexOptions s6 = this.holder.Options | RegexOptions.CultureInvariant;
			this.holder.Options = s6;
			// The pattern is stored as given, without being checked here.
			this.holder.Pattern = pattern;
		}

		public string GetPattern()
		{
			return this.holder.Pattern;
		}

		public bool IsMatch(string input)
		{
			return MelmeTro.includes.footer_rst.MatchPattern<string, string>(input, this.holder.Pattern, this.holder.Options, 440, 425);
		}

		public AsnNode Match(string input)
		{
			AsnNode result;
			result = new AsnNode(input, DefaultWhoisListener.MatchAll<string, string>(input, this.holder.Pattern, this.holder.Options, 944, 1004));
			return result;
		}

		public static string Replace(string input, string pattern, string replacement)
		{
			// Always built with flags 0, so this path uses only CultureInvariant options.
			AlgorithmNameRegex regex = new AlgorithmNameRegex(pattern, 0);
			AsnNode match = regex.Match(input);
			// When i() on the match is false, the original input string is returned unchanged and
			// S is not called.
			if (!match.i())
			{
				return input;
			}
			return match.S(replacement);
		}

		/// <summary>
		/// Holds the options and pattern that the constructor builds and that IsMatch, Match and
		/// GetPattern read.
		/// </summary>
		internal sealed class PatternHolder
		{
			internal RegexOptions Options;

			internal string Pattern;
		}

		internal sealed class PatternParameter
		{
			internal string ParameterName;

			internal int Size;

			internal int Precision;

			internal string SourceColumn;

			internal DbType ValueType;

			internal PatternParameter()
			{
			}
		}
	}
}

/*
 * Collects the distinct values of one column in a sorted map whose keys are the values and whose
 * mapped entries all share one marker object, and exposes the whole set as a single IValue. When
 * normalization is on, each non-null value is replaced by its formatted string before it is added
 * or looked up, so membership is decided by text. The set counts as null exactly when it holds no
 * entries.
 */
using execmodel;
using System.Collections.Generic;

namespace Asn1Codec
{
	internal sealed class DistinctValueSet : DefaultSortedMap<IValue, object>, IValue
	{
		private const int TypeUnknown = -99;

		/// <summary>
		/// Shared placeholder stored for every key, because only the keys carry information.
		/// </summary>
		private static object Present = new object();

		private bool normalizeValues;

		public DistinctValueSet(bool normalizeValues) : base(new ValueComparer())
		{
			this.normalizeValues = normalizeValues;
		}

		public void AddValue(IValue value)
		{
			if (normalizeValues && !value.GetIsNull())
			{
				value = new Value((object)QueryContext.DataConverter(false).FormatAsString(value.GetValue()));
			}
			if (!ContainsKey(value))
			{
				// Stores the value in the same form the membership test uses, so
				// a later value whose formatted text matches an earlier one is skipped.
				Replace(value, Present);
			}
		}

		public bool ContainsValue(IValue value)
		{
			if (normalizeValues && !value.GetIsNull())
			{
				value = new Value((object)QueryContext.DataConverter(false).FormatAsString(value.GetValue()));
			}
			return ContainsKey(value);
		}

		public object GetValue()
		{
			return null;
		}

		public void SetValue(object value)
		{
		}

		public void FixConstant(object value)
		{
		}

		public bool GetIsNull()
		{
			return Size2() == 0;
		}

		public int CompareTo(IValue other)
		{
			return 0;
		}

		public int SystemType()
		{
			return BaseValue.InternalType.TUnknown.Rank();
		}

		public int EvdefenType()
		{
			return TypeUnknown;
		}

		public sealed class ValueComparer : IComparer<IValue>
		{
			public int Compare(IValue x, IValue y)
			{
				// Two nulls are equal and a null orders before any non-null value, so CompareTo is
				// only reached when both sides are non-null.
				return x.GetIsNull() ? (y.GetIsNull() ? 0 : -int.MaxValue) : (y.GetIsNull() ? int.MaxValue : x.CompareTo(y));
			}
		}
	}
}

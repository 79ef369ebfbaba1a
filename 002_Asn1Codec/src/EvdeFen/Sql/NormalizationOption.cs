namespace EvdeFen.Sql
{
    using System;

    /// <summary>
    /// The normalizations chosen for a query (see NormalizationOptionBuilder); an option not
    /// configured is off.
    /// </summary>
    public sealed class NormalizationOption
    {
        private readonly Asn1Codec.TypedHashtable<NormalizationOptions, bool> _options;

        internal NormalizationOption(Asn1Codec.TypedHashtable<NormalizationOptions, bool> options)
        {
            _options = options;
        }

        /// <summary>
        /// The options named (NormalizationOptions names, case ignored) turned on; null where no
        /// name is given. An unknown name is refused.
        /// </summary>
        public static NormalizationOption BuildNormalizationOption(string[] names)
        {
            if (names == null || names.Length == 0)
            {
                return null;
            }
            NormalizationOptionBuilder builder = new NormalizationOptionBuilder();
            foreach (string name in names)
            {
                builder.Config((NormalizationOptions)Enum.Parse(typeof(NormalizationOptions), name.Trim(), true), true);
            }
            return builder.Build();
        }

        private bool IsSet(NormalizationOptions option)
        {
            return _options.ContainsKey(option) && _options.Get2(option);
        }

        public bool NormalizeImplicitCommaJoin()
        {
            return IsSet(NormalizationOptions.ImplicitCommaJoin);
        }

        public bool NormalizeImplicitNaturalJoin()
        {
            return IsSet(NormalizationOptions.ImplicitNaturalJoin);
        }

        public bool NormalizeImplicitCrossJoin()
        {
            return IsSet(NormalizationOptions.ImplicitCrossJoin);
        }

        public bool NormalizeImplicitInnerJoin()
        {
            return IsSet(NormalizationOptions.ImplicitInnerJoin);
        }

        public bool NormalizeNestedQueryTableName()
        {
            return IsSet(NormalizationOptions.AppendNestedQueryTableName);
        }

        public bool NormalizeRightJoin()
        {
            return IsSet(NormalizationOptions.RightJoin);
        }

        public bool NormalizeNestedJoin()
        {
            return IsSet(NormalizationOptions.NestedJoin);
        }

        public bool NormalizeEquiInnerJoin()
        {
            return IsSet(NormalizationOptions.EquiInnerJoin);
        }

        public bool NormalizeTableExprWithQuery()
        {
            return IsSet(NormalizationOptions.TableExprWithQuery);
        }

        public bool NormalizeConstantColumn()
        {
            return IsSet(NormalizationOptions.ConstantColumn);
        }

        public bool NormalizeDistinct()
        {
            return IsSet(NormalizationOptions.Distinct);
        }

        public bool NormalizeCountDistinct()
        {
            return IsSet(NormalizationOptions.Count_Distinct);
        }

        public bool NormalizeCriteriaInJoin()
        {
            return IsSet(NormalizationOptions.CriteriaInJoin);
        }

        public bool NormalizeResolveTableAlias()
        {
            return IsSet(NormalizationOptions.ResolveTableAlias);
        }

        public bool NormalizeCriteriaWithSubQuery()
        {
            return IsSet(NormalizationOptions.CriteriaWithSubQuery);
        }

        public bool NormalizeCriteriaWithNot()
        {
            return IsSet(NormalizationOptions.CriteriaWithNot);
        }

        public bool NormalizeCriteria()
        {
            return IsSet(NormalizationOptions.Criteria);
        }

        public bool NormalizeFixUniqueAlias()
        {
            return IsSet(NormalizationOptions.FixUniqueAlias);
        }

        public bool NormalizeOperationExpression()
        {
            return IsSet(NormalizationOptions.OperationExpression);
        }

        public bool NormalizeMinimizeCriteria()
        {
            return IsSet(NormalizationOptions.MinimizeCriteria);
        }

        public bool NormalizeFormulaAlias()
        {
            return IsSet(NormalizationOptions.FormulaAlias);
        }

        public bool NormalizePredictTrue()
        {
            return IsSet(NormalizationOptions.PredictTrue);
        }
    }
}

using System;

namespace SqlFunctions
{
    /// <summary>
    /// The GROUP BY support of a data source, as the DataSourceInformation schema's GroupByBehavior
    /// column gives it (the values of System.Data.Common.GroupByBehavior).
    /// </summary>
    [Flags]
    internal enum GroupByFlags
    {
        Supported = 0,
        NoRelation = 2,
        EqualsSelect = 4
    }
}

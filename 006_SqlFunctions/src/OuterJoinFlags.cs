using System;

namespace SqlFunctions
{
    /// <summary>
    /// The outer joins a data source supports, as the DataSourceInformation schema's
    /// SupportedJoinOperators column gives them (the values of System.Data.Common.SupportedJoinOperators).
    /// </summary>
    [Flags]
    internal enum OuterJoinFlags
    {
        None = 0,
        Inner = 1,
        Left = 2,
        Right = 4,
        Full = 8
    }
}

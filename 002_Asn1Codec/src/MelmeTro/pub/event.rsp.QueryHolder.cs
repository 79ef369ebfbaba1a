using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Text;
using System.Reflection;
using System.Linq;

using MelmeTro;
using EvdeFen.Functions;
using EvdeFen.Sql;

using Asn1Codec;

namespace MelmeTro.pub
{
    sealed partial class api_metadata_rst
    {
        /// <summary>
        /// Holder for state used while reading query results; nothing in this page creates or reads
        /// it.
        /// </summary>
        internal sealed class QueryHolder
        {
            internal RowCache2 Binder;
            internal CachedRow Reader;
            internal ValueTypeConverter Converter;
            internal int Count;
            internal IResultSet Results;
            internal ApiServerConnectionBase Context;

            internal QueryHolder()
            {
            }
        }
    }
}

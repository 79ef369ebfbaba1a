/*
 * Adds two small generic static helpers to partial classes: one on DeleteTable returns the frame
 * at a given index of a StackTrace, and one on odataFilterHasColumn assigns a port to a
 * UriBuilder.
 */
using System;
using System.Threading;
using Asn1Codec;
using MelmeTro;
using MelmeTro.help.odata;

namespace MelmeTro.OdataOps {
    public partial class DeleteTable : ConnectionBase3, MIRORELOperation {
    }
}

namespace MelmeTro.OdataOps {
    public partial class DeleteTable : ConnectionBase3, MIRORELOperation {

        internal static System.Diagnostics.StackFrame GetStackFrame
        <T0>(T0 trace, int index, short seed, char salt) where T0 : System.Diagnostics.StackTrace {
            object obj = trace.GetFrame(index);
            return (System.Diagnostics.StackFrame)obj;
        }
    }
}

namespace MelmeTro.Formatters {
    public partial class odataFilterHasColumn : SingleValueNotNullFormatter,
    MIRORELFormatter {

        /// <summary>
        /// UriBuilder.Port rejects values below -1 or above 65535 with ArgumentOutOfRangeException;
        /// -1 selects the scheme's default port.
        /// </summary>
        internal static void SetUriPort<T0>(T0 builder, int port, char seed, short salt)
        where T0 : System.UriBuilder {
            builder.Port = port;
        }
    }
}

namespace MelmeTro.Formatters {
    public partial class odataFilterHasColumn : SingleValueNotNullFormatter,
    MIRORELFormatter {

    }
}

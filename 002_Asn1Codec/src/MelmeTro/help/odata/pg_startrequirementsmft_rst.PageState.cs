using System;
using MelmeTro;
namespace MelmeTro.help.odata {
    partial class pg_startrequirementsmft_rst {
        internal sealed class PageState {
            internal Asn1Codec.ResponseContext Target;
            internal PageState() {
            }
        }
    }
}

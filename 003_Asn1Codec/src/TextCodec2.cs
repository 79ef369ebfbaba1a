/*
 * Holds five record sets, decodes a byte range to a string with a chosen Encoding, and returns the
 * current application domain; nested types carry tracking and worker state.
 */
#pragma warning disable 1591
namespace Asn1Codec {
    using System;
    using System.Collections;
    using System.Text;

    internal sealed class TextCodec2 {
        public RecordSet One = new RecordSet();

        public RecordSet Two = new RecordSet();

        public RecordSet Three = new RecordSet();

        public RecordSet Four = new RecordSet();

        public RecordSet Five = new RecordSet();

        public TextCodec2() {
        }

        /// <summary>
        /// Only count bytes starting at index are decoded; GetString throws if that range passes
        /// the end of the array, and invalid byte sequences follow the encoding's fallback
        /// behavior.
        /// </summary>
        internal static string DecodeBytes<TEncoding>(TEncoding encoding, byte[] bytes, int index, int count, char seed1, char seed2) where TEncoding : Encoding {
            return encoding.GetString(bytes, index, count);
        }

        internal static AppDomain GetCurrentDomain(char seed1, int seed2) {
            return AppDomain.CurrentDomain;
        }

        #region Nested Types

        internal sealed class Tracker {
            internal Qty Marker;
            internal SourceReadStream Filter;

            internal Tracker() {
            }
        }

        /// <summary>
        /// Worker fields start null or zero; Items, Pending and Backlog hold untyped objects, so
        /// any code reading them must cast.
        /// </summary>
        internal sealed class Worker {
            internal TraceReader Node;
            internal ArrayList Items;
            internal int Size;
            internal ArrayList Pending;
            internal byte[] Buffer;
            internal Queue Backlog;
            internal System.Threading.Timer Ticker;

            internal Worker() {
            }
        }

        #endregion
    }
}

#pragma warning restore 1591

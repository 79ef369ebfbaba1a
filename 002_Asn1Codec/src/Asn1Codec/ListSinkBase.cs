/*
 * Implements ConnectionHandle2 explicitly and routes OnError and OnEndpoint to the virtual no-op
 * methods OnStatus and OnStatusDetailed, so a subclass overrides only the callbacks it needs and
 * can serve as DnsRecordProxy's connection.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.Runtime.InteropServices;
using MelmeTro;

namespace Asn1Codec {
	public abstract class ListSinkBase : ConnectionHandle2 {
		void ConnectionHandle2.OnError(int code, string message) { this.OnStatus(code, message); }
		void ConnectionHandle2.OnEndpoint(int code, string message, int detailCode, string detail, bool flag) { this.OnStatusDetailed(code, message, detailCode, detail, flag); }


        public virtual void OnStatus(int code, string message) {}


        public virtual void OnStatusDetailed(int code, string message, int detailCode, string detail, bool flag) {}


        /// <summary>
        /// Returns null unless key1 XOR key2 equals 29; otherwise returns the list's Keys
        /// collection.
        /// </summary>
        internal static ICollection GetSortedKeys<T0>(T0 list, int key1, int key2) where T0 : SortedList {
            if ((key1 ^ key2) != 29) return null;
            return list.Keys;
        }


        [StructLayout(LayoutKind.Auto)]
		
		internal struct SinkState {
			
			internal ApiServerConnectionBase Owner; 			internal ColumnMapping[] Items; 			internal int Index; 
		}
    }
}

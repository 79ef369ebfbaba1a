/*
 * Wraps the native dnsapi library to run DNS queries and to walk the resolver cache, copying the
 * native linked lists of records into managed objects and formatted text. DnsGetCacheDataTable
 * reads the cache's list of entries and re-queries each name with the no-wire option, so only
 * locally held answers come back. It formats every record into one report and can also pass each
 * record to a callback. GetDNSRecords(string, int, callback) runs a standard query and hands each
 * record's parsed field list to the callback. Both paths go through the private GetDNSRecords,
 * which builds a DNSRecordWithData for each node before freeing the native list.
 */
namespace nsoftware.Sys.Internal.Public {
	using System;
	using System.ComponentModel;
	using System.Text;
	using System.Runtime.InteropServices;
	using System.Collections;
	using System.Net;

	/// <summary>
	/// Static-only wrapper: every member is static, so callers never create an instance.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class CDNSAPIDLL {

		/// <summary>
		/// Every DllImport below binds through this library name, so changing it rebinds all the
		/// native entry points at once.
		/// </summary>
		private const String DNSAPI = "dnsapi";

		internal static int[] Values;

		[DllImport(DNSAPI, EntryPoint="DnsFlushResolverCache")] public static extern bool DnsFlushResolverCache();
		/// <summary>
		/// Sets pEntry to the head of a native linked list of cache entries; the caller ignores the
		/// returned status and only checks whether the pointer is non-zero.
		/// </summary>
		[DllImport(DNSAPI, EntryPoint="DnsGetCacheDataTable")] private static extern int _DnsGetCacheDataTable(ref IntPtr pEntry);
		/// <summary>
		/// Returns 0 on success and a Win32 error code otherwise; callers pass 0 for the server
		/// list and the reserved pointer.
		/// </summary>
		[DllImport(DNSAPI, CharSet=CharSet.Unicode, EntryPoint="DnsQuery_W")] private static extern int DnsQuery(String pszName, DNSTypes wType, QueryOptions options, int aipServers, ref IntPtr ppQueryResults, int pReserved);
		/// <summary>
		/// The cache walk passes 0 as the free type and the query path passes 1; each list is freed
		/// with the value used by its own caller.
		/// </summary>
		[DllImport(DNSAPI, CharSet=CharSet.Auto, EntryPoint="DnsRecordListFree")] private static extern void DnsRecordListFree(IntPtr pRecordList, int freeType);
		[DllImport(DNSAPI, CharSet=CharSet.Auto, EntryPoint="DnsFree")] private static extern void DnsFree(IntPtr pVoid, int freeType);

		/// <summary>
		/// The cache walk fills recordValue and recordInfo and passes a null field list, while the
		/// direct query passes null for both strings and fills recordFieldList, so handlers must
		/// check which form they got.
		/// </summary>
		public delegate void DNSEntryCallback(String recordName,
			int recordType,
			int timeToLive,
			int dataLength,
			String section,
			String recordValue,
			String recordInfo,
			System.Collections.ArrayList recordFieldList);

		/// <summary>
		/// Same as passing a null callback: only the text report is built.
		/// </summary>
		public static String DnsGetCacheDataTable() {
			String returnValue = DnsGetCacheDataTable(null);
			return returnValue;
		}

		/// <summary>
		/// Returns an empty string when the cache list is empty or no entry produced records.
		/// </summary>
		public static String DnsGetCacheDataTable(CDNSAPIDLL.DNSEntryCallback callBack) {

			IntPtr pEntry = IntPtr.Zero;
			StringBuilder results = new StringBuilder();


			CDNSAPIDLL._DnsGetCacheDataTable(ref pEntry);
			if (pEntry != IntPtr.Zero) {
				// pEntry moves along the list, so the head is kept here because the free at the
				// end must receive the head.
				IntPtr pEntryKeep = pEntry;
				do {
					DNS_CACHE_ENTRY entry = (DNS_CACHE_ENTRY) Marshal.PtrToStructure(pEntry, typeof(DNS_CACHE_ENTRY));
					// Entries with type 0 are skipped, but the advance to pNext sits outside this
					// check, so the walk still moves past them.
					if (entry.wType != 0) {

						CDNSAPIDLL.DNSRecordWithData[] records = null;

						try {
							// A failed lookup of a cached name throws Win32Exception, which is
							// swallowed so that records stays null and the entry is left out of
							// the report.
							records = CDNSAPIDLL.GetDNSRecords(entry.pszName, (DNSTypes) entry.wType, QueryOptions.DNS_QUERY_NO_WIRE_QUERY);
						} catch (Win32Exception) {
						}

						if (records != null) {
							String nl = Environment.NewLine;
							// Entry blocks are separated by an extra newline, but none is written
							// before the first block.
							if (results.Length > 0)
								results.Append(nl);
							results.Append(entry.pszName).Append("\r\n");
							results.Append("----------------------------------------").Append("\r\n");

							// An empty array means the query succeeded with no records, which is
							// reported as a "No records of type" line; a null array prints nothing
							// for the entry.
							if (records.Length > 0) {
								for(int i = 0; i < records.Length; i++) {
									if (i > 0)
										results.Append(nl);
									DNSRecordWithData rec = records[i];
									results.Append(rec.ToString()).Append("\r\n");

									if (callBack != null) {
										// Runs after the record text is appended: recordValue gets
										// the comma-joined fields, recordInfo gets the full
										// ToString block wrapped in CRLF, and the field list is
										// null.
										callBack(rec.Record.pName,
													rec.Record.wType,
													(int)rec.Record.dwTtl,
													rec.Record.wDataLength,
													CDNSAPIDLL.GetSectionText(rec.Record.flags),
													rec.GetFieldsString(),
													"\r\n" + rec.ToString() + "\r\n",
													null);
									}

								}
							} else {
								results.Append("No records of type " + CDNSAPIDLL.GetTypeText((DNSTypes) entry.wType)).Append("\r\n");
							}

						}

					}
					// pNext is read from the managed copy; a zero pointer ends the do-while loop.
					pEntry = entry.pNext;
				} while (pEntry != IntPtr.Zero);
				// Frees the whole list once, after the walk; entry pointers must not be read after
				// this.
				CDNSAPIDLL.DnsRecordListFree(pEntryKeep, 0);
			}
			
			return results.ToString();
		}

		/// <summary>
		/// dType is cast to the enum without validation, so any integer is passed through to the
		/// native query as the record type.
		/// </summary>
		public static void GetDNSRecords(String domain, int dType, DNSEntryCallback callBack) {

		   DNSRecordWithData[] records = null;

		   try {
		      records = CDNSAPIDLL.GetDNSRecords(domain, (DNSTypes) dType, QueryOptions.DNS_QUERY_STANDARD);
		   } catch (Win32Exception e) {
		      // The rethrown message has the form "[code] message", which keeps the native error
		      // code; the caller gets a plain Exception instead of the Win32Exception.
		      // NotSupportedException is not caught and propagates unchanged.
		      String msg = "[" + e.NativeErrorCode + "] ";
		      msg += e.Message;
		      if (e.Message == null || e.Message.Length <= 0)
		         msg += CertificateNative.ErrorFormatter.C();
		      throw new Exception(msg);
		   }

			if (records != null) {
				// With a null callback the results are discarded, but the query still runs and its
				// errors are still thrown.
				if (records.Length > 0 && callBack != null) {
					for(int i = 0; i < records.Length; i++) {
						DNSRecordWithData rec = records[i];
						if (callBack != null) {
							callBack(rec.Record.pName,
										rec.Record.wType,
										(int)rec.Record.dwTtl,
										rec.Record.wDataLength,
										CDNSAPIDLL.GetSectionText(rec.Record.flags),
										null,
										null,
										rec.GetFields());
						}
					}
				}
			} 
		}

		/// <summary>
		/// Strips the enum name down to the part after its last underscore. For example, 0x000f
		/// gives "DNS_TYPE_MX" and then "MX". A value with no member, such as 153, returns the
		/// number as text ("153"). 0x00ff has two names, ALL and ANY, so it maps to one of them.
		/// </summary>
		private static String GetTypeText(DNSTypes dType) {

			String type = Enum.GetName(typeof(DNSTypes), dType);
			if (type == null)
				return dType.ToString();
			int pos = type.LastIndexOf("_");
			if (pos >= 0)
				type = type.Substring(pos + 1);
			return type;

		}

		/// <summary>
		/// Only the low two bits decide the result, and the checks run from 3 down to 0 using "all
		/// mask bits set". For example, flags 3 gives "Additional", 2 or 6 gives "Authority", 1
		/// gives "Answer" and 0 gives "Question".
		/// </summary>
		private static String GetSectionText(uint flags) {

			if ((flags & (uint) DNSRecordFlags.DNSREC_ADDITIONAL) == (uint) DNSRecordFlags.DNSREC_ADDITIONAL)
				return "Additional";
			if ((flags & (uint) DNSRecordFlags.DNSREC_AUTHORITY) == (uint) DNSRecordFlags.DNSREC_AUTHORITY)
				return "Authority";
			if ((flags & (uint) DNSRecordFlags.DNSREC_ANSWER) == (uint) DNSRecordFlags.DNSREC_ANSWER)
				return "Answer";
			if ((flags & (uint) DNSRecordFlags.DNSREC_QUESTION) == (uint) DNSRecordFlags.DNSREC_QUESTION)
				return "Question";
			return "UNKNOWN";

		}

		/// <summary>
		/// Throws NotSupportedException on other platforms and Win32Exception on a non-zero status;
		/// a zero result pointer yields an empty array.
		/// </summary>
		private static DNSRecordWithData[] GetDNSRecords(String domain, DNSTypes dType, QueryOptions options) {

			IntPtr pResults = IntPtr.Zero;
			IntPtr pRecord = IntPtr.Zero;

			// Only NT-family Windows, and Unix where the dnsapi stand-in is mapped in, are
			// accepted; any other platform throws before the native call.
			if (Environment.OSVersion.Platform != PlatformID.Win32NT && Environment.OSVersion.Platform != PlatformID.Unix)
				throw new NotSupportedException();

			ArrayList records = new ArrayList();
			int status = CDNSAPIDLL.DnsQuery(domain, dType, options, 0, ref pResults, 0);
			if (status != 0)
				throw new Win32Exception(status);

			if (pResults != IntPtr.Zero) {
				pRecord = pResults;
				while (pRecord != IntPtr.Zero) {
					// Each node header is copied in turn, and its type-specific data is read next
					// from the memory directly after it.
					DNSRecord record = (DNSRecord) Marshal.PtrToStructure(pRecord, typeof(DNSRecord));
					// The wrapper reads the data from pRecord in its constructor, so it has to be
					// built here, before the list is freed.
					records.Add(new DNSRecordWithData(record, pRecord));
					pRecord = record.pNext;
				}
				// After this free, every native pointer taken from the list is invalid; only the
				// marshalled copies remain usable.
				CDNSAPIDLL.DnsRecordListFree(pResults, 1);
			}

			return (DNSRecordWithData[]) records.ToArray(typeof(DNSRecordWithData));
		}

		/// <summary>
		/// Pairs the copied record header with a boxed copy of its type-specific data struct; Data
		/// stays null for types the constructor does not handle.
		/// </summary>
		private sealed class DNSRecordWithData {

			public DNSRecord Record;
			public Object Data = null;

			/// <summary>
			/// The data is read from memory right after the header, at an offset of
			/// Marshal.SizeOf(DNSRecord). That offset is 32 bytes in a 64-bit process (8 + 8 + 2 +
			/// 2 + 4 + 4 + 4) and 24 bytes in a 32-bit one.
			/// </summary>
			public DNSRecordWithData(DNSRecord record, IntPtr pRecord) {
				Record = record;
				pRecord = new IntPtr(pRecord.ToInt64() + Marshal.SizeOf(record));
				// Types that share a native layout share a case. Every type for which GetFields
				// casts Data has a case here, so Data is set before any such cast.
				switch ((DNSTypes) record.wType) {
					case DNSTypes.DNS_TYPE_A:
						Data = ((DNS_A_DATA) Marshal.PtrToStructure(pRecord, typeof(DNS_A_DATA)));
						break;
					case DNSTypes.DNS_TYPE_NS:
					case DNSTypes.DNS_TYPE_MD:
					case DNSTypes.DNS_TYPE_MF:
					case DNSTypes.DNS_TYPE_CNAME:
					case DNSTypes.DNS_TYPE_MB:
					case DNSTypes.DNS_TYPE_MG:
					case DNSTypes.DNS_TYPE_MR:
					case DNSTypes.DNS_TYPE_PTR:
						Data = ((DNS_PTR_DATA) Marshal.PtrToStructure(pRecord, typeof(DNS_PTR_DATA)));
						break;
					case DNSTypes.DNS_TYPE_HINFO:
					case DNSTypes.DNS_TYPE_X25:
					case DNSTypes.DNS_TYPE_ISDN:
						Data = ((DNS_TXT_DATA) Marshal.PtrToStructure(pRecord, typeof(DNS_TXT_DATA)));
						break;
					case DNSTypes.DNS_TYPE_MINFO:
					case DNSTypes.DNS_TYPE_RP:
						Data = ((DNS_MINFO_DATA) Marshal.PtrToStructure(pRecord, typeof(DNS_MINFO_DATA)));
						break;
					case DNSTypes.DNS_TYPE_MX:
					case DNSTypes.DNS_TYPE_AFSDB:
					case DNSTypes.DNS_TYPE_RT:
						Data = ((DNS_MX_DATA) Marshal.PtrToStructure(pRecord, typeof(DNS_MX_DATA)));
						break;
					case DNSTypes.DNS_TYPE_NULL:
						Data = ((DNS_NULL_DATA) Marshal.PtrToStructure(pRecord, typeof(DNS_NULL_DATA)));
						break;
					case DNSTypes.DNS_TYPE_SOA:
						Data = ((DNS_SOA_DATA) Marshal.PtrToStructure(pRecord, typeof(DNS_SOA_DATA)));
						break;
					case DNSTypes.DNS_TYPE_WKS:
						Data = ((DNS_WKS_DATA) Marshal.PtrToStructure(pRecord, typeof(DNS_WKS_DATA)));
						break;
					case DNSTypes.DNS_TYPE_AAAA:
						Data = ((DNS_AAAA_DATA) Marshal.PtrToStructure(pRecord, typeof(DNS_AAAA_DATA)));
						break;
					case DNSTypes.DNS_TYPE_ATMA:
						Data = ((DNS_ATMA_DATA) Marshal.PtrToStructure(pRecord, typeof(DNS_ATMA_DATA)));
						break;
					case DNSTypes.DNS_TYPE_WINSR:
						Data = ((DNS_WINSR_DATA) Marshal.PtrToStructure(pRecord, typeof(DNS_WINSR_DATA)));
						break;
					case DNSTypes.DNS_TYPE_SRV:
						Data = ((DNS_SRV_DATA) Marshal.PtrToStructure(pRecord, typeof(DNS_SRV_DATA)));
						break;
					case DNSTypes.DNS_TYPE_TKEY:
						Data = ((DNS_TKEY_DATA) Marshal.PtrToStructure(pRecord, typeof(DNS_TKEY_DATA)));
						break;
					case DNSTypes.DNS_TYPE_TSIG:
						Data = ((DNS_TSIG_DATA) Marshal.PtrToStructure(pRecord, typeof(DNS_TSIG_DATA)));
						break;
					case DNSTypes.DNS_TYPE_WINS:
						Data = ((DNS_WINS_DATA) Marshal.PtrToStructure(pRecord, typeof(DNS_WINS_DATA)));
						break;
					case DNSTypes.DNS_TYPE_LOC:
						Data = ((DNS_LOC_DATA) Marshal.PtrToStructure(pRecord, typeof(DNS_LOC_DATA)));
						break;
					// Types that fall through here, such as TEXT, produce no fields, because
					// GetFields never casts Data for them.
					default:
					   Data = null;
						break;
				}

			}

			/// <summary>
			/// Produces a CRLF-separated block of labelled lines, ending with the type's fields
			/// line and then Environment.NewLine.
			/// </summary>
			public override string ToString() {

				StringBuilder sb = new StringBuilder();
				String type = CDNSAPIDLL.GetTypeText((DNSTypes) Record.wType);
				
				sb.Append("Record Name . . . . . : " + Record.pName).Append("\r\n");
				sb.Append("Record Type . . . . . : " + Record.wType + "(" + type + ")").Append("\r\n");
				sb.Append("Time To Live  . . . . : " + Record.dwTtl).Append("\r\n");
				sb.Append("Data Length . . . . . : " + Record.wDataLength).Append("\r\n");
				sb.Append("Section . . . . . . . : " + CDNSAPIDLL.GetSectionText(Record.flags)).Append("\r\n");

				// Pads the label to 22 characters with alternating dots and spaces. For example,
				// "MX Record " is 10 characters long, so i from 10 to 21 appends ". . . . . . "
				// and gives "MX Record . . . . . . ". A label that is already 22 characters or
				// longer gets no padding.
				String dots = type + " Record ";
				for(int i = 0; i < 22; i++) {
					if(i >= dots.Length)
						dots += (i % 2 == 0 ? "." : " ");
				}

				dots +=": ";
				sb.Append(dots);
				sb.Append(GetFieldsString());
				sb.Append(Environment.NewLine);
				return sb.ToString();
			}

			/// <summary>
			/// Joins the fields with ", " and returns an empty string when GetFields returns none.
			/// </summary>
			public String GetFieldsString() {
				StringBuilder sb = new StringBuilder();
				ArrayList list = GetFields();
				for(int i = 0; i < list.Count; i++) {
					if (i > 0)
						sb.Append(", ");
					sb.Append(list[i]);
				}

				return sb.ToString();
			}

			/// <summary>
			/// Returns a mix of strings and boxed numbers in a fixed order per type; types without
			/// a case return an empty list.
			/// </summary>
			public ArrayList GetFields() {
				ArrayList fields = new ArrayList();

				switch ((DNSTypes) Record.wType) {
					case DNSTypes.DNS_TYPE_A:
						fields.Add(new IPAddress(((DNS_A_DATA) Data).IpAddress).ToString());
						break;

					case DNSTypes.DNS_TYPE_NS:
					case DNSTypes.DNS_TYPE_MD:
					case DNSTypes.DNS_TYPE_MF:
					case DNSTypes.DNS_TYPE_CNAME:
					case DNSTypes.DNS_TYPE_MB:
					case DNSTypes.DNS_TYPE_MG:
					case DNSTypes.DNS_TYPE_MR:
					case DNSTypes.DNS_TYPE_PTR:
						fields.Add(((DNS_PTR_DATA) Data).pNameHost);
						break;

					case DNSTypes.DNS_TYPE_HINFO:
					case DNSTypes.DNS_TYPE_X25:
					case DNSTypes.DNS_TYPE_ISDN:
						fields.Add(((DNS_TXT_DATA) Data).pStringArray);
						break;

					case DNSTypes.DNS_TYPE_MINFO:
					case DNSTypes.DNS_TYPE_RP:
						fields.Add(((DNS_MINFO_DATA) Data).pNameMailbox);
						fields.Add(((DNS_MINFO_DATA) Data).pNameErrorsMailbox);
						break;

					case DNSTypes.DNS_TYPE_MX:
					case DNSTypes.DNS_TYPE_AFSDB:
					case DNSTypes.DNS_TYPE_RT:
						// Only the exchange name is added; wPreference is not included in the
						// fields.
						fields.Add(((DNS_MX_DATA) Data).pNameExchange);
						break;

					case DNSTypes.DNS_TYPE_NULL:
						fields.Add(((DNS_NULL_DATA) Data).pData);
						break;

					case DNSTypes.DNS_TYPE_SOA:
						// Only the primary server name is reported; the administrator, serial and
						// timer values are not included.
						fields.Add(((DNS_SOA_DATA) Data).pNamePrimaryServer);
						break;

					case DNSTypes.DNS_TYPE_WKS:
						// Uses the same IPv4 conversion as the A case, followed by the protocol
						// and bitmask values.
						fields.Add(new IPAddress(((DNS_WKS_DATA) Data).IpAddress).ToString());
						fields.Add(((DNS_WKS_DATA) Data).chProtocol);
						fields.Add(((DNS_WKS_DATA) Data).BitMask);
						break;

					case DNSTypes.DNS_TYPE_AAAA:
						DNS_IP6_ADDRESS address = ((DNS_AAAA_DATA) Data).Ip6Address;
						byte[] paddress = new byte[16];
						// Each 16-bit word is written low byte first to build the 16-byte
						// address, keeping the in-memory network order on a little-endian host.
						// For example, IP6Word1 = 0x0120 gives bytes 0x20, 0x01.
						paddress[0] = (byte) ((address.IP6Word1 >> 0) & 0xFF);
						paddress[1] = (byte) ((address.IP6Word1 >> 8) & 0xFF);
						paddress[2] = (byte) ((address.IP6Word2 >> 0) & 0xFF);
						paddress[3] = (byte) ((address.IP6Word2 >> 8) & 0xFF);
						paddress[4] = (byte) ((address.IP6Word3 >> 0) & 0xFF);
						paddress[5] = (byte) ((address.IP6Word3 >> 8) & 0xFF);
						paddress[6] = (byte) ((address.IP6Word4 >> 0) & 0xFF);
						paddress[7] = (byte) ((address.IP6Word4 >> 8) & 0xFF);
						paddress[8] = (byte) ((address.IP6Word5 >> 0) & 0xFF);
						paddress[9] = (byte) ((address.IP6Word5 >> 8) & 0xFF);
						paddress[10] = (byte) ((address.IP6Word6 >> 0) & 0xFF);
						paddress[11] = (byte) ((address.IP6Word6 >> 8) & 0xFF);
						paddress[12] = (byte) ((address.IP6Word7 >> 0) & 0xFF);
						paddress[13] = (byte) ((address.IP6Word7 >> 8) & 0xFF);
						paddress[14] = (byte) ((address.IP6Word8 >> 0) & 0xFF);
						paddress[15] = (byte) ((address.IP6Word8 >> 8) & 0xFF);
						// A 16-byte array makes IPAddress produce an IPv6 address in its standard
						// text form.
						fields.Add(new IPAddress(paddress).ToString());
						break;

					case DNSTypes.DNS_TYPE_ATMA:
						fields.Add(((DNS_ATMA_DATA) Data).AddressType);
						fields.Add(((DNS_ATMA_DATA) Data).Address);
						break;

					case DNSTypes.DNS_TYPE_WINSR:
						DNS_WINSR_DATA winr = (DNS_WINSR_DATA) Data;
						// Fields are added in the order mapping flag, lookup timeout, cache
						// timeout, domain; consumers of recordFieldList depend on this order.
						fields.Add(winr.dwMappingFlag);
						fields.Add(winr.dwLookupTimeout);
						fields.Add(winr.dwCacheTimeout);
						fields.Add(winr.pNameResultDomain);
						break;

					case DNSTypes.DNS_TYPE_SRV:
						DNS_SRV_DATA srv = (DNS_SRV_DATA) Data;
						// The order is target name, priority, weight, port, then the pad value.
						fields.Add(srv.pNameNext);
						fields.Add(srv.wPriority);
						fields.Add(srv.wWeight);
						fields.Add(srv.wPort);
						fields.Add(srv.Pad);
						break;

					// These types add no fields; LOC has its Data marshalled, but nothing from it
					// is reported.
					case DNSTypes.DNS_TYPE_TEXT:
					case DNSTypes.DNS_TYPE_NSAP:
					case DNSTypes.DNS_TYPE_NSAPPTR:
					case DNSTypes.DNS_TYPE_SIG:
					case DNSTypes.DNS_TYPE_KEY:
					case DNSTypes.DNS_TYPE_PX:
					case DNSTypes.DNS_TYPE_GPOS:
					case DNSTypes.DNS_TYPE_LOC:
					case DNSTypes.DNS_TYPE_NXT:
					case DNSTypes.DNS_TYPE_EID:
					case DNSTypes.DNS_TYPE_NIMLOC:
						break;
				}

				return fields;
			}
		}

		/// <summary>
		/// The values are the numeric DNS record types compared directly against wType. ALL and ANY
		/// share 0x00ff, and the two WINS types lie above the 8-bit range.
		/// </summary>
		private enum DNSTypes {
			DNS_TYPE_A = 0x0001,
			DNS_TYPE_NS = 0x0002,
			DNS_TYPE_MD = 0x0003,
			DNS_TYPE_MF = 0x0004,
			DNS_TYPE_CNAME = 0x0005,
			DNS_TYPE_SOA = 0x0006,
			DNS_TYPE_MB = 0x0007,
			DNS_TYPE_MG = 0x0008,
			DNS_TYPE_MR = 0x0009,
			DNS_TYPE_NULL = 0x000a,
			DNS_TYPE_WKS = 0x000b,
			DNS_TYPE_PTR = 0x000c,
			DNS_TYPE_HINFO = 0x000d,
			DNS_TYPE_MINFO = 0x000e,
			DNS_TYPE_MX = 0x000f,
			DNS_TYPE_TEXT = 0x0010,
			DNS_TYPE_RP = 0x0011,
			DNS_TYPE_AFSDB = 0x0012,
			DNS_TYPE_X25 = 0x0013,
			DNS_TYPE_ISDN = 0x0014,
			DNS_TYPE_RT = 0x0015,
			DNS_TYPE_NSAP = 0x0016,
			DNS_TYPE_NSAPPTR = 0x0017,
			DNS_TYPE_SIG = 0x0018,
			DNS_TYPE_KEY = 0x0019,
			DNS_TYPE_PX = 0x001a,
			DNS_TYPE_GPOS = 0x001b,
			DNS_TYPE_AAAA = 0x001c,
			DNS_TYPE_LOC = 0x001d,
			DNS_TYPE_NXT = 0x001e,
			DNS_TYPE_EID = 0x001f,
			DNS_TYPE_NIMLOC = 0x0020,
			DNS_TYPE_SRV = 0x0021,
			DNS_TYPE_ATMA = 0x0022,
			DNS_TYPE_NAPTR = 0x0023,
			DNS_TYPE_KX = 0x0024,
			DNS_TYPE_CERT = 0x0025,
			DNS_TYPE_A6 = 0x0026,
			DNS_TYPE_DNAME = 0x0027,
			DNS_TYPE_SINK = 0x0028,
			DNS_TYPE_OPT = 0x0029,
			DNS_TYPE_DS = 0x002B,
			DNS_TYPE_RRSIG = 0x002E,
			DNS_TYPE_NSEC = 0x002F,
			DNS_TYPE_DNSKEY = 0x0030,
			DNS_TYPE_DHCID = 0x0031,
			DNS_TYPE_UINFO = 0x0064,
			DNS_TYPE_UID = 0x0065,
			DNS_TYPE_GID = 0x0066,
			DNS_TYPE_UNSPEC = 0x0067,
			DNS_TYPE_ADDRS = 0x00f8,
			DNS_TYPE_TKEY = 0x00f9,
			DNS_TYPE_TSIG = 0x00fa,
			DNS_TYPE_IXFR = 0x00fb,
			DNS_TYPE_AXFR = 0x00fc,
			DNS_TYPE_MAILB = 0x00fd,
			DNS_TYPE_MAILA = 0x00fe,
			DNS_TYPE_ALL = 0x00ff,
			DNS_TYPE_ANY = 0x00ff,
			DNS_TYPE_WINS = 0xff01,
			DNS_TYPE_WINSR = 0xff02
		}

		/// <summary>
		/// Bit flags passed straight to DnsQuery_W; only STANDARD and NO_WIRE_QUERY are used here.
		/// </summary>
		private enum QueryOptions {

			DNS_QUERY_ACCEPT_TRUNCATED_RESPONSE = 0x00000001,   

			DNS_QUERY_BYPASS_CACHE = 0x00000008,       

			DNS_QUERY_DONT_RESET_TTL_VALUES= 0x00100000,    

			DNS_QUERY_NO_HOSTS_FILE         = 0x00000040,
			DNS_QUERY_NO_LOCAL_NAME         = 0x00000020,
			DNS_QUERY_NO_NETBT              = 0x00000080,     

			DNS_QUERY_NO_RECURSION          = 0x00000004,     

			DNS_QUERY_NO_WIRE_QUERY         = 0x00000010,     

			/// <summary>
			/// unchecked is needed because 0xff000000 exceeds int.MaxValue; the cast stores it as a
			/// negative int.
			/// </summary>
			DNS_QUERY_RESERVED              = unchecked((int) 0xff000000),

			DNS_QUERY_RETURN_MESSAGE            = 0x00000200,
			DNS_QUERY_STANDARD                  = 0x00000000,
			DNS_QUERY_TREAT_AS_FQDN             = 0x00001000,
			DNS_QUERY_USE_TCP_ONLY          = 0x00000002,
			DNS_QUERY_WIRE_ONLY                 = 0x00000100
		}

		/// <summary>
		/// GetSectionText tests these values as bit masks against the record flags, not as exact
		/// values.
		/// </summary>
		private enum DNSRecordFlags {
			DNSREC_QUESTION = 0,
			DNSREC_ANSWER   = 1, 
			DNSREC_AUTHORITY    = 2,
			DNSREC_ADDITIONAL   = 3
		}

		/// <summary>
		/// The fields follow the native record header in order (C# structs default to sequential
		/// layout), and the size of this struct is used as the offset to the record data, so adding
		/// or reordering fields shifts every data read.
		/// </summary>
		private struct DNSRecord { 
			public IntPtr  pNext; 
			[MarshalAs(UnmanagedType.LPWStr)] 
			public String  pName; 
			public ushort wType; 
			public ushort wDataLength; 
			public uint flags; 
			public uint dwTtl; 
			public uint dwReserved; 
		} 

		/// <summary>
		/// Only pNext, pszName and wType are read during the cache walk.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[StructLayout(LayoutKind.Sequential)]
		private struct DNS_CACHE_ENTRY
		{
			public IntPtr    pNext;     //  Next entry
			[MarshalAs(UnmanagedType.LPWStr)]
			public String   pszName;    //  Entry name dnsapi.DLL: Character Set = Unicode
			public ushort    wType;     //  Entry type()
			public ushort    wDataLength;   //  Length of entry type data
			public uint      dwFlags;

		}

		/// <summary>
		/// Each data struct is read at the offset right after the header, so its field order must
		/// match the native layout of that record type.
		/// </summary>
		private struct DNS_A_DATA { 
			public uint IpAddress; 
		} 

		private struct DNS_AAAA_DATA { 
			public DNS_IP6_ADDRESS Ip6Address; 
		} 
      
		private struct DNS_ATMA_DATA { 
			public byte AddressType; 
			[MarshalAs(UnmanagedType.LPWStr)] 
			public String Address; 
		} 
      
		/// <summary>
		/// Holds the eight 16-bit words in memory order; the AAAA case in GetFields splits each
		/// word low byte first to rebuild the address bytes.
		/// </summary>
		private struct DNS_IP6_ADDRESS { 
			public ushort IP6Word1; 
			public ushort IP6Word2;
			public ushort IP6Word3;
			public ushort IP6Word4;
			public ushort IP6Word5;
			public ushort IP6Word6;
			public ushort IP6Word7;
			public ushort IP6Word8;
		} 
      
		private struct DNS_KEY_DATA { 
			public ushort wFlags; 
			public byte chProtocol; 
			public byte chAlgorithm; 
			public byte Key; 
		} 
      
		private struct DNS_LOC_DATA { 
			public ushort wVersion; 
			public ushort wSize; 
			public ushort wHorPrec; 
			public uint dwLatitude; 
			public uint dwLongitude; 
			public uint dwAltitude; 
		} 
      
		private struct DNS_MINFO_DATA { 
			[MarshalAs(UnmanagedType.LPWStr)] 
			public String pNameMailbox; 
			[MarshalAs(UnmanagedType.LPWStr)] 
			public String pNameErrorsMailbox; 
		} 
      
		private struct DNS_MX_DATA { 
			[MarshalAs(UnmanagedType.LPWStr)] 
			public String pNameExchange; 
			public ushort wPreference; 
			public ushort wPad;
		} 
      
		private struct DNS_NULL_DATA { 
			public uint dwByteCount; 
			[MarshalAs(UnmanagedType.LPWStr)] 
			public String pData; 
		} 
      
		private struct DNS_NXT_DATA { 
			[MarshalAs(UnmanagedType.LPWStr)] 
			public String pNameNext; 
			public byte bTypeBitMap; 
		} 
      
		private struct DNS_PTR_DATA { 
			[MarshalAs(UnmanagedType.LPWStr)] 
			public String pNameHost; 
		} 
      
		private struct DNS_SIG_DATA { 
			[MarshalAs(UnmanagedType.LPWStr)] 
			public String pNameSigner; 
			public ushort wTypeCovered; 
			public byte chAlgorithm; 
			public byte chLabelCount; 
			public uint dwOriginalTtl; 
			public uint dwExpiration; 
			public uint dwTimeSigned; 
			public ushort wKeyTag; 
			public ushort Pad; 
			public byte Signature; 
		} 

		private struct DNS_SOA_DATA { 
			[MarshalAs(UnmanagedType.LPWStr)] 
			public String pNamePrimaryServer; 
			[MarshalAs(UnmanagedType.LPWStr)] 
			public String pNameAdministrator; 
			public uint dwSerialNo; 
			public uint dwRefresh; 
			public uint dwRetry; 
			public uint dwExpire; 
			public uint dwDefaultTtl; 
		} 
      
		private struct DNS_SRV_DATA { 
			[MarshalAs(UnmanagedType.LPWStr)] 
			public String pNameNext; 
			public ushort wPriority; 
			public ushort wWeight; 
			public ushort wPort; 
			public ushort Pad; 
		} 
      
		/// <summary>
		/// The string field is copied during marshalling, but the IntPtr fields still point into
		/// the native result list, which GetDNSRecords frees right after copying, so they must not
		/// be dereferenced later.
		/// </summary>
		private struct DNS_TKEY_DATA { 
			[MarshalAs(UnmanagedType.LPWStr)] 
			public String pNameAlgorithm; 
			public IntPtr pAlgorithmPacket; 
			public IntPtr pKey; 
			public IntPtr pOtherData; 
			public uint dwCreateTime; 
			public uint ExpireTime; 
			public ushort wMode; 
			public ushort wError; 
			public ushort wKeyLength; 
			public ushort wOtherLength; 
			public char cAlgNameLength; 
			public bool bPacketPointers; 
		} 
      
		private struct DNS_TSIG_DATA { 
			[MarshalAs(UnmanagedType.LPWStr)] 
			public String pNameAlgorithm; 
			public IntPtr pAlgorithmPacket; 
			public IntPtr pKey; 
			public IntPtr pOtherData; 
			public ulong i64CreateTime; 
			public ushort wFudgeTime; 
			public ushort wOriginalXid; 
			public ushort wError; 
			public ushort wKeyLength; 
			public ushort wOtherLength; 
			public char cAlgNameLength; 
			public bool bPacketPointers; 
		} 
      
		private struct DNS_TXT_DATA { 
			public uint dwStringCount; 
			[MarshalAs(UnmanagedType.LPWStr)] 
			public String pStringArray; 
		} 
      
		private struct DNS_WINSR_DATA { 
			public uint dwMappingFlag; 
			public uint dwLookupTimeout; 
			public uint dwCacheTimeout; 
			[MarshalAs(UnmanagedType.LPWStr)] 
			public String pNameResultDomain; 
		} 
      
		/// <summary>
		/// Marshalled for WINS records, but GetFields reports no fields for this type.
		/// </summary>
		private struct DNS_WINS_DATA { 
			public uint dwMappingFlag; 
			public uint dwLookupTimeout; 
			public uint dwCacheTimeout; 
			public uint cWinsServerCount; 
			public uint WinsServers; 
		} 
      
		private struct DNS_WKS_DATA { 
			public uint IpAddress; 
			public char chProtocol; 
			public byte BitMask;
		} 
   }

}

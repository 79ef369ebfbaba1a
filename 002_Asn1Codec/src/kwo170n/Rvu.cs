/*
 * Models one DNS resource record in wire format and renders its fields as text bytes on demand. A
 * static table indexed by type code supplies each type's name and field names (RvZ), and that
 * table is the only source of field counts and names. A record is built either over a slice of a
 * received packet or over a list of ready values. Callers select a field with O(int), then read it
 * through H(), B(int), C(string) or u(), all of which fill one ByteArrayBuilder reached through
 * state.k that acts as a single-field cache. That cache is cleared only when the selection
 * changes. Domain names are decoded by ResolveName, which follows compression pointers only
 * backward in the packet.
 */
using System;
using System.Collections;
using kwo170n;

namespace kwo170n {
	/// <summary>
	/// Represents a single resource record.  The data is kept in raw form, either as a
	/// slice of the packet or as a list of values, and a field is only converted to
	/// readable form when it is asked for.
	/// </summary>
	internal sealed class Rvu : RdE {
		
		/// <summary>
		/// Type A - IPv4 address.
		/// </summary>
		public const int T = 1;	  
		/// <summary>
		/// Type NS - Name server.
		/// </summary>
		public const int gtg = 2;
		/// <summary>
		/// Type MD - Mail destination.  Obsolete, use MX.
		/// </summary>
		public const int x = 3;
		/// <summary>
		/// Type MF - Mail forwarder.  Obsolete, use MX.
		/// </summary>
		public const int gth = 4;
		/// <summary>
		/// Type CNAME - Canonical name.
		/// </summary>
		public const int d = 5;
		/// <summary>
		/// Type SOA - Start of Authority.
		/// </summary>
		public const int gti = 6;
		/// <summary>
		/// Type MB - Mail box.
		/// </summary>
		public const int v = 7;
		/// <summary>
		/// Type MG - Mail group.
		/// </summary>
		public const int J = 8;
		/// <summary>
		/// Type MR - Mail rename.
		/// </summary>
		public const int A = 9;
		/// <summary>
		/// Type NULL - No fields.
		/// </summary>
		public const int Y = 10;
		/// <summary>
		/// Type WKS - Well known services.
		/// </summary>
		public const int q = 11;
		/// <summary>
		/// Type PTR - Domain name pointer.
		/// </summary>
		public const int N = 12;
		/// <summary>
		/// Type HINFO - Host information (CPU and OS).
		/// </summary>
		public const int gtj = 13;
		/// <summary>
		/// Type MINFO - Mailbox information.
		/// </summary>
		public const int I = 14;
		/// <summary>
		/// Type MX - Mail exchange.
		/// </summary>
		public const int e = 15;
		/// <summary>
		/// Type TXT - Text strings.
		/// </summary>
		public const int W = 16;
		/// <summary>
		/// Type RP - Responsible person.
		/// </summary>
		public const int M = 17;
		/// <summary>
		/// Type AFSDB - AFS database location.
		/// </summary>
		public const int p = 18;
		/// <summary>
		/// Type X25 - PSDN address.
		/// </summary>
		public const int gtk = 19;
		/// <summary>
		/// Type ISDN - ISDN address.
		/// </summary>
		public const int gtl = 20;
		/// <summary>
		/// Type RT - Route through: preference and intermediate host.
		/// </summary>
		public const int gtm = 21;
		
		/// <summary>
		/// Type AAAA - IPv6 address.
		/// </summary>
		public const int s = 28;
		/// <summary>
		/// Type SRV - Service location records.
		/// </summary>
		public const int gtn = 33;
		/// <summary>
		/// Type NAPTR - Naming Authority Pointer records.
		/// </summary>
		public const int F = 35;
		
		/// <summary>
		/// Type CERT - Certificates.
		/// </summary>
		public const int r = 37;
		
		/// <summary>
		/// Type A6 - IPv6 address with prefix.
		/// </summary>
		public const int z = 38;
	    
		/// <summary>
		/// Type DNAME - Delegation name.
		/// </summary>
		public const int BT = 39;
		
		/// <summary>
		/// Type NONE - Invalid value.
		/// </summary>
		public const int BB = 100;	   
		/// <summary>
		/// Type AXFR - Zone transfer.
		/// </summary>
		public const int Bx = 252;
		/// <summary>
		/// Size of the type table.
		/// </summary>
		public const int BL = 256;
			
		// Instance variables.
		/// <summary>
		/// Static data.
		/// </summary>
		private static RvZ[] typeInfo = new RvZ[BL];
		/// <summary>
		/// Index of the selected field; it starts at -1, so g(), H() and u() rely on O(int) having
		/// been called first, and g() uses it directly as an array index.
		/// </summary>
		private int fieldIndex = -1;
		/// <summary>
		/// Start of this record's data inside the packet array; B(int) parses from here, and the
		/// WKS bitmap loop stops at offset plus the record length in BA.
		/// </summary>
		private int offset = 0;
		private int ttl = 0;
		/// <summary>
		/// Values for a list-backed record; while it has entries, B(int) reads from it through
		/// L(int) instead of parsing packet bytes.
		/// </summary>
		private ArrayList fields;
		/// <summary>
		/// Per the constructors, state.x holds the packet bytes, state.y the host, and state.k the
		/// rendered bytes of the selected field, which persist until O(int) switches to another
		/// index.
		/// </summary>
		private execmodel.NotExecutor.adp state = new execmodel.NotExecutor.adp();
		
		/// <summary>
		/// Fills the type table indexed by type code; codes with no entry stay null, which is what
		/// makes IsKnownType() reject them.
		/// </summary>
		static Rvu() {
			//Static data
			//Initialize all to null
			for(int i = 0; i < BL; i++) {
				typeInfo[i] = null;
			}
			//Do it the sloppy way.
			typeInfo[T] = new RvZ("A", new string[] {"ADDRESS"});
			typeInfo[gtg] = new RvZ("NS", new string[] {"DNAME"});
			typeInfo[x] = new RvZ("MD", new string[] {"MADNAME"});
			typeInfo[gth] = new RvZ("MF", new string[] {"MADNAME"});
			typeInfo[d] = new RvZ("CNAME", new string[] {"CNAME"});
			typeInfo[gti] = new RvZ("SOA", new string[] {"MNAME","RNAME","SERIAL","REFRESH","RETRY","EXPIRE","MINIMUM"});
			typeInfo[v] = new RvZ("MB", new string[] {"MADNAME"});
			typeInfo[J] = new RvZ("MG", new string[] {"MGMNAME"});
			typeInfo[A] = new RvZ("MR", new string[] {"NEWNAME"});
			// NULL has an empty name list, so D() is 0 and O(int) accepts no index for it.
			typeInfo[Y] = new RvZ("NULL", new string[] {});
			typeInfo[q] = new RvZ("WKS", new string[] {"ADDRESS","PROTOCOL","SERVICEMAP"});
			typeInfo[N] = new RvZ("PTR", new string[] {"PTRDNAME"});
			typeInfo[gtj] = new RvZ("HINFO", new string[] {"CPU","OS"});
			typeInfo[I] = new RvZ("MINFO", new string[] {"RMAILBX","EMAILBX"});
			typeInfo[e] = new RvZ("MX", new string[] {"PREFERENCE","EXCHANGE"});
			typeInfo[W] = new RvZ("TXT", new string[] {"TXT"});
			typeInfo[M] = new RvZ("RP", new string[] {"MBOXDNAME","TXTDNAME"});
			typeInfo[p] = new RvZ("AFSDB", new string[] {"SUBTYPE","HOSTNAME"});
			typeInfo[gtk] = new RvZ("X25", new string[] {"PSDNADDRESS"});
			typeInfo[gtl] = new RvZ("ISDN", new string[] {"ISDNADDRESS"});
			typeInfo[gtm] = new RvZ("RT", new string[] { "PREFERENCE", "INTERMEDIATE" });
			typeInfo[s] = new RvZ("AAAA", new string[] {"ADDRESS"});
			typeInfo[gtn] = new RvZ("SRV", new string[] {"PRIORITY","WEIGHT","PORT","TARGET"});
			typeInfo[F] = new RvZ("NAPTR", new string[] {"ORDER","PRIORITY","FLAGS","SERVICES","REGEXP","REPLACEMENT"});
			typeInfo[r] = new RvZ("CERT", new string[] {"TYPE","KEYTAG", "ALGORITHM", "CERTIFICATE"});
			typeInfo[z] = new RvZ("A6", new string[] {"PREFIX_LEN","ADDRESS_SUFFIX","PREFIX_NAME"});
			typeInfo[BT] = new RvZ("DNAME", new string[] {"DNAME"});
		}

		/// <summary>
		/// Default constructor.  Creates an empty record with type 0 (invalid).
		/// </summary>
		public Rvu() {
			// Type 0 fails IsKnownType(), so a default record reports no fields, an empty type
			// name, and rejects every O(int) call until the other constructors set BJ.
			state.x = null;
			state.y = "";
			
			//Set to obviously not working state.
			BJ = 0;
			
			BA = 0;
			fields = new ArrayList();
			// Empty cache builder; B(int) and L(int) only parse while its length is 0.
			state.k = new ByteArrayBuilder();
		}
		
		/// <summary>
		/// Raw mapping constructor.  Be very careful of what you pass in here.
		/// </summary>
		/// <param name="data">Raw data structure backing this record.  No checks of any kind are
		/// done to ensure validity of data.</param>
		/// <param name="start">Offset to index of data at which the record data starts.</param>
		/// <param name="length">Length of the record data.</param>
		/// <param name="host">Host this record pertains to.</param>
		/// <param name="timeToLive">Time to live.</param>
		/// <param name="type">Record type.</param>
		public Rvu(byte[] data, int start, int length, string host, int timeToLive, int type) : this() {
			// The array is stored as given, not copied, and nothing checks that start plus length
			// lies inside it.
			state.x = data;
			offset = start;
			state.y = host;
			ttl = timeToLive;
			BJ = type;
			BA = length;
		}
		
		/// <summary>
		/// List-backed constructor.
		/// </summary>
		/// <param name="values">ArrayList holding the field values of this record.</param>
		/// <param name="length">Length of the record data.</param>
		/// <param name="host">Host this record pertains to.</param>
		/// <param name="timeToLive">Time to live.</param>
		/// <param name="type">Record type.</param>
		public Rvu(ArrayList values, int length, string host, int timeToLive, int type) : this() {	
			// The list is kept by reference and state.x stays null, so B(int) can only serve this
			// record while the list is non-empty.
			fields = values;
			state.y = host;
			ttl = timeToLive;
			BJ = type;
			BA = length;
		}
		
	    
		/// <summary>
		/// Returns the raw data stored by this record.
		/// </summary>
		/// <returns></returns>
		public byte[] O() {
			return state.x;
		}
	    
		/// <summary>
		/// Returns the hostname stored in this record.
		/// </summary>
		/// <returns></returns>
		public string i() {
			return state.y;
		}
		

		/// <summary>
		/// Private helper method, just returns true if this record's type is known.
		/// </summary>
		/// <returns></returns>
		private bool IsKnownType() {
			// True only for codes 1 to 255 that have a table entry; this also guards the typeInfo
			// lookups in D(), g() and B() against out-of-range codes.
			return BJ > 0 && BJ < BL && typeInfo[BJ] != null;
		}

		/// <summary>
		/// Number of fields in this record.
		/// </summary>
		public int D() {
			// Comes from the table, not from the data; for example, SOA always reports 7.
			return IsKnownType() ? typeInfo[BJ].h : 0;
		}
		
		/// <summary>
		/// Index of the current field in memory.
		/// </summary>
		public int X() {
			return fieldIndex;
		}
		
		/// <summary>
		/// Set the index from which a call to 'get' will retrieve.
		/// </summary>
		/// <param name="index">New index.  Must be valid.</param>
		public void O(int index) {
			// Valid indexes run from 0 to D()-1; anything else, including any index on an unknown
			// type, throws code 221.
			if(index < 0 || index >= D()) {
				throw new CodedException(221, "Field index out of range.");
			}
			// The cache is cleared only on a real change, so selecting the same index again keeps
			// the bytes already rendered.
			if(fieldIndex != index) {
				fieldIndex = index;
				state.k.y();
			}
		}

		/// <summary>
		/// Returns the name of the current field in memory.
		/// </summary>
		/// <returns></returns>
		public string g() {
			// Throws if fieldIndex is still -1 on a known type, because it indexes the name array
			// directly.
			return IsKnownType() ? typeInfo[BJ].i[fieldIndex] : "";
		}

		/// <summary>
		/// Returns the time to live for this record.
		/// </summary>
		/// <returns></returns>
		public int K() {
			return ttl;
		}
	    
		/// <summary>
		/// Returns the type id.  Integer - 1 = A, 3 = MD, etc.
		/// </summary>
		public int P() {
			return BJ;
		}

		/// <summary>
		/// Returns the string name of the type.  'A', 'MD', etc.
		/// </summary>
		public string B() {
			return IsKnownType() ? typeInfo[BJ].d : "";
		}

		/// <summary>
		/// Returns the current field (the index is in object memory, use O(int) to 
		/// choose the field.)  Byte array, not a String.
		/// </summary>
		public byte[] H() {
			// Renders or returns the cached bytes for the field chosen by O(int).
			return B(fieldIndex);
		}

		/// <summary>
		/// Returns a given field by name.  MX: "EXCHANGE", A: "ADDRESS", etc.
		/// </summary>
		/// <param name="name">Name of field to get in parsed form.</param>
		public byte[] C(string name) {
			// Looks up typeInfo without the IsKnownType() check, so the record type must be known
			// here.
			string[] names = typeInfo[BJ].i;
			for(int l = 0; l < names.Length; l++) {
				// string.Equals on two strings is ordinal and case-sensitive, so "exchange" does
				// not match "EXCHANGE".
				if(string.Equals(name, names[l])) {
					// Selecting first clears a stale cache before B(int) fills it; for MX,
					// "EXCHANGE" matches at l = 1.
					O(l);
					return B(l);
				}
			}
			throw new CodedException(221, "No such field exists for this record type.");
		}

		/// <summary>
		/// Returns a given field by index from the list-backed values.
		/// </summary>
		/// <param name="index">Index of field to lookup.</param>
		public byte[] L(int index) {
			// List path: values are rendered only while the shared cache is empty.
			if(state.k.X() == 0) {
				ByteArrayBuilder a = new ByteArrayBuilder();
				// WKS and SRV build a fresh builder and return it without touching the cache, so
				// these two types re-render on every call.
				switch(BJ) {
					case 11 : //WKS
					    if(index == 0) {
					    	// The unboxing casts require index 0 to hold a string and the others a
					    	// boxed byte (WKS) or int (SRV); any other boxed type throws
					    	// InvalidCastException.
					    	a.g((string) fields[index]);
					    } else {
					    	a.r((byte) fields[index]);
					    }
						return a.D();
					case 33 : //SRV
					    if(index == 0) {
					    	a.g((string) fields[index]);
					    } else {
					    	a.a((int) fields[index]);
					    }
						return a.D();
				}
				// Other types render the value's ToString() text into the cache, which later calls
				// return unchanged.
				state.k.g(fields[index].ToString());
			}
			return state.k.D();
		}
	    
		/// <summary>
		/// Returns a given field by index.
		/// </summary>
		/// <param name="index">Index of field to lookup.</param>
		public byte[] B(int index) {
			// A non-empty list always wins over packet parsing.
			if(fields.Count > 0) {
				return L(index);
			} else if (state.k.X() == 0) {
				ByteArrayBuilder buffer = state.k;
				byte[] data = state.x;
				int pos = offset;
				switch(BJ) {
					// Four address bytes become dotted decimal; bytes C0 A8 00 01 render as
					// 192.168.0.1.
					case 1: //A
						//Just return it directly, easy enough.
						buffer.m(TextByteUtil.HP("" + (data[pos++] & 255))).r((byte) '.');
						buffer.m(TextByteUtil.HP("" + (data[pos++] & 255))).r((byte) '.');
						buffer.m(TextByteUtil.HP("" + (data[pos++] & 255))).r((byte) '.');
						buffer.m(TextByteUtil.HP("" + (data[pos++] & 255)));
						break;
					// Types whose single field is a domain name, decoded with compression pointers
					// followed.
					case 2: //NS
					case 3: //MD
					case 4: //MF
					case 5: //CNAME
					case 7: //MB
					case 8: //MG
					case 9: //MR
					case 12: //PTR
					case 19: //x25
					case 20: //isdn
					case 39: //DNAME
					    pos = ReadName(data, pos, buffer);
					    break;
					// Writes the 16-byte address (W is 16) as colon-separated groups of two bytes
					// each, compressing zero groups.
					case 28: //AAAA
					    byte[] colon = TextByteUtil.HP(":");
					    byte[] doubleColon = TextByteUtil.HP("::");
					    int end = pos + W;
					    for(; pos < end; pos += 2) {
					    	// If only "::" has been written when four bytes remain, the tail is
					    	// shown as dotted IPv4; an all-zero address therefore renders as
					    	// ::0.0.0.0. The four pos++ steps plus the loop's +2 push pos past
					    	// end, which ends the loop.
					    	if(pos == end - 4 && buffer.X() == 2) {
								buffer.m(TextByteUtil.HP("" + (data[pos++] & 255))).r((byte) '.');
					  			buffer.m(TextByteUtil.HP("" + (data[pos++] & 255))).r((byte) '.');
					  			buffer.m(TextByteUtil.HP("" + (data[pos++] & 255))).r((byte) '.');
					  			buffer.m(TextByteUtil.HP("" + (data[pos++] & 255)));
					    		continue;
					    	} else if (TextByteUtil.u(data, pos, 2) == 0) {
					    		// Zero group: the first write is "::"; after a trailing "::"
					    		// nothing is added, and after a single trailing colon one more
					    		// colon makes it "::". For 2001:0db8:0:0:0:0:0:1, the groups 2001
					    		// and 0db8 are written with colons, the first zero turns the
					    		// trailing ":" into "::", later zeros add nothing, and the final 1
					    		// is appended.
					    		if(buffer.X() == 0) {
									buffer.m(doubleColon);
								} else if (buffer.TQ(doubleColon) == buffer.X() - 2) {
									//Don't add ::
								} else if (buffer.TQ(colon) == buffer.X() - 1) {
									//Do add: there's one more field, so : won't be
									//trailing.
									buffer.m(colon);
								} else {
									buffer.m(doubleColon);
								}
					    		continue;
					    	} else {
					    		// Nonzero group rendered as hex text by HL.
					    		int group = TextByteUtil.u(data, pos, 2);
					    		string hex = TextByteUtil.HL(group);
					    		buffer.g(hex);
					    		// No colon after the last group, so the text never ends with a
					    		// separator.
					    		if(pos < end - 2) {
					    			buffer.m(colon);
					    		}
					    	}
					    }
					    break;
					// SOA fields are read in order: earlier fields are still parsed to advance
					// pos, and each is cleared before the next, so the buffer ends up holding only
					// the requested field. Any index past 5 yields MINIMUM.
					case 6: //SOA
					    pos = ReadName(data, pos, buffer);
					    if(index == 0) {
					    	break;
					    }
					    pos = ReadName(data, pos, buffer);
					    if(index == 1) {
					    	break;
					    }
					    // The serial and the four 32-bit timers each read four bytes through
					    // u(data, pos, 4).
					    buffer.y();
					    buffer.m(TextByteUtil.HP("" + TextByteUtil.u(data, pos, 4)));
					    pos += 4;
					    if(index == 2) {
					    	break;
					    }
					    buffer.y();
					    buffer.m(TextByteUtil.HP("" + TextByteUtil.u(data, pos, 4)));
					    pos += 4;
					    if(index == 3) {
					    	break;
					    }
					    buffer.y();
					    buffer.m(TextByteUtil.HP("" + TextByteUtil.u(data, pos, 4)));
					    pos += 4;
					    if(index == 4) {
					    	break;
					    }
					    buffer.y();
					    buffer.m(TextByteUtil.HP("" + TextByteUtil.u(data, pos, 4)));
					    pos += 4;
					    if(index == 5) {
					    	break;
					    }
					    buffer.y();
					    buffer.m(TextByteUtil.HP("" + TextByteUtil.u(data, pos, 4)));
					    pos += 4;
					    break;
				    
				  	// One length-prefixed character-string: a length byte followed by that many
				  	// bytes. Only the first string of the record is rendered.
				  	case 16: //TXT
				    	buffer.y();
					    buffer.m(TextByteUtil.S(data, pos + 1, data[pos] & 255));
						pos += data[pos] + 1;
						break;
					// CPU and OS are two consecutive length-prefixed strings; index 0 stops after
					// the first.
					case 13: //HINFO
					    buffer.y();
					    buffer.m(TextByteUtil.S(data, pos + 1, data[pos] & 255));
						pos += (data[pos] & 255) + 1;
						if(index == 0) {
							break;
						}
						buffer.y();
						buffer.m(TextByteUtil.S(data, pos + 1, data[pos] & 255));
						pos += (data[pos] & 255) + 1;
						break;
					// Both fields are domain names; index 1 parses past the first name to find the
					// second.
					case 14: //MINFO
					case 17: //RP
					    pos = ReadName(data, pos, buffer);
						if(index == 0) {
							break;
						}
					    pos = ReadName(data, pos, buffer);
						break;
					case 15: //MX
					case 18: //AFSDB
					case 21: //RT
					    // A 16-bit number, then a name for index 1. No clear is needed first,
					    // because this branch runs only when the cache is empty.
					    buffer.m(TextByteUtil.HP("" + TextByteUtil.u(data, pos, 2)));
					    pos += 2;
						if(index == 0) {
							break;
						}
					    pos = ReadName(data, pos, buffer);
						break;
					// WKS layout: a 4-byte address, a 1-byte protocol, then a port bitmap that
					// reaches to the end of the record data.
					case 11: //WKS
					    buffer.m(TextByteUtil.HP("" + (data[pos++] & 255))).r((byte) '.');
					    buffer.m(TextByteUtil.HP("" + (data[pos++] & 255))).r((byte) '.');
					    buffer.m(TextByteUtil.HP("" + (data[pos++] & 255))).r((byte) '.');
					    buffer.m(TextByteUtil.HP("" + (data[pos++] & 255)));
						if(index == 0) {
							break;
						}
						buffer.y();
					    buffer.m(TextByteUtil.HP("" + (data[pos++] & 255)));
						if(index == 1) {
							break;
						}
						buffer.y();
						// Bitmap bits are read from the most significant bit down, and each bit is
						// one port counted from 0; byte 0 = 0x40 marks port 1, and a second byte
						// of 0x80 marks port 8.
						byte mask = (byte)128;
						int port = 0;
						for(; pos < offset + BA; pos++) {
							for(int bit = 0; bit < 8; bit++, port++) {
								// The shift binds tighter than &, so this tests data[pos] against
								// 128 >> bit; set ports are written separated by single spaces.
								if((data[pos] & mask >> bit) != 0) {
									if(buffer.X() > 0) {
										buffer.r((byte) ' ');
									}
									buffer.m(TextByteUtil.HP("" + port));
								}
							}
						}
					    break;
					// Priority, weight and port are 16-bit values, followed by the target name.
					case 33: //SRV
					    buffer.m(TextByteUtil.HP("" + TextByteUtil.u(data, pos, 2)));
					    pos += 2;
					    if(index == 0) {
					    	break;
					    }
					    buffer.y();
					    buffer.m(TextByteUtil.HP("" + TextByteUtil.u(data, pos, 2)));
					    pos += 2;
					    if(index == 1) {
					    	break;
					    }
					    buffer.y();
					    buffer.m(TextByteUtil.HP("" + TextByteUtil.u(data, pos, 2)));
					    pos += 2;
					    if(index == 2) {
					    	break;
					    }
					    pos = ReadName(data, pos, buffer);
					    break;
				    
					// Order and preference are 16-bit values, flags, services and regexp are
					// length-prefixed strings, and the replacement is a domain name.
					case 35: //NAPTR
					    buffer.m(TextByteUtil.HP("" + TextByteUtil.u(data, pos, 2)));
					    pos += 2;
					    if(index == 0) {
					    	break;
					    }
					    buffer.y();
					    buffer.m(TextByteUtil.HP("" + TextByteUtil.u(data, pos, 2)));
					    pos += 2;
					    if(index == 1) {
					    	break;
					    }
					    buffer.y();
					    buffer.m(TextByteUtil.S(data, pos + 1, data[pos] & 255));
					    pos += (data[pos] & 255) + 1;
					    if(index == 2) {
					    	break;
					    }
					    buffer.y();
					    buffer.m(TextByteUtil.S(data, pos + 1, data[pos] & 255));
					    pos += (data[pos] & 255) + 1;
					    if(index == 3) {
					    	break;
					    }
					    buffer.y();
					    buffer.m(TextByteUtil.S(data, pos + 1, data[pos] & 255));
					    pos += (data[pos] & 255) + 1;
					    if(index == 4) {
					    	break;
					    }
					    pos = ReadName(data, pos, buffer);
					    break;
					// Type and key tag are 16-bit, and the algorithm is one byte; the certificate
					// takes the rest of the record.
					case 37: //CERT
						buffer.m(TextByteUtil.HP("" + TextByteUtil.u(data, pos, 2)));
						pos += 2;
						if(index == 0) {
							break;
						}
						buffer.y();
						buffer.m(TextByteUtil.HP("" + TextByteUtil.u(data, pos, 2)));
						pos += 2;
						if(index == 1) {
							break;
						}
						buffer.y();
						buffer.m(TextByteUtil.HP("" + TextByteUtil.u(data, pos, 1)));
						pos++;
						if(index == 2) {
							break;
						}
						buffer.y();
						// The header is 2+2+1 = 5 bytes, so the certificate spans BA-5 bytes; the
						// end argument is exclusive, as in ResolveName.
						buffer.B(data, pos, pos + BA - 5);
						break;
					// A6 starts with a one-byte prefix length in bits.
					case 38: //A6
						int prefixLength = TextByteUtil.u(data, pos, 1);
						// The number of whole bytes that hold the 128-prefix suffix bits: prefix
						// 64 gives (128-64+7)/8 = 8, prefix 0 gives 16, and prefix 128 gives 0.
						int suffixLength = (W * 8 - prefixLength + 7) / 8;
						buffer.y();
						buffer.m(TextByteUtil.HP("" + prefixLength));
						if(index == 0) {
							break;
						}
						pos++;
						buffer.y();
						buffer.m(TextByteUtil.HP("" + TextByteUtil.Sj(data, pos, suffixLength)));
						if(index == 1) {
							break;
						}
						// The prefix name follows immediately after the suffix bytes.
						ReadName(data, pos + suffixLength, buffer);
						break;
					// Table types without a case here, such as NULL, also land on this branch and
					// throw code 223.
					default : 
						throw new CodedException(223, "Unknown record type (can't parse fields).");
				}
			}
			// Whatever was rendered stays in the cache for later calls until O(int) picks another
			// index.
			return state.k.D();
		}
		
		/// <summary>
		/// Returns the current field in string format.  The certificate field of a CERT
		/// record is converted first.
		/// </summary>
		public string u() {
			byte[] C = B(fieldIndex);
			// The CERT certificate field (index 3) is passed through TextByteUtil.K with 8 before
			// conversion to a string; all other fields are converted directly.
			if(P() == r && fieldIndex == 3) {
				return TextByteUtil.Hi(TextByteUtil.K(8, (byte[])C));
			} else {
				return TextByteUtil.Hi((byte[])C);
			}
		}
		
		/// <summary>
		/// Throws the error for an invalid field index.
		/// </summary>
		private static void ThrowInvalidFieldIndex() {
			throw new CodedException(221, "Invalid field index for record type.");
		}
		
		/// <summary>
		/// Utility function, parses a pointer into a hostname.  Used internally.
		/// </summary>
		/// <param name="data">The byte array of the packet we're parsing from.</param>
		/// <param name="index">The index to start parsing at.</param>
		/// <param name="buffer">A buffer to write to; it is cleared first.</param>
		private static int ReadName(byte[] data, int index, ByteArrayBuilder buffer) {
			// Clears the buffer, then follows every label of the name; returns the position just
			// after the name in the record.
			buffer.y();
			return ResolveName(data, index, buffer, true);
		}
		
		/// <summary>
		/// Utility function, parses a pointer into a hostname after clearing the buffer.
		/// Used internally.
		/// </summary>
		/// <param name="data">The byte array of the packet we're parsing from.</param>
		/// <param name="index">The index to start parsing at.</param>
		/// <param name="buffer">A buffer to write to; it is cleared first.</param>
		/// <param name="count">Whether to follow the following labels as well.</param>
		private static int ReadName(byte[] data, int index, ByteArrayBuilder buffer, bool count) {
			// With count false, only the first label is read.
			buffer.y();
			return ResolveName(data, index, buffer, count);
		}
		
		/// <summary>
		/// Utility function, parses a pointer into a hostname without clearing the buffer.
		/// Used internally.
		/// </summary>
		/// <param name="data">The byte array of the packet we're parsing from.</param>
		/// <param name="index">The index to start parsing at.</param>
		/// <param name="buffer">A buffer to add to.</param>
		private static int AppendName(byte[] data, int index, ByteArrayBuilder buffer) {
			// Appends to existing buffer text, so ResolveName inserts a dot before the first new
			// label.
			return ResolveName(data, index, buffer, true);
		}
		
		/// <summary>
		/// Does the heavy lifting for pointer resolution.
		/// </summary>
		/// <param name="data">The byte array of the packet we're parsing from.</param>
		/// <param name="index">The index to start parsing at.</param>
		/// <param name="temp">A buffer to add to.</param>
		/// <param name="count">Whether to follow the following labels as well.</param>
		private static int ResolveName(byte[] data, int index, ByteArrayBuilder temp, bool count) {
			//Position just after the first pointer, once one has been followed.
			int end = -1;
			//Each pointer must lead further back than the one before it.
			int limit = data.Length;
			// Walks labels until a zero byte, a bound or a bad pointer. The returned position is
			// always relative to the record, not to any pointer target.
			while(true) {
				//Invalid data
				if(index >= data.Length || index < 0) {
					// Running off the array ends the name with whatever labels were already
					// collected.
					return end >= 0 ? end : data.Length;
				}
				//Zero pointer
				if(data[index] == 0) {
					// A zero length byte ends the name; without pointers the caller resumes just
					// past it.
					return end >= 0 ? end : index + 1;
				}
				//Pointer
				if((data[index] & 192) != 0) {
					// A high-bit byte is read as a two-byte pointer; a pointer cut off by the end
					// of the array ends the name.
					if(index + 1 >= data.Length) {
						return end >= 0 ? end : data.Length;
					}
					// The low 6 bits times 256 plus the next byte give the target offset; bytes C0
					// 0C point to offset 12.
					int target = (data[index] & 63) * BL + data[index + 1];
					// Only the first pointer sets the resume position, since the record's own data
					// continues after that pointer, not after the target.
					if(end < 0) {
						end = index + 2;
					}
					//Pointers refer to a prior occurrence of the name.
					if(target >= index || target >= limit) {
						// Each jump must go strictly backward and below the previous target, so
						// chains cannot loop; a violating pointer ends the name with the labels
						// gathered so far.
						return end;
					}
					limit = target;
					index = target;
					continue;
				}
				//No pointer
				//Add leading dot, if necessary (yuck, but faster).
				if(temp.X() > 0) {
					// Labels after the first are separated by a dot.
					temp.r((byte) '.');
				}
				// Copies the label's length-byte count of bytes following the length byte; the end
				// index is exclusive.
				temp.B(data, index + 1, index + 1 + data[index]);
				int next = index + 1 + data[index];
				// Single-label mode returns right after the first label.
				if(!count) {
					return end >= 0 ? end : next;
				}
				index = next;
			}
		}
		
		
		
		/// <summary>
		/// Returns a shallow copy of this record.
		/// </summary>
		public override object Clone() {
	    	// MemberwiseClone copies the fields one to one, so the copy keeps its own fieldIndex
	    	// but shares the same fields list with the original.
	    	Object copy = MemberwiseClone();	    
	    	return copy;
	    }
	}
	
	/// <summary>
	/// Small container to hold information about a given type: its name and
	/// the names of its fields.
	/// </summary>
	internal sealed class RvZ {
		/// <summary>
		/// d is the type name returned by B(), h is the field count returned by D(), and i holds
		/// the field names looked up by g() and C(string).
		/// </summary>
		public string d = "";
		public int h = 0;
		public string[] i = new string[0];
		/// <summary>
		/// h is set from c.Length, so it always equals the length of i.
		/// </summary>
		internal RvZ(string b, string[] c) {
			this.d = b;
			h = c.Length;
			this.i = c;
		}
	}
}

/*
 * Reads and locates certificates through native CERT_CONTEXT pointers and builds security
 * credentials from them. The read helpers get subject, issuer, encoded bytes, public key and
 * extension data by casting an IntPtr to the native struct and copying out what it points to.
 * FindCertificate and FindCertificateBySerial walk a store with CertChainNative.a, passing the
 * previous result back in each time. Subject matching uses ContainsDnValue and
 * SortDistinguishedName, and SortDistinguishedName splits names with NextToken. AcquireCredentials
 * turns a principals string into algorithm ids through TryGetAlgorithmId or hex parsing, and
 * MapOidToName is a standalone lookup.
 */
using System;
using System.Collections;
using System.Globalization;
using nsoftware.Sys.Internal.Public;

namespace CertificateNative
{
	internal sealed partial class CertificateHelper
	{
		/// <summary>
		/// Renders the subject with CertChainNative.b into a 1001-char stack buffer and builds the
		/// string up to the first null char. When b returns zero, the result stays empty. certData
		/// and its pCertInfo are dereferenced without a check, so both must be live.
		/// </summary>
		internal static unsafe string GetSubjectName(IntPtr certData)
		{
			CERT_CONTEXT* certCtx = (CERT_CONTEXT*)(void*)certData;
			string name = "";
			char* issAttrs = stackalloc char[(1000 + 1)];
			if (CertChainNative.b((*certCtx).dwCertEncodingType, ref (*((*certCtx).pCertInfo)).Subject, 0x20000003, issAttrs, 1000 + 1) != 0)
			{
				name = new string(issAttrs);
			}
			return name;
		}

		/// <summary>
		/// Same call and flags as GetSubjectName but on the Issuer field, so subject and issuer
		/// strings come out in the same format.
		/// </summary>
		internal static unsafe string GetIssuerName(IntPtr certData)
		{
			CERT_CONTEXT* certCtx = (CERT_CONTEXT*)(void*)certData;

			string name = "";
			char* issAttrs = stackalloc char[(1000 + 1)];
			if (CertChainNative.b((*certCtx).dwCertEncodingType, ref (*((*certCtx).pCertInfo)).Issuer, 0x20000003, issAttrs, 1000 + 1) != 0)
			{
				name = new string(issAttrs);
			}

			return name;
		}

		/// <summary>
		/// Copies cbCertEncoded bytes from pbCertEncoded into a new managed array. A zero pointer
		/// returns an empty array instead of failing.
		/// </summary>
		internal static unsafe byte[] GetEncodedCertificate(global::System.IntPtr certData)
		{
			CERT_CONTEXT* certCtx = (CERT_CONTEXT*)(void*)certData;
			byte[] result = new byte[0];
			if ((nint)certCtx != (nint)0)
			{
				result = new byte[(*certCtx).cbCertEncoded];
				fixed (byte* _Pdst = result)
				{
					NativeMethods.CopyMemory(_Pdst, (*certCtx).pbCertEncoded, result.Length);
				}
			}
			return result;
		}

		/// <summary>
		/// The type argument is passed straight to H. A false result throws NSSystemException with
		/// the text ErrorFormatter builds from its error code.
		/// </summary>
		internal static unsafe void AddCertificateToStore(IntPtr store, IntPtr context, int type)
		{
			CERT_CONTEXT* certCtx = (CERT_CONTEXT*)(void*)context;
			if (!CertChainNative.H(store, certCtx, type, null))
			{
				throw new NSSystemException("Can't add certificate to store: " + ErrorFormatter.D(ErrorFormatter.C()));
			}
		}

		/// <summary>
		/// ctx is both input and output. Its incoming value seeds certTmp, J may replace it through
		/// the ref, and it is written back only when J succeeds, because failure throws first.
		/// pbData.Length and the separate length argument are both passed on.
		/// </summary>
		internal static unsafe void ImportEncodedCertificate(IntPtr store, byte[] pbData, int length, ref IntPtr ctx)
		{
			CERT_CONTEXT* certTmp = (CERT_CONTEXT*)(void*)ctx;
			fixed (byte* _ptr = pbData)
			{
				if (!CertChainNative.J(store, 65537, _ptr, pbData.Length, length, ref certTmp))
				{
					throw new NSSystemException("Can't add certificate to store.");
				}
			}
			ctx = (nint)certTmp;
		}

		/// <summary>
		/// Trims v, cuts the next token off its front and returns it, or returns null when v is
		/// empty after trimming. For example, v = ` CN="a,b", O=x` yields "CN", then "=", then
		/// `"a,b"` with its quotes, then ",", leaving "O=x".
		/// </summary>
		private static string NextToken(ref string v)
		{
			string result = null;
			v = v.Trim();
			if (v.Length == 0)
			{
				return null;
			}
			else if (v[0] == '=' || v[0] == ',')
			{
				result = v.Substring(0, 1);
				v = v.Substring(1);
				return result;
			}
			else if (v[0] == '"')
			{
				// A backslash skips the following char, so \" does not close the value. Without a
				// closing quote, the method returns null and leaves v as it was.
				int i = 1;
				while (i < v.Length)
				{
					if (v[i] == '\\')
					{
						i++;
					}
					else if (v[i] == '"')
					{
						result = v.Substring(0, i + 1);
						v = v.Substring(i + 1);
						return result;
					}
					i++;
				}
				return null;
			}
			else
			{
				// Unquoted text runs up to an unescaped ',' or '=', which stays at the front of v
				// for the next call. Spaces before that delimiter stay in the token: "CN =x"
				// yields "CN ". With no delimiter, the whole rest is the token and v becomes
				// empty.
				int i = 0;
				while (i < v.Length)
				{
					if (v[i] == '\\')
					{
						i++;
					}
					else if (v[i] == ',' || v[i] == '=')
					{
						result = v.Substring(0, i);
						v = v.Substring(i);
						return result;
					}
					i++;
				}
				result = v;
				v = "";
				return result;
			}
		}

		/// <summary>
		/// Puts a DN into one fixed order so that differently ordered names compare equal. Pairs
		/// are parsed, S is renamed ST, pairs are sorted by attribute then value, and they are
		/// rejoined with "," and no spaces. For example, "O=x, S=y, CN=z" becomes "CN=z,O=x,ST=y".
		/// Any parse mismatch returns dN unchanged.
		/// </summary>
		internal static string SortDistinguishedName(string dN)
		{
			string result = "";
			try
			{
				ArrayList attrs = new ArrayList();
				ArrayList vals = new ArrayList();
				string str = dN;
				while (str.Length > 0)
				{
					string attr = NextToken(ref str);
					// Each attribute must be followed by "=". Otherwise the original dN is
					// returned, which also covers a remainder that is only whitespace.
					if (NextToken(ref str) != "=")
					{
						return dN;
					}
					string val = NextToken(ref str);
					attrs.Add(attr);
					vals.Add(val);
					// After a value, only the end of the input or "," is accepted. An unterminated
					// quote leaves text in str with a null sep and so returns dN. A trailing comma
					// just empties str and ends the loop.
					string sep = NextToken(ref str);
					if (sep == null && str.Length == 0)
					{
						break;
					}
					else if (sep != ",")
					{
						return dN;
					}
				}
				for (int i = 0; i < attrs.Count; i++)
				{
					if (((string)attrs[i]) == "S")
					{
						attrs[i] = "ST";
					}
				}
				// Bubble sort from the end down to j using string.CompareTo, which applies culture
				// rules, not ordinal ones. Equal attributes are ordered by value, so repeated
				// attributes also land in a fixed order.
				for (int j = 0; j < attrs.Count; j++)
				{
					for (int i = attrs.Count - 1; i > j; i--)
					{
						string attr1 = (string)attrs[i - 1];
						string attr2 = (string)attrs[i];
						string val1 = (string)vals[i - 1];
						string val2 = (string)vals[i];
						if (attr1.CompareTo(attr2) > 0 || (attr1.CompareTo(attr2) == 0 && val1.CompareTo(val2) > 0))
						{
							attrs[i - 1] = attr2;
							vals[i - 1] = val2;
							attrs[i] = attr1;
							vals[i] = val1;
						}
					}
				}
				for (int j = 0; j < attrs.Count; j++)
				{
					if (result.Length > 0)
					{
						result += ",";
					}
					result = result + attrs[j] + "=" + vals[j];
				}
			}
			catch (Exception)
			{
				// Any exception while parsing or sorting makes the method return the input
				// unchanged.
				result = dN;
			}
			return result;
		}

		/// <summary>
		/// Searches in stages, each running only while cCert is still zero: a native search on the
		/// name encoded by k, then enumeration comparing subjects, then a native search on the raw
		/// name string or, for "*", a first-certificate pick. A final byte-for-byte match on oCert
		/// runs whenever name is empty and replaces any earlier result. Throws NSSystemException if
		/// all stages fail.
		/// </summary>
		internal static unsafe IntPtr FindCertificate(IntPtr store, string name, byte[] oCert, bool checkKey)
		{
			CERT_CONTEXT* cCert = null;
			char* subjectBuf = stackalloc char[(2000 + 1)];
			subjectBuf[0] = '\0';
			var wstrSubject = new CRYPT_BLOB
			{
				cbData = 2000,
				pbData = new IntPtr(subjectBuf)
			};
			// cbData goes in as the buffer size and may come back changed through the ref. Because
			// subjectBuf[0] was set to '\0', the buffer reads as an empty string if k writes
			// nothing.
			CertChainNative.k(65537, name, 2, IntPtr.Zero, wstrSubject.pbData, ref wstrSubject.cbData, IntPtr.Zero);
			cCert = CertChainNative.a(store, 65537, 0, 131079, new IntPtr(&wstrSubject), null);

			if ((nint)cCert == (nint)0)
			{
				// Each call to a gets the previous match as its last argument. The loop stops at
				// the first certificate whose subject contains the name, either directly or after
				// both go through SortDistinguishedName. An empty name matches the first
				// certificate, since IndexOf("") is 0.
				string lowerName = name.ToLower();
				CERT_CONTEXT* ctx = cCert;
				while ((nint)(cCert = CertChainNative.a(store, 65537, 0, 0, IntPtr.Zero, ctx)) != (nint)0)
				{
					char[] s = new char[(1000 + 1)];
					s[0] = '\0';
					string cn;
					fixed (char* sPtr = s)
					{
						cn = ((CertChainNative.b((*cCert).dwCertEncodingType, ref (*(*cCert).pCertInfo).Subject, 536870915u, sPtr, s.Length) != 0) ? new string(sPtr) : "");
					}
					// Both sides are lower-cased, so matching ignores case and the prefix test
					// below looks for lower-case "oid.". When the subject contains "oid.", every
					// occurrence is removed and both comparisons are retried.
					cn = cn.ToLower();
					if (ContainsDnValue(lowerName, cn) || ContainsDnValue(SortDistinguishedName(lowerName), SortDistinguishedName(cn)))
					{
						break;
					}
					else if (cn.Contains("oid.") && (ContainsDnValue(lowerName, cn.Replace("oid.", "")) || ContainsDnValue(SortDistinguishedName(lowerName), SortDistinguishedName(cn.Replace("oid.", "")))))
					{
						break;
					}
					ctx = cCert;
				}
			}

			if ((nint)cCert == (nint)0)
			{
				nint strucPtr = IntPtr.Zero;
				if (!string.IsNullOrEmpty(name) && !name.Equals("*"))
				{
					// An explicit terminator is appended and the array is pinned, so a receives a
					// null-terminated wide string that is valid only inside this fixed block.
					fixed (char* str5 = (name + "\0").ToCharArray())
					{
						strucPtr = (nint)str5;
						if ((nint)cCert == (nint)0)
						{
							cCert = CertChainNative.a(store, 65537, 0, 524295, strucPtr, null);
						}
					}
				}
				else
				{
					if (name.Equals("*"))
					{
						if ((nint)cCert == (nint)0)
						{
							// With checkKey false, the first certificate in the store is taken.
							// Otherwise CertGetCertificateContextProperty is called with a null
							// buffer to get only the size of property 6. The first certificate
							// with a nonzero size wins, and if none has one, cCert ends at zero.
							for (CERT_CONTEXT* ctx = cCert; (nint)(cCert = CertChainNative.a(store, 65537, 0, 0, strucPtr, ctx)) != (nint)0; ctx = cCert)
							{
								if (!checkKey)
								{
									break;
								}
								int cbData = 0;
								WinSSL.CertGetCertificateContextProperty((IntPtr)cCert, 6, IntPtr.Zero, ref cbData);
								if (cbData > 0)
								{
									break;
								}
							}
						}
					}
				}
			}

			// cCert is reset first, so any match from the enumeration stage (an empty name always
			// matches the first certificate there) is discarded in favour of an exact comparison
			// of the encoded bytes.
			if (string.IsNullOrEmpty(name) && oCert != null && oCert.Length > 0)
			{
				CERT_CONTEXT* ctx2 = (CERT_CONTEXT*)(void*)WinSSL.CertCreateCertificateContext(65537, oCert, oCert.Length);
				cCert = null;
				for (CERT_CONTEXT* ctx = cCert; (nint)(cCert = CertChainNative.a(store, 65537, 0, 0, IntPtr.Zero, ctx)) != (nint)0; ctx = cCert)
				{
					// Lengths are compared first, then bytes. same stays true only if every byte
					// matches.
					if ((*ctx2).cbCertEncoded == (*cCert).cbCertEncoded)
					{
						bool same = true;
						uint i = 0u;
						while (same && i < (*ctx2).cbCertEncoded)
						{
							same = ((*ctx2).pbCertEncoded[(int)i] == (*cCert).pbCertEncoded[(int)i]);
							i++;
						}
						if (same)
						{
							break;
						}
					}
				}
			}

			if ((nint)cCert == (nint)0)
			{
				throw new NSSystemException("Cannot find specified certificate.");
			}
			return (IntPtr)cCert;
		}

		/// <summary>
		/// Enumerates the store and returns the first certificate whose issuer, rendered as in
		/// GetIssuerName, equals issuer exactly, and whose serial equals serialNumber.
		/// string.Equals is ordinal and case-sensitive, and no match throws NSSystemException.
		/// </summary>
		internal static unsafe IntPtr FindCertificateBySerial(IntPtr store, string issuer, string serialNumber)
		{
			CERT_CONTEXT* cCert = null;
			for (CERT_CONTEXT* ctx = cCert; (nint)(cCert = CertChainNative.a(store, 65537, 0, 0, IntPtr.Zero, ctx)) != (nint)0; ctx = cCert)
			{
				string iss = "";
				char[] attrs = new char[(1000 + 1)];
				fixed (char* attrsPtr = attrs)
				{
					if (CertChainNative.b((*cCert).dwCertEncodingType, ref (*(*cCert).pCertInfo).Issuer, 536870915u, attrsPtr, attrs.Length) != 0)
					{
						iss = new string(attrsPtr);
					}
				}
				// Serial bytes are read from last to first as two uppercase hex digits each.
				// Stored bytes {0x01, 0xAB} give "AB01", so serialNumber must be uppercase hex
				// with no separators.
				string sno = "";
				byte* pbData = (byte*)(void*)(*(*cCert).pCertInfo).SerialNumber.pbData;
				for (int ival = checked((*(*cCert).pCertInfo).SerialNumber.cbData); ival > 0; ival--)
				{
					int i = pbData[ival - 1];
					sno += i.ToString("X2");
				}
				if (iss.Equals(issuer) && sno.Equals(serialNumber))
				{
					break;
				}
			}
			if ((nint)cCert == (nint)0)
			{
				throw new NSSystemException("Cannot find specified certificate.");
			}
			return (IntPtr)cCert;
		}

		/// <summary>
		/// certInfo is passed by value, but PublicKey.pbData still points into native memory, which
		/// must be valid during the copy.
		/// </summary>
		internal static unsafe byte[] GetPublicKeyBytes(CERT_PUBLIC_KEY_INFO certInfo)
		{
			byte[] x509pk = new byte[certInfo.PublicKey.cbData];
			fixed (byte* _Pdst = x509pk)
			{
				NativeMethods.CopyMemory(_Pdst, certInfo.PublicKey.pbData, x509pk.Length);
			}
			return x509pk;
		}

		/// <summary>
		/// A zero cbData gives an empty array.
		/// </summary>
		internal static unsafe byte[] GetAlgorithmParameters(CERT_PUBLIC_KEY_INFO certInfo)
		{
			byte[] pbData = new byte[certInfo.Algorithm.Parameters.cbData];
			fixed (byte* _Pdst = pbData)
			{
				NativeMethods.CopyMemory(_Pdst, (byte*)(void*)certInfo.Algorithm.Parameters.pbData, pbData.Length);
			}
			return pbData;
		}

		internal static unsafe string GetExtensionObjectId(IntPtr extData)
		{
			CERT_EXTENSION* certExt = (CERT_EXTENSION*)(void*)extData;
			// pszObjId is read as a null-terminated 8-bit string.
			return new string((sbyte*)(*certExt).pszObjId);
		}

		/// <summary>
		/// Copies Value.cbData bytes from the extension blob into a new array.
		/// </summary>
		internal static unsafe byte[] GetExtensionValue(IntPtr extData)
		{
			CERT_EXTENSION* certExt = (CERT_EXTENSION*)(void*)extData;
			CRYPT_BLOB blob = (*certExt).Value;
			byte[] pbData = new byte[blob.cbData];
			fixed (byte* _Pdst = pbData)
			{
				NativeMethods.CopyMemory(_Pdst, (byte*)(void*)blob.pbData, blob.cbData);
			}
			return pbData;
		}

		internal static unsafe bool IsExtensionCritical(IntPtr extData)
		{
			CERT_EXTENSION* certExt = (CERT_EXTENSION*)(void*)extData;
			return (*certExt).fCritical;
		}

		/// <summary>
		/// Each pass calls a with null as the previous context, so it always restarts at the start
		/// of the store. The loop ends only when a returns zero, and O is called on every context
		/// returned.
		/// </summary>
		internal static unsafe void DeleteKeyContainers(IntPtr store)
		{
			CryptKeyProviderInfo ca_keymap_entry;

			CERT_CONTEXT* certCtx;
			for (int storeFlags = 65537; (nint)(certCtx = CertChainNative.a(store, storeFlags, 0, 0, IntPtr.Zero, null)) != (nint)0; storeFlags = 65537)
			{
				int bytes = 512;
				IntPtr hProv = IntPtr.Zero;
				// bytes gives e the buffer size. When e succeeds, the entry's N and g strings, S,
				// and F with 0x10 added go to CryptAcquireContext, and hProv is not used
				// afterwards. When e fails, the pass goes straight to O.
				if (CertChainNative.e(certCtx, 2, &ca_keymap_entry, ref bytes))
				{
					WinSSL.CryptAcquireContext.Invoke(ref hProv, new string(ca_keymap_entry.N), new string(ca_keymap_entry.g), ca_keymap_entry.S, ca_keymap_entry.F | 0x10);
				}
				CertChainNative.O(certCtx);
			}
		}

		/// <summary>
		/// The blob covers all of pCert, and the pin lasts until OpenCertificateStore returns.
		/// </summary>
		internal static unsafe IntPtr OpenStoreFromBytes(byte[] pCert, string storeType)
		{
			IntPtr result = IntPtr.Zero;
			fixed (byte* _ptr = pCert)
			{
				var crpcBlob = new CRYPT_BLOB
				{
					cbData = pCert.Length,
					pbData = (IntPtr)_ptr
				};
				result = OpenCertificateStore(crpcBlob, storeType);
			}
			return result;
		}

		/// <summary>
		/// Tries flag 1 and then flag 33, stopping at the first nonzero handle. When storeType is
		/// "" (not null), each failed try is repeated with a null type, so the order is (1,""),
		/// (1,null), (33,""), (33,null). If all fail, it throws with ErrorFormatter.T text.
		/// </summary>
		internal static unsafe IntPtr OpenCertificateStore(CRYPT_BLOB pStructInfo, string storeType)
		{
			uint[] flags = new uint[2] { 1u, 33u };
			IntPtr result = IntPtr.Zero;
			int i = 0;
			while (result == (IntPtr)0 && i < flags.Length)
			{
				result = CertChainNative.M(&pStructInfo, storeType, flags[i]);
				if (storeType != null && storeType.Length == 0 && result == (IntPtr)0)
				{
					result = CertChainNative.M(&pStructInfo, null, flags[i]);
				}
				i++;
			}
			if (result == (IntPtr)0)
			{
				string msg = "Cannot open certificate store: " + ErrorFormatter.T();
				throw new NSSystemException(msg);
			}
			return result;
		}

		/// <summary>
		/// Fills a SchannelCredentialData on the stack from the arguments, optionally with one
		/// certificate and a list of algorithm ids. It then asks
		/// SecurityBase.AcquireCredentialsHandle for a new SecHandle. Every pointer stored in the
		/// struct refers to locals or stackalloc memory of this method, which stay valid through
		/// that call.
		/// </summary>
		internal static unsafe SecHandle AcquireCredentials(int protocol, bool server_proto, bool clientAuth, bool serverAuth, int expires, string principals, string mapper, IntPtr certData, SecHandle secCredentials)
		{
			SchannelCredentialData pciSchannelCred = default(SchannelCredentialData);
			pciSchannelCred.D = null;
			pciSchannelCred.t = 0u;
			pciSchannelCred.U = 0u;
			pciSchannelCred.K = 0u;
			pciSchannelCred.M = 0;
			pciSchannelCred.f = 0u;
			pciSchannelCred.I = null;
			pciSchannelCred.b = null;
			pciSchannelCred.q = null;
			pciSchannelCred.J = 0u;
			pciSchannelCred.P = 4u;
			pciSchannelCred.v = protocol;
			ulong expiry;
			// schProtocol is 2 when server_proto is set. Otherwise it is 3 with clientAuth and 1
			// without, and it is passed as the third argument of AcquireCredentialsHandle.
			int schProtocol = 2;
			if (!server_proto)
			{
				if (clientAuth)
				{
					schProtocol = 3;
				}
				else
				{
					schProtocol = 1;
				}
			}
			// O is 16 without serverAuth and 64 with it, and 8 is added when schProtocol is 2. So
			// server_proto with serverAuth gives 72.
			if (!serverAuth)
			{
				pciSchannelCred.O = 16u;
			}
			else
			{
				pciSchannelCred.O = 64u;
			}
			if (schProtocol == 2)
			{
				pciSchannelCred.O |= 8u;
			}
			pciSchannelCred.W = expires;
			// The handle passed in is freed before a new one is made. The caller's variable still
			// refers to that freed object, so only the returned handle is usable.
			if (secCredentials != null)
			{
				SecurityBase.FreeCredentialsHandle(secCredentials);
				secCredentials = null;
			}

			if ((nint)certData != (nint)0)
			{
				CERT_CONTEXT* certCtx = (CERT_CONTEXT*)(void*)certData;
				// certCtxArr points at the local certCtx, a one-element array that stays valid for
				// the whole method. t is set to 1 to go with it.
				CERT_CONTEXT** certCtxArr = &certCtx;
				if (*(nint*)certCtxArr != 0)
				{
					pciSchannelCred.t = 1u;
					pciSchannelCred.b = certCtxArr;
				}
			}

			string localPrincipals = principals;
			// An empty principals string or "*" leaves the algorithm list empty. If any entry
			// contains "CALG_" in any case, every entry is treated as a name and unknown names are
			// dropped. Otherwise each entry is parsed as hex with an optional lower-case "0x"
			// prefix, so "0x6610;660E" gives {0x6610, 0x660E}, and an entry that is not hex throws
			// FormatException.
			if (localPrincipals.Length > 0 && !localPrincipals.Equals("*"))
			{
				string[] principalArray = localPrincipals.Split(';');
				ArrayList principalAlgIDs = new ArrayList();
				bool useNames = localPrincipals.ToUpper().IndexOf("CALG_") >= 0;
				string[] array = principalArray;
				foreach (string algString in array)
				{
					if (useNames)
					{
						uint algNum = 0u;
						string algNameUpper = algString.Trim().ToUpper();
						if (TryGetAlgorithmId(algNameUpper, ref algNum))
						{
							principalAlgIDs.Add(algNum);
						}
					}
					else
					{
						principalAlgIDs.Add(uint.Parse(algString.StartsWith("0x") ? algString.Substring(2) : algString, NumberStyles.HexNumber));
					}
				}
				uint[] paIds = (uint[])principalAlgIDs.ToArray(typeof(uint));
				pciSchannelCred.K = (uint)paIds.Length;
				// The stackalloc block lives until the method returns, so q remains valid for the
				// AcquireCredentialsHandle call. K holds its length.
				uint* paIdsPtr = stackalloc uint[paIds.Length];
				for (int k = 0; k < paIds.Length; k++)
				{
					paIdsPtr[k] = paIds[k];
				}
				pciSchannelCred.q = paIdsPtr;
			}

			secCredentials = new SecHandle();
			// expiry is written through the last pointer. A nonzero err frees the new handle and
			// throws with the text ErrorFormatter.D gives for err.
			int err = SecurityBase.AcquireCredentialsHandle(null, mapper, schProtocol, null, (void*)(&pciSchannelCred), 0u, 0u, secCredentials, (void*)(&expiry));
			if (err != 0)
			{
				if (secCredentials != null)
				{
					SecurityBase.FreeCredentialsHandle(secCredentials);
					secCredentials = null;
				}
				string msg = "Could not acquire security credentials: " + ErrorFormatter.D(err);
				throw new NSSystemException(msg);
			}
			return secCredentials;
		}

		/// <summary>
		/// Exact, case-sensitive matches on the dotted OID string. Any OID not listed is returned
		/// unchanged, so the result is never null for a non-null input.
		/// </summary>
		internal static string MapOidToName(string OID)
		{
			string result;
			if (OID.Equals("1.2.840.113549"))
			{
				result = "RSA";
			}
			else if (OID.Equals("1.2.840.113549.1"))
			{
				result = "PKCS";
			}
			else if (OID.Equals("1.2.840.113549.2"))
			{
				result = "RSA_HASH";
			}
			else if (OID.Equals("1.2.840.113549.3"))
			{
				result = "RSA_ENCRYPT";
			}
			else if (OID.Equals("1.2.840.113549.1.1"))
			{
				result = "PKCS_1";
			}
			else if (OID.Equals("1.2.840.113549.1.2"))
			{
				result = "PKCS_2";
			}
			else if (OID.Equals("1.2.840.113549.1.3"))
			{
				result = "PKCS_3";
			}
			else if (OID.Equals("1.2.840.113549.1.4"))
			{
				result = "PKCS_4";
			}
			else if (OID.Equals("1.2.840.113549.1.5"))
			{
				result = "PKCS_5";
			}
			else if (OID.Equals("1.2.840.113549.1.6"))
			{
				result = "PKCS_6";
			}
			else if (OID.Equals("1.2.840.113549.1.7"))
			{
				result = "PKCS_7";
			}
			else if (OID.Equals("1.2.840.113549.1.8"))
			{
				result = "PKCS_8";
			}
			else if (OID.Equals("1.2.840.113549.1.9"))
			{
				result = "PKCS_9";
			}
			else if (OID.Equals("1.2.840.113549.1.10"))
			{
				result = "PKCS_10";
			}
			else if (OID.Equals("1.2.840.113549.1.12"))
			{
				result = "PKCS_12";
			}
			else if (OID.Equals("1.2.840.113549.1.1.2"))
			{
				result = "RSA_MD2";
			}
			else if (OID.Equals("1.2.840.113549.1.1.3"))
			{
				result = "RSA_MD4";
			}
			else if (OID.Equals("1.2.840.113549.1.1.4"))
			{
				result = "RSA_MD5";
			}
			else if (OID.Equals("1.2.840.113549.1.1.1"))
			{
				result = "RSA_RSA";
			}
			else if (OID.Equals("1.2.840.113549.1.1.5"))
			{
				result = "RSA_SHA1RSA";
			}
			else if (OID.Equals("1.2.840.113549.1.1.6"))
			{
				result = "RSA_SETOAEP_RSA";
			}
			else if (OID.Equals("1.2.840.113549.1.1.11"))
			{
				result = "RSA_SHA256RSA";
			}
			else if (OID.Equals("1.2.840.113549.1.1.12"))
			{
				result = "RSA_SHA384RSA";
			}
			else if (OID.Equals("1.2.840.113549.1.1.13"))
			{
				result = "RSA_SHA512RSA";
			}
			else if (OID.Equals("1.2.840.113549.1.1.14"))
			{
				result = "RSA_SHA224RSA";
			}
			else if (OID.Equals("1.2.840.113549.1.3.1"))
			{
				result = "RSA_DH";
			}
			else if (OID.Equals("1.2.840.113549.1.7.1"))
			{
				result = "RSA_data";
			}
			else if (OID.Equals("1.2.840.113549.1.7.2"))
			{
				result = "RSA_signedData";
			}
			else if (OID.Equals("1.2.840.113549.1.7.3"))
			{
				result = "RSA_envelopedData";
			}
			else if (OID.Equals("1.2.840.113549.1.7.4"))
			{
				result = "RSA_signEnvData";
			}
			else if (OID.Equals("1.2.840.113549.1.7.5"))
			{
				result = "RSA_digestedData";
			}
			else if (OID.Equals("1.2.840.113549.1.7.6"))
			{
				result = "RSA_encryptedData";
			}
			else if (OID.Equals("1.2.840.113549.1.9.1"))
			{
				result = "RSA_emailAddr";
			}
			else if (OID.Equals("1.2.840.113549.1.9.2"))
			{
				result = "RSA_unstructName";
			}
			else if (OID.Equals("1.2.840.113549.1.9.3"))
			{
				result = "RSA_contentType";
			}
			else if (OID.Equals("1.2.840.113549.1.9.4"))
			{
				result = "RSA_messageDigest";
			}
			else if (OID.Equals("1.2.840.113549.1.9.5"))
			{
				result = "RSA_signingTime";
			}
			else if (OID.Equals("1.2.840.113549.1.9.6"))
			{
				result = "RSA_counterSign";
			}
			else if (OID.Equals("1.2.840.113549.1.9.7"))
			{
				result = "RSA_challengePwd";
			}
			else if (OID.Equals("1.2.840.113549.1.9.8"))
			{
				result = "RSA_unstructAddr";
			}
			else if (OID.Equals("1.2.840.113549.1.9.9"))
			{
				result = "RSA_extCertAttrs";
			}
			else if (OID.Equals("1.2.840.113549.1.9.15"))
			{
				result = "RSA_SMIMECapabilities";
			}
			else if (OID.Equals("1.2.840.113549.1.9.15.1"))
			{
				result = "RSA_preferSignedData";
			}
			else if (OID.Equals("1.2.840.113549.3.2"))
			{
				result = "RSA_RC2CBC";
			}
			else if (OID.Equals("1.2.840.113549.3.4"))
			{
				result = "RSA_RC4";
			}
			else if (OID.Equals("1.2.840.113549.3.7"))
			{
				result = "RSA_DES_EDE3_CBC";
			}
			else if (OID.Equals("1.2.840.113549.3.9"))
			{
				result = "RSA_RC5_CBCPad";
			}
			else if (OID.Equals("1.2.840.10046"))
			{
				result = "ANSI_x942";
			}
			else if (OID.Equals("1.2.840.10046.2.1"))
			{
				result = "ANSI_x942_DH";
			}
			else if (OID.Equals("1.2.840.10040"))
			{
				result = "X957";
			}
			else if (OID.Equals("1.2.840.10040.4.1"))
			{
				result = "X957_DSA";
			}
			else if (OID.Equals("1.2.840.10040.4.3"))
			{
				result = "DATA_STRUCTURE";
			}
			else if (OID.Equals("2.5"))
			{
				result = "DS";
			}
			else if (OID.Equals("2.5.8"))
			{
				result = "DSALG";
			}
			else if (OID.Equals("2.5.8.1"))
			{
				result = "DSALG_CRPT";
			}
			else if (OID.Equals("2.5.8.2"))
			{
				result = "DSALG_HASH";
			}
			else if (OID.Equals("2.5.8.3"))
			{
				result = "DSALG_SIGN";
			}
			else if (OID.Equals("2.5.8.1.1"))
			{
				result = "DSALG_RSA";
			}
			else if (OID.Equals("1.3.14"))
			{
				result = "OIW";
			}
			else if (OID.Equals("1.3.14.3.2"))
			{
				result = "OIWSEC";
			}
			else if (OID.Equals("1.3.14.3.2.2"))
			{
				result = "OIWSEC_md4RSA";
			}
			else if (OID.Equals("1.3.14.3.2.3"))
			{
				result = "OIWSEC_md5RSA";
			}
			else if (OID.Equals("1.3.14.3.2.4"))
			{
				result = "OIWSEC_md4RSA2";
			}
			else if (OID.Equals("1.3.14.3.2.6"))
			{
				result = "OIWSEC_desECB";
			}
			else if (OID.Equals("1.3.14.3.2.7"))
			{
				result = "OIWSEC_desCBC";
			}
			else if (OID.Equals("1.3.14.3.2.8"))
			{
				result = "OIWSEC_desOFB";
			}
			else if (OID.Equals("1.3.14.3.2.9"))
			{
				result = "OIWSEC_desCFB";
			}
			else if (OID.Equals("1.3.14.3.2.10"))
			{
				result = "OIWSEC_desMAC";
			}
			else if (OID.Equals("1.3.14.3.2.11"))
			{
				result = "OIWSEC_rsaSign";
			}
			else if (OID.Equals("1.3.14.3.2.12"))
			{
				result = "OIWSEC_dsa";
			}
			else if (OID.Equals("1.3.14.3.2.13"))
			{
				result = "OIWSEC_shaDSA";
			}
			else if (OID.Equals("1.3.14.3.2.14"))
			{
				result = "OIWSEC_mdc2RSA";
			}
			else if (OID.Equals("1.3.14.3.2.15"))
			{
				result = "OIWSEC_shaRSA";
			}
			else if (OID.Equals("1.3.14.3.2.16"))
			{
				result = "OIWSEC_dhCommMod";
			}
			else if (OID.Equals("1.3.14.3.2.17"))
			{
				result = "OIWSEC_desEDE";
			}
			else if (OID.Equals("1.3.14.3.2.18"))
			{
				result = "OIWSEC_sha";
			}
			else if (OID.Equals("1.3.14.3.2.19"))
			{
				result = "OIWSEC_mdc2";
			}
			else if (OID.Equals("1.3.14.3.2.20"))
			{
				result = "OIWSEC_dsaComm";
			}
			else if (OID.Equals("1.3.14.3.2.21"))
			{
				result = "OIWSEC_dsaCommSHA";
			}
			else if (OID.Equals("1.3.14.3.2.22"))
			{
				result = "OIWSEC_rsaXchg";
			}
			else if (OID.Equals("1.3.14.3.2.23"))
			{
				result = "OIWSEC_keyHashSeal";
			}
			else if (OID.Equals("1.3.14.3.2.24"))
			{
				result = "OIWSEC_md2RSASign";
			}
			else if (OID.Equals("1.3.14.3.2.25"))
			{
				result = "OIWSEC_md5RSASign";
			}
			else if (OID.Equals("1.3.14.3.2.26"))
			{
				result = "OIWSEC_sha1";
			}
			else if (OID.Equals("1.3.14.3.2.27"))
			{
				result = "OIWSEC_dsaSHA1";
			}
			else if (OID.Equals("1.3.14.3.2.28"))
			{
				result = "OIWSEC_dsaCommSHA1";
			}
			else if (OID.Equals("1.3.14.3.2.29"))
			{
				result = "OIWSEC_sha1RSASign";
			}
			else if (OID.Equals("1.3.14.7.2"))
			{
				result = "OIWDIR";
			}
			else if (OID.Equals("1.3.14.7.2.1"))
			{
				result = "OIWDIR_CRPT";
			}
			else if (OID.Equals("1.3.14.7.2.2"))
			{
				result = "OIWDIR_HASH";
			}
			else if (OID.Equals("1.3.14.7.2.3"))
			{
				result = "OIWDIR_SIGN";
			}
			else if (OID.Equals("1.3.14.7.2.2.1"))
			{
				result = "OIWDIR_md2";
			}
			else if (OID.Equals("1.3.14.7.2.3.1"))
			{
				result = "OIWDIR_md2RSA";
			}
			else if (OID.Equals("2.16.840.1.101.2.1"))
			{
				result = "INFOSEC";
			}
			else if (OID.Equals("2.16.840.1.101.2.1.1.1"))
			{
				result = "INFOSEC_sdnsSignature";
			}
			else if (OID.Equals("2.16.840.1.101.2.1.1.2"))
			{
				result = "INFOSEC_mosaicSignature";
			}
			else if (OID.Equals("2.16.840.1.101.2.1.1.3"))
			{
				result = "INFOSEC_sdnsConfidentiality";
			}
			else if (OID.Equals("2.16.840.1.101.2.1.1.4"))
			{
				result = "INFOSEC_mosaicConfidentiality";
			}
			else if (OID.Equals("2.16.840.1.101.2.1.1.5"))
			{
				result = "INFOSEC_sdnsIntegrity";
			}
			else if (OID.Equals("2.16.840.1.101.2.1.1.6"))
			{
				result = "INFOSEC_mosaicIntegrity";
			}
			else if (OID.Equals("2.16.840.1.101.2.1.1.7"))
			{
				result = "INFOSEC_sdnsTokenProtection";
			}
			else if (OID.Equals("2.16.840.1.101.2.1.1.8"))
			{
				result = "INFOSEC_mosaicTokenProtection";
			}
			else if (OID.Equals("2.16.840.1.101.2.1.1.9"))
			{
				result = "INFOSEC_sdnsKeyManagement";
			}
			else if (OID.Equals("2.16.840.1.101.2.1.1.10"))
			{
				result = "INFOSEC_mosaicKeyManagement";
			}
			else if (OID.Equals("2.16.840.1.101.2.1.1.11"))
			{
				result = "INFOSEC_sdnsKMandSig";
			}
			else if (OID.Equals("2.16.840.1.101.2.1.1.12"))
			{
				result = "INFOSEC_mosaicKMandSig";
			}
			else if (OID.Equals("2.16.840.1.101.2.1.1.13"))
			{
				result = "INFOSEC_SuiteASignature";
			}
			else if (OID.Equals("2.16.840.1.101.2.1.1.14"))
			{
				result = "INFOSEC_SuiteAConfidentiality";
			}
			else if (OID.Equals("2.16.840.1.101.2.1.1.15"))
			{
				result = "INFOSEC_SuiteAIntegrity";
			}
			else if (OID.Equals("2.16.840.1.101.2.1.1.16"))
			{
				result = "INFOSEC_SuiteATokenProtection";
			}
			else if (OID.Equals("2.16.840.1.101.2.1.1.17"))
			{
				result = "INFOSEC_SuiteAKeyManagement";
			}
			else if (OID.Equals("2.16.840.1.101.2.1.1.18"))
			{
				result = "INFOSEC_SuiteAKMandSig";
			}
			else if (OID.Equals("2.16.840.1.101.2.1.1.19"))
			{
				result = "INFOSEC_mosaicUpdatedSig";
			}
			else if (OID.Equals("2.16.840.1.101.2.1.1.20"))
			{
				result = "INFOSEC_mosaicKMandUpdSig";
			}
			else if (OID.Equals("2.16.840.1.101.2.1.1.21"))
			{
				result = "INFOSEC_mosaicUpdatedInteg";
			}
			else if (OID.Equals("1.2.840.10045.2.1"))
			{
				result = "IdEcPublicKey";
			}
			else
			{
				result = OID;
			}
			return result;
		}

		/// <summary>
		/// True when dN1 occurs in dN2 as is, or in reversed component order. The rebuilt string
		/// drops the leading spaces of each component, joins with ", ", and treats commas inside
		/// quotes as text. For "cn=a, o=b" it builds "o=b, cn=a".
		/// </summary>
		internal static bool ContainsDnValue(string dN1, string dN2)
		{
			if (dN2.IndexOf(dN1) >= 0)
			{
				return true;
			}
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			int len = 0;
			bool inQuote = false;
			for (int i = 0; i < dN1.Length; i++)
			{
				char c = dN1[i];
				if (len == 0 && c == ' ')
				{
					continue;
				}
				if (!inQuote && c == ',')
				{
					len = 0;
					sb.Insert(0, ", ");
					continue;
				}
				if (c == '"')
				{
					inQuote = !inQuote;
				}
				// len counts chars of the current component, and each char is inserted at that
				// offset at the front of the builder. An unquoted comma resets len and pushes ", "
				// in front, which is what reverses the component order.
				sb.Insert(len++, c);
			}
			return dN2.IndexOf(sb.ToString()) >= 0;
		}

		/// <summary>
		/// The name is trimmed and upper-cased here as well, so callers may pass any case. Unknown
		/// names return false and leave algNum unchanged. CALG_SHA and CALG_SHA1 map to the same
		/// value.
		/// </summary>
		internal static bool TryGetAlgorithmId(string algName, ref uint algNum)
		{
			switch (algName.Trim().ToUpper())
			{
				case "CALG_3DES":
					algNum = 0x6603;
					return true;
				case "CALG_3DES_112":
					algNum = 0x6609;
					return true;
				case "CALG_AES":
					algNum = 0x6611;
					return true;
				case "CALG_AES_128":
					algNum = 0x660E;
					return true;
				case "CALG_AES_192":
					algNum = 0x660F;
					return true;
				case "CALG_AES_256":
					algNum = 0x6610;
					return true;
				case "CALG_AGREEDKEY_ANY":
					algNum = 0xAA03;
					return true;
				case "CALG_CYLINK_MEK":
					algNum = 0x660C;
					return true;
				case "CALG_DES":
					algNum = 0x6601;
					return true;
				case "CALG_DESX":
					algNum = 0x6604;
					return true;
				case "CALG_DH_EPHEM":
					algNum = 0xAA02;
					return true;
				case "CALG_DH_SF":
					algNum = 0xAA01;
					return true;
				case "CALG_DSS_SIGN":
					algNum = 0x2200;
					return true;
				case "CALG_ECDH":
					algNum = 0xAA05;
					return true;
				case "CALG_ECDH_EPHEM":
					algNum = 0xAE06;
					return true;
				case "CALG_ECDSA":
					algNum = 0x2203;
					return true;
				case "CALG_ECMQV":
					algNum = 0xA001;
					return true;
				case "CALG_HASH_REPLACE_OWF":
					algNum = 0x800B;
					return true;
				case "CALG_HUGHES_MD5":
					algNum = 0xA003;
					return true;
				case "CALG_HMAC":
					algNum = 0x8009;
					return true;
				case "CALG_KEA_KEYX":
					algNum = 0xAA04;
					return true;
				case "CALG_MAC":
					algNum = 0x8005;
					return true;
				case "CALG_MD2":
					algNum = 0x8001;
					return true;
				case "CALG_MD4":
					algNum = 0x8002;
					return true;
				case "CALG_MD5":
					algNum = 0x8003;
					return true;
				case "CALG_NO_SIGN":
					algNum = 0x2000;
					return true;
				case "CALG_OID_INFO_CNG_ONLY":
					algNum = 0xFFFFFFFF;
					return true;
				case "CALG_OID_INFO_PARAMETERS":
					algNum = 0xFFFFFFFE;
					return true;
				case "CALG_PCT1_MASTER":
					algNum = 0x4C04;
					return true;
				case "CALG_RC2":
					algNum = 0x6602;
					return true;
				case "CALG_RC4":
					algNum = 0x6801;
					return true;
				case "CALG_RC5":
					algNum = 0x660D;
					return true;
				case "CALG_RSA_KEYX":
					algNum = 0xA400;
					return true;
				case "CALG_RSA_SIGN":
					algNum = 0x2400;
					return true;
				case "CALG_SCHANNEL_ENC_KEY":
					algNum = 0x4C07;
					return true;
				case "CALG_SCHANNEL_MAC_KEY":
					algNum = 0x4C03;
					return true;
				case "CALG_SCHANNEL_MASTER_HASH":
					algNum = 0x4C02;
					return true;
				case "CALG_SEAL":
					algNum = 0x6802;
					return true;
				case "CALG_SHA":
					algNum = 0x8004;
					return true;
				case "CALG_SHA1":
					algNum = 0x8004;
					return true;
				case "CALG_SHA_256":
					algNum = 0x800C;
					return true;
				case "CALG_SHA_384":
					algNum = 0x800D;
					return true;
				case "CALG_SHA_512":
					algNum = 0x800E;
					return true;
				case "CALG_SKIPJACK":
					algNum = 0x660A;
					return true;
				case "CALG_SSL2_MASTER":
					algNum = 0x4C05;
					return true;
				case "CALG_SSL3_MASTER":
					algNum = 0x4C01;
					return true;
				case "CALG_SSL3_SHAMD5":
					algNum = 0x8008;
					return true;
				case "CALG_TEK":
					algNum = 0x660B;
					return true;
				case "CALG_TLS1_MASTER":
					algNum = 0x4C06;
					return true;
				case "CALG_TLS1PRF":
					algNum = 0x800A;
					return true;
				default:
					return false;
			}
		}
	}
}

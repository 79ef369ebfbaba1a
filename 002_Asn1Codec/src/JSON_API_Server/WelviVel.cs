/*
 * Wraps native platform calls behind static helpers. MacNative uses CoreFoundation, Security and
 * CFNetwork through P/Invoke for two jobs: evaluating an SSL trust chain built from raw
 * certificate bytes, and reading the system proxy chosen for a URL. IcmpNative routes ICMP echo
 * calls to one of two Windows libraries according to the reported platform, and NativeHelper
 * forwards a call and steps raw pointers past a header struct. MacNative's static constructor runs
 * before any of its members and records whether CoreFoundation could be opened. Its proxy keys
 * stay zero until a GetProxy call finds one missing, resolves them and keeps them for later calls.
 * EvaluateTrust, CreatePolicy and GetProxy release their temporary CoreFoundation objects in
 * finally blocks, so an exception part-way through still frees whatever was already obtained.
 */
#pragma warning disable 1591

namespace JSON_API_Server {

    internal sealed partial class NativeHelper {
        
        /// <summary>
        /// Passes all five arguments through to K unchanged, adding as an extra argument the value
        /// EMT.m computes from second; second goes by ref, so K receives whatever value second
        /// holds after EMT.m returns.
        /// </summary>
        internal static void Call(string first, string second, uint flags, int index, System.IntPtr pointer) {
            K(first, second, flags, index, EMT.m(ref second), pointer);
        }
        
        /// <summary>
        /// Treats the pointer returned by XT.b as an EXO struct and moves one struct past it; in C#
        /// pointer arithmetic, header++ advances by sizeof(EXO) bytes, not by one byte. The
        /// advanced pointer is then handed to EEu.A, whose result is returned.
        /// </summary>
        internal unsafe static System.IntPtr SkipHeader(System.IntPtr pointer) {
            EXO* header = ((EXO*)XT.b(pointer, 126, 54));
            header++;
            System.IntPtr result = EEu.A(header, 846, '͇');
            return result;
        }
        
        /// <summary>
        /// Same stepping as SkipHeader but over an EXB struct, so the pointer moves sizeof(EXB)
        /// bytes before EEu.A converts it.
        /// </summary>
        internal unsafe static System.IntPtr SkipBlockHeader(System.IntPtr pointer) {
            EXB* header = ((EXB*)XT.b(pointer, 344, 272));
            header++;
            System.IntPtr result = EEu.A(header, 464, 'Ǚ');
            return result;
        }
    }

    internal sealed partial class MacNative {
        
        private const string CoreFoundationLibrary = "/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation";
        
        private const string SecurityLibrary = "/System/Library/Frameworks/Security.framework/Security";
        
        private const string SystemLibrary = "/usr/lib/libSystem.dylib";
        
        private const string FoundationLibrary = "/System/Library/Frameworks/Foundation.framework/Versions/C/Foundation";
        
        /// <summary>
        /// Set to true only inside the static constructor, after dlopen of CoreFoundation passes
        /// the FBB.K check; if dlopen throws, the catch leaves it false.
        /// </summary>
        private readonly static bool isAvailable;
        
        /// <summary>
        /// Holds the address dlsym reported for kCFTypeArrayCallBacks, or IntPtr.Zero when the
        /// library could not be opened.
        /// </summary>
        private readonly static System.IntPtr typeArrayCallBacks;
        
        /// <summary>
        /// This and the next two keys are not readonly because GetProxy fills them on demand; once
        /// set, they are shared by every later GetProxy call.
        /// </summary>
        private static System.IntPtr proxyPortNumberKey;
        
        private static System.IntPtr proxyHostNameKey;
        
        private static System.IntPtr proxyTypeKey;
        
        [System.Runtime.InteropServices.DllImportAttribute("/usr/lib/libSystem.dylib", EntryPoint="dlclose")]
        public static extern int DlClose(System.IntPtr handle);
        
        [System.Runtime.InteropServices.DllImportAttribute("/usr/lib/libSystem.dylib", EntryPoint="dlopen")]
        public static extern System.IntPtr DlOpen(string path, int mode);
        
        [System.Runtime.InteropServices.DllImportAttribute("/usr/lib/libSystem.dylib", EntryPoint="dlsym")]
        public static extern System.IntPtr DlSym(System.IntPtr handle, string symbol);
        
        [System.Runtime.InteropServices.DllImportAttribute("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint="CFDataCreate")]
        internal static extern System.IntPtr CFDataCreate(System.IntPtr allocator, System.IntPtr bytes, System.IntPtr length);
        
        [System.Runtime.InteropServices.DllImportAttribute("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint="CFRelease")]
        internal static extern void CFRelease(System.IntPtr handle);
        
        [System.Runtime.InteropServices.DllImportAttribute("/System/Library/Frameworks/Security.framework/Security", EntryPoint="SecCertificateCreateWithData")]
        private static extern System.IntPtr SecCertificateCreateWithData(System.IntPtr allocator, System.IntPtr data);
        
        [System.Runtime.InteropServices.DllImportAttribute("/System/Library/Frameworks/Security.framework/Security", EntryPoint="SecPolicyCreateSSL")]
        private static extern System.IntPtr SecPolicyCreateSSL(bool server, System.IntPtr hostName);
        
        [System.Runtime.InteropServices.DllImportAttribute("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint="CFStringCreateWithCharacters", CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern System.IntPtr CFStringCreateWithCharacters(System.IntPtr allocator, string characters, int length);
        
        [System.Runtime.InteropServices.DllImportAttribute("/System/Library/Frameworks/Security.framework/Security", EntryPoint="SecTrustCreateWithCertificates")]
        private static extern EBF SecTrustCreateWithCertificates(System.IntPtr certificates, System.IntPtr policies, out System.IntPtr trust);
        
        [System.Runtime.InteropServices.DllImportAttribute("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint="CFArrayCreate")]
        private static extern System.IntPtr CFArrayCreate(System.IntPtr allocator, System.IntPtr values, int count, System.IntPtr callBacks);
        
        [System.Runtime.InteropServices.DllImportAttribute("/System/Library/Frameworks/Security.framework/Security", EntryPoint="SecTrustEvaluate")]
        private static extern EBF SecTrustEvaluate(System.IntPtr trust, out EBg result);
        
        [System.Runtime.InteropServices.DllImportAttribute("/System/Library/Frameworks/Foundation.framework/Versions/C/Foundation", EntryPoint="CFURLCreateWithBytes")]
        private static extern System.IntPtr CFURLCreateWithBytes(System.IntPtr allocator, string url, int length, int encoding, System.IntPtr baseUrl);
        
        [System.Runtime.InteropServices.DllImportAttribute("/System/Library/Frameworks/Foundation.framework/Versions/C/Foundation", EntryPoint="CFNetworkCopySystemProxySettings")]
        private static extern System.IntPtr CFNetworkCopySystemProxySettings();
        
        [System.Runtime.InteropServices.DllImportAttribute("/System/Library/Frameworks/Foundation.framework/Versions/C/Foundation", EntryPoint="CFNetworkCopyProxiesForURL")]
        private static extern System.IntPtr CFNetworkCopyProxiesForURL(System.IntPtr url, System.IntPtr proxySettings);
        
        [System.Runtime.InteropServices.DllImportAttribute("/System/Library/Frameworks/Foundation.framework/Versions/C/Foundation", EntryPoint="CFArrayGetValueAtIndex")]
        private static extern System.IntPtr CFArrayGetValueAtIndex(System.IntPtr array, int index);
        
        [System.Runtime.InteropServices.DllImportAttribute("/System/Library/Frameworks/Foundation.framework/Versions/C/Foundation", EntryPoint="CFDictionaryGetValue")]
        private static extern System.IntPtr CFDictionaryGetValue(System.IntPtr dictionary, System.IntPtr key);
        
        [System.Runtime.InteropServices.DllImportAttribute("/System/Library/Frameworks/Foundation.framework/Versions/C/Foundation", EntryPoint="CFNumberGetValue")]
        private static extern bool CFNumberGetValue(System.IntPtr number, int type, out int value);
        
        [System.Runtime.InteropServices.DllImportAttribute("/System/Library/Frameworks/Foundation.framework/Versions/C/Foundation", EntryPoint="CFStringGetLength")]
        private static extern int CFStringGetLength(System.IntPtr text);
        
        [System.Runtime.InteropServices.DllImportAttribute("/System/Library/Frameworks/Foundation.framework/Versions/C/Foundation", EntryPoint="CFStringGetCString")]
        private static extern bool CFStringGetCString(System.IntPtr text, System.IntPtr buffer, int bufferSize, int encoding);
        
        /// <summary>
        /// Every field is reset to zero first, so a failure anywhere leaves a consistent "not
        /// available" state. The library handle is closed right after the symbol lookup, whether or
        /// not DlSym succeeds. Exceptions are swallowed, for example the DllNotFoundException that
        /// arises when libSystem is absent.
        /// </summary>
        static MacNative() {
            isAvailable = false;
            typeArrayCallBacks = System.IntPtr.Zero;
            proxyPortNumberKey = System.IntPtr.Zero;
            proxyHostNameKey = System.IntPtr.Zero;
            proxyTypeKey = System.IntPtr.Zero;
            try {
                System.IntPtr library = DlOpen("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", 0);
                bool notLoaded = !FBB.K(library, System.IntPtr.Zero, 140, 'Ý');
                if (!notLoaded) {
                    try {
                        // Set before the lookup: if DlSym throws, the catch swallows the exception
                        // while the flag stays true.
                        isAvailable = true;
                        typeArrayCallBacks = DlSym(library, "kCFTypeArrayCallBacks");
                    }
                    finally {
                        DlClose(library);
                    }
                }
            }
            catch {
            }
        }
        
        /// <summary>
        /// Each certificate's bytes go through m, and the resulting handles through K, to form the
        /// array passed to SecTrustCreateWithCertificates together with an SSL policy for hostName.
        /// The returned int is the trust result enum cast directly. A null array throws EMp; an
        /// empty array still reaches the native calls with no certificates. The finally releases
        /// every certificate handle, the array, the policy and the trust object, including any that
        /// remain zero because an earlier step threw.
        /// </summary>
        internal static int EvaluateTrust(bool server, string hostName, params byte[][] certificates) {
            if ((certificates == null)) {
                throw new EMp("Certificates should not be null.");
            }
            System.IntPtr[] certificateHandles = new System.IntPtr[certificates.Length];
            System.IntPtr certificateArray = System.IntPtr.Zero;
            System.IntPtr policy = System.IntPtr.Zero;
            System.IntPtr trust = System.IntPtr.Zero;
            try {
                for (int index = 0; index < certificates.Length; index++) {
                    certificateHandles[index] = m(certificates[index]);
                }
                certificateArray = K(certificateHandles);
                policy = CreatePolicy(server, hostName);
                EBF status = SecTrustCreateWithCertificates(certificateArray, policy, out trust);
                // A nonzero status or a failed trust-handle check on EpY.M both end here. The
                // status value is appended to the message to help diagnosis.
                if (status != 0 || EpY.M(trust, System.IntPtr.Zero, 934, 990)) {
                    throw new EMp(("Create SecTrust with certificates failed: " 
                                    + (status + ".")));
                }
                EBg result;
                EBF evaluateStatus = SecTrustEvaluate(trust, out result);
                // Only a status equal to EBF.i counts as success; any other value throws, so the
                // trust result is never returned from a failed evaluation.
                if (evaluateStatus != EBF.i) {
                    throw new EMp(("Evaluate trust failed: " 
                                    + (evaluateStatus + ".")));
                }
                return ((int)(result));
            }
            finally {
                for (int index = 0; index < certificates.Length; index++) {
                    Release(certificateHandles[index]);
                }
                Release(certificateArray);
                Release(policy);
                Release(trust);
            }
        }
        
        internal static bool IsAvailable() {
            return isAvailable;
        }
        
        /// <summary>
        /// Returns a new CFString that the caller owns and must release. A null value throws EMp
        /// before any native call. The CharSet.Unicode import marshals the string as UTF-16
        /// characters, and aR.h supplies the length argument.
        /// </summary>
        internal static System.IntPtr CreateCFString(string value) {
            bool isNull = (value == null);
            if (isNull) {
                throw new EMp("String should not be null.");
            }
            System.IntPtr result = CFStringCreateWithCharacters(System.IntPtr.Zero, value, aR.h<string>(value, '±', 'Ô'));
            return result;
        }
        
        /// <summary>
        /// A null hostName passes IntPtr.Zero to SecPolicyCreateSSL instead of a string. The
        /// temporary CFString is released in the finally both after success and on an exception,
        /// while the returned policy belongs to the caller.
        /// </summary>
        internal static System.IntPtr CreatePolicy(bool server, string hostName) {
            System.IntPtr hostNameString;
            if ((hostName == null)) {
                hostNameString = System.IntPtr.Zero;
            }
            else {
                hostNameString = CreateCFString(hostName);
            }
            try {
                return SecPolicyCreateSSL(server, hostNameString);
            }
            finally {
                Release(hostNameString);
            }
        }
        
        /// <summary>
        /// Writes host and port only when the first proxy CFNetwork returns for url matches the
        /// URL's scheme; every early return leaves both ref arguments as they were. Any failed
        /// lookup throws EMp. The three key fields are resolved lazily from CFNetwork and reused
        /// afterwards. The same encoding value, 1536, is used both to read the URL bytes and to
        /// copy the host and type strings.
        /// </summary>
        internal static void GetProxy(string url, ref string host, ref int port) {
            System.IntPtr urlHandle = System.IntPtr.Zero;
            System.IntPtr proxySettings = System.IntPtr.Zero;
            System.IntPtr proxies = System.IntPtr.Zero;
            System.IntPtr proxy = System.IntPtr.Zero;
            System.IntPtr hostName = System.IntPtr.Zero;
            System.IntPtr typeName = System.IntPtr.Zero;
            System.IntPtr portNumber = System.IntPtr.Zero;
            System.IntPtr hostBuffer = System.IntPtr.Zero;
            System.IntPtr typeBuffer = System.IntPtr.Zero;
            try {
                urlHandle = CFURLCreateWithBytes(System.IntPtr.Zero, url, aR.h<string>(url, 'ɓ', 'ȶ'), 1536, System.IntPtr.Zero);
                if (EpY.M(urlHandle, System.IntPtr.Zero, 438, 462)) {
                    throw new EMp("CFURLCreateWithBytes failed.");
                }
                proxySettings = CFNetworkCopySystemProxySettings();
                if (EpY.M(proxySettings, System.IntPtr.Zero, 296, 336)) {
                    throw new EMp("CFNetworkCopySystemProxySettings failed.");
                }
                proxies = CFNetworkCopyProxiesForURL(urlHandle, proxySettings);
                if (EpY.M(proxies, System.IntPtr.Zero, 377, 257)) {
                    throw new EMp("CFNetworkCopyProxiesForURL failed.");
                }
                // Only index 0 is read; any further proxies in the list are ignored.
                // CFArrayGetValueAtIndex follows the CoreFoundation Get rule, so proxy is not
                // owned and is not released below.
                proxy = CFArrayGetValueAtIndex(proxies, 0);
                if (EpY.M(proxy, System.IntPtr.Zero, 287, 359)) {
                    throw new EMp("CFArrayGetValueAtIndex failed.");
                }
                // The keys are resolved if any one of them is zero. dlsym returns the address of
                // each exported symbol, which npR.Q then turns into the key passed to
                // CFDictionaryGetValue.
                bool keysMissing = (EpY.M(proxyPortNumberKey, System.IntPtr.Zero, 603, 547) 
                            || (EpY.M(proxyHostNameKey, System.IntPtr.Zero, 380, 260) 
                            || EpY.M(proxyTypeKey, System.IntPtr.Zero, 544, 600)));
                if (keysMissing) {
                    System.IntPtr library = DlOpen("/System/Library/Frameworks/CoreServices.framework/Frameworks/CFNetwork.framework/CFNetwork", 0);
                    bool notLoaded = !FBB.K(library, System.IntPtr.Zero, 715, 'ʚ');
                    // If CFNetwork cannot be opened, the keys stay zero and the following key
                    // checks throw, so a later call will try to load them again.
                    if (!notLoaded) {
                        try {
                            proxyPortNumberKey = DlSym(library, "kCFProxyPortNumberKey");
                            proxyHostNameKey = DlSym(library, "kCFProxyHostNameKey");
                            proxyTypeKey = DlSym(library, "kCFProxyTypeKey");
                        }
                        finally {
                            DlClose(library);
                        }
                    }
                }
                // The dictionary lookups are Get calls too, so portNumber, hostName and typeName
                // are never released here.
                portNumber = CFDictionaryGetValue(proxy, npR.Q(proxyPortNumberKey, 175, '¢'));
                if (EpY.M(portNumber, System.IntPtr.Zero, 240, 136) 
                            || EpY.M(proxyPortNumberKey, System.IntPtr.Zero, 108, 20)) {
                    throw new EMp("CFDictionaryGetValue get porNumber failed.");
                }
                hostName = CFDictionaryGetValue(proxy, npR.Q(proxyHostNameKey, 243, 'þ'));
                if (EpY.M(hostName, System.IntPtr.Zero, 692, 716) 
                            || EpY.M(proxyHostNameKey, System.IntPtr.Zero, 330, 306)) {
                    throw new EMp("CFDictionaryGetValue get hostName failed.");
                }
                typeName = CFDictionaryGetValue(proxy, npR.Q(proxyTypeKey, 936, 'Υ'));
                if (EpY.M(typeName, System.IntPtr.Zero, 869, 797) 
                            || EpY.M(proxyTypeKey, System.IntPtr.Zero, 167, 223)) {
                    throw new EMp("CFDictionaryGetValue tet typeName failed.");
                }
                // proxyPort stays 0 if the conversion fails, but that case throws before the value
                // is used.
                int proxyPort = 0;
                bool succeeded = CFNumberGetValue(portNumber, 3, out proxyPort);
                if (!succeeded) {
                    throw new EMp("CFNumberGetValue failed.");
                }
                // One extra byte is reserved for the C string terminator. For example, a
                // 9-character host asks for a 10-byte buffer, and CFStringGetCString fails if the
                // text does not fit.
                int hostLength = (CFStringGetLength(hostName) + 1);
                hostBuffer = Fgu.B(hostLength, 397, 446);
                succeeded = CFStringGetCString(hostName, hostBuffer, hostLength, 1536);
                if (!succeeded) {
                    throw new EMp("CFStringGetCString failed.");
                }
                int typeLength = (CFStringGetLength(typeName) + 1);
                typeBuffer = Fgu.B(typeLength, 196, 247);
                succeeded = CFStringGetCString(typeName, typeBuffer, typeLength, 1536);
                if (!succeeded) {
                    throw new EMp("CFStringGetCString failed.");
                }
                string proxyType = Http2ConnectionState.T<string>(RRS.k(typeBuffer, 729, 766), 158, '¹');
                // A type that passes the FRC.F test with "socks" returns early unless the Fwa.K
                // test on the transformed URL holds, so a SOCKS proxy is reported only for URLs
                // that pass that test.
                if (FRC.F<string, string>(proxyType, "socks", 846, 884) 
                            && !Fwa.K<string, string>(Http2ConnectionState.T<string>(url, 219, 'ü'), "socks", '̪', 873)) {
                    return;
                }
                if (proxyType.EndsWith("https") 
                            && !url.ToLower().StartsWith("https")) {
                    return;
                }
                if (proxyType.EndsWith("http") 
                            && !url.ToLower().StartsWith("http")) {
                    return;
                }
                host = System.Runtime.InteropServices.Marshal.PtrToStringAuto(hostBuffer);
                port = proxyPort;
            }
            finally {
                // Both buffers are freed with FreeHGlobal, and only when an allocation actually
                // happened; the CoreFoundation objects this method created or copied are then
                // released.
                if ((hostBuffer != System.IntPtr.Zero)) {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(hostBuffer);
                }
                if ((typeBuffer != System.IntPtr.Zero)) {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(typeBuffer);
                }
                Release(urlHandle);
                Release(proxySettings);
                Release(proxies);
            }
        }
        
        /// <summary>
        /// Handles that fail the FBB.K check against IntPtr.Zero are skipped, which lets callers
        /// pass fields that were never assigned. Exceptions thrown by CFRelease are swallowed so
        /// that cleanup in a finally block cannot replace the exception already in flight.
        /// </summary>
        private static void Release(System.IntPtr handle) {
            bool isEmpty = !FBB.K(handle, System.IntPtr.Zero, 31, 'N');
            if (!isEmpty) {
                try {
                    CFRelease(handle);
                }
                catch {
                }
            }
        }
    }

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class IcmpNative {
        
        /// <summary>
        /// The "icmp" and "iphlpapi" imports expose the same three entry points; the wrapper
        /// methods below choose one library per call based on the platform.
        /// </summary>
        private const string IcmpLibrary = "icmp";
        
        private const string IphlpapiLibrary = "iphlpapi";
        
        [System.Runtime.InteropServices.DllImportAttribute("icmp", EntryPoint="IcmpCreateFile")]
        public static extern System.IntPtr IcmpCreateFile();
        
        [System.Runtime.InteropServices.DllImportAttribute("iphlpapi", EntryPoint="IcmpCreateFile")]
        public static extern System.IntPtr IphlpIcmpCreateFile();
        
        [System.Runtime.InteropServices.DllImportAttribute("icmp", EntryPoint="IcmpCloseHandle")]
        public static extern bool IcmpCloseHandle(System.IntPtr handle);
        
        [System.Runtime.InteropServices.DllImportAttribute("iphlpapi", EntryPoint="IcmpCloseHandle")]
        public static extern bool IphlpIcmpCloseHandle(System.IntPtr handle);
        
        [System.Runtime.InteropServices.DllImportAttribute("icmp", EntryPoint="IcmpSendEcho")]
        public static extern int IcmpSendEcho(System.IntPtr handle, int destinationAddress, byte[] requestData, short requestSize, ref EBS requestOptions, System.IntPtr replyBuffer, int replySize, int timeout);
        
        [System.Runtime.InteropServices.DllImportAttribute("iphlpapi", EntryPoint="IcmpSendEcho")]
        public static extern int IphlpIcmpSendEcho(System.IntPtr handle, int destinationAddress, byte[] requestData, short requestSize, ref EBS requestOptions, System.IntPtr replyBuffer, int replySize, int timeout);
        
        /// <summary>
        /// Win32NT uses the icmp import and WinCE uses the iphlpapi import. Any other platform
        /// throws SystemException, with REB.T's value in the message, before any native call is
        /// made.
        /// </summary>
        public static System.IntPtr CreateFile() {
            string message;
            System.IntPtr handle;
            switch (RMp.R<System.OperatingSystem>(REB.T(260, 'Ļ'), 1002, 966)) {
                case System.PlatformID.Win32NT:
                    handle = IcmpCreateFile();
                    break;
                case System.PlatformID.WinCE:
                    handle = IphlpIcmpCreateFile();
                    break;
                default:
                    message = string.Format("IcmpCreateFile not supported on current operating system ({0}).", REB.T(231, 'Ø'));
                    throw new System.SystemException(message);
            }
            return handle;
        }
        
        /// <summary>
        /// Uses the same platform dispatch as CreateFile, so a handle should be closed on the
        /// platform that created it. The native boolean is returned unchanged.
        /// </summary>
        public static bool CloseHandle(System.IntPtr handle) {
            string message;
            bool closed;
            switch (RMp.R<System.OperatingSystem>(REB.T(994, 'ϝ'), 581, 617)) {
                case System.PlatformID.Win32NT:
                    closed = IcmpCloseHandle(handle);
                    break;
                case System.PlatformID.WinCE:
                    closed = IphlpIcmpCloseHandle(handle);
                    break;
                default:
                    message = string.Format("IcmpCloseHandle not supported on current operating system ({0}).", REB.T(794, '̥'));
                    throw new System.SystemException(message);
            }
            return closed;
        }
        
        /// <summary>
        /// Follows the same platform dispatch. All arguments are forwarded as given, including
        /// requestOptions by ref, so any change the native call makes to it reaches the caller. The
        /// native reply count is returned without being checked.
        /// </summary>
        public static int SendEcho(System.IntPtr handle, int destinationAddress, byte[] requestData, short requestSize, ref EBS requestOptions, System.IntPtr replyBuffer, int replySize, int timeout) {
            string message;
            int replyCount;
            switch (RMp.R<System.OperatingSystem>(REB.T(505, 'ǆ'), 265, 293)) {
                case System.PlatformID.Win32NT:
                    replyCount = IcmpSendEcho(handle, destinationAddress, requestData, requestSize, ref requestOptions, replyBuffer, replySize, timeout);
                    break;
                case System.PlatformID.WinCE:
                    replyCount = IphlpIcmpSendEcho(handle, destinationAddress, requestData, requestSize, ref requestOptions, replyBuffer, replySize, timeout);
                    break;
                default:
                    message = string.Format("IcmpSendEcho not supported on current operating system ({0}).", REB.T(98, ']'));
                    throw new System.SystemException(message);
            }
            return replyCount;
        }
    }

}
#pragma warning restore 1591

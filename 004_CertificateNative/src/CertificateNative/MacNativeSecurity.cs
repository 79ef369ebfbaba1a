/*
 * Calls macOS CoreFoundation, Security and CFNetwork through P/Invoke to check a certificate chain
 * against an SSL policy and to read the system proxy for a URL. The static constructor opens
 * CoreFoundation once. It records whether that worked and keeps the address of
 * kCFTypeArrayCallBacks, which CreateCFArray passes to each array it makes.
 * ValidateCertificateChain turns each encoded certificate into a native reference, wraps them with
 * CreateCFArray and CreateSecPolicy, and returns the raw trust result. GetSystemProxy looks up the
 * proxy key globals on first use and caches them in static fields. Owned references are handed to
 * Release in finally blocks.
 */
using nsoftware.Sys.Internal.Public;
using System;
using System.Runtime.InteropServices;
namespace CertificateNative {
internal sealed partial class MacNativeSecurity {
    [DllImport("/usr/lib/libSystem.dylib")]
    public static extern int dlclose(IntPtr handle);
    [DllImport("/usr/lib/libSystem.dylib")]
    public static extern IntPtr dlopen(string path, int mode);
    [DllImport("/usr/lib/libSystem.dylib")]
    public static extern IntPtr dlsym(IntPtr handle, string symbol);
    /// <summary>
    /// Stays false if dlopen fails or the static constructor throws, since that exception is
    /// swallowed; IsCoreFoundationLoaded reports this flag.
    /// </summary>
    private static readonly bool coreFoundationLoaded = false;
    /// <summary>
    /// Holds the address of the kCFTypeArrayCallBacks symbol itself, not its contents, which is the
    /// form CFArrayCreate expects for its callbacks argument.
    /// </summary>
    private static readonly IntPtr arrayCallBacks = IntPtr.Zero;
    /// <summary>
    /// Each of these three holds the address of a CFNetwork global variable, filled lazily by
    /// GetSystemProxy; the CFStringRef key is read through that address with Marshal.ReadIntPtr.
    /// </summary>
    private static IntPtr proxyPortNumberKey = IntPtr.Zero;
    private static IntPtr proxyHostNameKey = IntPtr.Zero;
    private static IntPtr proxyTypeKey = IntPtr.Zero;
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation")]
    internal static extern IntPtr CFDataCreate(IntPtr allocator, IntPtr bytes, IntPtr length);
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation")]
    internal static extern void CFRelease(IntPtr cf);
    [DllImport("/System/Library/Frameworks/Security.framework/Security")]
    private static extern IntPtr SecCertificateCreateWithData(IntPtr allocator, IntPtr data);
    [DllImport("/System/Library/Frameworks/Security.framework/Security")]
    private static extern IntPtr SecPolicyCreateSSL(bool server, IntPtr hostName);
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation")]
    private static extern IntPtr CFStringCreateWithCharacters(IntPtr allocator, [MarshalAs(UnmanagedType.LPWStr)] string chars, int length);
    [DllImport("/System/Library/Frameworks/Security.framework/Security")]
    private static extern OsStatus SecTrustCreateWithCertificates(IntPtr certificates, IntPtr policies, out IntPtr trust);
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation")]
    private static extern IntPtr CFArrayCreate(IntPtr allocator, IntPtr values, int count, IntPtr callBacks);
    [DllImport("/System/Library/Frameworks/Security.framework/Security")]
    private static extern OsStatus SecTrustEvaluate(IntPtr trust, out SecTrustResultType result);
    [DllImport("/System/Library/Frameworks/Foundation.framework/Versions/C/Foundation")]
    private static extern IntPtr CFURLCreateWithBytes(IntPtr allocator, string bytes, int length, int encoding, IntPtr baseUrl);
    [DllImport("/System/Library/Frameworks/Foundation.framework/Versions/C/Foundation")]
    private static extern IntPtr CFNetworkCopySystemProxySettings();
    [DllImport("/System/Library/Frameworks/Foundation.framework/Versions/C/Foundation")]
    private static extern IntPtr CFNetworkCopyProxiesForURL(IntPtr url, IntPtr proxySettings);
    [DllImport("/System/Library/Frameworks/Foundation.framework/Versions/C/Foundation")]
    private static extern IntPtr CFArrayGetValueAtIndex(IntPtr array, int index);
    [DllImport("/System/Library/Frameworks/Foundation.framework/Versions/C/Foundation")]
    private static extern IntPtr CFDictionaryGetValue(IntPtr dictionary, IntPtr key);
    [DllImport("/System/Library/Frameworks/Foundation.framework/Versions/C/Foundation")]
    private static extern bool CFNumberGetValue(IntPtr number, int type, out int value);
    [DllImport("/System/Library/Frameworks/Foundation.framework/Versions/C/Foundation")]
    private static extern int CFStringGetLength(IntPtr str);
    [DllImport("/System/Library/Frameworks/Foundation.framework/Versions/C/Foundation")]
        private static extern bool CFStringGetCString(IntPtr str, IntPtr buffer, int bufferSize, int encoding);
    /// <summary>
    /// Any exception, such as libSystem not being found, is caught so type initialization does not
    /// fail and the class stays usable with coreFoundationLoaded false and arrayCallBacks zero.
    /// </summary>
    static MacNativeSecurity() {
        try {
            IntPtr handle=dlopen("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", 0);
            if(handle != IntPtr.Zero) {
                try {
                    coreFoundationLoaded=true;
                    arrayCallBacks=dlsym(handle, "kCFTypeArrayCallBacks");
                    }
                finally {
                    dlclose(handle);
                    }
                }
            }
        catch {
            }
        }
    /// <summary>
    /// Returns the SecTrustResultType from SecTrustEvaluate as an int; a nonzero OSStatus from
    /// creating or evaluating the trust, or a zero trust handle, throws instead of returning.
    /// </summary>
    internal static int ValidateCertificateChain(bool server, string hostName, params byte[][] certificates) {
        if(certificates==null) {
            throw new NSSystemException("Certificates should not be null.");
            }
        IntPtr[] certRefs;
        certRefs=new IntPtr[certificates.Length];
        IntPtr certArray;
        certArray=IntPtr.Zero;
        IntPtr policy;
        policy=IntPtr.Zero;
        IntPtr trust;
        trust=IntPtr.Zero;
        int index;
        OsStatus status;
        SecTrustResultType result;
        int trustResult;
        try {
            for (index=0; index < certificates.Length; index++) {
                certRefs[index]=X(certificates[index]);
                }

            certArray=CreateCFArray(certRefs);
            policy=CreateSecPolicy(server, hostName);
            status=SecTrustCreateWithCertificates(certArray, policy, out trust);
            if(status != 0 || trust == IntPtr.Zero) {
                throw new NSSystemException("Create SecTrust with certificates failed: "+status+".");
                }
            status=SecTrustEvaluate(trust, out result);
            if(status != 0) {
                throw new NSSystemException("Evaluate trust failed: "+status+".");
                }
            trustResult=(int)result;
            }
        finally {
            // References made before an exception are released here too; entries not yet reached
            // are still IntPtr.Zero, which Release skips.
            for (index=0; index < certificates.Length; index++) {
                Release(certRefs[index]);
                }

            Release(certArray);
            Release(policy);
            Release(trust);
            }
        return trustResult;
        }
    /// <summary>
    /// The items array is pinned only during CFArrayCreate, which copies the pointer values; with
    /// the kCFTypeArrayCallBacks address the array retains each item, so callers may release their
    /// own references afterwards, but if that lookup failed arrayCallBacks is zero and nothing is
    /// retained.
    /// </summary>
    internal static IntPtr CreateCFArray(params IntPtr[] items) {
        if(items==null) {
            throw new NSSystemException("Items should not be null.");
            }
        unsafe {
            fixed (IntPtr* itemsPtr=items) {
                IntPtr array;
                array=CFArrayCreate(IntPtr.Zero, (IntPtr)itemsPtr, items.Length, arrayCallBacks);
                return array;
                }
            }
        }
    internal static bool IsCoreFoundationLoaded() {
        bool loaded;
        loaded=coreFoundationLoaded;
        return loaded;
        }
    /// <summary>
    /// The length is value.Length in UTF-16 code units, matching the LPWStr marshalling, so "abc"
    /// passes 3; the caller owns the returned reference.
    /// </summary>
    internal static IntPtr CreateCFString(string value) {
        IntPtr str;
        if(value==null) {
            throw new NSSystemException("String should not be null.");
            }
        str=CFStringCreateWithCharacters(IntPtr.Zero, value, value.Length);
        return str;
        }
    internal static IntPtr CreateSecPolicy(bool server, string hostName) {
        // The host string is released once SecPolicyCreateSSL has returned, and a null host name
        // passes IntPtr.Zero, which Release skips; the caller owns the returned policy.
        IntPtr hostNameRef=hostName==null ? IntPtr.Zero : CreateCFString(hostName);
        try {
            return SecPolicyCreateSSL(server, hostNameRef);
            }
        finally {
            Release(hostNameRef);
            }
        }
    /// <summary>
    /// Writes host and port only when a proxy is found and its type matches the URL scheme; an
    /// early return leaves the caller's values unchanged, and any native failure throws. Only the
    /// first entry of the proxy list is read, and a null url throws at url.Length before any native
    /// call.
    /// </summary>
    internal static void GetSystemProxy(string url, ref string host, ref int port) {
        IntPtr urlRef=IntPtr.Zero, settings=IntPtr.Zero, proxies=IntPtr.Zero, proxy=IntPtr.Zero, portNumber=IntPtr.Zero, hostName=IntPtr.Zero, typeName=IntPtr.Zero, typeBuffer=IntPtr.Zero, hostBuffer=IntPtr.Zero;
        try {
            urlRef=CFURLCreateWithBytes(IntPtr.Zero, url, url.Length, 1536, IntPtr.Zero);
            if(urlRef == IntPtr.Zero) {
                throw new NSSystemException("CFURLCreateWithBytes failed.");
                }
            settings=CFNetworkCopySystemProxySettings();
            if(settings == IntPtr.Zero) {
                throw new NSSystemException("CFNetworkCopySystemProxySettings failed.");
                }
            proxies=CFNetworkCopyProxiesForURL(urlRef, settings);
            if(proxies == IntPtr.Zero) {
                throw new NSSystemException("CFNetworkCopyProxiesForURL failed.");
                }
            // proxy and the values later read from it through CFDictionaryGetValue are borrowed
            // under the CoreFoundation Get rule, so only urlRef, settings and proxies are
            // released.
            proxy=CFArrayGetValueAtIndex(proxies, 0);
            if(proxy == IntPtr.Zero) {
                throw new NSSystemException("CFArrayGetValueAtIndex failed.");
                }
            // Runs only while a key is still missing, so after a full lookup later calls reuse the
            // cached addresses; dlclose here drops only the handle this dlopen returned.
            if(proxyPortNumberKey==IntPtr.Zero || proxyHostNameKey==IntPtr.Zero || proxyTypeKey==IntPtr.Zero) {
                IntPtr network;
                network=dlopen("/System/Library/Frameworks/CoreServices.framework/Frameworks/CFNetwork.framework/CFNetwork", 0);
                if(network != IntPtr.Zero) {
                    try {
                        proxyPortNumberKey=dlsym(network, "kCFProxyPortNumberKey");
                        proxyHostNameKey=dlsym(network, "kCFProxyHostNameKey");
                        proxyTypeKey=dlsym(network, "kCFProxyTypeKey");
                        }
                    finally {
                        dlclose(network);
                        }
                    }
                }
            // Marshal.ReadIntPtr dereferences the symbol address to get the CFStringRef key stored
            // in that global.
            portNumber=CFDictionaryGetValue(proxy, Marshal.ReadIntPtr(proxyPortNumberKey));
            if(portNumber==IntPtr.Zero || proxyPortNumberKey==IntPtr.Zero) {
                throw new NSSystemException("CFDictionaryGetValue get porNumber failed.");
                }
            hostName=CFDictionaryGetValue(proxy, Marshal.ReadIntPtr(proxyHostNameKey));
            if(hostName==IntPtr.Zero || proxyHostNameKey==IntPtr.Zero) {
                throw new NSSystemException("CFDictionaryGetValue get hostName failed.");
                }
            typeName=CFDictionaryGetValue(proxy, Marshal.ReadIntPtr(proxyTypeKey));
            if(typeName==IntPtr.Zero || proxyTypeKey==IntPtr.Zero) {
                throw new NSSystemException("CFDictionaryGetValue tet typeName failed.");
                }
            int portValue=0;
            bool success;
            success=CFNumberGetValue(portNumber, 3, out portValue);
            if(!success) {
                throw new NSSystemException("CFNumberGetValue failed.");
                }
            // One extra byte leaves room for the terminating NUL that CFStringGetCString writes,
            // so a 9-character host name gets a 10-byte buffer.
            int hostLength=CFStringGetLength(hostName)+1;
            hostBuffer=Marshal.AllocHGlobal(hostLength);
            success=CFStringGetCString(hostName, hostBuffer, hostLength, 1536);
            if(!success) {
                throw new NSSystemException("CFStringGetCString failed.");
                }
            int typeLength=CFStringGetLength(typeName)+1;
            typeBuffer=Marshal.AllocHGlobal(typeLength);
            success=CFStringGetCString(typeName, typeBuffer, typeLength, 1536);
            if(!success) {
                throw new NSSystemException("CFStringGetCString failed.");
                }
            string proxyType=Marshal.PtrToStringAuto(typeBuffer).ToLower();
            if(proxyType.EndsWith("socks") && !url.ToLower().StartsWith("socks")) {
                return;
                }
            if(proxyType.EndsWith("https") && !url.ToLower().StartsWith("https")) {
                return;
                }
            if(proxyType.EndsWith("http") && !url.ToLower().StartsWith("http")) {
                return;
                }
            host=Marshal.PtrToStringAuto(hostBuffer);
            port=portValue;
            }
        finally {
            // These buffers come from AllocHGlobal rather than CoreFoundation, so they are freed
            // here; a zero pointer means that allocation was never reached.
            if(hostBuffer != IntPtr.Zero) {
                Marshal.FreeHGlobal(hostBuffer);
                }
            if(typeBuffer != IntPtr.Zero) {
                Marshal.FreeHGlobal(typeBuffer);
                }
            Release(urlRef);
            Release(settings);
            Release(proxies);
            }
        }
    /// <summary>
    /// CFRelease must not be given NULL, so zero handles are skipped; exceptions from the call are
    /// swallowed so cleanup in a finally block does not replace the exception already in flight.
    /// </summary>
    private static void Release(IntPtr cf) {
        if(cf != IntPtr.Zero) {
            try {
                CFRelease(cf);
                }
            catch {
                }
            }
        }
}
}

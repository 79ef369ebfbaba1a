/*
 * Builds, encodes and exports certificates through native calls on Windows crypto structures, and
 * on macOS evaluates certificate trust and reads the system proxy through CoreFoundation, Security
 * and CFNetwork. CertificateHelper2 pins managed arrays and strings, with fixed or a pinned
 * GCHandle, so native code can read or fill them. It turns a false native result into an
 * NSSystemException. MacNativeInterop resolves kCFTypeArrayCallBacks once in its static
 * constructor for CreateCFArray, and caches the CFNetwork proxy key pointers the first time
 * GetSystemProxy finds them. EvaluateCertificateTrust, CreateSslPolicy and GetSystemProxy release
 * the Core Foundation objects they create through SafeRelease in finally blocks.
 */
using nsoftware.Sys.Internal.Public;
using System;
using System.Runtime;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;

namespace CertificateNative{
#region CERT_INFO

	/// <summary>
	/// Static helpers that pin managed buffers and hand their addresses to native structures or
	/// CryptApi calls; a false result from such a call becomes an NSSystemException with a fixed
	/// message.
	/// </summary>
	sealed class CertificateHelper2
	{
		/// <summary>
		/// After this call, b's signature algorithm OID pointer holds the address of a's first
		/// byte. a stays pinned from then on, so the encode call that reads the pointer later
		/// still finds the OID there.
		/// </summary>
		unsafe internal static void SetSignatureAlgorithmOid(byte[] a, ref CERT_INFO b)
		{
			b.SignatureAlgorithm.pszObjId = (byte*)GCHandle.Alloc(a, GCHandleType.Pinned).AddrOfPinnedObject();
		}
	
#endregion

	/// <summary>
	/// Pins a char array of B elements, views its start as a CERT_PUBLIC_KEY_INFO and passes that
	/// address to CryptApi.D with C, D and B by ref; after a true result the struct at that address
	/// is copied into E. B is a value parameter, so anything the call writes to it stays inside
	/// this method.
	/// </summary>
	unsafe internal static void ExportPublicKeyInfo(int B, System.IntPtr C, int D, ref CERT_PUBLIC_KEY_INFO E)
	{
		char[] A = new char[B];
		fixed(char *k = A)
		{
			CERT_PUBLIC_KEY_INFO *b = (CERT_PUBLIC_KEY_INFO*)k;
			Int32 a;
			bool f = CryptApi.D(C, D, 65537, b, ref B);
			if (!f)
			{
				a = Win32Errors.C();
				throw new NSSystemException("Can't export public key.");
			}
			E = (CERT_PUBLIC_KEY_INFO)(*b);
		}
	}

	/// <summary>
	/// Arguments are evaluated left to right, so SetKeyProviderInfo receives b as it was before
	/// GetProvType ran, even if that call changes b through its ref parameter.
	/// </summary>
	internal static void SetKeyProviderInfoByName(string a, string b, uint c, int d, System.IntPtr e)
	{
		SetKeyProviderInfo(a, b, c, d, SMIMECryptProv.GetProvType(ref b), e);
	}

/// <summary>
/// Fills a CryptKeyProviderInfo from c, d, e, f and g, and passes its address to CryptApi.G with h
/// read as a CERT_CONTEXT pointer. Both strings are copied into null-terminated char arrays that
/// stay pinned only until the call returns.
/// </summary>
unsafe internal static void SetKeyProviderInfo(string c, string d, uint e, int f, uint g, System.IntPtr h)
	{
	
		CryptKeyProviderInfo b;

		// a is true when d is null, empty, or has no ':' after its first character, and only
		// otherwise is g replaced. For example "x:y" replaces g, while ":y" and "xy" keep the
		// caller's g. Because d goes by ref, any change GetProvType makes to it is what gets
		// pinned below.
		bool a = d == null || d.Length <= 0 || !(d.IndexOf(':') > 0);
	
		if (!a)
		{
			g = SMIMECryptProv.GetProvType(ref d);
		}
		// Zeroing the struct leaves every field that is not assigned below at zero.
		b = default(CryptKeyProviderInfo);
		// A null c concatenates to just "\0", so a null string reaches native code as an empty
		// null-terminated one; the same holds for d.
		fixed(char *j = (c + "\0").ToCharArray())
		{
			b.N = j;
			fixed(char *k = (d + "\0").ToCharArray())
			{
				b.g = k;
				b.S = g;
				b.l = (uint) f;
				b.F = e;
				a = CryptApi.G((CERT_CONTEXT*) (void*) h, 2, 0, &b);
				if (!a)
				{
					throw new NSSystemException("Can't set key provider info.");
				}
			}
		}
	}

	/// <summary>
	/// D and E are value copies whose local addresses go to the call, so the caller's structs never
	/// change. A null or empty F is pinned as a null pointer, and G is passed by ref so whatever
	/// CryptApi.R writes there reaches the caller.
	/// </summary>
	internal static unsafe void EncodeCertificate(IntPtr B, Int32 C, CERT_INFO D, CRYPT_ALGORITHM_IDENTIFIER E, Byte[] F, ref Int32 G)
	{
		Byte[] A = F;
		fixed (Byte* I = A)
		{
			Boolean H = CryptApi.R(B, C, 1, 2, &D, &E, IntPtr.Zero, I, ref G);
			if (!H)
			{
				throw new NSSystemException("The certificate could not be encoded.");
			}
		}
	}

	internal static unsafe void CreateSigningRequest(IntPtr B, Int32 C, Byte[] D, CERT_REQUEST_INFO E, Byte[] F, Byte[] G, Byte[] H, ref Int32 I)
	{
	
		// An all-zero blob gives the algorithm zero-length parameters.
		CRYPT_BLOB J = default(CRYPT_BLOB);
		// 初始化算法和参数
		CRYPT_ALGORITHM_IDENTIFIER pSignatureAlgorithm = default(CRYPT_ALGORITHM_IDENTIFIER);
		fixed (Byte* A = D)
		{
			pSignatureAlgorithm.pszObjId = A;
		}

		pSignatureAlgorithm.Parameters = J;
	
		// 设置请求信息的数据结构

		CRYPT_BLOB F2;
		CryptAttribute e;

		// Both arrays are required; if either is null, E keeps the attribute fields the caller
		// passed in.
		if (G != null && H != null)
		{
			fixed (Byte* g = H)
			fixed (Byte* h = G)
			{
				// F2 describes G: its length and pinned address.
				F2.cbData = G.Length;
				F2.pbData = (IntPtr)h;
				e.A = g;
				e.Q = 1;
				e.w = &F2;
				E.cAttribute = 1;
				E.rgAttribute = (void*) &e;
			}
		}

		fixed (Byte* i = F)
		{
			Boolean j = CryptApi.R(B, C, 65537, 4, &E, &pSignatureAlgorithm, IntPtr.Zero, i, ref I);

			// 如果签名失败则抛出异常
			if (!j)
			{
				throw new NSSystemException("Cannot create certificate signing request.");
			}
		}
	}

	// 以指定保存格式导出证书
	internal static unsafe Byte[] ExportCertificate(Int32 B, IntPtr C, CRYPT_BLOB D, String E, UInt32 F)
	{
		// 将待输出内容初始化为最大长度的空间
		Byte[] A = new Byte[B];
		// D is a local copy whose cbData starts at the full capacity B. After the call, D.cbData
		// decides how many bytes are kept. With B = 4096 and D.cbData = 1200 afterwards, a
		// 1200-byte array is returned.
		D.cbData = A.Length;

		fixed (Byte* G = A)
		{
			D.pbData = (IntPtr)G;

			// 如果导出操作失败则抛出异常
			Boolean H = CryptApi.j(C, &D, E, null, F);
			if (!H)
			{
				throw new NSSystemException("Can't export certificate.");
			}
		}
	
		// 截取实际大小的空间来保存导出的证书
		Byte[] I = new Byte[D.cbData];
		Array.Copy(A, 0, I, 0, D.cbData);
	
		return I;
	}

	/// <summary>
	/// Reinterprets the first bytes of A as a CERT_REQUEST_INFO and returns a copy, with no parsing
	/// or checks. A must already hold that struct's in-memory layout, at least
	/// sizeof(CERT_REQUEST_INFO) bytes long.
	/// </summary>
	internal static unsafe CERT_REQUEST_INFO DecodeCertRequestInfo(Byte[] A)
	{
		CERT_REQUEST_INFO B;
		fixed (Byte* C = A)
		{
			B = (CERT_REQUEST_INFO)(*(CERT_REQUEST_INFO *)C);
		}
		return B;
	}

	/// <summary>
	/// Moves B forward by one ElementCursorA, that is sizeof(ElementCursorA) bytes, to step through
	/// a native array of those structs; nothing is read or range-checked.
	/// </summary>
	internal static unsafe IntPtr AdvanceLaCursor(IntPtr B)
	{
		ElementCursorA* A = (ElementCursorA*)(void*)B;
		A++;

		return (IntPtr)A;
	}
	

	/// <summary>
	/// Same step as AdvanceLaCursor, but by sizeof(ElementCursorB) bytes.
	/// </summary>
	internal static unsafe IntPtr AdvanceLvCursor(IntPtr B)
	{
		ElementCursorB* A = (ElementCursorB*)(void*)B;
		A++;

		return (IntPtr)A;
	}
}
	/// <summary>   Macos dll.   </summary>
	sealed partial class MacNativeInterop
		{
			// 与具体的库进行链接

			// 关闭dylib句柄
			[DllImport("/usr/lib/libSystem.dylib", EntryPoint = "dlclose")]
public static extern int dlclose(System.IntPtr p0);

// 打开dylib动态库
[DllImport("/usr/lib/libSystem.dylib", EntryPoint = "dlopen")]
public static extern System.IntPtr dlopen(string p0, int p1);

// 从dylib动态库中获取指定的函数指针/常量
[DllImport("/usr/lib/libSystem.dylib", EntryPoint = "dlsym")]
public static extern System.IntPtr dlsym(System.IntPtr p0, string p1);[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFDataCreate")]
			internal static extern System.IntPtr CFDataCreate(System.IntPtr p0, System.IntPtr p1, System.IntPtr p2);

			[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRelease")]
internal static extern void CFRelease(System.IntPtr p0);[DllImport("/System/Library/Frameworks/Security.framework/Security", EntryPoint = "SecCertificateCreateWithData")]
			private static extern System.IntPtr SecCertificateCreateWithData(System.IntPtr p0, System.IntPtr p1);

			[DllImport("/System/Library/Frameworks/Security.framework/Security", EntryPoint = "SecPolicyCreateSSL")]
			private static extern System.IntPtr SecPolicyCreateSSL(bool p0, System.IntPtr p1);

			[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFStringCreateWithCharacters", CharSet = CharSet.Unicode)]
			private static extern System.IntPtr CFStringCreateWithCharacters(System.IntPtr p0, string p1, int p2);

			[DllImport("/System/Library/Frameworks/Security.framework/Security", EntryPoint = "SecTrustCreateWithCertificates")]
			private static extern OsStatus SecTrustCreateWithCertificates(System.IntPtr p0, System.IntPtr p1, out System.IntPtr p2);

			[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFArrayCreate")]
			private static extern System.IntPtr CFArrayCreate(System.IntPtr p0, System.IntPtr p1, int p2, System.IntPtr p3);

			[DllImport("/System/Library/Frameworks/Security.framework/Security", EntryPoint = "SecTrustEvaluate")]
			private static extern OsStatus SecTrustEvaluate(System.IntPtr p0, out SecTrustResult p1);

			/// <summary>
			/// These Core Foundation functions are bound through the Foundation framework path
			/// rather than the CoreFoundation path used above.
			/// </summary>
			[DllImport("/System/Library/Frameworks/Foundation.framework/Versions/C/Foundation", EntryPoint = "CFURLCreateWithBytes")]
			private static extern System.IntPtr CFURLCreateWithBytes(System.IntPtr p0, string p1, int p2, int p3, System.IntPtr p4);

			[DllImport("/System/Library/Frameworks/Foundation.framework/Versions/C/Foundation", EntryPoint = "CFNetworkCopySystemProxySettings")]
			private static extern System.IntPtr CFNetworkCopySystemProxySettings();

			[DllImport("/System/Library/Frameworks/Foundation.framework/Versions/C/Foundation", EntryPoint = "CFNetworkCopyProxiesForURL")]
			private static extern System.IntPtr CFNetworkCopyProxiesForURL(System.IntPtr p0, System.IntPtr p1);

			[DllImport("/System/Library/Frameworks/Foundation.framework/Versions/C/Foundation", EntryPoint = "CFArrayGetValueAtIndex")]
			private static extern System.IntPtr CFArrayGetValueAtIndex(System.IntPtr p0, int p1);

			[DllImport("/System/Library/Frameworks/Foundation.framework/Versions/C/Foundation", EntryPoint = "CFDictionaryGetValue")]
			private static extern System.IntPtr CFDictionaryGetValue(System.IntPtr p0, System.IntPtr p1);

			[DllImport("/System/Library/Frameworks/Foundation.framework/Versions/C/Foundation", EntryPoint = "CFNumberGetValue")]
			private static extern bool CFNumberGetValue(System.IntPtr p0, int p1, out int p2);

			[DllImport("/System/Library/Frameworks/Foundation.framework/Versions/C/Foundation", EntryPoint = "CFStringGetLength")]
			private static extern int CFStringGetLength(System.IntPtr p0);

			[DllImport("/System/Library/Frameworks/Foundation.framework/Versions/C/Foundation", EntryPoint = "CFStringGetCString")]
			private static extern bool CFStringGetCString(System.IntPtr p0, System.IntPtr p1, int p2, int p3);

			/// <summary>   The is mac.   </summary>
			private static readonly bool coreFoundationLoaded;
			/// <summary>   The array cbst.   </summary>
			private static readonly System.IntPtr typeArrayCallBacks;
			/// <summary>   The port number.   </summary>
			private static System.IntPtr proxyPortNumberKey;
			/// <summary>   The host name.   </summary>
			private static System.IntPtr proxyHostNameKey;
			/// <summary>   Type of the proxy.   </summary>
			private static System.IntPtr proxyTypeKey;/// <summary>   Static constructor.   </summary>
			/// <summary>
			/// If any exception is thrown, for example when libSystem cannot be loaded off macOS,
			/// it is swallowed; coreFoundationLoaded then stays false and typeArrayCallBacks stays
			/// zero.
			/// </summary>
			static MacNativeInterop()
			{
				// 是否MAC系统平台
				coreFoundationLoaded = false;

				typeArrayCallBacks = System.IntPtr.Zero;

				// 代理信息
				proxyPortNumberKey = System.IntPtr.Zero;	// 端口号
				proxyHostNameKey = System.IntPtr.Zero;		// 主机名
				proxyTypeKey = System.IntPtr.Zero;	// 代理类型

				// 加载Dylib系统库，以获取到一些函数指针和常量（仅MAC平台）
				try
				{
					System.IntPtr w = dlopen("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", 0);
					if (w != System.IntPtr.Zero)
					{
						try
						{
							// Set as soon as dlopen succeeds, even if the dlsym below returns
							// zero.
							coreFoundationLoaded = true;

							// dlsym yields the address of the callbacks variable, and
							// CreateCFArray passes that address unchanged.
							typeArrayCallBacks = dlsym(w, "kCFTypeArrayCallBacks");
						}
						finally
						{
							dlclose(w);
						}
					}
				}
				// 异常走到这里来吧~
				catch { }
			}

			/// <summary>
			/// Passes each byte array through CreateSecCertificate and collects the results in a
			/// CFArray. It then creates an SSL policy from a and e, builds a SecTrust and evaluates
			/// it, returning the SecTrustResult as an int. Any non-Success status, or a zero trust
			/// handle, throws. An empty i still evaluates an empty array.
			/// </summary>
			internal static int EvaluateCertificateTrust(bool a, string e, params Byte[][] i)	//传进来的是一个二维数组
	{

		if (i == null)
		{
			throw new NSSystemException("Certificates should not be null.");
		}

		// 待转换的证书集
		var d = new IntPtr[i.Length];
		// Every handle starts at zero, so the finally block can release exactly what was created
		// before an exception.
		IntPtr r = IntPtr.Zero;
		IntPtr p = IntPtr.Zero;
		IntPtr k = IntPtr.Zero;

		try
		{
			// 转换证书

			int z;
			for (z = 0; z < i.Length; z++)
			{
				d[z] = CreateSecCertificate(i[z]);
			}

			// 获取证书集合
			r = CreateCFArray(d);


			// 创建SSL策略（可指定主机名）
			p = CreateSslPolicy(a, e);


			// 构建信任对象和信任判断
			OsStatus W;

			W = SecTrustCreateWithCertificates(r, p, out k);
			if (W != OsStatus.Success || k == IntPtr.Zero)
			{
				throw new NSSystemException("Create SecTrust with certificates failed: " + W + ".");
			}



			// 验证并获取返回值
			SecTrustResult V;
			OsStatus evaluateStatus = SecTrustEvaluate(k, out V);
			if (evaluateStatus != OsStatus.Success)
			{
				throw new NSSystemException("Evaluate trust failed: " + evaluateStatus + ".");
			}

			return (Int32)V;
		}
		finally
		{
			// 释放生成的对象
			for (Int32 A = 0; A < i.Length; A++)
			{
				// Entries of d that the conversion loop never reached are still zero, and
				// SafeRelease skips them.
				SafeRelease(d[A]);
			}
			SafeRelease(r);
			SafeRelease(p);
			SafeRelease(k);
		}
	}

	// 创建一个数组对象，可以含有任意任意类型的元素。cbst：数组中元素的类型，数组可以含任意类型的指针。
	internal static unsafe IntPtr CreateCFArray(params IntPtr[] A)
	{
		// The array takes A.Length pointers from pinned A. The caller owns the result and must
		// release it, as EvaluateCertificateTrust does.
		if (A == null)
		{
			throw new NSSystemException("Items should not be null.");
		}

		fixed (IntPtr* B = A)
		{
			return CFArrayCreate(IntPtr.Zero, (IntPtr)B, A.Length, typeArrayCallBacks);
		}
	}

	// 是否MAC系统平台
	internal static Boolean IsCoreFoundationLoaded()
	{
		return coreFoundationLoaded;
	}

	// 将字符串转化为CFStringRef指针
	internal static IntPtr CreateCFString(String A)
	{
		if (A == null)
		{
			throw new NSSystemException("String should not be null.");
		}

		// A.Length counts UTF-16 units, matching the Unicode marshalling of A; the caller owns the
		// returned CFString.
		return CFStringCreateWithCharacters(IntPtr.Zero, A, A.Length);
	}

	// 创建SSL策略，主机名转化为CFStringRef指针
	internal static IntPtr CreateSslPolicy(Boolean A, String B)
	{
		// A null host gives a zero pointer that SafeRelease skips. The temporary CFString is
		// released once the policy exists, and the returned policy belongs to the caller.
		IntPtr C = B == null ? IntPtr.Zero : CreateCFString(B);

		try
		{
			return SecPolicyCreateSSL(A, C);
		}
		finally
		{
			SafeRelease(C);
		}
	}

	// 通过系统的CoreServices.framework.CFNetwork框架函数，来获取本机的HTTPS代理信息
	internal static void GetSystemProxy(String P, ref String n, ref Int32 E)
	{
		// 获取系统代理设置信息
		IntPtr A = IntPtr.Zero;		// URI
		IntPtr F = IntPtr.Zero;		// 系统代理信息
		IntPtr K = IntPtr.Zero;		// 系统代理集
		IntPtr G = IntPtr.Zero;		// 系统代理设置
		IntPtr H = IntPtr.Zero;		// 指定协议的端口号
		IntPtr I = IntPtr.Zero;		// 指定协议的主机名
		IntPtr L = IntPtr.Zero;		// 指定协议的代理类型
		IntPtr W = IntPtr.Zero;		// 主机名缓冲区
		IntPtr Z = IntPtr.Zero;		// 代理类型名称

		// Creates a CFURL from P, copies the system proxy settings, gets the proxies for that URL
		// and reads port, host and type from the first one. n and E change only when every step
		// succeeds and the type suits P; otherwise an exception is thrown or the caller's values
		// stay.
		try
		{
			// 获取URI信息
			A = CFURLCreateWithBytes(IntPtr.Zero, P, P.Length, 1536, IntPtr.Zero);
			if (A == IntPtr.Zero)
			{
				throw new NSSystemException("CFURLCreateWithBytes failed.");
			}


			// 获取系统设置的代理信息
			F = CFNetworkCopySystemProxySettings();
			if (F == IntPtr.Zero)
			{
				throw new NSSystemException("CFNetworkCopySystemProxySettings failed.");
			}


			// 获取指定协议的系统代理设置集
			K = CFNetworkCopyProxiesForURL(A, F);
			if (K == IntPtr.Zero)
			{
				throw new NSSystemException("CFNetworkCopyProxiesForURL failed.");
			}


			// 获取指定协议的系统代理设置
			G = CFArrayGetValueAtIndex(K, 0);
			if (G == IntPtr.Zero)
			{
				throw new NSSystemException("CFArrayGetValueAtIndex failed.");
			}


			// 加载系统的设置字段信息
			if (proxyPortNumberKey == IntPtr.Zero || proxyHostNameKey == IntPtr.Zero || proxyTypeKey == IntPtr.Zero)
			{
				// The keys are looked up only while any of them is still zero, and the ones found
				// stay cached in static fields for later calls.
				IntPtr QCFNetwork = dlopen("/System/Library/Frameworks/CoreServices.framework/Frameworks/CFNetwork.framework/CFNetwork", 0);
				if (QCFNetwork != IntPtr.Zero)
				{
					try
					{
						proxyPortNumberKey = dlsym(QCFNetwork, "kCFProxyPortNumberKey");
						proxyHostNameKey = dlsym(QCFNetwork, "kCFProxyHostNameKey");
						proxyTypeKey = dlsym(QCFNetwork, "kCFProxyTypeKey");
					}
					finally
					{
						dlclose(QCFNetwork);
					}
				}
			}


			// 获取指定协议的端口号
			H = CFDictionaryGetValue(G, Marshal.ReadIntPtr(proxyPortNumberKey));
			// dlsym returns the address of each key variable, so Marshal.ReadIntPtr reads the
			// CFString stored there before the dictionary lookup.
			if (H == IntPtr.Zero || proxyPortNumberKey == IntPtr.Zero)
			{
				throw new NSSystemException("CFDictionaryGetValue get porNumber failed.");
			}

			// 获取指定协议的主机名
			I = CFDictionaryGetValue(G, Marshal.ReadIntPtr(proxyHostNameKey));
			if (I == IntPtr.Zero || proxyHostNameKey == IntPtr.Zero)
			{
				throw new NSSystemException("CFDictionaryGetValue get hostName failed.");
			}

			// 获取指定协议的代理类型
			L = CFDictionaryGetValue(G, Marshal.ReadIntPtr(proxyTypeKey));
			if (L == IntPtr.Zero || proxyTypeKey == IntPtr.Zero)
			{
				throw new NSSystemException("CFDictionaryGetValue tet typeName failed.");
			}


			// 解析端口号信息，转化为int类型
			Int32 i;
			Boolean j = CFNumberGetValue(H, 3, out i);
			if (!j)
			{
				throw new NSSystemException("CFNumberGetValue failed.");
			}


			// 解析代理主机名信息，转化为unicode字符串类型
			var nint = CFStringGetLength(I) + 1;
			// One extra byte is allocated for the terminating null, and the same count is passed
			// as the buffer size.
			W = Marshal.AllocHGlobal(nint);
			j = CFStringGetCString(I, W, nint, 1536);
			if (!j)
			{
				throw new NSSystemException("CFStringGetCString failed.");
			}


			// 解析代理类型信息，转化为unicode字符串类型
			Int32 nint1 = CFStringGetLength(L) + 1;
			Z = Marshal.AllocHGlobal(nint1);
			j = CFStringGetCString(L, Z, nint1, 1536);
			if (!j)
			{
				throw new NSSystemException("CFStringGetCString failed.");
			}



			// 判断代理类型是否是指定协议的代理（支持socks、http、https）
			var s = Marshal.PtrToStringAuto(Z).ToLower();
			// 不支持的代理协议类型
			if (s.EndsWith("socks") && !P.ToLower().StartsWith("socks"))
				return;
			if (s.EndsWith("https") && !P.ToLower().StartsWith("https"))
				return;
			if (s.EndsWith("http")  && !P.ToLower().StartsWith("http"))
				return;


			// 记录代理信息
			n = Marshal.PtrToStringAuto(W);
			// E receives the port only here, after the type check has passed.
			E = i;
		}
		finally
		{
			// 释放已申请的内存
			if (W != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(W);
			}
			if (Z != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(Z);
			}


			// 释放内部对象
			SafeRelease(A);
			SafeRelease(F);
			SafeRelease(K);
		}
	}

	// 释放资源
	private static void SafeRelease(IntPtr A)
	{
		// Zero handles are skipped, and any exception from CFRelease is swallowed, so cleanup in
		// finally blocks cannot fail here.
		if (A != IntPtr.Zero)
		{
			try
			{
				CFRelease(A);
			}
			catch
			{
			}
		}
	}
}
}

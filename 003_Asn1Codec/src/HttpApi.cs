/*
 * Calls the Windows HTTP Server API in httpapi.dll to edit its service configuration: SSL
 * certificate records keyed by IP address and port, and URL reservations keyed by URL prefix. Each
 * public method follows one sequence: HttpInitialize with flag 2, build a managed record, copy it
 * to CoTaskMem with StructureToPtr, pass the pointer and size to a configuration call, free the
 * memory, then HttpTerminate with flag 2. BindSslCertificateToStoreCore and ReplaceUrlAcl set a
 * record, replace one that exists and throw Win32Exception on failure. BindSslCertificate and
 * AddUrlAcl call HttpDeleteServiceConfiguration and ignore its result.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec
{
    internal sealed class HttpApi
    {

        /// <summary>
        /// Pack=2 keeps the two ushorts adjacent, four bytes in all; every method here passes
        /// version 1.0.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=2)]
        public struct HttpVersion
        {
            public ushort Major;
            public ushort Minor;
            public HttpVersion(ushort major, ushort minor)
            {
                this.Major = major;
                this.Minor = minor;
            }
        }

        /// <summary>
        /// Values follow declaration order from 0, so SslCertInfo is 1 and UrlAclInfo is 2; these
        /// integers reach the native calls as ConfigId.
        /// </summary>
        public enum ConfigType
        {
          Invalid,
          SslCertInfo,
          UrlAclInfo,
          Timeouts
        }

        /// <summary>
        /// The methods below pass the literal 2U to HttpInitialize and HttpTerminate, the same
        /// value as InitConfig and TerminateConfig.
        /// </summary>
        public const uint InitConfig = 2U;
        public const uint InitServer = 1U;
        public const uint TerminateConfig = 2U;
        public const uint ConfigSsl = 4U;

        private static int NoError = 0;
        /// <summary>
        /// Win32 code a set call returns when a record with the same key already exists; the set
        /// methods then delete and set again.
        /// </summary>
        private static int ErrorAlreadyExists = 183;

        /// <summary>
        /// SetLastError is on, but every caller here reads the returned status instead of the last
        /// error.
        /// </summary>
        [DllImport("httpapi.dll", EntryPoint="HttpInitialize", SetLastError=true)]
        public static extern uint HttpInitialize(HttpVersion pInit, uint Flags, IntPtr pReserved);

        [DllImport("httpapi.dll", EntryPoint="HttpSetServiceConfiguration", SetLastError=true)]
        public static extern uint HttpSetServiceConfiguration(IntPtr ServiceHandle, HttpApi.ConfigType ConfigId, IntPtr pConfigInformation, int ConfigInformationLength, IntPtr pOverlapped);

        [DllImport("httpapi.dll", EntryPoint="HttpDeleteServiceConfiguration", SetLastError=true)]
        private static extern uint HttpDeleteServiceConfiguration(IntPtr ServiceHandle, HttpApi.ConfigType ConfigId, IntPtr pConfigInformation, int ConfigInformationLength, IntPtr pOverlapped);
        
        [DllImport("httpapi.dll", EntryPoint="HttpTerminate", SetLastError=true)]
        public static extern uint HttpTerminate(uint Flags, IntPtr pReserved);

        /// <summary>
        /// Passes hashed = true, so the record's Timeout field becomes 2.
        /// </summary>
        public static void BindSslCertificateToMyStore(string sIpAddress, int iPort, byte[] byteSslHash)
        {
          HttpApi.BindSslCertificate(sIpAddress, iPort, byteSslHash, true);
        }

        public static void BindSslCertificate(string sIpAddress, int iPort, byte[] byteSslHash, bool hashed)
        {
          int num1 = 0;
          HttpApi.HttpVersion pInit = new HttpApi.HttpVersion((ushort) 1, (ushort) 0);
          int num2 = (int) HttpApi.HttpInitialize(pInit, 2U, IntPtr.Zero);
          // A failed HttpInitialize makes this method return silently.
          if (NoError != num2)
            return;
          HttpApi.SocketAddressHandle ar = new HttpApi.SocketAddressHandle();
          HttpApi.SslConfigRecord ag = new HttpApi.SslConfigRecord();
          System.Net.IPEndPoint ipEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(sIpAddress), iPort);
          // The endpoint's serialized socket address is copied into a pinned array, and its
          // address goes into the record.
          System.Net.SocketAddress socketAddress = ipEndPoint.Serialize();
          byte[] obj = new byte[socketAddress.Size];
          GCHandle gcHandle1 = GCHandle.Alloc((object) obj, GCHandleType.Pinned);
          for (; num1 < socketAddress.Size; ++num1)
            obj[num1] = socketAddress[num1];
          ar.Handle = gcHandle1.AddrOfPinnedObject();
          // Pinning keeps the hash at a fixed address for CertHashPointer. byteSslHash must not be
          // null, because its Length becomes Size.
          GCHandle gcHandle2 = GCHandle.Alloc((object) byteSslHash, GCHandleType.Pinned);
          ag.AppGuid = Guid.NewGuid();
          ag.Flags = 0U;
          if (hashed)
            ag.Timeout = 2U;
          ag.Reserved1 = 0;
          ag.Reserved2 = 0;
          // The store is always "My", and each call gets a fresh AppGuid.
          ag.StoreName = StoreName.My.ToString();
          ag.CertHashPointer = gcHandle2.AddrOfPinnedObject();
          ag.Size = byteSslHash.Length;
          HttpApi.SslBindingInfo structure;
          structure.Config = ag;
          structure.Address = ar;
          // The buffer is sized from SslBindingInfo, and the same size is passed as the length to
          // the configuration call.
          IntPtr ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof (HttpApi.SslBindingInfo)));
          Marshal.StructureToPtr((object) structure, ptr, false);
          // The only configuration call here is a delete, and its status is never checked.
          int num3 = (int) HttpApi.HttpDeleteServiceConfiguration(IntPtr.Zero, HttpApi.ConfigType.SslCertInfo, ptr, Marshal.SizeOf((object) structure), IntPtr.Zero);
          Marshal.FreeCoTaskMem(ptr);
          HttpApi.HttpTerminate(2U, IntPtr.Zero);
        }

        public static void BindSslCertificateToStore(string sIpAddress, int iPort, string sCertStoreName, byte[] byteSslHash)
        {
          HttpApi.BindSslCertificateToStoreCore(sIpAddress, iPort, sCertStoreName, byteSslHash, true);
        }

        /// <summary>
        /// A failed HttpInitialize is not silent here: num3 keeps that code, the block is skipped
        /// and the final check throws it.
        /// </summary>
        public static void BindSslCertificateToStoreCore(string sIpAddress, int iPort, string sCertStoreName, byte[] byteSslHash, bool hashed)
        {
            int num1 = 0;
          HttpApi.HttpVersion pInit = new HttpApi.HttpVersion((ushort) 1, (ushort) 0);
            int num3 = (int)HttpApi.HttpInitialize(pInit, (uint)2, IntPtr.Zero);
            if (NoError == num3)
            {
          HttpApi.SocketAddressHandle ar = new HttpApi.SocketAddressHandle();
            HttpApi.SslConfigRecord ag = new HttpApi.SslConfigRecord();
          System.Net.IPEndPoint ipEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(sIpAddress), iPort);
          System.Net.SocketAddress socketAddress = ipEndPoint.Serialize();
            byte[] numArray1 = new byte[socketAddress.Size];
            GCHandle gcHandle1 = GCHandle.Alloc(numArray1, GCHandleType.Pinned);
            for (; num1 < socketAddress.Size; ++num1)
                numArray1[num1] = socketAddress[num1];
            ar.Handle = gcHandle1.AddrOfPinnedObject();
            GCHandle gcHandle2 = GCHandle.Alloc(byteSslHash, GCHandleType.Pinned);
            ag.Flags = 0U;
          if (hashed)
            ag.Timeout = (uint) 2;
            ag.Reserved1 = 0;
            ag.Reserved2 = 0;
            // The caller picks the store name, for example the "My" that BindSslCertificate uses.
            ag.StoreName = sCertStoreName;
            ag.CertHashPointer = gcHandle2.AddrOfPinnedObject();
            ag.Size = byteSslHash.Length;
          HttpApi.SslBindingInfo structure;
          structure.Config = ag;
          structure.Address = ar;
          IntPtr ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof (HttpApi.SslBindingInfo)));
          Marshal.StructureToPtr((object) structure, ptr, false);
          num3 = (int) HttpApi.HttpSetServiceConfiguration(IntPtr.Zero, HttpApi.ConfigType.SslCertInfo, ptr, Marshal.SizeOf((object) structure), IntPtr.Zero);
          // If a binding for this address and port exists, it is deleted with the same record and
          // set again. A failed delete skips the second set, so the delete's code is thrown.
          if (ErrorAlreadyExists == num3)
          {
            num3 = (int) HttpApi.HttpDeleteServiceConfiguration(IntPtr.Zero, HttpApi.ConfigType.SslCertInfo, ptr, Marshal.SizeOf((object) structure), IntPtr.Zero);
            if (NoError == num3)
              num3 = (int) HttpApi.HttpSetServiceConfiguration(IntPtr.Zero, HttpApi.ConfigType.SslCertInfo, ptr, Marshal.SizeOf((object) structure), IntPtr.Zero);
          }
          Marshal.FreeCoTaskMem(ptr);
          HttpApi.HttpTerminate(2U, IntPtr.Zero);
            }
          // Throws only after the memory is freed and, when initialization succeeded,
          // HttpTerminate has run.
          if (NoError != num3)
            throw new System.ComponentModel.Win32Exception(Convert.ToInt32(num3));
        }

        /// <summary>
        /// Builds a URL reservation record for sUrlPrefix and passes it to
        /// HttpDeleteServiceConfiguration, ignoring the status; a failed HttpInitialize returns
        /// silently.
        /// </summary>
        public static void AddUrlAcl(string sUrlPrefix)
        {
          HttpApi.HttpVersion pInit = new HttpApi.HttpVersion((ushort) 1, (ushort) 0);
          int num = (int) HttpApi.HttpInitialize(pInit, 2U, IntPtr.Zero);
          if (NoError != num)
            return;
          HttpApi.UrlAclConfig hs = new HttpApi.UrlAclConfig();
          hs.Acl = new HttpApi.SecurityParam("");
          hs.Key = new HttpApi.UrlKey(sUrlPrefix);
          IntPtr ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof (HttpApi.UrlAclConfig)));
          Marshal.StructureToPtr((object) hs, ptr, false);
          int num1 = (int) HttpApi.HttpDeleteServiceConfiguration(IntPtr.Zero, HttpApi.ConfigType.UrlAclInfo, ptr, Marshal.SizeOf((object) hs), IntPtr.Zero);
          Marshal.FreeCoTaskMem(ptr);
          HttpApi.HttpTerminate(2U, IntPtr.Zero);
        }

        /// <summary>
        /// sSecDescr is an SDDL string such as BuildSddl returns. The set, delete-and-set-again and
        /// throw steps match BindSslCertificateToStoreCore.
        /// </summary>
        public static void ReplaceUrlAcl(string sUrlPrefix, string sSecDescr)
        {
          HttpApi.HttpVersion pInit = new HttpApi.HttpVersion((ushort) 1, (ushort) 0);
          int num3 = (int) HttpApi.HttpInitialize(pInit, 2U, IntPtr.Zero);
          if (NoError == num3)
          {
          HttpApi.UrlAclConfig hs = new HttpApi.UrlAclConfig();
          HttpApi.UrlKey a = new HttpApi.UrlKey(sUrlPrefix);
          HttpApi.SecurityParam c = new HttpApi.SecurityParam(sSecDescr);
          hs.Acl = c;
          hs.Key = a;
          IntPtr ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof (HttpApi.UrlAclConfig)));
          Marshal.StructureToPtr((object) hs, ptr, false);
          num3 = (int) HttpApi.HttpSetServiceConfiguration(IntPtr.Zero, HttpApi.ConfigType.UrlAclInfo, ptr, Marshal.SizeOf((object) hs), IntPtr.Zero);
          if (ErrorAlreadyExists == num3)
          {
            num3 = (int) HttpApi.HttpDeleteServiceConfiguration(IntPtr.Zero, HttpApi.ConfigType.UrlAclInfo, ptr, Marshal.SizeOf((object) hs), IntPtr.Zero);
            if (NoError == num3)
              num3 = (int) HttpApi.HttpSetServiceConfiguration(IntPtr.Zero, HttpApi.ConfigType.UrlAclInfo, ptr, Marshal.SizeOf((object) hs), IntPtr.Zero);
          }
          Marshal.FreeCoTaskMem(ptr);
          HttpApi.HttpTerminate(2U, IntPtr.Zero);
          }
          if (NoError != num3)
            throw new System.ComponentModel.Win32Exception(Convert.ToInt32(num3));
        }

        public static string BuildSddl(string sAccountName)
        {
          // One allow ACE granting generic execute: "BU" gives "D:(A;;GX;;;BU)". The name is
          // inserted without any escaping.
          return string.Format("D:(A;;GX;;;{0})", sAccountName);
        }

        /// <summary>
        /// Fields marshal in this order, with strings as wide-string pointers. Location and
        /// CertHash are never assigned here, so they marshal as null pointers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
        public struct SslConfigRecord
        {
            public int Size;
          public IntPtr CertHashPointer;
            public System.Guid AppGuid;
          [MarshalAs(UnmanagedType.LPWStr)]
            public string StoreName;
          public uint Flags;
            public int Reserved1;
            public int Reserved2;
          [MarshalAs(UnmanagedType.LPWStr)]
          public string Location;
          [MarshalAs(UnmanagedType.LPWStr)]
          public string CertHash;
          public uint Timeout;
      }

      /// <summary>
      /// Marshal.SizeOf of this struct is the length both URL methods pass.
      /// </summary>
      private struct UrlAclConfig
      {
          public HttpApi.UrlKey Key;
          public HttpApi.SecurityParam Acl;
      }

      [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
      public struct UrlKey
      {
          public UrlKey(string url)
          {
              this.Url = url;
          }

          [MarshalAs(UnmanagedType.LPWStr)]
          public string Url;
      }

      [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
      private struct SecurityParam
      {
          public SecurityParam(string security)
          {
              this.Descriptor = security;
          }

          [MarshalAs(UnmanagedType.LPWStr)]
          public string Descriptor;
      }

      /// <summary>
      /// Both members are embedded by value, the address pointer first and the record after it.
      /// </summary>
      public struct SslBindingInfo
      {
          public HttpApi.SocketAddressHandle Address;
          public HttpApi.SslConfigRecord Config;
      }

      public struct SocketAddressHandle
      {
          /// <summary>
          /// Points at the pinned socket-address bytes; the struct does not hold the bytes
          /// themselves.
          /// </summary>
          public IntPtr Handle;
      }
  }
}

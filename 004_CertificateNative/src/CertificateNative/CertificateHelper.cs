/*
 * Wraps native certificate calls made through Crypt32Native. Each method pins managed buffers,
 * fills interop structs with pointers into them, calls one native entry point and throws
 * NSSystemException when that call reports failure. SetSignatureAlgorithmObjectId prepares a
 * CERT_INFO that EncodeCertificate later encodes. CreateSigningRequest builds its own algorithm
 * identifier and optional attribute before encoding a CERT_REQUEST_INFO. The two Advance methods
 * step an IntPtr one struct forward.
 */
using nsoftware.Sys.Internal.Public;
using System;
namespace CertificateNative {
internal sealed class CertificateHelper {
    /// <summary>
    /// certInfo is taken by ref so the pointer lands in the caller's struct, which is then handed
    /// to EncodeCertificate and read there.
    /// </summary>
    unsafe internal static void SetSignatureAlgorithmObjectId(byte[] objectId, ref CERT_INFO certInfo) {
        // objectId stays pinned from then on, so the encode call that reads the pointer later
        // still finds the object id there.
        certInfo.SignatureAlgorithm.pszObjId=(byte*)System.Runtime.InteropServices.GCHandle.Alloc(objectId, System.Runtime.InteropServices.GCHandleType.Pinned).AddrOfPinnedObject();
        return;
    }
    /// <summary>
    /// size counts chars, so size 300 gives a 600-byte buffer; the native call gets size by ref,
    /// and any value it writes back stays local to this method.
    /// </summary>
    unsafe internal static void ExportPublicKeyInfo(int size, IntPtr provider, int keySpec, ref CERT_PUBLIC_KEY_INFO publicKeyInfo) {
        char[] buffer=new char[size];
        fixed(char* bufferPtr=buffer) {
            CERT_PUBLIC_KEY_INFO* info=(CERT_PUBLIC_KEY_INFO *)bufferPtr;
            int lastError;
            bool success=Crypt32Native.o(provider, keySpec, 65537, info, ref size);
            if (!success) {
                lastError=LastErrorReader.e();
                throw new NSSystemException("Can't export public key.");
                }
            publicKeyInfo=*info;
            }
    }
    /// <summary>
    /// Arguments are evaluated left to right, so SetKeyProviderInfo receives provider as it was
    /// before GetProvType, which takes it by ref, runs.
    /// </summary>
    internal static void SetKeyProviderWithType(string container, string provider, uint flags, int keySpec, IntPtr certContext) {
        SetKeyProviderInfo(container,  provider, flags, keySpec, SMIMECryptProv.GetProvType(ref provider) , certContext);
        }
    unsafe internal static void SetKeyProviderInfo(string container, string provider, uint flags, int keySpec, uint providerType, IntPtr certContext) {
        KeyProviderInfoNative keyInfo;
        // The type is recomputed only for a non-empty provider with a colon after its first
        // character: "A:B" qualifies, while ":B" or null keeps the providerType passed in.
        bool success=provider!=null && provider.Length>0 && provider.IndexOf(':')>0;
        if (success) {
            providerType=SMIMECryptProv.GetProvType(ref provider);
            }
        keyInfo=new KeyProviderInfoNative();
        // Appending "\0" gives the native side terminated UTF-16 text; a null container or
        // provider becomes just the terminator, because concatenating null yields an empty string.
        fixed(char* containerPtr=(container + "\0").ToCharArray()) {
            keyInfo.h=containerPtr;
            fixed(char* providerPtr=(provider + "\0").ToCharArray()) {
                keyInfo.T=providerPtr;
                keyInfo.bq=providerType;
                keyInfo.k=(uint)keySpec;
                keyInfo.U=flags;
                // The call stays inside both fixed blocks because keyInfo holds raw pointers into
                // the pinned char arrays, which are only fixed there.
                success=Crypt32Native.x(( CERT_CONTEXT *)(void *)certContext, 2, 0, &keyInfo);
                if (!success) {
                    throw new NSSystemException("Can't set key provider info.");
                    }
                }
            }
    }
    /// <summary>
    /// certInfo and algorithm are passed by value, so the native call reads local copies;
    /// outputLength goes in and comes back through ref, and a null output array pins as a null
    /// pointer.
    /// </summary>
    unsafe internal static void EncodeCertificate(IntPtr provider, int keySpec, CERT_INFO certInfo, CRYPT_ALGORITHM_IDENTIFIER algorithm, byte[] output, ref int outputLength) {
        fixed (byte*outputPtr=output) {
            bool success= Crypt32Native.w(provider, keySpec, 1, 2, &certInfo, &algorithm, IntPtr.Zero, outputPtr, ref outputLength);

            if (!success) {
                throw new NSSystemException("The certificate could not be encoded.");
                }
            }
    }
    unsafe internal static void CreateSigningRequest(IntPtr provider, int keySpec, byte[] algorithmObjectId, CERT_REQUEST_INFO requestInfo, byte[] output, byte[] attributeValue, byte[] attributeObjectId, ref int outputLength) {
        CRYPT_BLOB parameters;
        parameters=new CRYPT_BLOB();
        CRYPT_ALGORITHM_IDENTIFIER algorithm;
        algorithm=new CRYPT_ALGORITHM_IDENTIFIER();
        fixed (byte*algorithmPtr=algorithmObjectId) {
            algorithm.pszObjId=algorithmPtr;
            }
        algorithm.Parameters=parameters;
        AttributeTypeValue attribute;
        {
            CRYPT_BLOB valueBlob;
            // The attribute is attached only when both value and object id are non-null; otherwise
            // the attribute fields stay as the caller set them, and since requestInfo is a copy
            // the caller's struct never changes.
            bool success=attributeValue!=null && attributeObjectId!=null;
            if (success) {
                fixed (byte*objectIdPtr=attributeObjectId) {
                    fixed (byte*valuePtr=attributeValue) {
                        valueBlob.cbData=attributeValue.Length;valueBlob.pbData=(IntPtr)valuePtr;
                        attribute.h=objectIdPtr;
                        attribute.bt=(int)1;
                        attribute.bu=&valueBlob;
                        requestInfo.cAttribute=1;
                        requestInfo.rgAttribute=(void*)&attribute;
                        }
                    }
                }
            fixed (byte*outputPtr=output) {
                success= Crypt32Native.w(provider, keySpec, 65537, 4, &requestInfo, &algorithm, IntPtr.Zero, outputPtr, ref outputLength);
                if (!success) {
                    throw new NSSystemException("Cannot create certificate signing request.");
                    }
                }
            }
    }
    /// <summary>
    /// blob.cbData starts as the buffer capacity and the result is trimmed to whatever length the
    /// native call leaves there, so size 4096 with 1200 left in cbData returns 1200 bytes.
    /// </summary>
    unsafe internal static byte[] ExportCertificateBytes(int size, IntPtr certStore, CRYPT_BLOB blob, string password, uint flags) {
        byte[] buffer=new byte[size];
        blob.cbData=buffer.Length;
        fixed(byte* bufferPtr=buffer) {
            blob.pbData=(IntPtr)bufferPtr;
            bool success=Crypt32Native.e(certStore, &blob, password, null, flags);
            if (!success) {
                throw new NSSystemException("Can't export certificate.");
                }
            }
        byte[] result;
        result=new byte[blob.cbData];
        Array.Copy(buffer, 0, result, 0, blob.cbData);
        return result;
    }
    unsafe internal static CERT_REQUEST_INFO ReadCertificateRequest(byte[] data) {
        CERT_REQUEST_INFO requestInfo;
        fixed(byte* dataPtr=data) {
            requestInfo=*(CERT_REQUEST_INFO *)dataPtr;
            }
        return requestInfo;
    }
    /// <summary>
    /// Moves the pointer forward by sizeof(CertStructNative) with no bounds check, so repeated
    /// calls walk a contiguous native array.
    /// </summary>
    unsafe static internal IntPtr AdvanceStructPointer(IntPtr pointer) {
        CertStructNative *entry=(CertStructNative *)(void *)pointer;
        entry++;
        IntPtr next;
        next=(IntPtr)(void *)entry;
        return next;
    }
    /// <summary>
    /// Same stepping as AdvanceStructPointer, by sizeof(CertEntryNative).
    /// </summary>
    unsafe static internal IntPtr AdvanceEntryPointer(IntPtr pointer) {
        CertEntryNative *entry=(CertEntryNative *)(void *)pointer;
        entry++;
        IntPtr next;
        next=(IntPtr)(void *)entry;
        return next;
    }
}
}

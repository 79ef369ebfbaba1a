/*
 * Drives SSPI/Schannel security contexts through raw SecBuffer descriptors: handshake steps, alert
 * and shutdown tokens, encryption, decryption and context attribute queries. Each method pins its
 * managed buffers with fixed, points SecBuffer entries into them, wraps them in a SecBufferDesc
 * and passes that to a WinSSL or SecurityBase entry point, returning the native status. A
 * handshake loop calls InitializeClientContext or StepHandshake, sends securityBufferOut onward
 * via ToByteArray and FreeBuffer, and uses ExtractExtraData to keep unconsumed input bytes. Once
 * connected, QueryStreamSizes supplies the header, trailer and body sizes that EncryptBuffer and
 * DecryptBuffer need, and VerifyChainPolicy checks the peer certificate.
 */
using System;
using System.Runtime;
namespace CertificateNative
{
  internal sealed class SchannelHelper
  {
    internal static byte[] CachedBuffer;

    /// <summary>
    /// Builds a one-entry descriptor whose token is the 4-byte value 1 held in a local, and applies
    /// it to phContext; the pointer written into securityBufferIn refers to that local, so it is
    /// valid only during this call.
    /// </summary>
    internal static unsafe int SendShutdownToken(ref nsoftware.Sys.Internal.Public.SecBuffer securityBufferIn, ref nsoftware.Sys.Internal.Public.SecHandle phContext)
    {
      nsoftware.Sys.Internal.Public.SecBufferDesc bufferDesc;
      bufferDesc = new nsoftware.Sys.Internal.Public.SecBufferDesc();
      uint shutdownToken = 1;
      // securityBufferIn is a ref parameter that may live on the heap, so it must be pinned before
      // its address goes into bufferDesc.
      fixed(nsoftware.Sys.Internal.Public.SecBuffer * pFirstBuffer = &securityBufferIn)
      {
        securityBufferIn.pvBuffer = (byte *) (&shutdownToken);
        securityBufferIn.BufferType = 2;
        securityBufferIn.cbBuffer = 4;
        bufferDesc.cBuffers = 1;
        bufferDesc.pBuffers = pFirstBuffer;
        bufferDesc.ulVersion = 0;
        int result;
        result = nsoftware.Sys.Internal.Public.WinSSL.ApplyControlToken.Invoke(phContext, ref bufferDesc);
        return result;
      }
    }

    /// <summary>
    /// Applies an alert token to the context, then runs one more InitializeSecurityContext (client)
    /// or AcceptSecurityContext (server) call so the context can produce its output; a negative
    /// status from ApplyControlToken is returned at once and the second call is skipped.
    /// </summary>
    internal static unsafe int SendAlert(ref nsoftware.Sys.Internal.Public.SecBuffer securityBufferIn, nsoftware.Sys.Internal.Public.SecHandle credentialHandle, nsoftware.Sys.Internal.Public.SecHandle contextHandle, uint contextRequirements, bool server, bool fatal, uint errorCode)
    {
      nsoftware.Sys.Internal.Public.SecBufferDesc bufferDesc;
      bufferDesc = new nsoftware.Sys.Internal.Public.SecBufferDesc();
      fixed(nsoftware.Sys.Internal.Public.SecBuffer * pFirstBuffer = &securityBufferIn)
      {
        nsoftware.Sys.Internal.Public.SCHANNEL_ALERT_TOKEN alert_msg;
        alert_msg = new nsoftware.Sys.Internal.Public.SCHANNEL_ALERT_TOKEN();
        alert_msg.dwTokenType = 2;
        // The alert type is 2 when fatal and 1 otherwise; errorCode becomes the alert number
        // unchanged.
        alert_msg.dwAlertType = fatal ? 2u : 1u;
        alert_msg.dwAlertNumber = errorCode;
        securityBufferIn.pvBuffer = (byte *) (&alert_msg);
        securityBufferIn.BufferType = 2;
        securityBufferIn.cbBuffer = sizeof(nsoftware.Sys.Internal.Public.SCHANNEL_ALERT_TOKEN);
        bufferDesc.cBuffers = 1;
        bufferDesc.pBuffers = pFirstBuffer;
        bufferDesc.ulVersion = 0;
        int status;
        status = nsoftware.Sys.Internal.Public.WinSSL.ApplyControlToken.Invoke(contextHandle, ref bufferDesc);
        if (status < 0)
        {
          return status;
        }

        uint contextAttrOut;
        contextAttrOut = 0;
        ulong tsExpiry;
        tsExpiry = 0;
        if (!server)
        {
          // The same bufferDesc, still pointing at securityBufferIn, is passed as the output
          // descriptor, and no input descriptor is given.
          status = nsoftware.Sys.Internal.Public.SecurityBase.InitializeSecurityContext(credentialHandle, contextHandle, null, contextRequirements, 0, 16u, null, 0, null, &bufferDesc, ref contextAttrOut, ref tsExpiry);
        }
        else
        {
          status = nsoftware.Sys.Internal.Public.SecurityBase.AcceptSecurityContext(credentialHandle, contextHandle, null, contextRequirements, 16u, null, &bufferDesc, ref contextAttrOut, ref tsExpiry);
        }

        return status;
      }
    }

    /// <summary>
    /// Encrypts in place: outgoingData must already hold the plaintext at offset hdrSize and be at
    /// least hdrSize + bodySize + trailerSize long; a negative status throws NSSystemException.
    /// </summary>
    internal static unsafe int EncryptBuffer(byte[] outgoingData, int hdrSize, int trailerSize, int bodySize, nsoftware.Sys.Internal.Public.SecHandle contextHandle)
    {
      nsoftware.Sys.Internal.Public.SecBufferDesc bufferDesc;
      nsoftware.Sys.Internal.Public.SecBuffer[] outBuffers;
      outBuffers = new nsoftware.Sys.Internal.Public.SecBuffer[4];
      fixed(byte * p = outgoingData)
      {
        // Lays the array out as header at 0, body at hdrSize and trailer at hdrSize + bodySize;
        // for example header 5, body 100 and trailer 36 place the body at 5 and the trailer at
        // 105.
        outBuffers[0].pvBuffer = p;
        outBuffers[0].cbBuffer = hdrSize;
        outBuffers[0].BufferType = 7;
        outBuffers[1].pvBuffer = p + hdrSize;
        outBuffers[1].cbBuffer = bodySize;
        outBuffers[1].BufferType = 1;
        outBuffers[2].pvBuffer = p + hdrSize + bodySize;
        outBuffers[2].cbBuffer = trailerSize;
        outBuffers[2].BufferType = 6;
        // The fourth entry is left empty with a null pointer and zero length.
        outBuffers[3].pvBuffer = null;
        outBuffers[3].cbBuffer = 0;
        outBuffers[3].BufferType = 0;
        bufferDesc.ulVersion = 0;
        bufferDesc.cBuffers = 4;
        fixed(nsoftware.Sys.Internal.Public.SecBuffer * pOSB = outBuffers)
        {
          bufferDesc.pBuffers = pOSB;
          int status;
          status = nsoftware.Sys.Internal.Public.WinSSL.EncryptMessage.Invoke(contextHandle, 0, (void *) (&bufferDesc), 0);
          if (!(status >= 0))
          {
            string message;
            message = "Error encrypting data: " + ErrorFormatter.D(status);
            throw new nsoftware.Sys.Internal.Public.NSSystemException(message);
          }
        }

        // Sums the three sizes as they stand after EncryptMessage, since the native call can
        // rewrite cbBuffer; with the sizes above left unchanged the result is 5 + 100 + 36 = 141.
        return outBuffers[0].cbBuffer + outBuffers[1].cbBuffer + outBuffers[2].cbBuffer;
      }
    }

    /// <summary>
    /// Runs one client-side InitializeSecurityContext step; context is null on the first call and
    /// afterwards holds the handle to pass back, while outputBuffer receives the token to send, to
    /// be released later with FreeBuffer.
    /// </summary>
    internal static unsafe int InitializeClientContext(nsoftware.Sys.Internal.Public.SecHandle credentialHandle, string targetName, uint contextRequirements, ref uint contextAttributes, ref ulong expiry, ref nsoftware.Sys.Internal.Public.SecHandle context, byte[] inputData, uint inputBufferType, ref nsoftware.Sys.Internal.Public.SecBuffer outputBuffer)
    {
      nsoftware.Sys.Internal.Public.SecBufferDesc outputDesc;
      outputDesc = new nsoftware.Sys.Internal.Public.SecBufferDesc();
      // The output buffer starts with no pointer and zero length, so whatever it holds after the
      // call comes from the native side.
      outputBuffer.pvBuffer = null;
      outputBuffer.BufferType = 2;
      outputBuffer.cbBuffer = 0;
      fixed(nsoftware.Sys.Internal.Public.SecBuffer * pOutputBuffer = &outputBuffer)
      {
        outputDesc.cBuffers = 1;
        outputDesc.pBuffers = pOutputBuffer;
        outputDesc.ulVersion = 0;
        nsoftware.Sys.Internal.Public.SecHandle phContextOut;
        // SecHandle is compared with null, so it is a reference type: a non-null context is reused
        // as the output handle object, and a new one is made only for the first step.
        phContextOut = ((context == null) ? new nsoftware.Sys.Internal.Public.SecHandle() : context);
        int status;
        status = 0;
        if (inputData == null)
        {
          // With no input data the input descriptor is null, which is how the first message of a
          // handshake is produced.
          status = nsoftware.Sys.Internal.Public.SecurityBase.InitializeSecurityContext(credentialHandle, context, targetName, contextRequirements, 0, 16u, null, 0, phContextOut, &outputDesc, ref contextAttributes, ref expiry);
        }
        else
        {
          fixed(byte * p = inputData)
          {
            nsoftware.Sys.Internal.Public.SecBuffer inputBuffer;
            inputBuffer = new nsoftware.Sys.Internal.Public.SecBuffer();
            // A single input buffer spans the whole inputData array and uses the caller's
            // inputBufferType.
            inputBuffer.BufferType = inputBufferType;
            inputBuffer.cbBuffer = inputData.Length;
            inputBuffer.pvBuffer = p;
            nsoftware.Sys.Internal.Public.SecBufferDesc securityBufferDesc;
            securityBufferDesc = new nsoftware.Sys.Internal.Public.SecBufferDesc();
            securityBufferDesc.cBuffers = 1;
            securityBufferDesc.pBuffers = &inputBuffer;
            securityBufferDesc.ulVersion = 0;
            status = nsoftware.Sys.Internal.Public.SecurityBase.InitializeSecurityContext(credentialHandle, context, targetName, contextRequirements, 0, 16u, &securityBufferDesc, 0, phContextOut, &outputDesc, ref contextAttributes, ref expiry);
          }

        }

        // context is replaced whatever the status, so after the first step it always refers to the
        // handle object passed as the output handle.
        context = phContextOut;
        return status;
      }
    }

    /// <summary>
    /// Exposes the native buffer address as an nint so managed code can hold or compare it without
    /// unsafe code.
    /// </summary>
    internal static unsafe nint GetBufferPointer(nsoftware.Sys.Internal.Public.SecBuffer input)
    {
      nint result;
      result = (nint) ((void *) (input.pvBuffer));
      return result;
    }

    /// <summary>
    /// Hands pvBuffer to FreeContextBuffer; use it only on buffers the native side filled, such as
    /// outputs of the handshake calls, and only once per buffer.
    /// </summary>
    internal static unsafe void FreeBuffer(nsoftware.Sys.Internal.Public.SecBuffer output)
    {
      nsoftware.Sys.Internal.Public.SecurityBase.FreeContextBuffer((void *) output.pvBuffer);
    }

    /// <summary>
    /// Copies cbBuffer bytes from native memory into a new managed array through
    /// NativeMethods.CopyMemory, so the platform check and its exception apply here too.
    /// </summary>
    internal static unsafe byte[] ToByteArray(nsoftware.Sys.Internal.Public.SecBuffer input)
    {
      byte[] buffer;
      buffer = new byte[input.cbBuffer];
      fixed(byte * p = buffer)
      {
        NativeMethods.CopyMemory(p, input.pvBuffer, input.cbBuffer);
      }

      return buffer;
    }

    /// <summary>
    /// Feeds the received bytes buffer[start, end) to one Accept (server) or Initialize (client)
    /// step; securityBuffer needs at least two entries and keeps the input layout so
    /// ExtractExtraData can read it afterwards.
    /// </summary>
    internal static unsafe int StepHandshake(byte[] buffer, nsoftware.Sys.Internal.Public.SecBuffer[] securityBuffer, uint contextRequirements, nsoftware.Sys.Internal.Public.SecHandle credentialHandle, bool server, int end, int start, ref nsoftware.Sys.Internal.Public.SecBuffer securityBufferOut, ref nsoftware.Sys.Internal.Public.SecHandle phNewContext, ref uint contextAttributes, ref ulong expiry)
    {
      nsoftware.Sys.Internal.Public.SecBufferDesc inputDesc;
      nsoftware.Sys.Internal.Public.SecBufferDesc outputDesc;
      int status;
      fixed(byte * p = buffer)
      {
        securityBuffer[0].pvBuffer = p + start;
        securityBuffer[0].cbBuffer = end - start;
        securityBuffer[0].BufferType = 2;
        // The second input entry starts empty so the native call can report in it any bytes it did
        // not consume.
        securityBuffer[1].pvBuffer = null;
        securityBuffer[1].cbBuffer = 0;
        securityBuffer[1].BufferType = 0;
        fixed(nsoftware.Sys.Internal.Public.SecBuffer * PtrSecBuffer = securityBuffer)
        {
          inputDesc.cBuffers = 2;
          inputDesc.pBuffers = PtrSecBuffer;
          inputDesc.ulVersion = 0;
          securityBufferOut.pvBuffer = null;
          securityBufferOut.BufferType = 2;
          securityBufferOut.cbBuffer = 0;
          fixed(nsoftware.Sys.Internal.Public.SecBuffer * pOutputBuffer = &securityBufferOut)
          {
            outputDesc.cBuffers = 1;
            outputDesc.pBuffers = pOutputBuffer;
            outputDesc.ulVersion = 0;
            nsoftware.Sys.Internal.Public.SecHandle phNewContextOut;
            // As in InitializeClientContext, a null phNewContext means this is the first step and
            // a fresh handle object is created; phNewContext is replaced with it whatever the
            // status.
            phNewContextOut = ((phNewContext == null) ? new nsoftware.Sys.Internal.Public.SecHandle() : phNewContext);
            if (server)
            {
              status = nsoftware.Sys.Internal.Public.SecurityBase.AcceptSecurityContext(credentialHandle, phNewContext, &inputDesc, contextRequirements, 16u, phNewContextOut, &outputDesc, ref contextAttributes, ref expiry);
            }
            else
            {
              status = nsoftware.Sys.Internal.Public.SecurityBase.InitializeSecurityContext(credentialHandle, phNewContext, null, contextRequirements, 0, 16u, &inputDesc, 0, phNewContextOut, &outputDesc, ref contextAttributes, ref expiry);
            }

            phNewContext = phNewContextOut;
          }
        }
      }

      return status;
    }

    /// <summary>
    /// Copies input bytes that the last step left unconsumed to buffer at offset and advances
    /// offset by their count; nothing is copied unless the second entry has type 5 and a positive
    /// length.
    /// </summary>
    internal static unsafe void ExtractExtraData(byte[] buffer, nsoftware.Sys.Internal.Public.SecBuffer[] inputBuffers, ref int offset)
    {
      fixed(byte * p = buffer)
      {
        bool noExtraData;
        noExtraData = inputBuffers[1].BufferType != 5;
        if (!noExtraData)
        {
          noExtraData = !(inputBuffers[1].cbBuffer > 0);
        }

        if (!noExtraData)
        {
          byte * p2;
          p2 = p + offset;
          byte * p3;
          // The unconsumed bytes are the tail of the first input region: with that region 100
          // bytes long and 20 left over, the copy starts 80 bytes into it and offset grows by 20.
          p3 = inputBuffers[0].pvBuffer + inputBuffers[0].cbBuffer - inputBuffers[1].cbBuffer;
          NativeMethods.CopyMemory(p2, p3, inputBuffers[1].cbBuffer);
          offset += inputBuffers[1].cbBuffer;
        }
      }

    }

    /// <summary>
    /// Pins the caller's struct and lets QueryContextAttributes fill it in place with attribute 90;
    /// the status is returned, not checked.
    /// </summary>
    internal static unsafe int QueryConnectionInfo(nsoftware.Sys.Internal.Public.SecHandle phContext, ref nsoftware.Sys.Internal.Public.SecPkgContext_ConnectionInfo pConnectionInfo)
    {
      fixed(nsoftware.Sys.Internal.Public.SecPkgContext_ConnectionInfo * PConnInfo = &pConnectionInfo)
      {
        int result;
        result = nsoftware.Sys.Internal.Public.SecurityBase.QueryContextAttributes(phContext, 90u, (void *) PConnInfo);
        return result;
      }
    }

    /// <summary>
    /// Fills pStreamSizes in place; these sizes are the header, trailer and body limits that
    /// EncryptBuffer's layout depends on.
    /// </summary>
    internal static unsafe int QueryStreamSizes(nsoftware.Sys.Internal.Public.SecHandle contextHandle, ref nsoftware.Sys.Internal.Public.SecPkgContext_StreamSizes pStreamSizes)
    {
      fixed(nsoftware.Sys.Internal.Public.SecPkgContext_StreamSizes * pSS = &pStreamSizes)
      {
        int result;
        result = nsoftware.Sys.Internal.Public.SecurityBase.QueryContextAttributes(contextHandle, 4u, (void *) pSS);
        return result;
      }
    }

    /// <summary>
    /// QueryContextAttributes writes a pointer into the local certContext through its address, and
    /// that pointer is handed back through pCertContext.
    /// </summary>
    internal static unsafe int QueryCertificate(nsoftware.Sys.Internal.Public.SecHandle contextHandle, ref nint pCertContext)
    {
      nsoftware.Sys.Internal.Public.CERT_CONTEXT *certContext;
      certContext = (nsoftware.Sys.Internal.Public.CERT_CONTEXT *) ((void *) pCertContext);
      int status;
      status = nsoftware.Sys.Internal.Public.SecurityBase.QueryContextAttributes(contextHandle, 83u, (void *) (& certContext));
      pCertContext = (nint) ((void *) certContext);
      return status;
    }

    /// <summary>
    /// Fills the chain-policy structs on the stack, calls CertChainNative.P with them and the
    /// certificate context pCtx, and returns its result, with details written into policyStatus.
    /// </summary>
    internal static unsafe bool VerifyChainPolicy(string commonName, nint pCtx, uint type, int flags, ref nsoftware.Sys.Internal.Public.CERT_CHAIN_POLICY_STATUS policyStatus)
    {
      ChainPolicyParams policyParams;
      ChainPolicyRequest sslExtraChainPara;
      fixed(char * pCommonName = commonName)
      {
        policyParams.U = sizeof(ChainPolicyParams);
        policyParams.W = type;
        policyParams.O = 0;
        // When the high bit of flags is set, R is null instead of the pinned commonName; a null
        // commonName also pins to a null pointer.
        policyParams.R = (((uint) flags & 2147483648) != 0) ? null : pCommonName;
        sslExtraChainPara.v = sizeof(ChainPolicyRequest);
        sslExtraChainPara.c = flags;
        sslExtraChainPara.S = (void *) (& policyParams);
        // cbSize is set and every other status field is zeroed so that only the native call fills
        // them.
        policyStatus.cbSize = sizeof(nsoftware.Sys.Internal.Public.CERT_CHAIN_POLICY_STATUS);
        policyStatus.dwError = 0;
        policyStatus.lChainIndex = 0;
        policyStatus.lElementIndex = 0;
        policyStatus.pvExtraPolicyStatus = null;
        fixed(nsoftware.Sys.Internal.Public.CERT_CHAIN_POLICY_STATUS * PolicyStatus = &policyStatus)
        {
          bool result;
          // pCommonName is valid only inside the fixed block, so the call must stay within it.
          result = CertChainNative.P((void *) (nint) (4), (void *) pCtx, (void *) (& sslExtraChainPara), (void *) PolicyStatus);
          return result;
        }
      }
    }

    /// <summary>
    /// Decrypts buffer[start, end) in place and returns the DecryptMessage status without throwing;
    /// inputBuffers needs at least four entries, and afterwards they describe the decrypted data
    /// and any leftover bytes.
    /// </summary>
    internal static unsafe int DecryptBuffer(nsoftware.Sys.Internal.Public.SecBuffer[] inputBuffers, nsoftware.Sys.Internal.Public.SecHandle contextHandle, byte[] buffer, int start, int end)
    {
      nsoftware.Sys.Internal.Public.SecBufferDesc bufferDesc;
      fixed(byte * p = buffer)
      {
        inputBuffers[0].pvBuffer = p + start;
        inputBuffers[0].cbBuffer = end - start;
        inputBuffers[0].BufferType = 1;
        // The last three entries start empty so the native call can fill them in with the parts it
        // finds in the data.
        inputBuffers[1].pvBuffer = null;
        inputBuffers[1].cbBuffer = 0;
        inputBuffers[1].BufferType = 0;
        inputBuffers[2].pvBuffer = null;
        inputBuffers[2].cbBuffer = 0;
        inputBuffers[2].BufferType = 0;
        inputBuffers[3].pvBuffer = null;
        inputBuffers[3].cbBuffer = 0;
        inputBuffers[3].BufferType = 0;
        bufferDesc.ulVersion = 0;
        bufferDesc.cBuffers = 4;
        fixed(nsoftware.Sys.Internal.Public.SecBuffer * pInputBuffers = inputBuffers)
        {
          bufferDesc.pBuffers = pInputBuffers;
          int result;
          result = nsoftware.Sys.Internal.Public.WinSSL.DecryptMessage.Invoke(contextHandle, (void *) (&bufferDesc), 0, null);
          return result;
        }
      }
    }
  }
}

/*
 * A request parser that supplies no feed: ParseRequest forwards to GetFeed, which returns null, so
 * no metadata item is produced. The static helpers each forward to one library call or property: a
 * database parameter by index, adding an encoded certificate to a store, a certificate's issuer
 * blob, and a process id.
 */
using System;
using System.Data.Common;
using System.Diagnostics;
using nsoftware.Sys.Internal.Public;
using MelmeTro;
using XmlParserBase = Asn1Codec.ResponseWriter3;
using AnnotationSource = Asn1Codec.FeedElement;
using FeedContext = Asn1Codec.RequestContext;

namespace Ciphers
{
	internal sealed class SystemHelpers : XmlParserBase
	{
		//-------------------------------------------------+
		// XmlParserBase implementation
		//-------------------------------------------------+
		public AnnotationSource GetFeed(FeedContext r, RequestReader call)
		{
			return null;

			// nothing to implement - we don't do metadata here.
		}

		internal static DbParameter CreateParameter<T0>(T0 parameters, int index, char key, int salt) where T0 : DbParameterCollection
		{
			return parameters[index];
		}

		/// <summary>
		/// The certificate context produced by the store call reaches the caller through the ref
		/// argument.
		/// </summary>
		internal static void AddCertificate(IntPtr store, byte[] encoded, int length, ref IntPtr context, int key, char salt)
		{
			CertLib.AddEncodedCertToStore(store, encoded, length, ref context);
		}

		internal static CRYPT_BLOB GetIssuerBlob(IntPtr certificate, int key, int salt)
		{
			return CertMgrLib.GetIssuerBlob(certificate);
		}

		internal static int GetProcessId<T0>(T0 process, short key, int salt) where T0 : Process
		{
			return process.Id;
		}
		AnnotationSource XmlParserBase.ParseRequest(FeedContext context, RequestReader request)
		{
			return GetFeed(context, request);
		}
	}
}

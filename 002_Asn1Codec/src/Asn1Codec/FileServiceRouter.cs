/*
 * Routes every file operation to a backend chosen from the path or URI it is given: FileService2,
 * an HTTP(S) service, a service for the mscs/mscss schemes, or one for s3/s3s. Each public method
 * calls agreed with its source path, gets a newly created service and forwards the same arguments,
 * so no backend is kept between calls. Only FileService2 receives the RequestContext. Strings that
 * do not parse as a URI go to FileService2, and unrecognised schemes throw NotSupportedException.
 */
using System;
using System.IO;

using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec
{
    internal sealed class FileServiceRouter : FileService, MIRORELFileService
    {
        const string self = "SP";
		public const char ReadMode = 'r';
		public const char WriteMode = 'w'; 
		public const char AppendMode = '+';
        public const char OpenFlag = 'f';

        /// <summary>
        /// Request context passed to FileService2 whenever that backend is chosen.
        /// </summary>
        RequestContext decome;

        public FileServiceRouter(RequestContext d)
        {
            this.decome = d;
        }

        public Stream Open(string strSource, string strMode, bool bFlag)
        {
            return this.agreed(strSource).Open(strSource, strMode, bFlag);
        }

        public Stream OpenWrite(string strSource, string strOutMode, bool bFlag)
        {
            return this.agreed(strSource).OpenWrite(strSource, strOutMode, bFlag);
        }

        public void Move(string strSource, string strDest)
        {
            this.agreed(strSource).Move(strSource, strDest);
        }

        /// <summary>
        /// This and the other methods that cast the chosen service to FileService throw
        /// InvalidCastException when the backend is not a FileService.
        /// </summary>
        public void CopyTo(string strSource, string strData, string strFine)
        {
            ((FileService) agreed(strSource)).CopyTo(strSource, strData, strFine);
        }

        public void Delete(string strSource)
        {
            this.agreed(strSource).Delete(strSource);
        }

        /// <summary>
        /// Both paths are resolved, so an unsupported destination scheme throws before anything
        /// moves; the move itself is carried out by the source path's service.
        /// </summary>
        public void MoveTo(string strSource, string strDest, string strOverwrite)
        {
            FileService source = (FileService) agreed(strSource);
            FileService dest = (FileService) agreed(strDest);
            source.MoveTo(strSource, strDest, strOverwrite);
        }

        public void Rename(string strSource, string strData)
        {
            ((FileService) this.agreed(strSource)).Rename(strSource, strData);
        }

        public void CreateDir(string strPath)
        {
            this.agreed(strPath).CreateDir(strPath);
        }

        public void ReplaceFile(string strSource, string strData)
        {
            ((FileService) this.agreed(strSource)).ReplaceFile(strSource, strData);
        }

        public string GetFileName(string strData)
        {
            return (this.agreed(strData)).GetFileName(strData);
        }

        public long GetLastModified(string strSource)
        {
            return this.agreed(strSource).GetLastModified(strSource);
        }

        /// <summary>
        /// Chooses and creates the backend for one path. A parsed Uri goes to FileService2 unless
        /// DispatchRun returns true and S returns false; only then are schemes compared. http and
        /// https select HttpFileService, and mscs and mscss select AzureFileService. s3 and s3s are
        /// compared directly against Uri.Scheme with ==.
        /// </summary>
        MIRORELFileService agreed(string strSourceDestination)
        {
            Uri uriTemp = null;
            MIRORELFileService service;
            if (ProxyIDataAccess.TryCreateUri<string>(strSourceDestination, UriKind.RelativeOrAbsolute, ref uriTemp, 101, 9))
            {
                if (!(Poly1305Mac.DispatchRun<Uri>(uriTemp, 384, 419) && !DoubleHelper.S<Uri>(uriTemp, 'ǝ', 429)))
                {
                    service = new FileService2(this.decome);
                }
                else if (MelmeTro.unauth_rst.StringsEqual<string, string>(ConnectionManager.ResolveUriSegment<Uri>(uriTemp, 587, 541), Uri.UriSchemeHttp, 506, 388)
                    || MelmeTro.unauth_rst.StringsEqual<string, string>(ConnectionManager.ResolveUriSegment<Uri>(uriTemp, 777, 863), Uri.UriSchemeHttps, 609, 543))
                {
                    service = new Ciphers.HttpFileService();
                }
                else if (MelmeTro.unauth_rst.StringsEqual<string, string>(ConnectionManager.ResolveUriSegment<Uri>(uriTemp, 753, 679), "mscs", 969, 951)
                    || MelmeTro.unauth_rst.StringsEqual<string, string>(ConnectionManager.ResolveUriSegment<Uri>(uriTemp, 376, 302), "mscss", 364, 274))
                {
                    service = new Ciphers.AzureFileService();
                }
                else if (uriTemp.Scheme == "s3" || uriTemp.Scheme == "s3s")
                {
                    service = new Ciphers.StreamFileService();
                }
                else
                {
                    throw new NotSupportedException("URI scheme not supported by File Service");
                }
            }
            else
            {
                service = new FileService2(this.decome);
            }
            return service;
        }

        public ServerInfo[] ListFiles(string strSource, string strPattern, string dirsQuery)
        {
            return ((FileService) this.agreed(strSource)).ListFiles(strSource, strPattern, dirsQuery);
        }

        public bool FileExists(string strSource, string strQuery)
        {
            return ((FileService) this.agreed(strSource)).FileExists(strSource, strQuery);
        }

        public string ReadText(string strSource, string strQuery)
        {
            return ((FileService) this.agreed(strSource)).ReadText(strSource, strQuery);
        }

        public string GetMimeType(string d)
        {
            return ((FileService) this.agreed(d)).GetMimeType(d);
        }
    }
}

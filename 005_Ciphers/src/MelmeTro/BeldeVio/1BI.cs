/*
 * Implements two file operations for the MIROREL host, Copy and Create, plus a static FileHelper
 * they share for path normalization, error wrapping, file I/O and timestamps. Each operation
 * describes its inputs and outputs as XML through Info and does its work in Exec. Exec reads
 * inputs from the context, resolves the "file.service" service and calls it for every file-system
 * step. Copy decides from the source path whether it copies one file, a whole directory or a
 * wildcard selection, prepares the destination, then hands off to CopyFile or the recursive
 * CopyDirectory; both set outputs and push a log item for each entry. Create encodes the data
 * input and writes it through a stream opened with flags built from its inputs. Failures surface
 * as MIRORELException, thrown directly or wrapped by FileHelper.
 */
using System;
using System.IO;
using System.Text;
using Ciphers;

namespace MelmeTro.FileOps
{
    /// <summary>
    /// Keeps per-run state in the internal fields below: Exec fills them before CopyFile and
    /// CopyDirectory read them, so two Exec calls running at once on one instance would share that
    /// state.
    /// </summary>
    public class Copy : MIRORELOperation
    {
        public string Info()
        {
            // The input names documented here (force, source, destination, mask, recurse) are the
            // names Exec reads from the context.
            string info = "<mirorel:info desc='Copies a file or directory to the path specified.'><ns prefix='file' name='http://www.vendor.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The name of the file to be copied.' required=true/><input name=destination desc='The name of the file after copying.' required=true/><input name=mask desc='The pattern that will be used to select the entries to be copied.' default='*'/><input name=recurse desc='Recursively copy files and directories. In this case the destination is assumed to be a directory.' values='false,true' defaul='false'/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></mirorel:info>";
            return info;
        }
        public void Exec(MIRORELContext ctx)
        {
            // Resets _isFile for this run and parses the force and recurse inputs. Force later
            // allows handling a missing destination directory and overwriting an existing file.
            // Recurse lets CopyDirectory descend into subdirectories.
            _ctx = ctx; _isFile = false; _force = LegacyBlockCipher.ParseBooleanArg<string>(ctx.GetInput("force"), 696, 'ʏ'); _recurse = LegacyBlockCipher.ParseBooleanArg<string>(ctx.GetInput("recurse"), 323, 'Ŵ'); string sourcePath, destinationPath; try
            {
                // Both paths are mapped through the context and round-tripped through utf-8 by
                // NormalizeText. A failure at this step is reported under the "file:copy" code
                // with the underlying exception's message.
                sourcePath = FileHelper.NormalizeText(ctx.MapPath(ctx.GetInput("source")), "utf-8"); destinationPath = FileHelper.NormalizeText(ctx.MapPath(ctx.GetInput("destination")), "utf-8");
            } catch (Exception ex)
            {
                throw new MIRORELException("file:copy", FileHelper.GetErrorMessage(ex));
            }
            // A null mask input means no filtering, because CopyDirectory copies every file when
            // _smask is null. Equal source and destination paths are rejected before any copying
            // starts.
            _smask = ctx.GetInput("mask"); IFileService service = (FileServiceRouter)ctx.GetService("file.service"); _rfs = service; bool condition; if (ObjectStack.AreStringsEqual<string, string>(sourcePath, destinationPath, 627, 525))
            {
                FileHelper.ThrowError("The source path must be different from the destination.");
            }
            // A source containing '*' or '?' is treated as a directory plus a file pattern.
            // Otherwise the source must name an existing file or directory.
            condition = DotIndexFinder.IndexOfChar<string>(sourcePath, '*', 446, 472) == -1 && DotIndexFinder.IndexOfChar<string>(sourcePath, '?', 967, 929) == -1; if (!condition)
            {
                condition = _smask != null && !ObjectStack.AreStringsEqual<string, string>(_smask, "*", 128, 254); if (!condition)
                {
                    _sdir = sourcePath; string directory = _sdir; int index = MelmeTroFault.LastIndexOfText<string, string>(directory, Asn1Codec.FileItem.Separator, 'ɯ', 'Ȝ'); condition = index == -1; if (!condition)
                    {
                        _sdir = ByteConverter.Substring(directory, 0, index);
                    } try
                    {
                        // The pattern is whatever the file service returns as the file name of the
                        // full source path. It replaces the mask input for CopyDirectory's filter.
                        _smask = service.GetFileName(sourcePath);
                    } catch (IOException)
                    {
                        throw new MIRORELException("file:copy", "Could not get source mask");
                    }
                }
                else
                {
                    FileHelper.ThrowError("Mask cannot be repeated both as part of the source path and as an input attribute.");
                }
            }
            else
            {
                // Without wildcards, the source path itself is the item to copy. An inaccessible
                // source throws IOException on purpose, so the catch below reports it as
                // nonexistent.
                _sdir = sourcePath; try
                {
                    condition = !service.CanAccess(_sdir, ""); if (!condition)
                    {
                        // Only a property value of exactly "file" marks the source as a single
                        // file; any other value is handled as a directory.
                        condition = !ObjectStack.AreStringsEqual<string, string>(service.GetProperty(_sdir, ""), "file", 357, 283); if (!condition)
                        {
                            _isFile = true;
                        }
                    } else
                    {
                        throw new IOException();
                    }
                } catch (IOException)
                {
                    FileHelper.ThrowError(Pbkdf2.JoinStrings<string, string, string>("The source \"", _sdir, "\" specified in file copy does not exist.", '˹', '˱'));
                }
            } condition = !_isFile;
            // Single-file copy: the destination is the full target path, and its parent (the text
            // before the last separator) must already be accessible or be handled under force.
            if (!condition)
            {
                string directory = destinationPath; int index = MelmeTroFault.LastIndexOfText<string, string>(directory, Asn1Codec.FileItem.Separator, '̲', '́'); condition = index == -1; if (!condition)
                {
                    directory = ByteConverter.Substring(directory, 0, index);
                } try
                {
                    condition = service.CanAccess(directory, ""); if (!condition)
                    {
                        condition = !_force; if (!condition)
                        {
                            // A missing parent is passed to ChangeOwner with flag "f" only when
                            // force is set. Without force, the copy stops with a not-exist error.
                            service.ChangeOwner(directory, "f");
                        } else
                        {
                            FileHelper.ThrowError(Pbkdf2.JoinStrings<string, string, string>("The destination directory \"", directory, "\" does not exist.", '%', '-'));
                        }
                    } CopyFile(_sdir, destinationPath);
                } catch (IOException ex)
                {
                    // An IOException from the checks or the copy is turned into a message naming
                    // both paths and the service's error text.
                    FileHelper.RethrowAsMirorelError(ex, CommandBase.JoinParts(new string[] { "Unable to copy file \"", _sdir, "\" to \"", destinationPath, "\". Error: ", FileHelper.GetErrorMessage(ex), "." }, 838, 'ͷ'));
                }
            }
            else
            {
                try
                {
                    // Directory and wildcard copies need a directory target. An accessible
                    // destination whose property is "file" is rejected, because several files
                    // cannot land in one file.
                    condition = !ObjectStack.AreStringsEqual<string, string>(service.GetProperty(destinationPath, ""), "file", 933, 987) || !service.CanAccess(destinationPath, ""); if (!condition)
                    {
                        FileHelper.ThrowError("The source specfied can be one or more files which cannot be copied to a single file.");
                    }
                    // A missing destination directory is treated like a missing parent in the
                    // single-file case: ChangeOwner with "f" under force, an error otherwise.
                    condition = service.CanAccess(destinationPath, ""); if (!condition)
                    {
                        condition = !_force; if (!condition)
                        {
                            service.ChangeOwner(destinationPath, "f");
                        } else
                        {
                            FileHelper.ThrowError(Pbkdf2.JoinStrings<string, string, string>("The destination directory \"", destinationPath, "\" does not exist.", 'ē', 'ě'));
                        }
                    } CopyDirectory(_sdir, destinationPath);
                } catch (IOException ex)
                {
                    // Same wrapping as the single-file branch, with a message that speaks of
                    // copying a directory.
                    FileHelper.RethrowAsMirorelError(ex, "Unable to copy directory \"" + _sdir + "\" to \"" + destinationPath + "\". Error: " + FileHelper.GetErrorMessage(ex) + ".");
                }
            }
        }
        /// <summary>
        /// Copies one file and records it: it sets the source and destination outputs and pushes a
        /// log item stamped by GetTimestamp. During a directory copy these outputs are overwritten
        /// by each entry, so they end up describing the last file or directory processed.
        /// </summary>
        private void CopyFile(string source, string destination)
        {
            // An existing destination file blocks the copy unless force is on; a missing
            // destination, or one whose property isn't "file", goes ahead. The IOException thrown
            // otherwise reaches the IOException catch in Exec and becomes a MIROREL error there.
            bool condition = !_rfs.CanAccess(destination, "") || !ObjectStack.AreStringsEqual<string, string>(_rfs.GetProperty(destination, ""), "file", 859, 805) || _force; if (!condition)
            {
                throw new IOException("Cannot overwrite existing file " + destination);
            } _rfs.CopyAcross(source, destination, "f"); _ctx.SetOutput("source", source); _ctx.SetOutput("destination", destination); MIRORELContext context = _ctx; string itemName = source; context.PushItem(itemName, "File \"" + source + "\" was copied to \"" + destination + "\" on " + FileHelper.GetTimestamp() + ".");
        }
        /// <summary>
        /// Handles one directory listing and descends only when recurse is set. For each entry,
        /// Subject is joined onto the destination to form the target, Issuer is used as the entry's
        /// source path, and Thumbprint is compared with "dir" and "file".
        /// </summary>
        private void CopyDirectory(string source, string _destination)
        {
            // The listing is requested with "*", so the mask is not passed to the service; it is
            // checked per file below.
            CertificateRecord[] entries = _rfs.ListItems(source, "*", "all");
            foreach (CertificateRecord entry in entries)
            {
                string target = StringUtil.ResolvePath(_destination, entry.Subject); bool condition = !ObjectStack.AreStringsEqual<string, string>(entry.Thumbprint, "dir", 599, 553); if (!condition)
                {
                    // A subdirectory missing at the target is created through ChangeOwner with "f"
                    // and logged whatever the mask is, even when recurse is off. A subdirectory
                    // already present is neither touched nor logged.
                    condition = _rfs.CanAccess(target, ""); if (!condition)
                    {
                        _rfs.ChangeOwner(target, "f"); _ctx.SetOutput("source", entry.Issuer); _ctx.SetOutput("destination", target); MIRORELContext context = _ctx; string itemName = entry.Issuer; context.PushItem(itemName, CommandBase.JoinParts(new string[] { "Directory \"", entry.Issuer, "\" was copied to \"", target, "\" on ", FileHelper.GetTimestamp(), "." }, 940, 'Ν'));
                    } condition = !_recurse; if (!condition)
                    {
                        // The recursive call keeps the same _smask and target mapping, so the
                        // pattern filters files at every depth.
                        CopyDirectory(entry.Issuer, target);
                    }
                }
                else
                {
                    // Entries whose Thumbprint is neither "dir" nor "file" are passed over.
                    condition = !ObjectStack.AreStringsEqual<string, string>(entry.Thumbprint, "file", 984, 934); if (!condition)
                    {
                        // A file is copied when no mask is set, or when PathsMatchInfo accepts its
                        // Subject against the mask.
                        condition = _smask != null && !Asn1Codec.Utilities2.PathsMatchInfo(entry.Subject, _smask); if (!condition)
                        {
                            CopyFile(entry.Issuer, target);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Source directory, or the single source file when _isFile is set.
        /// </summary>
        internal string _sdir = null;
        /// <summary>
        /// File-name pattern used by CopyDirectory; null copies every file.
        /// </summary>
        internal string _smask = null;
        /// <summary>
        /// Set only for a non-wildcard source whose property is "file"; it selects CopyFile over
        /// CopyDirectory.
        /// </summary>
        internal bool _isFile = false;
        internal bool _force = false;
        internal bool _recurse = false;
        /// <summary>
        /// Captured from the Exec call so the private copy helpers can set outputs, log and reach
        /// the file service.
        /// </summary>
        internal MIRORELContext _ctx = null;
        internal IFileService _rfs = null;
        public Copy()
        {
        }
    }
}
namespace Ciphers
{
    /// <summary>
    /// Static helpers for the file operations. The constants hold the shared prefix, the timestamp
    /// format key and the same XML fragments that the operations' Info strings embed literally.
    /// </summary>
    internal sealed class FileHelper
    {
        public const string FilePrefix = "mirorel:file";

        /// <summary>
        /// The same value GetTimestamp passes to the clock's Format.
        /// </summary>
        public const string TimestampKey = "s";

        public const string NamespaceXml = "<ns prefix='file' name='http://www.vendor.example/ns?FileOps/2.0'/>";

        public const string ForceInputXml = "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>";

        /// <summary>
        /// Wraps folder creation so any failure surfaces as an MIROREL error naming the path.
        /// </summary>
        public static void CreateDirectory(string path)
        {
            string message = Pbkdf2.JoinStrings<string, string, string>("The specified directory \"", path, "\" could not be created.", '̇', '̏'); try
            {
                ConfigKeys.EnsureDirectory<string>(path, 543, 568);
            } catch (Exception ex)
            {
                RethrowAsMirorelError(ex, message);
            }
        }

        /// <summary>
        /// If destination is an existing directory, the file is copied into it under a name derived
        /// from source; otherwise destination is the target file path. File.Copy throws IOException
        /// when the target exists and overwrite is false.
        /// </summary>
        public static void CopyFile(string source, string destination, bool overwrite)
        {
            if (NameSetCodec.DirectoryExists<string>(destination, 372, 'Ğ'))
            {
                destination = MelmeTro.FeedOps.Join.CombinePath<string, string>(destination, AesEncryptStream.NormalizeEntryName<string>(source, 850, 878), 927, 946);
            } System.IO.File.Copy(source, destination, overwrite);
        }

        public static void MoveFile(string source, string destination, bool overwrite)
        {
            // Copies first and deletes the source only afterwards. If deletion fails, the copy
            // remains and an error names the source file.
            CopyFile(source, destination, overwrite); Asn1Codec.FileItem file = new Asn1Codec.FileItem(source); if (!file.TryRemove())
            {
                ThrowError(Pbkdf2.JoinStrings<string, string, string>("The specified file \"", file.GetPathOrDefault(), "\" could not be deleted.", 'Ŭ', 'Ť'));
            }
        }

        public static string GetErrorMessage(Exception ex)
        {
            string message = Cipher64Algorithm.GetExceptionMessage<Exception>(ex, 'Α', 965); return message;
        }

        /// <summary>
        /// Writes the whole text in one call, either replacing or appending to an existing file.
        /// </summary>
        public static void WriteFile(string path, string text, bool append, string encoding)
        {
            // A null or empty encoding leaves encodingName null, which selects the encoding
            // returned by Md5Hasher.SelectEncoding below.
            string encodingName = encoding == null || ObjectStack.AreStringsEqual<string, string>(encoding, "", 890, 772) ? null : OtherPrimeInfoList.FormatText<string>(encoding, 294, 323);
            FileStream stream = null;
            byte[] bytes;
            try
            {
                // FileMode.Truncate requires an existing file, so a new path is opened with
                // FileMode.Create instead.
                if (!StringUtil2.FileExists<string>(path, 437, 'Ǫ'))
                {
                    stream = new FileStream(path, FileMode.Create);
                } else
                {
                    stream = new FileStream(path, append ? FileMode.Append : FileMode.Truncate);
                }
                if (encodingName != null)
                {
                    bytes = CacheKeywordHandler.GetEncodedBytes<string, Encoding>(SecureRandom.GetEncodingByName<string>(encodingName, 'ͤ', 771), text, 406, 438);
                } else
                {
                    bytes = CacheKeywordHandler.GetEncodedBytes<string, Encoding>(Md5Hasher.SelectEncoding(137, '®'), text, 102, 70);
                } stream.Write(bytes, 0, bytes.Length);
            } finally
            {
                // Closing in finally releases the handle even when encoding or writing throws.
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        public static string ReadAllText(string path, string encoding)
        {
            // A null or empty encoding reads the file as UTF-8.
            string encodingName = encoding == null || ObjectStack.AreStringsEqual<string, string>(encoding, "", 115, 13) ? "UTF-8" : OtherPrimeInfoList.FormatText<string>(encoding, 930, 967); StreamReader reader = new StreamReader(path, SecureRandom.GetEncodingByName<string>(encodingName, ':', 93)); string text = ReaderService.ReadToEnd<TextReader>(reader, 'ϼ', 950);
            reader.Close(); return text;
        }

        public static string GetTimestamp()
        {
            // Copy and Create call this once for each output or log line, so each call takes its
            // own reading.
            string timestamp = ClockService.GetInstance().Format("s"); return timestamp;
        }

        public static void ThrowError(string message)
        {
            // Always throws. The operation code is null here, unlike the "file:copy" and
            // "file:create" codes the operations pass themselves.
            throw new MelmeTro.MIRORELException((string)null, message);
        }

        /// <summary>
        /// MIROREL errors pass through with their own message; only other exceptions are wrapped with
        /// the given message.
        /// </summary>
        public static void RethrowAsMirorelError(Exception ex, string message)
        {
            if (ex is MelmeTro.MIRORELException)
            {
                throw (MelmeTro.MIRORELException)ex;
            } throw new MelmeTro.MIRORELException((string)null, message);
        }

        public static string NormalizeText(string text, string encoding)
        {
            // Round-trips text through bytes in the named encoding. Copy and Create use it with
            // "utf-8" on mapped paths.
            Encoding selected = SecureRandom.GetEncodingByName<string>(encoding, 'Ȃ', 613);
            byte[] bytes = CacheKeywordHandler.GetEncodedBytes<string, Encoding>(selected, text, 732, 764);
            return DecodeBytes(bytes, encoding);
        }

        public static string DecodeBytes(byte[] bytes, string encoding)
        {
            Encoding selected = SecureRandom.GetEncodingByName<string>(encoding, 'ͱ', 790); string text = MelmeTro.FileOps.Delete.DecodeText<Encoding>(selected, bytes, 725, '˳');
            return text;
        }

        public FileHelper()
        {
        }
    }
}
namespace MelmeTro.FileOps
{
    /// <summary>
    /// Creates or rewrites a text file from the data input through the file service, then reports
    /// its path and a timestamp.
    /// </summary>
    public class Create : MIRORELOperation
    {
        public string Info()
        {
            string info = "<mirorel:info desc='Creates a text file, and optionally writes to it.'><ns prefix='file' name='http://www.vendor.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file to be created.' required=true/><input name=data desc='The data to be written in the file.' default=''/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file.' default='UTF-8' /><output name=file desc='The full path of the file created.'/><output name=cdate desc='The creation date of the file.'/></mirorel:info>";
            return info;
        }
        public void Exec(MIRORELContext ctx)
        {
            string path;
            try
            {
                // As in Copy, the path is mapped and normalized, and failures carry the
                // "file:create" code.
                path = FileHelper.NormalizeText(ctx.MapPath(ctx.GetInput("file")), "utf-8");
            } catch (Exception ex)
            {
                throw new MIRORELException("file:create", FileHelper.GetErrorMessage(ex));
            }
            MIRORELFileService service = (FileServiceRouter)ctx.GetService("file.service");
            string fileName;
            try
            {
                fileName = service.GetFileName(path);
            } catch (IOException ex)
            {
                throw new MIRORELException("file:create", FileHelper.GetErrorMessage(ex));
            }
            _force = LegacyBlockCipher.ParseBooleanArg<string>(ctx.GetInput("force"), 386, 'Ƶ');
            // Rejects a null, empty or "." file name, leaving nothing to create.
            if (!(fileName != null && !ObjectStack.AreStringsEqual<string, string>(fileName, "", 903, 1017) && !ObjectStack.AreStringsEqual<string, string>(fileName, ".", 560, 590)))
            {
                FileHelper.ThrowError(Pbkdf2.JoinStrings<string, string, string>("The file name specified \"", fileName, "\" is not a valid file name.", 'ʨ', 'ʠ'));
            }
            string data = ctx.GetInput("data");
            string mode = ctx.GetInput("mode");
            string encoding = OtherPrimeInfoList.FormatText<string>(ctx.GetInput("encoding"), 1014, 915);
            // A missing mode becomes "", so both comparisons below give false.
            if (mode == null)
            {
                mode = "";
            }
            bool truncate = ObjectStack.AreStringsEqual<string, string>(mode, "truncate", 203, 181);
            bool append = ObjectStack.AreStringsEqual<string, string>(mode, "append", 159, 225);
            // Flags start as "w", gain "+" for append and "f" for force. Mode "append" with force
            // gives "w+f"; mode "truncate" without force gives "w" with truncate true; any other
            // mode gives "w" with truncate false.
            string flags = "w";
            if (append)
            {
                flags = flags + "+";
            }
            if (_force)
            {
                flags = flags + "f";
            }
            try
            {
                byte[] bytes = CacheKeywordHandler.GetEncodedBytes<string, Encoding>(SecureRandom.GetEncodingByName<string>(encoding, 'ɨ', 527), data, 997, 965);
                // The service's writer is cast to StreamWrapper, and truncate is passed separately
                // from the flag string.
                StreamWrapper stream = (StreamWrapper)service.OpenWrite(path, flags, truncate);
                stream.Write(bytes);
                stream.Flush();
            } catch (IOException ex)
            {
                string message = FileHelper.GetErrorMessage(ex);
                FileHelper.ThrowError(CommandBase.JoinParts(new string[] { "Unable to write data to \"", path, "\". Error: ", message, "." }, 181, '\u0084'));
            }
            // cdate and the log line each take their own GetTimestamp reading.
            ctx.SetOutput("file", path);
            ctx.SetOutput("cdate", FileHelper.GetTimestamp());
            MIRORELContext context = ctx;
            string itemName = "File creation.";
            context.PushItem(itemName, "File \"" + path + "\" was created on " + FileHelper.GetTimestamp() + ".");
        }
        private bool _force = false;
        public Create()
        {
        }
        internal static System.Collections.IEnumerator EnumerateRows<T0>(T0 collection, short b, short c) where T0 : System.Data.InternalDataCollectionBase
        {
            // Hands back the collection's own enumerator.
            return collection.GetEnumerator();
        }
    }
}

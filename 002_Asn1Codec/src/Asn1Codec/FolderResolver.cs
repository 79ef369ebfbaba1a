/*
 * Rewrites a path that starts with a folder token into a path under the matching system folder. On
 * the first call, the shared token list is built inside an EnterLock/ExitMonitor pair on syncRoot.
 * Each call then walks the list, tests a token against the NormalizeName form of the path, strips
 * the token and one following separator, and joins the folder path, FileItem.Separator and the
 * remainder. A path that matches no token, or whose folder lookup fails, comes back unchanged.
 */
using MelmeTro;
using System;

namespace Asn1Codec
{
    public class FolderResolver
    {
        /// <summary>
        /// Built once, on first use, with two entries, and nothing here changes it afterwards.
        /// </summary>
        private static TypedList<FolderPlaceholder> folders;

        /// <summary>
        /// Replaces a leading %APPDATA% or %PROGRAMFILES% token in a path with the actual system folder.
        /// </summary>
        /// <param name="path"> the path that may contain '%' letters.
        /// </param>
        /// <returns> A new string where the token is replaced with the actual system folder, or the path itself.
        /// 
        /// </returns>
        public static string ResolveFolderPath(string path)
        {
            // When StringUtil.aR accepts the path, it is returned as is and the token list is not
            // built.
            if (StringUtil.aR(path))
            {
                return path;
            }

            object lockObject = syncRoot;
            ItemForwarder.EnterLock<object>(lockObject, '\u034F', 807);
            try
            {
                // The null check and the build both sit inside the EnterLock/ExitMonitor pair on
                // syncRoot.
                if ((folders == null))
                {
                    folders = new TypedList<FolderPlaceholder>();
                    folders.Add(new FolderPlaceholder("%APPDATA%", Environment.SpecialFolder.ApplicationData));
                    folders.Add(new FolderPlaceholder("%PROGRAMFILES%", Environment.SpecialFolder.ProgramFiles));
                }
            }
            finally
            {
                MelmeTro.ApiOps.Delete.ExitMonitor<object>(lockObject, 874, 866);
            }

            // The prefix test runs on this NormalizeName result, but the cut below is taken from
            // the original path at the placeholder's length.
            var tokens = MelmeTro.unauth_rst.NormalizeName<string>(path, 206, 152);

            object enumerator = folders.GetTypedEnumerator();
            try
            {
                while (((TypedEnumerator<FolderPlaceholder>)enumerator).MoveNext())
                {
                    var folder = ((TypedEnumerator<FolderPlaceholder>)enumerator).Current;
                    if (!MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(tokens, folder.Placeholder, 869, 845))
                    {
                        continue;
                    }

                    // For example, with %APPDATA%\cfg.ini the placeholder is 9 characters long,
                    // which leaves \cfg.ini.
                    var rest = ByteConverter.SubstringFrom(path, ValueHelper.MeasureStringLength<string>(folder.Placeholder, 100, 113));

                    if (ValueHelper.MeasureStringLength<string>(rest, 118, 99) > 0)
                    {
                        // Anything other than / or \ right after the token, as in %APPDATA%x,
                        // breaks out of the loop, so no later token is tried and the original path
                        // is returned.
                        if (ColumnVisitor.ReadCharAt<string>(rest, 0, '\u00CD', '\u00A2') != '/' && ColumnVisitor.ReadCharAt<string>(rest, 0, '\u0194', '\u01FB') != '\\')
                        {
                            break;
                        }

                        rest = ByteConverter.SubstringFrom(rest, 1);
                    }

                    // This step is reached only when the remainder is empty or its single leading
                    // separator has already been dropped, as in cfg.ini from the example above.
                    var folderPath = EcKeyBase.GetSpecialFolderPath(folder.Folder, '\u023E', 554) as string;

                    // A folder lookup that StringUtil.aR accepts also ends the search and returns
                    // the original path.
                    if (StringUtil.aR(folderPath))
                    {
                        break;
                    }

                    // With a folder path of C:\Data\, the trailing backslash is cut first, and the
                    // result is C:\Data, then FileItem.Separator, then cfg.ini.
                    return string.Concat(trimTrailingSeparator(folderPath), FileItem.Separator, rest);
                }
            }
            finally
            {
                if (enumerator as TypedEnumerator<FolderPlaceholder> != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            return path;
        }

        /// <summary>
        /// Removes at most one trailing / or \, so a value that ends in two separators keeps the
        /// first of them.
        /// </summary>
        private static string trimTrailingSeparator(string returnable)
        {
            if (AuthenticatedAesStream.CheckSuffix<string, string>(returnable, "/", 647, 696) || AuthenticatedAesStream.CheckSuffix<string, string>(returnable, "\\", 123, 68))
            {
                returnable = ByteConverter.Substring(returnable, 0, ValueHelper.MeasureStringLength<string>(returnable, 594, 583) - 1);
            }
            return returnable;
        }

        /// <summary>
        /// Declared after the method, but static field initializers run before ResolveFolderPath
        /// can read it, so the lock object is never null there.
        /// </summary>
        private static object syncRoot = new object();
    }
}

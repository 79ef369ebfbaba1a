/*
 * Implements a file-based lock. Acquiring creates a ".lock" file in the folder, named from the
 * given name, and returns that file's path. An empty string means the file already existed or
 * creating or opening it threw. Releasing deletes the file at the path that acquire returned.
 */
using System;
using MelmeTro;

namespace Asn1Codec
{
    public class LockFiles
    {
        public static string TryAcquireLock(MIRORELContext context, string folder, string name)
        {
            string cachedDB = StringUtil.CombinePath(folder, StringUtil.GetFileName(context, name) + ".lock");
            if (StringUtil.FileExists(cachedDB))
            {
                return "";
            }
            StringUtil.PrepareFolder(context, folder);

            LockHandle cachedDBConn = null;
            bool value = false;
            try
            {
                value = new FileItem(cachedDB).TryCreate();
                if (value)
                {
                    cachedDBConn = new LockHandle(cachedDB);
                    cachedDBConn.Open();
                }
            }
            catch (Exception)
            {
                value = false;
            }
            finally
            {
                // The handle is closed right after it opens, so the lock is held by the file
                // existing, not by an open handle.
                if (cachedDBConn != null)
                {
                    cachedDBConn.Close();
                }
            }
            return value ? cachedDB : "";
        }

        public static void ReleaseLock(MIRORELContext context, string cachedDB)
        {
            if (StringUtil.FileExists(cachedDB))
            {
                new FileItem(cachedDB).TryRemove();
            }
        }
    }
}

// Stand-in for UnityEngine.Caching: the bundle cache WWW.LoadFromCacheOrDownload uses, files under
// <data folder>/UnityCache named after the URL and version.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public sealed class Caching
    {
        static string Folder { get { return Path.Combine(Application.DataRoot, "UnityCache"); } }

        internal static string FileFor(string url, int version)
        {
            string u = url;
            int q = u.IndexOf('?');
            if (q >= 0) u = u.Substring(0, q);
            using (MD5 md5 = MD5.Create())
            {
                byte[] h = md5.ComputeHash(Encoding.UTF8.GetBytes(u));
                return Path.Combine(Folder, BitConverter.ToString(h).Replace("-", "").ToLowerInvariant() + "_" + version);
            }
        }

        public static bool enabled { get; set; } = true;
        public static bool ready { get { return true; } }
        public static bool compressionEnabled { get; set; } = true;
        public static int expirationDelay { get; set; } = 12960000;
        public static long maximumAvailableDiskSpace { get; set; } = 4L * 1024 * 1024 * 1024;

        public static long spaceOccupied
        {
            get
            {
                if (!Directory.Exists(Folder)) return 0;
                long total = 0;
                foreach (string f in Directory.GetFiles(Folder)) total += new FileInfo(f).Length;
                return total;
            }
        }

        public static long spaceFree { get { return Math.Max(0, maximumAvailableDiskSpace - spaceOccupied); } }

        public static bool IsVersionCached(string url, int version) { return File.Exists(FileFor(url, version)); }

        public static bool ClearCache()
        {
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
            return true;
        }

        public static bool CleanCache() { return ClearCache(); }
    }
}

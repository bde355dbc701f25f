// Stand-in for UnityEngine.Caching: the bundle cache WWW.LoadFromCacheOrDownload uses, files under
// <data folder>/UnityCache named after the URL (without query) and version.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public sealed class Caching
    {
        internal static string FileFor(string url, int version)
        {
            string u = url;
            int q = u.IndexOf('?');
            if (q >= 0) u = u.Substring(0, q);
            using (MD5 md5 = MD5.Create())
            {
                byte[] h = md5.ComputeHash(Encoding.UTF8.GetBytes(u));
                string name = BitConverter.ToString(h).Replace("-", "").ToLowerInvariant() + "_" + version;
                return Path.Combine(Path.Combine(Application.DataRoot, "UnityCache"), name);
            }
        }

        public static long maximumAvailableDiskSpace { get; set; } = 4L * 1024 * 1024 * 1024;
    }
}

/*
 * Returns the free space, in whole megabytes, of the ready drive whose root is the longest prefix
 * of path's full form, or 0 when none matches.
 */
using System.IO;

/// <summary>系统接口: free space (MB) of the disk that holds path.</summary>
public static class NativeOs
{
    public static int GetFreeSize(string path)
    {
        string full = Path.GetFullPath(path);
        DriveInfo best = null;
        foreach (DriveInfo d in DriveInfo.GetDrives())
        {
            // The longest root wins, so a mount such as /data beats /.
            if (d.IsReady && full.StartsWith(d.RootDirectory.FullName)
                && (best == null || d.RootDirectory.FullName.Length > best.RootDirectory.FullName.Length))
            {
                best = d;
            }
        }
        return best == null ? 0 : (int)(best.AvailableFreeSpace / (1024 * 1024));
    }
}

/*
 * Holds a three-part version both as a dotted string and as a packed integer, and keeps
 * MajorVersion, MinorVersion, BuildVersion, VersionString and VersionCode in step through
 * whichever setter ran last. The constructors read the text from a built-in resource, from a file
 * under the persistent data path, from a string or from a code. Save writes only the string form
 * back out.
 */
using System.IO;

public class GameVersion
{
    public const string VERSION_FILE_PATH_NAME = "V";
    public GameVersion(bool buildIn = true)
    {
        if (buildIn)
        {
            SetVersionString(ResourceMgr.LoadText(VERSION_FILE_PATH_NAME));
        }
        else
        {
            var versionText = ResourceMgr.LoadTextEx(UnityEngine.Application.persistentDataPath, VERSION_FILE_PATH_NAME);
            // When LoadTextEx returns null, this falls back to code 0, which is "0.0.0".
            if (versionText != null)
            {
                SetVersionString(versionText);
            }
            else
            {
                SetVersionCode(0);
            }
        } 
    }
    public GameVersion(string versionString)
    {
        SetVersionString(versionString);
    }
    public GameVersion(int versionCode)
    {
        SetVersionCode(versionCode);
    }
    public int MajorVersion { get; private set; }
    public int MinorVersion { get; private set; }
    public int BuildVersion { get; private set; }
    public string VersionString { get; private set; }
    public int VersionCode { get; private set; }

    public void SetVersionString(string versionString)
    {
        if (string.IsNullOrEmpty(versionString))
        {
            versionString = "0.0.0";
        }
        VersionString = versionString;
        // Each part goes through Convert.ToInt32, so a non-numeric part throws. Parts beyond the
        // third stay in VersionString but are left out of the code.
        var verStrs=VersionString.Split(new char[]{'.'});
        MajorVersion = verStrs.Length > 0 ? System.Convert.ToInt32(verStrs[0]) : 0;
        MinorVersion = verStrs.Length > 1 ? System.Convert.ToInt32(verStrs[1]) : 0;
        BuildVersion = verStrs.Length > 2 ? System.Convert.ToInt32(verStrs[2]) : 0;
        // Minor and build each get three digits, so "1.2.3" becomes 100000 + 2000 + 3 = 102003. A
        // minor of 100 or more, or a build of 1000 or more, spills into the next field and won't
        // unpack the same way.
        VersionCode = MajorVersion * 100000 + MinorVersion * 1000 + BuildVersion;
    }
    public void SetVersionCode(int versionCode)
    {
        VersionCode = versionCode;
        // Unpacks the same layout: 102003 gives 102003 / 100000 = 1, 2003 / 1000 = 2 and 3, and
        // the string is rebuilt as "1.2.3".
        MajorVersion = versionCode /100000;
        MinorVersion = (versionCode % 100000)/1000;
        BuildVersion = versionCode %1000;
        VersionString = string.Format("{0}.{1}.{2}", MajorVersion, MinorVersion, BuildVersion);
    }
    public void SetBuildVersion(int buildVersion)
    {
        BuildVersion = buildVersion;
        VersionString = string.Format("{0}.{1}.{2}", MajorVersion, MinorVersion, BuildVersion);
        VersionCode = MajorVersion * 100000 + MinorVersion * 1000 + BuildVersion;
    }
    public void Save(string filePathName)
    {
        // Creates the parent folder first so the StreamWriter can open the file even when the
        // folder is absent; an existing file is overwritten.
        var path = System.IO.Path.GetDirectoryName( filePathName);
        if (!System.IO.Directory.Exists(path))
        {
            System.IO.Directory.CreateDirectory(path);
        }
        using(var fileStream = new System.IO.StreamWriter(filePathName))
        {
            fileStream.Write(VersionString);
        }
    }
}

/*
 * Keeps a list of update package records, one pipe-separated line each, loaded from a text file or
 * a UTF-8 byte buffer and written back in the same format. Each Load replaces the list and takes
 * NewestVerison from the last record's version code. FilePath is set only by Load(string), and
 * Save() and Save(HotBytesItem) then write to that path.
 */
using System;
using System.IO;
using System.Collections.Generic;

public class HotBytesItem
{
    public int VersionCode;
    public string Name;
    public string Checksum;
    public bool IsFullUpdate;
    public int Parts;
    public long Size;
    public bool IsDownloaded;

    public override string ToString()
    {
        // Flags are written as 0 or 1, e.g. "12|name|sum|1|3|2048|0", the same column order
        // _ParseLine reads back.
        return string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}", VersionCode, Name, Checksum, System.Convert.ToInt32(IsFullUpdate), Parts, Size, System.Convert.ToInt32(IsDownloaded));
    }
}

public class HotBytesInfo
{
    public HotBytesInfo()
    {
        HotBytesList = new List<HotBytesItem>();
    }

    public List<HotBytesItem> HotBytesList
    {
        get;
        private set;
    }

    public string FilePath
    {
        get;
        private set;
    }

    public GameVersion NewestVerison
    {
        get;
        private set;
    }

    public void Load(string filePath)
    {
        FilePath = filePath;
        // A missing file returns before the list is cleared, leaving the list and NewestVerison
        // untouched, but FilePath is already set, so a later Save creates the file there.
        if (!File.Exists(filePath))
            return;

        HotBytesList.Clear();
        using (StreamReader sr = new StreamReader(filePath))
        {
            string line = string.Empty;
            // Reading stops at the first empty line or at end of file, so lines after a blank line
            // are ignored; the byte overload instead skips blank lines.
            while (!string.IsNullOrEmpty(line = sr.ReadLine()))
            {
                HotBytesItem hbi = _ParseLine(line);
                HotBytesList.Add(hbi);
            }
        }
        if (HotBytesList.Count > 0)
        {
            NewestVerison = new GameVersion(true);
            NewestVerison.SetVersionCode(HotBytesList[HotBytesList.Count - 1].VersionCode);
        }
    }

    public void Load(byte[] data)
    {
        HotBytesList.Clear();
        string content = System.Text.Encoding.UTF8.GetString(data);
        string[] lines = content.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            if (string.IsNullOrEmpty(lines[i]))
                continue;
            HotBytesItem hbi = _ParseLine(lines[i]);
            HotBytesList.Add(hbi);
        }
        if (HotBytesList.Count > 0)
        {
            NewestVerison = new GameVersion(true);
            NewestVerison.SetVersionCode(HotBytesList[HotBytesList.Count - 1].VersionCode);
        }
    }

    public void Save()
    {
        Save(FilePath);
    }

    public void Save(string filePath)
    {
        _Save(filePath, HotBytesList);
    }

    public void Save(HotBytesItem hotBytes)
    {
        // Only the first record matching both name and version is replaced; with no match the list
        // stays as it is, but the file is still rewritten.
        for (int i = 0; i < HotBytesList.Count; i++)
        {
            if (HotBytesList[i].Name == hotBytes.Name &&
                HotBytesList[i].VersionCode == hotBytes.VersionCode)
            {
                HotBytesList[i] = hotBytes;
                break;
            }
        }
        Save(FilePath);
    }

    private void _Save(string filePath, List<HotBytesItem> list, bool append = false)
    {
        using (StreamWriter sw = new StreamWriter(filePath, append))
        {
            foreach (var data in list)
            {
                sw.WriteLine(data.ToString());
            }
        }
    }

    private HotBytesItem _ParseLine(string line)
    {
        string[] columns = line.Split('|');
        // Lines with fewer than seven columns give null, extra columns are ignored, and a
        // non-numeric field makes Parse throw.
        if (columns.Length >= 7)
        {
            HotBytesItem hb = new HotBytesItem();
            hb.VersionCode = int.Parse(columns[0]);
            hb.Name = columns[1];
            hb.Checksum = columns[2];
            hb.IsFullUpdate = System.Convert.ToBoolean(int.Parse(columns[3]));
            hb.Parts = int.Parse(columns[4]);
            hb.Size = long.Parse(columns[5]);
            hb.IsDownloaded = System.Convert.ToBoolean(int.Parse(columns[6]));
            return hb;
        }
        return null;
    }
}

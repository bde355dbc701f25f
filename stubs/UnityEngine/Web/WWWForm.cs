// Stand-in for UnityEngine.WWWForm: form fields sent URL-encoded, or as multipart/form-data once
// binary data is added.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<string> m_Names = new List<string>();
        readonly List<byte[]> m_Values = new List<byte[]>();
        readonly List<string> m_FileNames = new List<string>();
        readonly List<string> m_Types = new List<string>();
        readonly string m_Boundary;
        bool m_Multipart;

        public WWWForm()
        {
            m_Boundary = "----UnityFormBoundary" + Guid.NewGuid().ToString("N").Substring(0, 20);
        }

        public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }

        public void AddField(string fieldName, string value, Encoding e)
        {
            m_Names.Add(fieldName);
            // In this stub a null value is sent as an empty field. Unity passes it to
            // Encoding.GetBytes, which throws ArgumentNullException.
            m_Values.Add(e.GetBytes(value ?? ""));
            m_FileNames.Add(null);
            m_Types.Add("text/plain; charset=\"" + e.WebName + "\"");
        }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_Multipart = true;
            m_Names.Add(fieldName);
            // In this stub null contents become an empty part, where Unity throws on them. The
            // file name and type also fall back to .dat and application/octet-stream even for PNG
            // data, which Unity recognises by its signature and names .png and image/png.
            m_Values.Add(contents ?? new byte[0]);
            m_FileNames.Add(fileName ?? fieldName + ".dat");
            m_Types.Add(mimeType ?? "application/octet-stream");
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = m_Multipart ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                MemoryStream ms = new MemoryStream();
                if (!m_Multipart)
                {
                    for (int i = 0; i < m_Names.Count; i++)
                    {
                        if (i > 0) ms.WriteByte((byte)'&');
                        Write(ms, WebEncoding.UrlEncode(Encoding.UTF8.GetBytes(m_Names[i])) + "=" + WebEncoding.UrlEncode(m_Values[i]));
                    }
                    return ms.ToArray();
                }
                for (int i = 0; i < m_Names.Count; i++)
                {
                    Write(ms, "--" + m_Boundary + "\r\n");
                    if (m_FileNames[i] == null)
                    {
                        Write(ms, "Content-Type: " + m_Types[i] + "\r\n");
                        Write(ms, "Content-disposition: form-data; name=\"" + m_Names[i] + "\"\r\n\r\n");
                    }
                    else
                    {
                        Write(ms, "Content-Type: " + m_Types[i] + "\r\n");
                        Write(ms, "Content-disposition: form-data; name=\"" + m_Names[i] + "\"; filename=\"" + m_FileNames[i] + "\"\r\n\r\n");
                    }
                    ms.Write(m_Values[i], 0, m_Values[i].Length);
                    Write(ms, "\r\n");
                }
                Write(ms, "--" + m_Boundary + "--\r\n");
                return ms.ToArray();
            }
        }

        static void Write(MemoryStream ms, string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s);
            ms.Write(b, 0, b.Length);
        }
    }

    // URL encoding as WWW and UnityWebRequest apply it: letters, digits and "-_.*" kept, space as '+',
    // every other byte as %XX.
    internal static class WebEncoding
    {
        public static string UrlEncode(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in bytes)
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(((int)b).ToString("X2"));
            }
            return sb.ToString();
        }

        public static string UrlEncode(string s) { return UrlEncode(Encoding.UTF8.GetBytes(s ?? "")); }
    }
}

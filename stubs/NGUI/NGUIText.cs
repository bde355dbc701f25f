// Stand-in for NGUI's NGUIText: colour parsing, the [..] encoding symbols and the approximate text
// measuring that UILabel uses (no real font metrics: a full-width character is fontSize wide, any
// other character half of it).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class NGUIText
{
    public enum Alignment
    {
        Automatic,
        Left,
        Center,
        Right,
        Justified,
    }

    static int HexValue(char c)
    {
        if (c >= '0' && c <= '9') return c - '0';
        if (c >= 'a' && c <= 'f') return c - 'a' + 10;
        if (c >= 'A' && c <= 'F') return c - 'A' + 10;
        return -1;
    }

    static bool IsHex(string text, int offset, int count)
    {
        if (text == null || offset < 0 || offset + count > text.Length) return false;
        for (int i = 0; i < count; ++i)
        {
            if (HexValue(text[offset + i]) < 0) return false;
        }
        return true;
    }

    static float Channel(string text, int offset)
    {
        if (!IsHex(text, offset, 2)) return 0f;
        return (HexValue(text[offset]) * 16 + HexValue(text[offset + 1])) / 255f;
    }

    /// <summary>
    /// Colour from six hex digits "RRGGBB" at offset; alpha is 1.
    /// </summary>
    public static Color ParseColor24(string text, int offset)
    {
        return new Color(Channel(text, offset), Channel(text, offset + 2), Channel(text, offset + 4), 1f);
    }

    /// <summary>
    /// Colour from eight hex digits "RRGGBBAA" at offset.
    /// </summary>
    public static Color ParseColor32(string text, int offset)
    {
        return new Color(Channel(text, offset), Channel(text, offset + 2), Channel(text, offset + 4), Channel(text, offset + 6));
    }

    static readonly string[] mTags = { "[-]", "[b]", "[/b]", "[i]", "[/i]", "[u]", "[/u]", "[s]", "[/s]",
        "[c]", "[/c]", "[sub]", "[/sub]", "[sup]", "[/sup]", "[/url]" };

    /// <summary>
    /// The length of the encoding symbol that starts at index, or 0 when there is none.
    /// </summary>
    public static int SymbolLength(string text, int index)
    {
        if (text == null || index >= text.Length || text[index] != '[') return 0;
        for (int i = 0; i < mTags.Length; ++i)
        {
            string tag = mTags[i];
            if (string.CompareOrdinal(text, index, tag, 0, tag.Length) == 0) return tag.Length;
        }
        if (string.CompareOrdinal(text, index, "[url=", 0, 5) == 0)
        {
            int end = text.IndexOf(']', index + 5);
            return end > 0 ? end - index + 1 : 0;
        }
        int[] hexLengths = { 6, 8, 2 };
        for (int i = 0; i < hexLengths.Length; ++i)
        {
            int n = hexLengths[i];
            if (index + n + 1 < text.Length && text[index + n + 1] == ']' && IsHex(text, index + 1, n)) return n + 2;
        }
        return 0;
    }

    /// <summary>
    /// The text without its encoding symbols.
    /// </summary>
    public static string StripSymbols(string text)
    {
        if (string.IsNullOrEmpty(text)) return text;
        StringBuilder sb = new StringBuilder(text.Length);
        for (int i = 0; i < text.Length; )
        {
            int n = SymbolLength(text, i);
            if (n > 0) { i += n; continue; }
            sb.Append(text[i]);
            ++i;
        }
        return sb.ToString();
    }

    /// <summary>
    /// Advance of one character: full-width characters take the whole font size, others half.
    /// </summary>
    public static float CharWidth(char c, int fontSize)
    {
        if (c >= 0x1100 && !(c >= 0xFF61 && c <= 0xFFDC)) return fontSize;
        return fontSize * 0.5f;
    }

    /// <summary>
    /// One printed line: the range of the raw text that it shows, and its width.
    /// </summary>
    public struct Line
    {
        public int start;
        public int end;
        public float width;
    }

    /// <summary>
    /// Splits text into printed lines, wrapping at maxWidth (0 or less: only at line breaks).
    /// Encoding symbols take no room when encoding is on.
    /// </summary>
    public static List<Line> WrapLines(string text, int fontSize, float spacingX, float maxWidth, bool encoding)
    {
        List<Line> lines = new List<Line>();
        if (text == null) text = "";
        Line cur = new Line();
        int lastSpace = -1;
        float widthAtSpace = 0f;
        for (int i = 0; i < text.Length; )
        {
            char c = text[i];
            if (c == '\n')
            {
                cur.end = i;
                lines.Add(cur);
                cur = new Line { start = i + 1 };
                lastSpace = -1;
                ++i;
                continue;
            }
            int sym = encoding ? SymbolLength(text, i) : 0;
            if (sym > 0) { i += sym; continue; }
            float w = CharWidth(c, fontSize) + spacingX;
            if (maxWidth > 0f && cur.width + w > maxWidth && c == ' ')
            {
                // A space that does not fit ends the line.
                cur.end = i;
                lines.Add(cur);
                cur = new Line { start = i + 1 };
                lastSpace = -1;
                ++i;
                continue;
            }
            if (maxWidth > 0f && cur.width + w > maxWidth && i > cur.start)
            {
                if (lastSpace > cur.start)
                {
                    // Break after the last space of the line.
                    Line done = new Line { start = cur.start, end = lastSpace, width = widthAtSpace };
                    lines.Add(done);
                    cur = new Line { start = lastSpace + 1, width = cur.width - widthAtSpace - (CharWidth(' ', fontSize) + spacingX) };
                }
                else
                {
                    cur.end = i;
                    lines.Add(cur);
                    cur = new Line { start = i };
                }
                lastSpace = -1;
            }
            if (c == ' ')
            {
                lastSpace = i;
                widthAtSpace = cur.width;
            }
            cur.width += w;
            ++i;
        }
        cur.end = text.Length;
        lines.Add(cur);
        return lines;
    }
}

// Stand-in for NGUI's UILabel, with this project's three-colour gradient (gradientMiddle and
// GradientType): text, font, size, overflow, alignment, effect and gradient settings. Text is
// measured approximately (see NGUIText): it wraps at the widget's width, and the printed size and
// the link under a position follow from that.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Text and layout setters call the overridden MarkAsChanged, which flags the label for
/// reprocessing, while effect and gradient setters call only the widget's version. ProcessText runs
/// on start, at once for ResizeFreely and ResizeHeight labels, and otherwise lazily from
/// finalFontSize, printedSize or GetUrlAtPosition. It wraps the text, applies the overflow rule and
/// stores the lines, final font size and printed size that those getters and the link lookup read.
/// </summary>
public class UILabel : UIWidget
{
    public enum Effect
    {
        None,
        Shadow,
        Outline,
        Outline8,
    }

    public enum Overflow
    {
        ShrinkContent,
        ClampContent,
        ResizeFreely,
        ResizeHeight,
    }

    /// <summary>
    /// This project's edit: a gradient of two colours (top, bottom) or three (top, middle, bottom).
    /// </summary>
    public enum GradientType
    {
        Two,
        Three,
    }

    [SerializeField] string mText = "";
    [SerializeField] int mFontSize = 16;
    [SerializeField] Font mTrueTypeFont;
    [SerializeField] UIFont mFont;
    [SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
    [SerializeField] bool mEncoding = true;
    [SerializeField] int mMaxLineCount = 0;
    [SerializeField] Effect mEffectStyle = Effect.None;
    [SerializeField] Color mEffectColor = Color.black;
    [SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
    [SerializeField] bool mApplyGradient = false;
    [SerializeField] Color mGradientTop = Color.white;
    [SerializeField] Color mGradientMiddle = Color.white;
    [SerializeField] Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);
    [SerializeField] GradientType mApplyMiddleGradient = GradientType.Two;
    [SerializeField] int mSpacingX = 0;
    [SerializeField] int mSpacingY = 0;

    List<NGUIText.Line> mLines = new List<NGUIText.Line>();
    Vector2 mCalculatedSize = Vector2.zero;
    int mFinalFontSize = 16;
    bool mShouldProcess = true;

    public string text
    {
        get { return mText; }
        set
        {
            if (value == null) value = "";
            if (mText != value) { mText = value; MarkAsChanged(); }
        }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set
        {
            value = Mathf.Clamp(value, 0, 256);
            if (mFontSize != value) { mFontSize = value; MarkAsChanged(); }
        }
    }

    public Font trueTypeFont
    {
        get { return mTrueTypeFont; }
        set { if (mTrueTypeFont != value) { mTrueTypeFont = value; mFont = null; MarkAsChanged(); } }
    }

    public UIFont bitmapFont
    {
        get { return mFont; }
        set { if (mFont != value) { mFont = value; mTrueTypeFont = null; MarkAsChanged(); } }
    }

    public NGUIText.Alignment alignment
    {
        get { return mAlignment; }
        set { if (mAlignment != value) { mAlignment = value; MarkAsChanged(); } }
    }

    public bool supportEncoding
    {
        get { return mEncoding; }
        set { if (mEncoding != value) { mEncoding = value; MarkAsChanged(); } }
    }

    public int maxLineCount
    {
        get { return mMaxLineCount; }
        set { if (mMaxLineCount != value) { mMaxLineCount = Mathf.Max(value, 0); MarkAsChanged(); } }
    }

    public Overflow overflowMethod
    {
        get { return mOverflow; }
        set { if (mOverflow != value) { mOverflow = value; MarkAsChanged(); } }
    }

    public int spacingX
    {
        get { return mSpacingX; }
        set { if (mSpacingX != value) { mSpacingX = value; MarkAsChanged(); } }
    }

    public int spacingY
    {
        get { return mSpacingY; }
        set { if (mSpacingY != value) { mSpacingY = value; MarkAsChanged(); } }
    }

    public Effect effectStyle
    {
        get { return mEffectStyle; }
        set { if (mEffectStyle != value) { mEffectStyle = value; base.MarkAsChanged(); } }
    }

    public Color effectColor
    {
        get { return mEffectColor; }
        set { if (mEffectColor != value) { mEffectColor = value; base.MarkAsChanged(); } }
    }

    public bool applyGradient
    {
        get { return mApplyGradient; }
        set { if (mApplyGradient != value) { mApplyGradient = value; base.MarkAsChanged(); } }
    }

    public Color gradientTop
    {
        get { return mGradientTop; }
        set { if (mGradientTop != value) { mGradientTop = value; base.MarkAsChanged(); } }
    }

    public Color gradientMiddle
    {
        get { return mGradientMiddle; }
        set { if (mGradientMiddle != value) { mGradientMiddle = value; base.MarkAsChanged(); } }
    }

    public Color gradientBottom
    {
        get { return mGradientBottom; }
        set { if (mGradientBottom != value) { mGradientBottom = value; base.MarkAsChanged(); } }
    }

    public GradientType applyMiddleGradient
    {
        get { return mApplyMiddleGradient; }
        set { if (mApplyMiddleGradient != value) { mApplyMiddleGradient = value; base.MarkAsChanged(); } }
    }

    /// <summary>
    /// Font size after ShrinkContent made the text fit.
    /// </summary>
    public int finalFontSize
    {
        get { if (mShouldProcess) ProcessText(); return mFinalFontSize; }
    }

    /// <summary>
    /// Size of the printed text: the widest line, and the height of all lines.
    /// </summary>
    public Vector2 printedSize
    {
        get { if (mShouldProcess) ProcessText(); return mCalculatedSize; }
    }

    public override void MarkAsChanged()
    {
        mShouldProcess = true;
        // Labels that size themselves do it at once, so that width and height can be read.
        if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight) ProcessText();
        base.MarkAsChanged();
    }

    protected override void OnStart()
    {
        base.OnStart();
        ProcessText();
    }

    float LinesHeight(int count, int fs)
    {
        return count > 0 ? count * fs + (count - 1) * mSpacingY : 0f;
    }

    List<NGUIText.Line> Wrap(int fs, float maxWidth)
    {
        if (string.IsNullOrEmpty(mText)) return new List<NGUIText.Line>();
        // The true-type and bitmap fonts are never consulted here: line breaks and widths depend
        // only on the font size, spacing and width, whereas NGUI measures the font's own glyphs,
        // so wrapping, printedSize and link hits can differ from NGUI.
        return NGUIText.WrapLines(mText, fs, mSpacingX, maxWidth, mEncoding);
    }

    /// <summary>
    /// Wraps the text and applies the overflow method: shrink the font until it fits, cut the
    /// lines that do not fit, or resize the widget to the text.
    /// </summary>
    public void ProcessText()
    {
        mShouldProcess = false;
        int fs = Mathf.Max(mFontSize, 1);
        float wrapWidth = mOverflow == Overflow.ResizeFreely ? 0f : mWidth;
        List<NGUIText.Line> lines = Wrap(fs, wrapWidth);

        if (mOverflow == Overflow.ShrinkContent)
        {
            while (fs > 1 && (LinesHeight(lines.Count, fs) > mHeight || (mMaxLineCount > 0 && lines.Count > mMaxLineCount)))
            {
                --fs;
                lines = Wrap(fs, wrapWidth);
            }
        }
        else
        {
            int maxLines = mMaxLineCount > 0 ? mMaxLineCount : int.MaxValue;
            if (mOverflow == Overflow.ClampContent)
                maxLines = Mathf.Min(maxLines, Mathf.FloorToInt((mHeight + mSpacingY) / (float)(fs + mSpacingY)));
            if (lines.Count > maxLines) lines.RemoveRange(maxLines, lines.Count - maxLines);
        }

        float maxW = 0f;
        for (int i = 0; i < lines.Count; ++i) maxW = Mathf.Max(maxW, lines[i].width);
        mLines = lines;
        mFinalFontSize = fs;
        mCalculatedSize = new Vector2(maxW, LinesHeight(lines.Count, fs));

        bool resized = false;
        if (mOverflow == Overflow.ResizeFreely)
        {
            int w = Mathf.Max(minWidth, Mathf.CeilToInt(mCalculatedSize.x));
            resized = w != mWidth;
            mWidth = w;
        }
        if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight)
        {
            int h = Mathf.Max(minHeight, Mathf.CeilToInt(mCalculatedSize.y));
            resized |= h != mHeight;
            mHeight = h;
        }
        if (resized) base.MarkAsChanged();
    }

    /// <summary>
    /// Grows the widget to fit its text on unwrapped lines (keeping the width of ResizeHeight labels).
    /// </summary>
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        if (mOverflow != Overflow.ResizeFreely)
        {
            List<NGUIText.Line> lines = Wrap(Mathf.Max(mFontSize, 1), mOverflow == Overflow.ResizeHeight ? mWidth : 0f);
            float maxW = 0f;
            for (int i = 0; i < lines.Count; ++i) maxW = Mathf.Max(maxW, lines[i].width);
            if (mOverflow != Overflow.ResizeHeight) mWidth = Mathf.Max(mWidth, Mathf.CeilToInt(maxW));
            mHeight = Mathf.Max(mHeight, Mathf.CeilToInt(LinesHeight(lines.Count, Mathf.Max(mFontSize, 1))));
        }
        MarkAsChanged();
        ProcessText();
    }

    NGUIText.Alignment EffectiveAlignment()
    {
        if (mAlignment != NGUIText.Alignment.Automatic) return mAlignment;
        float px = pivotOffset.x;
        if (px < 0.25f) return NGUIText.Alignment.Left;
        return px > 0.75f ? NGUIText.Alignment.Right : NGUIText.Alignment.Center;
    }

    /// <summary>
    /// The target of the [url=...] link printed at the world position, or null.
    /// </summary>
    public string GetUrlAtPosition(Vector3 worldPos)
    {
        if (mShouldProcess) ProcessText();
        if (!mEncoding || mLines.Count == 0) return null;
        Vector3 p = cachedTransform.InverseTransformPoint(worldPos);
        Vector3[] c = localCorners;
        float top = c[1].y - (mHeight - mCalculatedSize.y) * (1f - pivotOffset.y);
        float lineHeight = mFinalFontSize + mSpacingY;
        int li = Mathf.FloorToInt((top - p.y) / lineHeight);
        if (li < 0 || li >= mLines.Count) return null;

        NGUIText.Line line = mLines[li];
        NGUIText.Alignment al = EffectiveAlignment();
        float x = c[0].x;
        if (al == NGUIText.Alignment.Center) x += (mWidth - line.width) * 0.5f;
        else if (al == NGUIText.Alignment.Right) x = c[2].x - line.width;

        int hit = -1;
        for (int i = line.start; i < line.end; )
        {
            int sym = NGUIText.SymbolLength(mText, i);
            if (sym > 0) { i += sym; continue; }
            float w = NGUIText.CharWidth(mText[i], mFinalFontSize) + mSpacingX;
            if (p.x >= x && p.x < x + w) { hit = i; break; }
            x += w;
            ++i;
        }
        if (hit < 0) return null;

        int open = mText.LastIndexOf("[url=", hit, System.StringComparison.Ordinal);
        if (open < 0) return null;
        int close = mText.IndexOf("[/url]", open, System.StringComparison.Ordinal);
        if (close >= 0 && close < hit) return null;
        int end = mText.IndexOf(']', open);
        return mText.Substring(open + 5, end - open - 5);
    }
}

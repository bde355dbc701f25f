/*
 * Sets a label's font by name from UIFontPool: a TrueType font for TrueType, a bitmap font for
 * Bitmap, and no change for None. If the name is not found, the current font stays. Start falls
 * back to the UILabel on the same object. If the pool's Start has not run yet, lookups return null
 * and the font is left as it was.
 */
using UnityEngine;
public class UILabelRebind : MonoBehaviour {
    public enum EUIFontType
    {
        None=0,
        TrueType = 1,
        Bitmap=2,
    }
    public UILabel label;
    public EUIFontType fontType = EUIFontType.None;
    public string fontName = null;


    public void getFont()
    {
        switch (fontType) {
            case EUIFontType.TrueType:
                Font font = UIFontPool.GetFont(fontName);
                if (font != null)
                    label.trueTypeFont = font;
                break;
            case EUIFontType.Bitmap:
                UIFont uiFont = UIFontPool.GetUIFont(fontName);
                if (uiFont != null)
                    label.bitmapFont = uiFont;
                break;
        }
    }

    void Start()
    {
        if (label == null)
        {
            label = this.GetComponent<UILabel>();
        }
        if (label != null)
        {
            getFont();
        }
    }


   
}

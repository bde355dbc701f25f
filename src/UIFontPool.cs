/*
 * A static registry that maps names to fonts, used by UILabelRebind. Awake clears both maps. Start
 * fills them from the inspector arrays, keyed by asset name, and then loads the runtime fonts
 * through ResourceMgr, keyed by the names they were requested with. A later entry with the same
 * key replaces an earlier one. Lookups made after Awake but before Start return null.
 */
using UnityEngine;
using System.Collections.Generic;
public class UIFontPool : MonoBehaviour
{
    public Font[] Fonts = null;
    public UIFont[] UIFonts = null;
    public string[] RuntimeFontNames = null;
    public string[] RuntimeUIFontNames = null;

    static Dictionary<string, Font> mapFont = null;
    static Dictionary<string, UIFont> mapUIFont = null;

    void Awake()
    {
        // The maps are static, so when a newer pool wakes, it empties the entries registered by
        // every earlier instance.
        if (mapFont == null)
            mapFont = new Dictionary<string, Font>();
        else
            mapFont.Clear();

        if (mapUIFont == null)
            mapUIFont = new Dictionary<string, UIFont>();
        else
            mapUIFont.Clear();
    }
	// Use this for initialization
	void Start () 
    {
        for (int i = 0; i < Fonts.Length; i++)
            mapFont[Fonts[i].name] = Fonts[i];

        for (int i = 0; i < UIFonts.Length; i++)
            mapUIFont[UIFonts[i].name] = UIFonts[i];

        for (int i = 0; i < RuntimeFontNames.Length; i++)
        {
            Font font = ResourceMgr.LoadFont<Font>(RuntimeFontNames[i]);
            if (font != null)
                mapFont[RuntimeFontNames[i]] = font;
        }

        for (int i = 0; i < RuntimeUIFontNames.Length; i++)
        {
            GameObject fontGo = ResourceMgr.LoadFont<GameObject>(RuntimeUIFontNames[i]);
            UIFont font = fontGo != null ? fontGo.GetComponent<UIFont>() : null;

            if (font != null)
                mapUIFont[RuntimeUIFontNames[i]] = font;
        }

	}
    public static Font GetFont(string name)
    {
        // A pool must have run Awake before this is called, because until then the map is null.
        // Unknown names return null.
        return mapFont.ContainsKey(name) ? mapFont[name] : null;
    }
    public static UIFont GetUIFont(string name)
    {
        return mapUIFont.ContainsKey(name) ? mapUIFont[name] : null;
    }
}

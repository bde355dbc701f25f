/*
 * Exercises the game's UI components by stepping the engine loop by hand: EngineLoop.Frame runs
 * one frame and EngineLoop.Run runs several, so the frame calls between setup and asserts decide
 * what each component has already done. Most prefabs are loaded from Resources and instantiated
 * fresh for each test. The Lua-driven tests first pick a module with Script, which stores its
 * table in m_Script. They then call that module's functions by name with Step, mixing in frames
 * and simulated touches, so the order of Step, Frame and touch calls is the sequence the script
 * relies on.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
using Xunit;

// UI components (issue 7) on GameObjects through the engine's frames, and the UI exports
// (UIExport2Lua, ComponentExport2Lua) driven by tests/Lua/ui_*.lua through the game's ScriptMgr.
public class UiTests : TestEnv
{
    /// <summary>
    /// Lua module table chosen by Script and used by every Step, so Script has to run before the
    /// first Step of a test.
    /// </summary>
    LuaTable m_Script;

    public override void Dispose()
    {
        // Runs on every test, including those that never loaded a script, and before the base
        // teardown.
        LuaEnv.Release();
        base.Dispose();
    }

    static GameObject Load(string path)
    {
        // Instantiate gives each test its own copy of the prefab; the cast assumes the resource at
        // the path is a GameObject.
        return (GameObject)UnityEngine.Object.Instantiate(Resources.Load(path));
    }

    [Fact]
    public void WrapViewRecyclesRowsAndReportsItems()
    {
        GameObject view = Load("UI/Test/WrapView");
        UT_UIScrollView list = view.GetComponentInChildren<UT_UIScrollView>();
        var updated = new List<int>();
        var destroyed = new List<GameObject>();
        int clicked = -1;
        list.onUpdateItem += (go, i) => updated.Add(i);
        list.onDestoryGo += go => destroyed.Add(go);
        list.onClickItem += (go, i) => clicked = i;
        // One frame lets the list finish its start-up before it is given items.
        EngineLoop.Frame();

        list.ResizeItemCount(20);
        Assert.True(list.mItemLoaded);
        // The asserts here and below fit two items per row and 100 units per row: eight rows'
        // worth of items 0..7 are built, FindItem(1, 1) is row 1, column 1, so index 1*2+1 = 3,
        // and item 12 is row 6 at 6 * -100 = -600.
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7 }, updated.ToArray());
        Assert.Null(list.FindRealItem(8));
        list.FindItem(1, 1).SendMessage("OnClick");
        Assert.Equal(3, clicked);

        updated.Clear();
        // Moving one row down builds only the newly shown row, items 8 and 9.
        list.MoveTo(1, true);
        Assert.Equal(new[] { 8, 9 }, updated.ToArray());
        // mUpdateOnce is static, so it is switched back on straight after use; with it off, the
        // next move refreshes all 8 visible items instead of only the new ones.
        UT_UIScrollView.mUpdateOnce = false;
        updated.Clear();
        list.MoveTo(2, true);
        UT_UIScrollView.mUpdateOnce = true;
        Assert.Equal(8, updated.Count);

        updated.Clear();
        list.MoveTo(5, true);
        Assert.Null(list.FindRealItem(0));
        Assert.Equal(new Vector3(0, -600, 0), list.FindRealItem(12).transform.localPosition);
        // Sorted because recycled rows report their items in no fixed order.
        updated.Sort();
        Assert.Equal(new[] { 12, 13, 14, 15, 16, 17 }, updated.ToArray());

        updated.Clear();
        list.ResizeItemCount(3);
        // Shrinking to 3 items destroys rows beyond the new count and refreshes items 0..2 in
        // place.
        Assert.Equal(4, destroyed.Count);
        Assert.Equal(new[] { 0, 1, 2 }, updated.ToArray());
        Assert.Null(list.FindRealItem(3));
    }

    [Fact]
    public void WrapViewFillsEmptyCellsWithTheDefaultBackground()
    {
        GameObject view = Load("UI/Test/WrapView");
        UT_UIScrollView list = view.GetComponentInChildren<UT_UIScrollView>();
        list.mDefaultItemBG = new GameObject("BG");
        EngineLoop.Frame();
        list.ResizeItemCount(3);
        int items = 0, bgs = 0;
        // Inactive children are recycled rows and the "Bounds" child is not a cell, so neither is
        // counted.
        foreach (Transform t in list.transform)
        {
            if (!t.gameObject.activeSelf) continue;
            if (t.name.StartsWith("BG")) bgs++;
            else if (t.name != "Bounds") items++;
        }
        Assert.Equal(3, items);
        // The same 8 visible cells as in the test above: 3 hold items and the other 5 get a copy
        // of the default background.
        Assert.Equal(5, bgs);
    }

    /// <summary>
    /// Creates a named GameObject and returns the added component; with worldPositionStays false
    /// the child keeps its local transform under the parent.
    /// </summary>
    static T Add<T>(string name, Transform parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    static Transform Find(GameObject root, string path)
    {
        return root.transform.Find(path);
    }

    [Fact]
    public void FontPoolRebindsLabelFontsByName()
    {
        GameObject root = Load("UI/Test/Fonts");
        // The frame lets the labels' fonts be rebound by name from the font pool before they are
        // checked.
        EngineLoop.Frame();
        Assert.Equal("Title", Find(root, "Ttf").GetComponent<UILabel>().trueTypeFont.name);
        Assert.Same(UIFontPool.GetUIFont("Num"), Find(root, "Bmp").GetComponent<UILabel>().bitmapFont);
        Assert.NotNull(UIFontPool.GetUIFont("Num"));
        Assert.Null(UIFontPool.GetFont("Other"));
    }

    [Fact]
    public void LayoutHelpersPlaceAndOffsetDepths()
    {
        GameObject root = Load("UI/Test/Layout");
        // The expected positions and depths come from the Layout prefab's own setup once a frame
        // has run.
        EngineLoop.Frame();
        Assert.Equal(new Vector3(94, 5, 0), Find(root, "Icon").localPosition);
        Assert.Equal(12, Find(root, "Depth/C").GetComponent<UIWidget>().depth);
        Assert.Equal(10, Find(root, "Depth").GetComponent<UIWidget>().depth);
        Assert.Equal(new Vector3(30, -4, 0), Find(root, "Center/Lab").localPosition);
        Assert.Equal(-45f, Find(root, "Center").localPosition.x);
    }

    [Fact]
    public void ScreenFitScalesFollowTheScreen()
    {
        // The screen size is set before the components are added, because the image fits its scale
        // as soon as it is added, before any frame.
        Screen.SetSize(1136, 640);
        UIRoot root = Add<UIRoot>("Root");
        UT_UIScaleAdapter adapter = Add<UT_UIScaleAdapter>("A", root.transform);
        Transform half = new GameObject("Half").transform;
        half.localScale = new Vector3(0.5f, 0.5f, 1f);
        CP_ImageAdjustToScreenRatio image = Add<CP_ImageAdjustToScreenRatio>("B", half);
        // 1136/640 = 1.775, divided by 1.5 is about 1.183; the factor 2 on both axes cancels the
        // parent's 0.5 scale.
        Assert.Equal(new Vector3(1136f / 640f / 1.5f * 2f, 2f, 1f), image.transform.localScale);
        EngineLoop.Run(2);
        // Still unscaled after two frames; the third frame applies the fit.
        Assert.Equal(1f, adapter.transform.localScale.x);
        EngineLoop.Frame();
        // The values asserted in this test match 720 divided by the screen height: 720/640 = 1.125
        // here and 720/720 = 1 after the resize.
        Assert.Equal(720f / 640f, adapter.transform.localScale.x, 4);
        // a resize scales from the first size, not from the scaled one
        Camera cam = Add<Camera>("Cam");
        cam.gameObject.AddComponent<UICamera>();
        EngineLoop.Frame();
        Screen.SetSize(1280, 720);
        EngineLoop.Frame();
        Assert.Equal(1f, adapter.transform.localScale.x, 4);
    }

    [Fact]
    public void CheckboxTogglesAndClickControllerLocksTheButton()
    {
        GameObject btn = new GameObject("Btn");
        BoxCollider box = btn.AddComponent<BoxCollider>();
        UIButtonClickController ctrl = btn.AddComponent<UIButtonClickController>();
        ctrl.m_fClickRepeatTime = 0.5f;
        ctrl.m_bColorTween = true;
        // UICheckbox is added after the click controller, and the sprite is a child so the colour
        // tween has a widget to tint.
        UICheckbox check = btn.AddComponent<UICheckbox>();
        check.m_kCheckMark = new GameObject("Mark");
        UISprite sprite = Add<UISprite>("S", btn.transform);
        EngineLoop.Frame();
        Assert.True(check.m_kCheckMark.activeSelf);

        // One click turns the check mark off, disables the collider to lock the button and tints
        // the sprite gray.
        btn.SendMessage("OnClick");
        Assert.False(check.m_kCheckMark.activeSelf);
        Assert.False(box.enabled);
        Assert.Equal(Color.gray, sprite.color);
        // With a 0.5 second repeat time, the lock outlasts ten frames but not twenty, when the
        // collider and white colour come back.
        EngineLoop.Run(10);
        Assert.False(box.enabled);
        EngineLoop.Run(10);
        Assert.True(box.enabled);
        Assert.Equal(Color.white, sprite.color);
    }

    [Fact]
    public void DragItemsBroadcastAndBaseItemsAddTheirScript()
    {
        int started = -1, ended = 0;
        Action<int> onStart = v => started = v;
        Action onEnd = () => ended++;
        MessageHelper.AddListener(MessageName.MN_SoldireDead, onStart);
        MessageHelper.AddListener(MessageName.MN_CITY_FADE_IN, onEnd);
        UIDragItem item = Add<UIDragItem>("Item");
        item.m_iMsgIDDragStart = MessageName.MN_SoldireDead;
        item.m_iMsgIDDragEnd = MessageName.MN_CITY_FADE_IN;
        item.SendMessage("OnDragStart");
        item.SendMessage("OnDragEnd");
        // Listeners are removed before the asserts, so a failing assert does not leave them
        // registered for other tests.
        MessageHelper.RemoveListener(MessageName.MN_SoldireDead, onStart);
        MessageHelper.RemoveListener(MessageName.MN_CITY_FADE_IN, onEnd);
        // The drag-start message carries 0 as its value, and the drag end fires exactly once.
        Assert.Equal(0, started);
        Assert.Equal(1, ended);

        GameObject based = new GameObject("Base");
        // The object is inactive while the component is added, so Unity defers its Awake until
        // SetActive(true), after m_kUiScriptFile is set; the UIScript it adds then carries that
        // file.
        based.SetActive(false);
        based.AddComponent<UIDragBaseItem>().m_kUiScriptFile = "ui/item";
        based.SetActive(true);
        Assert.Equal("ui/item", based.GetComponent<UIScript>().m_kUiScriptFile);
    }

    [Fact]
    public void NumberLabelMirrorsItsSourceCappedAndScaled()
    {
        UILabel src = Add<UILabel>("Src");
        src.text = "250";
        UILabelNumController ctrl = Add<UILabelNumController>("Dst");
        UILabel dst = ctrl.gameObject.AddComponent<UILabel>();
        ctrl.m_kLabel = src;
        ctrl.maxNum = 100;
        ctrl.ratio = 0.5f;
        EngineLoop.Frame();
        // 250 is capped to maxNum 100, then scaled by 0.5 to 50.
        Assert.Equal("50", dst.text);
        src.text = "33";
        EngineLoop.Frame();
        // 33 * 0.5 = 16.5 is shown as 17.
        Assert.Equal("17", dst.text);
        src.text = "x";
        EngineLoop.Frame();
        // Text that is not a number leaves the last shown value in place.
        Assert.Equal("17", dst.text);
    }

    [Fact]
    public void FastBlurSpreadsAPixel()
    {
        Texture2D tex = new Texture2D(9, 1);
        // A 9 by 1 black strip with one white pixel at x = 4.
        for (int x = 0; x < 9; x++) tex.SetPixel(x, 0, x == 4 ? Color.white : Color.black);
        tex.Apply();
        UITexture ui = Add<UITexture>("Tex");
        ui.mainTexture = tex;
        ui.gameObject.AddComponent<UITextureFastBlur>().blurSize = 2;
        EngineLoop.Frame();
        Texture2D blurred = (Texture2D)ui.mainTexture;
        // The blur produces a new texture rather than writing into the source.
        Assert.NotSame(tex, blurred);
        Assert.InRange(blurred.GetPixel(4, 0).r, 0.01f, 0.99f);
        Assert.True(blurred.GetPixel(3, 0).r > 0f);
        // With blurSize 2 the white reaches its neighbour at x = 3 but not x = 0, four pixels
        // away.
        Assert.Equal(0f, blurred.GetPixel(0, 0).r);
    }

    [Fact]
    public void PageViewSwitchesByDotArrowAndDrag()
    {
        GameObject root = Load("UI/Test/PageView");
        CP_PageView view = root.GetComponentInChildren<CP_PageView>();
        SpringPanel spring = view.GetComponent<SpringPanel>();
        var edges = new List<EDir>();
        view.OnTriggerEdge = d => edges.Add(d);
        EngineLoop.Frame();
        view.SetCount(3);
        EngineLoop.Frame();
        Transform dots = Find(root, "Dots");
        Assert.Equal(4, dots.childCount);
        Assert.Equal("White", dots.Find("0").GetComponent<UISprite>().spriteName);

        dots.Find("1").gameObject.SendMessage("OnClick");
        // Each page is 200 units wide, so page 1 puts the spring target at -200 and page 2 at
        // -400.
        Assert.Equal(-200f, spring.target.x);
        Assert.Equal("Black", dots.Find("0").GetComponent<UISprite>().spriteName);
        Assert.Equal("White", dots.Find("1").GetComponent<UISprite>().spriteName);
        Find(root, "Arrows/R").gameObject.SendMessage("OnClick");
        Assert.Equal(-400f, spring.target.x);
        // Reaching the last page through the right arrow reports the Right edge.
        Assert.Equal(EDir.Right, edges[edges.Count - 1]);

        GameObject page = Find(root, "View/2").gameObject;
        // A mostly horizontal drag of 30 units on page 2, then its end, turns back one page to
        // -200.
        page.SendMessage("OnDrag", new Vector2(-30, 2));
        page.SendMessage("OnDragEnd");
        Assert.Equal(-200f, spring.target.x);
        // The axis with the larger magnitude decides: (-5, 1) is Left and (1, 5) is Up.
        Assert.Equal(EDir.Left, CP_PageView.GetOffsetDir(-5, 1));
        Assert.Equal(EDir.Up, CP_PageView.GetOffsetDir(1, 5));

        // filled right after it is loaded, before its Start: one arrow click turns one page
        GameObject early = Load("UI/Test/PageView");
        CP_PageView earlyView = early.GetComponentInChildren<CP_PageView>();
        // SetCount is called before the view's first frame; the later frame must still build the
        // pages and keep the page index at 0.
        earlyView.SetCount(3);
        EngineLoop.Frame();
        Assert.Equal(4, Find(early, "View").childCount);
        Find(early, "Arrows/R").gameObject.SendMessage("OnClick");
        Assert.Equal(-200f, earlyView.GetComponent<SpringPanel>().target.x);

        // arrows on the page view's own object, not set in the inspector
        GameObject own = new GameObject("Own");
        own.AddComponent<SpringPanel>();
        CP_ArrowView arrows = own.AddComponent<CP_ArrowView>();
        arrows.mRightArrow = new GameObject("R");
        CP_PageView ownView = own.AddComponent<CP_PageView>();
        // mProto is the page template that SetCount copies.
        ownView.mProto = Add<UIWidget>("Page", own.transform).gameObject;
        EngineLoop.Frame();
        ownView.SetCount(2);
        EngineLoop.Frame();
        // The arrow view on the same object as the page view is found without inspector wiring, so
        // its right arrow still turns the page.
        arrows.mRightArrow.SendMessage("OnClick");
        Assert.Equal(-200f, own.GetComponent<SpringPanel>().target.x);
    }

    [Fact]
    public void ColorWrapperDrivesTheWidgetColour()
    {
        UIWidget w = Add<UIWidget>("W");
        NGUIColorWrapper wrap = w.gameObject.AddComponent<NGUIColorWrapper>();
        wrap.g = 0.5f;
        EngineLoop.Frame();
        // Only g is set; the other channels keep the widget's default white of 1.
        Assert.Equal(new Color(1, 0.5f, 1, 1), w.color);
    }

    void Script(string name)
    {
        m_Script = LuaEnv.Module(name);
    }

    void Step(string fn, params object[] args)
    {
        LuaEnv.Call(m_Script, fn, args);
    }

    /// <summary>
    /// Each call sets the whole touch list and runs one frame, so every touch state is seen for
    /// exactly one frame.
    /// </summary>
    static void Touches(params Touch[] touches)
    {
        Input.SetTouches(touches);
        EngineLoop.Frame();
    }

    static Touch Finger(int id, float x, float y, TouchPhase phase)
    {
        return new Touch { fingerId = id, position = new Vector2(x, y), phase = phase };
    }

    /// <summary>
    /// Began at from, then steps evenly spaced Moved touches, then Ended at from + by; for by (-80,
    /// 0) and 4 steps the moves are at x 548, 528, 508 and 488.
    /// </summary>
    static void Swipe(Vector2 from, Vector2 by, int steps)
    {
        Touches(Finger(0, from.x, from.y, TouchPhase.Began));
        for (int i = 1; i <= steps; i++)
        {
            Vector2 p = from + by * i / steps;
            Touches(Finger(0, p.x, p.y, TouchPhase.Moved));
        }
        Touches(Finger(0, from.x + by.x, from.y + by.y, TouchPhase.Ended));
    }

    [Fact]
    public void ListsFillRecycleAndReportClicks()
    {
        Script("ui_lists");
        Step("load");
        EngineLoop.Frame();
        Step("filled");
        // The frames between steps give the script's lists time to settle before the next check.
        EngineLoop.Run(20);
        Step("held");
        Step("scroll");
        Swipe(new Vector2(568, 320), new Vector2(-80, 0), 4);
        EngineLoop.Run(60);
        Step("scrolled");
    }

    [Fact]
    public void WidgetsTakeColoursSizesTexturesAndCallBack()
    {
        Script("ui_widgets");
        Step("load");
        EngineLoop.Frame();
        Transform label = GameObject.Find("Widgets").transform.Find("Label");
        // The click position is set before each url call: on the label first, then 100 units above
        // it, off the label.
        UICamera.lastWorldPosition = label.position;
        Step("url", "home");
        UICamera.lastWorldPosition = label.TransformPoint(new Vector3(0, 100, 0));
        // The null is wrapped in an array; a bare null would be taken by params as a null args
        // array, not as one null argument.
        Step("url", new object[] { null });
        Step("inputs");
        Step("layout");
        Step("alpha");
        EngineLoop.Frame();
        Step("alphaFollowed");
        EngineLoop.Frame();
        Step("alphaStopped");
        Step("labels");
        Step("textures");
        Step("grids");
        EngineLoop.Run(2);
        Step("custom");
    }

    [Fact]
    public void WorldPositionsTweensGesturesAndComponents()
    {
        Script("ui_world");
        // The Game component must exist before load so the script can use game.UiCamera.
        Game game = new GameObject("Game").AddComponent<Game>();
        Step("load");
        Input.SetMouse(new Vector3(10, 20, 0), false);
        // KeyboardHeight is static, so the finally block puts it back to 0 even if a step fails.
        UnityPlayerJava.KeyboardHeight = 200;
        EngineLoop.Frame();
        try
        {
            Step("mapped", game.UiCamera);
            EngineLoop.Frame();
            Step("components");
            // the tooltip reused with one more row shows that row again
            UIItemToolTip tip = UnityEngine.Object.FindObjectOfType<UIItemToolTip>();
            tip.m_kListItem[1].m_kLabContent.text = "more";
            // SetData is called again on the same tooltip after a second row gets content.
            tip.SetData();
            Assert.True(tip.m_kListItem[1].gameObject.activeSelf);
            EngineLoop.Run(20);
            Step("followed");
        }
        finally
        {
            UnityPlayerJava.KeyboardHeight = 0;
        }
        Swipe(new Vector2(100, 100), new Vector2(0, 180), 6);
        Swipe(new Vector2(100, 300), new Vector2(180, 0), 6);
        // A two-finger pinch: the fingers start 400 units apart and end 200 apart.
        Touches(Finger(0, 300, 300, TouchPhase.Began), Finger(1, 700, 300, TouchPhase.Began));
        Touches(Finger(0, 400, 300, TouchPhase.Moved), Finger(1, 600, 300, TouchPhase.Moved));
        Touches(Finger(0, 400, 300, TouchPhase.Ended), Finger(1, 600, 300, TouchPhase.Ended));
        Step("gestures");
    }
}
